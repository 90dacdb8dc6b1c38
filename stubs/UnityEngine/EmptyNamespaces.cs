// Stand-in for the Unity engine's namespaces that src imports but takes nothing from. A namespace is only seen
// from another assembly when it holds a type, so each holds an internal marker.
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
