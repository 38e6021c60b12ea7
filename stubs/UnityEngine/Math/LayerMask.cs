// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask and the layer name table (Unity's built-in layers).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public int m_Bits;

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value { get => m_Bits; set => m_Bits = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Bits;

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++) if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }
    }
}
