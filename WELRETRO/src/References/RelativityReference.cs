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
    /// Relativity layer recipe reference
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(DTE))]
    public class RelativityReference : BaseProjectReference
    {
        /// <summary>
        /// Matched against the upper-cased project name by EndsWith, so "Orders.Services.Http"
        /// qualifies; the name must keep its leading dot and stay upper case.
        /// </summary>
        private const string PROJECT_SUFFIX = ".SERVICES.HTTP";

        /// <summary>
        /// A folder name is compared whole, so a folder named "Services.Http" in any case
        /// qualifies.
        /// </summary>
        private const string SUPPORTED_FOLDER = "SERVICES.HTTP";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.RelativityReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public RelativityReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected RelativityReference(SerializationInfo info, StreamingContext context)
            : base(info, context, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            // Display text only; which targets are enabled is decided by the suffix and folder
            // constants above.
            get { return "Http Service Class Library Projects"; }
        }
    }
}
