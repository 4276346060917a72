using System.IO;
using System.Linq;
using WELRETRO.Example;
using Xunit;

namespace WELRETRO.Tests
{
    public class RecipeReferenceTests
    {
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

                Assert.Equal(new[] { "references", "generate Momentum" }, RecipesFor(solution.Host.FindTarget("Shop.Data")));
                Assert.Equal(new[] { "generate Velocity" }, RecipesFor(solution.Host.FindTarget("Shop.Services/Contracts")));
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
                File.WriteAllText(Path.Combine(project.FolderPath, "Designers"), "");
                solution.AddProject("Business", "Shop.BusinessRules");

                Assert.Equal(new[] { "generate Vector" }, RecipesFor(project));
                Assert.Equal(new[] { "generate Vector" }, RecipesFor(solution.Host.FindTarget("shop.workflows.designers/activities")));
                Assert.Empty(RecipesFor(solution.Host.FindTarget("shop.workflows.designers/Designers")));
                Assert.Empty(RecipesFor(solution.Host.FindTarget("Shop.BusinessRules")));
                Assert.Empty(RecipesFor(solution.Host.FindTarget("Shop.BusinessRules/Properties/AssemblyInfo.cs")));
            }
        }
    }
}
