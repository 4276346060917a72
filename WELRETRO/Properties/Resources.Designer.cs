namespace WELRETRO.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("WELRETRO.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups using
        /// this strongly typed resource class.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up an empty configuration file.
        /// </summary>
        internal static string ConfigTemplate
        {
            get { return ResourceManager.GetString("ConfigTemplate", resourceCulture); }
        }

        /// <summary>
        /// Looks up the packages.config of the Enterprise Library data packages.
        /// </summary>
        internal static string DaabPackageConfig
        {
            get { return ResourceManager.GetString("DaabPackageConfig", resourceCulture); }
        }

        /// <summary>
        /// Looks up the packages.config of the ASP.NET Web API packages.
        /// </summary>
        internal static string WebApiPackageConfig
        {
            get { return ResourceManager.GetString("WebApiPackageConfig", resourceCulture); }
        }
    }
}
