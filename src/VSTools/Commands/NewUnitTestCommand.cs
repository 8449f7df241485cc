/*
 * Generates one MSTest unit test for the active C# document. Enabled already requires a solution
 * and an active document whose Language is "CSharp". Execute still checks the active document
 * again and explains in a message box why it stops. Any exception from the generator is caught,
 * and its message is shown.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VS.AddIn;
using VSTools.Generators.UnitTests;

namespace VSTools.Commands
{
    public class NewUnitTestCommand : ApplicationCommand
    {
        public NewUnitTestCommand(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "NewUnitTest"; }
        }

        public override string DisplayName
        {
            get { return "New Unit Test"; }
        }

        public override string ToolTip
        {
            get { return "Generates a New Unit Test"; }
        }

        public override bool Enabled
        {
            // The order matters: ActiveDocument is tested for null before its Language is read.
            get { return _Application.Solution != null && _Application.ActiveDocument != null && _Application.ActiveDocument.Language == "CSharp"; }
        }

        public override void Execute()
        {
            try
            {
                // These checks repeat the document conditions from Enabled, leaving out the
                // solution test, so each failure gets its own message.
                if (_Application.ActiveDocument == null)
                {
                    MessageBox.Show("This unit test creator generates a unit test for the active CSharp document.  An active document was not found.  Please open a CSharp document and try again.");
                    return;
                }

                if (_Application.ActiveDocument.Language != "CSharp")
                {
                    MessageBox.Show("This unit test creator generates a unit test for the active CSharp document.  The current document is not CSharp.");
                    return;
                }

                // The output type is always MSTest, and the generator receives the application as
                // well as the document.
                var genUnit = new UnitTestGenerator(_Application,  UnitTestTypeEnum.MSTest);
                genUnit.Generate(_Application.ActiveDocument);
            }
            catch(Exception ex)
            {
                MessageBox.Show(String.Concat("Exception running unit test generator: ", ex.Message));
            }
        }
    }
}
