// Stand-in for the Unity engine's 2D physics: one kind of moving body (a Rigidbody2D with a
// CircleCollider2D) bouncing off axis-aligned BoxCollider2D boxes, with collision messages, and a
// circle sweep for CapsuleCast. Not Unity's physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical, Horizontal }

    public class Rigidbody2D : Component
    {
        [SerializeField] public Vector2 velocity;
        /// <summary>Degrees a second, counter-clockwise.</summary>
        [SerializeField] public float angularVelocity;
        [SerializeField] public float drag;
        [SerializeField] public float angularDrag = 0.05f;

        public Vector2 position { get => transform.position; set => transform.position = value; }
    }

    /// <summary>
    /// Unity's Collider2D has no friction field; there, friction comes from a PhysicsMaterial2D.
    /// </summary>
    public class Collider2D : Behaviour
    {
        [SerializeField] public Vector2 offset;
        /// <summary>How much of the sliding speed a contact turns into spin.</summary>
        [SerializeField] public float friction = 0.1f;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Both the centre and the size ignore the transform's rotation, so the box stays
        /// axis-aligned, while Unity turns a BoxCollider2D with its transform.
        /// </summary>
        internal Vector2 Center => (Vector2)transform.position + new Vector2(offset.x * transform.localScale.x, offset.y * transform.localScale.y);
        internal Vector2 HalfSize => new Vector2(Mathf.Abs(size.x * transform.localScale.x) / 2, Mathf.Abs(size.y * transform.localScale.y) / 2);

        internal Vector2 ClosestPoint(Vector2 point)
        {
            Vector2 c = Center, h = HalfSize;
            return new Vector2(Mathf.Clamp(point.x, c.x - h.x, c.x + h.x), Mathf.Clamp(point.y, c.y - h.y, c.y + h.y));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] public float radius = 0.5f;

        internal float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y));
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
    }

    public static class Physics2D
    {
        const float Skin = 0.01f;
        static readonly HashSet<(Rigidbody2D body, BoxCollider2D box)> touching = new HashSet<(Rigidbody2D, BoxCollider2D)>();

        internal static void Reset() => touching.Clear();

        static List<BoxCollider2D> Boxes() => Engine.components.OfType<BoxCollider2D>().Where(b => b.isActiveAndEnabled).ToList();

        /// <summary>
        /// Moves each free body in small steps; a body that meets a box is pushed out and its
        /// speed reflected (restitution 1), and friction turns part of the sliding speed into spin.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (var body in Engine.components.OfType<Rigidbody2D>().ToList())
            {
                if (body.isDestroyed || !body.gameObject.activeInHierarchy) continue;
                var circle = body.GetComponent<CircleCollider2D>();
                // A body without an enabled circle collider is not moved at all, while Unity moves
                // a body by its velocity whatever colliders it has.
                if (circle == null || !circle.enabled) continue;
                // No gravity is added here; Unity adds Physics2D.gravity times gravityScale, which
                // defaults to 1, to every dynamic body each step.
                body.velocity *= 1f / (1f + dt * body.drag);
                body.angularVelocity *= 1f / (1f + dt * body.angularDrag);
                float radius = circle.WorldRadius;
                int steps = Math.Max(1, Mathf.CeilToInt(body.velocity.magnitude * dt / (radius * 0.25f)));
                var touchedNow = new HashSet<BoxCollider2D>();
                for (int i = 0; i < steps && body.gameObject.activeInHierarchy; i++)
                {
                    body.position += body.velocity * (dt / steps);
                    foreach (var box in Boxes())
                    {
                        // Only boxes are tested, so two moving circles pass through each other,
                        // unlike Unity.
                        if (box.gameObject == body.gameObject || !box.isActiveAndEnabled || !body.gameObject.activeInHierarchy) continue;
                        Collide(body, circle, box, radius, touchedNow);
                    }
                }
                foreach (var pair in touching.Where(p => p.body == body && !touchedNow.Contains(p.box)).ToList())
                {
                    touching.Remove(pair);
                    Send(body.gameObject, "OnCollisionExit2D", new Collision2D { contacts = new ContactPoint2D[0] });
                    Send(pair.box.gameObject, "OnCollisionExit2D", new Collision2D { contacts = new ContactPoint2D[0] });
                }
            }
        }

        static void Collide(Rigidbody2D body, CircleCollider2D circle, BoxCollider2D box, float radius, HashSet<BoxCollider2D> touchedNow)
        {
            Vector2 centre = body.position;
            Vector2 point = box.ClosestPoint(centre);
            Vector2 normal;
            float penetration;
            float distance = (centre - point).magnitude;
            if (distance > 1E-05f)
            {
                if (distance > radius + Skin) return;
                normal = (centre - point) / distance;
                penetration = radius - distance;
            }
            else
            {
                Vector2 c = box.Center, h = box.HalfSize;
                float left = centre.x - (c.x - h.x), right = c.x + h.x - centre.x, bottom = centre.y - (c.y - h.y), top = c.y + h.y - centre.y;
                float min = Math.Min(Math.Min(left, right), Math.Min(bottom, top));
                if (min == left) { normal = new Vector2(-1, 0); point = new Vector2(c.x - h.x, centre.y); }
                else if (min == right) { normal = new Vector2(1, 0); point = new Vector2(c.x + h.x, centre.y); }
                else if (min == bottom) { normal = new Vector2(0, -1); point = new Vector2(centre.x, c.y - h.y); }
                else { normal = new Vector2(0, 1); point = new Vector2(centre.x, c.y + h.y); }
                penetration = radius + min;
            }
            touchedNow.Add(box);
            if (penetration <= 0) return;

            body.position = centre + normal * (penetration + 0.001f);
            Vector2 velocity = body.velocity;
            float normalSpeed = Vector2.Dot(velocity, normal);
            if (normalSpeed < 0)
            {
                // The normal speed is reversed in full, so every hit bounces back at the same
                // speed; Unity's default bounciness is 0, which stops the motion along the normal
                // instead.
                velocity -= normal * (2 * normalSpeed);
                var tangent = new Vector2(-normal.y, normal.x);
                float spin = body.angularVelocity * Mathf.Deg2Rad;
                float slip = Vector2.Dot(velocity, tangent) - spin * radius;
                float limit = Mathf.Max(box.friction, circle.friction) * 2 * Mathf.Abs(normalSpeed);
                float impulse = Mathf.Clamp(slip / 3, -limit, limit);
                velocity -= tangent * impulse;
                body.angularVelocity = (spin + 2 * impulse / radius) * Mathf.Rad2Deg;
                body.velocity = velocity;
            }
            if (touching.Add((body, box)))
            {
                var contact = new ContactPoint2D { point = point };
                Send(body.gameObject, "OnCollisionEnter2D", new Collision2D { contacts = new[] { contact } });
                Send(box.gameObject, "OnCollisionEnter2D", new Collision2D { contacts = new[] { contact } });
            }
        }

        static void Send(GameObject target, string message, Collision2D collision)
        {
            if (target.isDestroyed || !target.activeInHierarchy) return;
            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour.awoken) Engine.SendMessage(behaviour, message, collision);
            }
        }

        /// <summary>
        /// Sweeps a circle (the capsule's smaller side is its diameter) from origin along
        /// direction and returns the first enabled box on the masked layers that it meets.
        /// </summary>
        public static RaycastHit2D CapsuleCast(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            // Unlike Unity, the capsule's direction and angle are ignored, and the sweep uses a
            // circle whose diameter is the smaller side of size.
            float radius = Mathf.Min(size.x, size.y) / 2;
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            // Only boxes can be hit here, while Unity's cast meets any kind of collider on the
            // masked layers.
            foreach (var box in Boxes())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float t = SweepTime(origin, dir, radius, box);
                if (t < 0 || t > distance || t >= bestT) continue;
                bestT = t;
                Vector2 centre = origin + dir * t;
                Vector2 point = box.ClosestPoint(centre);
                Vector2 normal = (centre - point).magnitude > 1E-05f ? (centre - point).normalized : -dir;
                // Only collider, point and normal are set, whereas Unity's hit also reports
                // distance, fraction and centroid.
                best = new RaycastHit2D { collider = box, point = point, normal = normal };
            }
            return best;
        }

        /// <summary>The distance the circle travels before it touches the box, or -1.</summary>
        static float SweepTime(Vector2 origin, Vector2 dir, float radius, BoxCollider2D box)
        {
            Vector2 c = box.Center, h = box.HalfSize;
            if ((origin - box.ClosestPoint(origin)).magnitude < radius) return 0;
            float best = -1;
            // The box grown by the radius on each axis: a hit on one of its faces counts where
            // the circle meets the flat side.
            float tMin = 0, tMax = float.PositiveInfinity;
            Vector2 lo = c - h - new Vector2(radius, radius), hi = c + h + new Vector2(radius, radius);
            bool slabHit = true;
            for (int axis = 0; axis < 2 && slabHit; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                float l = axis == 0 ? lo.x : lo.y, u = axis == 0 ? hi.x : hi.y;
                if (Math.Abs(d) < 1E-08f)
                {
                    if (o < l || o > u) slabHit = false;
                    continue;
                }
                float t1 = (l - o) / d, t2 = (u - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) slabHit = false;
            }
            if (slabHit)
            {
                Vector2 q = origin + dir * tMin;
                bool withinX = q.x >= c.x - h.x - 1E-04f && q.x <= c.x + h.x + 1E-04f;
                bool withinY = q.y >= c.y - h.y - 1E-04f && q.y <= c.y + h.y + 1E-04f;
                if (withinX || withinY) best = tMin;
            }
            // The rounded corners.
            foreach (var corner in new[] { new Vector2(c.x - h.x, c.y - h.y), new Vector2(c.x + h.x, c.y - h.y), new Vector2(c.x - h.x, c.y + h.y), new Vector2(c.x + h.x, c.y + h.y) })
            {
                Vector2 m = origin - corner;
                float b = Vector2.Dot(m, dir), cc = m.sqrMagnitude - radius * radius;
                float disc = b * b - cc;
                if (disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t >= 0 && (best < 0 || t < best)) best = t;
            }
            return best;
        }
    }
}
