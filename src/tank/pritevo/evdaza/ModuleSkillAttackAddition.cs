/*
 * For Item.Time seconds, adds Item.Param[0] to the gun's AttackAddition, then takes it away and
 * destroys itself. mRun marks the active period, so OnDestroy can undo the addition if the
 * component is removed early.
 */
using System.Collections;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 技能 加攻击力
    /// </summary>
    public class ModuleSkillAttackAddition : ModuleSkill
    {
        /// <summary>
        /// True only between applying and removing the addition.
        /// </summary>
        private bool mRun;
        private int mAddition;

        private void Start()
        {
            StartCoroutine(Skill());
        }

        private IEnumerator Skill()
        {
            // 炮台接口
            IModuleGun iGun = GetComponent<ModuleTank>().GetGun().GetComponent<IModuleGun>();

            // 附加攻击力
            if (0 < Item.Param.Count)
            {
                // int.Parse throws if the parameter is not an integer.
                mAddition = int.Parse(Item.Param[0]);
                // Accepts -100 to 100 inclusive; "150" is logged and never applied.
                if (-100 > mAddition || 100 < mAddition)
                {
                    Debug.LogError("附加攻击力非法:" + mAddition);
                }
                else
                {
                    // 开始计时
                    mRun = true;
                    // Adds to any other active additions instead of replacing them.
                    iGun.AttackAddition += mAddition;

                    // UI
                    ServiceMessage.GetInstance().Notify<InfoItem>("ui_skill_add", Item);
                    
                    yield return new WaitForSeconds(Item.Time);
                    mRun = false;
                    // Subtracts the same stored value, so overlapping skills unwind correctly.
                    iGun.AttackAddition -= mAddition;
                }
            }
            else
            {
                Debug.LogError("找不到附加攻击力");
            }

            // Reached on every path, so the component always removes itself.
            Destroy(this);
        }

        private void OnDestroy()
        {
            // For example, if +20 was applied and the component is destroyed mid-timer, this
            // removes the 20.
            if (mRun)
            {
                mRun = false;
                var iGun = GetComponent<IModuleGun>();
                iGun.AttackAddition -= mAddition;
            }
        }
    }
}
