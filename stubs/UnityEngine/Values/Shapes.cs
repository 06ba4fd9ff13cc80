// Stand-in for UnityEngine's Rect and LayerMask (Unity is not on this machine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>A bit mask of layers (bit n = layer n).</summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int mask;
        public int value { get { return mask; } set { mask = value; } }

        // Unity's built-in layer names; the other layers are unnamed here.
        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        /// <summary>The layer with that name, or -1.</summary>
        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(names, name);
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
    }
}
