/*
 * Finds the project named ProjectName plus ".UI.Process", falling back to ".UI.RIA.Process", and
 * registers a project-bound "CopyConfig" recipe reference on it through the asset reference
 * service. Execute stores the added reference so the Reference output and Undo can use it; Undo
 * removes it only if Execute found a project.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Library;
using Microsoft.Practices.RecipeFramework.Services;

namespace WELRETRO.Actions
{
	/// <summary>
	/// Summary description for AddCopyConfigAction.
	/// </summary>
	[ServiceDependency(typeof(EnvDTE.DTE))]
	public class AddCopyConfigAction : Microsoft.Practices.RecipeFramework.Action
	{
        private string recipeName = "CopyConfig";
        private IBoundAssetReference addedReference = null;

        [Input(Required = true)]
        public string ProjectName { get; set; }

        [Output]
        public IBoundAssetReference Reference
        {
            get { return this.addedReference; }
        }

		public AddCopyConfigAction()
		{
		}

        public override void Execute()
        {
            DTE dte = GetService<DTE>(true);
            Microsoft.Practices.RecipeFramework.Services.IAssetReferenceService references = GetService<Microsoft.Practices.RecipeFramework.Services.IAssetReferenceService>(true);

			Project p = Utility.FindProjectByName(dte, ProjectName + ".UI.Process");

            if (p == null)
            {
				// The fallback runs only when no ".UI.Process" project is found; if neither name
				// matches, nothing is added and Reference stays null.
				p = Utility.FindProjectByName(dte, ProjectName + ".UI.RIA.Process");
            }

            if (p != null)
            {
                addedReference = new Microsoft.Practices.RecipeFramework.VisualStudio.ProjectReference(this.recipeName, p);
                references.Add(addedReference);
            }
        }

        public override void Undo()
        {
            if (this.addedReference != null)
            {
                // Removal looks the asset reference service up again, since Execute keeps only the
                // reference it added.
                GetService<Microsoft.Practices.RecipeFramework.Services.IAssetReferenceService>(true).Remove(this.addedReference);
            }
        }

	}
}
