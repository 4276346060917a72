using System;
using System.Runtime.Serialization;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
	/// <summary>
	/// Recipe reference for UI process projects and their UI, controller and presentation folders.
	/// </summary>
	[Serializable()]
	[ServiceDependency(typeof(DTE))]
	public class ImpulseReference : BaseProjectReference
	{
        /// <summary>
        /// Must stay upper case to match the upper-cased project name.
        /// </summary>
        private const string PROJECT_SUFFIX = ".UI.PROCESS";

        /// <summary>
        /// Folder names "UI", "Controllers" and "Presentation", matched whole and without case.
        /// </summary>
        private const string SUPPORTED_FOLDER = "UI|CONTROLLERS|PRESENTATION";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.ImpulseReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public ImpulseReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
		protected ImpulseReference(SerializationInfo info, StreamingContext context) 
            : base(info, context, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
		}

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            // Display text only; enabling is decided by the constants above.
            get { return "UI Controller Class Library Projects"; }
        }
	}
}
