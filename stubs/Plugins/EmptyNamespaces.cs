// Stand-in for outside libraries' namespaces that src imports but takes nothing from (Prime31's P31RestKit and
// P31, MiniJSON, an XML-RPC library, GameDataEditor, AssetBundles and others). A namespace is only seen from
// another assembly when it holds a type, so each holds an internal marker.
namespace P31RestKit { internal static class NamespaceMarker { } }
namespace P31 { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace DRABETRO.PXmlrpc { internal static class NamespaceMarker { } }
namespace GameDataEditor { internal static class NamespaceMarker { } }
namespace GameDataEditor.DataDriver { internal static class NamespaceMarker { } }
namespace AssetBundles { internal static class NamespaceMarker { } }
namespace tp5.common { internal static class NamespaceMarker { } }
namespace rwg { internal static class NamespaceMarker { } }
namespace jp.co.dorbevan.GNKCA { internal static class NamespaceMarker { } }
namespace Dranoria { internal static class NamespaceMarker { } }
namespace Dranoria.Quest { internal static class NamespaceMarker { } }
namespace RestManager { internal static class NamespaceMarker { } }
