/*
 * Separates popup menus, which have children, from leaf commands.
 */
namespace VS.AddIn
{
    internal enum MenuItemTypeEnum
    {
        Menu = 0,
        Command = 1,
    }
}
