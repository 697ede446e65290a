// Stands in for Unity's 2D physics: circle bodies bouncing off boxes, triggers, contacts and circle casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// No gravity or drag acts on bodies here; Unity's Rigidbody2D falls under a gravityScale
        /// of 1 by default.
        /// </summary>
        public Vector2 velocity;
        public float mass = 1;
        public void AddForce(Vector2 force, ForceMode2D mode) { velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime); }
    }

    // No scale: offsets and sizes are world units.
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 centre => (Vector2)transform.position + offset;
    }

    public class BoxCollider2D : Collider2D { public Vector2 size; }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal List<BoxCollider2D> inside = new List<BoxCollider2D>();
    }

    // collider is the other one.
    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 centroid;
    }

    public static class Physics2D
    {
        // The first solid box that the circle meets going from origin along direction; its collider is null if none.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            Vector2 d = direction.normalized;
            float best = float.MaxValue;
            foreach (BoxCollider2D box in Engine.Live().OfType<BoxCollider2D>())
            {
                // Triggers are skipped, whereas Unity's casts hit triggers while
                // Physics2D.queriesHitTriggers keeps its default of true.
                if (!box.enabled || box.isTrigger) continue;
                Vector2 c = box.centre, h = box.size / 2 + new Vector2(radius, radius);
                float tmin = 0, tmax = float.MaxValue;
                if (Slab(origin.x, d.x, c.x - h.x, c.x + h.x, ref tmin, ref tmax) && Slab(origin.y, d.y, c.y - h.y, c.y + h.y, ref tmin, ref tmax) && tmin < best)
                {
                    best = tmin;
                    hit.collider = box;
                    hit.centroid = origin + d * tmin;
                }
            }
            return hit;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-7f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            tmin = Math.Max(tmin, Math.Min(a, b));
            tmax = Math.Min(tmax, Math.Max(a, b));
            return tmin <= tmax;
        }

        // Moves each body with an enabled circle in substeps no longer than half its radius.
        internal static void Step(List<Component> live, float dt)
        {
            List<BoxCollider2D> boxes = live.OfType<BoxCollider2D>().ToList();
            foreach (Rigidbody2D body in live.OfType<Rigidbody2D>().ToList())
            {
                CircleCollider2D circle = body.GetComponent<CircleCollider2D>();
                if (circle == null) continue;
                int n = Math.Max(1, (int)Math.Ceiling(body.velocity.magnitude * dt / (circle.radius / 2)));
                for (int i = 0; i < n && circle.isActiveAndEnabled; i++)
                {
                    body.transform.position += (Vector3)(body.velocity * (dt / n));
                    Contacts(body, circle, boxes);
                }
            }
        }

        // A trigger gets OnTriggerEnter2D once per entry; a solid box turns the circle back from the side it meets.
        static void Contacts(Rigidbody2D body, CircleCollider2D circle, List<BoxCollider2D> boxes)
        {
            GameObject g = body.gameObject;
            float r = circle.radius;
            var now = new List<BoxCollider2D>();
            foreach (BoxCollider2D box in boxes)
            {
                if (!circle.isActiveAndEnabled) return;
                if (!box.isActiveAndEnabled || box.gameObject == g) continue;
                Vector2 p = circle.centre, c = box.centre, h = box.size / 2, q = p - c;
                Vector2 d = p - new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
                if (d.magnitude >= r) continue;
                if (box.isTrigger)
                {
                    now.Add(box);
                    if (circle.inside.Contains(box)) continue;
                    // Leaving a trigger sends no OnTriggerExit2D here, unlike Unity.
                    Engine.SendAll(g, "OnTriggerEnter2D", box);
                    Engine.SendAll(box.gameObject, "OnTriggerEnter2D", circle);
                    continue;
                }
                Vector2 v = body.velocity;
                // The reflected speed is kept in full whatever the material, whereas Unity's
                // default material has no bounce.
                if (Math.Abs(q.x) - h.x > Math.Abs(q.y) - h.y)
                {
                    float s = q.x >= 0 ? 1 : -1;
                    if (v.x * s < 0) v.x = -v.x;
                    p.x = c.x + s * (h.x + r);
                }
                else
                {
                    float s = q.y >= 0 ? 1 : -1;
                    if (v.y * s < 0) v.y = -v.y;
                    p.y = c.y + s * (h.y + r);
                }
                body.velocity = v;
                body.transform.position = new Vector3(p.x - circle.offset.x, p.y - circle.offset.y, body.transform.position.z);
                // OnCollisionEnter2D goes out on every contact substep, with no Stay or Exit
                // messages; Unity sends Enter once per touch.
                Engine.SendAll(g, "OnCollisionEnter2D", new Collision2D { collider = box });
                Engine.SendAll(box.gameObject, "OnCollisionEnter2D", new Collision2D { collider = circle });
            }
            circle.inside = now;
        }
    }
}
