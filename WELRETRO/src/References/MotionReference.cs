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
    /// Motion layer recipe reference
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(EnvDTE.DTE))]
    public class MotionReference : BaseProjectReference
    {
        /// <summary>
        /// Compared with EndsWith against the upper-cased project name, so it must stay upper case;
        /// the leading dot keeps a name such as "MyBusiness" from matching.
        /// </summary>
        private const string PROJECT_SUFFIX = ".BUSINESS";

        /// <summary>
        /// Folder names are compared whole and without case, so only a folder named "Business"
        /// qualifies, not "BusinessRules".
        /// </summary>
        private const string SUPPORTED_FOLDER = "BUSINESS";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.MotionReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public MotionReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected MotionReference(SerializationInfo info, StreamingContext context)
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
            get { return "Business Component Class Library Projects"; }
        }
    }
}
