/*
 * Defines nine named string constants in a struct that holds no instance state, so callers read
 * them as DefaultFolders.Data and so on.
 */
using EnvDTE;

namespace WELRETRO
{
    public struct DefaultFolders
    {
        /// <summary>
        /// Being const, each value is copied into referencing code at compile time, so changing one
        /// requires rebuilding every caller.
        /// </summary>
        public const string Data            = "Data";
        public const string Business        = "Business";
        public const string Services        = "Services";
        public const string Presentation    = "Presentation";
        public const string Hosts           = "Hosts";
        public const string Shared          = "Shared";
        public const string Tests           = "Tests";
        public const string Cloud           = "Cloud";
        public const string Architecture    = "Architecture";
    }
}
