// Stand-in for Visual Studio: the automation objects the add-in calls (DTE, solution, projects,
// items, documents, windows, references), kept as plain models over the files on disk and handed to
// the add-in through ComProxy. Paths are reported with '\' as Visual Studio does on Windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;

namespace VSHost
{
    public static class Paths
    {
        public static string Win(string path)
        {
            return path.Replace('/', '\\');
        }

        public static string Unix(string path)
        {
            return System.IO.Path.GetFullPath(path.Replace('\\', '/'));
        }

        public static string Relative(string fromDirectory, string path)
        {
            var relative = new Uri(fromDirectory.TrimEnd('/') + "/").MakeRelativeUri(new Uri(path));
            return Win(Uri.UnescapeDataString(relative.ToString()));
        }
    }

    public class ComCollection
    {
        readonly IList _Items;

        public ComCollection(IList items, params string[] names)
        {
            ComNames = names.Concat(new[] { "IEnumerable" }).ToArray();
            _Items = items;
        }

        public string[] ComNames { get; private set; }

        public int Count
        {
            get { return _Items.Count; }
        }

        public object Item(object index)
        {
            // A name that matches no item gives null here, unlike Visual Studio's collections,
            // which throw an ArgumentException. Project's constructor relies on this null to
            // decide when to add an item.
            if (index is string)
                return _Items.Cast<object>().FirstOrDefault(i => ((string)i.GetType().GetProperty("Name").GetValue(i)).Equals((string)index, StringComparison.OrdinalIgnoreCase));
            return _Items[Convert.ToInt32(index) - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return _Items.Cast<object>().ToList().GetEnumerator();
        }
    }

    public class Dte
    {
        public readonly List<Document> DocumentList = new List<Document>();

        public Dte()
        {
            Solution = new Solution(this);
            CommandBars = new CommandBars();
            Commands = new Commands();
            UndoContext = new UndoContext();
        }

        public string[] ComNames
        {
            get { return new[] { "DTE", "DTE2", "_DTE" }; }
        }

        public Solution Solution { get; private set; }
        public object CommandBars { get; private set; }
        public Commands Commands { get; private set; }
        public UndoContext UndoContext { get; private set; }
        public bool SuppressUI { get; set; }
        public Document ActiveDocument { get; set; }

        public ComCollection Documents
        {
            get { return new ComCollection(DocumentList, "Documents"); }
        }

        /// <summary>
        /// Opens a file of the solution, or one outside it, as the active document.
        /// </summary>
        public Document OpenFile(string path)
        {
            path = Paths.Unix(path);
            var item = Solution.ProjectList.SelectMany(p => p.AllItems()).FirstOrDefault(i => i.Path == path);
            var document = item != null ? item.OpenDocument() : DocumentList.FirstOrDefault(d => d.Path == path) ?? new Document(this, null, path);
            document.ActiveWindow.Activate();
            return document;
        }
    }

    public class UndoContext
    {
        public string[] ComNames
        {
            get { return new[] { "UndoContext" }; }
        }

        public bool IsOpen { get; private set; }

