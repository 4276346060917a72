namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;

    using EnvDTE;

    /// <summary>
    /// List project references for BC projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class BCProjectReference : BaseProjectReference
    {
        /// <summary>
        /// The suffix starts with a dot, so only the last dotted part of the project name can
        /// match. The matching itself is done by the base class.
        /// </summary>
        private const string PROJECT_SUFFIX = ".BUSINESS";

        private const string SUPPORTED_FOLDER = "BUSINESS";

        /// <summary>
        /// Initializes a new instance of the <see cref="BCProjectReference"/> class.
        /// </summary>
        public BCProjectReference(string recipe)
            : base(recipe)
        {
            // Both constructors set the same arrays, so a change to the suffix or the folder must
            // be made in both places.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BCProjectReference"/> class.
        /// </summary>
        protected BCProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These arrays are set again after deserialization because the constructors are where
            // they get their values.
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
                // This is a display description only, and it plays no part in matching.
                return "Business Component Class Library Projects";
            }
        }
    }
}
