// Stand-in for Unity's 3D physics (Physics, LayerMask, Collider, SphereCollider, BoxCollider, Rigidbody;
// RaycastHit is in Math.cs): ray and sphere casts against spheres and oriented boxes in world space,
// rotation-only rigidbodies, and OnTriggerEnter messages when two colliders start to overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layer table (Tags and Layers settings).
        static readonly string[] sNames = { "Default", "", "", "", "", "", "", "", "Wall", "Ball", "BallCenter", "FlyBall" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // The point of the collider nearest to position (position itself when inside).
        public abstract Vector3 ClosestPoint(Vector3 position);

        // First contact of a sphere of the given radius (0: a ray) moving from origin along the unit
        // direction dir: distance along dir, or 0 when it overlaps at the start. A ray starting inside
        // never hits (as in Unity).
        internal abstract bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.position; } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance)
        {
            Vector3 c = WorldCenter;
            float rr = WorldRadius + radius;
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, dir);
            float cc = Vector3.Dot(oc, oc) - rr * rr;
            distance = 0;
            if (cc <= 0)
                return radius > 0;
            float disc = b * b - cc;
            if (disc < 0)
                return false;
            distance = -b - MathF.Sqrt(disc);
            return distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        // The oriented box in world space: centre, unit axes and half extents.
        void GetBox(out Vector3 c, out Vector3[] axes, out float[] half)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            c = t.position;
            axes = new[] { t.rotation * Vector3.right, t.rotation * Vector3.up, t.rotation * Vector3.forward };
            half = new[] { Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, Math.Abs(size.z * s.z) / 2 };
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            GetBox(out Vector3 c, out Vector3[] u, out float[] h);
            Vector3 d = position - c;
            Vector3 p = c;
            for (int i = 0; i < 3; i++)
                p = p + u[i] * Math.Clamp(Vector3.Dot(d, u[i]), -h[i], h[i]);
            return p;
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance)
        {
            // Slab test in the box's frame; a sphere goes as a ray against the box grown by its radius
            // (exact on the faces, a little early at the edges and corners).
            distance = 0;
            GetBox(out Vector3 c, out Vector3[] u, out float[] h);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float e = h[i] + radius;
                float o = Vector3.Dot(origin - c, u[i]);
                float d = Vector3.Dot(dir, u[i]);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > e)
                        return false;
                    continue;
                }
                float t1 = (-e - o) / d, t2 = (e - o) / d;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
            }
            if (radius > 0 && tMin < 0 && tMax >= 0)
                return true;   // overlaps at the start
            distance = tMin;
            return tMin >= 0 && tMin <= tMax;
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public Vector3 angularVelocity { get; set; }
        public bool freezeRotation { get; set; }

        // Torque about the body's position; inertia = mass, one frame's worth of impulse.
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            angularVelocity += Vector3.Cross(position - transform.position, force) / mass * (1f / 60f);
        }

        internal void Simulate(float dt)
        {
            if (freezeRotation || angularVelocity == Vector3.zero)
                return;
            Vector3 turn = angularVelocity * (dt * 180f / MathF.PI);
            transform.rotation = Quaternion.Euler(turn.x, turn.y, turn.z) * transform.rotation;
            angularVelocity *= 1 - 0.05f * dt;
        }
    }

    public static class Physics
    {
        // Pairs of colliders that overlapped at the last step (at least one a trigger), in creation order.
        static HashSet<(Collider, Collider)> sOverlaps = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default(RaycastHit);
            List<RaycastHit> hits = Cast(origin, 0, direction, maxDistance, layerMask);
            if (hits.Count == 0)
                return false;
            hitInfo = hits[0];
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // Every collider the swept sphere touches, nearest first; those it overlaps at the start have distance 0.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask).ToArray();
        }

        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (radius <= 0 && dir == Vector3.zero)
                return hits;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                if (c.Cast(origin, dir, radius, maxDistance, out float distance) && distance <= maxDistance)
                {
                    Vector3 centre = origin + dir * distance;
                    Vector3 point = radius > 0 ? c.ClosestPoint(centre) : centre;
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = point });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Colliders on live objects that are active in the hierarchy.
        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Host.AllObjects)
            {
                if (go.activeInHierarchy)
                    list.AddRange(go.GetComponents<Collider>());
            }
            return list;
        }

        // One physics frame, called by Host.Step: turn the rigidbodies, then send OnTriggerEnter for new overlaps.
        internal static void Step(float dt)
        {
            foreach (GameObject go in Host.AllObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Rigidbody body in go.GetComponents<Rigidbody>())
                    body.Simulate(dt);
            }

            List<Collider> colliders = LiveColliders();
            Rigidbody[] bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
                bodies[i] = colliders[i].attachedRigidbody;

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Colliders of one body (a compound collider) don't trigger each other.
                    if (!(a.isTrigger || b.isTrigger) || (bodies[i] != null && (object)bodies[i] == bodies[j]))
                        continue;
                    if (!Overlap(a, b))
                        continue;
                    now.Add((a, b));
                    if (!sOverlaps.Contains((a, b)))
                        entered.Add((a, b));
                }
            }
            sOverlaps = now;

            foreach ((Collider a, Collider b) in entered)
            {
                a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }

        // One of the two is a sphere: the only triggers are the balls' spheres.
        static bool Overlap(Collider a, Collider b)
        {
            if (!(a is SphereCollider))
                (a, b) = (b, a);
            SphereCollider s = (SphereCollider)a;
            return (s.WorldCenter - b.ClosestPoint(s.WorldCenter)).magnitude < s.WorldRadius;
        }
    }
}
