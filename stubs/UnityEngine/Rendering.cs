// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, Animator, Canvas (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the requested name, even for a name that matches no
        /// shader, unlike Unity, which returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and nothing is allocated, whereas Unity creates a texture
        /// of that size and reports it through width and height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material(Shader shader) { name = shader?.name ?? ""; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name; color = source.color; mainTexture = source.mainTexture;
        }
    }

    // material/materials hand out this renderer's own instances (copied from the shared ones on first use).
    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }

        public Material material
        {
            get
            {
                if (mats.Length == 0) mats = new[] { new Material((Shader)null) { name = "Default-Material" } };
                return Own(0);
            }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => mats = (Material[])value.Clone();
        }

        Material Own(int i)
        {
            var m = mats[i];
            if (m != null && m.owner != this) mats[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }

        internal override void OnClone(Dictionary<Object, Object> map)
        {
            base.OnClone(map);
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) mats[i] = new Material(mats[i]) { owner = this };
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color endColor { get; set; } = Color.white;
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    }

    public class Animator : Behaviour
    {
        Dictionary<string, int> ints = new Dictionary<string, int>();
        /// <summary>
        /// Only records the value under its name; no state machine runs in this stub, unlike Unity,
        /// where parameters drive the Animator's transitions and animation.
        /// </summary>
        public void SetInteger(string name, int value) => ints[name] = value;
    }

    public class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        // Without a camera the canvas is a screen-space overlay: world units are screen pixels.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam == null) return true;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 n = rect.forward;
            float den = Vector3.Dot(ray.direction, n);
            if (MathF.Abs(den) < 1e-9f) { worldPoint = Vector3.zero; return false; }
            float d = Vector3.Dot(rect.position - ray.origin, n) / den;
            worldPoint = ray.GetPoint(d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
