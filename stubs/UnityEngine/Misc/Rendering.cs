// Stand-in for UnityEngine's Camera, Light, Renderer, LineRenderer, Material, Texture,
// Texture2D, Sprite, RenderSettings, StaticBatchingUtility and GUI (Unity is not on this machine). Nothing is drawn:
// these keep the state their callers set and read.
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
//REVIEW15         public float aspect
//REVIEW15         {
//REVIEW15             get { return aspectSet > 0f ? aspectSet : Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
//REVIEW15             set { aspectSet = value; }
//REVIEW15         }

        /// <summary>Per-layer cull distances (0 = the far clip plane); always 32 entries.</summary>
//REVIEW22         public float[] layerCullDistances
//REVIEW22         {
//REVIEW22             get { return (float[])cullDistances.Clone(); }
//REVIEW22             set { cullDistances = new float[32]; if (value != null) Array.Copy(value, cullDistances, Math.Min(32, value.Length)); }
//REVIEW22         }

        /// <summary>The first enabled camera tagged "MainCamera" on an active GameObject.</summary>
//REVIEW29         public static Camera main
//REVIEW29         {
//REVIEW29             get
//REVIEW29             {
//REVIEW29                 foreach (Camera c in Object.FindObjectsOfType<Camera>())
//REVIEW29                     if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
//REVIEW29                 return null;
//REVIEW29             }
//REVIEW29         }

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
//REVIEW57         internal static void Render()
//REVIEW57         {
//REVIEW57             Renderer[] renderers = Object.FindObjectsOfType<Renderer>();
//REVIEW57             var seen = new HashSet<Renderer>();
//REVIEW57             foreach (Camera cam in Object.FindObjectsOfType<Camera>())
//REVIEW57             {
//REVIEW57                 if (!cam.enabled) continue;
//REVIEW57                 current = cam;
//REVIEW57                 foreach (Renderer r in renderers)
//REVIEW57                     if (r.enabled && !r.destroyed && cam.Sees(r.transform.position)) { seen.Add(r); Send(r, "OnWillRenderObject"); }
//REVIEW57             }
//REVIEW57             current = null;
//REVIEW57             foreach (Renderer r in new List<Renderer>(visible))
//REVIEW57                 if (!seen.Contains(r)) { visible.Remove(r); Send(r, "OnBecameInvisible"); }
//REVIEW57             foreach (Renderer r in seen)
//REVIEW57                 if (visible.Add(r)) Send(r, "OnBecameVisible");
//REVIEW57         }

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
//REVIEW93         public Material(Material source)
//REVIEW93         {
//REVIEW93             name = source.name;
//REVIEW93             floats = new Dictionary<string, float>(source.floats);
//REVIEW93         }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
//REVIEW109         public Material material
//REVIEW109         {
//REVIEW109             get { return m_Materials.Length > 0 ? Own(0) : null; }
//REVIEW109             set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
//REVIEW109         }

        /// <summary>A fresh array of this renderer's own material copies; set it to change them.</summary>
//REVIEW116         public Material[] materials
//REVIEW116         {
//REVIEW116             get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
//REVIEW116             set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
//REVIEW116         }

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

//REVIEW138         public int positionCount
//REVIEW138         {
//REVIEW138             get { return m_Positions.Length; }
//REVIEW138             set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
//REVIEW138         }
        public void SetVertexCount(int count) { positionCount = count; }
//REVIEW144         public void SetPosition(int index, Vector3 position)
//REVIEW144         {
//REVIEW144             if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
//REVIEW144             m_Positions[index] = position;
//REVIEW144         }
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
        public static bool Button(Rect position, string text) => Clicked(position);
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
