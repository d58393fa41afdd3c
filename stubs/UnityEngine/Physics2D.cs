// Stand-in for Unity's 2D physics, not Unity's code: axis-aligned boxes, bodies moved by velocity and
// gravity and stopped by solid colliders, and trigger and collision messages sent to both sides when a
// contact begins or ends, also when a collider is disabled or destroyed.
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Collections
{
    /// <summary>
    /// Only Temp is defined here, while Unity.Collections also has values such as TempJob and
    /// Persistent.
    /// </summary>
    public enum Allocator { Temp }
}

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center => (Vector2)transform.position + offset;
        internal abstract Vector2 Extents { get; }
        internal override void Disabled() => Physics2D.Remove(this);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 Extents => new Vector2(size.x * Mathf.Abs(transform.localScale.x), size.y * Mathf.Abs(transform.localScale.y)) / 2f;
    }

    /// <summary>
    /// Only velocity and gravity scale exist here; Unity's Rigidbody2D also has body type, mass,
    /// drag and constraints, none of which play any part in this stub.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1f;
    }

    public struct ContactPoint2D
    {
        /// <summary>Points from the other collider towards the one receiving the message.</summary>
        public Vector2 normal;
    }

    public class Collision2D
    {
        readonly ContactPoint2D _contact;

        internal Collision2D(Collider2D other, Vector2 normal)
        {
            collider = other;
            _contact = new ContactPoint2D { normal = normal };
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        /// <summary>
        /// The index is ignored and every index gives the one contact, whereas Unity returns the
        /// contact at that index.
        /// </summary>
        public ContactPoint2D GetContact(int index) => _contact;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;

        public static ContactFilter2D noFilter => new ContactFilter2D { useTriggers = true };
    }

    public static class Physics2D
    {
        const float Tolerance = 1e-4f;
        const float ContactDistance = 0.01f;

        /// <summary>
        /// Fixed in this stub; Unity's Physics2D.gravity has this default but can be set.
        /// </summary>
        static readonly Vector2 Gravity = new Vector2(0f, -9.81f);
        internal static readonly List<(Collider2D a, Collider2D b)> contacts = new List<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Allocator allocator) =>
            Engine.Live<Collider2D>().Where(c => c.gameObject != collider.gameObject && (contactFilter.useTriggers || !c.isTrigger)
                && Within(collider, c, -Tolerance)).ToArray();

        // How far apart two boxes are on each axis; negative where they overlap.
        static Vector2 Gap(Collider2D a, Collider2D b) => new Vector2(
            Mathf.Abs(a.Center.x - b.Center.x) - a.Extents.x - b.Extents.x,
            Mathf.Abs(a.Center.y - b.Center.y) - a.Extents.y - b.Extents.y);

        // Whether the boxes come closer than reach on both axes; a negative reach asks for an overlap.
        static bool Within(Collider2D a, Collider2D b, float reach)
        {
            Vector2 gap = Gap(a, b);
            return gap.x < reach && gap.y < reach;
        }

        internal static void Simulate(float step)
        {
            List<Collider2D> colliders = Engine.Live<Collider2D>();
            List<Collider2D> solids = colliders.Where(c => !c.isTrigger).ToList();

            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                body.linearVelocity += Gravity * body.gravityScale * step;
                Collider2D own = body.GetComponent<Collider2D>();
                Vector2 move = body.linearVelocity * step;
                if (own != null && own.isActiveAndEnabled && !own.isTrigger)
                {
                    float x = Sweep(own, solids, move.x, true);
                    if (x != move.x) body.linearVelocity.x = 0f;
                    body.transform.position += new Vector3(x, 0f, 0f);
                    float y = Sweep(own, solids, move.y, false);
                    if (y != move.y) body.linearVelocity.y = 0f;
                    body.transform.position += new Vector3(0f, y, 0f);
                }
                else body.transform.position += (Vector3)move;
            }

            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    if (Within(a, b, a.isTrigger || b.isTrigger ? -Tolerance : ContactDistance)) now.Add((a, b));
                }
            }
            foreach (var contact in contacts.Except(now).ToList()) End(contact);
            foreach (var contact in now.Except(contacts).ToList())
            {
                contacts.Add(contact);
                Notify(contact.Item1, contact.Item2, "Enter2D");
            }
        }

        // Moves the box along one axis as far as the solids let it.
        static float Sweep(Collider2D own, List<Collider2D> solids, float distance, bool alongX)
        {
            foreach (Collider2D solid in solids)
            {
                if (solid.gameObject == own.gameObject) continue;
                Vector2 gap = Gap(own, solid);
                float along = alongX ? gap.x : gap.y;
                float across = alongX ? gap.y : gap.x;
                float side = alongX ? own.Center.x - solid.Center.x : own.Center.y - solid.Center.y;
                if (across >= -Tolerance || along < -Tolerance || side * distance >= 0f) continue;
                if (Mathf.Abs(distance) > along) distance = Mathf.Sign(distance) * along;
            }
            return distance;
        }

        internal static void Remove(Collider2D collider)
        {
            foreach (var contact in contacts.Where(c => c.a == collider || c.b == collider).ToList()) End(contact);
        }

        static void End((Collider2D a, Collider2D b) contact)
        {
            contacts.Remove(contact);
            Notify(contact.a, contact.b, "Exit2D");
        }

        static void Notify(Collider2D a, Collider2D b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendAll(a.gameObject, "OnTrigger" + phase, b);
                Engine.SendAll(b.gameObject, "OnTrigger" + phase, a);
            }
            else
            {
                Engine.SendAll(a.gameObject, "OnCollision" + phase, new Collision2D(b, Normal(a, b)));
                Engine.SendAll(b.gameObject, "OnCollision" + phase, new Collision2D(a, Normal(b, a)));
            }
        }

        static Vector2 Normal(Collider2D to, Collider2D from)
        {
            Vector2 gap = Gap(to, from);
            return gap.y > gap.x
                ? new Vector2(0f, Mathf.Sign(to.Center.y - from.Center.y))
                : new Vector2(Mathf.Sign(to.Center.x - from.Center.x), 0f);
        }
    }
}
