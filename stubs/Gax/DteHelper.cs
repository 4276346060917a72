// Stand-in for GAX (the Guidance Automation Extensions' Recipe Framework): its helper for finding
// projects and items in Visual Studio. Only what this package calls.
using EnvDTE;
using EnvDTE80;

namespace Microsoft.Practices.RecipeFramework.Library
{
    /// <summary>
    /// Lookups over the solution and its projects.
    /// </summary>
    public static class DteHelper
    {
        /// <summary>
        /// Finds a project by name anywhere in the solution, inside solution folders too.
        /// </summary>
        /// <returns>The project, or null.</returns>
        public static Project FindProjectByName(DTE dte, string name)
        {
            foreach (Project project in dte.Solution.Projects)
            {
                Project found = FindProject(project, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static Project FindProject(Project project, string name)
        {
            if (project.Name == name)
            {
                return project;
            }
            if (project.Object is SolutionFolder)
            {
                foreach (ProjectItem item in project.ProjectItems)
                {
                    Project sub = item.SubProject;
                    Project found = sub == null ? null : FindProject(sub, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an item by name among the items, and their items when recursive.
        /// </summary>
        /// <returns>The item, or null.</returns>
        public static ProjectItem FindItemByName(ProjectItems items, string name, bool recursive)
        {
            foreach (ProjectItem item in items)
            {
                if (item.Name == name)
                {
                    return item;
                }
                if (recursive && item.ProjectItems != null)
                {
                    ProjectItem found = FindItemByName(item.ProjectItems, name, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
