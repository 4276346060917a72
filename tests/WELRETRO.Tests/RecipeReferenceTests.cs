/*
 * Checks which recipe references are offered for projects, folders, files and solution nodes of a
 * temporary solution built by TestSolution. Each test adds projects and folders, resolves targets
 * through the host's FindTarget, and compares the asset names of the enabled recipes, in order,
 * with an expected list. One test also runs the auto-reference action under a Turkish culture and
 * checks that it completes.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using WELRETRO.Actions;
using WELRETRO.Example;
using Xunit;

namespace WELRETRO.Tests
{
    public class RecipeReferenceTests
    {
        /// <summary>
        /// Keeps the order of Program.RecipeReferences, so the Assert.Equal calls below pin the
        /// order in which recipes are listed as well as which ones are listed.
        /// </summary>
        private static string[] RecipesFor(object target)
        {
            return Program.RecipeReferences().Where(r => r.IsEnabledFor(target)).Select(r => r.AssetName).ToArray();
        }

        [Fact]
        public void EachTargetIsOfferedItsRecipes()
        {
            using (var solution = new TestSolution())
            {
                var services = solution.AddProject("Services", "Shop.Services");
                services.ProjectItems.AddFolder("Contracts");
                solution.AddProject("Data", "Shop.Data");
                solution.AddProject("Services", "Shop.Services.Http").ProjectItems.AddFolder("Services.Http");

                Assert.Equal(new[] { "references", "generate Momentum" }, RecipesFor(solution.Host.FindTarget("Shop.Data")));
                Assert.Equal(new[] { "generate Velocity" }, RecipesFor(solution.Host.FindTarget("Shop.Services/Contracts")));
                Assert.Equal(new[] { "generate Relativity" }, RecipesFor(solution.Host.FindTarget("Shop.Services.Http/Services.Http")));
                // Solution folders and the "." target get the two unfold recipes rather than a
                // generate recipe.
                Assert.Equal(new[] { "unfold", "unfold template" }, RecipesFor(solution.Host.FindTarget("Services")));
                Assert.Equal(new[] { "unfold", "unfold template" }, RecipesFor(solution.Host.FindTarget(".")));
            }
        }

        [Fact]
        public void SuffixesAndFoldersMatchWithoutRegardToCaseButOnlyWhole()
        {
            using (var solution = new TestSolution())
            {
                var project = solution.AddProject("Business", "shop.workflows.designers");
                project.ProjectItems.AddFolder("activities");
                // Writes an empty file rather than adding a folder, so the Designers target
                // checked below is a file and is expected to get no recipes.
                File.WriteAllText(Path.Combine(project.FolderPath, "Designers"), "");
                solution.AddProject("Business", "Shop.BusinessRules");

                Assert.Equal(new[] { "generate Vector" }, RecipesFor(project));
                Assert.Equal(new[] { "generate Vector" }, RecipesFor(solution.Host.FindTarget("shop.workflows.designers/activities")));
                Assert.Empty(RecipesFor(solution.Host.FindTarget("shop.workflows.designers/Designers")));
                // Shop.BusinessRules sits in the Business folder like the designers project, yet
                // neither it nor its AssemblyInfo.cs is offered anything.
                Assert.Empty(RecipesFor(solution.Host.FindTarget("Shop.BusinessRules")));
                Assert.Empty(RecipesFor(solution.Host.FindTarget("Shop.BusinessRules/Properties/AssemblyInfo.cs")));
            }
        }

        [Fact]
        public void LayerNamesMatchUnderATurkishCulture()
        {
            // The culture is set for the whole thread, and tests run one at a time, so it is
            // restored in finally even when an assertion throws.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                using (var solution = new TestSolution())
                using (var user = new User())
                {
                    var entities = solution.AddProject("Shared", "Shop.Entities");
                    entities.ProjectItems.AddFolder("Entities");

                    Assert.Equal(new[] { "references", "generate Inertia" }, RecipesFor(entities));
                    Assert.Equal(new[] { "generate Inertia" }, RecipesFor(solution.Host.FindTarget("Shop.Entities/Entities")));
                    // The User created above clicks OK on the message box the action shows and
                    // records its caption; exactly one box is expected.
                    solution.Host.Run(new AutoReferenceAction { Project = entities });
                    Assert.Equal(new[] { "Add Reference Complete" }, user.MessageCaptions);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
