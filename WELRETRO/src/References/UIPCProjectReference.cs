namespace WELRETRO.References
{
    using System;
    using System.Runtime.Serialization;

    using EnvDTE;
    using Microsoft.Practices.ComponentModel;
    using Microsoft.Practices.RecipeFramework;

    /// <summary>
    /// List project references for UIPC projects.
    /// </summary>
    [Serializable]
    [ServiceDependency(typeof(DTE))]
    public class UIPCProjectReference : BaseProjectReference
    {
        private const string PROJECT_SUFFIX = ".UI.PROCESS";
        /// <summary>
        /// The folder name is not taken from the suffix: projects ending in ".UI.PROCESS" use the
        /// "CONTROLLERS" folder.
        /// </summary>
        private const string SUPPORTED_FOLDER = "CONTROLLERS";

        /// <summary>
        /// Initializes a new instance of the <see cref="UIPCProjectReference"/> class.
        /// </summary>
        public UIPCProjectReference(string recipe) : base(recipe)
        {
            // There is one suffix and one folder, so each array holds a single entry.
            ProjectSuffices = new string[] { PROJECT_SUFFIX };
            SupportedFolders = new string[] { SUPPORTED_FOLDER };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIPCProjectReference"/> class.
        /// </summary>
        protected UIPCProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These values are repeated from the public constructor and set again after
            // deserialization.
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
                return "UI Controller Class Library Projects";
            }
        }
    }
}
