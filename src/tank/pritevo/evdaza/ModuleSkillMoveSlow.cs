/*
 * Lowers SpeedRate of this object's IModuleBase by 0.4 for Item.Time seconds, shows the item with
 * "ui_skill_add", then restores the rate and removes itself. When another slow is already
 * attached, Start folds it into this one before the coroutine starts.
 */
using UnityEngine;
using System.Collections;

namespace tank.pritevo.evdaza
{
    public class ModuleSkillMoveSlow : ModuleSkill
    {
        float mTimeStart = 0.0f;
        bool mRun = false;
        float mSpeedRate = -0.4f;
        private void Start()
        {
            mTimeStart = Time.time;
            // Looks for another slow on the same object; its elapsed time is added here, its icon
            // removed and the slow itself stopped.
            ModuleSkillMoveSlow skill = GetComponent<ModuleSkillMoveSlow>();
            if (null != skill && this != skill)
            {
                // For example, an older slow started at time 10.0 with the current time 12.0 turns
                // a duration of 3 seconds into 5.
                Item.Time += Time.time - skill.mTimeStart;

                ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_remove", skill.Item);
                // Destroying the older slow runs its OnDestroy, which restores its own share of
                // SpeedRate if it was still active.
                Destroy(skill);
            }

            StartCoroutine(Skill());
        }

        IEnumerator Skill()
        {
            IModuleBase iBase = GetComponent<IModuleBase>();
            if (-100.0f > mSpeedRate || 0.0f < mSpeedRate)
                Debug.LogError("参数值非法:" + mSpeedRate);
            else
            {
                mRun = true;
                iBase.SpeedRate += mSpeedRate;

                ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", Item);

                yield return new WaitForSeconds(Item.Time);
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
