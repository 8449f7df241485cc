/*
 * Writes one test for each property with a public getter or setter. Each test calls the creation
 * test for the first constructor, puts the first mock repository into record mode, declares a
 * local of the property's type with a value chosen by the kind of type, replays, then assigns the
 * local through a public setter and compares it through a public getter. AddUses records each
 * tested property, and UnitTest later reads these to add project references to the test project.
 */
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using EnvDTE;
using System.Collections.Generic;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Properties : UnitTestGeneratorBase
    {
        public Properties(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            GenProperties(codeClass);
        }

        /// <summary>
        /// True only for an accessor that exists and is public; a property without that accessor
        /// passes null.
        /// </summary>
        private static bool HasEtter(CodeFunction function)
        {
            return (function != null && function.Access == vsCMAccess.vsCMAccessPublic);
        }

        private void GenProperties(CodeClass codeClass)
        {
            IList<CodeProperty> properties = GetProperties(codeClass);
            for (int i = 0; i < properties.Count; i++)
            {
                if (HasEtter(properties[i].Setter) || HasEtter(properties[i].Getter))
                {
                    // Only properties that get a test are recorded.
                    AddUses(properties[i]);

                    AddLine("        /// <summary>");
                    AddLine("        /// Unit test to verify the class Property - " + Format(properties[i].Name));
                    AddLine("        /// </summary>");
                    AddLine("        /// <remarks>");
                    AddLine("        /// Tests the  Property - " + Format(properties[i].Name));
                    AddLine("        /// </remarks>");
                    AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestMethod]" : "[Test]"));
                    AddLine("        public void TestProperty_" + Format(properties[i].Name) + "()");
                    AddLine("        {");
                    if (Constructors.Count > 0)
                        AddLine("            TestCreation" + GetParamTypeStr(Constructors[0]) + "();");
                    else
                        AddLine("            TestCreation();");

                    AddLine();
                    AddLine("            " + Mockerys[0] + ".BackToRecordAll();");
                    AddLine();
                    string initializer = GetTypeDeclare(properties[i].Type);
                    if (IsPrimitive(properties[i].Type))
                        AddLine("            " + initializer + " " + Format(properties[i].Name) + " = " + GetDefaultValueOfPrimitive(properties[i].Type) + ";");
                    else if (IsMock(properties[i].Type))
                        AddLine("            " + initializer + " " + Format(properties[i].Name) + " = " + Mockerys[0] + ".CreateMock<" + initializer + ">();");
                    else if (IsInterface(properties[i].Type) && initializer.StartsWith("I"))
                    {
                        // e.g. IOrderService becomes OrderService, so the generated code needs a
                        // class of that name to compile.
                        initializer = initializer.Remove(0, 1);
                        AddLine("            " + initializer + " " + Format(properties[i].Name) + " = new " + initializer + "();");
                    }
                    else
                        AddLine("            " + initializer + " " + Format(properties[i].Name) + " = new " + initializer + "();");

                    AddLine();
                    AddLine("            " + Mockerys[0] + ".ReplayAll();");
                    AddLine();
                    // A getter-only property is compared with the fresh local without being set,
                    // and a setter-only property gets no assertion.
                    if (HasEtter(properties[i].Setter))
                        AddLine("            _TestClass." + Format(properties[i].Name) + " = " + Format(properties[i].Name) + ";");
                    if (HasEtter(properties[i].Getter))
                        AddLine("            Assert.AreEqual(" + Format(properties[i].Name) + ", _TestClass." + Format(properties[i].Name) + ");");
                    AddLine("        }");
                    if (i < properties.Count - 1)
                        AddLine();
                }
            }
        }
    }
}
