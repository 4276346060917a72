// Stand-in for Visual Studio: the solution as a folder on disk. The tree of solution folders and
// projects, the startup projects and the bound recipe references are kept in "<folder name>.sln", in a
// format of this stand-in's own. The members this package calls do real work; the others throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using EnvDTE100;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// The solution: a folder whose tree is kept in one file beside its projects.
    /// </summary>
    public class SolutionStub : Solution4, Solution
    {
        private readonly DteStub _dte;
        private readonly List<ProjectStub> _roots = new List<ProjectStub>();
        private object[] _startupProjects = new object[0];

        /// <summary>
        /// Opens the solution of the folder; a folder without a solution file opens empty.
        /// </summary>
        public SolutionStub(DteStub dte, string folder)
        {
            _dte = dte;
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            FilePath = Path.Combine(Folder, Path.GetFileName(Folder.TrimEnd('/')) + ".sln");
            BoundReferences = new List<KeyValuePair<string, string>>();
            Load();
        }

        /// <summary>
        /// Gets the solution's folder on this machine.
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// Gets the solution file on this machine.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets the recipe references bound to projects, as recipe name and project unique name.
        /// </summary>
        public List<KeyValuePair<string, string>> BoundReferences { get; private set; }

        /// <summary>
        /// Gets the projects and solution folders at the root.
        /// </summary>
        public IList<ProjectStub> Roots { get { return _roots; } }

        /// <summary>
        /// Gets every project and solution folder of the tree, parents first.
        /// </summary>
        public IEnumerable<ProjectStub> AllNodes()
        {
            return _roots.SelectMany(r => r.SelfAndDescendants());
        }

        public string FullName { get { return Paths.Win(FilePath); } }

        public DTE DTE { get { throw new NotImplementedException(); } }

        public DTE Parent { get { throw new NotImplementedException(); } }

        public bool IsOpen { get { throw new NotImplementedException(); } }

        public int Count { get { throw new NotImplementedException(); } }

        public Projects Projects { get { return new ProjectsStub(_roots); } }

        public SolutionBuild SolutionBuild { get { return new SolutionBuildStub(this); } }

        public EnvDTE.Properties Properties
        {
            get
            {
                // Only Name and Path are given, while Visual Studio's solution Properties hold
                // many more; asking this set for any other name throws ArgumentException.
                return new PropertiesStub(
                    new PropertyStub("Name", () => Path.GetFileNameWithoutExtension(FilePath)),
                    new PropertyStub("Path", () => Paths.Win(FilePath)));
            }
        }

        /// <summary>
        /// Gets or sets the unique names of the startup projects.
        /// </summary>
        public object[] StartupProjects
        {
            get { return _startupProjects; }
            set
            {
                _startupProjects = value ?? new object[0];
                Save();
            }
        }

        /// <summary>
        /// Creates a directory at the new node's FolderPath and writes the node to the solution
        /// file, whereas Visual Studio's solution folders are virtual and have no directory on
        /// disk.
        /// </summary>
        public Project AddSolutionFolder(string Name)
        {
            var folder = new ProjectStub(_dte, null, Name, null);
            _roots.Add(folder);
            Directory.CreateDirectory(folder.FolderPath);
            Save();
            return folder;
        }

        public string GetProjectTemplate(string TemplateName, string Language)
        {
            string folder = Path.Combine(DteStub.InstallFolder, "ProjectTemplates", Language, TemplateName);
            string template = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.vstemplate").FirstOrDefault() : null;
            if (template == null)
            {
                throw new ArgumentException(string.Format("The template \"{0}\" of {1} is not installed.", TemplateName, Language));
            }
            return Paths.Win(template);
        }

        public Project Item(object index) { throw new NotImplementedException(); }

        public IEnumerator GetEnumerator()
        {
            return _roots.GetEnumerator();
        }

        /// <summary>
        /// Writes the tree, the startup projects and the bound references to the solution file.
        /// </summary>
        public void Save()
        {
            var lines = new List<string>();
            foreach (ProjectStub node in AllNodes())
            {
                string depth = node.Depth.ToString();
                lines.Add(node.IsFolder ? "folder " + depth + " " + node.Name
                    : "project " + depth + " " + node.UniqueName);
            }
            lines.AddRange(_startupProjects.Select(p => "startup " + p));
            lines.AddRange(BoundReferences.Select(r => "bound " + r.Key + "|" + r.Value));
            File.WriteAllLines(FilePath, lines);
        }

        private void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            var parents = new List<ProjectStub>();
            var startup = new List<object>();
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(new[] { ' ' }, 3);
                if (parts[0] == "startup" || parts[0] == "bound")
                {
                    string value = line.Substring(parts[0].Length + 1);
                    if (parts[0] == "startup")
                        startup.Add(value);
                    else
                        BoundReferences.Add(new KeyValuePair<string, string>(value.Split('|')[0], value.Split('|')[1]));
                    continue;
                }
                int depth = int.Parse(parts[1]);
                ProjectStub parent = depth == 0 ? null : parents[depth - 1];
                ProjectStub node = parts[0] == "folder"
                    ? new ProjectStub(_dte, parent, parts[2], null)
                    : new ProjectStub(_dte, parent, null, Path.Combine(Folder, parts[2].Replace('\\', '/')));
                if (parent == null)
                    _roots.Add(node);
                else
                    parent.Children.Add(node);
                if (parents.Count > depth)
                    parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(node);
            }
            _startupProjects = startup.ToArray();
        }

        public void SaveAs(string FileName) { throw new NotImplementedException(); }

        public EnvDTE.Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive = false) { throw new NotImplementedException(); }

        public EnvDTE.Project AddFromFile(string FileName, bool Exclusive = false) { throw new NotImplementedException(); }

        public void Open(string FileName) { throw new NotImplementedException(); }

        public void Close(bool SaveFirst = false) { throw new NotImplementedException(); }

        public void Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }

        public string get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }

        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }

        public void Create(string Destination, string Name) { throw new NotImplementedException(); }

        public EnvDTE.ProjectItem FindProjectItem(string FileName) { throw new NotImplementedException(); }

        public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }

        public string FileName { get { throw new NotImplementedException(); } }

        public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }

        public EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }

        public object ExtenderNames { get { throw new NotImplementedException(); } }

        public string ExtenderCATID { get { throw new NotImplementedException(); } }
        public string GetProjectItemTemplate(string TemplateName, string Language) { throw new NotImplementedException(); }
        public EnvDTE90.Templates GetProjectItemTemplates(string Language, string CustomDataSignature) { throw new NotImplementedException(); }
        public EnvDTE.Project AddFromTemplateEx(string FileName, string Destination, string ProjectName, string SolutionName, bool Exclusive = true, uint Options = 0) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// A list of projects or solution folders.
    /// </summary>
    public class ProjectsStub : Projects
    {
        private readonly IList<ProjectStub> _projects;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectsStub"/> class.
        /// </summary>
        public ProjectsStub(IList<ProjectStub> projects)
        {
            _projects = projects;
        }

        public int Count { get { return _projects.Count; } }

        public Project Item(object index)
        {
            ProjectStub found = index is int ? _projects.ElementAtOrDefault((int)index - 1)
                : _projects.FirstOrDefault(p => p.Name == (string)index || p.UniqueName == (string)index);
            if (found == null)
            {
                throw new ArgumentException("There is no project " + index + ".");
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return _projects.GetEnumerator();
        }

        public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }

        public string Kind { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The solution's build settings: its startup projects. Nothing is built here.
    /// </summary>
    public class SolutionBuildStub : SolutionBuild
    {
        private readonly SolutionStub _solution;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionBuildStub"/> class.
        /// </summary>
        public SolutionBuildStub(SolutionStub solution)
        {
            _solution = solution;
        }

        public object StartupProjects
        {
            get { return _solution.StartupProjects; }
            // A single unique name passed as a string fails this cast with InvalidCastException,
            // while Visual Studio's SolutionBuild.StartupProjects accepts either one name as a
            // string or an array of names.
            set { _solution.StartupProjects = (object[])value; }
        }

        public void Build(bool WaitForBuildToFinish = false) { throw new NotImplementedException(); }

        public void Debug() { throw new NotImplementedException(); }

        public void Deploy(bool WaitForDeployToFinish = false) { throw new NotImplementedException(); }

        public void Clean(bool WaitForCleanToFinish = false) { throw new NotImplementedException(); }

        public void Run() { throw new NotImplementedException(); }

        public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish = false) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.Solution Parent { get { throw new NotImplementedException(); } }

        public EnvDTE.SolutionConfiguration ActiveConfiguration { get { throw new NotImplementedException(); } }

        public EnvDTE.BuildDependencies BuildDependencies { get { throw new NotImplementedException(); } }

        public EnvDTE.vsBuildState BuildState { get { throw new NotImplementedException(); } }

        public int LastBuildInfo { get { throw new NotImplementedException(); } }

        public EnvDTE.SolutionConfigurations SolutionConfigurations { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The solution folder side of a folder node: it adds folders and projects into itself.
    /// </summary>
    public class SolutionFolderStub : SolutionFolder
    {
        private readonly ProjectStub _folder;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionFolderStub"/> class.
        /// </summary>
        public SolutionFolderStub(ProjectStub folder)
        {
            _folder = folder;
        }

        public Project Parent { get { throw new NotImplementedException(); } }

        public Project AddSolutionFolder(string Name)
        {
            var child = new ProjectStub(_folder.Dte, _folder, Name, null);
            _folder.Children.Add(child);
            Directory.CreateDirectory(child.FolderPath);
            _folder.Dte.SolutionStub.Save();
            return child;
        }

        /// <summary>
        /// Makes a project from a .vstemplate file ("path|$param$=value" passes parameters) in the
        /// destination folder and adds it to this solution folder.
        /// </summary>
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName)
        {
            string[] parts = FileName.Split('|');
            var parameters = new Dictionary<string, string>();
            foreach (string parameter in parts.Skip(1))
            {
                int equals = parameter.IndexOf('=');
                parameters[parameter.Substring(0, equals)] = parameter.Substring(equals + 1);
            }
            string template = Paths.Local(parts[0]);
            if (!File.Exists(template))
            {
                throw new FileNotFoundException("The template does not exist.", Paths.Win(template));
            }

            string destination = Paths.Local(Destination);
            string moniker;
            if (!parameters.TryGetValue("$targetframeworkmoniker$", out moniker))
            {
                string version;
                moniker = parameters.TryGetValue("$targetframeworkversion$", out version) ? ".NETFramework,Version=v" + version : string.Empty;
            }
            parameters["$targetframeworkmoniker$"] = moniker;
            // Only these three parameters and those passed after the pipes in FileName are
            // replaced. Visual Studio also fills others, such as $guid1$ and $year$, which are
            // left as written in the copied files here.
            parameters["$safeprojectname$"] = ProjectName;
            parameters["$projectname$"] = ProjectName;

            XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
            XElement project = XDocument.Load(template).Root.Element(ns + "TemplateContent").Element(ns + "Project");
            string sourceFolder = Path.GetDirectoryName(template);
            string projectFile = (string)project.Attribute("File");
            Directory.CreateDirectory(destination);
            string target = Path.Combine(destination, ProjectName + Path.GetExtension(projectFile));
            CopyTemplateFile(Path.Combine(sourceFolder, projectFile), target, parameters);
            CopyItems(project, ns, sourceFolder, destination, parameters);

            var node = new ProjectStub(_folder.Dte, _folder, null, target);
            _folder.Children.Add(node);
            _folder.Dte.SolutionStub.Save();
            return node;
        }

        private static void CopyItems(XElement container, XNamespace ns, string source, string destination, Dictionary<string, string> parameters)
        {
            foreach (XElement element in container.Elements())
            {
                if (element.Name == ns + "ProjectItem")
                {
                    string name = element.Value.Trim();
                    string targetName = (string)element.Attribute("TargetFileName") ?? name;
                    CopyTemplateFile(Path.Combine(source, name), Path.Combine(destination, targetName), parameters);
                }
                else if (element.Name == ns + "Folder")
                {
                    string name = (string)element.Attribute("Name");
                    string folder = Path.Combine(destination, (string)element.Attribute("TargetFolderName") ?? name);
                    Directory.CreateDirectory(folder);
                    CopyItems(element, ns, Path.Combine(source, name), folder, parameters);
                }
            }
        }

        private static void CopyTemplateFile(string source, string target, Dictionary<string, string> parameters)
        {
            string text = File.ReadAllText(source);
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                // Every copied file, including the project file, gets its parameters replaced
                // regardless of its ReplaceParameters attribute, whereas Visual Studio replaces
                // them only in items marked ReplaceParameters="true".
                text = text.Replace(parameter.Key, parameter.Value);
            }
            File.WriteAllText(target, text);
        }

        public EnvDTE.Project AddFromFile(string FileName) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public bool Hidden { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }
}
