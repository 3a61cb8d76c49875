// Stand-in for the Unity engine: 2D physics. Bodies move by their velocity, queries find
// colliders by shape and layer, and starting overlaps send trigger or collision messages. There is
// no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public bool simulated = true;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;
        internal Vector2? pendingMove;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void MovePosition(Vector2 p) => pendingMove = p;
    }

    /// <summary>A circle or a turned box in world space.</summary>
    internal struct Shape
    {
        public bool circle;
        public Vector2 c, ax, ay;
        public float hx, hy, r;

        public Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - c;
            if (circle) return d.magnitude <= r ? p : c + d.normalized * r;
            float u = Mathf.Clamp(Vector2.Dot(d, ax), -hx, hx);
            float v = Mathf.Clamp(Vector2.Dot(d, ay), -hy, hy);
            return c + ax * u + ay * v;
        }

        float Extent(Vector2 axis) => circle ? r : hx * Math.Abs(Vector2.Dot(ax, axis)) + hy * Math.Abs(Vector2.Dot(ay, axis));

        public bool Overlaps(Shape o)
        {
            if (circle && o.circle) return Vector2.Distance(c, o.c) <= r + o.r;
            if (circle) return o.Overlaps(this);
            if (o.circle) return Vector2.Distance(Closest(o.c), o.c) <= o.r;
            foreach (Vector2 axis in new[] { ax, ay, o.ax, o.ay })
            {
                if (Math.Abs(Vector2.Dot(o.c - c, axis)) > Extent(axis) + o.Extent(axis)) return false;
            }
            return true;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public bool usedByEffector;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Shape Shape();

        public Vector2 ClosestPoint(Vector2 position) => Shape().Closest(position);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape Shape()
        {
            Vector3 scale = transform.lossyScale;
            return new Shape
            {
                c = transform.TransformPoint(offset),
                ax = transform.right,
                ay = transform.up,
                hx = Math.Abs(size.x * scale.x) / 2f,
                hy = Math.Abs(size.y * scale.y) / 2f
            };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape Shape()
        {
            Vector3 scale = transform.lossyScale;
            return new Shape { circle = true, c = transform.TransformPoint(offset), r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)) };
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public sealed class Collision2D
    {
        readonly ContactPoint2D contact;

        internal Collision2D(Collider2D other, Vector2 point)
        {
            collider = other;
            contact = new ContactPoint2D { point = point };
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;

        public ContactPoint2D GetContact(int index) => index == 0 ? contact : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders(int layerMask) => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToArray();

        static Collider2D[] Overlap(Shape s, int layerMask) => Colliders(layerMask).Where(c => c.Shape().Overlaps(s)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            return Overlap(new Shape { circle = true, c = point, r = radius }, layerMask);
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = -1)
        {
            var s = new Shape { c = (pointA + pointB) / 2f, ax = new Vector2(1f, 0f), ay = Vector2.up };
            s.hx = Math.Abs(pointA.x - pointB.x) / 2f;
            s.hy = Math.Abs(pointA.y - pointB.y) / 2f;
            return Overlap(s, layerMask);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            return Colliders(layerMask).FirstOrDefault(c => Vector2.Distance(c.ClosestPoint(point), point) < 1e-6f);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((collider1, collider2));
                ignored.Add((collider2, collider1));
            }
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }

        /// <summary>One fixed step: move the bodies, then report the overlaps that began.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated))
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += gravity * rb.gravityScale * dt;
                if (rb.pendingMove.HasValue) rb.position = rb.pendingMove.Value;
                else if (rb.bodyType != RigidbodyType2D.Static) rb.position += rb.velocity * dt;
                rb.pendingMove = null;
            }
            Collider2D[] all = Colliders(-1);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Unlike Unity's default, two kinematic bodies, or a kinematic body and a
                    // collider without a dynamic body, still report collisions here.
                    if ((ra is null && rb is null) || ReferenceEquals(ra, rb) || ignored.Contains((a, b))) continue;
                    if (!a.Shape().Overlaps(b.Shape())) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D(b, b.ClosestPoint(a.transform.position)));
                        Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D(a, a.ClosestPoint(b.transform.position)));
                    }
                }
            }
            // Only the start of an overlap is reported: no OnTriggerStay2D, OnTriggerExit2D,
            // OnCollisionStay2D or OnCollisionExit2D messages are sent, unlike Unity.
            touching = now;
        }
    }
}
