using System;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using System.Runtime.Serialization;

namespace WELRETRO.References
{
    /// <summary>
    /// Intertia layer Recipe reference
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(DTE))]
    public class InertiaReference : BaseProjectReference
    {
        /// <summary>
        /// Must stay upper case, since the project name is upper-cased before the EndsWith test.
        /// </summary>
        private const string PROJECT_SUFFIX = ".ENTITIES";

        /// <summary>
        /// Pipe-separated list split by the base class: a folder named either "Entities" or
        /// "Shared" enables the recipe.
        /// </summary>
        private const string SUPPORTED_FOLDER = "ENTITIES|SHARED";

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.InertiaReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public InertiaReference(string recipe)
            : base(recipe, PROJECT_SUFFIX, SUPPORTED_FOLDER)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected InertiaReference(SerializationInfo info, StreamingContext context)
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
            get { return "Business Entity Class Library Projects"; }
        }
    }
}
