// Stand-in for Microsoft XNA Framework 3.1: the game imports these namespaces and uses none of
// their types.
namespace Microsoft.Xna.Framework.Media
{
    internal static class MediaNamespace
    {
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    internal static class StorageNamespace
    {
    }
}
