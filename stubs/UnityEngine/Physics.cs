// Stand-in for outside code: the plain physics of the Unity engine. A Collider is a box of its transform's
// world scale around its position (rotation ignored); rays hit the nearest enabled collider in the mask;
// a Rigidbody moves by its velocity and gravity; colliders that start to overlap get OnTriggerEnter (one is a
// trigger) or OnCollisionEnter (one has a Rigidbody); the pointer sends the OnMouse messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal bool Live => enabled && !destroyed && !owner.isAsset && owner.activeInHierarchy;

        internal Vector3 Center => transform.position;

        internal Vector3 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            }
        }

        /// <summary>Distance along the ray to the box, when the ray starts outside it and reaches it.</summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 c = Center, h = Half;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = c[i] - h[i], hi = c[i] + h[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMax < tMin || tMin < 0f) return false;
            distance = tMin;
            return true;
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 a = Center, b = other.Center, ha = Half, hb = other.Half;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(a[i] - b[i]) >= ha[i] + hb[i]) return false;
            }
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        /// <summary>A force applied over one physics step of 0.02 s to a mass of 1, as the engine's default ForceMode.Force.</summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force * 0.02f;
        }
    }

    /// <summary>Keeps its distance settings only; no joint is simulated.</summary>
    public class SpringJoint : Component
    {
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static Component mouseTarget;

        static IEnumerable<Collider> Colliders()
        {
            return Host.LiveObjects().SelectMany(go => go.components.OfType<Collider>()).Where(c => c.Live);
        }

        /// <summary>
        /// The default mask of -1 also takes in layer 2, unlike Unity, whose default leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out float distance) && distance <= best)
                {
                    best = distance;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit _, maxDistance, layerMask);
        }

        /// <summary>The colliders in the mask whose centre lies within the radius.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Only the centre is tested here, so a collider whose box reaches into the sphere
            // while its centre lies outside is missed, unlike Unity, which tests the collider's
            // shape.
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (c.Center - position).magnitude <= radius).ToArray();
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            // Bodies move only by velocity and gravity and pass through each other; Unity also
            // resolves contacts and pushes colliding bodies apart.
            foreach (Rigidbody body in Host.LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody>()).ToArray())
            {
                if (body.destroyed || body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }
            Collider[] all = Colliders().ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (a.gameObject == b.gameObject) continue;
                    // A trigger pair counts here even when neither object has a Rigidbody, unlike
                    // Unity, which sends trigger messages only when at least one side has one.
                    if (!trigger && a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!a.Overlaps(b)) continue;
                    now.Add((a, b));
                    // Only the Enter messages are sent; Unity also sends OnTriggerStay,
                    // OnTriggerExit, OnCollisionStay and OnCollisionExit.
                    if (contacts.Contains((a, b))) continue;
                    if (trigger)
                    {
                        Host.SendToObject(a.gameObject, "OnTriggerEnter", b);
                        Host.SendToObject(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Host.SendToObject(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        Host.SendToObject(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        /// <summary>OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton on the collider under the pointer: the
        /// nearest along the ray of the 3D colliders and the enabled BoxCollider2Ds of active objects.</summary>
        internal static void MouseEvents(bool down, bool pressed, bool up, Vector2 position)
        {
            Camera camera = Camera.main;
            Component under = null;
            if (camera != null)
            {
                Ray ray = camera.ScreenPointToRay(position);
                float best = float.PositiveInfinity;
                if (Raycast(ray, out RaycastHit hit))
                {
                    under = hit.collider;
                    best = hit.distance;
                }
                foreach (BoxCollider2D box in Host.LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<BoxCollider2D>()))
                {
                    if (box.enabled && box.Intersect(ray, out float distance) && distance < best)
                    {
                        best = distance;
                        under = box;
                    }
                }
            }
            // Unity also sends OnMouseEnter, OnMouseOver and OnMouseExit; this stub sends none of
            // them.
            if (down)
            {
                mouseTarget = under;
                if (mouseTarget != null) Host.SendToObject(mouseTarget.gameObject, "OnMouseDown");
            }
            else if (pressed && mouseTarget != null)
            {
                Host.SendToObject(mouseTarget.gameObject, "OnMouseDrag");
            }
            else if (up && mouseTarget != null)
            {
                Host.SendToObject(mouseTarget.gameObject, "OnMouseUp");
                if (under == mouseTarget) Host.SendToObject(mouseTarget.gameObject, "OnMouseUpAsButton");
                mouseTarget = null;
            }
        }

        internal static void Reset()
        {
            contacts.Clear();
            mouseTarget = null;
        }
    }
}
