/*
 * Raises the fire rate of the tank's gun by mRate for Item.Time seconds, announces the item with
 * "ui_skill_add", then restores the rate and removes itself; OnDestroy restores it if removal
 * comes while the boost is active.
 */
using UnityEngine;
using System.Collections;

namespace tank.pritevo.evdaza
{
    public class ModuleSkillFireAccelerate : ModuleSkill
    {
        bool mRun = false;
        float mRate = 1.0f;
        private void Start()
        {
            StartCoroutine(Skill());
        }

        IEnumerator Skill()
        {
            IModuleGun iGun = GetComponent<ModuleTank>().GetGun().GetComponent<IModuleGun>();
            if (-100.0f > mRate || 100.0f < mRate)
                Debug.LogError("加速值非法:" + mRate);
            else
            {
                mRun = true;
                iGun.FireRate += mRate;

                ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", Item);

                yield return new WaitForSeconds(Item.Time);
                // Cleared before the revert so that the OnDestroy run by Destroy(this) doesn't
                // subtract mRate a second time.
                mRun = false;
                iGun.FireRate -= mRate;
            }

            Destroy(this);
        }

        private void OnDestroy()
        {
            if (mRun)
            {
                mRun = false;
                IModuleGun iGun = GetComponent<IModuleGun>();
                iGun.FireRate -= mRate;
            }
        }
    }
}
