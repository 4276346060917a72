using System;
using System.Runtime.Serialization;
using EnvDTE;
using EnvDTE80;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
    /// <summary>
    /// A Template reference that identifies the solution and solution folders
    /// </summary>
    [Serializable()]
    public class SolutionFolderReference : UnboundTemplateReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionFolderReference"/> class.
        /// </summary>
        /// <param name="template">Name of the template.</param>
        public SolutionFolderReference(string template) : base(template)
        {
        }

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            // Display text only; enabling is decided by IsEnabledFor.
            get { return "Solution Folders"; }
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
            // A solution folder can arrive as a Project wrapping a SolutionFolder, so both forms
            // are tested. A null target returns false because every type test fails.
            return
                (target is Project && ((Project)target).Object is SolutionFolder) ||
                target is SolutionFolder || target is Solution;
        }

        /// <summary>
        /// Used by serialization; see <see cref="T:System.Runtime.Serialization.ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected SolutionFolderReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
