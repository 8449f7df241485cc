using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VS.AddIn;

namespace VSTools.Commands
{
    /// <summary>
    /// NUnit to MSTest conversion; enabled whenever a solution is open, and Execute starts the
    /// converter.
    /// </summary>
    public class NUnitToMSTestCommand : ApplicationCommand
    {
        public NUnitToMSTestCommand(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "NUnitToMSTest"; }
        }

        public override string DisplayName
        {
            get { return "NUnit To MSTest"; }
        }

        public override string ToolTip
        {
            get { return "Converts NUnit to MSTest."; }
        }

        public override bool Enabled
        {
            // Solution is checked for null before IsOpen is read, so a missing solution reads as
            // disabled instead of throwing.
            get { return _Application.Solution != null && _Application.Solution.IsOpen; }
        }

        public override void Execute()
        {
            // Passes the whole DTE2 application to a new converter on each run; nothing here
            // catches exceptions, so any failure leaves this method uncaught.
            new VSTools.Converters.NUnitToMSTest().Convert(_Application);
        }
    }
}
