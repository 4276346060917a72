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
    /// Velocity Layer
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(EnvDTE.DTE))]
    public class VelocityReference : BaseProjectReference
    {
        /// <summary>
        /// Two suffixes; ".SERVICES.CONTRACTS" has to be listed too, because a contracts project
        /// name does not end in ".SERVICES".
        /// </summary>
        private const string PROJECT_SUFFIX = ".SERVICES|.SERVICES.CONTRACTS";

        /// <summary>
        /// Folder names without dots, matched whole: "Services" or "Contracts".
        /// </summary>
        private const string SUPPORTED_FOLDER = "SERVICES|CONTRACTS";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.VelocityReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public VelocityReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected VelocityReference(SerializationInfo info, StreamingContext context)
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
            get { return "Service Layer Class Library Projects"; }
        }
    }
}
