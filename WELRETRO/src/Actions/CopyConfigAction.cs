/*
 * Copies the system.serviceModel section from the selected project's app.config into the config
 * files of its client projects. Execute reads the source file as text, cuts the section out with
 * string searches, asks for confirmation and derives the solution prefix from the project name. It
 * then calls UpdateConfigFile for each UI.Web, UI.Windows or UI.RIA sibling found.
 * UpdateConfigFile splices the section into the client file text, removes and deletes the old
 * project item, and WriteFile adds the new text back through a temp file.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.ComponentModel;
using EnvDTE;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CodeGenerator.Framework;

namespace WELRETRO.Actions
{
    [ServiceDependency(typeof(DTE))]
    public class CopyConfigAction : ConfigurableAction
    {
        [Input(Required = true)]
        public Project Project { get; set; }

        public override void Execute()
        {
            DTE dte = GetService<DTE>(true);
            IUIService uiService = GetService<IUIService>(true);
            // GetProjectItem gives null instead of throwing when the project has no item by that
            // name.
            ProjectItem projectItem = GetProjectItem(Project, "app.config");

            if(projectItem == null)
            {
                FormUtils.ShowError(uiService.GetDialogOwnerWindow(), "Project does not have an app.config file.",
                    "App.Config Does Not Exist");
                return;
            }

            // An item can exist without a file behind it, and the read below needs one.
            if (projectItem.FileCount <= 0)
            {
                FormUtils.ShowError(uiService.GetDialogOwnerWindow(), "Project does not have an app.config file.",
                    "App.Config Does Not Exist");
                return;
            }

            //Retrieving service configuration
            string config = System.IO.File.ReadAllText(projectItem.FileNames[0]);
            // A plain text search, so only this exact tag is found; a tag with attributes or other
            // spacing counts as absent.
            int index = config.IndexOf("<system.serviceModel>");
            if (index < 0)
            {
                FormUtils.ShowError(uiService.GetDialogOwnerWindow(), "Current app.config does not contain a system.serviceModel section.",
                    "ServiceModel Section Does Not Exist");
                return;
            }
            config = config.Remove(0, index);
            // config now starts at the 21-character opening tag. This keeps text up to 23
            // characters past the start of the 22-character closing tag, which is the tag and one
            // following character. If no closing tag exists, IndexOf gives -1 and only the first
            // 22 characters remain.
            config = config.Remove(config.IndexOf("</system.serviceModel>") + 23);

            // Nothing is written unless the user answers Yes.
            if (MessageBox.Show(uiService.GetDialogOwnerWindow(),
                "You are about to update the service configuration to all client projects. Existing service configuration in the client projects will be replaced and any previously configured settings will be loss. Do you wish to proceed?",
                "Confirm Service Configuration Update",
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Strips the last two name parts, three for ".UI.RIA.Process":
                // "Acme.Shop.Services.Hosts" gives "Acme.Shop". A name with fewer than two dots
                // throws here.
                string mainProject = Project.Name.Remove(Project.Name.LastIndexOf("."));                
                mainProject = mainProject.Remove(mainProject.LastIndexOf("."));
                if (Project.Name.EndsWith(".UI.RIA.Process"))
                    mainProject = mainProject.Remove(mainProject.LastIndexOf("."));

                // A client project the lookup does not find is skipped by the null checks below.
                Project UIWeb = Utility.FindProjectByName(dte, mainProject + ".UI.Web");
                Project UIWin = Utility.FindProjectByName(dte, mainProject + ".UI.Windows");
                Project UIRIA = Utility.FindProjectByName(dte, mainProject + ".UI.RIA");

                if (UIWeb != null)
                    UpdateConfigFile(UIWeb, "web.config", config);
                if (UIWin != null)
                    UpdateConfigFile(UIWin, "app.config", config);
                if (UIRIA != null)
                    UpdateConfigFile(UIRIA, "app.config", config);

                FormUtils.ShowInfo(uiService.GetDialogOwnerWindow(), "Service configuration updated to all client projects.",
                    "Service Configuration Updated");
            }
        }

        private void UpdateConfigFile(Project project, string filename, string section)
        {
            ProjectItem projectItem = GetProjectItem(project, filename);
            if (projectItem != null)
            {
                if (projectItem.FileCount > 0)
                {
                    string config = System.IO.File.ReadAllText(projectItem.FileNames[0]);
                    int index = config.IndexOf("<system.serviceModel>");
                    // With an existing section, the span from its opening tag to 23 characters
                    // past its closing tag is cut, and the new text goes in at the same index,
                    // replacing it in place.
                    if (index >= 0)
                    {
                        int indexEnd = config.IndexOf("</system.serviceModel>") + 23;
                        config = config.Remove(index, indexEnd - index);
                    }
                    else
                    {
                        // Without a section, the insertion point is just after the last '>' before
                        // "</configuration>". The section is wrapped in line breaks and a tab so
                        // it sits on its own line before the closing tag.
                        index = config.LastIndexOf("</configuration>");
                        index = config.LastIndexOf(">", index) + 1;
                        section = "\r\n\t" + section + "\n";
                    }
                    config = config.Insert(index, section);

                    //Delete existing file first.
                    projectItem.Remove();
                    projectItem.Delete();
                    
                    //Write file to directory.
                    WriteFile(project, projectItem, config, filename);                    
                }
            }
        }

        private ProjectItem GetProjectItem(Project project, string itemName)
        {
            ProjectItem item = null;
            try
            {
                // Any exception from the lookup, such as for an unknown name, leaves item null.
                item = project.ProjectItems.Item(itemName);
            }
            catch (Exception) { }
            return item;
        }

        private void WriteFile(Project project, ProjectItem projectItem, string content, string fileName)
        {
            //Need to write it to a temp file and add it as a file template.
            string tempFile = Path.GetTempFileName();

            using (StreamWriter sw = new StreamWriter(tempFile, false))
            {
                // WriteLine appends a line break after the content.
                sw.WriteLine(content);
            }

            // AddFromTemplate copies the temp file into the project under the given name, so the
            // temp file is deleted afterwards.
            projectItem = project.ProjectItems.AddFromTemplate(tempFile, fileName);
            File.Delete(tempFile);
        }

        public override void Undo()
        {
            
        }
    }
}
