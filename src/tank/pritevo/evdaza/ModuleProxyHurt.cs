/*
 * An alternative damage pipeline. OnProxy ignores same-side hits, then runs handlers in the order
 * they were added, and each may lower info.Hurt. It stops at zero. Otherwise it subtracts the rest
 * from Life, clamped at 0, and calls AfterHurt. info.PlayerObject must be set and carry a
 * ModulePlayer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 代理受伤模块
    /// </summary>
    public class ModuleProxyHurt : MonoBehaviour
    {
        // 玩家信息
        protected InfoPlayer mPlayer;
        // 代理事件
        private List<System.Action<InfoHurt>> mActions = new List<System.Action<InfoHurt>>();

        /// <summary>
        /// 增加代理
        /// </summary>
        public void AddProxy(System.Action<InfoHurt> action)
        {
            mActions.Add(action);
        }

        /// <summary>
        /// 删除代理
        /// </summary>
        public void RemoveProxy(System.Action<InfoHurt> action)
        {
            mActions.Remove(action);
        }

        /// <summary>
        /// 代理
        /// </summary>
        public void OnProxy(InfoHurt info)
        {
            // Sides compare Camp/100: camps 1 and 100 give 0 and 1, so the hit counts, while 100
            // and 150 both give 1 and it is ignored.
            InfoPlayer player = info.PlayerObject.GetComponent<ModulePlayer>().Player;
            // 同阵营的攻击忽略
            if(player.Camp/100 == mPlayer.Camp/100)
            {
                return;
            }

            // 代理处理
            foreach(var action in mActions)
            {
                action(info);
                // Handlers share the same info, so a reduction made by one is seen by the next.
                if(0 >= info.Hurt)
                {
                    info.Hurt = 0;
                    return;
                }
            }

            // 计算生命值
            mPlayer.Life -= info.Hurt;
            // Clamped so Life never goes negative, for example Life 5 and Hurt 8 gives 0.
            if(0 > mPlayer.Life)
            {
                mPlayer.Life = 0;
            }

            // Called only when some damage was actually applied.
            AfterHurt(info);
        }

        private void Start()
        {
            // mPlayer is filled in Start, so ModulePlayer.Player must be assigned before this
            // component's first frame.
            mPlayer = GetComponent<ModulePlayer>().Player;
        }

        /// <summary>
        /// 被伤害之后
        /// </summary>
        /// <param name="info">受伤信息</param>
        protected virtual void AfterHurt(InfoHurt info)
        {
        }
    }
}
