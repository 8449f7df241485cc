/*
 * In-memory node of the menu tree read from the commands XML: a name, an alignment that defaults
 * to Bottom, a kind, and a child list that is null for commands.
 */
using System.Collections.Generic;

namespace VS.AddIn
{
    internal class MenuItem
    {
        public MenuItem(string name, MenuItemTypeEnum menuItemType, List<MenuItem> children)
        {
            Name = name;
            Alignment = MenuItemAlignEnum.Bottom;
            MenuItemType = menuItemType;
            Children = children;
        }

        public MenuItem(string name, MenuItemAlignEnum alignment, MenuItemTypeEnum menuItemType, List<MenuItem> children)
            : this(name, menuItemType, children)
        {
            Alignment = alignment;
        }

        public string Name { get; set; }

        public MenuItemAlignEnum Alignment { get; set; }

        public MenuItemTypeEnum MenuItemType { get; set; }

        public List<MenuItem> Children { get; private set; }
    }
}
