namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;
    using EnvDTE;

    /// <summary>
    /// List project references for WFA projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class WFAProjectReference : BaseProjectReference
    {
        /// <summary>
        /// There are three '|'-separated suffixes, and each constructor indexes exactly three
        /// parts. Adding or removing a suffix means changing the array built in both constructors.
        /// </summary>
        private const string PROJECT_SUFFIX = ".WORKFLOWS|.WORKFLOWS.ACTIVITIES|.WORKFLOWS.DESIGNERS";
        /// <summary>
        /// Only the "ACTIVITIES" folder is supported, even though the suffixes also cover designer
        /// projects.
        /// </summary>
        private const string SUPPORTED_FOLDER = "ACTIVITIES";

        /// <summary>
        /// Initializes a new instance of the <see cref="WFAProjectReference"/> class.
        /// </summary>
        public WFAProjectReference(string recipe)
            : base(recipe)
        {
            // The split yields three parts here. If the constant had fewer parts, reading index 2
            // would throw IndexOutOfRangeException.
            string[] suffixes = PROJECT_SUFFIX.Split('|');
            ProjectSuffices = new string[] { suffixes[0], suffixes[1], suffixes [2]};
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WFAProjectReference"/> class.
        /// </summary>
        protected WFAProjectReference(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // This matches the public constructor so that a deserialized instance uses the same
            // three suffixes.
            string[] suffixes = PROJECT_SUFFIX.Split('|');
            ProjectSuffices = new string[] { suffixes[0], suffixes[1], suffixes[2] };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Indicates what this project reference applies to.
        /// </summary>
        public override string AppliesTo
        {
            get
            {
                return "Workflow Activities Class Library Projects";
            }
        }
    }
}
