/*
 * Writes one creation test for each public or default-access constructor. The constructors come
 * from the class itself; if it has none, from the first base class that has any; otherwise a
 * single parameterless test is written. Generate must run first, because it stores the class whose
 * name and abstractness every test uses. Abstract classes become _Mockery2 partial mocks, and each
 * test calls ReplayAll on Mockerys[0], so that list must not be empty.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Constructors : UnitTestGeneratorBase
    {
        private CodeClass _CodeClass;

        public Constructors(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        public override void Generate(CodeClass codeClass)
        {
            _CodeClass = codeClass;
            GenConstructors();
        }

        private void GenConstructors()
        {
            List<CodeFunction> constructors = GetConstructors(_CodeClass);
            if ( constructors.Count == 0 )
            {
                // Bases are searched only when the class declares no constructors. Non-class bases
                // are skipped, and the loop stops at the first base that contributes any
                // constructors.
                foreach( CodeElement codeElement in _CodeClass.Bases )
                {
                    var baseClass = codeElement as CodeClass;
                    if( baseClass != null )
                    {
                        constructors.AddRange(GetConstructors(baseClass));
                        if (constructors.Count > 0)
                        {
                            break;
                        }
                    }
                }
                if (constructors.Count == 0)
                {
                    // When no constructors exist anywhere, one public parameterless test is
                    // emitted, and nothing is added to the Constructors list.
                    AddConstructor(_CodeClass.IsAbstract, vsCMAccess.vsCMAccessPublic, null);
                }
            }


            foreach ( CodeFunction constructor in constructors )
            {
                // Passes _CodeClass rather than the base class, so a base constructor's parameters
                // are used to create the derived class.
                AddConstructor(_CodeClass, constructor);    
            }
            
        }

        private void AddConstructor(CodeClass codeClass, CodeFunction constructor)
        {
            AddConstructor(codeClass.IsAbstract, constructor.Access, constructor.Parameters);
            // The constructor is recorded whatever its access, even when the switch below writes
            // no test for it.
            Constructors.Add(constructor);
        }

        private void AddConstructor(bool isAbstract, vsCMAccess access, CodeElements parameters)
        {
            String name = "";
            String paramForCall = "";
            // Only public and default access write a test. Private, protected and other access
            // levels fall through and emit nothing.
            switch( access )
            {
                case vsCMAccess.vsCMAccessPublic:
                case vsCMAccess.vsCMAccessDefault:
                    // With null parameters, name and paramForCall stay empty, which gives
                    // TestCreation() and a constructor call with no arguments.
                    if (parameters != null)
                    {
                        name = GetParamTypeStr(parameters);
                        paramForCall = GetParamsForCall(parameters);
                        AddPrivates(parameters);
                    }

                    AddLine("        /// <summary>");
                    AddLine("        /// Unit test to verify the class can be created");
                    AddLine("        /// </summary>");
                    AddLine("        /// <remarks>");
                    AddLine("        /// Tests the Constructor " + _CodeClass.Name + "(" + paramForCall + ") of the class");
                    AddLine("        /// </remarks>");
                    AddLine("        " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestMethod]" : "[Test]"));
                    AddLine("        public void TestCreation" + name + "()");
                    AddLine("        {");
                    AddLine("            " + Mockerys[0] + ".ReplayAll();");
                    AddLine();
                    if (isAbstract)
                    {
                        // PartialMock takes the constructor arguments as an array, so "x, y"
                        // becomes new object[] { x, y }.
                        if (paramForCall != "") paramForCall = "new object[] { " + paramForCall + " }";
                        AddLine("            _TestClass = _Mockery2.PartialMock<" + _CodeClass.Name + ">(" + paramForCall + ");");
                        AddLine();
                        AddLine("            _Mockery2.ReplayAll();");
                        // The Contains check stops the name from being listed twice.
                        if (!Mockerys.Contains("_Mockery2")) Mockerys.Add("_Mockery2");
                    }
                    else
                    {
                        AddLine("            _TestClass = new " + _CodeClass.Name + "(" + paramForCall + ");");
                    }

                    AddLine("        }");
                    break;
            }
        }
    }
}
