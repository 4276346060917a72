using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using EnvDTE;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Library;
using Microsoft.Practices.RecipeFramework.Services;
using WELRETRO.Stubs.VisualStudio;

namespace WELRETRO.Example
{
    /// <summary>
    /// Does Visual Studio's part for one recipe: the open solution, the selection, and the services
    /// the package's actions ask for.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Opens the solution folder in the Visual Studio stand-in.
        /// </summary>
        public Host(string solutionFolder)
        {
            Dte = new DteStub(solutionFolder);
            UIService = new UIServiceStub();
            References = new AssetReferenceListStub(Dte.SolutionStub);
            Package = new GuidancePackage { BasePath = Paths.Win(FindPackageFolder()) };
        }

        /// <summary>
        /// Gets Visual Studio with the solution open.
        /// </summary>
        public DteStub Dte { get; private set; }

        /// <summary>
        /// Gets the host's UI service.
        /// </summary>
        public IUIService UIService { get; private set; }

        /// <summary>
        /// Gets the list of bound recipe references.
        /// </summary>
        public IAssetReferenceService References { get; private set; }

        /// <summary>
        /// Gets the guidance package, installed in the WELRETRO folder.
        /// </summary>
        public GuidancePackage Package { get; private set; }

        /// <summary>
        /// Finds a target as Solution Explorer names it: "." for the solution, a project or solution
        /// folder by name, or a project's folder as "project/folder".
        /// </summary>
        /// <returns>The Solution, Project or ProjectItem; null when there is no such target.</returns>
        public object FindTarget(string target)
        {
            if (target == ".")
            {
                return Dte.Solution;
            }
            string[] parts = target.Split(new[] { '/' }, 2);
            Project project = DteHelper.FindProjectByName(Dte, parts[0]);
            if (project == null || parts.Length == 1)
            {
                return project;
            }
            return DteHelper.FindItemByName(project.ProjectItems, parts[1], true);
        }

        /// <summary>
        /// Selects the target in Solution Explorer, as the user does before picking a recipe.
        /// </summary>
        public void Select(object target)
        {
            var item = target as ProjectItem;
            Dte.SelectedItemsStub.Select(item == null ? target as Project : null, item);
        }

        /// <summary>
        /// Hands the action its services and runs it.
        /// </summary>
        public T Run<T>(T action) where T : Microsoft.Practices.RecipeFramework.Action
        {
            action.Site = new Site(this);
            action.Execute();
            return action;
        }

        private static string FindPackageFolder()
        {
            for (var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
            {
                string package = Path.Combine(folder.FullName, "WELRETRO");
                if (Directory.Exists(package))
                {
                    return package;
                }
            }
            throw new DirectoryNotFoundException("The WELRETRO folder is not above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// The site through which an action reaches the host's services.
        /// </summary>
        private class Site : ISite
        {
            private readonly Host _host;

            public Site(Host host)
            {
                _host = host;
            }

            public IComponent Component { get { return null; } }

            public IContainer Container { get { return null; } }

            public bool DesignMode { get { return false; } }

            public string Name { get; set; }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(DTE) || serviceType == typeof(_DTE))
                    return _host.Dte;
                if (serviceType == typeof(IUIService))
                    return _host.UIService;
                if (serviceType == typeof(IAssetReferenceService))
                    return _host.References;
                if (serviceType == typeof(IExecutionService))
                    return _host.Package;
                return null;
            }
        }
    }
}
