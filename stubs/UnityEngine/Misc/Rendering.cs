// Stand-in for UnityEngine's Camera, Light, Renderer, LineRenderer, Material, Texture,
// Texture2D, Sprite, RenderSettings, StaticBatchingUtility and GUI (Unity is not on this machine). Nothing is drawn:
// these keep the state their callers set and read; each frame the cameras find the renderers in their view and send
// the render messages (Camera.Render).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        float[] cullDistances = new float[32];
        float aspectSet = -1f;

        /// <summary>Width over height: the screen's unless set.</summary>
        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
            set { aspectSet = value; }
        }

        /// <summary>Per-layer cull distances (0 = the far clip plane); always 32 entries.</summary>
        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set { cullDistances = new float[32]; if (value != null) Array.Copy(value, cullDistances, Math.Min(32, value.Length)); }
        }

        /// <summary>The first enabled camera tagged "MainCamera" on an active GameObject.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>The camera now rendering (set during the frame's render pass only).</summary>
        public static Camera current { get; private set; }

        // Unity's defaults for a perspective camera: a renderer's position must lie in this view to be seen.
        const float FieldOfView = 60f, Near = 0.3f, Far = 1000f;
        static readonly HashSet<Renderer> visible = new HashSet<Renderer>();
        static Camera() { Engine.OnReset += visible.Clear; }

        bool Sees(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            if (l.z < Near || l.z > Far) return false;
            float h = l.z * (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
            return Mathf.Abs(l.y) <= h && Mathf.Abs(l.x) <= h * aspect;
        }

        /// <summary>The frame's render: each enabled camera renders the enabled renderers it sees (OnWillRenderObject,
        /// with current set); a renderer that starts or stops being seen by any camera gets OnBecameVisible/OnBecameInvisible.</summary>
        internal static void Render()
        {
            Renderer[] renderers = Object.FindObjectsOfType<Renderer>();
            var seen = new HashSet<Renderer>();
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                if (!cam.enabled) continue;
                current = cam;
                foreach (Renderer r in renderers)
                    if (r.enabled && !r.destroyed && cam.Sees(r.transform.position)) { seen.Add(r); Send(r, "OnWillRenderObject"); }
            }
            current = null;
            foreach (Renderer r in new List<Renderer>(visible))
                if (!seen.Contains(r)) { visible.Remove(r); Send(r, "OnBecameInvisible"); }
            foreach (Renderer r in seen)
                if (visible.Add(r)) Send(r, "OnBecameVisible");
        }

        static void Send(Renderer r, string message)
        {
            if (r.destroyed || r.go == null) return;
            foreach (Component c in r.go.comps.ToArray())
                if (c is MonoBehaviour mb && mb.live) Engine.Call(mb, message, null);
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        Material() { }
        /// <summary>A copy of source.</summary>
        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        /// <summary>A fresh array of this renderer's own material copies; set it to change them.</summary>
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>A fresh array of the materials as they are, copying none; set it to change them.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m == null || instances.Contains(m)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            instances.Add(copy);
            return m_Materials[i] = copy;
        }
    }

    /// <summary>A line through positions the callers set; it keeps them.</summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) =>
            index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
    }

    /// <summary>A blank placeholder image.</summary>
    public sealed class Sprite : Object { }

    /// <summary>Scene lighting and fog settings.</summary>
    public static class RenderSettings
    {
        public static Color ambientSkyColor;
        public static Color fogColor;
        public static float fogStartDistance;
        public static float fogEndDistance;
        static RenderSettings() { Engine.OnReset += Clear; Clear(); }
        static void Clear()
        {
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f);
            fogColor = new Color(0.5f, 0.5f, 0.5f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn; a button is clicked by a touch beginning inside it
    /// (touches stand for the mouse; GUI's y runs down from the top of the screen).</summary>
    public static class GUI
    {
        public static bool Button(Rect position, Texture image) => Clicked(position);
        static bool Clicked(Rect r)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                float y = Screen.height - t.position.y;
                if (t.phase == TouchPhase.Began && t.position.x >= r.x && t.position.x <= r.x + r.width && y >= r.y && y <= r.y + r.height) return true;
            }
            return false;
        }
    }

    /// <summary>Mesh batching for rendering; nothing renders here, so there is nothing to batch.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
