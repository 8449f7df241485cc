/*
 * Where a popup menu is inserted: first position or after existing controls.
 */
namespace VS.AddIn
{
    public enum MenuItemAlignEnum
    {
        Top = 0,
        Bottom = 1,
    }
}
