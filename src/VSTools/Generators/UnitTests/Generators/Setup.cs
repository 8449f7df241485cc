/*
 * Writes the setup method of the test class, marked [TestInitialize] for MSTest and [SetUp] for
 * any other unit test type. Its body is a single marker line plus a blank line, so the same text
 * is written for every class.
 */
using EnvDTE;
using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Setup : UnitTestGeneratorBase
    {
        public Setup(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            // The class is not read; only the unit test type changes the output.
            GenSetUp();
        }

        private void GenSetUp()
        {
            AddLine("        /// <summary>");
            AddLine("        /// Sets up the environment for unit tests");
            AddLine("        /// </summary>");
            AddLine("        /// <remarks>Runs before each test</remarks>");
            AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestInitialize]" : "[SetUp]"));
            AddLine("        public void Setup()");
            AddLine("        {");
            // Marker that is later swapped through IWriter.Replace.
            AddLine(PlaceHolders.SETUP_PLACE_HOLDER);
            AddLine();
            AddLine("        }");
        }
    }
}
