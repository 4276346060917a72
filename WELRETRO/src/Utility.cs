using EnvDTE;
using Microsoft.Practices.RecipeFramework.Library;

namespace WELRETRO
{
    /// <summary>
    /// Lookups over the solution that the actions share.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Finds a project by name anywhere in the solution, inside solution folders too.
        /// </summary>
        /// <returns>The project, or null when the solution has none of that name.</returns>
        public static Project FindProjectByName(DTE dte, string name)
        {
            return DteHelper.FindProjectByName(dte, name);
        }

        /// <summary>
        /// Determines whether the project holds a file of that name in any of its folders.
        /// </summary>
        public static bool IsFileAvailable(Project project, string fileName)
        {
            return DteHelper.FindItemByName(project.ProjectItems, fileName, true) != null;
        }
    }
}
