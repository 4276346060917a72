// Stand-in for Visual Studio: the items of a project (the files and folders beside its project file,
// but bin and obj) and the nodes of a solution folder. The members this package calls do real work;
// the others throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// The items of a project, of a folder in it, or of a solution folder, ordered by name.
    /// </summary>
    public class ProjectItemsStub : ProjectItems
    {
        private readonly ProjectStub _project;
        private readonly ProjectItemStub _parent;
        private readonly string _folder;
        private readonly Func<List<ProjectItemStub>> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectItemsStub"/> class.
        /// </summary>
        /// <param name="project">The project or solution folder holding the items.</param>
        /// <param name="parent">The item holding them, or null for the project's own.</param>
        /// <param name="items">Lists the items as they are now.</param>
        /// <param name="folder">The folder on disk new items go to; null for a solution folder.</param>
        public ProjectItemsStub(ProjectStub project, ProjectItemStub parent, Func<List<ProjectItemStub>> items, string folder = null)
        {
            _project = project;
            _parent = parent;
            _items = items;
            _folder = folder;
        }

        /// <summary>
        /// Gives the items of a folder on disk: its files and folders but the project file, bin and obj.
        /// </summary>
        public static ProjectItemsStub ForFolder(ProjectStub project, ProjectItemStub parent, string folder)
        {
            return new ProjectItemsStub(project, parent, () =>
                !Directory.Exists(folder) ? new List<ProjectItemStub>() :
                Directory.GetFileSystemEntries(folder)
                    .Where(p => p != project.ProjectFilePath && !(Directory.Exists(p) && parent == null
                        && (Path.GetFileName(p).Equals("bin", StringComparison.OrdinalIgnoreCase) || Path.GetFileName(p).Equals("obj", StringComparison.OrdinalIgnoreCase))))
                    .OrderBy(p => Path.GetFileName(p), StringComparer.OrdinalIgnoreCase)
                    .Select(p => new ProjectItemStub(project, p)).ToList(), folder);
        }

        public int Count { get { return _items().Count; } }

        public Project ContainingProject { get { throw new NotImplementedException(); } }

        public object Parent { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Gets an item by 1-based index or by name; throws for a missing one, as Visual Studio does.
        /// </summary>
        public ProjectItem Item(object index)
        {
            List<ProjectItemStub> items = _items();
            ProjectItemStub found = index is int ? items.ElementAtOrDefault((int)index - 1)
                : items.FirstOrDefault(i => string.Equals(i.Name, (string)index, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                throw new ArgumentException("The parameter is incorrect: there is no item " + index + ".");
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return _items().GetEnumerator();
        }

        /// <summary>
        /// Copies the file into the folder under the name and gives the new item.
        /// </summary>
        public ProjectItem AddFromTemplate(string FileName, string Name)
        {
            string target = Path.Combine(FolderOnDisk(), Name);
            System.IO.File.Copy(Paths.Local(FileName), target, true);
            return new ProjectItemStub(_project, target);
        }

        /// <summary>
        /// Adds a file; one outside the folder is copied in.
        /// </summary>
        public ProjectItem AddFromFile(string FileName)
        {
            string source = Paths.Local(FileName);
            string target = Path.Combine(FolderOnDisk(), Path.GetFileName(source));
            if (source != target)
            {
                System.IO.File.Copy(source, target, true);
            }
            return new ProjectItemStub(_project, target);
        }

        /// <summary>
        /// Makes a folder and gives its item.
        /// </summary>
        public ProjectItem AddFolder(string Name, string Kind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
        {
            string target = Path.Combine(FolderOnDisk(), Name);
            if (Directory.Exists(target))
            {
                throw new ArgumentException("The folder " + Name + " is already there.");
            }
            Directory.CreateDirectory(target);
            return new ProjectItemStub(_project, target);
        }

        private string FolderOnDisk()
        {
            if (_folder == null)
            {
                throw new NotImplementedException();
            }
            return _folder;
        }

        public EnvDTE.ProjectItem AddFromDirectory(string Directory) { throw new NotImplementedException(); }

        public EnvDTE.ProjectItem AddFromFileCopy(string FilePath) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public string Kind { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A file or folder of a project, or a node of a solution folder.
    /// </summary>
    public class ProjectItemStub : ProjectItem
    {
        private readonly ProjectStub _project;
        private readonly ProjectStub _subProject;
        private readonly string _path;

        /// <summary>
        /// Initializes a new instance for a file or folder of a project.
        /// </summary>
        public ProjectItemStub(ProjectStub project, string path)
        {
            _project = project;
            _path = path;
        }

        /// <summary>
        /// Initializes a new instance for a node of a solution folder.
        /// </summary>
        public ProjectItemStub(ProjectStub folder, ProjectStub node)
        {
            _project = folder;
            _subProject = node;
        }

        /// <summary>
        /// Gets the file or folder on this machine; null for a solution folder's node.
        /// </summary>
        public string PathOnDisk { get { return _path; } }

        public string Name
        {
            get { return _subProject != null ? _subProject.Name : System.IO.Path.GetFileName(_path); }
            set { throw new NotImplementedException(); }
        }

        public string Kind
        {
            get
            {
                if (_subProject != null)
                    return EnvDTE.Constants.vsProjectItemKindSubProject;
                return Directory.Exists(_path) ? EnvDTE.Constants.vsProjectItemKindPhysicalFolder : EnvDTE.Constants.vsProjectItemKindPhysicalFile;
            }
        }

        public short FileCount { get { return (short)(_path != null && (System.IO.File.Exists(_path) || Directory.Exists(_path)) ? 1 : 0); } }

        public string get_FileNames(short index)
        {
            return Paths.Win(_path);
        }

        public Project ContainingProject { get { return _project; } }

        public Project SubProject { get { return _subProject; } }

        /// <summary>
        /// Gets the node of a solution folder, the project's References for a cloud service's Roles,
        /// and null otherwise.
        /// </summary>
        public object Object
        {
            get
            {
                if (_subProject != null)
                    return _subProject;
                if (Name == "Roles" && _project.ProjectFilePath.EndsWith(".ccproj"))
                    return new VSProjectStub(_project).References;
                return null;
            }
        }

        public ProjectItems ProjectItems
        {
            get
            {
                if (_subProject != null)
                    return _subProject.ProjectItems;
                return Directory.Exists(_path) ? ProjectItemsStub.ForFolder(_project, this, _path)
                    : new ProjectItemsStub(_project, this, () => new List<ProjectItemStub>());
            }
        }

        public ProjectItems Collection { get { throw new NotImplementedException(); } }

        public DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.Properties Properties
        {
            get
            {
                return new PropertiesStub(new PropertyStub("BuildAction", () => BuildAction, v => BuildAction = (VSLangProj.prjBuildAction)v));
            }
        }

        /// <summary>
        /// Gets or sets the build action, kept as the item's type in the project file.
        /// </summary>
        public VSLangProj.prjBuildAction BuildAction
        {
            get
            {
                if (_project.File.GetItems("None").Contains(RelativePath))
                    return VSLangProj.prjBuildAction.prjBuildActionNone;
                return _path.EndsWith(".cs") ? VSLangProj.prjBuildAction.prjBuildActionCompile : VSLangProj.prjBuildAction.prjBuildActionContent;
            }
            set
            {
                if (value == VSLangProj.prjBuildAction.prjBuildActionNone)
                    _project.File.AddItem("None", RelativePath);
                else
                    _project.File.RemoveItem("None", RelativePath);
            }
        }

        private string RelativePath
        {
            get { return Paths.Win(_path.Substring(_project.FolderPath.Length + 1)); }
        }

        /// <summary>
        /// Takes the item out of the project. Items are the files on disk, so the file goes with
        /// <see cref="Delete"/>.
        /// </summary>
        public void Remove()
        {
            _project.Dte.CloseDocument(_path);
        }

        /// <summary>
        /// Deletes the file or folder from disk.
        /// </summary>
        public void Delete()
        {
            _project.Dte.CloseDocument(_path);
            if (Directory.Exists(_path))
                Directory.Delete(_path, true);
            else
                System.IO.File.Delete(_path);
            _project.File.RemoveItem("None", RelativePath);
        }

        public Window Open(string ViewKind = "{00000000-0000-0000-0000-000000000000}")
        {
            return _project.Dte.OpenDocument(_path);
        }

        public bool get_IsOpen(string ViewKind = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}")
        {
            return _project.Dte.IsDocumentOpen(_path);
        }

        /// <summary>
        /// Saves the open document; its text is on disk already.
        /// </summary>
        public void Save(string FileName = "")
        {
        }

        /// <summary>
        /// Writes a copy under the new name beside the item, carrying its build action.
        /// </summary>
        public bool SaveAs(string NewFileName)
        {
            string target = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_path), System.IO.Path.GetFileName(Paths.Local(NewFileName)));
            System.IO.File.Copy(_path, target, true);
            new ProjectItemStub(_project, target).BuildAction = BuildAction;
            return true;
        }

        public void ExpandView() { throw new NotImplementedException(); }

        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }

        public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public object ExtenderNames { get { throw new NotImplementedException(); } }

        public string ExtenderCATID { get { throw new NotImplementedException(); } }

        public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.ConfigurationManager ConfigurationManager { get { throw new NotImplementedException(); } }

        public EnvDTE.FileCodeModel FileCodeModel { get { throw new NotImplementedException(); } }

        public EnvDTE.Document Document { get { throw new NotImplementedException(); } }
    }
}
