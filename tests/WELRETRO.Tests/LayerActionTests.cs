/*
 * Tests the solution-wiring actions on a TestSolution whose projects are given only by their
 * names. AutoReferenceAction adds references chosen from the project name's layer suffix.
 * AddCopyConfigAction binds a CopyConfig recipe to the UI process project. CopyConfigAction copies
 * the system.serviceModel section from that project's app.config into the other UI projects'
 * configs after a confirmation. PostUnfoldAction adds the cross-layer references, sets the startup
 * projects and sets the designers' assembly name. User records the caption of each message shown
 * and supplies the queued answers.
 */
using System.IO;
using System.Linq;
using LayerGuidance.Actions;
using WELRETRO.Actions;
using Xunit;

namespace WELRETRO.Tests
{
    public class LayerActionTests
    {
        private static TestSolution WithProjects(params string[] names)
        {
            var solution = new TestSolution();
            foreach (string name in names)
                solution.AddProject("Layers", name);
            return solution;
        }

        [Fact]
        public void ReferencesAddsTheKnownReferencesOfADataProject()
        {
            using (var solution = WithProjects("Shop.Entities", "Shop.Framework", "Shop.Data"))
            using (var user = new User())
            {
                // References are expected to both sibling layer projects and a library assembly,
                // with a single completion message.
                solution.Host.Run(new AutoReferenceAction { Project = solution.Find("Shop.Data") });

                var references = solution.ReferencesOf("Shop.Data");
                Assert.Contains("Shop.Entities", references);
                Assert.Contains("Shop.Framework", references);
                Assert.Contains("Microsoft.Practices.EnterpriseLibrary.Data", references);
                Assert.Equal(new[] { "Add Reference Complete" }, user.MessageCaptions);
            }
        }

        /// <summary>
        /// Each case pairs a project with one sibling layer it must reference and, where given, one
        /// framework assembly; UI and host projects are checked only for their sibling.
        /// </summary>
        [Theory]
        [InlineData("Shop.Workflows.Activities", "Shop.Business", "System.Activities.Presentation")]
        [InlineData("Shop.Workflows", "Shop.Workflows.Activities", "System.Xaml")]
        [InlineData("Shop.Services.Contracts", "Shop.Entities", "System.ServiceModel.Web")]
        [InlineData("Shop.Services", "Shop.Services.Contracts", "System.Configuration")]
        [InlineData("Shop.UI.Web", "Shop.UI.Process", null)]
        [InlineData("Shop.Hosts.Web", "Shop.Services", null)]
        public void EachLayerSuffixGetsItsOwnReferences(string project, string sibling, string assembly)
        {
            using (var solution = WithProjects("Shop.Entities", "Shop.Business", "Shop.Workflows", "Shop.Workflows.Activities",
                "Shop.Services", "Shop.Services.Contracts", "Shop.UI.Process", "Shop.UI.Web", "Shop.Hosts.Web"))
            using (new User())
            {
                solution.Host.Run(new AutoReferenceAction { Project = solution.Find(project) });

                var references = solution.ReferencesOf(project);
                Assert.Contains(sibling, references);
                if (assembly != null)
                    Assert.Contains(assembly, references);
                // A project never gets a reference to itself.
                Assert.DoesNotContain(project, references);
            }
        }

        [Fact]
        public void ReferencesOnAnUnknownProjectTypeAddsNothing()
        {
            using (var solution = WithProjects("Shop.Tools"))
            using (var user = new User())
            {
                // Shop.Tools matches no known suffix; the count before and after must be equal and
                // only the unknown-type message is shown.
                int before = solution.ReferencesOf("Shop.Tools").Count;

                solution.Host.Run(new AutoReferenceAction { Project = solution.Find("Shop.Tools") });

                Assert.Equal(before, solution.ReferencesOf("Shop.Tools").Count);
                Assert.Equal(new[] { "Unknown Project Type." }, user.MessageCaptions);
            }
        }

        [Theory]
        [InlineData("Shop.UI.Process")]
        [InlineData("Shop.UI.RIA.Process")]
        public void BindCopyConfigBindsTheRecipeToTheUIProcessProject(string uiProcess)
        {
            using (var solution = WithProjects(uiProcess, "Shop.Data"))
            {
                var action = solution.Host.Run(new AddCopyConfigAction { ProjectName = "Shop" });

                // The returned action exposes the bound project. A second host opened on the same
                // folder must see exactly one binding, CopyConfig to that project's UniqueName,
                // for both the UI.Process and UI.RIA.Process names.
                Assert.Equal(uiProcess, ((EnvDTE.Project)action.Reference.Target).Name);
                Assert.Equal(new[] { "CopyConfig|" + solution.Find(uiProcess).UniqueName },
                    new Example.Host(solution.Folder).Dte.SolutionStub.BoundReferences.Select(b => b.Key + "|" + b.Value));
            }
        }

        [Fact]
        public void BindCopyConfigBindsNothingWithoutAUIProcessProject()
        {
            using (var solution = WithProjects("Shop.UI.Web"))
            {
                var action = solution.Host.Run(new AddCopyConfigAction { ProjectName = "Shop" });

                // Without a UI process project, nothing is bound and the action's Reference stays
                // null.
                Assert.Null(action.Reference);
                Assert.Empty(new Example.Host(solution.Folder).Dte.SolutionStub.BoundReferences);
            }
        }

