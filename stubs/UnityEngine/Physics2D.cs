// Stand-in for Unity's engine (UnityEngine): 2D physics reduced to what the game uses: velocities that move bodies, and overlap
// tests between box and circle colliders that send OnTriggerEnter2D or OnCollisionEnter2D once, when an overlap begins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Starts at 0 here, unlike Unity's default of 1, and Step never applies gravity, so a body
        /// moves only by its velocity.
        /// </summary>
        public float gravityScale;
        public bool simulated = true;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal virtual Rect Bounds { get { return new Rect(); } }
        internal Vector2 Center
        {
            get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Rect Bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float w = Mathf.Abs(size.x * s.x), h = Mathf.Abs(size.y * s.y);
                return new Rect(Center.x - w / 2, Center.y - h / 2, w, h);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Rect Bounds { get { float r = WorldRadius; return new Rect(Center.x - r, Center.y - r, 2 * r, 2 * r); } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name) { return Array.IndexOf(s_Layers, name); }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> s_Contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            var bodies = Engine.s_Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null && b.simulated).ToList();
            // Bodies move with no collision response, so solid colliders pass through each other,
            // which Unity's solver prevents.
            foreach (Rigidbody2D b in bodies) if (b.velocity != Vector2.zero) b.position += b.velocity * dt;

            Collider2D[] colliders = Engine.s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            var begun = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !Overlap(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    touching.Add(key);
                    if (!s_Contacts.Contains(key)) begun.Add(key);
                }
            }
            s_Contacts.Clear();
            s_Contacts.UnionWith(touching);
            // Only the Enter messages are sent; the Stay and Exit messages that Unity also sends
            // never arrive here.
            foreach ((Collider2D a, Collider2D b) in begun)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a });
                    Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b });
                }
            }
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            // Disabled scripts are skipped here, while Unity sends these trigger and collision
            // messages to disabled MonoBehaviours too.
            foreach (MonoBehaviour mb in to.GetComponents<MonoBehaviour>()) if (mb.enabled) Engine.Invoke(mb, message, arg);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb) return (ca.Center - cb.Center).magnitude < ca.WorldRadius + cb.WorldRadius;
            if (a is CircleCollider2D c1 && b is BoxCollider2D b1) return CircleBox(c1, b1.Bounds);
            if (b is CircleCollider2D c2 && a is BoxCollider2D b2) return CircleBox(c2, b2.Bounds);
            Rect x = a.Bounds, y = b.Bounds;
            return x.xMin < y.xMax && y.xMin < x.xMax && x.yMin < y.yMax && y.yMin < x.yMax;
        }

        static bool CircleBox(CircleCollider2D c, Rect r)
        {
            Vector2 p = c.Center;
            var nearest = new Vector2(Mathf.Clamp(p.x, r.xMin, r.xMax), Mathf.Clamp(p.y, r.yMin, r.yMax));
            return (p - nearest).magnitude < c.WorldRadius;
        }
    }
}
