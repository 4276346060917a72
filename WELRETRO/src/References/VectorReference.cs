/*
 * Enables a recipe for projects whose upper-cased names end in one of three workflow suffixes, or
 * for physical folders named Workflows, Activities or Designers in any case. It does this by
 * passing pipe-separated lists to BaseProjectReference, which splits them on '|'.
 */
using System;
using System.Runtime.Serialization;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
	[Serializable()]
	[ServiceDependency(typeof(DTE))]
	public class VectorReference : BaseProjectReference
	{
        /// <summary>
        /// For example, "Shop.Workflows.Activities" upper-cases to a name that ends with
        /// ".WORKFLOWS.ACTIVITIES", so it matches.
        /// </summary>
        private const string PROJECT_SUFFIX = ".WORKFLOWS|.WORKFLOWS.ACTIVITIES|.WORKFLOWS.DESIGNERS";

        private const string SUPPORTED_FOLDER = "WORKFLOWS|ACTIVITIES|DESIGNERS";
        
        public VectorReference(string recipe) 
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
		}
        
        protected VectorReference(SerializationInfo info, StreamingContext context) 
            : base(info, context, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
		}

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            get { return "Workflow Activities Class Library Projects"; }
        }
	}
}
