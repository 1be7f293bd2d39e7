// Stand-in for the Unity engine's UnityEngine.Assertions namespace: the code imports it but calls no
// assertion, so Assert has no members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