        public void Open(string Name, bool Strict)
        {
            // Name and Strict are ignored and nothing is recorded for undo, whereas Visual Studio
            // shows Name as one entry on its Undo list.
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class AddIn
    {
        public AddIn(string progID)
        {
            ProgID = progID;
        }

        public string[] ComNames
        {
            get { return new[] { "AddIn" }; }
        }

        public string ProgID { get; private set; }
    }

    public class Solution
    {
        /// <summary>
        /// Only lines naming a .csproj or .vbproj become projects, so solution folders and other
        /// project kinds are skipped, whereas Visual Studio also lists them in Solution.Projects.
        /// </summary>
        static readonly Regex _ProjectLine = new Regex("^Project\\(\"([^\"]*)\"\\)\\s*=\\s*\"([^\"]*)\",\\s*\"([^\"]*\\.(cs|vb)proj)\"");
        readonly Dte _Dte;
        string _Path;
        public readonly List<Project> ProjectList = new List<Project>();

        public Solution(Dte dte)
        {
            _Dte = dte;
        }

        public string[] ComNames
        {
            get { return new[] { "Solution", "Solution2", "_Solution" }; }
        }

        public string FileName
        {
            get { return _Path == null ? "" : Paths.Win(_Path); }
        }

        public bool IsOpen
        {
            get { return _Path != null; }
        }

        public ComCollection Projects
        {
            get { return new ComCollection(ProjectList, "Projects"); }
        }

        public void Open(string FileName)
        {
            Close(false);
            _Path = Paths.Unix(FileName);
            foreach (var line in File.ReadAllLines(_Path))
            {
                var match = _ProjectLine.Match(line);
                if (match.Success)
                    ProjectList.Add(new Project(_Dte, match.Groups[2].Value, Paths.Unix(Path.Combine(Path.GetDirectoryName(_Path), match.Groups[3].Value.Replace('\\', '/'))), match.Groups[1].Value));
            }
        }

        public void Close(bool SaveFirst)
        {
            foreach (var document in _Dte.DocumentList.ToList())
                document.ActiveWindow.Close(SaveFirst ? vsSaveChanges.vsSaveChangesYes : vsSaveChanges.vsSaveChangesNo);
            ProjectList.Clear();
            _Path = null;
        }

        /// <summary>
        /// The template path runs through the zip: X.zip\Y.vstemplate. Its other files are extracted
        /// into the destination with the project name filled in, and the project joins the solution.
        /// </summary>
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive)
        {
            // Exclusive is ignored, and the project always joins the open solution, whereas Visual
            // Studio with Exclusive true closes that solution and starts a new one. The
            // .vstemplate is not read: every other entry is copied under its own path, and only
            // $safeprojectname$ and $projectname$ are filled in, whereas Visual Studio follows the
            // template's file list and also replaces its other parameters.
            var template = Paths.Unix(FileName);
            var zip = template.Substring(0, template.LastIndexOf(".zip", StringComparison.OrdinalIgnoreCase) + 4);
            var destination = Paths.Unix(Destination);
            string projectFile = null;
            using (var archive = ZipFile.OpenRead(zip))
            {
                foreach (var entry in archive.Entries.Where(e => e.Name != "" && !e.Name.EndsWith(".vstemplate")))
                {
                    var name = entry.FullName.EndsWith(".csproj") ? ProjectName + ".csproj" : entry.FullName;
                    var target = Path.Combine(destination, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var reader = new StreamReader(entry.Open()))
                        File.WriteAllText(target, reader.ReadToEnd().Replace("$safeprojectname$", ProjectName).Replace("$projectname$", ProjectName));
                    if (name.EndsWith(".csproj"))
                        projectFile = target;
                }
            }
            var project = new Project(_Dte, ProjectName, projectFile, Project.CSharp);
            ProjectList.Add(project);
            var lines = File.ReadAllLines(_Path).ToList();
            var global = lines.FindIndex(l => l.StartsWith("Global"));
            lines.InsertRange(global < 0 ? lines.Count : global, new[] {
                "Project(\"" + Project.CSharp + "\") = \"" + ProjectName + "\", \"" + Paths.Relative(Path.GetDirectoryName(_Path), projectFile) + "\", \"{" + Guid.NewGuid().ToString().ToUpper() + "}\"",
                "EndProject" });
            File.WriteAllLines(_Path, lines);
            return project;
        }
    }

    public class Project
    {
        public const string MSBuild = "http://schemas.microsoft.com/developer/msbuild/2003";
        public const string CSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        readonly string _Path;

