/*
 * Moves a bullet along its facing direction each frame and removes it once it leaves the map
 * bounds or outlives mTimeSurvive. On a trigger hit it sends an InfoHurt with mAttack to a
 * ModuleHurt on the target. It then lets each IModuleProxyItem on the bullet react to the hit
 * object and destroys itself. PlayerObject must be set before any hit, because hits on that object
 * are ignored.
 */
using UnityEngine;
using DG.Tweening;

namespace tank.pritevo.evdaza
{
    public class ModuleBullet : MonoBehaviour, IModuleBullet
    {
        //speed
        public float mSpeed = 0.7f;

        //attack
        public int mAttack = 10;
        public int Attack
        {
            get { return mAttack; }
            set { mAttack = value; }
        }

        //survive time
        public float mTimeSurvive = 4;

        //create time
        private float mTimeStart;

        //msg for who create this bullet
        public GameObject PlayerObject
        {
            get { return mPlayerObject; }
            set { mPlayerObject = value; }
        }
        private GameObject mPlayerObject;
        
        // Use this for initialization
        protected virtual void Start()
        {
            this.mTimeStart = Time.time;
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            Vector3 vector = transform.rotation * Vector3.up;
            // Each frame tweens the bullet mSpeed times deltaTime along its rotated up axis. At
            // speed 0.7 and 60 frames per second that is about 0.012 units per frame.
            transform.DOMove(transform.position + vector.normalized * (Time.deltaTime * mSpeed), Time.deltaTime);

            // Bounds are compared against the absolute position, so the bullet is removed once |x|
            // exceeds InfoMap.Size.x or |y| exceeds InfoMap.Size.y.
            if (InfoMap.Size.x < Mathf.Abs(transform.position.x) || InfoMap.Size.y < Mathf.Abs(transform.position.y))
            {
                Destroy(this.gameObject);
            }
            if (Time.time > mTimeStart + mTimeSurvive)
            {
                Destroy(this.gameObject);
            }
        }

        protected void OnTriggerEnter2D(Collider2D other)
        {
            // Objects are compared by instance ID, so the bullet passes through the object that
            // fired it.
            if (other.gameObject.GetInstanceID() == this.PlayerObject.GetInstanceID())
            {
                return;
            }

            ModuleHurt module = other.gameObject.GetComponent<ModuleHurt>();
            //hit target
            if (module)
            {
                module.OnHurt(new InfoHurt
                {
                    Hurt = mAttack,
                    PlayerObject = this.PlayerObject,
                });
            }
            //call for item
            IModuleProxyItem[] modules = this.GetComponents<IModuleProxyItem>();
            // Item proxies run whether or not the target could be hurt. The bullet is destroyed
            // after the first trigger it meets, other than its own shooter.
            if (null != modules)
            {
                foreach (IModuleProxyItem item in modules)
                {
                    item.OnProxy(other.gameObject);
                }
            }

            Destroy(this.gameObject);
        }
    }
}
