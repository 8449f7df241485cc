/*
 * Converts NUnit test projects in the open Visual Studio solution to MSTest, on a background
 * thread inside one undo context. It finds projects referencing nunit.framework and lets the user
 * pick some. It marks their project files as test projects and reloads the solution, then edits
 * each C# file through the code model and text find/replace. The edits rename attributes, add
 * imports and rewrite asserts. Calls with no MSTest equivalent are routed through an aliased NUnit
 * import, and the NUnit reference is dropped only when no file still needs it. A status form shows
 * progress and can set a cancel flag that the loops check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE80;
using EnvDTE;
using VSTools.Converters.Extensions;
using VSTools.Converters.UI;
using VSLangProj;
using VS.Logging;
using System.IO;
using System.Reflection;

namespace VSTools.Converters
{
  public class NUnitToMSTest
  {
    #region Fields
    private const string NUNIT_FRAMEWORK_NAMESPACE = "NUnit.Framework";
    private const string MS_UNIT_TEST_FRAMEWORK_NAMESPACE = "Microsoft.VisualStudio.TestTools.UnitTesting";
    private const string MS_UNIT_TEST_FRAMEWORK_LIBRARY = "Microsoft.VisualStudio.QualityTools.UnitTestFramework.dll";
    private const string NUNIT_ALIAS = "NUnitFramework";

    /// <summary>
    /// Maps NUnit attribute names to MSTest names; FindReplaceAttributes renames matching
    /// attributes in place.
    /// </summary>
    private readonly IDictionary<string, string> _AttributesFromTo = new Dictionary<string, string>();
    /// <summary>
    /// Literal text replacements applied to every converted document with no find options.
    /// </summary>
    private readonly IDictionary<string, string> _FindReplaceFromTo = new Dictionary<string, string>();
    /// <summary>
    /// Replacements in Visual Studio's find syntax; braces tag groups that the replacement refers
    /// to as \1 to \4.
    /// </summary>
    private readonly IDictionary<string, string> _FindReplaceRegExFromTo = new Dictionary<string, string>();
    /// <summary>
    /// NUnit calls with no MSTest equivalent, matched as literal text including the opening
    /// parenthesis; any hit keeps the NUnit import and reference.
    /// </summary>
    private readonly IList<string> _CallsThatRequireNUnit = new List<string>();
    private readonly TimeSpanLogger _TimeSpanLogger = new TimeSpanLogger();

    private Converters.UI.StatusForm _StatusForm;
    private DTE2 _Application;
    /// <summary>
    /// Set from the status form's cancel handler and checked between projects and between items.
    /// </summary>
    private bool _Abort = false;
    /// <summary>
    /// Reset by each FindReplaceAttributes call and read right after it to decide whether a
    /// Description alias import is needed.
    /// </summary>
    private bool _AddedDescriptionAttribute = false;
    #endregion

    #region ctor
    public NUnitToMSTest()
    {
      _AttributesFromTo.Add("Test", "TestMethod");
      _AttributesFromTo.Add("SetUp", "TestInitialize");
      _AttributesFromTo.Add("TearDown", "TestCleanup");
      _AttributesFromTo.Add("TestFixtureSetUp", "ClassInitialize");
      _AttributesFromTo.Add("TestFixtureTearDown", "ClassCleanup");
      _AttributesFromTo.Add("Category", "TestCategory");
      _AttributesFromTo.Add("TestFixture", "TestClass");

      _FindReplaceFromTo.Add("Assert.Ignore(", "Assert.Inconclusive(");
      // Swaps the two arguments, so Assert.IsInstanceOfType(typeof(Foo), obj) becomes
      // Assert.IsInstanceOfType(obj, typeof(Foo)): group 1 is the call prefix, groups 2 and 3 the
      // arguments, group 4 the following comma or parenthesis.
      _FindReplaceRegExFromTo.Add(@"~(\.)<{Assert.IsInstanceOfType\(}{.+},{.+}{,|\)}", @"\1\3, \2\4");

      _CallsThatRequireNUnit.Add("Assert.IsNaN(");
      _CallsThatRequireNUnit.Add("Assert.IsEmpty(");
      _CallsThatRequireNUnit.Add("Assert.IsNotEmpty(");
      _CallsThatRequireNUnit.Add("Assert.Greater(");
      _CallsThatRequireNUnit.Add("Assert.GreaterOrEqual(");
      _CallsThatRequireNUnit.Add("Assert.Less(");
      _CallsThatRequireNUnit.Add("Assert.LessOrEqual(");
      _CallsThatRequireNUnit.Add("Assert.IsAssignableFrom(");
      _CallsThatRequireNUnit.Add("Assert.IsNotAssignableFrom(");
      _CallsThatRequireNUnit.Add("CollectionAssert.IsEmpty(");
      _CallsThatRequireNUnit.Add("CollectionAssert.IsNotEmpty(");
      _CallsThatRequireNUnit.Add("StringAssert.AreEqualIgnoringCase(");
      _CallsThatRequireNUnit.Add("StringAssert.IsMatch(");
      _CallsThatRequireNUnit.Add("FileAssert.AreEqual(");
      _CallsThatRequireNUnit.Add("FileAssert.AreNotEqual(");
    }
    #endregion

    #region Public
    #region Methods
    /// <summary>
    /// Returns at once; all work happens on a new thread running ConvertThread.
    /// </summary>
    public void Convert(DTE2 application)
    {
      _Application = application;
      _Abort = false;
      System.Threading.Thread thread = new System.Threading.Thread(ConvertThread);
      thread.Start();
    }

    #region FindReplaceAttributes
    /// <summary>
    /// Renames are done first, so the later checks see MSTest names such as TestMethod.
    /// </summary>
    public void FindReplaceAttributes(IList<CodeAttribute2> attributes, IDictionary<string, string> attributesFromTo)
    {
      _AddedDescriptionAttribute = false;
      var attributesWithoutNames = new Dictionary<string, object>();
      // Attributes whose arguments are kept but commented out; only Ignore is listed.
      attributesWithoutNames.Add("Ignore", null);
      // Walks the list from last to first, so text is inserted at later attributes before earlier
      // ones.
      for (int i = attributes.Count - 1; i >= 0; --i)
      {
        CodeAttribute2 attribute = attributes[i];
        if (attribute != null)
        {
          if (attributesFromTo.ContainsKey(attribute.Name))
          {
            attribute.Name = attributesFromTo[attribute.Name];
          }

          if (attributesWithoutNames.ContainsKey(attribute.Name))
          {
            if (attribute.Arguments.Count > 0)
            {
              CodeAttributeArgument lastArgument = attribute.Arguments.Item(attribute.Arguments.Count) as CodeAttributeArgument;
              if (lastArgument != null)
              {
                EditPoint editPointArgumentEnd = lastArgument.GetEndPoint(vsCMPart.vsCMPartWholeWithAttributes).CreateEditPoint();
                editPointArgumentEnd.Insert("*/");

                CodeAttributeArgument firstArgument = attribute.Arguments.Item(1) as CodeAttributeArgument;
                if (firstArgument != null)
                {
                  EditPoint editPointArgumentStart = firstArgument.GetStartPoint(vsCMPart.vsCMPartWholeWithAttributes).CreateEditPoint();
                  editPointArgumentStart.Insert("/*");
                }
              }
            }
          }
          else if (attribute.Name == "TestMethod")
          {
            if (attribute.Arguments.Count == 1)
            {
              CodeAttributeArgument lastArgument = attribute.Arguments.Item(attribute.Arguments.Count) as CodeAttributeArgument;
              if (lastArgument != null)
              {
                string description = lastArgument.Value;

                EditPoint editPointArgumentEnd = lastArgument.GetEndPoint(vsCMPart.vsCMPartWholeWithAttributes).CreateEditPoint();
                editPointArgumentEnd.Insert("*/");

                CodeAttributeArgument firstArgument = attribute.Arguments.Item(1) as CodeAttributeArgument;
                if (firstArgument != null)
                {
                  EditPoint editPointArgumentStart = firstArgument.GetStartPoint(vsCMPart.vsCMPartWholeWithAttributes).CreateEditPoint();
                  editPointArgumentStart.Insert("/*");

                  CodeFunction2 codeFunction = attribute.Parent as CodeFunction2;
                  if (codeFunction != null)
                  {
                    // Set before the attribute is added, so ConvertProjectItems may add the
                    // Description alias import even if AddAttribute returns nothing usable.
                    _AddedDescriptionAttribute = true;
                    CodeAttribute2 attributeDescription = codeFunction.AddAttribute("Description", "", Missing.Value) as CodeAttribute2;
                    if (attributeDescription != null)
                    {
                      attributeDescription.AddArgument(description, Missing.Value, Missing.Value);
                    }
                  }
                }
              }
            }
          }
          else if (attribute.Name == "ExpectedException")
          {
            // With no arguments, typeof(Exception) is added; otherwise each named argument loses
            // its name and becomes positional.
            if (attribute.Arguments.Count == 0)
            {
              attribute.AddArgument("typeof(Exception)", Missing.Value, Missing.Value);
            }
            else
            {
              foreach (CodeAttributeArgument argument in attribute.Arguments)
              {
                if (!string.IsNullOrEmpty(argument.Name))
                {
                  argument.Name = string.Empty;
                }
              }
            }
          }
        }
      }
    }
    #endregion
    #endregion
    #endregion

    #region Methods
    /// <summary>
    /// Every return, including a missing solution or a cancel, passes through the finally block,
    /// which closes the form and the undo context and shows the completion message.
    /// </summary>
    private void ConvertThread()
    {
      // Opens one undo context so that all edits from this run are grouped together.
      _Application.UndoContext.Open("NUnitToMSTest", false);

      try
      {
        _Application.SuppressUI = true;
        _StatusForm = new StatusForm();
        _StatusForm.OnCancel += (b, ev) => { lock (this) { _Abort = true; } };

        Solution2 soln2 = (Solution2)_Application.Solution;
        if (soln2 == null)
        {
          MessageBox.Show("You must have a solution open.");
          return;
        }
        var projects = soln2.AllProjects();
        _StatusForm.Text = "Building list of projects using NUnit.";
        _StatusForm.Show();
        _StatusForm.TopMost = true;
        _StatusForm.ResetOverallStatus(projects.Count);
        // Two steps per project, matching the two StepProject calls per project in
        // GetNUnitProjects.
        _StatusForm.ResetProjectStatus(2);
        var nunitProjects = GetNUnitProjects(projects);
        if (_Abort == true) { return; }
        _StatusForm.Hide();
        var filteredProjects = FilterProjects(nunitProjects);
        _StatusForm.ResetOverallStatus(filteredProjects.Count);
        _StatusForm.ResetProjectStatus(filteredProjects.Count);
        _StatusForm.Text = "Converting NUnit projects to MSTest projects.";
        _StatusForm.Show();

        bool atLeastOneProjectConverted = false;
        // Names are kept rather than VSProject objects, because the solution may be closed and
        // reopened before the code is converted.
        var projectNameList = new List<string>();
        foreach (var project in filteredProjects)
        {
          if (_Abort) { return; }

          projectNameList.Add(project.Project.Name);
          if (project.ConvertToMSTestProject())
          {
            atLeastOneProjectConverted = true;
          }
          _StatusForm.StepOverall();
          _StatusForm.StepProject();
          _StatusForm.Refresh();
        }
        Application.DoEvents();

        // The solution is closed without saving and reopened from its file only when a project
        // file was rewritten, and soln2 is then read again.
        if (atLeastOneProjectConverted)
        {
          _StatusForm.ResetOverallStatus(filteredProjects.Count);
          _StatusForm.ResetProjectStatus(3);
          _StatusForm.Text = "Solution is reloading.";
          _StatusForm.Show();
          string solutionFileName = soln2.FileName;
          soln2.Close(false);
          _StatusForm.StepProject();
          _Application.Solution.Open(solutionFileName);
          _StatusForm.StepProject();
          soln2 = (Solution2)_Application.Solution;
          _StatusForm.StepProject();
        }

        _StatusForm.ResetOverallStatus(filteredProjects.Count);
        _StatusForm.Text = "Converting tests using NUnit to MSTest.";
        // Projects are looked up again by name in the current solution; a name no longer found is
        // skipped.
        projects = soln2.AllProjects();
        foreach (string projectName in projectNameList)
        {
          if (_Abort) { return; }
          _TimeSpanLogger.Start();
          var project = projects.GetProjectByName(projectName);
          _TimeSpanLogger.StopAndLog("GetProjectByName");
          if (project != null)
          {
            // Sized with TotalCount, which counts items at every depth, matching the one
            // StepProject per item in ConvertProjectItems.
            _StatusForm.ResetProjectStatus(project.Project.ProjectItems.TotalCount());
            ConvertProject(project);
            _TimeSpanLogger.LogTotal("Total so far");
            _StatusForm.StepOverall();
          }
        }
      }
      finally
      {
        _StatusForm.Close();
        _Application.UndoContext.Close();
        _Application.SuppressUI = false;
        MessageBox.Show("Conversion Complete", "Complete");
      }
    }

    /// <summary>
    /// The MSTest reference is added before any file is converted.
    /// </summary>
    private void ConvertProject(VSProject project)
    {
      // Whether nunit.framework is still needed is only known once every file has been converted,
      // so its reference is removed last, and never after a cancel.
      AddMSTestFramework(project);

      var requiresNUnit = false;
      ConvertProjectItems(project.Project.ProjectItems, ref requiresNUnit);
      if (!requiresNUnit && !_Abort) { RemoveReference(project, "nunit.framework"); }
    }

    /// <summary>
    /// Depth-first over items and folders. The ref flag becomes true once any file needs NUnit,
    /// including files in languages other than C#. Each item steps the project progress once in its
    /// finally block, even when skipped.
    /// </summary>
    private void ConvertProjectItems(ProjectItems projectItems, ref bool anyItemsContainsCallsRequiringNUnit)
    {
      foreach (ProjectItem item in projectItems)
      {
        if (_Abort) { return; }
        try
        {
          if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
          {
            Logger.LogDebug("NFound folder, converting items in folder ({0}).", item.Name);
            ConvertProjectItems(item.ProjectItems, ref anyItemsContainsCallsRequiringNUnit);
            continue;
          }

          FileCodeModel fileCodeModel = item.FileCodeModel;
          if (fileCodeModel == null)
          {
            Logger.LogDebug("No need to convert as FileCodeModel is null ({0}).", item.Name);
            continue;
          }
          
          string language = fileCodeModel.Language;
          if (language == EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp)
          {
            _TimeSpanLogger.Start();
            Window window;
            // Files not already open are opened in a hidden code window; the window is closed with
            // saving in the finally block below, so every continue after this still saves.
            if (item.Document == null)
            {
              window = item.Open(EnvDTE.Constants.vsViewKindCode);
              window.Visible = false;
            }
            else
            {
              window = item.Document.ActiveWindow;
            }
            _TimeSpanLogger.StopAndLog("Window opening");
            if (window == null)
            {
              Logger.LogError("Skipping processing file ({0}) because window could not be created.", item.Name);
              continue;
            }

            try
            {
              _TimeSpanLogger.Start();
              IList<CodeImport> codeImports = new List<CodeImport>();
              IList<CodeNamespace> codeNamespaces = new List<CodeNamespace>();
              IList<CodeClass> codeClasses = new List<CodeClass>();
              IList<CodeAttribute2> codeAttributes = new List<CodeAttribute2>();

              GetCodeElementsLists(fileCodeModel.CodeElements, ref codeImports, ref codeNamespaces, ref codeClasses, ref codeAttributes);
              _TimeSpanLogger.StopAndLog("GetCodeElementsLists");
              
              // Files without a using of NUnit.Framework are left unchanged.
              if (!HasCodeImport(codeImports, NUNIT_FRAMEWORK_NAMESPACE))
              {
                Logger.LogDebug("No need to convert if doc does not use NUnit ({0}).", item.Name);
                continue;
              }

              if (!HasCodeImport(codeImports, MS_UNIT_TEST_FRAMEWORK_NAMESPACE))
              {
                AddCodeImport(item, MS_UNIT_TEST_FRAMEWORK_NAMESPACE);
              }

              _TimeSpanLogger.Start();
              FindReplaceAttributes(codeAttributes, _AttributesFromTo);
              // When the file also imports System.ComponentModel, which has its own
              // DescriptionAttribute, a using alias named Description is added so the new
              // [Description] resolves to the MSTest attribute.
              if (_AddedDescriptionAttribute && HasCodeImport(codeImports, "System.ComponentModel"))
              {
                if (!HasCodeImport(codeImports, "Microsoft.VisualStudio.TestTools.UnitTesting.DescriptionAttribute"))
                {
                  AddCodeImport(item, "Microsoft.VisualStudio.TestTools.UnitTesting.DescriptionAttribute", "Description");
                }
              }

              bool containsCallRequiringNUnit = false;
              // Text search runs per namespace element; a file whose code sits outside any
              // namespace has nothing to search here.
              foreach (var codeNamespace in codeNamespaces)
              {
                if (ContainsAny(codeNamespace, _CallsThatRequireNUnit))
                {
                  containsCallRequiringNUnit = true;
                  anyItemsContainsCallsRequiringNUnit = true;
                }
              }
              FindReplace(item.Document, _FindReplaceFromTo);
              // With no NUnit-only calls, the NUnit using is deleted; otherwise it is aliased and
              // those calls are prefixed, turning Assert.Greater(a, b) into
              // NUnitFramework.Assert.Greater(a, b).
              if (!containsCallRequiringNUnit)
              {
                RemoveCodeImport(codeImports, NUNIT_FRAMEWORK_NAMESPACE);
              }
              else
              {
                AddAliasToCodeImport(codeImports, NUNIT_FRAMEWORK_NAMESPACE, NUNIT_ALIAS);
                var methodCalls = MethodCallsToRegEx(_CallsThatRequireNUnit, NUNIT_ALIAS);
                FindReplace(item.Document, methodCalls, (int)vsFindOptions.vsFindOptionsRegularExpression);
              }

              // The argument swap runs last, after the literal replacements.
              FindReplace(item.Document, _FindReplaceRegExFromTo, (int)vsFindOptions.vsFindOptionsRegularExpression);
            }
            finally
            {
              window.Close(vsSaveChanges.vsSaveChangesYes);
            }
          }
          else
          {
            Logger.LogDebug("No need to convert as language is not C# ({0}).", item.Name);
            // The file is left as it is, so it may still use NUnit.
            anyItemsContainsCallsRequiringNUnit = true;
          }
        }
        finally
        {
          _StatusForm.StepProject();
          _StatusForm.Refresh();
          Application.DoEvents();
        }
      }
    }

    /// <summary>
    /// Depth-first walk of the code model that adds namespaces, classes, attributes and using
    /// statements to the matching lists in document order; other kinds are only descended into.
    /// </summary>
    private static void GetCodeElementsLists(CodeElements codeElements, ref IList<CodeImport> codeImports, ref IList<CodeNamespace> codeNamespaces, ref IList<CodeClass> codeClasses, ref IList<CodeAttribute2> codeAttributes)
    {
      foreach (CodeElement codeElement in codeElements)
      {
        var codeElementKind = codeElement.Kind;
        switch (codeElementKind)
        {
          case vsCMElement.vsCMElementNamespace:
            codeNamespaces.Add(codeElement as CodeNamespace);
            break;
          case vsCMElement.vsCMElementClass:
            codeClasses.Add(codeElement as CodeClass);
            break;
          case vsCMElement.vsCMElementAttribute:
            codeAttributes.Add(codeElement as CodeAttribute2);
            break;
          case vsCMElement.vsCMElementImportStmt:
            codeImports.Add(codeElement as CodeImport);
            break;
        }

        if (codeElement.Children.Count > 0)
        {
          GetCodeElementsLists(codeElement.Children, ref codeImports, ref codeNamespaces, ref codeClasses, ref codeAttributes);
        }
      }
    }

    /// <summary>
    /// For "Assert.IsNaN(" with alias NUnitFramework, the key is ~(\.)&lt;{Assert.IsNaN\(} with the
    /// parenthesis escaped, and the value is NUnitFramework.Assert.IsNaN(.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, string>> MethodCallsToRegEx(IEnumerable<string> methodCalls, string alias)
    {
      Dictionary<string, string> pairList = new Dictionary<string, string>();
      foreach (string item in methodCalls)
      {
        pairList.Add(@"~(\.)<{" + item.Replace("(", @"\(") + @"}", alias + '.' + item);
      }
      return pairList;
    }

    /// <summary>
    /// Removes only the first reference whose name starts with name, and does nothing when none
    /// does.
    /// </summary>
    private static void RemoveReference(VSProject project, string name)
    {
      var reference = FindReference(project, name);
      if (reference != null)
      {
        reference.Remove();
      }
    }

    /// <summary>
    /// Sets the alias on the first matching using only, producing using NUnitFramework =
    /// NUnit.Framework; for the call here.
    /// </summary>
    private void AddAliasToCodeImport(IEnumerable<CodeImport> codeImports, string namespaceStr, string namespaceAlias)
    {
      _TimeSpanLogger.Start();
      try
      {
        foreach (var codeImport in codeImports)
        {
          if (codeImport.Namespace == namespaceStr)
          {
            codeImport.Alias = namespaceAlias;
            break;
          }
        }
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("AddAliasToCodeImport");
      }
    }

    /// <summary>
    /// Searches case-sensitively for each literal call text from the start of the document, and
    /// returns true on the first hit.
    /// </summary>
    private bool ContainsAny(CodeNamespace codeNamespace, IEnumerable<string> assertsThatRequireNUnit)
    {
      _TimeSpanLogger.Start();
      try
      {
        EditPoint editPoint = codeNamespace.GetStartPoint(vsCMPart.vsCMPartWholeWithAttributes).CreateEditPoint();
        foreach (string assert in assertsThatRequireNUnit)
        {
          EditPoint endPoint = null;
          TextRanges tags = null;
          if (editPoint.FindPattern(assert, (int)(vsFindOptions.vsFindOptionsMatchCase | vsFindOptions.vsFindOptionsFromStart), ref endPoint, ref tags) == true)
          {
            return true;
          }
        }
        return false;
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("ContainsAny");
      }
    }

    /// <summary>
    /// Applies each pair in order with the given find options; by default the key is matched as
    /// plain text.
    /// </summary>
    private static void FindReplace(Document document, IEnumerable<KeyValuePair<string, string>> assertMethodsFromTo, int flags = (int)vsFindOptions.vsFindOptionsNone)
    {
      foreach (var item in assertMethodsFromTo)
      {
        document.ReplaceText(item.Key, item.Value, flags);
      }
    }

    /// <summary>
    /// Without an alias the import goes to the default position; with one it is inserted at
    /// position 0, the start of the file.
    /// </summary>
    private void AddCodeImport(ProjectItem item, string importNamespace, string alias = "")
    {
      _TimeSpanLogger.Start();
      try
      {
        FileCodeModel2 fileCodeModel2 = (FileCodeModel2)item.FileCodeModel;
        if (alias == string.Empty)
        {
          fileCodeModel2.AddImport(importNamespace, Missing.Value, "");
        }
        else
        {
          fileCodeModel2.AddImport(importNamespace, 0, alias);
        }
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("AddCodeImport");
      }
    }

    /// <summary>
    /// Exact match on the imported namespace; for an aliased using, this is the target after the
    /// equals sign.
    /// </summary>
    private bool HasCodeImport(IEnumerable<CodeImport> codeImports, string namespaceStr)
    {
      _TimeSpanLogger.Start();
      try
      {
        return codeImports.Any(codeImport => codeImport.Namespace == namespaceStr);
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("HasCodeImport");
      }
    }

    private static void RemoveCodeImport(IEnumerable<CodeImport> codeImports, string namespaceStr)
    {
      foreach (CodeImport codeImport in codeImports)
      {
        if (codeImport.Namespace == namespaceStr)
        {
          RemoveCodeImport(codeImport);
        }
      }
    }

    /// <summary>
    /// Deletes the text from the statement's start point to its end point.
    /// </summary>
    private static void RemoveCodeImport(CodeImport codeImport)
    {
      if (codeImport == null) { return; }

      EditPoint editPoint = codeImport.StartPoint.CreateEditPoint();
      editPoint.Delete(codeImport.EndPoint);
    }

    /// <summary>
    /// The reference name is the library file name without .dll. If it is absent, the library is
    /// added from the PublicAssemblies folder beside the running executable.
    /// </summary>
    private void AddMSTestFramework(VSProject project)
    {
      _TimeSpanLogger.Start();
      try
      {
        Reference reference = FindReference(project, Path.GetFileNameWithoutExtension(MS_UNIT_TEST_FRAMEWORK_LIBRARY));
        if (reference == null)
        {
          var assemblyDirectory = Path.GetDirectoryName(Application.ExecutablePath);
          if (assemblyDirectory == null) { return; }
          var fullMSUnitLibPath = Path.Combine(assemblyDirectory, @"PublicAssemblies\" + MS_UNIT_TEST_FRAMEWORK_LIBRARY);
          project.References.Add(fullMSUnitLibPath);
        }
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("AddMSTestFramework");
      }
    }

    /// <summary>
    /// Shows a checkbox dialog of project names; a result other than OK gives an empty list, so
    /// nothing is converted.
    /// </summary>
    private IList<VSProject> FilterProjects(IEnumerable<VSProject> projects)
    {
      _TimeSpanLogger.Start();
      try
      {
        CheckBoxFilterListForm checkBoxFilterListForm = new CheckBoxFilterListForm(GetProjectNames(projects), true);
        checkBoxFilterListForm.Text = "Select the NUnit projects to convert to MSTest.";
        DialogResult dialogResult = checkBoxFilterListForm.ShowDialog();
        List<VSProject> filteredProjects = new List<VSProject>();
        if (dialogResult == DialogResult.OK)
        {
          var items = checkBoxFilterListForm.Items;
          // Items is indexed by project name and gives whether that name is checked.
          filteredProjects.AddRange(projects.Where(project => items[project.Project.Name]));
        }
        return filteredProjects;
      }
      finally
      {
        _TimeSpanLogger.StopAndLog("FilterProjects");
      }
    }

    private static IEnumerable<string> GetProjectNames(IEnumerable<VSProject> projects)
    {
      return projects.Select(project => project.Project.Name).ToList();
    }

    /// <summary>
    /// Prefix match on the reference name, so a name that only begins with the given text also
    /// matches.
    /// </summary>
    private static Reference FindReference(VSProject project, string name)
    {
      return project.References.Cast<Reference>().FirstOrDefault(reference => reference.Name.StartsWith(name));
    }
  
    /// <summary>
    /// Returns the projects referencing nunit.framework, sorted by name, while stepping the overall
    /// progress once and the project progress twice per project.
    /// </summary>
    private IEnumerable<VSProject> GetNUnitProjects(IEnumerable<VSProject> projects)
    {
      List<VSProject> nunitProjects = new List<VSProject>();
      foreach (VSProject item in projects)
      {
        _StatusForm.StepProject();
        if (FindReference(item, "nunit.framework") != null)
        {
          nunitProjects.Add(item);
        }
        _StatusForm.StepOverall();
        _StatusForm.StepProject();
        _StatusForm.Refresh();
        Application.DoEvents();
        _StatusForm.ResetProjectStatus(2);
      }
      nunitProjects.Sort((proj1, proj2) => proj1.Project.Name.CompareTo(proj2.Project.Name));
      return nunitProjects;
    }
    #endregion
  }
}
