/*
 * Runs after a solution template unfolds and wires up the generated projects in the open Visual
 * Studio solution. Execute looks up each layer project by appending a fixed suffix to ProjectName,
 * then adds project references in a fixed layering, from entities and data up through business,
 * services, workflows, UI and hosts. It also adds the web projects to an Azure service project's
 * references, sets the solution's startup projects, and renames the workflow designer assembly.
 * Every step checks for null projects, so layers missing from the template are skipped. Failures
 * inside the main block are shown in a message box instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Library;
using VSLangProj;
using _DTE = EnvDTE.DTE;

namespace LayerGuidance.Actions
{
    [ServiceDependency(typeof(_DTE))]
    public class PostUnfoldAction : ConfigurableAction
    {
        /// <summary>
        /// Base name shared by all generated projects; for example, "Shop" makes the data lookup
        /// search for "Shop.Data".
        /// </summary>
        [Input(Required = true)]
        public string ProjectName { get; set; }

        /// <summary>
        /// Read with bool.Parse, so it must be "true" or "false" (any case). Null or any other text
        /// throws before the try block, so that error escapes Execute rather than reaching the
        /// message box.
        /// </summary>
        [Input]
        public string IsBasic { get; set; }

        #region Overrides of ConfigurableAction

        public override void Execute()
        {
            var isBasic = bool.Parse(IsBasic);

            var dte = GetService<_DTE>(true);
            try
            {
                var bEntityPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Business.Entities");
                var dataPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Data");

                var bPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Business");
                
                var wfPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Workflows");
                var wfActPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Workflows.Activities");
                var wfDesignerPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Workflows.Designers");

                var contractsPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Services.Contracts");
                var servicePackage = DteHelper.FindProjectByName(dte, ProjectName + ".Services");

                var webUiPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.Web");
                var winUiPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.Windows");

                var uiProcessPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.Process");
                
                var webHostPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Hosts.Web");
                var consoleHostPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Hosts.ConsoleHost");
                var serviceHostPackage = DteHelper.FindProjectByName(dte, ProjectName + ".Hosts.WindowsServiceHost");

                var riaPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.RIA");
                var riaProcessPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.RIA.Process");

                var phonePackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.Phone");
                var phoneProcessPackage = DteHelper.FindProjectByName(dte, ProjectName + ".UI.Phone.Process");

                // AddReference takes the referenced project first and the consuming project
                // second, so this makes the data project reference the entities project.
                AddReference(bEntityPackage, dataPackage);

                AddReference(bEntityPackage, bPackage);
                AddReference(bEntityPackage, wfPackage);
                AddReference(bEntityPackage, wfActPackage);
                AddReference(bEntityPackage, wfDesignerPackage);
                AddReference(bEntityPackage, contractsPackage);
                AddReference(bEntityPackage, servicePackage);
                AddReference(bEntityPackage, uiProcessPackage);
                AddReference(bEntityPackage, webUiPackage);
                AddReference(bEntityPackage, winUiPackage);

                AddReference(dataPackage, bPackage);

                AddReference(bPackage, servicePackage);
                AddReference(bPackage, wfPackage);
                AddReference(bPackage, wfActPackage);
                // Only in basic mode does the UI process project reference the business project
                // directly.
                if (isBasic)
                {
                    AddReference(bPackage, uiProcessPackage);
                }

                AddReference(contractsPackage, servicePackage);
                AddReference(contractsPackage, consoleHostPackage);
                AddReference(contractsPackage, webHostPackage);
                AddReference(contractsPackage, serviceHostPackage);
                AddReference(contractsPackage, uiProcessPackage);

                AddReference(servicePackage, consoleHostPackage);
                AddReference(servicePackage, webHostPackage);
                AddReference(servicePackage, serviceHostPackage);

                AddReference(wfActPackage, wfPackage);
                AddReference(wfActPackage, wfDesignerPackage);
                AddReference(wfActPackage, webHostPackage);
                AddReference(wfPackage, webHostPackage);
                AddReference(wfPackage, serviceHostPackage);

                AddReference(uiProcessPackage, webUiPackage);
                AddReference(uiProcessPackage, winUiPackage);

                AddReference(riaProcessPackage, riaPackage);
                AddReference(phoneProcessPackage, phonePackage);

                var azurePackage = DteHelper.FindProjectByName(dte, ProjectName + ".AzureService");

                if (azurePackage != null)
                {
                    // The References container is located by casting each item's Object. The loop
                    // breaks at the first match so each web project is added only once.
                    foreach (ProjectItem item in azurePackage.ProjectItems)
                    {
                        var references = item.Object as VSLangProj.References;
                        if (references != null)
                        {
                            if (webUiPackage != null)
                            {
                                references.AddProject(webUiPackage);
                            }

                            if (webHostPackage != null)
                            {
                                references.AddProject(webHostPackage);
                            }

                            break;
                        }
                    }
                }

                // StartupProjects takes an object array of project unique names, hence
                // List<object>. Order is web host, web UI, Windows UI, RIA, then phone. If none
                // exist, an empty array is assigned.
                var startupProjects = new List<object>();

                if (webHostPackage != null)
                {
                    startupProjects.Add(webHostPackage.UniqueName);
                }

                if (webUiPackage != null)
                {
                    startupProjects.Add(webUiPackage.UniqueName);
                }

                if (winUiPackage != null)
                {
                    startupProjects.Add(winUiPackage.UniqueName);
                }

                if (riaPackage != null)
                {
                    startupProjects.Add(riaPackage.UniqueName);
                }

                if (phonePackage != null)
                {
                    startupProjects.Add(phonePackage.UniqueName);
                }
                
                dte.Solution.SolutionBuild.StartupProjects = startupProjects.ToArray();

                if (wfDesignerPackage != null)
                {
                    // Only the designer's AssemblyName property is changed; its project name keeps
                    // the ".Workflows.Designers" suffix.
                    wfDesignerPackage.Properties.Item("AssemblyName").Value = ProjectName + ".Workflows.Activities.VisualStudio.Design";
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so Execute returns normally after the dialog
                // closes. Steps before the failure stay applied, and the steps after it are not
                // run.
                MessageBox.Show("An error occurred after unfolding solution template. \n\n" + ex.Message, "Error Perfoming Post-Unfold Processing", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Skips the call when either project is null. The cast assumes project.Object is a
        /// VSProject; any other object throws InvalidCastException, which Execute's handler turns
        /// into the error dialog.
        /// </summary>
        private void AddReference(Project reference, Project project)
        {
            if (project != null && reference != null)
            {
                ((VSProject)project.Object).References.AddProject(reference);
            }
        }

        /// <summary>
        /// Does nothing, so added references, startup projects and the renamed assembly are not
        /// reverted.
        /// </summary>
        public override void Undo()
        {
        }

        #endregion
    }
}
