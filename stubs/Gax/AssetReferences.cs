// Stand-in for GAX (the Guidance Automation Extensions' Recipe Framework): references that offer a
// recipe or a template on the items of a solution. Only what this package calls.
using System;
using System.Runtime.Serialization;

namespace Microsoft.Practices.RecipeFramework
{
    /// <summary>
    /// A reference to a recipe or template of the guidance package.
    /// </summary>
    public interface IAssetReference
    {
        /// <summary>
        /// Gets the name of the recipe or template.
        /// </summary>
        string AssetName { get; }

        /// <summary>
        /// Gets a description of what the reference applies to.
        /// </summary>
        string AppliesTo { get; }
    }

    /// <summary>
    /// A reference bound to one target.
    /// </summary>
    public interface IBoundAssetReference : IAssetReference
    {
        /// <summary>
        /// Gets the item the reference is bound to.
        /// </summary>
        object Target { get; }
    }

    /// <summary>
    /// A recipe reference that decides for itself which targets it is offered on.
    /// </summary>
    [Serializable]
    public abstract class UnboundRecipeReference : IAssetReference, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnboundRecipeReference"/> class.
        /// </summary>
        /// <param name="recipe">The name of the recipe.</param>
        protected UnboundRecipeReference(string recipe)
        {
            AssetName = recipe;
        }

        /// <summary>
        /// Used by serialization.
        /// </summary>
        protected UnboundRecipeReference(SerializationInfo info, StreamingContext context)
        {
            AssetName = info.GetString("AssetName");
        }

        /// <inheritdoc />
        public string AssetName { get; private set; }

        /// <inheritdoc />
        public abstract string AppliesTo { get; }

        /// <summary>
        /// Determines whether the recipe is offered on the target.
        /// </summary>
        public abstract bool IsEnabledFor(object target);

        /// <inheritdoc />
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AssetName", AssetName);
        }
    }

    /// <summary>
    /// The guidance package as its host runs it.
    /// </summary>
    public class GuidancePackage : Services.IExecutionService
    {
        /// <summary>
        /// Gets or sets the folder the package is installed in.
        /// </summary>
        public string BasePath { get; set; }
    }
}

namespace Microsoft.Practices.RecipeFramework.Services
{
    /// <summary>
    /// The host's list of bound references.
    /// </summary>
    public interface IAssetReferenceService
    {
        /// <summary>
        /// Adds a reference.
        /// </summary>
        void Add(IAssetReference reference);

        /// <summary>
        /// Removes a reference.
        /// </summary>
        void Remove(IAssetReference reference);
    }

    /// <summary>
    /// The service that runs recipes; the guidance package is one.
    /// </summary>
    public interface IExecutionService
    {
    }
}

namespace Microsoft.Practices.RecipeFramework.VisualStudio
{
    /// <summary>
    /// A recipe reference bound to one project.
    /// </summary>
    public class ProjectReference : IBoundAssetReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectReference"/> class.
        /// </summary>
        /// <param name="recipe">The name of the recipe.</param>
        /// <param name="target">The project the recipe is offered on.</param>
        public ProjectReference(string recipe, EnvDTE.Project target)
        {
            AssetName = recipe;
            Target = target;
        }

        /// <inheritdoc />
        public string AssetName { get; private set; }

        /// <inheritdoc />
        public object Target { get; private set; }

        /// <inheritdoc />
        public string AppliesTo
        {
            get { return ((EnvDTE.Project)Target).Name; }
        }
    }
}

namespace Microsoft.Practices.RecipeFramework.VisualStudio.Templates
{
    /// <summary>
    /// A template reference that decides for itself which targets it is offered on.
    /// </summary>
    [Serializable]
    public abstract class UnboundTemplateReference : UnboundRecipeReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnboundTemplateReference"/> class.
        /// </summary>
        /// <param name="template">The template file.</param>
        protected UnboundTemplateReference(string template)
            : base(template)
        {
        }

        /// <summary>
        /// Used by serialization.
        /// </summary>
        protected UnboundTemplateReference(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
