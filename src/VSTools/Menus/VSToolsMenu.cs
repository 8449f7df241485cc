/*
 * Defines the "VSTools" menu, whose Name and DisplayName are the same text; the application object
 * goes to ApplicationMenu.
 */
using VS.AddIn;

namespace VSTools.Menus
{
    public class VSToolsMenu : ApplicationMenu
    {
        public VSToolsMenu(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "VSTools"; }
        }

        public override string DisplayName
        {
            get { return "VSTools"; }
        }
    }
}
