// Stand-in for Visual Studio: a project (its MSBuild file, its items the files and folders beside it)
// or a solution folder (a node of the solution tree and a folder on disk). The members this package
// calls do real work; the others throw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// A project of the solution, or a solution folder when it has no project file.
    /// </summary>
    public class ProjectStub : Project
    {
        private readonly string _folderName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectStub"/> class.
        /// </summary>
        /// <param name="dte">The Visual Studio stand-in.</param>
        /// <param name="parent">The solution folder holding it, or null at the root.</param>
        /// <param name="folderName">The name of a solution folder; null for a project.</param>
        /// <param name="projectFile">The project file of a project; null for a solution folder.</param>
        public ProjectStub(DteStub dte, ProjectStub parent, string folderName, string projectFile)
        {
            Dte = dte;
            ParentFolder = parent;
            _folderName = folderName;
            ProjectFilePath = projectFile;
            Children = new List<ProjectStub>();
        }

        /// <summary>
        /// Gets the Visual Studio stand-in.
        /// </summary>
        public DteStub Dte { get; private set; }

        /// <summary>
        /// Gets the solution folder holding this node, or null at the root.
        /// </summary>
        public ProjectStub ParentFolder { get; private set; }

        /// <summary>
        /// Gets the project file on this machine; null for a solution folder.
        /// </summary>
        public string ProjectFilePath { get; private set; }

        /// <summary>
        /// Gets the nodes of a solution folder.
        /// </summary>
        public List<ProjectStub> Children { get; private set; }

        /// <summary>
        /// Gets whether this is a solution folder.
        /// </summary>
        public bool IsFolder { get { return ProjectFilePath == null; } }

        /// <summary>
        /// Gets the depth in the solution tree, 0 at the root.
        /// </summary>
        public int Depth { get { return ParentFolder == null ? 0 : ParentFolder.Depth + 1; } }

        /// <summary>
        /// Gets the folder on disk: a solution folder's own, or the one holding the project file.
        /// </summary>
        public string FolderPath
        {
            get
            {
                return IsFolder
                    ? Path.Combine(ParentFolder == null ? Dte.SolutionStub.Folder : ParentFolder.FolderPath, _folderName)
                    : Path.GetDirectoryName(ProjectFilePath);
            }
        }

        /// <summary>
        /// Gets the project file's content; null for a solution folder.
        /// </summary>
        public ProjectFile File { get { return IsFolder ? null : new ProjectFile(ProjectFilePath); } }

        /// <summary>
        /// Gets this node and every node under it, parents first.
        /// </summary>
        public IEnumerable<ProjectStub> SelfAndDescendants()
        {
            return new[] { this }.Concat(Children.SelectMany(c => c.SelfAndDescendants()));
        }

        public string Name
        {
            get { return IsFolder ? _folderName : Path.GetFileNameWithoutExtension(ProjectFilePath); }
            set { throw new NotImplementedException(); }
        }

        public string UniqueName
        {
            get
            {
                if (IsFolder)
                {
                    return ParentFolder == null ? _folderName : ParentFolder.UniqueName + "\\" + _folderName;
                }
                return Paths.Win(ProjectFilePath.Substring(Dte.SolutionStub.Folder.Length + 1));
            }
        }

        public string FullName { get { return IsFolder ? string.Empty : Paths.Win(ProjectFilePath); } }

        public string FileName { get { throw new NotImplementedException(); } }

        public string Kind { get { return IsFolder ? EnvDTE80.ProjectKinds.vsProjectKindSolutionFolder : "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"; } }

        public object Object
        {
            get
            {
                if (IsFolder)
                {
                    return new SolutionFolderStub(this);
                }
                return new VSProjectStub(this);
            }
        }

        public DTE DTE { get { return Dte; } }

        public ProjectItems ProjectItems
        {
            get
            {
                if (IsFolder)
                {
                    return new ProjectItemsStub(this, null, () => Children.Select(c => new ProjectItemStub(this, c)).ToList());
                }
                return ProjectItemsStub.ForFolder(this, null, FolderPath);
            }
        }

        public EnvDTE.Properties Properties
        {
            get
            {
                return new PropertiesStub(
                    new PropertyStub("FullPath", () => Paths.Win(FolderPath) + "\\"),
                    new PropertyStub("TargetFrameworkMoniker", () => File.GetProperty("TargetFrameworkMoniker")),
                    new PropertyStub("AssemblyName", () => File.GetProperty("AssemblyName"), v => File.SetProperty("AssemblyName", (string)v)));
            }
        }

        public ConfigurationManager ConfigurationManager { get { return new ConfigurationManagerStub(this); } }

        public ProjectItem ParentProjectItem { get { throw new NotImplementedException(); } }

        public void SaveAs(string NewFileName) { throw new NotImplementedException(); }

        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }

        public void Save(string FileName = "") { throw new NotImplementedException(); }

        public void Delete() { throw new NotImplementedException(); }

        public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.Projects Collection { get { throw new NotImplementedException(); } }

        public object ExtenderNames { get { throw new NotImplementedException(); } }

        public string ExtenderCATID { get { throw new NotImplementedException(); } }

        public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }

        public EnvDTE.CodeModel CodeModel { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A project's configurations: 1 is Debug and 2 is Release.
    /// </summary>
    public class ConfigurationManagerStub : ConfigurationManager
    {
        private readonly ProjectStub _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationManagerStub"/> class.
        /// </summary>
        public ConfigurationManagerStub(ProjectStub project)
        {
            _project = project;
        }

        public int Count { get { return 2; } }

        public Configuration Item(object index, string Platform = "")
        {
            string name = index is int ? ((int)index == 1 ? "Debug" : (int)index == 2 ? "Release" : null) : (string)index;
            if (name != "Debug" && name != "Release")
            {
                throw new ArgumentException("There is no configuration " + index + ".");
            }
            return new ConfigurationStub(_project, name);
        }

        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }

        public EnvDTE.Configurations ConfigurationRow(string Name) { throw new NotImplementedException(); }

        public EnvDTE.Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }

        public void DeleteConfigurationRow(string Name) { throw new NotImplementedException(); }

        public EnvDTE.Configurations Platform(string Name) { throw new NotImplementedException(); }

        public EnvDTE.Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }

        public void DeletePlatform(string Name) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public object Parent { get { throw new NotImplementedException(); } }

        public object ConfigurationRowNames { get { throw new NotImplementedException(); } }

        public object PlatformNames { get { throw new NotImplementedException(); } }

        public object SupportedPlatforms { get { throw new NotImplementedException(); } }

        public EnvDTE.Configuration ActiveConfiguration { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// One configuration of a project, with its OutputPath.
    /// </summary>
    public class ConfigurationStub : Configuration
    {
        private readonly ProjectStub _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStub"/> class.
        /// </summary>
        public ConfigurationStub(ProjectStub project, string name)
        {
            _project = project;
            ConfigurationName = name;
        }

        public string ConfigurationName { get; private set; }

        public EnvDTE.Properties Properties
        {
            get
            {
                return new PropertiesStub(new PropertyStub("OutputPath",
                    () => _project.File.GetProperty(ConfigurationName, "OutputPath"),
                    v => _project.File.SetProperty(ConfigurationName, "OutputPath", (string)v)));
            }
        }

        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.ConfigurationManager Collection { get { throw new NotImplementedException(); } }

        public string PlatformName { get { throw new NotImplementedException(); } }

        public EnvDTE.vsConfigurationType Type { get { throw new NotImplementedException(); } }

        public object Owner { get { throw new NotImplementedException(); } }

        public bool IsBuildable { get { throw new NotImplementedException(); } }

        public bool IsRunable { get { throw new NotImplementedException(); } }

        public bool IsDeployable { get { throw new NotImplementedException(); } }

        public object Object { get { throw new NotImplementedException(); } }

        public object ExtenderNames { get { throw new NotImplementedException(); } }

        public string ExtenderCATID { get { throw new NotImplementedException(); } }

        public EnvDTE.OutputGroups OutputGroups { get { throw new NotImplementedException(); } }
    }
}
