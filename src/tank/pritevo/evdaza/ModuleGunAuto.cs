/*
 * An IModuleGun that fires on a timer. Fire only aims it. Update accumulates time and spawns
 * mBullet every mSpeed/FireRate seconds at the gun's pose. Each bullet is tagged with the parent
 * tank, gets AttackAddition added, and is passed through the parent's ModuleProxyBuffer so active
 * buffs can change it.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 自动发射炮弹
    /// </summary>
    public class ModuleGunAuto : MonoBehaviour, IModuleGun
    {
        // 炮弹 
        public GameObject mBullet;
        // 发射速度
        public float mSpeed = 1;
        // 上一次发射时间
        private float mTime;
        private int mAttackAddition;
        /// <summary>
        /// A multiplier on the rate: 2 halves the interval.
        /// </summary>
        private float mFireRate = 1;

        private ModuleProxyBuffer mProxy;

        public float FireRate 
        { 
            get => mFireRate;
            set => mFireRate = value;
        }

        public int AttackAddition
        {
            get => mAttackAddition;
            set => mAttackAddition = value;
        }

        public GameObject Bullet
        {
            get => mBullet;
            set => mBullet = value;
        }

        private void Start()
        {
            // The proxy is looked up on the parent tank, and the null check before use covers
            // tanks without one.
            mProxy = transform.parent.GetComponent<ModuleProxyBuffer>();
        }

        // 方向
        public void Fire(Vector2 direction)
        {
            // Angle is unsigned (0 to 180) from up, so directions to the right need a negative z.
            // For example, (1,0) gives 90 * -1 = -90, which turns up into right.
            var mult = Vector2.Dot(Vector2.right, direction) < 0 ? 1 : -1;
            transform.rotation = Quaternion.Euler(0, 0, Vector2.Angle(Vector2.up, direction) * mult);
        }

        private void Update()
        {
            mTime += Time.deltaTime;
            // With mSpeed 1 and FireRate 1, one shot per second; with FireRate 2, one every 0.5
            // seconds.
            if (mTime > mSpeed / FireRate)
            {
                // Subtracting instead of zeroing keeps the leftover time, so the average rate does
                // not depend on frame length.
                mTime -= mSpeed / FireRate;

                GameObject bulletObj = GameObject.Instantiate(mBullet);
                bulletObj.transform.position = transform.position;
                bulletObj.transform.rotation = transform.rotation;

                // 射击 [发射物体上属性进行运算]
                var bullet = bulletObj.GetComponent<ModuleBullet>();
                if (!bullet) {
                    Debug.LogError("找不到组件[bullet]");
                    Destroy(bulletObj);
                    return;
                }

                // 初始化
                bullet.PlayerObject = transform.parent.gameObject;
                bullet.Attack += AttackAddition;

                // 代理模块
                if(null != mProxy)
                {
                    mProxy.OnProxy(bulletObj);
                }
                
            }
        }
    }
}
