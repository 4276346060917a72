// Stand-in for GAX (the Guidance Automation Extensions' Recipe Framework): the attribute that names a
// service an action or reference needs from its host. Only what this package calls.
using System;

namespace Microsoft.Practices.ComponentModel
{
    /// <summary>
    /// Names a service the decorated class expects its host to provide.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDependencyAttribute"/> class.
        /// </summary>
        /// <param name="serviceType">The type of the service needed.</param>
        public ServiceDependencyAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        /// <summary>
        /// Gets the type of the service needed.
        /// </summary>
        public Type ServiceType { get; private set; }
    }
}
