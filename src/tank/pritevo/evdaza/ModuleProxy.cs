/*
 * A generic callback list: AddProxy and RemoveProxy register handlers taking TP, and OnProxy calls
 * them in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 代理模块
    /// </summary>
    public class ModuleProxy<TC,TP> : MonoBehaviour
    {
        // 连接列表
        private List<System.Action<TP>> mActions = new List<System.Action<TP>>();

        /// <summary>
        /// 增加代理
        /// </summary>
        public void AddProxy(System.Action<TP> action)
        {
            // Duplicates are allowed, and a handler added twice runs twice.
            mActions.Add(action);
        }

        /// <summary>
        /// 删除代理
        /// </summary>
        public void RemoveProxy(System.Action<TP> action)
        {
            // Removes the first equal delegate; removing one that is not present does nothing.
            mActions.Remove(action);
        }

        /// <summary>
        /// 代理事件
        /// </summary>
        public void OnProxy(TP param1)
        {
            // Count is read each pass, so the loop bound follows any change to the list.
            for (int i = 0; i < mActions.Count; i++)
            {
                mActions[i](param1);
            }
        }
    }
}
