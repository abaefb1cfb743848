/*
 * Drives a computer-controlled tank. Every three seconds OnStep may fire at a nearby enemy and
 * then picks a new random target point on the map. Update moves the tank a bounded step toward
 * that point each frame through ModuleTank.Move. Until the first OnStep, mPosition is the zero
 * vector, so the tank first heads toward the origin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class ModuleAI : MonoBehaviour
    {
        private ModuleTank mTank;

        //random step
        public float mSpeed = 0.5f;
        private Vector3 mPosition;

        //direct next
        private Vector3 mControlPoint;

        //fire enemy
        public float mAlert = 1f;
        private InfoPlayer mPlayer;

        void Start()
        {
            mTank = this.GetComponent<ModuleTank>();
            mPlayer = this.GetComponent<ModulePlayer>().Player;
            // The first step runs three seconds after Start, and later steps follow every three
            // seconds.
            InvokeRepeating("OnStep", 3.0f, 3.0f);
        }

        void OnStep()
        {
            OnFire();

            OnMove();
        }

        void OnFire()
        {
            Vector2 vector = new Vector2(transform.position.x, transform.position.y);

            // A cast with zero direction returns every collider overlapping a circle of radius
            // mAlert around the tank.
            RaycastHit2D[] raycasts = Physics2D.CircleCastAll(vector, mAlert, Vector2.zero);

            ModulePlayer module;
            List<ModulePlayer> modules = new List<ModulePlayer>();
            if (null != raycasts)
            {
                foreach (RaycastHit2D raycast in raycasts)
                {
                    module = raycast.transform.GetComponent<ModulePlayer>();
                    if (!module)
                    {
                        continue;
                    }
                    // Camps are compared by their hundreds. Camps 101 and 199 are allies, both
                    // being 1, while 101 and 201 are enemies.
                    if (mPlayer.Camp / 100 != module.Player.Camp / 100)
                    {
                        modules.Add(module);
                    }
                }
            }

            //fire
            if (0 < modules.Count && 0.6f < UnityEngine.Random.Range(0, 1f))
            {
                // The roll must be above 0.6, so the tank fires on about 40 percent of steps when
                // an enemy is in range. The int overload of Random.Range excludes the upper bound,
                // so the index is always valid.
                module = modules[UnityEngine.Random.Range(0, modules.Count)];
                mTank.Fire(module.transform.position - transform.position);
            }
        }

        void OnMove()
        {
            this.mPosition = Vector3.zero;
            // The target is drawn within 48 percent of the map size on each side of the origin.
            this.mPosition.x = UnityEngine.Random.Range(-0.48f * InfoMap.Size.x, 0.48f * InfoMap.Size.x);
            this.mPosition.y = UnityEngine.Random.Range(-0.48f * InfoMap.Size.y, 0.48f * InfoMap.Size.y);

            if (this.mPosition.x < -0.48f * InfoMap.Size.x)
            {
                this.mPosition.x = -0.48f * InfoMap.Size.x;
            }
            else if (this.mPosition.x > 0.48f * InfoMap.Size.x)
            {
                this.mPosition.x = 0.48f * InfoMap.Size.x;
            }

            if (this.mPosition.y < -0.48f * InfoMap.Size.y)
            {
                this.mPosition.y = -0.48f * InfoMap.Size.y;
            }
            else if (this.mPosition.y > 0.48f * InfoMap.Size.y)
            {
                this.mPosition.y = 0.48f * InfoMap.Size.y;
            }
        }

        void Update()
        {
            // Within 0.01 of the target the tank stops issuing moves until the next OnStep picks a
            // new point.
            float distance = (mPosition - transform.position).magnitude;

            if (0.01f > distance)
            {
                return;
            }

            // The step is capped at mSpeed units. For a distance of 2 and speed 0.5, percent is
            // 0.25, so the next point is 0.5 units closer. Closer than mSpeed, percent is capped
            // at 1 and the step lands on the target.
            float percent = mSpeed / distance;
            if (1 < percent)
            {
                percent = 1;
            }

            Vector3 posNext = Vector3.Lerp(transform.position, mPosition, percent);

            Vector3 vector = posNext - this.transform.localPosition;
            mTank.Move(new Vector2 { x = vector.x, y = vector.y });
        }
    }
}
