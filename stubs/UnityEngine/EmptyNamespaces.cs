// Stand-in for the Unity engine's namespaces that src imports but takes nothing from.
namespace UnityEngine.UI { }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Rendering { }
namespace UnityEngine.EventSystems { }
