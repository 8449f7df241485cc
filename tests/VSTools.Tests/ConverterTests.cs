/*
 * Runs the NUnitToMSTest command on the Convert solution and checks the rewritten test sources and
 * project files, answering the converter's windows through Windows.Answer. Convert starts the
 * command, then waits for the completion message and for the add-in's own work, so files are read
 * only after the converter is done. CancelConvertsNothing and the project-marking test reach
 * private members of the converter, and the public ConvertToMSTestProject extension, through
 * reflection on wrapped project objects.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using VSHost;
using VSTools.Converters.Extensions;
using VSTools.Converters.UI;
using Xunit;

namespace VSTools.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// The exact ProjectTypeGuids element that a converted C# project must contain.
        /// </summary>
        const string TestGuids = "<ProjectTypeGuids>{3AC096D0-A1C2-E12C-1390-A8335801FDAB};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids>";
        const string MSTestReference = "<Reference Include=\"Microsoft.VisualStudio.QualityTools.UnitTestFramework\">";

        /// <summary>
        /// Any other window is answered OK; the project list instead has its OK button clicked, and
        /// None is returned in place of an answer.
        /// </summary>
        static DialogResult TickOk(Form form)
        {
            if (!(form is CheckBoxFilterListForm))
                return DialogResult.OK;
            Windows.Field<Button>(form, "OKButton").PerformClick();
            return DialogResult.None;
        }

        static Windows Convert(Started solution, System.Func<Form, DialogResult> answer)
        {
            // The answer is set before Exec because the converter shows its windows while the
            // command runs.
            var windows = new Windows { Answer = answer };
            Assert.True(solution.Host.Exec("NUnitToMSTest"));
            Assert.True(windows.WaitFor("Conversion Complete"));
            // Waits until no undo context or window has been seen for a while, so file reads come
            // after the converter's last edit.
            solution.Host.WaitForAddIn();
            return windows;
        }

        [Fact]
        public void NUnitToMSTestConvertsThePickedProjects()
        {
            using (var solution = new Started("Convert", "Convert.sln").Start())
            using (var windows = Convert(solution, TickOk))
            {
                // The first window text is the project list prompt.
                Assert.Equal("Select the NUnit projects to convert to MSTest.", windows.Texts.First());
                var billing = solution.Read("Billing/BillingTests.cs");
                foreach (var converted in new[] { billing, solution.Read("Catalog/CatalogTests.cs") })
                {
                    Assert.Contains("using Microsoft.VisualStudio.TestTools.UnitTesting;", converted);
                    Assert.Contains("    [TestClass]\n", converted);
                    Assert.Contains("        [TestInitialize]\n", converted);
                    // A Test attribute with a description becomes TestMethod, with the text
                    // commented out, plus a Description attribute.
                    Assert.Contains("        [TestMethod(/*\"totals add up\"*/)]\n        [Description(\"totals add up\")]\n        public void Totals()", converted);
                    // Ignore's reason is kept only as a comment.
                    Assert.Contains("[TestMethod, Ignore(/*\"later\"*/)]", converted);
                    // The ExpectedMessage named argument becomes the second positional argument.
                    Assert.Contains("[ExpectedException(typeof(ArgumentException), \"bad\")]", converted);
                    Assert.Contains("Assert.Inconclusive(\"not yet\");", converted);
                    // IsInstanceOfType's arguments are swapped to value then type, which leaves a
                    // space after the bracket.
                    Assert.Contains("Assert.IsInstanceOfType( \"x\", typeof(string));", converted);
                }
                // Billing's Assert.Greater stays on NUnit through this alias, so Billing keeps
                // nunit.framework, while Catalog loses every NUnit mention and the reference.
                Assert.Contains("using NUnitFramework = NUnit.Framework;", billing);
                Assert.Contains("            NUnitFramework.Assert.Greater(3, 2);", billing);
                Assert.DoesNotContain("NUnit", solution.Read("Catalog/CatalogTests.cs"));
                var billingProject = solution.Read("Billing/Billing.csproj");
                var catalogProject = solution.Read("Catalog/Catalog.csproj");
                Assert.Contains("nunit.framework", billingProject);
                Assert.DoesNotContain("nunit.framework", catalogProject);
                // Both projects are marked as test projects and reference MSTest, whether or not
                // they keep NUnit.
                Assert.All(new[] { billingProject, catalogProject }, p => Assert.Contains(TestGuids, p));
                Assert.All(new[] { billingProject, catalogProject }, p => Assert.Contains(MSTestReference, p));
            }
        }

        [Fact]
        public void CancelConvertsNothing()
        {
            using (var solution = new Started("Convert", "Convert.sln").Start())
            {
                var before = solution.Read("Billing/BillingTests.cs") + solution.Read("Billing/Billing.csproj");
                // Answering Cancel to every window must change nothing.
                Convert(solution, form => DialogResult.Cancel).Dispose();
                Convert(solution, form =>
                {
                    // The progress window is hidden while the list is up; its Cancel is clicked then.
                    if (form is CheckBoxFilterListForm)
                        typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Windows.Field<Button>(Application.OpenForms.OfType<StatusForm>().Single(), "CancelButton"), new object[] { System.EventArgs.Empty });
                    return TickOk(form);
                }).Dispose();
                // Neither cancel path touched Billing's source or project file.
                Assert.Equal(before, solution.Read("Billing/BillingTests.cs") + solution.Read("Billing/Billing.csproj"));

                // Cancelled while a project's files are converted, the project keeps nunit.framework.
                var converter = new VSTools.Converters.NUnitToMSTest();
                // The private _Abort flag is set before the private ConvertProject runs on
                // Billing's project object.
                typeof(VSTools.Converters.NUnitToMSTest).GetField("_Abort", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(converter, true);
                var billing = solution.Host.Dte.Solution.ProjectList.Single(p => p.Name == "Billing").Object;
                typeof(VSTools.Converters.NUnitToMSTest).GetMethod("ConvertProject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(converter, new[] { ComProxy.Wrap(billing) });
                Assert.Contains("nunit.framework", solution.Read("Billing/Billing.csproj"));
            }
        }

        static bool MarkAsTestProject(Started solution, string project)
        {
            // Calls the public static ConvertToMSTestProject on the named project's wrapped
            // object; the asserts treat true as meaning the project file was changed.
            var model = solution.Host.Dte.Solution.ProjectList.Single(p => p.Name == project).Object;
            return (bool)typeof(Extensions).GetMethod("ConvertToMSTestProject").Invoke(null, new[] { ComProxy.Wrap(model) });
        }

        [Fact]
        public void ConvertToMSTestProjectMarksOnlyUnmarkedProjectsWithAConfiguration()
        {
            using (var solution = new Started("Convert", "Convert.sln").Start())
            {
                Assert.True(MarkAsTestProject(solution, "Billing"));
                var xml = new XmlDocument();
                xml.Load(solution.File("Billing/Billing.csproj"));
                var guids = xml.GetElementsByTagName("ProjectTypeGuids", Project.MSBuild).Cast<XmlElement>().Single();
                // The element is placed right after the Configuration element.
                Assert.Equal("Configuration", guids.PreviousSibling.LocalName);

                var marked = solution.Read("Billing/Billing.csproj");
                // A second call on a project that is already marked returns false and leaves the
                // file as it was.
                Assert.False(MarkAsTestProject(solution, "Billing"));
                Assert.Equal(marked, solution.Read("Billing/Billing.csproj"));

                // A VB project is marked with its own language, and is then seen as marked.
                Assert.True(MarkAsTestProject(solution, "Ledger"));
                Assert.Contains("<ProjectTypeGuids>{3AC096D0-A1C2-E12C-1390-A8335801FDAB};{F184B08F-C81C-45F6-A57F-5ABD9991F28F}</ProjectTypeGuids>", solution.Read("Ledger/Ledger.vbproj"));
                Assert.False(MarkAsTestProject(solution, "Ledger"));

                // Other flavours already listed are kept.
                File.WriteAllText(solution.File("Catalog/Catalog.csproj"), solution.Read("Catalog/Catalog.csproj").Replace("</Configuration>", "</Configuration><ProjectTypeGuids>{349C5851-65DF-11DA-9384-00065B846F21};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids>"));
                Assert.True(MarkAsTestProject(solution, "Catalog"));
                // The test GUID goes first, ahead of the flavours already listed.
                Assert.Contains("<ProjectTypeGuids>{3AC096D0-A1C2-E12C-1390-A8335801FDAB};{349C5851-65DF-11DA-9384-00065B846F21};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids>", solution.Read("Catalog/Catalog.csproj"));

                // Renaming every Configuration element leaves a project with none, which is then
                // neither marked nor written.
                File.WriteAllText(solution.File("Catalog/Catalog.csproj"), solution.Read("Catalog/Catalog.csproj").Replace("Configuration", "Flavour"));
                var unconfigured = solution.Read("Catalog/Catalog.csproj");
                Assert.False(MarkAsTestProject(solution, "Catalog"));
                Assert.Equal(unconfigured, solution.Read("Catalog/Catalog.csproj"));
            }
        }
    }
}
