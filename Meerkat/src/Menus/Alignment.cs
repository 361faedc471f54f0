/*
 * Horizontal alignment for menu content, such as table columns.
 */
namespace Meerkat.Menus
{
    public enum Alignment
    {
        Left,
        Center
    }
}
