/*
 * Declares a settable SpeedRate and a Move along a Vector2 direction.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 移动接口
    /// </summary>
    public interface IModuleBase
    {
        float SpeedRate { get; set; }
        void Move(Vector2 direction);
    }
}
