/*
 * Holds a list of four-argument callbacks and has no behaviour of its own.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 4个参数暂时应该是最多的了
/// </summary>
class ProxyMessageAction<T1,T2,T3,T4>
{
    public List<Action<T1,T2,T3,T4>> Actions;
}
