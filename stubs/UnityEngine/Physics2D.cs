// Stand-in for the engine's 2D physics. It is plain, not a physics engine. Each fixed step (after
// FixedUpdate) a dynamic body falls under gravity, takes its forces and moves by its velocity, first
// along y then along x; each solid box it moved into pushes it back out, and anything it still
// overlaps pushes it out along the shallower axis; it loses the speed it had into the other box.
// Every collider is an axis-aligned box placed from its object's world position and scale (rotation
// is ignored). Overlapping pairs send the trigger messages (a trigger on either side, at least one
// rigidbody) or the collision messages (both solid, at least one dynamic body). Triggers are tested
// against the space a body swept in the step, so a fast body still enters a thin one. It does not do
// rotation, torque, friction, bounce, joints, sleeping or continuous collision between solids.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>Data only: nothing here reads friction or bounciness.</summary>
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public struct ContactPoint2D
    {
        internal Vector2 pointValue;

        /// <summary>A point inside the overlap of the two boxes (its centre).</summary>
        public Vector2 point
        {
            get { return pointValue; }
        }
    }

    /// <summary>What a collision message tells one side about the other side.</summary>
    public class Collision2D
    {
        internal GameObject otherObject;
        internal Collider2D otherCollider;
        internal ContactPoint2D[] contactPoints;

        /// <summary>The other side's rigidbody's object if it has one, else the other collider's object.</summary>
        public GameObject gameObject
        {
            get { return otherObject; }
        }

        public Transform transform
        {
            get { return otherObject.transform; }
        }

        public Collider2D collider
        {
            get { return otherCollider; }
        }

        public ContactPoint2D[] contacts
        {
            get { return contactPoints; }
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public float gravityScale = 1f;

        [NonSerialized] Vector2 currentVelocity;
        [NonSerialized] internal Vector2 pendingForce;
        // Per-step state of the physics step.
        [NonSerialized] internal bool movingThisStep;
        [NonSerialized] internal Vector2 shift;
        [NonSerialized] internal List<Collider2D> stepColliders;

        public Vector2 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; }
        }

        /// <summary>Force acts over the next fixed step; Impulse changes the velocity at once. A kinematic body ignores both.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                currentVelocity += force / Mass;
            }
            else
            {
                pendingForce += force;
            }
        }

        internal float Mass
        {
            get { return mass > 0f ? mass : 1f; }
        }

        internal override void OnAttached()
        {
            Physics2D.Register(this);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // Per-step state of the physics step.
        [NonSerialized] internal int physicsId;
        [NonSerialized] internal int liveStep = -1;
        [NonSerialized] internal Rigidbody2D stepBody;
        [NonSerialized] internal Box box;
        [NonSerialized] internal Box startBox;
        [NonSerialized] internal Box swept;
        [NonSerialized] Transform cachedRoot;
        [NonSerialized] int cachedVersion = -1;

        /// <summary>The Rigidbody2D on this collider's object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody2D>(); }
        }

        /// <summary>
        /// For the step: false when this collider's object is inactive; otherwise sets stepBody,
        /// looked up again only when a body was added, the cached one was destroyed or the
        /// object's root changed.
        /// </summary>
        internal bool FindBody()
        {
            Transform root = null;
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeSelf)
                {
                    return false;
                }
                root = t;
            }
            if (cachedVersion != Physics2D.bodyVersion || root != cachedRoot || (!ReferenceEquals(stepBody, null) && stepBody == null))
            {
                stepBody = attachedRigidbody;
                cachedRoot = root;
                cachedVersion = Physics2D.bodyVersion;
            }
            return true;
        }

        internal virtual Vector2 LocalSize
        {
            get { return Vector2.zero; }
        }

        internal Box WorldBox()
        {
            Vector3 position = transform.position;
            Vector3 scale = transform.lossyScale;
            Vector2 size = LocalSize;
            float cx = position.x + offset.x * scale.x;
            float cy = position.y + offset.y * scale.y;
            float hx = Math.Abs(size.x * scale.x) * 0.5f;
            float hy = Math.Abs(size.y * scale.y) * 0.5f;
            return new Box(cx - hx, cy - hy, cx + hx, cy + hy);
        }

        internal override void OnAttached()
        {
            Physics2D.Register(this);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalSize
        {
            get { return size; }
        }
    }

    /// <summary>An axis-aligned box in world space.</summary>
    internal struct Box
    {
        public float minX, minY, maxX, maxY;

        public Box(float minX, float minY, float maxX, float maxY)
        {
            this.minX = minX;
            this.minY = minY;
            this.maxX = maxX;
            this.maxY = maxY;
        }

        public Box Moved(Vector2 d)
        {
            return new Box(minX + d.x, minY + d.y, maxX + d.x, maxY + d.y);
        }

        public Box Union(Box o)
        {
            return new Box(Math.Min(minX, o.minX), Math.Min(minY, o.minY), Math.Max(maxX, o.maxX), Math.Max(maxY, o.maxY));
        }

        public Box Grown(float m)
        {
            return new Box(minX - m, minY - m, maxX + m, maxY + m);
        }

        /// <summary>True when the boxes overlap or lie within the given gap of each other on both axes.</summary>
        public bool Touches(Box o, float gap)
        {
            return minX < o.maxX + gap && o.minX < maxX + gap && minY < o.maxY + gap && o.minY < maxY + gap;
        }

        public float OverlapX(Box o)
        {
            return Math.Min(maxX, o.maxX) - Math.Max(minX, o.minX);
        }

        public float OverlapY(Box o)
        {
            return Math.Min(maxY, o.maxY) - Math.Max(minY, o.minY);
        }
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f;
        // Solid boxes closer than this count as touching, so a body resting on the ground stays in contact.
        const float Skin = 0.01f;
        // Overlaps thinner than this are left alone (float rounding at large x).
        const float Slop = 0.001f;
        // Boxes wider than this are kept out of the sorted list and tested one by one.
        const float WideWidth = 32f;

        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly Dictionary<long, ContactPair> pairs = new Dictionary<long, ContactPair>();
        static int stepCount;
        static int nextId;
        // Raised whenever a body is added, so colliders look up their body again.
        internal static int bodyVersion;

        // Scratch lists of one step.
        static readonly List<Rigidbody2D> movingBodies = new List<Rigidbody2D>();
        static readonly List<Collider2D> movingColliders = new List<Collider2D>();
        static readonly List<Collider2D> kinematicColliders = new List<Collider2D>();
        static readonly List<Collider2D> wideColliders = new List<Collider2D>();
        static readonly List<Collider2D> candidates = new List<Collider2D>();
        static readonly List<ContactEvent> events = new List<ContactEvent>();
        static readonly List<long> gone = new List<long>();
        static Collider2D[] sorted = new Collider2D[64];
        static float[] sortedKeys = new float[64];
        static int sortedCount;
        static float narrowWidth;

        class ContactPair
        {
            public Collider2D a, b;
            public bool trigger;
            public int seen;
        }

        struct ContactEvent
        {
            public Collider2D a, b;
            public bool trigger;
            public string suffix;
        }

        internal static void Register(Rigidbody2D body)
        {
            bodies.Add(body);
            bodyVersion++;
        }

        internal static void Register(Collider2D collider)
        {
            collider.physicsId = ++nextId;
            colliders.Add(collider);
        }

        /// <summary>One fixed step: move the dynamic bodies, push them out of solids, then send the messages.</summary>
        internal static void Step(float dt)
        {
            stepCount++;
            Gather();
            foreach (Rigidbody2D body in movingBodies)
            {
                Move(body, dt);
            }
            FindContacts();
            SendMessages();
        }

        /// <summary>Works out which colliders take part and their boxes, and lists the ones that do not move in x order.</summary>
        static void Gather()
        {
            movingBodies.Clear();
            movingColliders.Clear();
            kinematicColliders.Clear();
            wideColliders.Clear();
            sortedCount = 0;
            narrowWidth = 0f;
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in bodies)
            {
                body.movingThisStep = !body.isKinematic && body.gameObject.activeInHierarchy;
                body.shift = Vector2.zero;
                if (body.stepColliders == null)
                {
                    body.stepColliders = new List<Collider2D>();
                }
                body.stepColliders.Clear();
                if (body.movingThisStep)
                {
                    movingBodies.Add(body);
                }
                else
                {
                    body.pendingForce = Vector2.zero;
                }
            }
            int kept = 0;
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider2D c = colliders[i];
                // Destroyed colliders leave the list here.
                if (c == null)
                {
                    continue;
                }
                colliders[kept++] = c;
                if (!c.enabled || !c.FindBody())
                {
                    continue;
                }
                c.liveStep = stepCount;
                c.box = c.WorldBox();
                c.startBox = c.box;
                c.swept = c.box;
            }
            colliders.RemoveRange(kept, colliders.Count - kept);
            // The list stays nearly in order from one step to the next, so this is quick.
            for (int i = 1; i < colliders.Count; i++)
            {
                Collider2D c = colliders[i];
                int j = i - 1;
                while (j >= 0 && colliders[j].box.minX > c.box.minX)
                {
                    colliders[j + 1] = colliders[j];
                    j--;
                }
                colliders[j + 1] = c;
            }
            foreach (Collider2D c in colliders)
            {
                if (c.liveStep != stepCount)
                {
                    continue;
                }
                if (c.stepBody != null && c.stepBody.movingThisStep)
                {
                    c.stepBody.stepColliders.Add(c);
                    movingColliders.Add(c);
                    continue;
                }
                if (c.stepBody != null)
                {
                    kinematicColliders.Add(c);
                }
                float width = c.box.maxX - c.box.minX;
                if (width > WideWidth)
                {
                    wideColliders.Add(c);
                    continue;
                }
                if (sortedCount == sorted.Length)
                {
                    Array.Resize(ref sorted, sortedCount * 2);
                    Array.Resize(ref sortedKeys, sortedCount * 2);
                }
                sorted[sortedCount] = c;
                sortedKeys[sortedCount] = c.box.minX;
                sortedCount++;
                narrowWidth = Math.Max(narrowWidth, width);
            }
        }

        /// <summary>Adds to the list the colliders that do not move this step and whose boxes may touch the area.</summary>
        static void QueryFixed(Box area, List<Collider2D> into)
        {
            int lo = 0, hi = sortedCount;
            float from = area.minX - narrowWidth;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (sortedKeys[mid] < from)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            for (int i = lo; i < sortedCount && sortedKeys[i] <= area.maxX; i++)
            {
                if (sorted[i].box.Touches(area, 0f))
                {
                    into.Add(sorted[i]);
                }
            }
            foreach (Collider2D c in wideColliders)
            {
                if (c.box.Touches(area, 0f))
                {
                    into.Add(c);
                }
            }
        }

        /// <summary>Integrates one dynamic body, moves it along y then x, and pushes it out of solids.</summary>
        static void Move(Rigidbody2D body, float dt)
        {
            Vector2 v = body.velocity;
            v.y += Gravity * body.gravityScale * dt;
            v += body.pendingForce / body.Mass * dt;
            body.pendingForce = Vector2.zero;

            // The solids near the space this body may sweep in the step.
            candidates.Clear();
            bool hasSolid = false;
            Box area = default(Box);
            foreach (Collider2D c in body.stepColliders)
            {
                if (c.isTrigger)
                {
                    continue;
                }
                area = hasSolid ? area.Union(c.startBox) : c.startBox;
                hasSolid = true;
            }
            if (hasSolid)
            {
                area = area.Union(area.Moved(v * dt)).Grown(Skin + 0.1f);
                int first = candidates.Count;
                QueryFixed(area, candidates);
                for (int i = candidates.Count - 1; i >= first; i--)
                {
                    if (candidates[i].isTrigger)
                    {
                        candidates.RemoveAt(i);
                    }
                }
                foreach (Collider2D o in movingColliders)
                {
                    if (!o.isTrigger && o.stepBody != body && o.box.Touches(area, 0f))
                    {
                        candidates.Add(o);
                    }
                }
            }

            body.shift = Vector2.zero;
            if (candidates.Count > 0)
            {
                body.shift.y = v.y * dt;
                ResolveAlong(body, 1, v.y * dt, ref v);
                body.shift.x += v.x * dt;
                ResolveAlong(body, 0, v.x * dt, ref v);
                ResolveAny(body, ref v);
            }
            else
            {
                body.shift = v * dt;
            }
            body.velocity = v;

            Vector3 p = body.transform.position;
            body.transform.position = new Vector3(p.x + body.shift.x, p.y + body.shift.y, p.z);
            foreach (Collider2D c in body.stepColliders)
            {
                c.box = c.startBox.Moved(body.shift);
                c.swept = c.startBox.Union(c.box);
            }
        }

        static Vector2 VelocityOf(Collider2D c)
        {
            return c.stepBody != null && c.stepBody.movingThisStep ? c.stepBody.velocity : Vector2.zero;
        }

        /// <summary>
        /// After a move of the given length along one axis (0 x, 1 y), pushes the body back out of
        /// any solid that the move took it into, and drops its speed into that solid.
        /// </summary>
        static void ResolveAlong(Rigidbody2D body, int axis, float move, ref Vector2 v)
        {
            if (move == 0f)
            {
                return;
            }
            foreach (Collider2D s in body.stepColliders)
            {
                if (s.isTrigger)
                {
                    continue;
                }
                foreach (Collider2D o in candidates)
                {
                    Box a = s.startBox.Moved(body.shift);
                    Box b = o.box;
                    float ox = a.OverlapX(b), oy = a.OverlapY(b);
                    if (ox <= Slop || oy <= Slop)
                    {
                        continue;
                    }
                    float depth = axis == 0 ? ox : oy;
                    if (depth > Math.Abs(move) + Slop)
                    {
                        // It overlapped before this move; ResolveAny deals with it.
                        continue;
                    }
                    Vector2 other = VelocityOf(o);
                    if (axis == 0)
                    {
                        body.shift.x += move > 0f ? b.minX - a.maxX : b.maxX - a.minX;
                        v.x = move > 0f ? Math.Min(v.x, other.x) : Math.Max(v.x, other.x);
                    }
                    else
                    {
                        body.shift.y += move > 0f ? b.minY - a.maxY : b.maxY - a.minY;
                        v.y = move > 0f ? Math.Min(v.y, other.y) : Math.Max(v.y, other.y);
                    }
                }
            }
        }

        /// <summary>Pushes the body out of any solid it still overlaps, along the shallower axis.</summary>
        static void ResolveAny(Rigidbody2D body, ref Vector2 v)
        {
            foreach (Collider2D s in body.stepColliders)
            {
                if (s.isTrigger)
                {
                    continue;
                }
                foreach (Collider2D o in candidates)
                {
                    Box a = s.startBox.Moved(body.shift);
                    Box b = o.box;
                    float ox = a.OverlapX(b), oy = a.OverlapY(b);
                    if (ox <= Slop || oy <= Slop)
                    {
                        continue;
                    }
                    Vector2 other = VelocityOf(o);
                    if (ox < oy)
                    {
                        bool left = a.minX + a.maxX < b.minX + b.maxX;
                        body.shift.x += left ? -ox : ox;
                        v.x = left ? Math.Min(v.x, other.x) : Math.Max(v.x, other.x);
                    }
                    else
                    {
                        bool below = a.minY + a.maxY < b.minY + b.maxY;
                        body.shift.y += below ? -oy : oy;
                        v.y = below ? Math.Min(v.y, other.y) : Math.Max(v.y, other.y);
                    }
                }
            }
        }

        /// <summary>Finds the touching pairs of this step and queues Enter, Stay and Exit.</summary>
        static void FindContacts()
        {
            events.Clear();
            foreach (Collider2D c in movingColliders)
            {
                Check(c, true);
            }
            foreach (Collider2D c in kinematicColliders)
            {
                Check(c, false);
            }
            gone.Clear();
            foreach (KeyValuePair<long, ContactPair> entry in pairs)
            {
                ContactPair p = entry.Value;
                if (p.seen == stepCount)
                {
                    continue;
                }
                gone.Add(entry.Key);
                // A pair whose collider was disabled, deactivated or destroyed goes without a message.
                if (p.trigger && Live(p.a) && Live(p.b))
                {
                    events.Add(new ContactEvent { a = p.a, b = p.b, trigger = true, suffix = "Exit2D" });
                }
            }
            foreach (long key in gone)
            {
                pairs.Remove(key);
            }
        }

        static bool Live(Collider2D c)
        {
            return c != null && c.liveStep == stepCount;
        }

        static void Check(Collider2D c, bool moving)
        {
            candidates.Clear();
            Box area = c.swept.Grown(Skin);
            QueryFixed(area, candidates);
            if (moving)
            {
                foreach (Collider2D o in movingColliders)
                {
                    if (o.swept.Touches(area, 0f))
                    {
                        candidates.Add(o);
                    }
                }
            }
            foreach (Collider2D o in candidates)
            {
                if (o == c || o.stepBody == c.stepBody)
                {
                    continue;
                }
                bool trigger = c.isTrigger || o.isTrigger;
                if (trigger)
                {
                    // A trigger is tested against the whole space swept in the step.
                    if (!c.swept.Touches(o.swept, 0f))
                    {
                        continue;
                    }
                }
                else
                {
                    // Solid pairs need a dynamic side and count as touching within the skin.
                    bool dynamicSide = (c.stepBody != null && c.stepBody.movingThisStep) || (o.stepBody != null && o.stepBody.movingThisStep);
                    if (!dynamicSide || !c.box.Touches(o.box, Skin))
                    {
                        continue;
                    }
                }
                long key = c.physicsId < o.physicsId
                    ? ((long)c.physicsId << 32) | (uint)o.physicsId
                    : ((long)o.physicsId << 32) | (uint)c.physicsId;
                string suffix = "Stay2D";
                if (pairs.TryGetValue(key, out ContactPair p))
                {
                    if (p.seen == stepCount)
                    {
                        continue;
                    }
                    if (p.trigger != trigger)
                    {
                        p.trigger = trigger;
                        suffix = "Enter2D";
                    }
                }
                else
                {
                    p = new ContactPair { a = c, b = o, trigger = trigger };
                    pairs[key] = p;
                    suffix = "Enter2D";
                }
                p.seen = stepCount;
                events.Add(new ContactEvent { a = p.a, b = p.b, trigger = trigger, suffix = suffix });
            }
        }

        static void SendMessages()
        {
            ContactEvent[] queued = events.ToArray();
            events.Clear();
            foreach (ContactEvent e in queued)
            {
                // A collider that an earlier message of this step turned off, or whose object it
                // deactivated or destroyed, takes no further part.
                if (e.suffix != "Exit2D" && (!TakesPart(e.a) || !TakesPart(e.b)))
                {
                    continue;
                }
                if (e.trigger)
                {
                    string method = "OnTrigger" + e.suffix;
                    SendToSide(e.a, method, e.b);
                    SendToSide(e.b, method, e.a);
                }
                else
                {
                    string method = "OnCollision" + e.suffix;
                    SendToSide(e.a, method, Describe(e.b, e.a));
                    SendToSide(e.b, method, Describe(e.a, e.b));
                }
            }
        }

        static bool TakesPart(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        /// <summary>Sends to the scripts on the collider's object and, when different, on its rigidbody's object.</summary>
        static void SendToSide(Collider2D side, string method, object arg)
        {
            GameObject own = side.gameObject;
            if (own != null)
            {
                own.SendScriptMessage(method, arg);
            }
            Rigidbody2D body = side.stepBody;
            if (body != null && body.gameObject != own)
            {
                body.gameObject.SendScriptMessage(method, arg);
            }
        }

        /// <summary>A Collision2D telling the collider "self" about "other".</summary>
        static Collision2D Describe(Collider2D other, Collider2D self)
        {
            Box a = other.box, b = self.box;
            Vector2 point = new Vector2(
                (Math.Max(a.minX, b.minX) + Math.Min(a.maxX, b.maxX)) * 0.5f,
                (Math.Max(a.minY, b.minY) + Math.Min(a.maxY, b.maxY)) * 0.5f);
            return new Collision2D
            {
                otherObject = other.stepBody != null ? other.stepBody.gameObject : other.gameObject,
                otherCollider = other,
                contactPoints = new[] { new ContactPoint2D { pointValue = point } }
            };
        }
    }
}
