// Stand-in for UnityEngine.UI: the code imports the namespace and uses none of its types.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}
