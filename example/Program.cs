/*
 * Command-line entry point. It opens a solution folder through Host, resolves the optional target
 * argument to the solution, a project or a project folder, and selects it. It then runs the action
 * named by the second argument through Host.Run, which gives the action its services before
 * executing it. After every recipe except "recipes", it prints the resulting solution: tree,
 * references, items, startup projects, bound references, commands run and open documents. Exit
 * code 0 means the recipe ran; 2 means bad usage or a target not found in the solution.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EnvDTE;
using LayerGuidance.Actions;
using Microsoft.Practices.RecipeFramework;
using WELRETRO.Actions;
using WELRETRO.References;
using WELRETRO.Stubs.VisualStudio;

namespace WELRETRO.Example
{
    /// <summary>
    /// Runs one recipe of the package on a solution folder, as Visual Studio runs it when the user
    /// picks it, then prints the solution.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: WELRETRO.Example <solution folder> <recipe> [arguments]\n" +
            "recipes: unfold [solution folder] | references <project> | bind-copy-config <base name>\n" +
            "         copy-config <project> | post-unfold <base name> <true|false> | recipes <target>\n" +
            "         generate <Name> <project>[/<folder>] [open]";

        [STAThread]
        public static int Main(string[] args)
        {
            // Both the solution folder and the recipe name are required.
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            // Sends Trace output from the actions to the console, so it appears beside the printed
            // result.
            Trace.Listeners.Add(new ConsoleTraceListener());

            var host = new Host(args[0]);
            string argument = args.Length > 2 ? args[2] : null;
            // For generate, the third argument is the generator name, so the target shifts one
            // place right. For example, "generate Velocity MyApp.Services/Generated open" looks up
            // "MyApp.Services/Generated".
            if (args[1] == "generate")
            {
                argument = args.Length > 3 ? args[3] : null;
            }
            object target = argument == null ? null : host.FindTarget(argument);
            // bind-copy-config and post-unfold take a base name, not a solution item, so an
            // unmatched argument is passed on instead of rejected.
            if (argument != null && target == null && args[1] != "bind-copy-config" && args[1] != "post-unfold")
            {
                Console.Error.WriteLine("There is no " + argument + " in the solution.");
                return 2;
            }
            if (target != null)
            {
                host.Select(target);
            }

            switch (args[1])
            {
                case "unfold":
                    // The as-cast gives null for the solution target "." or for no argument,
                    // leaving Project unset.
                    host.Run(new SetupProjectsAction { Project = target as Project });
                    break;
                case "references":
                    // The target must be a project here: the cast throws for a folder item or the
                    // solution, and with no argument Project is null.
                    host.Run(new AutoReferenceAction { Project = (Project)target });
                    break;
                case "bind-copy-config":
                    host.Run(new AddCopyConfigAction { ProjectName = argument });
                    break;
                case "copy-config":
                    host.Run(new CopyConfigAction { Project = (Project)target });
                    break;
                case "post-unfold":
                    // IsBasic receives the raw text of the fourth argument, or null when it is
                    // absent.
                    host.Run(new PostUnfoldAction { ProjectName = argument, IsBasic = args.Length > 3 ? args[3] : null });
                    break;
                case "generate":
                    var item = target as ProjectItem;
                    // A folder target runs against the project that contains it. Open is set only
                    // when the word after the target is exactly "open".
                    host.Run(new LaunchCodeGenAction
                    {
                        CodeGenName = args[2],
                        Project = item == null ? (Project)target : item.ContainingProject,
                        Open = args.Length > 4 && args[4] == "open"
                    });
                    break;
                case "recipes":
                    PrintRecipes(host, target);
                    // Listing recipes changes nothing, so it returns without printing the
                    // solution.
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }

            Print(host.Dte);
            return 0;
        }

        /// <summary>
        /// The package's recipe references, each with the recipe it offers.
        /// </summary>
        public static UnboundRecipeReference[] RecipeReferences()
        {
            // Each reference carries the recipe name it offers; PrintRecipes lists them in this
            // order.
            return new UnboundRecipeReference[]
            {
                new SolutionReference("unfold"),
                new SolutionFolderReference("unfold template"),
                new VSProjectReference("references"),
                new InertiaReference("generate Inertia"),
                new MomentumReference("generate Momentum"),
                new MotionReference("generate Motion"),
                new VectorReference("generate Vector"),
                new VelocityReference("generate Velocity"),
                new RelativityReference("generate Relativity"),
                new ImpulseReference("generate Impulse")
            };
        }

        private static void PrintRecipes(Host host, object target)
        {
            // Lists only the references whose IsEnabledFor accepts the target, showing each one's
            // asset name and AppliesTo.
            foreach (UnboundRecipeReference reference in RecipeReferences().Where(r => r.IsEnabledFor(target)))
            {
                Console.WriteLine("{0} ({1})", reference.AssetName, reference.AppliesTo);
            }
            var project = target as Project;
            // Bound references are listed only for a project target, by matching each binding's
            // value against the project's UniqueName; for any other target, the filter drops them
            // all.
            foreach (KeyValuePair<string, string> bound in host.Dte.SolutionStub.BoundReferences.Where(b => project != null && b.Value == project.UniqueName))
            {
                Console.WriteLine("{0} (bound)", bound.Key);
            }
        }

        /// <summary>
        /// Prints the solution: folders, projects with their references and items, startup
        /// projects, bound references and the commands run.
        /// </summary>
        public static void Print(DteStub dte)
        {
            SolutionStub solution = dte.SolutionStub;
            Console.WriteLine("Solution " + solution.FullName);
            foreach (ProjectStub node in solution.AllNodes())
            {
                // Two spaces plus two per level: depth 0 indents by 2, depth 1 by 4.
                string indent = new string(' ', 2 + 2 * node.Depth);
                if (node.IsFolder)
                {
                    Console.WriteLine(indent + "[" + node.Name + "]");
                    continue;
                }
                Console.WriteLine(indent + node.Name + "  (" + node.UniqueName + ")");
                // The assembly line appears only when the AssemblyName property differs from the
                // project name.
                string assembly = node.File.GetProperty("AssemblyName");
                if (assembly != node.Name)
                    Console.WriteLine(indent + "  assembly: " + assembly);
                Console.WriteLine(indent + "  references: " + string.Join(", ", new VSProjectStub(node).ReferenceNames()));
                Console.WriteLine(indent + "  items: " + string.Join(", ", Items(node.ProjectItems, "")));
            }
            Console.WriteLine("Startup projects: " + string.Join(", ", solution.StartupProjects));
            Console.WriteLine("Bound references: " + string.Join(", ", solution.BoundReferences.Select(b => b.Key + " -> " + b.Value)));
            Console.WriteLine("Commands run: " + string.Join(", ", dte.CommandsRun));
            Console.WriteLine("Open documents: " + string.Join(", ", dte.OpenDocuments.Select(Path.GetFileName)));
        }

        /// <summary>
        /// Flattens the item tree into backslash paths, e.g. Generated\Order.cs. A folder appears
        /// as its own entry, such as Generated\, only when it is empty; otherwise it shows only
        /// through its files.
        /// </summary>
        private static IEnumerable<string> Items(ProjectItems items, string prefix)
        {
            foreach (ProjectItem item in items)
            {
                if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
                {
                    foreach (string child in Items(item.ProjectItems, prefix + item.Name + "\\"))
                        yield return child;
                    if (item.ProjectItems.Count == 0)
                        yield return prefix + item.Name + "\\";
                }
                else
                {
                    yield return prefix + item.Name;
                }
            }
        }
    }
}
