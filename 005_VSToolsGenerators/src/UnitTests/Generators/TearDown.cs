using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using EnvDTE;

namespace VSTools.Generators.UnitTests.Generators
{
    public class TearDown : UnitTestGeneratorBase, IGenerator
    {
        public TearDown(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
            
        }

        public override void Generate(CodeClass codeClass)
        {
            GenTearDown(codeClass);
        }
        
        private void GenTearDown(CodeClass codeClass)
        {
            // MSTest and NUnit use different attribute names for the per-test cleanup method.
            AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestCleanup]" : "[TearDown]"));
            AddLine("        public void Teardown()");
            AddLine("        {");
            AddLine("            _TestClass = null;");
            // VerifyAll checks that every recorded expectation was met before the mockery is
            // dropped.
            AddLine("            if (" + Mockerys[0] + " != null)");
            AddLine("            {");
            AddLine("                " + Mockerys[0] + ".VerifyAll();");
            AddLine("                " + Mockerys[0] + " = null;");
            AddLine("            }");
            AddLine("        }");
        }
    }
}
