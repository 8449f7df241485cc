/*
 * Drives the add-in's test-generation commands end to end. Each test copies the Shop solution into
 * a temporary folder, starts the host with chosen documents open, runs a command through Host.Exec
 * and reads the written files back with carriage returns stripped. Messages the add-in shows are
 * caught by a Windows watcher, whose Answer decides how each one closes, so tests can assert on
 * the text and choose OK, Cancel or No. WithoutTestProject edits the copy before Start, so the
 * host loads a solution without Shop.Tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VSTools.Tests
{
    public class GeneratorTests
    {
        /// <summary>
        /// Removes the solution line naming "Shop.Tests" and the line after it, then deletes that
        /// project's folder; it must run before Start so the host loads the edited solution. If no
        /// line names the project, FindIndex gives -1 and RemoveRange throws.
        /// </summary>
        static Started WithoutTestProject()
        {
            var solution = new Started("Shop", "Shop.sln");
            var lines = File.ReadAllLines(solution.Solution).ToList();
            lines.RemoveRange(lines.FindIndex(l => l.Contains("\"Shop.Tests\"")), 2);
            File.WriteAllLines(solution.Solution, lines);
            Directory.Delete(solution.File("Shop.Tests"), true);
            return solution;
        }

        [Fact]
        public void NewUnitTestWritesTheTestAndAddsItToTheTestProject()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(open: "Shop/Model/Order.cs"))
            {
                // Exec returns whether the command ran; the test lands under Shop.Tests in the
                // folder matching where Order sits in Shop, here Model/OrderTests.cs.
                Assert.True(solution.Host.Exec("NewUnitTest"));
                var test = solution.Read("Shop.Tests/Model/OrderTests.cs");
                Assert.StartsWith("using Microsoft.VisualStudio.TestTools.UnitTesting;\nusing Shop.Model;\n", test);
                Assert.Contains("namespace Shop.Tests.Model\n{\n    [TestClass]\n    public class OrderTests", test);
                Assert.Contains("        private MockRepository _Mockery;\n        private Order _TestClass;\n        private IRepository _RepositoryMock;\n", test);
                Assert.Contains("            _RepositoryMock = _Mockery.CreateMock<IRepository>();\n", test);
                // The creation test is named from the constructor's parameter types, int and
                // IRepository, and passes 0 for the int and the repository mock, after ReplayAll.
                Assert.Contains("        public void TestCreation_int_IRepository()\n        {\n            _Mockery.ReplayAll();\n\n            _TestClass = new Order(0, _RepositoryMock);", test);
                // Property tests first call the creation test so that _TestClass exists.
                Assert.Contains("        public void TestProperty_Number()\n        {\n            TestCreation_int_IRepository();", test);
                // Total's decimal argument comes from a field named _decimal, while its int
                // argument is the literal 0.
                Assert.Contains("            decimal ReturnVal = _TestClass.Total(_decimal, 0);", test);
                Assert.Contains("            _TestClass.Save();", test);
                // Audit is private in Order, so no test is generated for it.
                Assert.DoesNotContain("Audit", test);
                var project = solution.Read("Shop.Tests/Shop.Tests.csproj");
                // Besides the file, the project gains the Model folder, a compile item for the
                // test and a reference back to Shop.
                Assert.Contains("<Folder Include=\"Model\\\" />", project);
                Assert.Contains("<Compile Include=\"Model\\OrderTests.cs\" />", project);
                Assert.Contains("<ProjectReference Include=\"..\\Shop\\Shop.csproj\">", project);
                // The new test is left as the active document.
                Assert.Equal("OrderTests.cs", solution.Host.Dte.ActiveDocument.Name);
            }
        }

        [Fact]
        public void GeneratedNamesFollowTheTypes()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(open: "Shop/Model/Sales/Invoice.cs"))
            {
                Assert.True(solution.Host.Exec("NewUnitTest"));
                var test = solution.Read("Shop.Tests/Model/Sales/InvoiceTests.cs");
                // The using lines start with the test framework and the class's own namespace,
                // then list the namespaces of the types its members use, in this order.
                Assert.StartsWith("using Microsoft.VisualStudio.TestTools.UnitTesting;\nusing Shop.Model.Sales;\nusing System.Collections.Generic;\nusing Shop.Model;\nusing System;\n", test);
                Assert.Contains("namespace Shop.Tests.Model.Sales\n", test);
                // A List<Order> parameter becomes a field named _ListOfOrder, set to a new empty
                // list.
                Assert.Contains("        private List<Order> _ListOfOrder;\n", test);
                Assert.Contains("            _ListOfOrder = new List<Order>();\n", test);
                // A string argument gets "" and a bool? argument gets null.
                Assert.Contains("            _TestClass = new Invoice(_ListOfOrder, \"\", null);", test);
                // The second constructor shows double as the literal 0.0 but long as a _long
                // field, and passes the mock for IRepository.
                Assert.Contains("            _TestClass = new Invoice(_RepositoryMock, 0.0, _long);", test);
                // Member tests call the creation test of the first constructor, whose name writes
                // bool? as bool and List<Order> as ListOfOrder.
                Assert.Contains("            TestCreation_ListOfOrder_string_bool();", test);
                Assert.Contains("            int? Count = null;\n", test);
                Assert.Contains("            List<Order> Orders = new List<Order>();\n", test);
                // Orders has a private setter, so its property test never assigns it.
                Assert.DoesNotContain("_TestClass.Orders = Orders;", test);
                Assert.Contains("            Dictionary<string, Order> Lines = new Dictionary<string, Order>();\n", test);
                // IsPaid's result is asserted true and Note's is compared with an empty string,
                // whatever the methods return.
                Assert.Contains("            bool ReturnVal = _TestClass.IsPaid();\n            Assert.IsTrue(ReturnVal);", test);
                Assert.Contains("            Assert.AreEqual(\"\", ReturnVal);", test);
                Assert.Contains("<Compile Include=\"Model\\Sales\\InvoiceTests.cs\" />", solution.Read("Shop.Tests/Shop.Tests.csproj"));
            }
        }

        [Fact]
        public void NewUnitTestTellsTheUserWhatStopsIt()
        {
            using (var solution = WithoutTestProject().Start(open: "Shop/Model/Order.cs"))
            using (var windows = new Windows())
            {
                // Windows records every message the command shows; Single asserts that exactly one
                // appeared.
                solution.Host.Exec("NewUnitTest");
                Assert.StartsWith("There is no unit test project for the selected class in project (Shop).", windows.Texts.Single());
            }
            // notes.txt is opened after Order.cs, and the message reports the current document as
            // not CSharp.
            using (var solution = new Started("Shop", "Shop.sln").Start(open: new[] { "Shop/Model/Order.cs", "notes.txt" }))
            using (var windows = new Windows())
            {
                solution.Host.Exec("NewUnitTest");
                Assert.EndsWith("The current document is not CSharp.", windows.Texts.Single());
            }
        }

        [Fact]
        public void AnExistingTestIsOverwrittenOnlyOnOk()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(open: "Shop/Model/Order.cs"))
            using (var windows = new Windows { Answer = form => DialogResult.Cancel })
            {
                // The first run writes the file without a prompt because none exists yet, so the
                // only text caught afterwards is the overwrite question.
                solution.Host.Exec("NewUnitTest");
                var written = solution.File("Shop.Tests/Model/OrderTests.cs");
                File.WriteAllText(written, "kept");
                // Order.cs is reopened because the generated test became the active document.
                solution.Host.Dte.OpenFile(solution.File("Shop/Model/Order.cs"));
                solution.Host.Exec("NewUnitTest");
                Assert.StartsWith("The unit test file already exists.", windows.Texts.Single());
                // Cancel leaves the file exactly as the test overwrote it.
                Assert.Equal("kept", File.ReadAllText(written));
                // With OK, the same run replaces "kept" with a generated class.
                windows.Answer = form => DialogResult.OK;
                solution.Host.Dte.OpenFile(solution.File("Shop/Model/Order.cs"));
                solution.Host.Exec("NewUnitTest");
                Assert.Contains("public class OrderTests", File.ReadAllText(written));
            }
        }

        [Fact]
        public void BulkUnitTestsWritesOneTestPerOpenCSharpDocument()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(open: new[] { "Shop/Model/Order.cs", "Shop/Model/Sales/Invoice.cs" }))
            {
                // Order.cs and Invoice.cs are both open, so each gets its own test file.
                Assert.True(solution.Host.Exec("BulkUnitTests"));
                Assert.True(File.Exists(solution.File("Shop.Tests/Model/OrderTests.cs")));
                Assert.True(File.Exists(solution.File("Shop.Tests/Model/Sales/InvoiceTests.cs")));
            }
        }

        [Fact]
        public void BulkUnitTestsAsksFirstAndSaysWhenNothingIsOpen()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(open: new[] { "Shop/Model/Order.cs", "notes.txt" }))
            using (var windows = new Windows { Answer = form => DialogResult.No })
            {
                // The command asks for confirmation first; answering No writes nothing, not even
                // the Model folder.
                solution.Host.Exec("BulkUnitTests");
                Assert.Contains("Are you sure you want to proceed?", windows.Texts.Single());
                Assert.False(Directory.Exists(solution.File("Shop.Tests/Model")));
            }
            using (var solution = new Started("Shop", "Shop.sln").Start(open: "notes.txt"))
            using (var windows = new Windows())
            {
                // With only a text file open, the command reports that no CSharp document is open.
                solution.Host.Exec("BulkUnitTests");
                Assert.Contains("No open CSharp documents were found.", windows.Texts.Single());
            }
        }

        [Fact]
        public void NewUnitTestProjectCreatesTheProjectFromTheTemplate()
        {
            using (var solution = WithoutTestProject().Start(open: "Shop/Model/Order.cs"))
            using (var windows = new Windows())
            {
                // The solution gains a Shop.Tests entry and the new project references the unit
                // test framework, with no window shown.
                Assert.True(solution.Host.Exec("NewUnitTestProject"));
                Assert.Contains("= \"Shop.Tests\", \"Shop.Tests\\Shop.Tests.csproj\"", solution.Read("Shop.sln"));
                var project = solution.Read("Shop.Tests/Shop.Tests.csproj");
                Assert.Contains("<AssemblyName>Shop.Tests</AssemblyName>", project);
                Assert.Contains("<Reference Include=\"Microsoft.VisualStudio.QualityTools.UnitTestFramework\">", project);
                Assert.Empty(windows.Texts);

                // A second run must show one message and leave the solution and project text
                // unchanged, apart from the line endings that Read strips.
                var before = solution.Read("Shop.sln") + project;
                solution.Host.Exec("NewUnitTestProject");
                Assert.Equal("There is already a Unit TEst Project for the project containing the active document.", windows.Texts.Single());
                Assert.Equal(before, solution.Read("Shop.sln") + solution.Read("Shop.Tests/Shop.Tests.csproj"));
            }
        }
    }
}
