/*
 * Creates a "<project>.Tests" unit test project beside the solution for the project that owns the
 * active document, then makes sure it references the MSTest framework assembly. Execute derives
 * the names and folders and refuses if such a project already exists or the solution has no file
 * path. It then adds the project from a template stored next to this assembly. When
 * AddFromTemplate returns null, it polls the solution's projects by name for the new one. Every
 * exception is reported in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VS.AddIn;
using VS.Logging;
using VSLangProj;
using VSLangProj80;
using Reference = VSLangProj.Reference;

namespace VSTools.Commands
{
    public class NewUnitTestProjectCommand : ApplicationCommand
    {
        public NewUnitTestProjectCommand(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        /// <summary>
        /// Only the name without its extension is used to look for an existing reference; the full
        /// file name is used to build the path that is added.
        /// </summary>
        private const string MS_UNIT_TEST_FRAMEWORK_LIBRARY = "Microsoft.VisualStudio.QualityTools.UnitTestFramework.dll";

        public override string Name
        {
            get { return "NewUnitTestProject"; }
        }

        public override string DisplayName
        {
            get { return "New Unit Test Project"; }
        }

        public override string ToolTip
        {
            get { return "Generates a New Unit Test Project"; }
        }

        public override bool Enabled
        {
            get { return _Application.Solution != null && _Application.ActiveDocument != null; }
        }

        public override void Execute()
        {
            try
            {
                if (_Application.ActiveDocument == null)
                {
                    MessageBox.Show("This unit test creator generates a unit test for the active CSharp document.  An active document was not found.  Please open a CSharp document and try again.");
                    return;
                }

                // For a containing project named "Core" this gives "Core.Tests", which is also
                // used as the new project's folder name.
                var projectName = _Application.ActiveDocument.ProjectItem.ContainingProject.Name + ".Tests";
                var solution = (Solution2)_Application.Solution;
                if (FindProject(projectName, solution.Projects) != null)
                {
                    MessageBox.Show("There is already a Unit TEst Project for the project containing the active document.");
                    return;
                }

                var solutionPath = _Application.Solution.FileName;
                int last = solutionPath.LastIndexOf('\\');
                // A solution not yet saved has no file name, so there is no folder to create in.
                if (last < 0)
                {
                    MessageBox.Show("The solution has not been saved.  Please save the solution and try again.");
                    return;
                }
                // Keeps the trailing backslash, so "C:\src\App.sln" gives "C:\src\" and appending
                // the project name forms the destination folder.
                var path = _Application.Solution.FileName.Substring(0, last +1);

                last = Assembly.GetExecutingAssembly().Location.LastIndexOf('\\');
                // The template is found relative to the folder of the assembly running this
                // command, not the solution, and the path leads into a .zip file.
                var templatePath = Assembly.GetExecutingAssembly().Location.Substring(0, last+1) + @"ProjectTemplates\UnitTestClassLibrary.zip\csclasslibrary.vstemplate";

                Logger.LogDebug("TemplatePath: " + templatePath);

                Logger.LogDebug("Add the Unit Test from the Template");
                var project = solution.AddFromTemplate(templatePath, path + projectName, projectName, false);
                if (project == null)
                {
                    // Waits up to 25 × 100 ms, about 2.5 seconds, pumping Windows messages between
                    // checks, and stops as soon as a project with the expected name appears.
                    for (int i = 0; i < 25; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                        project = FindProject(projectName, solution.Projects);
                        if (project != null)
                            break;
                    }
                }

                if (project == null)
                {
                    MessageBox.Show("Unknown Error creating new Unit Test Project.");
                    return;
                }
                AddMSTestFramework(project.Object as VSLangProj80.VSProject2);
            }
            catch(Exception ex)
            {
                MessageBox.Show(String.Concat("Exception running unit test generator: ", ex.Message));
                return;
            }
        }

        /// <summary>
        /// Returns the first reference whose Name starts with the given text, or null; prefix
        /// matching also accepts names that carry a longer suffix.
        /// </summary>
        static Reference FindReference(VSProject2 project, string name)
        {
            return project.References.Cast<Reference>().FirstOrDefault(reference => reference.Name.StartsWith(name));
        }

        /// <summary>
        /// Skips adding when a reference whose name starts with the MSTest assembly name already
        /// exists.
        /// </summary>
        static void AddMSTestFramework(VSProject2 project)
        {
            // Check to see if the MSTestFramework is already referenced
            Reference reference = FindReference(project, Path.GetFileNameWithoutExtension(MS_UNIT_TEST_FRAMEWORK_LIBRARY));
            if (reference != null) 
                return;

            // The framework assembly is taken from the PublicAssemblies folder under the running
            // executable's directory; if that directory cannot be determined, nothing is added.
            var location = Path.GetDirectoryName(Application.ExecutablePath);
            if (location == null) return;
            var path = Path.Combine(location, @"PublicAssemblies\" + MS_UNIT_TEST_FRAMEWORK_LIBRARY);
            project.References.Add(path);
        }

        static Project FindProject(string project, Projects projects)
        {
            // Compares project names exactly with ==, and returns null when no project in the
            // collection has that name.
            return projects.Cast<Project>().FirstOrDefault(item => item.Name == project);
        }
    }
}
