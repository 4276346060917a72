namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using EnvDTE;
    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;

    /// <summary>
    /// List project references for DAC projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class DACProjectReference : BaseProjectReference
    {
        /// <summary>
        /// Here the suffix and the folder are the same word, apart from the leading dot on the
        /// suffix.
        /// </summary>
        private const string PROJECT_SUFFIX = ".DATA";

        private const string SUPPORTED_FOLDER = "DATA";

        /// <summary>
        /// Initializes a new instance of the <see cref="DACProjectReference"/> class.
        /// </summary>
        public DACProjectReference(string recipe) : base(recipe)
        {
            // There is a single suffix and a single folder, so each array has one entry.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DACProjectReference"/> class.
        /// </summary>
        protected DACProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These values are repeated from the public constructor and are set again after
            // deserialization. Edit both places together.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Indicates what this project reference applies to.
        /// </summary>
        public override string AppliesTo
        {
            get
            {
                // This is descriptive text only. Changing it does not change which projects
                // qualify.
                return "Data Access Component Class Library Projects";
            }
        }
    }
}
