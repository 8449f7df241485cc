/*
 * Generates a unit test file for one class and adds it to the matching test project. Generate runs
 * in order: the precondition check fixes the test project and target file path, the registered
 * generators append the file content to the shared writer, the file is saved, added under folders
 * that mirror the namespace and opened, and finally project and assembly references are added. A
 * failing precondition or a failed add to the project shows a message and stops the later steps.
 * The fields pass state between these steps, so the precondition check must run first on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj80;
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using VSLangProj;
using DialogResult = System.Windows.Forms.DialogResult;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.UnitTest
{
    public class UnitTest : UnitTestBase
    {
        /// <summary>
        /// Set by the precondition check for each class and read by the later steps.
        /// </summary>
        string _OriginalProjectName = "";
        string _UnitTestProjectName = "";
        string _NewFilePath = "";
        Project _OriginalProject;
        Project _UnitTestProject;
        /// <summary>
        /// Folder of the solution file with a trailing backslash, fixed when the object is built.
        /// </summary>
        readonly string _BasePath;
        UnitTestTypeEnum _UnitTestType;
        
        
        public UnitTest(IWriter writer, UnitTestTypeEnum unitTestType, DTE2 applicationObject)
            : base(writer, applicationObject)
        {
            _UnitTestType = unitTestType;
            var filename = _ApplicationObject.Solution.FileName;
            var pos = filename.LastIndexOf('\\');
            // e.g. Src\Shop.sln gives Src\; a solution with an empty file name gives pos -1 and an
            // empty base path, which the precondition check reports.
            _BasePath = filename.Substring(0, pos + 1);
        }

        public override void Generate(CodeClass codeClass)
        {
            Log(GetType().Name + ".Generate(CodeElements, DTE2): Entered Method");

            if (!SetupAndCheckPreconditions(codeClass))
                return;

            Log("GenerateUnitTest(codeClass);");
            GenerateUnitTest(codeClass);

            Log("WriteUnitTest(codeClass);");
            // References are added only after the file is saved and added to the project.
            if (!WriteUnitTest(codeClass))
                return;

            Log("AddReferences(codeClass);");
            AddReferences(codeClass);
        }

        private bool SetupAndCheckPreconditions(CodeClass codeClass)
        {
            _OriginalProject = codeClass.ProjectItem.ContainingProject;
            _OriginalProjectName = _OriginalProject.Name;
            Log("_OriginalProjectName=" + _OriginalProjectName);
            // The test project name is always the source project name plus .Tests, e.g. Shop gives
            // Shop.Tests.
            _UnitTestProjectName = _OriginalProjectName + ".Tests";
            Log("_UnitTestProjectName=" + _UnitTestProjectName);

            // The result is kept in a field for writing the file and for adding references later.
            _UnitTestProject = FindProject(_UnitTestProjectName, _ApplicationObject.Solution.Projects);

            if (_UnitTestProject == null)
            {
                MessageBox.Show("There is no unit test project for the selected class in project (" + _OriginalProjectName + "). Please create a unit test project named (" + _UnitTestProjectName + ") and try again.");
                return false;
            }
            Log("Found Project");

            // A solution not yet saved has no folder for the test file.
            if (_BasePath == "")
            {
                MessageBox.Show("The solution has not been saved.  Please save the solution and try again.");
                return false;
            }

            // Drops a leading project name, trims dots and turns segments into folders: namespace
            // Shop.Orders.Admin in project Shop gives .Orders.Admin, then Orders.Admin, then
            // Orders\Admin\; a namespace equal to the project name leaves only a backslash, reset
            // to empty below.
            string path = NonCaseSensitiveReplace(codeClass.Namespace.FullName, _OriginalProjectName, "").Trim(new[] { '.' }).Replace('.', '\\') + "\\";
            if (path == "\\")
                path = "";

            Log("Generated Unit Test Path equivalent.");

            // e.g. Src\ + Shop.Tests\ + Orders\Admin\ + OrderTests.cs for class Order.
            _NewFilePath = _BasePath + _UnitTestProjectName + "\\" + path + codeClass.Name + "Tests.cs";
            Log("New File Path will be: " + _NewFilePath);
            // OK goes on and overwrites; Cancel stops before any text is generated.
            if (File.Exists(_NewFilePath))
            {
                var result = MessageBox.Show("The unit test file already exists.  Select OK to overwrite the file or Cancel to stop creating the unit test.", "File Exists", MessageBoxButtons.OKCancel);
                if (result == DialogResult.Cancel)
                {
                    Log("Cancelling, user does not wish to overwrite the existing unit test.");
                    return false;
                    
                }
            }
            return true;
        }

        /// <summary>
        /// Matching uses upper-cased copies while cutting from the original, so the case of the
        /// rest of the text is kept; only a leading occurrence is replaced, so a later segment
        /// that holds the text inside a longer word is kept.
        /// </summary>
        private static string NonCaseSensitiveReplace(string original, string replacethis, string withthis)
        {
            if (original == null)
                throw new ArgumentNullException("original");
            
            if (replacethis == null)
                throw new ArgumentNullException("replacethis");

            string newstr = original;
            string orgupper = original.ToUpper();
            string replacethisupper = replacethis.ToUpper();
            // e.g. original SHOP.orders with Shop matches at 0, four characters are cut from the
            // original text, and .orders is left with its case kept.
            int pos = orgupper.IndexOf(replacethisupper);
            if (pos == 0)
            {
                newstr = newstr.Remove(pos, replacethis.Length);

                // A null or empty replacement just removes the match.
                if (withthis != null && withthis != "")
                    newstr = newstr.Insert(pos, withthis);
            }
            return newstr;
        }

        private void GenerateUnitTest(CodeClass codeClass)
        {
            // The lists shared with the generators are emptied so that nothing from a previous
            // class carries over.
            Mockerys.Clear();
            Privates.Clear();
            Constructors.Clear();
            Uses.Clear();

            // The generators read Mockerys[0] for the mock repository name, so this entry must
            // exist before any of them runs.
            Mockerys.Add("_Mockery");

            // Output is appended in call order, so the header comes first and the footer last; the
            // regions wrap the setup and test sections.
            RunCommand(GeneratorTypes.Header.ToString(), codeClass);
            
            AddLine();
            Region("Setup/Teardown");
            RunCommand(GeneratorTypes.Setup.ToString(), codeClass);
            AddLine();
            RunCommand(GeneratorTypes.TearDown.ToString(), codeClass);
            EndRegion();

            AddLine();
            
            Region("Tests");
            AddLine();
            RunCommand(GeneratorTypes.Constructors.ToString(), codeClass);
            AddLine();
            RunCommand(GeneratorTypes.Properties.ToString(), codeClass);
            AddLine();
            RunCommand(GeneratorTypes.Methods.ToString(), codeClass);
            EndRegion();

            RunCommand(GeneratorTypes.Footer.ToString(), codeClass);
        }

        private bool WriteUnitTest(CodeClass codeClass)
        {
            // The file is saved before the project is touched, so after a later failure it stays
            // on disk and the message asks the user to add it by hand.
            WriteToFile(_NewFilePath);

            // The same namespace reduction as the file path, but kept dotted because
            // GetProjectItems splits on dots.
            var projectSubPath = NonCaseSensitiveReplace(codeClass.Namespace.FullName, _OriginalProjectName, "").Trim(new[] { '.' });
            ProjectItems folder = GetProjectItems(projectSubPath, _UnitTestProject.ProjectItems);
            if (folder == null)
            {
                var message =
                    "There was a problem finding / adding the required folders for the unit test to the unit test project.  The unit test has been created but will need added to the project manually.";
                MessageBox.Show(message);
                return false;
            }
            ProjectItem projectItem = folder.AddFromFile(_NewFilePath);
            if (projectItem == null)
            {
                var message =
                    "There was a problem adding the unit test to the unit test project.  The unit test has been created but will need added to the project manually.";
                MessageBox.Show(message);
                return false;
            }

            // The new test opens in the code editor.
            Window window = projectItem.Open(EnvDTE.Constants.vsViewKindCode);
            if (window != null)
                window.Activate();
            return true;
        }

        private ProjectItems GetProjectItems(string fullpath, ProjectItems items)
        {
            // An empty path means the file goes straight into the root of the test project.
            if (fullpath == null || fullpath == "")
                return items;
            ProjectItems current = items; 
            // Walks or creates one folder per segment, e.g. Orders.Admin goes into Orders, then
            // Admin; an empty segment stops early at the current level.
            string[] list = fullpath.Split(new[] { '.' });
            foreach (string path in list)
            {
                if (path == null || path == "")
                    return current;
                ProjectItem projectItem = FindProjectItem(path, current);
                if (projectItem != null)
                    current = projectItem.ProjectItems;
                else
                {
                    try
                    {
                        // A failed AddFolder is logged and leaves projectItem null, which returns
                        // null so the caller reports the problem.
                        projectItem = current.AddFolder(path, EnvDTE.Constants.vsProjectItemKindPhysicalFolder);
                    }
                    catch (Exception ex)
                    {
                        Log("Exception adding new folder(\"" + path + "\"): " + ex.Message);
                    }
                    if (projectItem != null)
                        current = projectItem.ProjectItems;
                    else
                        return null;
                }
            }
            return current;
        }

        private void AddReferences(CodeClass codeClass)
        {
            // Project references are added before assembly references.
            AddProjectReferences(codeClass);
            AddExternalReferences(codeClass);
        }

        private void AddExternalReferences(CodeClass codeClass)
        {
            foreach (CodeElement element in Uses)
            {
                // Only parameter elements in Uses are checked; elements of other kinds are passed
                // over.
                if(element.Kind == vsCMElement.vsCMElementParameter)
                {
                    var parameter = (CodeParameter) element;
                    // Only types from outside the solution count, and namespaces starting with
                    // System are left out.
                    if(parameter.Type.CodeType.InfoLocation == vsCMInfoLocation.vsCMInfoLocationExternal &&  !parameter.Type.CodeType.Namespace.FullName.StartsWith("System"))
                    {
                        // The reference is looked up in the source project, then copied to the
                        // test project if it is missing there.
                        var reference = FindReferenceInAssemblies(parameter.Type, codeClass.ProjectItem.ContainingProject);
                        if(reference != null)
                        {
                            Log("Found Reference: " + reference.Name);
                            if(!ContainsReferenceToReference(_UnitTestProject, reference))
                            {
                                Log("Reference does not exist in test project, adding it.");
                                AddReferenceToProject(_UnitTestProject, reference);
                            }
                            else
                            {
                                Log("Reference already exists in test project, no need to add it.");
                            }
                        }
                    }
                }
            }
        }

        private Reference FindReferenceInAssemblies(CodeTypeRef codeTypeRef, Project project)
        {
            // A reference matches only when its name equals the type's full namespace, e.g. a type
            // in Shop.Data matches a reference named Shop.Data.
            var name = codeTypeRef.CodeType.Namespace.FullName;
            
            try
            {
                // A project whose Object is not a VSProject2 makes this cast throw; that, like any
                // error during the search, is logged and gives null.
                var vsProject = (VSProject2)project.Object;
                foreach (Reference reference in vsProject.References)
                {
                    if (reference.Name == name)
                        return reference;
                }
            }
            catch (Exception ex)
            {
                Log("Exception searching for reference: " + ex.Message);
            }
            return null;
        }

        private void AddProjectReferences(CodeClass codeClass)
        {
            if (_UnitTestProject == null)
                return;

            var projectReferences = new List<Project>();
            // The source project is always referenced, then each other project that owns an
            // element in Uses is added once.
            projectReferences.Add(codeClass.ProjectItem.ContainingProject);
            foreach (CodeElement codeElement in Uses)
            {
                if (!InList(codeElement.ProjectItem.ContainingProject, projectReferences))
                    projectReferences.Add(codeElement.ProjectItem.ContainingProject);
            }

            foreach (Project project in projectReferences)
            {
                // Projects the test project already references are skipped.
                if(!ContainsProjectReferenceToProject(_UnitTestProject, project))
                    AddProjectReferenceToProject(_UnitTestProject, project);
            }
        }

        /// <summary>
        /// Projects are matched by Name, so two project objects with the same name count as one.
        /// </summary>
        static bool InList(Project project, List<Project> list)
        {
            return null != list.Find(delegate(Project match)
                                   {
                                       if (match.Name == project.Name)
                                           return true;
                                       return false;
                                   });
            
        }
    }
}
