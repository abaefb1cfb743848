/*
 * Declares settable FireRate, AttackAddition and Bullet GameObject members, plus a Fire call that
 * takes a Vector2 direction.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 炮台接口
    /// </summary>
    public interface IModuleGun
    {
        float FireRate { get; set; }
        int AttackAddition { get; set; }
        GameObject Bullet { get; set; }
        void Fire(Vector2 direction);
    }
}
