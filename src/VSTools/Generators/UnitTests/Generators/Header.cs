/*
 * Writes the opening of a unit test file for a class: using lines, the namespace, and the test
 * class declaration with the attribute for the chosen framework, then a Private Variables region.
 * The test namespace and class name come from the source class, and marker lines are left where
 * uses and private fields go.
 */
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using EnvDTE;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.Generators
{
    public class Header : UnitTestGeneratorBase
    {
        public Header(IWriter writer, UnitTestTypeEnum unitTestType)
            : base(writer, unitTestType)
        {
        }

        private const string MS_UNIT_TEST_FRAMEWORK_NAMESPACE = "Microsoft.VisualStudio.TestTools.UnitTesting";
        
        public override void Generate(CodeClass codeClass)
        {
            var originalProjectName = codeClass.ProjectItem.ContainingProject.Name;
            var unitTestProjectName = originalProjectName + ".Tests";
            var unitTestClassName = codeClass.Name + "Tests";
            // Every occurrence of the project name in the namespace is swapped, e.g. project Shop
            // with namespace Shop.Orders gives Shop.Tests.Orders, and class Order gives
            // OrderTests.
            var namespacename = codeClass.Namespace.FullName.Replace(originalProjectName, unitTestProjectName);

            GenHeader(codeClass.Name, unitTestClassName, namespacename);
        }

        private void GenHeader(string classname, string unitTestClassName, string xNamespace)
        {
            AddLine("using {0};", MS_UNIT_TEST_FRAMEWORK_NAMESPACE);
            AddLine(PlaceHolders.USES_PLACE_HOLDER);
            AddLine();
            AddLine("namespace " + xNamespace);
            AddLine("{");
            // MSTest gets [TestClass]; any other unit test type gets [TestFixture].
            AddLine("    " + (_UnitTestType == UnitTestTypeEnum.MSTest ? "[TestClass]" : "[TestFixture]"));
            AddLine("    public class " + unitTestClassName);
            AddLine("    {");
            Region("Private Variables");
            AddLine();
            AddLine(PlaceHolders.PRIVATE_VARIABLES_PLACE_HOLDER);

            // Only the region is closed; the class and namespace braces stay open for the
            // generators that run after this one.
            EndRegion();
        }
    }
}
