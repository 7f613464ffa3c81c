/*
 * Stand-in for the Unity engine: 2D physics, plainly. Bodies move each fixed step; a dynamic
 * body's solid boxes are pushed out of solid boxes that have no body. Boxes of different bodies
 * that start to overlap, one a trigger and one with a body, send OnTriggerEnter2D to both.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's 2D physics: Step moves each live body by its velocity, pushes dynamic
    /// bodies out of solid boxes that have no body, then compares box overlaps with the previous
    /// step's contacts to send trigger entries; only Dynamic and Kinematic exist, and Unity's
    /// Static type is absent.
    /// </summary>
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// The nearest body on this object or above it.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual bool Box(out Vector2 min, out Vector2 max)
        {
            min = max = Vector2.zero;
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        /// <summary>
        /// Rotation is ignored, so the box stays aligned with the axes; in Unity the box turns with
        /// the object.
        /// </summary>
        internal override bool Box(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(s, offset);
            float hx = Mathf.Abs(size.x * s.x) / 2;
            float hy = Mathf.Abs(size.y * s.y) / 2;
            min = new Vector2(c.x - hx, c.y - hy);
            max = new Vector2(c.x + hx, c.y + hy);
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static bool Solid(Collider2D c)
        {
            return !c.isTrigger && World.Live(c);
        }

        /// <summary>
        /// The nearest box the ray meets within distance, triggers included, masked layers left
        /// out; a ray that starts inside a box meets it at distance 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.MaxValue;
            Collider2D[] all = World.colliders.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                Collider2D c = all[i];
                Vector2 min, max;
                if (!World.Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Box(out min, out max))
                {
                    continue;
                }
                float t0 = 0, t1 = distance;
                if (Slab(origin.x, direction.x, min.x, max.x, ref t0, ref t1) && Slab(origin.y, direction.y, min.y, max.y, ref t0, ref t1) && t0 < bestT)
                {
                    bestT = t0;
                    best.collider = c;
                    best.distance = t0;
                    best.point = origin + direction * t0;
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-6f)
            {
                return o >= min && o <= max;
            }
            float a = (min - o) / d;
            float b = (max - o) / d;
            if (a > b)
            {
                float t = a;
                a = b;
                b = t;
            }
            t0 = Mathf.Max(t0, a);
            t1 = Mathf.Min(t1, b);
            return t0 <= t1;
        }

        internal static void Step(float dt)
        {
            Rigidbody2D[] bodies = World.bodies.ToArray();
            Collider2D[] all = World.colliders.ToArray();
            for (int i = 0; i < bodies.Length; i++)
            {
                Rigidbody2D b = bodies[i];
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (b.bodyType == RigidbodyType2D.Dynamic)
                {
                    // Only the y part of gravity is applied; Unity uses the whole vector.
                    b.velocity.y += gravity.y * b.gravityScale * dt;
                }
                b.transform.position += (Vector3)(b.velocity * dt);
                if (b.bodyType == RigidbodyType2D.Dynamic)
                {
                    PushOut(b, all);
                }
            }
            Triggers(all);
        }

        /// <summary>
        /// Dynamic bodies are kept out only of solid boxes without a body, and no collision
        /// messages are sent; Unity also resolves bodies against each other and sends
        /// OnCollisionEnter2D.
        /// </summary>
        static void PushOut(Rigidbody2D b, Collider2D[] all)
        {
            for (int i = 0; i < all.Length; i++)
            {
                Vector2 min, max;
                if (!Solid(all[i]) || all[i].attachedRigidbody != b || !all[i].Box(out min, out max))
                {
                    continue;
                }
                for (int j = 0; j < all.Length; j++)
                {
                    Vector2 smin, smax;
                    if (!Solid(all[j]) || all[j].attachedRigidbody != null || !all[j].Box(out smin, out smax))
                    {
                        continue;
                    }
                    if (!Overlap(min, max, smin, smax))
                    {
                        continue;
                    }
                    float left = max.x - smin.x, right = smax.x - min.x, down = max.y - smin.y, up = smax.y - min.y;
                    float px = left < right ? -left : right;
                    float py = down < up ? -down : up;
                    Vector3 p = b.transform.position;
                    if (Mathf.Abs(py) <= Mathf.Abs(px))
                    {
                        p.y += py;
                        b.velocity.y = 0;
                    }
                    else
                    {
                        p.x += px;
                        b.velocity.x = 0;
                    }
                    b.transform.position = p;
                    all[i].Box(out min, out max);
                }
            }
        }

        static bool Overlap(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax)
        {
            return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y;
        }

        /// <summary>
        /// Only entries are reported; Unity also sends OnTriggerStay2D and OnTriggerExit2D.
        /// </summary>
        static void Triggers(Collider2D[] all)
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            Vector2[] mins = new Vector2[all.Length];
            Vector2[] maxs = new Vector2[all.Length];
            Rigidbody2D[] rbs = new Rigidbody2D[all.Length];
            bool[] live = new bool[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                live[i] = World.Live(all[i]) && all[i].Box(out mins[i], out maxs[i]);
                rbs[i] = live[i] ? all[i].attachedRigidbody : null;
            }
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (!live[i] || !live[j] || rbs[i] == rbs[j] || !(all[i].isTrigger || all[j].isTrigger))
                    {
                        continue;
                    }
                    if (!Overlap(mins[i], maxs[i], mins[j], maxs[j]))
                    {
                        continue;
                    }
                    (Collider2D, Collider2D) pair = (all[i], all[j]);
                    now.Add(pair);
                    if (!contacts.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }
            contacts = now;
            for (int i = 0; i < entered.Count; i++)
            {
                Enter(entered[i].Item1, entered[i].Item2);
                Enter(entered[i].Item2, entered[i].Item1);
            }
        }

        /// <summary>
        /// Sent to every MonoBehaviour of the object, disabled ones too, as in Unity.
        /// </summary>
        static void Enter(Collider2D self, Collider2D other)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            Component[] list = self.gameObject.components.ToArray();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] is MonoBehaviour)
                {
                    World.Send(list[i], "OnTriggerEnter2D", other);
                }
            }
        }
    }
}
