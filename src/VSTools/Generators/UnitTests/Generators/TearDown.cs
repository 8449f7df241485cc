/*
 * Writes the per-test cleanup method with one VerifyAll call per mockery name in Mockerys, and its
 * attribute follows the chosen test framework. The class passed to Generate is ignored.
 */
using EnvDTE;
using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.Generators
{
    public class TearDown : UnitTestGeneratorBase
    {
        public TearDown(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            GenTearDown();
        }

        private void GenTearDown()
        {
            AddLine("        /// <summary>");
            AddLine("        /// Tears down the environment for unit tests");
            AddLine("        /// </summary>");
            AddLine("        /// <remarks>Runs after each test</remarks>");
            AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestCleanup]" : "[TearDown]"));
            AddLine("        public void TearDown()");
            AddLine("        {");
            // Names are read when Generate runs, so entries added to Mockerys afterward get no
            // VerifyAll line. An empty list gives an empty method body.
            foreach( string mockery in Mockerys )
            {
                AddLine("            " + mockery + ".VerifyAll();");    
            }
            AddLine("        }");
        }
    }
}
