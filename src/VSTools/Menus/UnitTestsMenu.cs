/*
 * Defines the "Unit Tests" menu with identical Name and DisplayName, and passes the application
 * object to the ApplicationMenu base.
 */
using VS.AddIn;

namespace VSTools.Menus
{
    public class UnitTestsMenu : ApplicationMenu
    {
        public UnitTestsMenu(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "Unit Tests"; }
        }

        public override string DisplayName
        {
            get { return "Unit Tests"; }
        }
    }
}
