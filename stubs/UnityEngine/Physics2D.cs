// Stands in for the Unity engine, which can't be had here: plain 2D physics for circles and
// axis-aligned boxes. Each step moves the bodies, pushes solid overlaps apart and sends the trigger
// and collision messages to the scripts on each collider's own GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal abstract Vector2 half { get; }
        internal abstract float radius2D { get; }

        // Signed distance from this shape to a box of that half size rounded by that radius (below
        // zero they overlap), and the way from this one to the other.
        internal float Gap(Vector2 center, Vector2 otherHalf, float otherRadius, out Vector2 normal)
        {
            Vector2 d = center - (Vector2)transform.position;
            Vector2 q = new Vector2(Math.Abs(d.x) - half.x - otherHalf.x, Math.Abs(d.y) - half.y - otherHalf.y);
            Vector2 outside = new Vector2(Math.Max(q.x, 0), Math.Max(q.y, 0));
            float sx = d.x < 0 ? -1 : 1, sy = d.y < 0 ? -1 : 1;
            normal = outside.magnitude > 0 ? new Vector2(sx * outside.x, sy * outside.y).normalized : q.x > q.y ? new Vector2(sx, 0) : new Vector2(0, sy);
            return outside.magnitude + Math.Min(Math.Max(q.x, q.y), 0) - radius2D - otherRadius;
        }

        internal float Gap(Collider2D other, out Vector2 normal) => Gap(other.transform.position, other.half, other.radius2D, out normal);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 half => default;
        internal override float radius2D => radius;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 half => size * 0.5f;
        internal override float radius2D => 0;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        internal Vector2? target;

        public void MovePosition(Vector2 position) => target = position;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        // Solid colliders apart by no more than this still touch, so a body pushed out stays in contact.
        const float ContactDistance = 0.02f;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // The ray runs along z, so the cast finds what overlaps the circle at its origin.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) =>
            Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Gap(origin, default, radius, out _) < 0)
                .Select(c => new RaycastHit2D { collider = c }).ToArray();

        static List<Collider2D> Colliders() => Engine.All<Collider2D>().Where(c => c.running).ToList();

        internal static void Simulate()
        {
            foreach (Rigidbody2D body in Engine.All<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy))
            {
                body.transform.position = body.target ?? (Vector2)body.transform.position + body.velocity * Time.deltaTime;
                body.target = null;
            }
            List<Collider2D> all = Colliders();
            var pairs = (from i in Enumerable.Range(0, all.Count) from j in Enumerable.Range(i + 1, all.Count - i - 1)
                         where all[i].transform.root != all[j].transform.root select (all[i], all[j])).ToList();
            for (int pass = 0; pass < 4; pass++)
            {
                pairs.ForEach(Separate);
            }
            HashSet<(Collider2D, Collider2D)> touching = pairs.Where(p => p.Item1.Gap(p.Item2, out _) < (p.Item1.isTrigger || p.Item2.isTrigger ? 0 : ContactDistance)).ToHashSet();
            foreach ((Collider2D a, Collider2D b) in touching)
            {
                Report(a, b, contacts.Remove((a, b)) | contacts.Remove((b, a)) ? "Stay" : "Enter");
            }
            foreach ((Collider2D a, Collider2D b) in contacts)
            {
                Report(a, b, "Exit");
            }
            contacts = touching;
        }

        // A body with a Rigidbody2D moves out of a solid collider it overlaps; two bodies move half each.
        static void Separate((Collider2D a, Collider2D b) pair)
        {
            Rigidbody2D first = pair.a.GetComponent<Rigidbody2D>(), second = pair.b.GetComponent<Rigidbody2D>();
            float gap = pair.a.Gap(pair.b, out Vector2 normal);
            if (pair.a.isTrigger || pair.b.isTrigger || gap >= 0 || (!first && !second))
            {
                return;
            }
            Vector3 push = normal * (gap * (first && second ? 0.5f : 1));
            if (first)
            {
                first.transform.position += push;
            }
            if (second)
            {
                second.transform.position -= push;
            }
        }

        static void Report(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            if (!(trigger && phase == "Stay"))
            {
                Tell(a, b, trigger, phase);
                Tell(b, a, trigger, phase);
            }
        }

        static void Tell(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            foreach (MonoBehaviour script in self.gameObject.components.OfType<MonoBehaviour>().Where(s => s).ToList())
            {
                Engine.Send(script, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", trigger ? other : new Collision2D { collider = other });
            }
        }
    }
}
