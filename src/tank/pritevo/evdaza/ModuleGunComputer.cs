/*
 * An IModuleGun for computer tanks. Each Fire aims the gun and shoots at once if a full interval
 * of mSpeed/FireRate has passed since the last shot. Otherwise it schedules one shot for the
 * remaining time. FireBullet stamps the time, spawns the bullet owned by the parent tank with
 * AttackAddition applied, and passes it through a ModuleProxyBuffer that this gun adds to itself.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// 电脑炮台
    /// </summary>
    public class ModuleGunComputer : MonoBehaviour, IModuleGun
    {
        // 炮弹
        public GameObject mBullet;
        // 发射速度
        public float mSpeed = 1;
        // 上一次发射时间
        private float mTime;
        private int mAttackAddition;
        /// <summary>
        /// With mSpeed 1, this gives an interval of about 3.33 seconds.
        /// </summary>
        private float mFireRate = 0.3f;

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
            // Starting the clock at Start makes the first shot wait a full interval.
            mTime = Time.time;
            // The proxy is added on the gun's own object, not looked up on the tank.
            mProxy = gameObject.AddComponent<ModuleProxyBuffer>();
        }

        public void Fire(Vector2 direction)
        {
            var mult = Vector2.Dot(Vector2.right, direction)<0 ? 1 : -1;
            transform.rotation = Quaternion.Euler(0, 0, Vector2.Angle(Vector2.up, direction) * mult);

            var _time = Time.time;
            // For example, with an interval of 3.33, a last shot at t=10 and a call at t=12, the
            // shot is scheduled 1.33 seconds later.
            if(_time - mTime > mSpeed / FireRate)
            {
                FireBullet();
            }
            else
            {
                // A shot already queued is replaced, so several calls inside one interval queue
                // one shot.
                CancelInvoke("FireBullet");
                Invoke("FireBullet", (mSpeed / FireRate) - (_time - mTime));
            }
        }

        private void FireBullet()
        {
            // Stamped inside FireBullet, so both immediate and delayed shots restart the interval
            // from the real firing time.
            mTime = Time.time;

            // 射击 [发射物体上属性进行运算]
            GameObject bulletObj = GameObject.Instantiate(mBullet);
            bulletObj.transform.position = transform.position;
            bulletObj.transform.rotation = transform.rotation;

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
