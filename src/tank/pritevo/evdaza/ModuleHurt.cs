/*
 * The damage entry point. OnHurt drops hits from the same side, then runs registered handlers in
 * ascending priority on the shared info, and each may lower info.Hurt. It stops once Hurt reaches
 * zero. Otherwise it subtracts the rest from Life, clamped at 0, then calls AfterHurt for
 * subclasses and the object's IModuleProxyItem if present. AddCall and RemoveCall keep the handler
 * list sorted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 受伤模块
    /// </summary>
    public class ModuleHurt : MonoBehaviour, IModuleHurt
    {
        // 玩家信息
        protected InfoPlayer mPlayer;
        // 代理事件
        protected List<InfoHurtCall> mHurts = new List<InfoHurtCall>();

        private void Start()
        {
            mPlayer = GetComponent<ModulePlayer>().Player;
        }

        /// <summary>
        /// 增加调用模块
        /// </summary>
        /// <param name="action">代理事件</param>
        /// <param name="priority">优先级</param>
        /// <returns></returns>
        public bool AddCall(System.Action<InfoHurt> action, int priority = 0)
        {
            // Walks the list for the first entry with a higher priority.
            for(int i=0;i < mHurts.Count;i++)
            {
                // Inserting before the first strictly higher priority keeps equal priorities in
                // the order they were added. For example, in [0,5], adding 3 gives [0,3,5], and
                // adding 5 goes after the existing 5.
                if(mHurts[i].Priority > priority)
                {
                    // 查找位置
                    mHurts.Insert(i,new InfoHurtCall{ Priority = priority, Action = action});
                    return true;
                }
            }
            mHurts.Add(new InfoHurtCall{ Priority = priority, Action = action});
            return true;
        }

        /// <summary>
        /// 删除调用模块
        /// </summary>
        /// <param name="action">代理事件</param>
        /// <returns></returns>
        public bool RemoveCall(System.Action<InfoHurt> action)
        {
            for(int i=0;i < mHurts.Count;i++)
            {
                // Removes only the first matching delegate and returns false when none is found.
                if(mHurts[i].Action == action)
                {
                    mHurts.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 当受伤时
        /// </summary>
        /// <param name="info">受伤信息</param>
        public void OnHurt(InfoHurt info)
        {
            // A hit with no PlayerObject skips the camp check and is always applied.
            if (null != info.PlayerObject)
            {
                // The attacker must carry a ModulePlayer with Player set.
                InfoPlayer player = info.PlayerObject.GetComponent<ModulePlayer>().Player;
                // Camps with the same Camp/100 are one side; a same-side hit is ignored.
                if(player.Camp/100 == mPlayer.Camp/100)
                {
                    return;
                }
            }

            // 代理处理
            foreach(var hurt in mHurts)
            {
                hurt.Action(info);
                // A handler that brings Hurt to 0 or below ends the hit: Life is untouched and
                // AfterHurt is not called.
                if(0 >= info.Hurt)
                {
                    info.Hurt = 0;
                    return;
                }
            }

            // 计算生命值
            mPlayer.Life -= info.Hurt;
            // Clamps overkill, for example Life 10 and Hurt 25 gives 0.
            if(0 > mPlayer.Life)
            {
                mPlayer.Life = 0;
            }

            // Runs after every applied hit, not only fatal ones.
            AfterHurt(info);
            var item = GetComponent<IModuleProxyItem>();
            if(null != item) {
                // Passes the attacker (possibly null); ModuleProxyItem acts only when Life is
                // already 0.
                item.OnProxy(info.PlayerObject);
            }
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
