// Stand-in for the Unity engine (UnityEngine): Camera projection, rays, colliders and ray casts (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1280 by 720 here, so every projection in the Camera
        /// methods below assumes a 16:9 screen. Unity reports the real window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => Screen.width / (float)Screen.height;

        // The first active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var b in Engine.behaviours)
                    if (b is Camera c && c.enabled && c.Live && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float TanHalf => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            var local = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1);
            Quaternion r = transform.rotation;
            return new Ray(transform.position + r * (local * nearClipPlane), r * local);
        }
        public Ray ViewportPointToRay(Vector3 pos) => ScreenPointToRay(new Vector3(pos.x * Screen.width, pos.y * Screen.height, 0));

        // z is the distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float d = l.z == 0 ? 1e-6f : l.z;
            return new Vector3((l.x / (d * TanHalf * aspect) + 1) / 2 * Screen.width, (l.y / (d * TanHalf) + 1) / 2 * Screen.height, l.z);
        }
    }

    public struct Ray
    {
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public abstract class Collider : Component
    {
        // Distance along the (unit) ray to the entry point; rays starting inside do not hit.
        internal abstract bool Intersect(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Transform t = transform;
            // In local space the ray is o + s*d with the same parameter s as the world distance.
            Vector3 o = t.InverseTransformPoint(ray.origin) - center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float h = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
                if (MathF.Abs(di) < 1e-12f) { if (oi < -h || oi > h) return false; continue; }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            distance = tmin;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }

        // Sorted nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var g in Engine.SceneObjects())
            {
                if ((layerMask & (1 << g.layer)) == 0 || !g.activeInHierarchy) continue;
                foreach (var c in g.components)
                    if (c is Collider col && col.Intersect(ray, out float d) && d <= maxDistance)
                        hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col });
            }
            // Sorting by distance is what lets Raycast take element 0 as the nearest hit. Unity's
            // RaycastAll returns its hits in no guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public struct LayerMask
    {

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Map" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }
}
