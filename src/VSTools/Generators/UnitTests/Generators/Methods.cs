/*
 * Writes one test method for each public method of the class. Each test calls a creation test
 * named after the first constructor's parameter types, switches the first mock repository back to
 * record mode and replays it, then calls the method with the argument text from GetParamsForCall.
 * The assertion depends on name and return type: ToString, GetHashCode and Equals get fixed
 * checks, bool expects true, value types and string expect their default value, and any other type
 * expects non-null. A blank line separates tests.
 */
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using EnvDTE;
using System.Collections.Generic;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Methods : UnitTestGeneratorBase
    {
        public Methods(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            GenMethods(codeClass);
        }

        private void GenMethods(CodeClass codeClass)
        {
            IList<CodeFunction> methods = GetMethods(codeClass);
            for (int i = 0; i < methods.Count; i++)
            {
                // Non-public methods produce no output at all, not even a separating blank line.
                if (methods[i].Access == vsCMAccess.vsCMAccessPublic)
                {
                    CodeElements parameters = methods[i].Parameters;
                    // The parameter type text becomes part of the test name, e.g. Test + method
                    // name + that text, so overloads with different parameters can get different
                    // test names.
                    string code = GetParamTypeStr(parameters);

                    AddLine("        /// <summary>");
                    AddLine("        /// Unit test to verify Method - " + Format(methods[i].Name));
                    AddLine("        /// </summary>");
                    AddLine("        /// <remarks>");
                    AddLine("        /// Tests the Method - " + Format(methods[i].Name) + "(" + GetParamsForCall(parameters) + ") of the class");
                    AddLine("        /// </remarks>");
                    AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestMethod]" : "[Test]"));
                    AddLine("        public void Test" + Format(methods[i].Name) + code + "()");
                    AddLine("        {");
                    // Only the first constructor decides which creation test is called; a class
                    // with no recorded constructors calls the plain TestCreation.
                    if (Constructors.Count > 0)
                      AddLine("            TestCreation" + GetParamTypeStr(Constructors[0]) + "();");
                    else
                        AddLine("            TestCreation();");
                    AddLine();
                    // Mockerys must hold at least one entry here; UnitTest.GenerateUnitTest adds
                    // _Mockery before any generator runs.
                    AddLine("            " + Mockerys[0] + ".BackToRecordAll();");
                    AddLine();
                    AddLine("            " + Mockerys[0] + ".ReplayAll();");
                    AddLine();
                    // A void method only gets the call, with no assertion.
                    if (methods[i].Type.AsString == "void")
                    {
                        AddPrivates(parameters);
                        AddLine("            _TestClass." + Format(methods[i].Name) + "(" + GetParamsForCall(parameters) + ");");
                    }
                    else
                    {
                        // Equals is left out here because its branch below writes its own
                        // ReturnVal declaration and three calls.
                        if (Format(methods[i].Name) != "Equals")
                        {
                            AddPrivates(parameters);
                            AddLine("            " + Format(methods[i].Type.AsString) + " ReturnVal = _TestClass." + Format(methods[i].Name) + "(" + GetParamsForCall(parameters) + ");");
                        }

                        // The generated ToString check expects the namespace and type name joined
                        // by a dot, e.g. Shop.Orders.Order.
                        if (Format(methods[i].Name) == "ToString")
                            AddLine("            Assert.AreEqual(_TestClass.GetType().Namespace + \".\" + _TestClass.GetType().Name ,ReturnVal);");
                        else if (Format(methods[i].Name) == "GetHashCode")
                            AddLine("            Assert.AreNotEqual(0 ,ReturnVal);");
                        else if (Format(methods[i].Name) == "Equals")
                        {
                            // The three calls expect false for a new object and for null, and true
                            // for the instance itself.
                            AddLine("            " + Format(methods[i].Type.AsString) + " ReturnVal = _TestClass." + Format(methods[i].Name) + "(new object());");
                            AddLine("            Assert.IsFalse(ReturnVal);");
                            AddLine("            ReturnVal = _TestClass." + Format(methods[i].Name) + "(null);");
                            AddLine("            Assert.IsFalse(ReturnVal);");
                            AddLine("            ReturnVal = _TestClass." + Format(methods[i].Name) + "(_TestClass);");
                            AddLine("            Assert.IsTrue(ReturnVal);");
                        }
                        else if (IsPrimitive(methods[i].Type) && methods[i].Type.AsString == "bool")
                            AddLine("            Assert.IsTrue(ReturnVal);");
                        else if (IsValueType(methods[i].Type) || methods[i].Type.AsString == "string")
                            AddLine("            Assert.AreEqual(" + GetDefaultValue(methods[i].Type) + ", ReturnVal);");
                        else
                            AddLine("            Assert.IsNotNull(ReturnVal);");
                    }
                    AddLine("        }");
                    // No blank line follows the last method in the list.
                    if (i < methods.Count - 1)
                        AddLine();
                }
            }
        }
    }
}
