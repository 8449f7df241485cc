using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.Generator.Base;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Setup : UnitTestGeneratorBase, IGenerator
    {
        public Setup(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(EnvDTE.CodeClass codeClass)
        {
            GenSetup();
        }

        private void GenSetup()
        {
            // A new Mockery is made before every test so expectations do not carry over between
            // tests.
            AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestInitialize]" : "[SetUp]"));
            AddLine("        public void Setup()");
            AddLine("        {");
            AddLine("            //EasyMock.ClassExtension.AddMockingExtension();");
            AddLine("            " + Mockerys[0] + " = new Mockery();");
            AddLine("            //" + Mockerys[0] + ".BeginSetup();");
            AddLine("        }");
            
        }
    }
}