        private const string ServiceConfig = "<system.serviceModel><client><endpoint name=\"Orders\" /></client></system.serviceModel>";

        [Theory]
        [InlineData("Shop.UI.Process")]
        [InlineData("Shop.UI.RIA.Process")]
        public void CopyConfigReplacesOrAddsTheServiceSectionInEachClient(string uiProcess)
        {
            using (var solution = WithProjects(uiProcess, "Shop.UI.Web", "Shop.UI.Windows"))
            using (var user = new User())
            {
                // Answers the confirmation box with Yes so the copy goes ahead.
                user.MessageAnswers.Insert(0, "Yes");
                solution.WriteFile(solution.Find(uiProcess), "app.config", "<configuration>\r\n  " + ServiceConfig + "\r\n</configuration>");
                string web = solution.WriteFile(solution.Find("Shop.UI.Web"), "web.config",
                    "<configuration>\r\n<system.web />\r\n<system.serviceModel><old /></system.serviceModel>\r\n</configuration>");
                string windows = solution.WriteFile(solution.Find("Shop.UI.Windows"), "app.config", "<configuration>\r\n<appSettings />\r\n</configuration>");

                solution.Host.Run(new CopyConfigAction { Project = solution.Find(uiProcess) });

                Assert.Equal(new[] { "Confirm Service Configuration Update", "Service Configuration Updated" }, user.MessageCaptions);
                string webText = File.ReadAllText(web);
                Assert.Contains(ServiceConfig, webText);
                Assert.DoesNotContain("<old />", webText);
                // In web.config, the old serviceModel section is replaced in place, after
                // system.web.
                Assert.True(webText.IndexOf("<system.web />") < webText.IndexOf(ServiceConfig));
                string windowsText = File.ReadAllText(windows);
                // A client without the section gets it added after its last element on a new line
                // indented by one tab, and still inside the root element.
                Assert.Contains("<appSettings />\r\n\t" + ServiceConfig, windowsText);
                Assert.True(windowsText.IndexOf(ServiceConfig) < windowsText.IndexOf("</configuration>"));
            }
        }

        /// <summary>
        /// The copy stops at the first problem: no app.config, no serviceModel section, or No at
        /// the confirmation. Each case shows exactly one message, and web.config stays unchanged.
        /// </summary>
        [Theory]
        [InlineData(null, "App.Config Does Not Exist")]
        [InlineData("<configuration />", "ServiceModel Section Does Not Exist")]
        [InlineData("<configuration>\r\n" + ServiceConfig + "\r\n</configuration>", "Confirm Service Configuration Update")]
        public void CopyConfigStopsWithoutASourceSectionOrWhenTheUserSaysNo(string appConfig, string caption)
        {
            using (var solution = WithProjects("Shop.UI.Process", "Shop.UI.Web"))
            using (var user = new User())
            {
                // The queued No only matters in the third case, where the confirmation is reached.
                user.MessageAnswers.Insert(0, "No");
                if (appConfig != null)
                    solution.WriteFile(solution.Find("Shop.UI.Process"), "app.config", appConfig);
                string web = solution.WriteFile(solution.Find("Shop.UI.Web"), "web.config", "<configuration />");

                solution.Host.Run(new CopyConfigAction { Project = solution.Find("Shop.UI.Process") });

                Assert.Equal(new[] { caption }, user.MessageCaptions);
                Assert.Equal("<configuration />", File.ReadAllText(web));
            }
        }

        [Theory]
        [InlineData("false", false)]
        [InlineData("TRUE", true)]
        public void PostUnfoldWiresTheTemplateProjects(string isBasic, bool uiProcessUsesBusiness)
        {
            using (var solution = WithProjects("Shop.Business.Entities", "Shop.Data", "Shop.Business", "Shop.Services.Contracts",
                "Shop.Services", "Shop.UI.Process", "Shop.UI.Web", "Shop.Hosts.Web", "Shop.Workflows.Activities", "Shop.Workflows.Designers"))
            {
                solution.Host.Run(new PostUnfoldAction { ProjectName = "Shop", IsBasic = isBasic });

                Assert.Contains("Shop.Business.Entities", solution.ReferencesOf("Shop.Data"));
                Assert.Contains("Shop.Data", solution.ReferencesOf("Shop.Business"));
                Assert.Contains("Shop.Services.Contracts", solution.ReferencesOf("Shop.Hosts.Web"));
                Assert.Contains("Shop.Workflows.Activities", solution.ReferencesOf("Shop.Workflows.Designers"));
                Assert.Equal(uiProcessUsesBusiness, solution.ReferencesOf("Shop.UI.Process").Contains("Shop.Business"));
                // Startup projects are set to the web host first and then the web UI, in that
                // order.
                Assert.Equal(new object[] { solution.Find("Shop.Hosts.Web").UniqueName, solution.Find("Shop.UI.Web").UniqueName },
                    solution.Dte.SolutionStub.StartupProjects);
                Assert.Equal("Shop.Workflows.Activities.VisualStudio.Design", solution.Find("Shop.Workflows.Designers").File.GetProperty("AssemblyName"));
            }
        }
    }
}
