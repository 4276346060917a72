/*
 * Adds a layered set of Visual Studio projects to the open solution, based on what the user picks
 * in a TemplateChooserForm dialog. Execute shows the dialog, then creates or reuses one solution
 * folder per chosen layer through LoadFolderItem and records each in _defaultFolders. It then runs
 * the Add*Layer methods in a fixed order. Each Add*Project method builds its name as ProjectName
 * plus a suffix, skips names already in the solution, creates the project from a template and adds
 * references. It stores the result in _projects, so projects created later can reference it
 * through GetProject. Optional NuGet installs run first and set flags that choose between package
 * DLL paths and plain assembly-name references.
 */
using EnvDTE;
using EnvDTE100;
using EnvDTE80;
using WELRETRO.Forms;
using WELRETRO.Properties;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using NuGet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace WELRETRO.Actions
{
    /// <summary>
    /// Action for creating all projects necessary for WELRETRO architecture.
    /// </summary>
    [ServiceDependency(typeof(DTE))]
    public class SetupProjectsAction : ConfigurableAction
    {
        /// <summary>
        /// Category passed to every Trace call here, so the unfolding log can be filtered on it.
        /// </summary>
        const string TRACE_CATEGORY = "WELRETRO";

        /// <summary>
        /// Placeholders inside the packages.config resource texts. They are replaced with the
        /// version that GetPackageVersion reads from the solution's packages folder.
        /// </summary>
        const string WEBAPI_VERSION_TOKEN = "$WebApiVersion$";
        const string JSON_VERSION_TOKEN = "$JsonVersion$";
        const string DAAB_VERSION_TOKEN = "$DaabVersion$";

        /// <summary>
        /// Compared with an exception's HResult in AddUIWebProject. An exception carrying this
        /// value produces no error box.
        /// </summary>
        const int E_USER_CANCEL = -2147213313;
        /// <summary>
        /// Window kind looked up in Execute. A window of this kind is docked and closed before the
        /// chooser dialog opens.
        /// </summary>
        private const string VS_GUIDANCE_WINDOW_KIND = "{90E51BF7-D80A-4FA1-8A20-2641CBB842F4}";

        DTE _dte;
        /// <summary>
        /// Set to true when the Web API package install throws. Services.Http and Hosts.Web then
        /// skip the package-path references and the packages.config file.
        /// </summary>
        bool _isWebApiNugetDown = false;
        /// <summary>
        /// Set to true when the Enterprise Library Data install throws. AddDACProject then falls
        /// back to references by assembly name.
        /// </summary>
        bool _isELDaabNugetDown = false;
        /// <summary>
        /// True when the action runs on a solution folder. Layer folders are then nested under that
        /// folder, and the dialog's sub-folder option is turned off.
        /// </summary>
        bool _isSolutionFolder = false;
        /// <summary>
        /// Target framework string from the dialog, the solution's directory, and an optional extra
        /// folder level placed under each layer folder.
        /// </summary>
        string _targetFramework, _solutionPath, _subFolderName;
        /// <summary>
        /// Maps each layer folder name to its folder project, or to null when that layer was not
        /// chosen. Every Add*Layer method indexes this by key, so LoadFolderItem must have run for
        /// that name first.
        /// </summary>
        Dictionary<string, Project> _defaultFolders;
        TemplateChooserForm _chooser;
        /// <summary>
        /// UniqueName values of projects meant to start on debug. Assigned to
        /// SolutionBuild.StartupProjects at the end of Execute.
        /// </summary>
        List<object> _startupProjects;
        /// <summary>
        /// Maps a full project name such as "Shop.Business" to the project created in this run. A
        /// name skipped because it already exists in the solution is never stored, so later
        /// projects get no reference to it.
        /// </summary>
        Dictionary<string, Project> _projects;

        #region Inputs/Outputs

        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        [Input]
        public string ProjectName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [Input]
        public Project Project
        {
            get;
            set;
        }

        #endregion

        #region ConfigurableAction overrides

        /// <summary>
        /// Override this function to implement the action execution.
        /// </summary>
        public override void Execute()
        {
            // The DTE service is required. The collections are rebuilt on each call, so a second
            // Execute on the same instance starts with nothing recorded.
            _dte = GetService<DTE>(true);
            _projects = new Dictionary<string, Project>();
            _startupProjects = new List<object>();
            _defaultFolders = new Dictionary<string, Project>();
            // Folder mode applies only when an input Project was given and its Object is a
            // SolutionFolder.
            _isSolutionFolder = Project != null && Project.Object is SolutionFolder;

            // With no name supplied, the solution's Name is used. In folder mode the folder's name
            // is appended, so solution "Shop" with folder "Orders" gives "Shop.Orders".
            if (string.IsNullOrWhiteSpace(ProjectName))
            {
                ProjectName = (string)_dte.Solution.Properties.Item("Name").Value;

                if (_isSolutionFolder) ProjectName = ProjectName + "." + Project.Name;
            }

            // The dialog is seeded with the default name and the IDE edition.
            _chooser = new TemplateChooserForm(ProjectName, _dte.Edition);
            _chooser.SupportSubFolder = !_isSolutionFolder;

            Window vsGuidanceWindow = _dte.Windows.Item(VS_GUIDANCE_WINDOW_KIND);
            if (vsGuidanceWindow != null)
            {
                vsGuidanceWindow.IsFloating = false;
                vsGuidanceWindow.Close();
            }

            IUIService uiService = GetService<IUIService>(true);
            // Cancelling the dialog returns here, before any folder or project is created.
            if (_chooser.ShowDialog(uiService.GetDialogOwnerWindow()) != DialogResult.OK) return;

            _targetFramework = _chooser.TargetFramework;
            _subFolderName = _chooser.FolderName;
            // The namespace entered in the dialog replaces ProjectName. Every project name below
            // is this value plus a suffix.
            ProjectName = _chooser.ProjectNamespace;

            Trace.WriteLine("--------- Unfolding Solution Started ---------", TRACE_CATEGORY);

            // The solution's Path property is the .sln file, so its directory becomes the root for
            // layer folders on disk and for the packages folder.
            _solutionPath = Path.GetDirectoryName((string)_dte.Solution.Properties.Item("Path").Value);

            // All nine names are loaded before any Add method runs, because those methods read
            // _defaultFolders by key. An unchosen layer is stored as null, not left out.
            LoadFolderItem("Data");

            LoadFolderItem("Business");

            LoadFolderItem("Services");

            LoadFolderItem("Presentation");

            LoadFolderItem("Hosts");

            LoadFolderItem("Shared");

            LoadFolderItem("Tests");

            // The cloud and architecture folders are also kept as locals, because their projects
            // are added outside the layer methods.
            Project cloudFolder = LoadFolderItem("Cloud");

            Project architectureFolder = LoadFolderItem("Architecture");


            // Order matters. GetProject only finds projects already stored in _projects, so Shared
            // (Entities, Framework) goes first, then Data, Business, Services and Presentation.
            // AddReference ignores null, so a reversed order would quietly drop project references
            // rather than fail.
            AddSharedProjects();

            AddDataLayer();

            AddBusinessLayer();

            AddServiceLayer();

            AddPresentationLayer();

            AddTestProjects();

            // Cloud and modeling run last. AddAzureProject looks up the UI.Web and Hosts.Web
            // projects by name, and by this point those have been created if they were chosen.
            if (cloudFolder != null && HasProject("CloudService"))
            {
                AddAzureProject(cloudFolder);
            }

            if (architectureFolder != null && HasProject("Modeling"))
            {
                AddModelProject(architectureFolder);
            }

            // Add all startup projects to solution build properties
            _dte.Solution.SolutionBuild.StartupProjects = _startupProjects.ToArray();

            // Collapse the project nodes in the solution explorer
            CollapseAllProjects(_dte);

            Trace.WriteLine("========= Unfold Solution Completed =========", TRACE_CATEGORY);
        }

        /// <summary>
        /// A suffix test against the dialog's project list, not an equality test. "Data" is true
        /// for an entry "Shop.Data" but not for "Shop.Data.Agents". "Services" is true for
        /// "Shop.Services" but not for "Shop.Services.Http".
        /// </summary>
        bool HasProject(string suffix)
        {
            return _chooser.ProjectsList.Any(p => p.EndsWith(suffix));
        }

        static void CollapseAllProjects(DTE dte)
        {
            // The Solution Explorer window's Object is its UIHierarchy. The top-level items walked
            // below are the solution nodes.
            var slnExplorer = dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
            UIHierarchy uiHierarchy = (UIHierarchy)slnExplorer.Object;

            foreach (object oItem in uiHierarchy.UIHierarchyItems)
            {
                CollapseProject((UIHierarchyItem)oItem);
            }
        }

        /// <summary>
        /// For each child node, if its second child is named "references" in any letter case, only
        /// that References node is collapsed and the child is not searched deeper. Otherwise a
        /// child with children is collapsed recursively. Either way, the child itself is collapsed
        /// last.
        /// </summary>
        static void CollapseProject(UIHierarchyItem folder)
        {
            foreach (UIHierarchyItem child in folder.UIHierarchyItems)
            {
                if (child.UIHierarchyItems.Count >= 2 && child.UIHierarchyItems.Item(2).Name.ToLower() == "references")
                {
                    child.UIHierarchyItems.Item(2).UIHierarchyItems.Expanded = false;
                }
                else if (child.UIHierarchyItems.Count > 0)
                {
                    CollapseProject(child);
                }

                child.UIHierarchyItems.Expanded = false;
            }
        }

        /// <summary>
        /// Returns null, and records null, when the dialog did not list this folder. In folder mode
        /// the layer folder is created or reused under the input Project. Otherwise a top-level
        /// solution folder with this name is reused or added, and then the optional sub-folder is
        /// created or reused inside it.
        /// </summary>
        Project LoadFolderItem(string folderName)
        {
            Project folder = null;

            if (_chooser.FoldersList.Any(f => f == folderName))
            {
                Solution4 sln = _dte.Solution as Solution4;
                if (_isSolutionFolder)
                {
                    folder = CreateSolutionFolder(Project, folderName);
                }
                else
                {
                    folder = sln.Projects.Cast<Project>().FirstOrDefault(f => f.Name == folderName);

                    if (folder == null)
                    {
                        // The return value of AddSolutionFolder is not kept. The new folder is
                        // found again by name in Solution.Projects.
                        sln.AddSolutionFolder(folderName);

                        folder = sln.Projects.Cast<Project>().FirstOrDefault(p => p.Name == folderName);
                    }

                    if (!string.IsNullOrWhiteSpace(_subFolderName))
                    {
                        // With sub-folder "V2", the returned folder is "Data\V2" rather than
                        // "Data". Project paths built from folder.Name then become
                        // solution\V2\Shop.Data.
                        folder = CreateSolutionFolder(folder, _subFolderName);
                    }
                }
            }

            _defaultFolders[folderName] = folder;

            return folder;
        }

        /// <summary>
        /// Expects currentFolder.Object to be a SolutionFolder. An item with the same name is
        /// reused through its Object as a Project, so running twice does not add a duplicate
        /// folder.
        /// </summary>
        Project CreateSolutionFolder(Project currentFolder, string folderName)
        {
            Project folder = null;
            ProjectItem exist = currentFolder.ProjectItems.Cast<ProjectItem>().FirstOrDefault(p => p.Name == folderName);

            if (exist == null)
            {
                folder = (currentFolder.Object as SolutionFolder).AddSolutionFolder(folderName);
            }
            else
            {
                folder = exist.Object as Project;
            }

            return folder;
        }

        /// <summary>
        /// Returns an array the same length as the suffixes. Entries for projects not created in
        /// this run are null, and AddReference skips them.
        /// </summary>
        Project[] GetProjects(params string[] nameSuffixes)
        {
            Project[] projects = new Project[nameSuffixes.Length];

            for (int i = 0; i < nameSuffixes.Length; i++)
            {
                projects[i] = GetProject(nameSuffixes[i]);
            }

            return projects;
        }

        Project GetProject(string nameSuffix)
        {
            // ProjectName "Shop" with suffix "Entities" gives the key "Shop.Entities".
            string projName = ProjectName + "." + nameSuffix;

            if (!_projects.ContainsKey(projName)) return null;

            return _projects[projName];
        }

        void AddSharedProjects()
        {
            Project rootFolder = _defaultFolders["Shared"];

            if (rootFolder == null) return;

            // Framework is created before Entities. Entities uses the portable template when a
            // UI.Phone project was chosen.
            if (HasProject("Framework")) AddFXProject(rootFolder);

            if (HasProject("Entities"))  AddEntityProject(rootFolder, HasProject("UI.Phone"));
        }

        void AddTestProjects()
        {
            Project testFolder = _defaultFolders["Tests"];

            if (testFolder != null && HasProject("Test"))
            {
                AddTestProject(testFolder);
            }
        }

        void AddPresentationLayer()
        {
            Project uiFolder = _defaultFolders["Presentation"];

            if (uiFolder == null) return;

            // UI.Process is created before the UI shells, because they reference it. Its
            // controller type depends on whether UI.Phone was chosen.
            if (HasProject("UI.Process"))
            {
                if (HasProject("UI.Phone"))
                    AddUIPCProject(uiFolder, ControllerClassTypes.WindowsPhone);
                else
                    AddUIPCProject(uiFolder, ControllerClassTypes.CLR);
            }

            // Only one UI shell is created, with Web first, then WinForms, then WPF. The shell's
            // UniqueName becomes a startup project.
            if (HasProject("UI.Web"))
            {
                Project project = AddUIWebProject(uiFolder);
                if (project != null) _startupProjects.Add(project.UniqueName);
            }
            else if (HasProject("UI.WinForms"))
            {
                Project project = AddUINonWebProject(uiFolder, ".UI.WinForms", "Windows Forms Application");
                if (project != null) _startupProjects.Add(project.UniqueName);
            }
            else if (HasProject("UI.Windows"))
            {
                Project project = AddUINonWebProject(uiFolder, ".UI.Windows", "WPF Application");
                if (project != null) _startupProjects.Add(project.UniqueName);
            }
        }

        void AddServiceLayer()
        {
            Project svcFolder = _defaultFolders["Services"];

            if (svcFolder == null) return;

            // The package install runs before Services.Http or Hosts.Web is created, so the
            // packages folder exists when GetPackageVersion scans it.
            if (HasProject("Services.Http") && _chooser.AutoNuGet)
            {
                NuGetAspNetWebApi();
            }

            // Contracts is created before Services and Services.Http, which both reference it.
            if (HasProject("Services.Contracts"))
            {
                AddSCProject(svcFolder);
            }

            if (HasProject("Services"))
            {
                AddSIProject(svcFolder);
            }

            if (HasProject("Services.Http"))
            {
                AddWebApiProject(svcFolder);
            }

            Project hostFolder = _defaultFolders["Hosts"];

            // Hosts.Web comes after every service project, because it references them all. It is
            // also a startup project.
            if (hostFolder != null && HasProject("Hosts.Web"))
            {
                Project project = AddHostWebProject(hostFolder);

                if (project != null)
                {
                    _startupProjects.Add(project.UniqueName);
                }
            }
        }

        void AddBusinessLayer()
        {
            Project bizFolder = _defaultFolders["Business"];

            if (bizFolder == null) return;

            // Order follows the references. Workflows.Designers needs Workflows.Activities, and
            // Workflows needs both Business and Workflows.Activities.
            if (HasProject("Business")) AddBCProject(bizFolder);

            if (HasProject("Workflows.Activities")) AddWFAProject(bizFolder);

            if (HasProject("Workflows.Designers")) AddWFDProject(bizFolder);

            if (HasProject("Workflows")) AddBWCProject(bizFolder);
        }

        void AddDataLayer()
        {
            Project dataFolder = _defaultFolders["Data"];

            if (dataFolder == null) return;

            // The Enterprise Library Data install is attempted only when a Data project was chosen
            // and automatic NuGet is on.
            if (HasProject("Data"))
            {
                if (_chooser.AutoNuGet)
                {
                    NuGetEntLibDaab();
                }

                AddDACProject(dataFolder);
            }

            if (HasProject("Agents"))  AddSAProject(dataFolder);

            if (HasProject("Database")) AddDBProject(dataFolder);
        }

        /// <summary>
        /// The flag is reset first, so it reflects only this attempt. Any exception sets the flag
        /// and shows a message, and the build-out continues.
        /// </summary>
        void NuGetEntLibDaab()
        {
            _isELDaabNugetDown = false;
            try
            {
                InstallNuGetPackage("EnterpriseLibrary.Data");
            }
            catch
            {
                _isELDaabNugetDown = true;
                MessageBox.Show("Unable to install the Enterprise Library Data package from the NuGet Repository. This could be caused by network connectivity issues. Please manually install the package from Visual Studio to the Data project.",
                    "Error Installing Enterprise Library NuGet Package", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This method sets the pattern the other Add*Project methods follow. It returns null
        /// without adding references when the name already exists. Any exception is shown in a
        /// message box, and the method returns whatever was assigned, which can be a created
        /// project missing some references.
        /// </summary>
        Project AddDACProject(Project dataFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Data";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                // The disk path is solution directory, then folder name, then project name. Folder
                // "Data" and project "Shop.Data" give solution\Data\Shop.Data.
                project = AddVSClassLibraryProject((SolutionFolder)dataFolder.Object,
                        Path.Combine(_solutionPath, dataFolder.Name, projName), projName);

                if (_chooser.AutoNuGet && !_isELDaabNugetDown)
                {
                    // The version comes from the first EnterpriseLibrary.Data.* directory under
                    // packages. The same version is used for the Common and Data DLL paths and for
                    // the packages.config file.
                    string version = GetPackageVersion("EnterpriseLibrary.Data.*");

                    AddReferences(project,
                        Path.Combine(_solutionPath, string.Format("packages\\EnterpriseLibrary.Common.{0}\\lib\\NET45\\Microsoft.Practices.EnterpriseLibrary.Common.dll", version)),
                        Path.Combine(_solutionPath, string.Format("packages\\EnterpriseLibrary.Data.{0}\\lib\\NET45\\Microsoft.Practices.EnterpriseLibrary.Data.dll", version)));

                    AddFile(project, "packages.config", Resources.DaabPackageConfig.Replace(DAAB_VERSION_TOKEN, version));
                }
                else
                {
                    // Without packages, the references are added by assembly name. An assembly
                    // that cannot be found is traced, not thrown.
                    AddReferences(project, "Microsoft.Practices.EnterpriseLibrary.Common",
                                        "Microsoft.Practices.EnterpriseLibrary.Data");
                }

                // System.Data is added back here, because AddVSClassLibraryProject removes it from
                // the template's defaults.
                AddReferences(project, "System.Configuration", "System.Data");
                AddReferences(project, GetProjects("Entities", "Framework"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddSAProject(Project dataFolder)
        {

            Project project = null;
            // Same skip, create and reference sequence as AddDACProject, with service and HTTP
            // framework references.
            string projName = ProjectName + ".Data.Agents";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSClassLibraryProject((SolutionFolder)dataFolder.Object,
                    Path.Combine(_solutionPath, dataFolder.Name, projName), projName);
                
                AddReferences(project, "System.Configuration", "System.ServiceModel",
                                        "System.Web", "System.Net.Http");
                AddReferences(project, GetProjects("Entities", "Framework"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        /// <summary>
        /// Creates the database project only. It adds no references and is not stored in _projects,
        /// so nothing created later references it.
        /// </summary>
        Project AddDBProject(Project dataFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Database";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSDatabaseProject((SolutionFolder)dataFolder.Object,
                    Path.Combine(_solutionPath, dataFolder.Name, projName), projName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        Project AddBCProject(Project bizFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Business";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSClassLibraryProject((SolutionFolder)bizFolder.Object,
                    Path.Combine(_solutionPath, bizFolder.Name, projName), projName);

                AddReferences(project, "System.Configuration", "System.Transactions");

                AddReferences(project, GetProjects("Entities", "Data", "Data.Agents", "Framework"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddWFAProject(Project bizFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Workflows.Activities";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                // The template path is relative to the IDE's ProjectTemplates folder.
                // GetTemplatePath replaces the {0} with the IDE locale ID.
                project = AddWFTemplate((SolutionFolder)bizFolder.Object,
                    Path.Combine(_solutionPath, bizFolder.Name, projName), projName,
                        @"CSharp\Workflow\{0}\ActivityLibrary2010\ActivityLibrary.vstemplate");

                AddReferences(project, "PresentationCore", "PresentationFramework", "System.Activities.Presentation", "WindowsBase");

                AddReferences(project, GetProjects("Entities", "Business"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddWFDProject(Project bizFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Workflows.Designers";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddWFTemplate((SolutionFolder)bizFolder.Object,
                    Path.Combine(_solutionPath, bizFolder.Name, projName), projName,
                        @"CSharp\Workflow\{0}\ActivityDesignerLibrary\ActivityDesignerLibrary.vstemplate");

                // The designer project's AssemblyName is set to ProjectName +
                // ".Workflows.Activities.VisualStudio.Design" instead of its project name.
                project.Properties.Item("AssemblyName").Value = ProjectName + ".Workflows.Activities.VisualStudio.Design";

                AddReferences(project, GetProjects("Entities", "Workflows.Activities"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddBWCProject(Project bizFolder)
        {
            Project project = null;
            // Uses the same activity library template as Workflows.Activities, but adds different
            // references.
            string projName = ProjectName + ".Workflows";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddWFTemplate((SolutionFolder)bizFolder.Object,
                    Path.Combine(_solutionPath, bizFolder.Name, projName), projName,
                        @"CSharp\Workflow\{0}\ActivityLibrary2010\ActivityLibrary.vstemplate");

                AddReferences(project, "System.Runtime.Serialization");

                AddReferences(project, GetProjects("Entities", "Business", "Workflows.Activities"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddSIProject(Project svcFolder)
        {
            Project project = null;
            // Service implementation library. It references Entities, Business and
            // Services.Contracts if they were created in this run.
            string projName = ProjectName + ".Services";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSClassLibraryProject((SolutionFolder)svcFolder.Object,
                    Path.Combine(_solutionPath, svcFolder.Name, projName), projName);

                AddReferences(project, "System.Configuration", "System.ServiceModel", "System.ServiceModel.Web");

                AddReferences(project, GetProjects("Entities", "Business", "Services.Contracts"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        Project AddSCProject(Project svcFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Services.Contracts";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSClassLibraryProject((SolutionFolder)svcFolder.Object,
                    Path.Combine(_solutionPath, svcFolder.Name, projName), projName);

                AddReferences(project, "System.Runtime.Serialization", "System.ServiceModel", "System.ServiceModel.Web");
                
                // A single Project argument binds to the params Project[] overload.
                AddReferences(project, GetProject("Entities"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        Project AddWebApiProject(Project svcFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Services.Http";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }
                
                project = AddVSClassLibraryProject((SolutionFolder)svcFolder.Object,
                    Path.Combine(_solutionPath, svcFolder.Name, projName), projName);

                AddReferences(project, "System.Net", "System.Net.Http", "System.Configuration");
                
                // Package-path references are added only when automatic NuGet is on and the Web
                // API install did not fail.
                if(_chooser.AutoNuGet && !_isWebApiNugetDown)
                {
                    AddWebApiReferences(project);
                }

                AddReferences(project, GetProjects("Business", "Entities", "Services.Contracts"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        Project AddHostWebProject(Project hostFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Hosts.Web";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                // The WebWithAPI template folder is used when Services.Http was chosen, otherwise
                // the Web folder. Both are read from the guidance package's BasePath under
                // Templates\ProjectTemplates.
                var templateName = HasProject("Services.Http") ? "WebWithAPI" : "Web";

                var exec = GetService<IExecutionService>() as GuidancePackage;
                string path = exec.BasePath;


                ((SolutionFolder)hostFolder.Object).AddFromTemplate(string.Format("{0}\\Templates\\ProjectTemplates\\{1}\\Web.vstemplate", path, templateName),
                    Path.Combine(_solutionPath, hostFolder.Name, projName), projName
                    );

                // Find the project that we just added
                project = Utility.FindProjectByName(_dte, projName);

                if (HasProject("Services.Http") && _chooser.AutoNuGet && !_isWebApiNugetDown)
                {
                    AddWebApiReferences(project);
                }

                // References every layer project stored so far. Suffixes for projects not created
                // in this run give null and are skipped.
                AddReferences(project, GetProjects("Data", "Data.Agents", "Business", "Entities", "Services", "Services.Contracts", "Services.Http", "Workflows", "Workflows.Activities", "Framework"));
                
                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        /// <summary>
        /// The version for the three WebApi DLL paths is read from the first
        /// Microsoft.AspNet.WebApi.* directory, and the Json path from the first Newtonsoft.Json.*
        /// directory. Both versions are written into the project's packages.config.
        /// </summary>
        void AddWebApiReferences(Project project)
        {
            string jsonVersion = GetPackageVersion("Newtonsoft.Json.*");
            string webApiVersion = GetPackageVersion("Microsoft.AspNet.WebApi.*");

            AddReferences(project, Path.Combine(_solutionPath, string.Format("packages\\Newtonsoft.Json.{0}\\lib\\net40\\Newtonsoft.Json.dll", jsonVersion)),
                                    Path.Combine(_solutionPath, string.Format("packages\\Microsoft.AspNet.WebApi.Client.{0}\\lib\\net45\\System.Net.Http.Formatting.dll", webApiVersion)),
                                    Path.Combine(_solutionPath, string.Format("packages\\Microsoft.AspNet.WebApi.Core.{0}\\lib\\net45\\System.Web.Http.dll", webApiVersion)),
                                    Path.Combine(_solutionPath, string.Format("packages\\Microsoft.AspNet.WebApi.WebHost.{0}\\lib\\net45\\System.Web.Http.WebHost.dll", webApiVersion)));

            // AddFile overwrites any packages.config already in the project directory.
            AddFile(project, "packages.config", Resources.WebApiPackageConfig.Replace(WEBAPI_VERSION_TOKEN, webApiVersion).Replace(JSON_VERSION_TOKEN, jsonVersion));
        }

        /// <summary>
        /// Returns an empty string when no directory matches, which leaves a path like
        /// packages\Newtonsoft.Json.\lib\... Directory.GetDirectories throws when the packages
        /// folder itself is absent, and the calling Add method's catch block handles that. A
        /// directory named "Newtonsoft.Json.6.0.4" yields "6.0.4".
        /// </summary>
        string GetPackageVersion(string pattern)
        {
            string version = string.Empty;
            string[] folders = Directory.GetDirectories(Path.Combine(_solutionPath, "packages"), pattern);

            if (folders != null && folders.Length > 0)
            {
                // The regex takes the first dotted number sequence in the folder's own name, so
                // the solution path around it is not read.
                version = Regex.Match(Path.GetFileName(folders[0]), @"\d+(\.\d+)+").Value;
            }

            return version;
        }

        /// <summary>
        /// Mirrors NuGetEntLibDaab. A failure sets _isWebApiNugetDown, shows a message, and lets
        /// the build-out continue.
        /// </summary>
        void NuGetAspNetWebApi()
        {
            _isWebApiNugetDown = false;
            try
            {
                InstallNuGetPackage("Microsoft.AspNet.WebApi");
            }
            catch
            {
                _isWebApiNugetDown = true;
                MessageBox.Show("Unable to install the Microsoft.AspNet.WebApi package from the NuGet Repository. " +
                "This could be caused by network connectivity issues. Please manually install the package from Visual Studio to the Hosts.Web and Services.Http projects.",
                    "Error Installing Web Api NuGet Package", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only the CLR controller type creates a class library here. The Services.Contracts
        /// reference is likewise added only for CLR.
        /// </summary>
        Project AddUIPCProject(Project uiFolder, ControllerClassTypes classType)
        {
            Project project = null;
            string projName = ProjectName + ".UI.Process";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                string path = Path.Combine(_solutionPath, uiFolder.Name, projName);

                switch (classType)
                {
                    case ControllerClassTypes.CLR:
                        {
                            project = AddVSClassLibraryProject((SolutionFolder)uiFolder.Object, path, projName);
                        }
               
                         break;
                    case ControllerClassTypes.WindowsPhone:
                        break;
                }

                AddReferences(project, "System.Runtime.Serialization", "System.ServiceModel");
                AddReferences(project, GetProject("Entities"));

                if (classType == ControllerClassTypes.CLR)
                {
                    AddReferences(project, GetProject("Services.Contracts"));
                }

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return project;
        }

        /// <summary>
        /// Creates a WinForms or WPF shell from the named template, with the same output path as
        /// the class libraries. It is not stored in _projects, so no later project references it.
        /// </summary>
        Project AddUINonWebProject(Project uiFolder, string suffix, string template)
        {
            Project project = null;
            string projName = ProjectName + suffix;

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddFromTemplate(template, "CSharp", (SolutionFolder)uiFolder.Object,
                    Path.Combine(_solutionPath, uiFolder.Name, projName), projName);

                // ConfigurationManager.Item(1, "") and Item(2, "") are the first two
                // configurations. The project sits at solution\Folder\Project, so "..\..\bin"
                // resolves to solution\bin and all projects share one output folder.
                project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
                project.ConfigurationManager.Item(2, "").Properties.Item("OutputPath").Value = @"..\..\bin";

                AddReferences(project, GetProjects("Entities", "UI.Process"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        /// <summary>
        /// For framework 4.5.1 or 4.6, AddVSWebProject uses the installed WebTemplate45 template.
        /// Other versions use the named ASP.NET template.
        /// </summary>
        Project AddUIWebProject(Project uiFolder)
        {
            Project project = null;
            string projName = ProjectName + ".UI.Web";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSWebProject((SolutionFolder)uiFolder.Object,
                    Path.Combine(_solutionPath, uiFolder.Name, projName), projName);

                AddReferences(project, GetProjects("Entities", "UI.Process"));

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                // An exception whose HResult equals E_USER_CANCEL is swallowed without a message,
                // and the method returns whatever project was assigned.
                if (ex.HResult != E_USER_CANCEL)
                {
                    MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return project;
        }

        /// <summary>
        /// isPortable selects the portable class library template, whose target moniker comes from
        /// AddFromTemplateForPortable.
        /// </summary>
        Project AddEntityProject(Project sharedFolder, bool isPortable)
        {
            Project project = null;
            string projName = ProjectName + ".Entities";
            string path = Path.Combine(_solutionPath, sharedFolder.Name, projName);

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }
                
                if (isPortable)
                {
                    project = AddVSPortableClassLibraryProject((SolutionFolder)sharedFolder.Object, path, projName);
                }
                else
                {
                    project = AddVSClassLibraryProject((SolutionFolder)sharedFolder.Object, path, projName);
                }

                AddReferences(project, "System.Runtime.Serialization", "System.ComponentModel.DataAnnotations");

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        Project AddFXProject(Project sharedFolder)
        {
            Project project = null;
            // Only a System.Configuration reference is added. Framework is created before
            // Entities, and other layers reference it.
            string projName = ProjectName + ".Framework";
            string path = Path.Combine(_solutionPath, sharedFolder.Name, projName);

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddVSClassLibraryProject((SolutionFolder)sharedFolder.Object, path, projName);

                AddReferences(project, "System.Configuration");

                _projects[projName] = project;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }


        /// <summary>
        /// Created from the named template in the "Modeling" language. It adds no references and is
        /// not stored in _projects.
        /// </summary>
        Project AddModelProject(Project arcFolder)
        {
            Project project = null;
            string projName = ProjectName + ".Modeling";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

                project = AddFromTemplate("Modeling Project", "Modeling", (SolutionFolder)arcFolder.Object,
                    Path.Combine(_solutionPath,  arcFolder.Name, projName), projName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            return project;
        }

        /// <summary>
        /// Created from the guidance package's Cloud template. The method then gives the cloud
        /// project references to the UI.Web and Hosts.Web projects found by name in the solution,
        /// including ones that existed before this run.
        /// </summary>
        Project AddAzureProject(Project cloudFolder)
        {
            Project project = null;
            string projName = ProjectName + ".CloudService";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);
            
            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return null;
                }

               var exec = GetService<IExecutionService>() as GuidancePackage;
                string path = exec.BasePath;

                ((SolutionFolder)cloudFolder.Object).AddFromTemplate(path + "\\Templates\\ProjectTemplates\\Cloud\\CloudService.vstemplate",
                        Path.Combine(_solutionPath, cloudFolder.Name, projName), projName
                    );

                // Find the project that we just added
                project = Utility.FindProjectByName(_dte, projName);

                var webProject = Utility.FindProjectByName(_dte, ProjectName + ".UI.Web");

                var hostsProject = Utility.FindProjectByName(_dte, ProjectName + ".Hosts.Web");

                // Add references if exists
                if (project != null)
                {
                    Trace.Write("Configuring Cloud projects ... ", TRACE_CATEGORY);

                    // Only the first project item whose Object is a References collection gets the
                    // references. The loop stops after handling it, whichever projects were found.
                    foreach (ProjectItem item in project.ProjectItems)
                    {
                        VSLangProj.References references = item.Object as VSLangProj.References;
                        if (references != null)
                        {
                            if (webProject != null)
                                references.AddProject(webProject);

                            // With no Hosts.Web project, the loop stops right after the optional
                            // UI.Web reference.
                            if (hostsProject == null) break;

                            references.AddProject(hostsProject);

                            break;

                        }
                    }

                    Trace.WriteLine("done.", TRACE_CATEGORY);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return project;
        }

        /// <summary>
        /// Installs the package from the public NuGet feed into the solution's packages folder,
        /// where GetPackageVersion later looks for it. Any failure propagates to the NuGet* caller,
        /// which sets its flag.
        /// </summary>
        void InstallNuGetPackage(string packageID)
        {
            var repo = PackageRepositoryFactory.Default.CreateRepository("https://packages.nuget.org/api/v2");
            string installPath = Path.Combine(_solutionPath, "packages");
            PackageManager manager = new PackageManager(repo, installPath);

            manager.InstallPackage(packageID);
        }

        /// <summary>
        /// Writes the content with a trailing newline to the project's own directory, replacing any
        /// existing file, and then adds that file to the project.
        /// </summary>
        private static void AddFile(EnvDTE.Project project, string fileName, string content)
        {
            string path = Path.Combine(Path.GetDirectoryName(project.FullName), fileName);
            using (var writer = new StreamWriter(path, false))
            { writer.WriteLine(content); }

            project.ProjectItems.AddFromFile(path);
        }

        void AddTestProject(Project testFolder)
        {
            // Creates the test project and references Entities and Business. It is not stored in
            // _projects.
            string projName = ProjectName + ".Test";

            Trace.WriteLine(string.Format("Unfolding {0} ... ", projName), TRACE_CATEGORY);

            try
            {
                if (Utility.FindProjectByName(_dte, projName) != null)
                {
                    Trace.WriteLine(string.Format("Skipping the creation of '{0}' because it already exist. ", projName), TRACE_CATEGORY);
                    return;
                }

                Project project = AddVSTestProject((SolutionFolder)testFolder.Object,
                    Path.Combine(_solutionPath, testFolder.Name, projName), projName);

                AddReferences(project, GetProjects("Entities", "Business"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("An error occured while unfolding the project {0}.\n\nThe following exception has been thrown:\n{1}\n\nStackTrace:{2}",
                    projName, ex.Message, ex.StackTrace), "Unfold Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the test settings template to a ".bak" file under Tests\Solution Items. It adds
        /// that file to the first item of the first solution-level project whose name contains
        /// "TEST" in any case. It takes the last item as the new file and saves it under the real
        /// name. It closes the editor without saving and deletes the temporary file. Any failure is
        /// shown in a message box.
        /// </summary>
        void AddSettingsFile(string path)
        {
            try
            {
                string testSettingsPath = Path.Combine(path, @"Tests\Solution Items", "local.testsettings");
                string tempPath = testSettingsPath + ".bak";

                using (StreamWriter writer = new StreamWriter(tempPath, false))
                {
                    writer.WriteLine((new TestSettingTemplate()).TransformText());
                }
                ProjectItem solutionFolder = _dte.Solution.Projects.Cast<Project>().FirstOrDefault(f => f.Name.ToUpper().Contains("TEST")).ProjectItems.Item(1);
                solutionFolder.SubProject.ProjectItems.AddFromFile(tempPath);
                ProjectItem item = solutionFolder.SubProject.ProjectItems.Item(solutionFolder.SubProject.ProjectItems.Count);

                Window theWindow = item.Open(EnvDTE.Constants.vsViewKindPrimary);
                item.SaveAs(testSettingsPath);
                theWindow.Visible = false;
                theWindow.Close(vsSaveChanges.vsSaveChangesNo);

                File.Delete(tempPath);

            }
            catch (Exception ex)
            {
                MessageBox.Show("An error has occurred while attempting to add testsettings file. \n\nError:" + ex.Message,
                    "Error creating Test Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // VS Project Template Helpers

        Project AddVSClassLibraryProject(SolutionFolder folder, string path, string projectName)
        {
            // Creates a C# class library and points both configurations at the shared bin folder.
            // The first project item is deleted only when there is more than one, and three
            // default references are removed. A reference that is not present is traced, not
            // thrown.
            Project project = AddFromTemplate("Class Library", "CSharp", folder, path, projectName);
            project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            project.ConfigurationManager.Item(2, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            if (project.ProjectItems.Count > 1)
            {
                project.ProjectItems.Item(1).Delete();
            }

            // clean up references
            var references = ((VSLangProj.VSProject)project.Object).References;
            RemoveReference(references, "System.Data");
            RemoveReference(references, "System.Data.DataSetExtensions");
            RemoveReference(references, "System.Xml.Linq");

            

            return project;
        }

        Project AddSilverlightClassLibraryProject(SolutionFolder folder, string path, string projectName)
        {
            // Same output-path setup as the class library. The first item is deleted with no count
            // check.
            Project project = AddFromTemplate("Silverlight Class Library", "CSharp", folder, path, projectName);
            project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            project.ConfigurationManager.Item(2, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            project.ProjectItems.Item(1).Delete();
            return project;
        }

        Project AddVSPortableClassLibraryProject(SolutionFolder folder, string path, string projectName)
        {
            // Uses the portable template path, which sets a target framework moniker instead of a
            // framework version. The first item is deleted with no count check.
            Project project = AddFromTemplateForPortable("Portable Class Library", "CSharp", folder, path, projectName);
            project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            project.ConfigurationManager.Item(2, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            project.ProjectItems.Item(1).Delete();
            return project;
        }
      

        Project AddVSWebProject(SolutionFolder folder, string path, string projectName)
        {
            // The string comparison is exact, so only "4.5.1" and "4.6" take the installed
            // WebTemplate45 path.
            if (_targetFramework == "4.5.1" || _targetFramework == "4.6")
            {
                return AddVSWeb45Project(folder, path, projectName);
            }

            return AddFromTemplate("ASP.NET Web Application", "CSharp", folder, path, projectName);
        }

        Project AddVSWeb45Project(SolutionFolder folder, string path, string projectName)
        {
            return AddTemplate(
                            folder,
                            path,
                            projectName,
                            @"CSharp\Web\{0}\WebTemplate45\WebTemplate.vstemplate");
        }

       
        Project AddVSDatabaseProject(SolutionFolder folder, string path, string projectName)
        {
            return AddFromTemplate("SQL Server Database Project", "Database", folder, path, projectName);
        }



        Project AddVSTestProject(SolutionFolder folder, string path, string projectName)
        {
            // Deletes the second item of the new test project, not the first as the library
            // helpers do.
            Project project = AddFromTemplate("UnitTestProject", "CSharp", folder, path, projectName);
            project.ProjectItems.Item(2).Delete();

            return project;
        }

        Project AddWFTemplate(SolutionFolder folder, string path, string projectName, string template)
        {
            // The path is resolved under the IDE's install folder, not from
            // Solution4.GetProjectTemplate. With target "4.5", the string passed on is
            // "...ActivityLibrary.vstemplate|$targetframeworkversion$=4.5".
            string vstemplatePath = GetTemplatePath(template);
            folder.AddFromTemplate(string.Format("{0}|$targetframeworkversion$={1}", vstemplatePath, _targetFramework), path, projectName);
            Project result = Utility.FindProjectByName(_dte, projectName);

            // Deletes the template's first item and sets the shared bin output for both
            // configurations, as the class library helper does.
            result.ProjectItems.Item(1).Delete();
            result.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            result.ConfigurationManager.Item(2, "").Properties.Item("OutputPath").Value = @"..\..\bin";

            return result;
        }

        Project AddFromTemplate(string templateName, string language, SolutionFolder folder, string path, string projectName)
        {
            Solution4 solution = (Solution4)_dte.Solution;
            // The template is found by its display name and language. The
            // "|$targetframeworkversion$=" suffix passes the chosen framework as a template
            // parameter. The new project is then looked up by name with Utility.FindProjectByName.
            string template = solution.GetProjectTemplate(templateName, language);
            folder.AddFromTemplate(string.Format("{0}|$targetframeworkversion$={1}", template, _targetFramework), path, projectName);
            return Utility.FindProjectByName(_dte, projectName);
        }

        Project AddTemplate(
           SolutionFolder folder,
           string path,
           string projectName,
           string template)
        {
            // Same as AddFromTemplate, but the template file path is built by GetTemplatePath.
            string vstemplatePath = GetTemplatePath(template);
            folder.AddFromTemplate(
                string.Format("{0}|$targetframeworkversion$={1}", vstemplatePath, _targetFramework), path, projectName);
            return Utility.FindProjectByName(_dte, projectName);
        }

        Project AddFromTemplateForPortable(string templateName, string language, SolutionFolder folder, string path, string projectName)
        {
            Solution4 solution = (Solution4)_dte.Solution;
            string template = solution.GetProjectTemplate(templateName, language);
           

            // Maps the chosen target framework to a portable profile number.
            string version = string.Empty;
            // Any framework value not listed here leaves version empty, so the moniker ends in
            // "Profile" with no number after it.
            switch (_targetFramework)
            {
                case "4.0":
                    version = "3";
                    break;
                case "4.5":
                    version = "23";
                    break;
                case "4.5.1":
                case "4.6":
                    version = "23";
                    break;
               
            }

            folder.AddFromTemplate(
                string.Format("{0}|$targetframeworkmoniker$=.NETPortable, Version=v4.0, Profile=Profile{1}", template, version), path, projectName);

            return Utility.FindProjectByName(_dte, projectName);
        }

        string GetTemplatePath(string template)
        {
            // FullName is the path to devenv.exe. Everything from "\devenv.exe" on is cut off, and
            // "\ProjectTemplates\" plus the formatted template is appended. With FullName
            // "X\IDE\devenv.exe" and locale 1033, "CSharp\Workflow\{0}\..." becomes
            // "X\IDE\ProjectTemplates\CSharp\Workflow\1033\...". If "\devenv.exe" is not found,
            // FullName is returned unchanged.
            string dteFullName = _dte.FullName;
            int length = dteFullName.IndexOf(@"\devenv.exe");

            if (length > 0)
            {
                int locale = _dte.LocaleID;

                // A LocaleID of zero or less falls back to 1033, so the {0} slot is always filled
                // with a number.
                if (locale <= 0) locale = 1033;

                template = string.Format(template, locale);
                dteFullName = dteFullName.Remove(length);
                dteFullName = dteFullName + @"\ProjectTemplates\" + template;
            }

            return dteFullName;
        }

        // Helpers for managing project references

        void AddReferences(Project project, params Project[] references)
        {
            // Used with the arrays from GetProjects. Null entries pass through to AddReference,
            // which skips them.
            foreach (Project reference in references)
            {
                AddReference(project, reference);
            }
        }

        void AddReference(Project project, Project reference)
        {
            // Skips quietly when either the project or the reference is null. This is what allows
            // missing layers and failed creations to pass through the Add methods.
            if (project != null && reference != null)
            {
                var references = ((VSLangProj.VSProject)project.Object).References;

                references.AddProject(reference);
            }
        }

        /// <summary>
        /// Casts project.Object to VSProject before the loop, so the project must not be null.
        /// </summary>
        void AddReferences(Project project, params string[] refNames)
        {
            var references = ((VSLangProj.VSProject)project.Object).References;

            foreach (string refName in refNames)
            {
                AddReference(references, refName);
            }
        }

        /// <summary>
        /// A reference that cannot be added is traced and skipped, so one missing assembly does not
        /// stop creating the project.
        /// </summary>
        void AddReference(VSLangProj.References references, string refName)
        {
            try
            {
                references.Add(refName);
            }
            catch
            {
                Trace.WriteLine(string.Format("Assembly or reference {0} is not found on this system.", refName), TRACE_CATEGORY);
            }
        }

        /// <summary>
        /// References.Item throws when the name is absent, and that case is only traced. Removing a
        /// default reference the template did not include is therefore harmless.
        /// </summary>
        void RemoveReference(VSLangProj.References references, string refName)
        {
            try
            {
                references.Item(refName).Remove();
            }
            catch
            {
                Trace.WriteLine(string.Format("Assembly or reference {0} is not found on this system.", refName), TRACE_CATEGORY);
            }

        }

        #endregion

        #region Undo

        /// <summary>
        /// Override this method to implement the undo logic, allowing to return the system to a state before Execute was called. 
        /// If your action can't support undo operations, don't override this method.
        /// </summary>
        /// <remarks>The default behavior is to do nothing</remarks>
        public override void Undo()
        {
        }

        #endregion
    }

    
}
