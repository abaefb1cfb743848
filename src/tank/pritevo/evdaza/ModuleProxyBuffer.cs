/*
 * The callback list guns use for bullets: each newly spawned bullet goes through OnProxy, and
 * skills such as ModuleFactoryBuffer add and remove callbacks that modify it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 增加BUFF代理
    /// </summary>
    public class ModuleProxyBuffer : MonoBehaviour
    {
        // 连接列表
        private List<System.Action<GameObject>> mActions = new List<System.Action<GameObject>>();
        // 道具
        public InfoItem Item {get;set;}

        /// <summary>
        /// 增加代理
        /// </summary>
        public void AddProxy(System.Action<GameObject> action)
        {
            // Duplicates are kept, so the same handler added twice runs twice per bullet.
            mActions.Add(action);
        }

        /// <summary>
        /// 删除代理
        /// </summary>
        public void RemoveProxy(System.Action<GameObject> action)
        {
            // Needs the same delegate instance that was added; only its first occurrence is
            // removed.
            mActions.Remove(action);
        }

        /// <summary>
        /// 代理事件
        /// </summary>
        public void OnProxy(GameObject param1)
        {
            // Calls in the order added, so later buffs see the changes made by earlier ones.
            for (int i = 0; i < mActions.Count; i++)
            {
                mActions[i](param1);
            }
        }
    }
}
