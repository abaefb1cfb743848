// Stand-in for UnityEngine's 2D physics, plain: BoxCollider2D boxes follow their transform's
// position, rotation and scale; after Update, OnTriggerEnter2D goes to both objects of a pair that
// starts to overlap, where one collider is a trigger and one object has a Rigidbody2D. No blocking,
// no forces. CircleCastAll returns the colliders that overlap the circle.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; null != t; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (null != body)
                        return body;
                }
                return null;
            }
        }

        /// <summary>The box's centre, axes (unit) and half extents, in world space.</summary>
        internal virtual void Box(out Vector2 centre, out Vector2 axisX, out Vector2 axisY, out float halfX, out float halfY)
        {
            centre = transform.position;
            axisX = Vector2.right;
            axisY = Vector2.up;
            halfX = halfY = 0;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; } = Vector2.zero;

        internal override void Box(out Vector2 centre, out Vector2 axisX, out Vector2 axisY, out float halfX, out float halfY)
        {
            Vector3 scale = transform.lossyScale;
            Quaternion rotation = transform.rotation;
            centre = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
            axisX = ((Vector2)(rotation * Vector3.right)).normalized;
            axisY = ((Vector2)(rotation * Vector3.up)).normalized;
            halfX = Mathf.Abs(size.x * scale.x) * 0.5f;
            halfY = Mathf.Abs(size.y * scale.y) * 0.5f;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => null == collider ? null : collider.transform;
    }

    public static class Physics2D
    {
        static HashSet<long> sContacts = new HashSet<long>();

        static List<Collider2D> Live() => PlayerLoop.sBehaviours.OfType<Collider2D>().Where(c => c.mLive).ToList();

        static bool Separated(Vector2 axis, Vector2[] a, Vector2[] b)
        {
            float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
            foreach (Vector2 p in a)
            {
                float d = Vector2.Dot(axis, p);
                minA = Mathf.Min(minA, d);
                maxA = Mathf.Max(maxA, d);
            }
            foreach (Vector2 p in b)
            {
                float d = Vector2.Dot(axis, p);
                minB = Mathf.Min(minB, d);
                maxB = Mathf.Max(maxB, d);
            }
            return maxA < minB || maxB < minA;
        }

        static Vector2[] Corners(Collider2D c, out Vector2 axisX, out Vector2 axisY)
        {
            Vector2 centre;
            float hx, hy;
            c.Box(out centre, out axisX, out axisY, out hx, out hy);
            return new[] { centre + axisX * hx + axisY * hy, centre - axisX * hx + axisY * hy, centre - axisX * hx - axisY * hy, centre + axisX * hx - axisY * hy };
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ax, ay, bx, by;
            Vector2[] ca = Corners(a, out ax, out ay);
            Vector2[] cb = Corners(b, out bx, out by);
            return !(Separated(ax, ca, cb) || Separated(ay, ca, cb) || Separated(bx, ca, cb) || Separated(by, ca, cb));
        }

        static void Enter(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour script in self.gameObject.GetComponents<MonoBehaviour>())
            {
                var method = PlayerLoop.FindMessage(script.GetType(), "OnTriggerEnter2D", other);
                if (null == method)
                    continue;
                try
                {
                    method.Invoke(script, new object[] { other });
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        internal static void Step()
        {
            List<Collider2D> colliders = Live();
            HashSet<long> contacts = new HashSet<long>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Pairs where neither collider is a trigger are skipped and nothing else is
                    // sent, so no OnCollisionEnter2D is sent here. In Unity, two solid colliders
                    // with a dynamic body collide and get collision messages.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger))
                        continue;
                    if (null == a.attachedRigidbody && null == b.attachedRigidbody)
                        continue;
                    if (!Overlap(a, b))
                        continue;
                    long key = ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
                    contacts.Add(key);
                    // Only entry is reported. A pair that stays in contact or separates sends
                    // nothing, unlike Unity, which also sends OnTriggerStay2D and OnTriggerExit2D.
                    if (sContacts.Contains(key))
                        continue;
                    if (a.mLive && b.mLive)
                        Enter(a, b);
                    if (a.mLive && b.mLive)
                        Enter(b, a);
                }
            }
            sContacts = contacts;
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction) => CircleCastAll(origin, radius, direction, float.PositiveInfinity);

        /// <summary>The colliders that overlap the circle at origin (the cast does not move it).</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance)
        {
            // Direction and distance are ignored. Hits come in collider order, with no point,
            // normal or distance. Unity sweeps the circle along direction and returns hits sorted
            // by distance.
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live())
            {
                Vector2 centre, ax, ay;
                float hx, hy;
                c.Box(out centre, out ax, out ay, out hx, out hy);
                Vector2 d = origin - centre;
                Vector2 closest = centre + ax * Mathf.Clamp(Vector2.Dot(d, ax), -hx, hx) + ay * Mathf.Clamp(Vector2.Dot(d, ay), -hy, hy);
                if ((closest - origin).magnitude <= radius)
                    hits.Add(new RaycastHit2D { collider = c });
            }
            return hits.ToArray();
        }
    }
}
