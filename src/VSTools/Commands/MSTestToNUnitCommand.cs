/*
 * Defines the MSTest to NUnit command, identified by the Name "MSTestToNUnit". Its Enabled
 * property always returns false and its Execute performs no action, so invoking it changes nothing
 * in the solution.
 */
using EnvDTE;
using EnvDTE80;
using VS.AddIn;

namespace VSTools.Commands
{
    public class MSTestToNUnitCommand : ApplicationCommand
    {
        public MSTestToNUnitCommand(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "MSTestToNUnit"; }
        }

        public override string DisplayName
        {
            get { return "MSTest To NUnit"; }
        }

        public override string ToolTip
        {
            get { return "Converts MSTest to NUnit."; }
        }

        public override bool Enabled
        {
            get { return false; }
        }

        public override void Execute()
        {
        }
    }
}
