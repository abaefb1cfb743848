/*
 * Raises SpeedRate of this object's IModuleBase by mSpeedRate for Item.Time seconds, announces the
 * item with "ui_skill_add", then restores it and removes itself; OnDestroy restores it if removal
 * comes while the boost is active.
 */
using UnityEngine;
using System.Collections;

namespace tank.pritevo.evdaza
{
    public class ModuleSkillMoveAccelerate : ModuleSkill
    {
        bool mRun = false;
        float mSpeedRate = 1.0f;
        private void Start()
        {
            StartCoroutine(Skill());
        }

        IEnumerator Skill()
        {
            IModuleBase iBase = GetComponent<IModuleBase>();
            if (-100.0f > mSpeedRate || 100.0f < mSpeedRate)
                Debug.LogError("加速值非法:" + mSpeedRate);
            else
            {
                mRun = true;
                iBase.SpeedRate += mSpeedRate;

                ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", Item);

                yield return new WaitForSeconds(Item.Time);
                // Cleared before the revert so that the OnDestroy run by Destroy(this) doesn't
                // subtract mSpeedRate a second time.
                mRun = false;
                iBase.SpeedRate -= mSpeedRate;
            }

            Destroy(this);
        }

        private void OnDestroy()
        {
            if (mRun)
            {
                mRun = false;
                IModuleBase iBase = GetComponent<IModuleBase>();
                iBase.SpeedRate -= mSpeedRate;
            }
        }
    }
}
