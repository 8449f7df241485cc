/*
 * Entry point that turns the active editor document into a unit test. The constructor creates one
 * Writer and one UnitTest and registers seven generators under their GeneratorTypes names, each
 * built with that same writer and the chosen unit test type, so every generator appends to one
 * shared text. Generate checks that the document belongs to a project and has a code model, takes
 * the first class found inside a namespace in that file and hands it to UnitTest. A file with no
 * such class produces nothing and shows no message.
 */
using System;
using EnvDTE80;
using EnvDTE;
using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.Generator.IO;
using VSTools.Generators.UnitTests.UnitTest;
using VSTools.Generators.UnitTests.Generators;
using VSTools.Generators.UnitTests.Core;
using VSTools.Generators.Generator;

namespace VSTools.Generators.UnitTests
{
    public class UnitTestGenerator
    {
        private readonly UnitTest.UnitTest _UnitTest;
        private readonly IWriter _Writer;
        private readonly UnitTestTypeEnum _UnitTestType;

        public UnitTestGenerator(DTE2 applicationObject, UnitTestTypeEnum unitTestType)
        {
            // This single writer goes both to UnitTest and to every generator, so all output lands
            // in one buffer.
            _Writer = new Writer();
            _UnitTestType = unitTestType;

            VS.Logging.Logger.LogDebug("Generator.Generator(applicationObject): Entered");

            VS.Logging.Logger.LogDebug("Creating Unit Test Object");
            _UnitTest = new UnitTest.UnitTest(_Writer, _UnitTestType, applicationObject);

            VS.Logging.Logger.LogDebug("Adding Command for Header");
            // The values after the generator type are passed to its constructor, so each generator
            // must take a writer and a unit test type.
            _UnitTest.AddCommand(GeneratorTypes.Header.ToString(), typeof(Header), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for Setup");
            _UnitTest.AddCommand(GeneratorTypes.Setup.ToString(), typeof(Setup), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for TearDown");
            _UnitTest.AddCommand(GeneratorTypes.TearDown.ToString(), typeof(TearDown), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for Constructors");
            _UnitTest.AddCommand(GeneratorTypes.Constructors.ToString(), typeof(Constructors), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for Methods");
            _UnitTest.AddCommand(GeneratorTypes.Methods.ToString(), typeof(Methods), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for Properties");
            _UnitTest.AddCommand(GeneratorTypes.Properties.ToString(), typeof(Generators.Properties), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Adding Command for Footer");
            _UnitTest.AddCommand(GeneratorTypes.Footer.ToString(), typeof(Footer), _Writer, _UnitTestType);

            VS.Logging.Logger.LogDebug("Generator.Generator(applicationObject): Exited");
        }

        public void Generate(Document activeDocument)
        {
            VS.Logging.Logger.LogDebug("Generator.Generate(activeDocument): Entered");

            // A null document throws, while the problems checked below only show a message and
            // return.
            if (activeDocument == null)
                throw new ArgumentNullException("activeDocument");

            var activeProjectItem = activeDocument.ProjectItem;
            if (activeProjectItem == null)
            {
                var message = "The activedocument appears to not be apart of the open solution / project.  The code file must be in a project in order to generate a unit test.";
                Log(message);
                System.Windows.Forms.MessageBox.Show(message);
                return;
            }

            // A file without a code model, such as a text or resource file, has no class to test.
            if (activeProjectItem.FileCodeModel == null)
            {
                var message = "The activedocument is not a code file.  A unit test can only be generated for a class in a code file.";
                Log(message);
                System.Windows.Forms.MessageBox.Show(message);
                return;
            }
            
            var elements = activeProjectItem.FileCodeModel.CodeElements;
            // Only the first class inside the first namespace that has one is used; other classes
            // in the file are ignored.
            var codeClass = AddInHelper.GetCodeClass(elements);
            if (codeClass != null)
            {
                VS.Logging.Logger.LogDebug("Found class " + codeClass.Name);
                // UnitTest runs its own checks and may still stop with a message, e.g. when no
                // test project exists.
                _UnitTest.Generate(codeClass);
            }

            VS.Logging.Logger.LogDebug("Generator.Generate(activeDocument): Exited");
        }

        private void Log(string message)
        {
            VS.Logging.Logger.LogDebug(message);
        }
    }
}
