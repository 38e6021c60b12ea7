// Stand-in for UnityEngine.Rendering (ShadowCastingMode) and the UnityEngine.Diagnostics, .Serialization and .TextCore namespaces, which src only names in using lines.
namespace UnityEngine.Diagnostics { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
namespace UnityEngine.TextCore { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
