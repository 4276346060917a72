// Stand-in for Visual Studio: a C# project's VSLangProj side, its references kept as Reference and
// ProjectReference items of its project file. The members this package calls do real work; the
// others throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using VSLangProj;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// The language side of a project.
    /// </summary>
    public class VSProjectStub : VSProject
    {
        private readonly ProjectStub _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="VSProjectStub"/> class.
        /// </summary>
        public VSProjectStub(ProjectStub project)
        {
            _project = project;
        }

        /// <summary>
        /// Visual Studio returns the project this language object belongs to, but this stub throws
        /// instead.
        /// </summary>
        public Project Project { get { throw new NotImplementedException(); } }

        public References References { get { return new ReferencesStub(_project); } }

        public DTE DTE { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Gets the names of the project's assembly and project references, in the file's order.
        /// </summary>
        public List<string> ReferenceNames()
        {
            ProjectFile file = _project.File;
            return file.GetItems("Reference").Concat(file.GetItems("ProjectReference")
                .Select(p => file.GetMetadata("ProjectReference", p, "Name") ?? Path.GetFileNameWithoutExtension(p))).ToList();
        }

        public EnvDTE.ProjectItem CreateWebReferencesFolder() { throw new NotImplementedException(); }

        public EnvDTE.ProjectItem AddWebReference(string bstrUrl) { throw new NotImplementedException(); }

        public void Refresh() { throw new NotImplementedException(); }

        public void CopyProject(string bstrDestFolder, string bstrDestUNCPath, VSLangProj.prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) { throw new NotImplementedException(); }

        public void Exec(VSLangProj.prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) { throw new NotImplementedException(); }

        public void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile = "0") { throw new NotImplementedException(); }

        public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) { throw new NotImplementedException(); }

        public VSLangProj.BuildManager BuildManager { get { throw new NotImplementedException(); } }

        public EnvDTE.ProjectItem WebReferencesFolder { get { throw new NotImplementedException(); } }

        public string TemplatePath { get { throw new NotImplementedException(); } }

        public bool WorkOffline { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public VSLangProj.Imports Imports { get { throw new NotImplementedException(); } }

        public VSLangProj.VSProjectEvents Events { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A project's references.
    /// </summary>
    public class ReferencesStub : References
    {
        private readonly ProjectStub _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferencesStub"/> class.
        /// </summary>
        public ReferencesStub(ProjectStub project)
        {
            _project = project;
        }

        public int Count { get { return new VSProjectStub(_project).ReferenceNames().Count; } }

        /// <summary>
        /// Visual Studio returns the project that holds these references, but this stub throws.
        /// </summary>
        public Project ContainingProject { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Adds an assembly by name, or by the path of a file that must exist.
        /// </summary>
        public Reference Add(string bstrPath)
        {
            bool isPath = bstrPath.Contains("\\") || bstrPath.Contains("/") || bstrPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
            if (isPath)
            {
                if (!System.IO.File.Exists(Paths.Local(bstrPath)))
                {
                    throw new FileNotFoundException("The reference does not exist.", bstrPath);
                }
                string name = Path.GetFileNameWithoutExtension(Paths.Local(bstrPath));
                _project.File.AddItem("Reference", name, "HintPath", Paths.Win(bstrPath));
                return new ReferenceStub(_project, name, false);
            }
            _project.File.AddItem("Reference", bstrPath);
            return new ReferenceStub(_project, bstrPath, false);
        }

        /// <summary>
        /// Adds a reference to another project of the solution.
        /// </summary>
        public Reference AddProject(Project pProject)
        {
            var target = (ProjectStub)pProject;
            string relative = RelativePath(_project.FolderPath, target.ProjectFilePath);
            _project.File.AddItem("ProjectReference", relative, "Name", target.Name);
            return new ReferenceStub(_project, target.Name, true);
        }

        /// <summary>
        /// Gets a reference by name; throws for a missing one.
        /// </summary>
        public Reference Item(object index)
        {
            // The index is cast to string, so a numeric index throws an invalid cast here, while
            // Visual Studio's References.Item also accepts a one-based number.
            string name = (string)index;
            ProjectFile file = _project.File;
            if (file.GetItems("Reference").Contains(name))
            {
                return new ReferenceStub(_project, name, false);
            }
            if (new VSProjectStub(_project).ReferenceNames().Contains(name))
            {
                return new ReferenceStub(_project, name, true);
            }
            throw new ArgumentException("There is no reference " + name + ".");
        }

        public IEnumerator GetEnumerator()
        {
            return new VSProjectStub(_project).ReferenceNames().Select(n => Item(n)).GetEnumerator();
        }

        private static string RelativePath(string fromFolder, string toFile)
        {
            var from = new Uri(fromFolder.TrimEnd('/') + "/");
            return Paths.Win(Uri.UnescapeDataString(from.MakeRelativeUri(new Uri(toFile)).ToString()));
        }

        /// <summary>
        /// Visual Studio looks up a reference by its identity, but this stub throws for every call.
        /// </summary>
        public VSLangProj.Reference Find(string bstrIdentity) { throw new NotImplementedException(); }

        public VSLangProj.Reference AddActiveX(string bstrTypeLibGuid, int lMajorVer = 0, int lMinorVer = 0, int lLocaleId = 0, string bstrWrapperTool = "") { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public object Parent { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// One reference of a project.
    /// </summary>
    public class ReferenceStub : Reference
    {
        private readonly ProjectStub _project;
        private readonly bool _isProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceStub"/> class.
        /// </summary>
        public ReferenceStub(ProjectStub project, string name, bool isProject)
        {
            _project = project;
            Name = name;
            _isProject = isProject;
        }

        public string Name { get; private set; }

        public Project ContainingProject { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Takes the reference out of the project file.
        /// </summary>
        public void Remove()
        {
            ProjectFile file = _project.File;
            if (!_isProject)
            {
                file.RemoveItem("Reference", Name);
                return;
            }
            string include = file.GetItems("ProjectReference").First(p => (file.GetMetadata("ProjectReference", p, "Name") ?? System.IO.Path.GetFileNameWithoutExtension(p)) == Name);
            file.RemoveItem("ProjectReference", include);
        }

        public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public VSLangProj.References Collection { get { throw new NotImplementedException(); } }

        public VSLangProj.prjReferenceType Type { get { throw new NotImplementedException(); } }

        public string Identity { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Visual Studio gives the path of the referenced file here, but this stub throws.
        /// </summary>
        public string Path { get { throw new NotImplementedException(); } }

        public string Description { get { throw new NotImplementedException(); } }

        public string Culture { get { throw new NotImplementedException(); } }

        public int MajorVersion { get { throw new NotImplementedException(); } }

        public int MinorVersion { get { throw new NotImplementedException(); } }

        public int RevisionNumber { get { throw new NotImplementedException(); } }

        public int BuildNumber { get { throw new NotImplementedException(); } }

        public bool StrongName { get { throw new NotImplementedException(); } }

        public EnvDTE.Project SourceProject { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Visual Studio reads and sets whether the referenced file is copied to the build output,
        /// but here both accessors throw.
        /// </summary>
        public bool CopyLocal { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public object ExtenderNames { get { throw new NotImplementedException(); } }

        public string ExtenderCATID { get { throw new NotImplementedException(); } }

        public string PublicKeyToken { get { throw new NotImplementedException(); } }

        public string Version { get { throw new NotImplementedException(); } }
    }
}
