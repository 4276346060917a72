using System;
using System.Runtime.Serialization;
using EnvDTE;
using EnvDTE80;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
    /// <summary>
    /// A Recipe reference that identifies the solution and solution folders
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(EnvDTE.DTE))]
    public class SolutionReference : UnboundRecipeReference
    {
        /// <summary>
        /// The recipe name is passed straight through; no suffix or folder list is kept, since
        /// enabling depends only on the target's type.
        /// </summary>
        public SolutionReference(string recipe)
            : base(recipe)
        {
        }

        /// <summary>
        /// Serialization constructor; this class adds no state of its own to restore.
        /// </summary>
        protected SolutionReference(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Determines whether this template is enabled for the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// 	<c>true</c> if this template is enabled; <c>false</c> if it's not.
        /// </returns>
        public override bool IsEnabledFor(object target)
        {
            bool result = false;

            if (target != null)
            {
                // A solution folder reaches this method as a Project whose Object is a
                // SolutionFolder, so that case must be tested alongside a bare SolutionFolder and
                // the Solution itself. Ordinary projects and project items are rejected.
                if (target is Project && ((Project)target).Object is SolutionFolder || target is SolutionFolder || target is Solution)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            get { return "Layered Class Library Projects"; }
        }
    }
}
