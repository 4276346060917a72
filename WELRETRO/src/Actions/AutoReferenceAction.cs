/*
 * Adds assembly and project references to a Visual Studio project, choosing the set from the
 * suffix of the project's name in a solution whose projects share a common name prefix. Execute
 * upper-cases the name and picks one Auto…References method by suffix. That method derives the
 * prefix with GetProjectName, finds sibling projects through Utility.FindProjectByName, and adds
 * them and framework assemblies through the two AddReference overloads. A missing assembly is
 * reported and skipped, while any other exception stops the run and is reported once by Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.ComponentModel;
using EnvDTE;
using System.Windows.Forms;
using VSLangProj;

namespace WELRETRO.Actions
{
    [ServiceDependency(typeof(DTE))]
    public class AutoReferenceAction : ConfigurableAction
    {
        /// <summary>
        /// The name of this project decides which reference set is added and supplies the prefix
        /// used to find sibling projects.
        /// </summary>
        [Input(Required = true)]
        public Project Project { get; set; }

        public override void Execute()
        {
            // DTE is the service declared by the class attribute; it is passed to each helper so
            // sibling projects can be looked up in the open solution.
            DTE dte = GetService<DTE>(true);
            // Upper-casing makes the suffix tests case-insensitive, while GetProjectName still
            // reads the original name so sibling lookups keep their real casing.
            string projectName = Project.Name.ToUpperInvariant();

            // No name can end with two of the tested suffixes, e.g.
            // "Acme.Shop.Workflows.Activities" does not end with ".WORKFLOWS". The hosts test uses
            // Contains and runs last, so "Acme.Shop.Hosts.Wcf" matches it, but
            // "Acme.Hosts.Services" takes the services branch first.
            try
            {
                //Data Access
                if (projectName.EndsWith(".DATA"))
                    AutoDACReferences(dte);
                //Entities
                else if (projectName.EndsWith(".ENTITIES"))
                    AutoBEReferences(dte);
                //Workflow Activities
                else if (projectName.EndsWith(".WORKFLOWS.ACTIVITIES"))
                    AutoWFAReferences(dte);
                //Workflows
                else if (projectName.EndsWith(".WORKFLOWS"))
                    AutoBWCReferences(dte);
                //Business
                else if (projectName.EndsWith(".BUSINESS"))
                    AutoBCReferences(dte);
                //Services Contracts
                else if (projectName.EndsWith(".SERVICES.CONTRACTS"))
                    AutoSCReferences(dte);
                //Services
                else if (projectName.EndsWith(".SERVICES"))
                    AutoSIReferences(dte);
                //UI Process Controllers
                else if (projectName.EndsWith(".UI.PROCESS"))
                    AutoUIPCReferences(dte);
                //Client Projects : WinForms & Web
                else if (projectName.EndsWith(".UI.WEB") ||
                         projectName.EndsWith(".UI.WINFORMS") ||
                         projectName.EndsWith(".UI.WINDOWS") ||
                         projectName.EndsWith(".UI.RIA"))
                    AutoUIReferences(dte);
                //Hosts : WCF/WF
                else if (projectName.Contains(".HOSTS"))
                    AutoHostReferences(dte);
                else
                {
                    // An unrecognised name adds nothing and returns before the success message.
                    System.Windows.Forms.MessageBox.Show("No known project references to add.",
                        "Unknown Project Type.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Shown even when some assembly references failed, because the string overload of
                // AddReference reports and swallows those failures itself.
                System.Windows.Forms.MessageBox.Show(
                    "All known project references have been added.",
                    "Add Reference Complete",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.Exception ex)
            {
                // An exception reaching here, such as one from AddProject, skips the rest of the
                // chosen set; references added before it stay in the project.
                System.Windows.Forms.MessageBox.Show("An error occured while adding project references. \n\nError : " +
                    ex.Message, "Error Adding References.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void AutoBEReferences(DTE dte)
        {
            // Two levels are stripped, so "Acme.Shop.Entities" gives "Acme"; only the
            // serialization assembly is added.
            string projectPrefix = GetProjectName(2);

            AddReference(Project, "System.Runtime.Serialization");
        }

        private void AutoDACReferences(DTE dte)
        {
            // One level is stripped, so "Acme.Shop.Data" gives "Acme.Shop", and the siblings
            // searched are "Acme.Shop.Entities" and "Acme.Shop.Framework".
            string projectPrefix = GetProjectName(1);

            //Adding Entities reference
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Framework"));
            AddReference(Project, "Microsoft.Practices.EnterpriseLibrary.Common");
            AddReference(Project, "Microsoft.Practices.EnterpriseLibrary.Data");
            AddReference(Project, "System.Configuration");
        }

        private void AutoBCReferences(DTE dte)
        {
            // "Acme.Shop.Business" gives "Acme.Shop"; the business layer references the data
            // sibling as well as entities and framework.
            string projectPrefix = GetProjectName(1);
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Data"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Framework"));
            AddReference(Project, "System.Transactions");
        }

        private void AutoBWCReferences(DTE dte)
        {
            // "Acme.Shop.Workflows" gives "Acme.Shop". A sibling for which the lookup gives null
            // is skipped silently by AddReference.
            string projectPrefix = GetProjectName(1);

            AddReference(Project, "System.Activities");
            AddReference(Project, "System.ServiceModel");
            AddReference(Project, "System.ServiceModel.Activities");
            AddReference(Project, "System.Xaml");
            AddReference(Project, "System.Xml.Linq");

            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Business"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Workflows.Activities"));
        }

        private void AutoWFAReferences(DTE dte)
        {
            // Two levels because the suffix has two parts: "Acme.Shop.Workflows.Activities" gives
            // "Acme.Shop".
            string projectPrefix = GetProjectName(2);

            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Business"));

            AddReference(Project, "System.Activities");
            AddReference(Project, "System.ServiceModel");
            AddReference(Project, "System.ServiceModel.Activities");
            AddReference(Project, "PresentationCore");
            AddReference(Project, "PresentationFramework");
            AddReference(Project, "System.Activities.Presentation");
            AddReference(Project, "WindowsBase");
            AddReference(Project, "System.Runtime.Serialization");
        }

        private void AutoSCReferences(DTE dte)
        {
            string projectPrefix = GetProjectName(2);

            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, "System.Runtime.Serialization");
            AddReference(Project, "System.ServiceModel");
            AddReference(Project, "System.ServiceModel.Web");
        }

        private void AutoSIReferences(DTE dte)
        {
            // One level: "Acme.Shop.Services" gives "Acme.Shop", under which the contracts sibling
            // is found.
            string projectPrefix = GetProjectName(1);

            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Business"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Services.Contracts"));
            AddReference(Project, "System.Configuration");
            AddReference(Project, "System.ServiceModel");
            AddReference(Project, "System.ServiceModel.Web");
        }

        private void AutoUIReferences(DTE dte)
        {
            // Shared by the web, WinForms, Windows and RIA clients: "Acme.Shop.UI.Web" gives
            // "Acme.Shop", so each client references "Acme.Shop.UI.Process".
            string projectPrefix = GetProjectName(2);
            
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".UI.Process"));
        }

        private void AutoUIPCReferences(DTE dte)
        {
            string projectPrefix = GetProjectName(2);
                        
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Entities"));            
            AddReference(Project, "System.Runtime.Serialization");
            AddReference(Project, "System.ServiceModel");
        }

        private void AutoHostReferences(DTE dte)
        {
            // Two levels give the solution prefix only when one part follows ".Hosts", as in
            // "Acme.Shop.Hosts.Wcf" giving "Acme.Shop"; "Acme.Shop.Hosts" would give "Acme".
            string projectPrefix = GetProjectName(2);

            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Workflows"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Workflows.Activities"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Services"));
            AddReference(Project, Utility.FindProjectByName(dte, projectPrefix + ".Services.Contracts"));
        }

        /// <summary>
        /// Removes the last dot-separated part of the name, levels times, using the original
        /// casing so sibling names keep their case.
        /// </summary>
        private string GetProjectName(int levels)
        {
            // Example: "Acme.Shop.UI.Web" with levels 2 is cut at the dot before "Web", then
            // before "UI", giving "Acme.Shop". A pass where there is no dot, or the last dot is at
            // position 0 or 1, changes nothing, so "A.B" is returned whole.
            string projectName = Project.Name;
            int index = 0;
            for (int i = 0; i < levels; i++)
            {
                index = projectName.LastIndexOf(".");
                if (index > 1)
                    projectName = projectName.Remove(index);
            }

            return projectName;
        }


        private void AddReference(Project project, string reference)
        {
            try
            {
                // A blank name is skipped. Otherwise a failure in References.Add is caught and
                // reported for that one assembly, so the remaining references are still tried.
                if(project != null && !string.IsNullOrWhiteSpace(reference))
                    ((VSProject) project.Object).References.Add(reference);
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Assembly or reference {0} cannot be found.", reference),
                    "Unknown Assembly Reference.",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void AddReference(Project project, Project reference)
        {
            // Unlike the string overload this has no catch: a null sibling is skipped silently,
            // but an AddProject failure propagates to Execute and ends the run.
            if (project != null && reference != null)
                ((VSProject)project.Object).References.AddProject(reference);
        }

        public override void Undo()
        {
            
        }
    }    
}