        /// <summary>
        /// Kind is the project type GUID the .sln names. A project whose file is missing stays
        /// unloaded, as Visual Studio leaves it: no Object and no ProjectItems.
        /// </summary>
        public Project(Dte dte, string name, string path, string kind)
        {
            Dte = dte;
            Name = name;
            _Path = path;
            Kind = kind;
            if (!File.Exists(path))
                return;
            ProjectItems = new ProjectItems(this, null);
            Object = new VSProject(this);
            var xml = Load();
            // Only Folder and Compile elements become project items here, so files listed as None,
            // Content, EmbeddedResource and the like are missing, whereas Visual Studio shows them
            // in ProjectItems.
            foreach (XmlElement element in xml.GetElementsByTagName("Folder", MSBuild).Cast<XmlElement>().Concat(xml.GetElementsByTagName("Compile", MSBuild).Cast<XmlElement>()))
            {
                var parts = element.GetAttribute("Include").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                var items = ProjectItems;
                for (int i = 0; i < parts.Length; i++)
                {
                    var last = i == parts.Length - 1 && element.LocalName == "Compile";
                    items = ((ProjectItem)items.Item(parts[i]) ?? items.Add(new ProjectItem(this, items, parts[i], !last))).ProjectItems;
                }
            }
        }

        public string[] ComNames
        {
            get { return new[] { "Project" }; }
        }

        public Dte Dte { get; private set; }
        public string Name { get; private set; }
        public string Kind { get; private set; }
        public ProjectItems ProjectItems { get; private set; }
        public VSProject Object { get; private set; }

        public string FileName
        {
            get { return Paths.Win(_Path); }
        }

        public string Directory
        {
            get { return System.IO.Path.GetDirectoryName(_Path); }
        }

        public string Path
        {
            get { return _Path; }
        }

        public XmlDocument Load()
        {
            var xml = new XmlDocument();
            xml.Load(_Path);
            return xml;
        }

        /// <summary>
        /// Each change is read from and written to the project file, which the add-in also edits.
        /// </summary>
        public void Edit(Action<XmlDocument> change)
        {
            var xml = Load();
            change(xml);
            xml.Save(_Path);
        }

        public static XmlElement AddItem(XmlDocument xml, string kind, string include, params string[] children)
        {
            var group = xml.GetElementsByTagName(kind, MSBuild).Cast<XmlElement>().Select(e => e.ParentNode).FirstOrDefault();
            if (group == null)
                group = xml.DocumentElement.AppendChild(xml.CreateElement("ItemGroup", MSBuild));
            var item = (XmlElement)group.AppendChild(xml.CreateElement(kind, MSBuild));
            item.SetAttribute("Include", include);
            for (int i = 0; i + 1 < children.Length; i += 2)
                item.AppendChild(xml.CreateElement(children[i], MSBuild)).InnerText = children[i + 1];
            return item;
        }

        public IEnumerable<ProjectItem> AllItems()
        {
            return ProjectItems == null ? Enumerable.Empty<ProjectItem>() : ProjectItems.All();
        }
    }

    public class ProjectItems : ComCollection
    {
        readonly List<ProjectItem> _Items;
        readonly Project _Project;
        readonly ProjectItem _Parent;

        public ProjectItems(Project project, ProjectItem parent)
            : this(new List<ProjectItem>(), project, parent)
        {
        }

        ProjectItems(List<ProjectItem> items, Project project, ProjectItem parent)
            : base(items, "ProjectItems")
        {
            _Items = items;
            _Project = project;
            _Parent = parent;
        }

        public string Directory
        {
            get { return _Parent == null ? _Project.Directory : _Parent.Path; }
        }

        public ProjectItem Add(ProjectItem item)
        {
            _Items.Add(item);
            return item;
        }

        public IEnumerable<ProjectItem> All()
        {
            return _Items.SelectMany(i => new[] { i }.Concat(i.ProjectItems.All()));
        }

        public ProjectItem AddFromFile(string FileName)
        {
            var path = Paths.Unix(FileName);
            var item = _Items.FirstOrDefault(i => i.Path == path);
            if (item != null)
                return item;
            item = new ProjectItem(_Project, this, System.IO.Path.GetFileName(path), false);
            _Project.Edit(xml => Project.AddItem(xml, "Compile", Paths.Relative(_Project.Directory, path)));
            return Add(item);
        }

