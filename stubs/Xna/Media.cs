// Part of the stand-in for XNA 3.1: the game imports Microsoft.Xna.Framework.Media but uses none
// of its types (no music is played through it), so the namespace holds only a placeholder.
namespace Microsoft.Xna.Framework.Media
{
    internal static class MediaNamespace
    {
    }
}
