/*
 * Runs a code-generator dialog chosen by CodeGenName against the current Visual Studio project and
 * adds the files it produces to the solution through the DTE automation model. Execute first calls
 * GetCodeGenerator, which builds the generator form, sets its output folder and target framework,
 * and stores its generated-file dictionaries in the list fields. Once the dialog is confirmed, a
 * Handle method or WriteFiles sends each dictionary to a matching sibling project or folder.
 * Config fragments are merged into existing web.config or app.config files with LINQ to XML,
 * section by section, matching elements on a key attribute. Each file reaches the project by being
 * written to a temporary file and added with AddFromTemplate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using EnvDTE;
using EnvDTE80;
using WELRETRO.Newton.Momentum;
using WELRETRO.Newton.Velocity;
using WELRETRO.Newton.Relativity;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Library;
using WELRETRO.Newton.Vector;
using System.Configuration;
using System.Xml.Linq;
using CodeGenerator.Framework;

namespace WELRETRO.Actions
{
    /// <summary>
    /// Recipe action whose instance fields carry state between calls: _dte is set at the start of
    /// Execute and used by every project lookup, and the list fields are filled by GetCodeGenerator
    /// and read later by the Handle methods, so GetCodeGenerator must run before any of them.
    /// </summary>
    [ServiceDependency(typeof(DTE))]
    public class LaunchCodeGenAction : Microsoft.Practices.RecipeFramework.Action
    {
        /// <summary>
        /// Solution prefix taken from the project name by SetRootNamespace; it stays empty, or
        /// keeps its earlier value, when the suffix is not found.
        /// </summary>
        private string _rootNamespace = string.Empty;
        /// <summary>
        /// Copied from the generator's KeepFilesOpen after the dialog closes; WriteFile reads it to
        /// decide whether to open each added file.
        /// </summary>
        private bool _remainOpen;
        /// <summary>
        /// Holds either the Project or the ProjectItem selected in Solution Explorer, or null when
        /// nothing is selected; WriteFiles and the Handle methods write relative to it.
        /// </summary>
        private object _selectedItem;

        private DTE _dte;
        /// <summary>
        /// Filled only by the Vector generator with its config fragments; HandleVector passes it to
        /// WriteServiceConfig.
        /// </summary>
        private Dictionary<string, string> _configList;
        /// <summary>
        /// Main output of the generator, file name to file content; for Vector it holds the
        /// workflow files rather than GeneratedFiles.
        /// </summary>
        private Dictionary<string, string> _contentList;
        /// <summary>
        /// Second output whose meaning depends on the generator: contracts for Velocity, request
        /// wrappers for Relativity, activity files for Vector.
        /// </summary>
        private Dictionary<string, string> _secondList;
        /// <summary>
        /// Third output: config for Velocity, response wrappers for Relativity, designer files for
        /// Vector.
        /// </summary>
        private Dictionary<string, string> _thirdList;

        /// <summary>
        /// Static, so the value kept after an Inertia or Momentum run is passed to the constructor
        /// of the next Inertia or Momentum form on a later execution.
        /// </summary>
        public static string ConnectionString { get; set; }
        public static string Database { get; set; }

        [Input(Required = true)]
        public Project Project { get; set; }

        [Input(Required = true)]
        public string CodeGenName { get; set; }

        [Input]
        public bool Open { get; set; }

        [Output]
        public ProjectItem ProjectItem { get; set; }


        /// <summary>
        /// Shows the generator dialog, writes its output, then runs the generator-specific
        /// follow-ups (saved connection details, config entry, rebuild, service reference dialog);
        /// any exception is caught and shown in a message box instead of propagating.
        /// </summary>
        public override void Execute()
        {
            _dte = GetService<DTE>(true);

            try
            {
                // Must run before the list fields are used: it creates the form and fills
                // _contentList and the other dictionaries. A null form, as for an unknown
                // CodeGenName, ends the action after the error already shown.
                Form codeGenForm = GetCodeGenerator();

                if (codeGenForm == null)
                    return;

                if (_dte.SelectedItems.Count > 0)
                {
                    // Prefers the selected Project; when the selection is an item inside a
                    // project, Project is null and the ProjectItem is taken instead.
                    _selectedItem = _dte.SelectedItems.Item(1).Project;

                    if (_selectedItem == null)
                        _selectedItem = _dte.SelectedItems.Item(1).ProjectItem;
                }

                IUIService uiService = GetService<IUIService>(true);

                // Cancel leaves the solution untouched; nothing has been written at this point.
                if (codeGenForm.ShowDialog(uiService.GetDialogOwnerWindow()) == DialogResult.Cancel)
                    return;

                CodeGenerator.Framework.ICodeGenerator generator = codeGenForm as CodeGenerator.Framework.ICodeGenerator;

                // Read only after the dialog closes, so it reflects the user's choice in the form.
                _remainOpen = generator.KeepFilesOpen;

                // Generators with several outputs route each dictionary to its own project or
                // folder; all others write _contentList next to the selected project or item.
                if (CodeGenName == "Velocity")
                    HandleVelocity(_contentList, _secondList, _thirdList);
                else if (CodeGenName == "Relativity")
                    HandleRelativity(_contentList, _secondList, _thirdList);
                else if (CodeGenName == "Vector")
                    HandleVector(_contentList, _secondList, _thirdList, _configList);
                else
                    WriteFiles(_selectedItem, _contentList);

                // Saves the connection details the form ended with into the static properties, so
                // the next run of these generators starts from them.
                if (CodeGenName == "Inertia")
                {
                    ConnectionString = Newton.Inertia.Inertia.ConnectionString;
                    Database = Newton.Inertia.Inertia.Database;
                }
                else if (CodeGenName == "Momentum")
                {
                    ConnectionString = Momentum.ConnectionString;
                    Database = Momentum.Database;
                    string connectionName = ((Momentum)codeGenForm).ConnectionName;

                    if (((Momentum)codeGenForm).AddConfig)
                    {
                        // Puts the database name straight after the empty catalog key and strips
                        // single quotes, e.g. Data Source=s;Initial Catalog=; with Database Db
                        // becomes Data Source=s;Initial Catalog=Db;.
                        string config = ConnectionString.Replace("Initial Catalog=", "Initial Catalog=" + Database).Replace("'", string.Empty);
                            
                        config = string.Format("<configuration><connectionStrings><add name=\"{0}\" connectionString=\"{1}\" providerName=\"System.Data.SqlClient\" /></connectionStrings></configuration>", connectionName, config);

                        // The entry goes to the web host of the same solution: Shop.Data becomes
                        // Shop.Hosts.Web, with the .DATA part found case-insensitively; a name
                        // without it is used unchanged.
                        string proj = Project.Name;

                        if (Project.Name.ToUpper().Contains(".DATA"))
                            proj = Project.Name.Remove(Project.Name.ToUpper().LastIndexOf(".DATA")) + ".Hosts.Web";

                        AddConnectionStringToConfig(config, proj, true);
                    }
                }

                // Runs after all files are written so the rebuild includes them.
                if (generator.RebuildProject)
                    _dte.ExecuteCommand("Build.RebuildSelection", "");

                if (CodeGenName == "Impulse")
                {
                    // Opens the Add Service Reference dialog only when the form asks for it and
                    // the project name ends with UI.Process.
                    if(((WELRETRO.Newton.Impulse.Impulse)codeGenForm).LaunchSvcRefDialog && Project.Name.EndsWith("UI.Process"))
                        _dte.ExecuteCommand("Project.AddServiceReference", "");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error has occured while generating code. Details of exception: \n\n" + ex.Message,
                    "Code Generator Launcher", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Velocity output: services, contracts and config. For a project named Shop.Services the
        /// prefix is Shop and files go to Shop.Services and Shop.Services.Contracts; when an item
        /// is selected they go into a folder of that name in each project; without .Services in the
        /// name both sets go to Services and Contracts folders of the current project.
        /// </summary>
        private void HandleVelocity(
            Dictionary<string, string> contentList,
            Dictionary<string, string> contractList,
            Dictionary<string, string> configList)
        {
            int pos = Project.Name.LastIndexOf(".Services");
            string nameSpace = Project.Name;

            if (pos >= 0)
            {
                nameSpace = Project.Name.Remove(pos);
                // A selection that is neither a Project nor a ProjectItem, such as none at all,
                // writes no files here but the config step below still runs.
                if (_selectedItem is Project)
                {
                    WriteToProject(nameSpace + ".Services", contentList);
                    WriteToProject(nameSpace + ".Services.Contracts", contractList);
                }
                else if (_selectedItem is ProjectItem)
                {
                    ProjectItem item = _selectedItem as ProjectItem;

                    WriteToFolder(nameSpace + ".Services", item.Name, contentList);
                    WriteToFolder(nameSpace + ".Services.Contracts", item.Name, contractList);
                }
            }
            else
            {
                WriteToFolder(nameSpace, "Services", contentList);
                WriteToFolder(nameSpace, "Contracts", contractList);
            }

            // Host projects for the config are found from the same prefix, e.g. Shop.Hosts.Web.
            WriteServiceConfig(nameSpace, configList);
        }

        /// <summary>
        /// Relativity output: HTTP services plus request and response wrappers. With a
        /// .Services.Http project, services go into the selected project itself or a folder named
        /// like the selected item, and wrappers always go to Requests and Responses folders of the
        /// matching .Services.Contracts project.
        /// </summary>
        private void HandleRelativity(
            Dictionary<string, string> contentList,
            Dictionary<string, string> requestWrappers,
            Dictionary<string, string> responseWrappers)
        {
            int pos = Project.Name.LastIndexOf(".Services.Http");
            string nameSpace = Project.Name;

            if (pos >= 0)
            {
                nameSpace = Project.Name.Remove(pos);
                if (_selectedItem is Project)
                {
                    WriteFiles(_selectedItem, _contentList);

                    WriteToFolder(nameSpace + ".Services.Contracts", "Requests", requestWrappers);
                    WriteToFolder(nameSpace + ".Services.Contracts", "Responses", responseWrappers);
                    return;
                }
                else if (_selectedItem is ProjectItem)
                {
                    ProjectItem item = _selectedItem as ProjectItem;

                    WriteToFolder(nameSpace + ".Services.Http", item.Name, contentList);
                    WriteToFolder(nameSpace + ".Services.Contracts", "Requests", requestWrappers);
                    WriteToFolder(nameSpace + ".Services.Contracts", "Responses", responseWrappers);
                    return;
                }
            }
            else
            {
                // Project name lacks .Services.Http, so all three sets become folders of the
                // current project.
                WriteToFolder(nameSpace, "HttpServices", contentList);
                WriteToFolder(nameSpace, "Requests", requestWrappers);
                WriteToFolder(nameSpace, "Responses", responseWrappers);
            }
        }

        /// <summary>
        /// Merges the generated fragments keyed web.config and app.config into the host projects
        /// named from projectName; a null or empty dictionary does nothing.
        /// </summary>
        private void WriteServiceConfig(string projectName, Dictionary<string, string> configList)
        {
            if (configList != null && configList.Keys.Count > 0)
            {
                string config = string.Empty;
                if (configList.ContainsKey("web.config"))
                {
                    config = configList["web.config"];
                    UpdateConfigFile("Web.config", config, projectName + ".Hosts.Web", true);
                }

                if (configList.ContainsKey("app.config"))
                {
                    config = configList["app.config"];
                    // The same app.config fragment goes to both the console and Windows hosts;
                    // when either host is missing UpdateConfigFile falls back to the current
                    // project, so both calls may merge into the same file.
                    UpdateConfigFile("App.config", config, projectName + ".Hosts.ConsoleHost", false);
                    UpdateConfigFile("App.config", config, projectName + ".Hosts.Windows", false);
                }
            }
        }

        /// <summary>
        /// Vector output: workflows, activities and designers, laid out like HandleVelocity but
        /// keyed on .Workflows, e.g. Shop.Workflows also writes to Shop.Workflows.Activities and
        /// Shop.Workflows.Designers, followed by the config merge.
        /// </summary>
        private void HandleVector(
            Dictionary<string, string> xamlList, 
            Dictionary<string, string> activityList, 
            Dictionary<string, string> designerList,
            Dictionary<string, string> configList)
        {
            int pos = Project.Name.LastIndexOf(".Workflows");
            string nameSpace = Project.Name;

            if (pos >= 0)
            {
                nameSpace = Project.Name.Remove(pos);
                if (_selectedItem is Project)
                {
                    WriteToProject(nameSpace + ".Workflows", xamlList);
                    WriteToProject(nameSpace + ".Workflows.Activities", activityList);
                    WriteToProject(nameSpace + ".Workflows.Designers", designerList);
                }
                else if (_selectedItem is ProjectItem)
                {
                    ProjectItem item = _selectedItem as ProjectItem;

                    WriteToFolder(nameSpace + ".Workflows", item.Name, xamlList);
                    WriteToFolder(nameSpace + ".Workflows.Activities", item.Name, activityList);
                    WriteToFolder(nameSpace + ".Workflows.Designers", item.Name, designerList);
                }
            }
            else
            {
                WriteToFolder(nameSpace, "Workflows", xamlList);
                WriteToFolder(nameSpace, "Activities", activityList);
                WriteToFolder(nameSpace, "Designers", designerList);
            }

            WriteServiceConfig(nameSpace, configList);
        }

        /// <summary>
        /// Writes into the root of the named project; when no project has that name nothing is
        /// written and no error is raised.
        /// </summary>
        private void WriteToProject(string projectName, Dictionary<string, string> content)
        {
            Project project = Utility.FindProjectByName(_dte, projectName);

            if (project != null)
                WriteFiles(project, content);
        }

        /// <summary>
        /// Writes into a top-level folder of the named project, creating it if needed; if the
        /// folder still cannot be found after adding it, the files go to the project root. An
        /// unknown project name writes nothing.
        /// </summary>
        private void WriteToFolder(string projectName, string folderName, Dictionary<string, string> content)
        {
            Project project = Utility.FindProjectByName(_dte, projectName);

            if (project != null)
            {
                ProjectItem folder = DteHelper.FindItemByName(project.ProjectItems, folderName, true);

                if (folder == null)
                {
                    project.ProjectItems.AddFolder(folderName, Constants.vsProjectItemKindPhysicalFolder);
                    folder = DteHelper.FindItemByName(project.ProjectItems, folderName, true);
                }

                if (folder != null)
                    WriteFiles(folder, content);
                else
                    WriteFiles(project, content);
            }
        }

        /// <summary>
        /// Builds the generator form for CodeGenName and prepares it: output path, generated-file
        /// dictionaries, generator-specific flags and the target framework of the project it writes
        /// to. Returns null after showing an error when the name is unknown.
        /// </summary>
        private Form GetCodeGenerator()
        {
            Solution solution = _dte.Solution;
            Form cgForm = null;
            string rootNamespace = string.Empty;
            string solutionFolder = solution.FullName;
            // Drops the solution file name to keep its folder, e.g. C:\src\Shop\Shop.sln gives
            // C:\src\Shop.
            solutionFolder = solutionFolder.Remove(solutionFolder.LastIndexOf("\\"));
            
            string projectFolder = string.Empty;
            // Uses the OutputPath of the project's first configuration; only a path starting with
            // bin\Debug or bin\Release, in any case, is taken relative to the project folder, any
            // other value is replaced by the solution's bin folder.
            projectFolder = Project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value.ToString();
            if (projectFolder.ToUpperInvariant().StartsWith(@"BIN\DEBUG") || projectFolder.ToUpperInvariant().StartsWith(@"BIN\RELEASE"))
               projectFolder = Path.Combine(Project.Properties.Item("FullPath").Value.ToString(), projectFolder);
            else
                projectFolder = solutionFolder + @"\bin";

            CodeGenerator.Framework.ICodeGenerator generator = null;

            switch (CodeGenName)
            {
                case "Inertia":
                    cgForm = new WELRETRO.Newton.Inertia.Inertia(Project.Name, solutionFolder, ConnectionString, Database);

                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;

                    rootNamespace = ".Entities";
                    break;
                case "Momentum":
                    cgForm = new Momentum(Project.Name, solutionFolder, ConnectionString, Database);

                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;

                    rootNamespace = ".Data";
                    // The base class and the config entry are generated together, and only when
                    // the project has no DataAccessComponent.cs yet.
                    bool addBase = !Utility.IsFileAvailable(Project, "DataAccessComponent.cs");
                    ((Momentum)cgForm).GenerateBaseClass = addBase;
                    ((Momentum)cgForm).AddConfig = addBase;
                    break;
                case "Motion":
                    cgForm = new WELRETRO.Newton.Motion.Motion(Project.Name, solutionFolder);

                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;
                    
                    rootNamespace = ".Business";
                    break;
                case "Vector":
                    cgForm = new Vector(Project.Name, solutionFolder);
                    
                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = ((Vector)cgForm).GeneratedWorkflowFiles;
                    _secondList = generator.GeneratedFiles;
                    _thirdList = ((Vector)cgForm).GeneratedDesignerFiles;
                    _configList = ((Vector)cgForm).GeneratedConfigFiles;
                    rootNamespace = ".Workflows";

                    // Called here so _rootNamespace is ready for the activity project lookup
                    // below, before the shared call after the switch.
                    SetRootNamespace(rootNamespace);
                    Project activityProj = Utility.FindProjectByName(_dte, this._rootNamespace + ".Workflows.Activities");
                    if (activityProj == null)
                        activityProj = Project;

                    ((Vector)cgForm).GenerateMessagingWrapperClass = !Utility.IsFileAvailable(activityProj, "MessagingWrapperActivity.cs");

                    break;
                case "Velocity":
                    cgForm = new WELRETRO.Newton.Velocity.Velocity(Project.Name, solutionFolder);
                    
                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;
                    _secondList = ((Velocity)cgForm).GeneratedContracts;
                    _thirdList = ((Velocity)cgForm).GeneratedConfig;
                    rootNamespace = ".Services";
                    break;
                case "Relativity":
                    cgForm = new Relativity(Project.Name, solutionFolder);
                    
                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;
                    _secondList = ((Relativity)cgForm).GeneratedRequestWrappers;
                    _thirdList = ((Relativity)cgForm).GeneratedResponseWrappers;
                    rootNamespace = ".Services.Http";
                    break;
                case "Impulse":
                    Project contractProj = null;
                    // Uses the first .UI, so Shop.UI.Process gives Shop and looks for
                    // Shop.Services.Contracts; finding it selects the Message controller type,
                    // otherwise WCF.
                    int pos = Project.Name.IndexOf(".UI");
                   
                    if (pos >= 0)
                    {
                        string rootNs = Project.Name.Remove(pos);
                        contractProj = Utility.FindProjectByName(_dte, rootNs + ".Services.Contracts");
                    }

                    WELRETRO.Newton.Impulse.ControllerType cType = contractProj == null ? WELRETRO.Newton.Impulse.ControllerType.WCF : WELRETRO.Newton.Impulse.ControllerType.Message;

                    cgForm = new WELRETRO.Newton.Impulse.Impulse(Project.Name, solutionFolder, cType);
                    
                    generator = cgForm as CodeGenerator.Framework.ICodeGenerator;
                    generator.OutputPath = projectFolder;
                    _contentList = generator.GeneratedFiles;
                    rootNamespace = ".UI.Process";
                    break;
                default:
                    // generator stays null on this path, so the framework step is skipped and the
                    // null form makes Execute stop.
                    CodeGenerator.Framework.FormUtils.ShowError(
                        GetService<IUIService>(true).GetDialogOwnerWindow(),
                        "No code generator was defined for the specified action.",
                        "Unrecognized Code Generator");
                    break;
            }

            if (generator != null)
            {
                // The suffix set in each case picks the project whose framework the generated code
                // targets, e.g. Shop.Data with .Data looks up Shop.Data; when no such project
                // exists the current project is used.
                SetRootNamespace(rootNamespace);

                Project targetProj = Utility.FindProjectByName(_dte, this._rootNamespace + rootNamespace);
                if (targetProj == null)
                    targetProj = Project;

                generator.TargetFramework = targetProj.Properties.Item("TargetFrameworkMoniker").Value.ToString();
            }

            return cgForm;
        }

        /// <summary>
        /// Takes everything before the last occurrence of suffix as the root namespace; returns
        /// that position, or -1 when the suffix is absent and _rootNamespace is left unchanged.
        /// </summary>
        private int SetRootNamespace(string suffix)
        {
            int pos = Project.Name.LastIndexOf(suffix);

            if (pos >= 0)
                _rootNamespace = Project.Name.Remove(pos);

            return pos;
        }

        /// <summary>
        /// Merges a generated config fragment into fileName of the host project, or into the
        /// current project when the host is not found. An existing file is merged and replaced; a
        /// missing one is created from the fragment as it stands.
        /// </summary>
        private void UpdateConfigFile(string fileName, string config, string hostProjectName, bool isWeb)
        {
            Project hostProj = Utility.FindProjectByName(_dte, hostProjectName);

            if (hostProj == null)
                hostProj = Project;

            string tempFile = Path.GetTempFileName();

            ProjectItem item = FindProjectItem(hostProj, fileName);

            if (item != null)
            {
                string currentConfig = System.IO.File.ReadAllText(item.get_FileNames(0));

                // Both documents are parsed before any change; the merge edits xCurrent in place
                // and that is what gets written back.
                var xUpdated = System.Xml.Linq.XDocument.Load(new StringReader(config));
                var xCurrent = System.Xml.Linq.XDocument.Load(new StringReader(currentConfig));

                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> origSection = null;
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> updateSection = null;

                //To handle the connectionStrings section (database connection strings).
                if (!UpdateSection("connectionStrings", xCurrent, xUpdated, out origSection, out updateSection))
                    UpdateSectionDetails(origSection, updateSection, "add", "name");

                //To handle the system.serviceModel section.
                if (!UpdateSection("system.serviceModel", xCurrent, xUpdated, out origSection, out updateSection))
                {
                    // Only web hosts take serviceActivations entries, which are matched on their
                    // service attribute rather than name.
                    if(isWeb)
                        UpdateSectionDetails(origSection, updateSection, "add", "service", 
                            new string[] { "serviceHostingEnvironment", "serviceActivations" });

                    // Each call merges one nested list inside system.serviceModel, matching
                    // entries by their name attribute, so an entry from the fragment replaces an
                    // existing one with the same name and new ones are appended.
                    UpdateSectionDetails(origSection, updateSection, "service", "name",
                        new string[] { "services" });

                    UpdateSectionDetails(origSection, updateSection, "trackingProfile", "name",
                        new string[] { "tracking", "profiles" });

                    UpdateSectionDetails(origSection, updateSection, "behavior", "name",
                        new string[] { "behaviors", "endpointBehaviors" });

                    UpdateSectionDetails(origSection, updateSection, "behavior", "name",
                        new string[] { "behaviors", "serviceBehaviors" });

                    UpdateSectionDetails(origSection, updateSection, "add", "name",
                        new string[] { "extensions", "behaviorExtensions" });

                    UpdateSectionDetails(origSection, updateSection, "binding", "name",
                        new string[] { "bindings", "basicHttpBinding" });

                    UpdateSectionDetails(origSection, updateSection, "binding", "name",
                        new string[] { "bindings", "wsHttpBinding" });
                    
                    UpdateSectionDetails(origSection, updateSection, "binding", "name",
                        new string[] { "bindings", "ws2007HttpBinding" });

                    UpdateSectionDetails(origSection, updateSection, "binding", "name",
                        new string[] { "bindings", "webHttpBinding" });

                    UpdateSectionDetails(origSection, updateSection, "binding", "name",
                        new string[] { "bindings", "netHttpBinding" });
                }

                // The old item is deleted before the merged text is added under the same name;
                // otherwise the add would collide with the existing file.
                item.Delete();
                WriteFile(hostProj, tempFile, xCurrent.Document.ToString(), fileName);
            }
            else
            {
                WriteFile(hostProj, tempFile, config, fileName);
            }

            // The temp file is only a source for AddFromTemplate and is removed once the file has
            // been added.
            File.Delete(tempFile);
        }

        /// <summary>
        /// Merges only the connectionStrings section into the host's web.config or app.config. A
        /// host without that file starts from the ConfigTemplate resource, so the result is a full
        /// config file rather than the bare fragment.
        /// </summary>
        private void AddConnectionStringToConfig(string config, string hostProjectName, bool isWeb)
        {
            Project hostProj = Utility.FindProjectByName(_dte, hostProjectName);

            if (hostProj == null)
                hostProj = Project;

            String fileName = isWeb ? "web.config" : "app.config";

            if (hostProj != null)
            {
                string tempFile = Path.GetTempFileName();

                ProjectItem item = FindProjectItem(hostProj, fileName);

                string currentConfig = string.Empty;

                if (item == null)
                    currentConfig = Properties.Resources.ConfigTemplate;
                else
                    currentConfig = System.IO.File.ReadAllText(item.get_FileNames(0));

                var xUpdated = System.Xml.Linq.XDocument.Load(new StringReader(config));
                var xCurrent = System.Xml.Linq.XDocument.Load(new StringReader(currentConfig));

                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> origSection = null;
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> updateSection = null;

                if (!UpdateSection("connectionStrings", xCurrent, xUpdated, out origSection, out updateSection))
                    UpdateSectionDetails(origSection, updateSection, "add", "name");

                if(item != null)
                    item.Delete();

                WriteFile(hostProj, tempFile, xCurrent.Document.ToString(), fileName);
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Returns true when current had no section of that name; the new section is then appended
        /// to current's root whole, and the caller skips the detailed merge. When both documents
        /// lack it, nothing is added.
        /// </summary>
        private bool UpdateSection(
            string sectionName,
            System.Xml.Linq.XDocument current,
            System.Xml.Linq.XDocument updated,
            out System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> currentSection,
            out System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> newSection)
        {
            bool retVal = false;

            currentSection = current.Root.Elements(sectionName);
            newSection = updated.Root.Elements(sectionName);

            if (currentSection.FirstOrDefault() == null)
            {
                current.Root.Add(newSection);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Walks both trees down the sectionNames path, then merges the elementName children of
        /// updated into original by the elementKey attribute. Example with path services and key
        /// name: an updated service named A replaces the existing A, and one named B is appended.
        /// </summary>
        private void UpdateSectionDetails(
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> original,
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> updated,
            string elementName,
            string elementKey,
            params string[] sectionNames)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> modifOriginal = original;
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> modifUpdated = updated;

            foreach (string section in sectionNames)
            {
                modifUpdated = modifUpdated.Elements(section);

                // When original lacks this level, the whole matching subtree from updated is added
                // under the first original element and the merge ends here, since there is nothing
                // to match against.
                if (modifOriginal.Elements(section).FirstOrDefault() == null)
                {
                    modifOriginal.First().Add(modifUpdated);
                    return;
                }

                modifOriginal = modifOriginal.Elements(section);
            }

            foreach (System.Xml.Linq.XElement element in modifUpdated.Elements(elementName))
            {
                // Matching is by exact attribute value; each updated element either replaces the
                // first original with the same key or is added to the first original container.
                System.Xml.Linq.XElement container = modifOriginal.Elements(elementName).FirstOrDefault(
                    el => el.Attribute(elementKey).Value == element.Attribute(elementKey).Value);

                if (container == null)
                    modifOriginal.First().Add(element);
                else
                    container.ReplaceWith(element);
            }
        }

        /// <summary>
        /// Adds each generated file under item, asking the user what to do when a file of that name
        /// exists. The ProjectItem output is set on every lookup, so afterwards it holds the result
        /// for the last file name.
        /// </summary>
        private void WriteFiles(object item, Dictionary<string, string> contentList)
        {
            if (contentList.Count > 0)
            {
                string tempFile = Path.GetTempFileName();

                string nameKey = string.Empty;
                string content = string.Empty;
                // Once the user asks to reuse the choice, later conflicts take existMsgForm.Action
                // without showing the dialog again.
                bool itemExistsPromptShown = false;
                bool exitOperation = false;

                FileExistForm existMsgForm = new FileExistForm();
                IUIService uiService = GetService<IUIService>(true);

                // Entries are read by index with ElementAt, in the dictionary's enumeration order.
                for (int i = 0; i < contentList.Keys.Count; ++i)
                {
                    nameKey = contentList.ElementAt(i).Key;
                    content = contentList.ElementAt(i).Value;

                    ProjectItem = FindProjectItem(item, nameKey);

                    if (ProjectItem != null)
                    {
                        if (!itemExistsPromptShown)
                        {
                            // Vector output cannot be appended to an existing file; the form is
                            // told so before it is shown.
                            existMsgForm.SupportsAppend = CodeGenName != "Vector";
                            existMsgForm.FileName = nameKey;
                            existMsgForm.ShowDialog(uiService.GetDialogOwnerWindow());
                            itemExistsPromptShown = existMsgForm.UseSameChoice;
                        }

                        switch (existMsgForm.Action)
                        {
                            case FileExistAction.Append:
                                if (ProjectItem.FileCount > 0)
                                {
                                    if (!ProjectItem.get_IsOpen(EnvDTE.Constants.vsViewKindAny))
                                        ProjectItem.Open(EnvDTE.Constants.vsViewKindPrimary);
                                    
                                    // The file is saved first so text edited in the open editor is
                                    // on disk before it is read.
                                    ProjectItem.Save("");

                                    string cur = System.IO.File.ReadAllText(ProjectItem.get_FileNames(0));
                                    // Drops the new content up to and including its second opening
                                    // brace. Example: new ns{cls{B}} and existing ns{cls{A}} give
                                    // ns{cls{AB}}. Without a brace, IndexOf gives -1 and the
                                    // Remove removes nothing.
                                    content = content.Remove(0, content.IndexOf('{') + 1);
                                    content = content.Remove(0, content.IndexOf('{') + 1);

                                    // Cuts the existing text before its last two closing braces,
                                    // keeping the open class, and puts the rest of the new content
                                    // after it.
                                    string middle = cur.Remove(cur.LastIndexOf("}"));
                                    content = middle.Remove(middle.LastIndexOf("}")) + content;
                                }
                                break;
                            case FileExistAction.Backup:
                                if (!ProjectItem.get_IsOpen(EnvDTE.Constants.vsViewKindAny))
                                    ProjectItem.Open(EnvDTE.Constants.vsViewKindPrimary);

                                // The copy is taken out of the build before being saved under
                                // name.bak, so it does not compile next to the new file.
                                ProjectItem.Properties.Item("BuildAction").Value = VSLangProj.prjBuildAction.prjBuildActionNone;
                                ProjectItem.SaveAs(nameKey + ".bak");
                                break;
                            case FileExistAction.Cancel:
                                // exitOperation stays set, so no later file in the list is written
                                // either.
                                exitOperation = true;
                                break;
                        }

                        if (!exitOperation)
                        {
                            // For every choice except Cancel the existing item is removed and its
                            // file deleted, and the new or appended content is added in its place.
                            ProjectItem.Remove();
                            ProjectItem.Delete();
                        }
                    }

                    if (!exitOperation)
                        WriteFile(item, tempFile, content, nameKey);
                }

                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Writes content to the shared temp file, overwriting it, and adds that file to the
        /// project or folder under fileName; the same temp path is reused for every file of a
        /// batch.
        /// </summary>
        private void WriteFile(object item, string tempFile, string content, string fileName)
        {
            ProjectItem projItem = null;

            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile, false))
            {
                writer.WriteLine(content);
            }

            if (item is Project)
                projItem = ((Project)item).ProjectItems.AddFromTemplate(tempFile, fileName);
            else if (item is ProjectItem)
                projItem = ((ProjectItem)item).ProjectItems.AddFromTemplate(tempFile, fileName);

            if (_remainOpen)
                projItem.Open(EnvDTE.Constants.vsViewKindPrimary).Activate();
        }

        /// <summary>
        /// Looks up a direct child by name; any exception from the lookup, as for a name not in the
        /// collection, gives null, which callers take as not existing.
        /// </summary>
        private ProjectItem FindProjectItem(object item, string itemName)
        {
            ProjectItem retVal = null;

            try
            {
                if (item is Project)
                    retVal = ((Project)item).ProjectItems.Item(itemName);
                else if (item is ProjectItem)
                    retVal = ((ProjectItem)item).ProjectItems.Item(itemName);
            }
            catch { }

            return retVal;
        }


        /// <summary>
        /// Deletes the item held in the ProjectItem output, which WriteFiles last set.
        /// </summary>
        public override void Undo()
        {
            if (ProjectItem != null)
                ProjectItem.Delete();
        }
    }
}
