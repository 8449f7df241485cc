using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using EnvDTE;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Constructors : UnitTestGeneratorBase
    {
        public Constructors(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            GenConstructors(codeClass);
        }

        private void GenConstructors(CodeClass codeClass)
        {
            // An empty name selects the constructors; the first one is the constructor that
            // property and method tests call.
            var constructors = GetMemberFunctions(codeClass, "");
            for (int i = 0; i < constructors.Count; i++)
            {
                if(constructors[i].Access == vsCMAccess.vsCMAccessPublic)
                {
                    CodeElements parameters = constructors[i].Parameters;
                    string code = GetParamTypeStr(parameters);

                    AddLine("        /// <summary>");
                    AddLine("        /// Unit test to verify the class constructor");
                    AddLine("        /// </summary>");
                    AddLine("        /// <remarks>");
                    AddLine("        /// Tests the constructor for the class");
                    AddLine("        /// </remarks>");
                    AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestMethod]" : "[Test]"));
                    AddLine("        public void TestCreation" + code + "()");
                    AddLine("        {");
                    AddLine("            " + Mockerys[0] + ".BackToRecordAll();");
                    AddLine();
                    // Parameter declarations are emitted in record mode, before ReplayAll, so
                    // mocks made for them can take expectations.
                    AddUses(parameters);
                    AddLine();
                    AddLine("            " + Mockerys[0] + ".ReplayAll();");
                    AddLine();
                    AddLine("            _TestClass = new " + TestClassName + "(" + GetParamsForCall(parameters) + ");");
                    AddLine("            Assert.IsNotNull(_TestClass);");
                    AddLine("        }");
                    if (i < constructors.Count - 1)
                        AddLine();
                }
            }
        }
    }
}
