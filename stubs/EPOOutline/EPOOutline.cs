// Stand-in for the EPOOutline (Easy Performant Outline) package: the code imports the namespace and uses
// none of its types.
namespace EPOOutline
{
    internal static class NamespaceMarker { }
}