        public ProjectItem AddFolder(string Name, string Kind)
        {
            // Kind is ignored and a physical folder is always made, whereas Visual Studio also
            // accepts a virtual folder kind.
            if (_Items.Any(i => i.Name.Equals(Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("A folder named " + Name + " already exists.");
            var item = new ProjectItem(_Project, this, Name, true);
            System.IO.Directory.CreateDirectory(item.Path);
            _Project.Edit(xml => Project.AddItem(xml, "Folder", Paths.Relative(_Project.Directory, item.Path) + "\\"));
            return Add(item);
        }
    }

    public class ProjectItem
    {
        readonly bool _Folder;
        TextBuffer _Buffer;
        FileCodeModel _FileCodeModel;

        public ProjectItem(Project project, ProjectItems parent, string name, bool folder)
        {
            ContainingProject = project;
            Name = name;
            _Folder = folder;
            Path = System.IO.Path.Combine(parent.Directory, name);
            ProjectItems = new ProjectItems(project, this);
        }

        public string[] ComNames
        {
            get { return new[] { "ProjectItem" }; }
        }

        public string Name { get; private set; }
        public string Path { get; private set; }
        public Project ContainingProject { get; private set; }
        public ProjectItems ProjectItems { get; private set; }
        public Document Document { get; set; }

        public object SubProject
        {
            get { return null; }
        }

        public string Kind
        {
            get { return _Folder ? EnvDTE.Constants.vsProjectItemKindPhysicalFolder : EnvDTE.Constants.vsProjectItemKindPhysicalFile; }
        }

        public TextBuffer Buffer
        {
            get { return _Buffer ?? (_Buffer = new TextBuffer(Path)); }
        }

        public FileCodeModel FileCodeModel
        {
            get
            {
                if (_Folder || !Path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
                    return null;
                return _FileCodeModel ?? (_FileCodeModel = new FileCodeModel(this));
            }
        }

        public Window Open(string ViewKind)
        {
            // ViewKind is ignored, so every view kind opens the same document window.
            return OpenDocument().ActiveWindow;
        }

        public Document OpenDocument()
        {
            return Document ?? (Document = new Document(ContainingProject.Dte, this, Path));
        }
    }

    public class Document
    {
        readonly Dte _Dte;

        public Document(Dte dte, ProjectItem item, string path)
        {
            _Dte = dte;
            ProjectItem = item;
            Path = path;
            Buffer = item != null ? item.Buffer : new TextBuffer(path);
            ActiveWindow = new Window(dte, this);
            dte.DocumentList.Add(this);
        }

        public string[] ComNames
        {
            get { return new[] { "Document" }; }
        }

        public string Path { get; private set; }
        public ProjectItem ProjectItem { get; private set; }
        public TextBuffer Buffer { get; private set; }
        public Window ActiveWindow { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string Language
        {
            get
            {
                switch (System.IO.Path.GetExtension(Path).ToLowerInvariant())
                {
                    case ".cs": return "CSharp";
                    case ".vb": return "Basic";
                    case ".xml": return "XML";
                    default: return "Plain Text";
                }
            }
        }

        public bool ReplaceText(string FindText, string ReplaceText, int vsFindOptionsValue)
        {
            return Buffer.ReplaceAll(FindText, ReplaceText, vsFindOptionsValue);
        }

        public void Closed()
        {
            _Dte.DocumentList.Remove(this);
            if (ProjectItem != null)
                ProjectItem.Document = null;
            if (_Dte.ActiveDocument == this)
                _Dte.ActiveDocument = _Dte.DocumentList.LastOrDefault();
        }
    }

    public class Window
    {
        readonly Dte _Dte;

        public Window(Dte dte, Document document)
        {
            _Dte = dte;
            Document = document;
            Visible = true;
        }

        public string[] ComNames
        {
            get { return new[] { "Window" }; }
        }

        public Document Document { get; private set; }
        public bool Visible { get; set; }

        public void Activate()
        {
            Visible = true;
            _Dte.ActiveDocument = Document;
        }

        public void Close(vsSaveChanges SaveChanges)
        {
            // Any value but vsSaveChangesYes discards the edits here, so vsSaveChangesPrompt acts
            // as No, whereas Visual Studio would ask the user.
            if (SaveChanges == vsSaveChanges.vsSaveChangesYes)
                Document.Buffer.Save();
            else
                Document.Buffer.Reload();
            Document.Closed();
        }
    }

    public class VSProject
    {
        public VSProject(Project project)
        {
            Project = project;
            References = new References(project);
        }

        public string[] ComNames
        {
            get { return new[] { "VSProject", "VSProject2" }; }
        }

        public Project Project { get; private set; }
        public References References { get; private set; }
    }

    public class References
    {
        readonly Project _Project;

        public References(Project project)
        {
            _Project = project;
        }

        public string[] ComNames
        {
            get { return new[] { "References", "IEnumerable" }; }
        }

        List<Reference> List()
        {
            var xml = _Project.Load();
            return xml.GetElementsByTagName("Reference", Project.MSBuild).Cast<XmlElement>()
                .Concat(xml.GetElementsByTagName("ProjectReference", Project.MSBuild).Cast<XmlElement>())
                .Select(e => new Reference(_Project, e)).ToList();
        }

        public int Count
        {
            get { return List().Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return List().GetEnumerator();
        }

        public Reference Add(string bstrPath)
        {
            var path = Paths.Unix(bstrPath);
            var name = System.IO.Path.GetFileNameWithoutExtension(path);
            if (List().All(r => r.Name != name))
                _Project.Edit(xml => Project.AddItem(xml, "Reference", name, "HintPath", Paths.Relative(_Project.Directory, path)));
            return List().First(r => r.Name == name);
        }

        public Reference AddProject(Project pProject)
        {
            if (List().All(r => r.SourceProject != pProject))
                _Project.Edit(xml => Project.AddItem(xml, "ProjectReference", Paths.Relative(_Project.Directory, pProject.Path), "Name", pProject.Name));
            return List().First(r => r.SourceProject == pProject);
        }
    }

    public class Reference
    {
        readonly Project _Project;
        readonly XmlElement _Element;

        public Reference(Project project, XmlElement element)
        {
            _Project = project;
            _Element = element;
        }

        public string[] ComNames
        {
            get { return new[] { "Reference" }; }
        }

        string Include
        {
            get { return _Element.GetAttribute("Include"); }
        }

        string FullPath(string relative)
        {
            return Paths.Unix(System.IO.Path.Combine(_Project.Directory, relative.Replace('\\', '/')));
        }

        public string Name
        {
            get
            {
                if (_Element.LocalName == "ProjectReference")
                    return _Element["Name", Project.MSBuild] != null ? _Element["Name", Project.MSBuild].InnerText : System.IO.Path.GetFileNameWithoutExtension(Include.Replace('\\', '/'));
                return Include.Split(',')[0];
            }
        }

        public string Path
        {
            get
            {
                if (_Element.LocalName == "ProjectReference")
                    return Paths.Win(FullPath(Include));
                var hint = _Element["HintPath", Project.MSBuild];
                if (hint != null)
                    return Paths.Win(FullPath(hint.InnerText));
                var framework = System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), Name + ".dll");
                return File.Exists(framework) ? Paths.Win(framework) : Name;
            }
        }

        public Project SourceProject
        {
            get
            {
                if (_Element.LocalName != "ProjectReference")
                    return null;
                var path = FullPath(Include);
                return _Project.Dte.Solution.ProjectList.FirstOrDefault(p => p.Path.Equals(path, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void Remove()
        {
            var include = Include;
            var kind = _Element.LocalName;
            _Project.Edit(xml =>
            {
                var element = xml.GetElementsByTagName(kind, Project.MSBuild).Cast<XmlElement>().First(e => e.GetAttribute("Include") == include);
                element.ParentNode.RemoveChild(element);
            });
        }
    }
}
