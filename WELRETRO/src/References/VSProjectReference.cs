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
    /// A Recipe reference that identifies layered projects
    /// </summary>
    [Serializable()]
    [ServiceDependency(typeof(EnvDTE.DTE))]
    public class VSProjectReference : UnboundRecipeReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WELRETRO.References.VSProjectReference"/> class.
        /// </summary>
        /// <param name="recipe">The _recipe.</param>
        public VSProjectReference(string recipe)
            : base(recipe)
        {
        }

        /// <summary>
        /// Used by serialization; see <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected VSProjectReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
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
            // Solutions, solution folders and project items all fall through to false.
            bool result = false;

            if (target != null && target is Project)
            {
                string projectName = (target as Project).Name.ToUpperInvariant();

                // Every layer project suffix is accepted; order does not matter because any single
                // match is enough. Suffixes must be upper case, since only the name is
                // upper-cased.
                result = projectName.EndsWith(".DATA")
                    || projectName.EndsWith(".ENTITIES")
                    || projectName.EndsWith(".WORKFLOWS.ACTIVITIES")
                    || projectName.EndsWith(".WORKFLOWS")
                    || projectName.EndsWith(".BUSINESS")
                    || projectName.EndsWith(".SERVICES.CONTRACTS")
                    || projectName.EndsWith(".SERVICES")
                    || projectName.EndsWith(".UI.PROCESS")
                    || projectName.EndsWith(".UI.WEB")
                    || projectName.EndsWith(".UI.WINFORMS")
                    || projectName.EndsWith(".UI.WINDOWS")
                    || projectName.EndsWith(".UI.RIA")
                    || projectName.Contains(".HOSTS");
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
