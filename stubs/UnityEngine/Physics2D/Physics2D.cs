// Stand-in for UnityEngine.Physics2D: axis-aligned boxes, gravity, push-out, contact messages, ray and box casts.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Physics2D
    {
        // Touching within this gap still counts as a collision contact (so a resting body keeps "stay").
        private const float Skin = 0.01f;
        // Overlaps smaller than this are treated as touching, not penetrating.
        private const float Slop = 1e-4f;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        private static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = -5)
        {
            return Cast(origin, Vector2.zero, direction, results, distance, layerMask);
        }

        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = -5)
        {
            // The angle argument is ignored here, so the box is always swept axis-aligned; Unity
            // rotates the cast box by that many degrees.
            return Cast(origin, size, direction, results, distance, layerMask);
        }

        // Sweeps a box of `size` (zero for a ray) from origin along direction; a box that already overlaps hits at 0.
        private static int Cast(Vector2 origin, Vector2 size, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            Vector2 half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                Vector2 lo = (Vector2)b.min - half;
                Vector2 hi = (Vector2)b.max + half;
                float tEnter = 0f;
                float tExit = distance;
                Vector2 normal = -dir;
                if (!Slab(origin.x, dir.x, lo.x, hi.x, ref tEnter, ref tExit, ref normal, Vector2.right)
                    || !Slab(origin.y, dir.y, lo.y, hi.y, ref tEnter, ref tExit, ref normal, Vector2.up))
                {
                    continue;
                }
                Vector2 centre = origin + dir * tEnter;
                Vector2 point = tEnter > 0f ? centre - new Vector2(normal.x * half.x, normal.y * half.y) : centre;
                float fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : tEnter / distance;
                hits.Add(new RaycastHit2D(point, normal, tEnter, fraction, c));
            }
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++)
            {
                results[i] = hits[i];
            }
            return n;
        }

        // One axis of a ray / box slab test; narrows [tEnter, tExit] and remembers the entry face normal.
        private static bool Slab(float o, float d, float lo, float hi, ref float tEnter, ref float tExit, ref Vector2 normal, Vector2 axis)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d;
            float t2 = (hi - o) / d;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            if (t1 > tEnter)
            {
                tEnter = t1;
                normal = axis * (d > 0f ? -1f : 1f);
            }
            tExit = Math.Min(tExit, t2);
            return tEnter <= tExit;
        }

        // Called by the engine loop once per fixed step.
        internal static void Step(float dt)
        {
            List<Collider2D> colliders = LiveColliders();
            var bodyOf = new Dictionary<Collider2D, Rigidbody2D>(ReferenceComparer<Collider2D>.Instance);
            foreach (Collider2D c in colliders)
            {
                bodyOf[c] = c.attachedRigidbody;
            }

            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb == null || rb.bodyType == RigidbodyType2D.Static)
                {
                    continue;
                }
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    // Velocity changes only by gravity and accumulated force here, and rotation is
                    // never integrated; Unity also applies the body's linear drag and turns
                    // dynamic bodies by their angular velocity.
                    Vector2 v = rb.velocity + gravity * (rb.gravityScale * dt) + rb.pendingForce * (dt / Math.Max(rb.mass, 1e-4f));
                    rb.pendingForce = Vector2.zero;
                    rb.velocity = v;
                    MoveDynamic(rb, dt, colliders, bodyOf);
                }
                else
                {
                    Vector2 v = rb.Constrain(rb.velocity);
                    rb.position = rb.position + v * dt;
                }
            }

            SendContactMessages(colliders, bodyOf);
        }

        private static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // Moves along x then y, stopping against solid boxes; then pushes out of any overlap left (least penetration).
        private static void MoveDynamic(Rigidbody2D rb, float dt, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            var own = new List<Collider2D>();
            var others = new List<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                if (c.isTrigger)
                {
                    continue;
                }
                // Only the body being stepped is moved out of an overlap, whatever the other
                // side's body type or mass; Unity shares the correction between two dynamic bodies
                // by mass and passes momentum between them.
                if (ReferenceEquals(bodyOf[c], rb))
                {
                    own.Add(c);
                }
                else
                {
                    others.Add(c);
                }
            }

            Vector2 v = rb.velocity;
            if (v.x != 0f)
            {
                rb.position = rb.position + new Vector2(v.x * dt, 0f);
                float push = AxisPush(own, others, 0, v.x * dt);
                // A blocked axis simply loses its velocity, with no bounce and no friction on the
                // other axis; Unity applies the friction and bounciness of the physics materials,
                // or their defaults when none is set.
                if (push != 0f)
                {
                    rb.position = rb.position + new Vector2(push, 0f);
                    v.x = 0f;
                }
            }
            if (v.y != 0f)
            {
                rb.position = rb.position + new Vector2(0f, v.y * dt);
                float push = AxisPush(own, others, 1, v.y * dt);
                if (push != 0f)
                {
                    rb.position = rb.position + new Vector2(0f, push);
                    v.y = 0f;
                }
            }

            // Overlaps not caused by this step's motion (spawned inside, or something moved into us).
            for (int pass = 0; pass < 4; pass++)
            {
                bool moved = false;
                foreach (Collider2D a in own)
                {
                    foreach (Collider2D b in others)
                    {
                        Bounds ab = a.bounds;
                        Bounds bb = b.bounds;
                        float ox = Math.Min(ab.max.x, bb.max.x) - Math.Max(ab.min.x, bb.min.x);
                        float oy = Math.Min(ab.max.y, bb.max.y) - Math.Max(ab.min.y, bb.min.y);
                        if (ox <= Slop || oy <= Slop)
                        {
                            continue;
                        }
                        bool useX = rb.FrozenY || (!rb.FrozenX && ox < oy);
                        if (useX && rb.FrozenX)
                        {
                            continue;
                        }
                        if (useX)
                        {
                            float s = ab.center.x >= bb.center.x ? 1f : -1f;
                            rb.position = rb.position + new Vector2(s * ox, 0f);
                            if (v.x * s < 0f)
                            {
                                v.x = 0f;
                            }
                        }
                        else
                        {
                            float s = ab.center.y >= bb.center.y ? 1f : -1f;
                            rb.position = rb.position + new Vector2(0f, s * oy);
                            if (v.y * s < 0f)
                            {
                                v.y = 0f;
                            }
                        }
                        moved = true;
                    }
                }
                if (!moved)
                {
                    break;
                }
            }
            rb.velocity = v;
        }

        // How far to move back along one axis (0 = x, 1 = y) so no own box penetrates another because of this
        // step's motion `moving`; 0 when none does. Deeper, older overlaps are left to the least-penetration pass.
        private static float AxisPush(List<Collider2D> own, List<Collider2D> others, int axis, float moving)
        {
            float push = 0f;
            foreach (Collider2D a in own)
            {
                Bounds ab = a.bounds;
                foreach (Collider2D b in others)
                {
                    Bounds bb = b.bounds;
                    float ox = Math.Min(ab.max.x, bb.max.x) - Math.Max(ab.min.x, bb.min.x);
                    float oy = Math.Min(ab.max.y, bb.max.y) - Math.Max(ab.min.y, bb.min.y);
                    if (ox <= Slop || oy <= Slop)
                    {
                        continue;
                    }
                    float need;
                    if (axis == 0)
                    {
                        need = moving > 0f ? bb.min.x - ab.max.x : bb.max.x - ab.min.x;
                    }
                    else
                    {
                        need = moving > 0f ? bb.min.y - ab.max.y : bb.max.y - ab.min.y;
                    }
                    if (Math.Abs(need) > Math.Abs(moving) + Slop)
                    {
                        continue;
                    }
                    if (Math.Abs(need) > Math.Abs(push))
                    {
                        push = need;
                    }
                }
            }
            return push;
        }

        private static void SendContactMessages(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            var now = new Dictionary<Pair, Contact>();
            var boxes = new List<(Collider2D c, Bounds b)>();
            foreach (Collider2D c in colliders)
            {
                boxes.Add((c, c.bounds));
            }
            boxes.Sort((p, q) => p.b.min.x.CompareTo(q.b.min.x));

            for (int i = 0; i < boxes.Count; i++)
            {
                Collider2D a = boxes[i].c;
                Bounds ab = boxes[i].b;
                Rigidbody2D ra = bodyOf[a];
                for (int j = i + 1; j < boxes.Count && boxes[j].b.min.x <= ab.max.x + Skin; j++)
                {
                    Collider2D b = boxes[j].c;
                    Bounds bb = boxes[j].b;
                    Rigidbody2D rbb = bodyOf[b];
                    if ((ra == null && rbb == null) || (ra != null && ReferenceEquals(ra, rbb)))
                    {
                        continue;
                    }
                    float ox = Math.Min(ab.max.x, bb.max.x) - Math.Max(ab.min.x, bb.min.x);
                    float oy = Math.Min(ab.max.y, bb.max.y) - Math.Max(ab.min.y, bb.min.y);
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger)
                    {
                        // As Unity: two static sides never meet.
                        if (!IsMoving(ra) && !IsMoving(rbb))
                        {
                            continue;
                        }
                        if (ox < 0f || oy < 0f)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Collisions need a dynamic body on one side.
                        if (!IsDynamic(ra) && !IsDynamic(rbb))
                        {
                            continue;
                        }
                        if (ox < -Skin || oy < -Skin || (ox < 0f && oy < 0f))
                        {
                            continue;
                        }
                    }
                    now[new Pair(a, b)] = new Contact { trigger = trigger, ab = ab, bb = bb, ra = ra, rb = rbb };
                }
            }

            var events = new List<Action>();
            foreach (KeyValuePair<Pair, Contact> kv in now)
            {
                bool existed = contacts.TryGetValue(kv.Key, out Contact old) && old.trigger == kv.Value.trigger;
                Pair p = kv.Key;
                Contact c = kv.Value;
                string suffix = existed ? "Stay2D" : "Enter2D";
                events.Add(() => Deliver(p, c, suffix));
            }
            foreach (KeyValuePair<Pair, Contact> kv in contacts)
            {
                if (!now.TryGetValue(kv.Key, out Contact n) || n.trigger != kv.Value.trigger)
                {
                    Pair p = kv.Key;
                    Contact c = kv.Value;
                    events.Add(() => Deliver(p, c, "Exit2D"));
                }
            }
            contacts = now;
            foreach (Action e in events)
            {
                e();
            }
        }

        private static bool IsMoving(Rigidbody2D rb) => rb != null && rb.bodyType != RigidbodyType2D.Static;

        private static bool IsDynamic(Rigidbody2D rb) => rb != null && rb.bodyType == RigidbodyType2D.Dynamic;

        private static void Deliver(Pair p, Contact c, string suffix)
        {
            if (c.trigger)
            {
                Send(p.a, c.ra, "OnTrigger" + suffix, p.b);
                Send(p.b, c.rb, "OnTrigger" + suffix, p.a);
            }
            else
            {
                Send(p.a, c.ra, "OnCollision" + suffix, MakeCollision(p.a, c.ra, c.ab, p.b, c.rb, c.bb));
                Send(p.b, c.rb, "OnCollision" + suffix, MakeCollision(p.b, c.rb, c.bb, p.a, c.ra, c.ab));
            }
        }

        // Sends to the collider's object and, when different, to its body's object.
        private static void Send(Collider2D receiver, Rigidbody2D rb, string message, object arg)
        {
            if (receiver == null)
            {
                return;
            }
            GameObject go = receiver.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && !ReferenceEquals(rb.gameObject, go))
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Contacts along the shared face; normal points from `other` towards `self`.
        private static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, Bounds sb, Collider2D other, Rigidbody2D otherBody,
            Bounds ob)
        {
            float ox = Math.Min(sb.max.x, ob.max.x) - Math.Max(sb.min.x, ob.min.x);
            float oy = Math.Min(sb.max.y, ob.max.y) - Math.Max(sb.min.y, ob.min.y);
            var points = new List<ContactPoint2D>();
            if (ox < oy)
            {
                float s = sb.center.x >= ob.center.x ? 1f : -1f;
                float x = s > 0f ? (sb.min.x + ob.max.x) * 0.5f : (sb.max.x + ob.min.x) * 0.5f;
                float y0 = Math.Max(sb.min.y, ob.min.y);
                float y1 = Math.Min(sb.max.y, ob.max.y);
                points.Add(new ContactPoint2D(new Vector2(x, y0), new Vector2(s, 0f), other, self));
                if (y1 - y0 > Slop)
                {
                    points.Add(new ContactPoint2D(new Vector2(x, y1), new Vector2(s, 0f), other, self));
                }
            }
            else
            {
                float s = sb.center.y >= ob.center.y ? 1f : -1f;
                float y = s > 0f ? (sb.min.y + ob.max.y) * 0.5f : (sb.max.y + ob.min.y) * 0.5f;
                float x0 = Math.Max(sb.min.x, ob.min.x);
                float x1 = Math.Min(sb.max.x, ob.max.x);
                points.Add(new ContactPoint2D(new Vector2(x0, y), new Vector2(0f, s), other, self));
                if (x1 - x0 > Slop)
                {
                    points.Add(new ContactPoint2D(new Vector2(x1, y), new Vector2(0f, s), other, self));
                }
            }
            return new Collision2D(other, otherBody, self, selfBody, points.ToArray());
        }

        private struct Contact
        {
            public bool trigger;
            public Bounds ab;
            public Bounds bb;
            public Rigidbody2D ra;
            public Rigidbody2D rb;
        }

        // An unordered pair of colliders compared by reference.
        private readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a;
            public readonly Collider2D b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }

            public override bool Equals(object obj) => obj is Pair p && Equals(p);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        private sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            public static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();

            public bool Equals(T x, T y) => ReferenceEquals(x, y);

            public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
