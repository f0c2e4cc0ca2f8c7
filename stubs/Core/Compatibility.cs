// Stand-in for the outside DevExpress.Compatibility.System.ComponentModel namespace; a type must exist for a using in another assembly to resolve.
namespace DevExpress.Compatibility.System.ComponentModel {
    internal static class NamespaceMarker {
    }
}
