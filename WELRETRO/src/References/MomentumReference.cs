using System;
using System.Runtime.Serialization;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
    /// <summary>
    /// Momentum layer recipe Reference
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(EnvDTE.DTE))]
    public class MomentumReference : BaseProjectReference
    {
        /// <summary>
        /// Must stay upper case to match the upper-cased project name.
        /// </summary>
        private const string PROJECT_SUFFIX = ".DATA";

        /// <summary>
        /// Folder match is whole-name and case-insensitive, so only a folder named "Data"
        /// qualifies.
        /// </summary>
        private const string SUPPORTED_FOLDER = "DATA";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.MomentumReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public MomentumReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected MomentumReference(SerializationInfo info, StreamingContext context)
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
            get { return "Data Access Component Class Library Projects"; }
        }
    }
}
