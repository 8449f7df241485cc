/*
 * Defines the "Unit Test Conversion" menu, using the same text for Name and DisplayName; all other
 * menu behavior is inherited from ApplicationMenu.
 */
using VS.AddIn;

namespace VSTools.Menus
{
    public class UnitTestConversionMenu : ApplicationMenu
    {
        public UnitTestConversionMenu(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "Unit Test Conversion"; }
        }

        public override string DisplayName
        {
            get { return "Unit Test Conversion"; }
        }
    }
}
