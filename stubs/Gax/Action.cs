// Stand-in for GAX (the Guidance Automation Extensions' Recipe Framework): the base of recipe actions,
// with their input and output markers. Only what this package calls.
using System;
using System.ComponentModel;

namespace Microsoft.Practices.RecipeFramework
{
    /// <summary>
    /// A step of a recipe. The host sites it, sets its inputs and calls <see cref="Execute"/>.
    /// </summary>
    public abstract class Action : Component
    {
        /// <summary>
        /// Does the action's work.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Reverts what <see cref="Execute"/> did.
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// Gets a service the host handed the action.
        /// </summary>
        /// <param name="ensureExists">Whether a missing service throws instead of giving null.</param>
        public T GetService<T>(bool ensureExists)
        {
            object service = GetService(typeof(T));
            if (service == null && ensureExists)
            {
                throw new ServiceMissingException(typeof(T));
            }
            return (T)service;
        }

        /// <summary>
        /// Gets a service the host handed the action, or null when there is none.
        /// </summary>
        public T GetService<T>()
        {
            return GetService<T>(false);
        }
    }

    /// <summary>
    /// An action that is configured through its input and output properties.
    /// </summary>
    public abstract class ConfigurableAction : Action
    {
    }

    /// <summary>
    /// Thrown when an action asks for a service its host does not provide.
    /// </summary>
    public class ServiceMissingException : InvalidOperationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceMissingException"/> class.
        /// </summary>
        public ServiceMissingException(Type serviceType)
            : base(string.Format("The service {0} is not available.", serviceType.FullName))
        {
        }
    }

    /// <summary>
    /// Marks a property the host sets before the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InputAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets whether the recipe must supply a value.
        /// </summary>
        public bool Required { get; set; }
    }

    /// <summary>
    /// Marks a property the host reads after the action ran.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutputAttribute : Attribute
    {
    }
}
