using System;
using System.Runtime.Serialization;
using System.Linq;
using EnvDTE;
using Microsoft.Practices.ComponentModel;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;
using Microsoft.Practices.RecipeFramework.VisualStudio;
using Microsoft.Practices.RecipeFramework.VisualStudio.Templates;

namespace WELRETRO.References
{
    /// <summary>
    /// A Base Project Reference
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(DTE))]
    public class BaseProjectReference : UnboundRecipeReference
    {
        /// <summary>
        /// Upper-case name endings; a project is enabled when its upper-cased name ends with any
        /// one of them.
        /// </summary>
        private string[] _suffices;

        /// <summary>
        /// Whole folder names, compared without regard to case.
        /// </summary>
        private string[] _folders;

        /// <summary>
        /// Gets or sets the upper-case name endings of the projects this reference is enabled for.
        /// </summary>
        protected string[] ProjectSuffices
        {
            get { return _suffices; }
            set { _suffices = value; }
        }

        /// <summary>
        /// Gets or sets the whole folder names this reference is enabled for.
        /// </summary>
        protected string[] SupportedFolders
        {
            get { return _folders; }
            set { _folders = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.BaseProjectReference"/> class
        /// whose derived class sets <see cref="ProjectSuffices"/> and <see cref="SupportedFolders"/>.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public BaseProjectReference(string recipe)
            : base(recipe)
        {
        }

        /// <summary>
        /// Used by serialization; the derived class sets the lists again.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected BaseProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.BaseProjectReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public BaseProjectReference(string recipe, string projectSuffices, string supportedFolders)
            : base(recipe)
        {
            // Both lists come from the derived class constants, so the same pipe-separated strings
            // also rebuild them after deserialization.
            Initialize(projectSuffices, supportedFolders);
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected BaseProjectReference(SerializationInfo info, StreamingContext context, string projectSuffices, string supportedFolders) : base(info, context)
        {
            // The lists are not read from the serialized state; they are rebuilt from the
            // constants the derived class passes in again.
            Initialize(projectSuffices, supportedFolders);
        }

        /// <summary>
        /// Initializes the specified project suffices.
        /// </summary>
        /// <param name="projectSuffices">The project suffices.</param>
        /// <param name="supportedFolders">The supported folders.</param>
        private void Initialize(string projectSuffices, string supportedFolders)
        {
            // "A|B" becomes {"A","B"}; an empty string would become {""}, which every project name
            // ends with.
            _suffices = projectSuffices.Split('|');
            _folders = supportedFolders.Split('|');
        }

        /// <summary>
        /// Determines whether this template is enabled for the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        /// 	<c>true</c> if this template is enabled; <c>false</c> if it's not.
        /// </returns>
        public override bool IsEnabledFor(object target)
        {
            bool result = false;

            string projectName = string.Empty;

            if (target != null)
            {
                if (target is Project)
                {
                    Project p = target as Project;
                    // Only the name is upper-cased, not the suffixes, so the suffixes must already
                    // be upper case to match.
                    projectName = p.Name.ToUpperInvariant();

                    // Any suffix suffices, and a project like "X.SERVICES.CONTRACTS" matches both
                    // ".SERVICES.CONTRACTS" and, through the list order, nothing else is needed.
                    result = _suffices.Any(suffix => projectName.EndsWith(suffix));
                }
                else if (target is ProjectItem)
                {
                    ProjectItem item = target as ProjectItem;
                    
                    // Only physical folders count; files and virtual folders inside a project stay
                    // disabled.
                    if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder && _folders != null && _folders.Length > 0)
                    {
                        // Both sides are upper-cased here, so folder constants may use any case.
                        result = _folders.Any(f=> f.ToUpperInvariant() == item.Name.ToUpperInvariant());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the Project Type Reference is Enabled for
        /// </summary>
        /// <value></value>
        public override string AppliesTo
        {
            get { return "Layered Class Library Projects"; }
        }
    }
}
