namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using EnvDTE;
    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;

    /// <summary>
    /// List project references for SL projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class SLProjectReference : BaseProjectReference
    {
        /// <summary>
        /// Several suffixes are packed into one constant and separated by '|'. The constructors
        /// split them into two entries, so this value must always contain exactly one '|'.
        /// </summary>
        private const string PROJECT_SUFFIX = ".SERVICES|.SERVICES.CONTRACTS";
        private const string SUPPORTED_FOLDER = "SERVICES";

        /// <summary>
        /// Initializes a new instance of the <see cref="SLProjectReference"/> class.
        /// </summary>
        public SLProjectReference(string recipe) : base(recipe)
        {
            // The split gives two elements here, and both are copied by index. With a third suffix
            // the extra part would be dropped, and with no '|' the index 1 would throw.
            string[] suffixes = PROJECT_SUFFIX.Split('|');
            ProjectSuffices = new string[] { suffixes[0], suffixes[1] };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SLProjectReference"/> class.
        /// </summary>
        protected SLProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // This must match the public constructor so that a deserialized instance accepts the
            // same suffixes.
            string[] suffixes = PROJECT_SUFFIX.Split('|');
            ProjectSuffices = new string[] { suffixes[0], suffixes[1] };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Indcates what this project reference applies to.
        /// </summary>
        public override string AppliesTo
        {
            get
            {
                return "Service Layer Class Library Projects";
            }
        }
    }
}
