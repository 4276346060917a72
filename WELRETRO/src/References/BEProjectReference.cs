namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;

    using EnvDTE;

    /// <summary>
    /// List project references for BE projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class BEProjectReference : BaseProjectReference
    {
        /// <summary>
        /// This suffix and the folder below are written in upper case. Any new value should keep
        /// the same case as the other reference classes.
        /// </summary>
        private const string PROJECT_SUFFIX = ".ENTITIES";
        private const string SUPPORTED_FOLDER = "ENTITIES";

        /// <summary>
        /// Initializes a new instance of the <see cref="BEProjectReference"/> class.
        /// </summary>
        public BEProjectReference(string recipe)
            : base(recipe)
        {
            // This class has one suffix and one folder, so each array has exactly one element.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BEProjectReference"/> class.
        /// </summary>
        protected BEProjectReference(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The deserialization constructor sets the same values as the public one. Keep the two
            // in step.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Indicats what this project reference applies to.
        /// </summary>
        public override string AppliesTo
        {
            get
            {
                // This is a display text only. Matching depends on the suffix and the folder
                // constants.
                return "Business Entity Class Library Projects";
            }
        }
    }
}
