/*
 * An IModuleBase that keeps the object moving along its local up axis. Move only turns it, and
 * each frame a DOTween move advances it by mSpeed*SpeedRate units per second.
 */
using DG.Tweening;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 自动移动模块
    /// </summary>
    public class ModuleMoveAuto : MonoBehaviour, IModuleBase
    {
        // 移动速度
        public float mSpeed = 0.5f;
        // 速度衰减
        private float mSpeedRate = 1;

        public float SpeedRate 
        { 
            get => mSpeedRate;
            set => mSpeedRate = value;
        }

        // 方向
        public void Move(Vector2 direction)
        {
            // Same aiming rule as the guns: right-pointing directions get a negative z angle.
            var mult = Vector2.Dot(Vector2.right, direction)<0 ? 1 : -1;
            transform.rotation = Quaternion.Euler(0, 0, Vector2.Angle(Vector2.up, direction) * mult);
        }

        public void AddSpeedRate(float rate)
        {
            // Adds to the current rate, so callers remove a boost by adding its negative.
            SpeedRate += rate;
        }

        /// <summary>
        /// 前移动
        /// </summary>
        private void Update()
        {
            // The rotation applied to up gives the facing set by Move.
            var direction = (transform.rotation*Vector3.up);
            // A one-frame tween covering one frame's distance: mSpeed 0.5 and SpeedRate 3 while
            // boosted gives 1.5 units per second.
            transform.DOMove(transform.position + direction.normalized * (Time.deltaTime * SpeedRate * mSpeed), Time.deltaTime);
        }
    }
}
