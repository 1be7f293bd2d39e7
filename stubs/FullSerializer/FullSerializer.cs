// Stand-in for the FullSerializer library's types that the interfaces in src/FullSerializer name; the
// code uses none of their members.
namespace FullSerializer
{
    public sealed class fsData { }

    public struct fsAotVersionInfo { }
}
