/*
 * Declares one callback, OnProxy, which is handed another GameObject.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 道具代理接口
    /// </summary>
    public interface IModuleProxyItem
    {
        void OnProxy(GameObject other);
    }
}
