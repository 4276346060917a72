/*
 * Runs the project-setup action against a temporary solution and checks what it builds: solution
 * folders, projects, references, project properties and startup projects. The template chooser is
 * answered by a User whose handler, built by Choose, unticks the download, picks a preset, applies
 * any extra edits and clicks OK. Unfold wraps that for tests that need only a preset and an
 * optional target folder. One theory checks the namespace box's key filter directly, and the last
 * test cancels the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WELRETRO.Actions;
using Xunit;

namespace WELRETRO.Tests
{
    public class UnfoldTests
    {
        /// <summary>
        /// Answers the template chooser: no NuGet download, the preset, anything more, then OK.
        /// </summary>
        internal static Action<Form> Choose(string preset, Action<Form> more = null)
        {
            // The extra edits run after the preset is selected, so they act on the form as that
            // preset leaves it and are the last changes before OK is clicked.
            return form =>
            {
                User.Control<CheckBox>(form, "autoNuGet").Checked = false;
                User.Control<ComboBox>(form, "templateBox").SelectedItem = preset;
                if (more != null)
                    more(form);
                User.Control<Button>(form, "okButton").PerformClick();
            };
        }

        internal static void Unfold(TestSolution solution, string preset, EnvDTE.Project folder = null)
        {
            // The User's timers answer the chooser while Run shows it, and leaving the using block
            // stops them. A null folder runs the action with no project selected.
            using (new User(Choose(preset)))
            {
                solution.Host.Run(new SetupProjectsAction { Project = folder });
            }
        }

        [Fact]
        public void LayeredWebApplicationWithServicesHttpGivesFoldersProjectsReferencesAndStartupProjects()
        {
            using (var solution = new TestSolution())
            {
                // Held in a variable so its message captions can be checked after Run. Find
                // searches the whole tree, and Single fails unless exactly one webApiNode exists.
                var user = new User(Choose("Layered Web Application",
                    form => User.Control<TreeView>(form, "projectTree").Nodes.Find("webApiNode", true).Single().Checked = true));
                using (user)
                {
                    solution.Host.Run(new SetupProjectsAction());
                }

                // No message box appeared during setup.
                Assert.Empty(user.MessageCaptions);
                // Assert.Equal compares sequences in order, so the order of root folders and of
                // each folder's children is fixed along with their names.
                Assert.Equal(new[] { "Data", "Business", "Services", "Presentation", "Hosts", "Shared", "Tests" },
                    solution.Dte.SolutionStub.Roots.Select(r => r.Name));
                Assert.Equal(new[] { "Shop.Data" }, solution.Find("Data").Children.Select(c => c.Name));
                Assert.Equal(new[] { "Shop.Business", "Shop.Workflows.Activities", "Shop.Workflows.Designers", "Shop.Workflows" },
                    solution.Find("Business").Children.Select(c => c.Name));
                Assert.Equal(new[] { "Shop.UI.Process", "Shop.UI.Web" }, solution.Find("Presentation").Children.Select(c => c.Name));

                var data = solution.ReferencesOf("Shop.Data");
                Assert.Contains("Shop.Entities", data);
                Assert.Contains("Shop.Framework", data);
                Assert.Contains("Microsoft.Practices.EnterpriseLibrary.Data", data);
                Assert.DoesNotContain("System.Xml.Linq", data);
                // Filtering on the Shop. prefix leaves only project references, which are then
                // checked in order.
                Assert.Equal(new[] { "Shop.Business", "Shop.Entities", "Shop.Services.Contracts" },
                    solution.ReferencesOf("Shop.Services.Http").Where(r => r.StartsWith("Shop.")));
                Assert.Equal(new[] { "Shop.Data", "Shop.Business", "Shop.Entities", "Shop.Services", "Shop.Services.Contracts", "Shop.Services.Http", "Shop.Workflows", "Shop.Workflows.Activities", "Shop.Framework" },
                    solution.ReferencesOf("Shop.Hosts.Web").Where(r => r.StartsWith("Shop.")));
                // Projects sit two folders below the solution, as the startup paths below show, so
                // this output path points to a bin folder beside the solution.
                Assert.Equal(@"..\..\bin", solution.Find("Shop.Business").File.GetProperty("Debug", "OutputPath"));
                Assert.Equal("Shop.Workflows.Activities.VisualStudio.Design", solution.Find("Shop.Workflows.Designers").File.GetProperty("AssemblyName"));
                Assert.Equal(new[] { "Properties" }, solution.Find("Shop.Test").ProjectItems.Cast<EnvDTE.ProjectItem>().Select(i => i.Name));
                Assert.Equal(new object[] { @"Hosts\Shop.Hosts.Web\Shop.Hosts.Web.csproj", @"Presentation\Shop.UI.Web\Shop.UI.Web.csproj" },
                    solution.Dte.SolutionStub.StartupProjects);
                // If the Solution Explorer object is not a UIHierarchy, the condition is false and
                // the assertion passes. Otherwise, the Data node under the first item (items are
                // numbered from 1) must be collapsed.
                Assert.False(solution.Dte.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object is EnvDTE.UIHierarchy hierarchy
                    && hierarchy.UIHierarchyItems.Item(1).UIHierarchyItems.Item("Data").UIHierarchyItems.Expanded);
            }
        }

        [Theory]
        [InlineData("Basic 3-Layer Windows Forms Application", "Shop.UI.WinForms", false)]
        [InlineData("Layered WPF Application", "Shop.UI.Windows", true)]
        [InlineData("Layered Service Application", null, true)]
        public void EachPresetUnfoldsItsLayers(string preset, string uiProject, bool hasServices)
        {
            using (var solution = new TestSolution())
            {
                Unfold(solution, preset);

                // The Presentation folder exists exactly when the preset has a UI project.
                Assert.Equal(uiProject != null, solution.Find("Presentation") != null);
                Assert.Equal(hasServices, solution.Find("Shop.Services") != null);
                Assert.Equal(hasServices, solution.Find("Shop.Hosts.Web") != null);
                object[] startup = solution.Dte.SolutionStub.StartupProjects;
                if (uiProject != null)
                {
                    Assert.Contains(solution.Find(uiProject).UniqueName, startup);
                    Assert.Equal(@"..\..\bin", solution.Find(uiProject).File.GetProperty("Release", "OutputPath"));
                    Assert.Contains("Shop.UI.Process", solution.ReferencesOf(uiProject));
                }
                // Worked through the rows: WinForms has no services, giving 1; WPF has services
                // and a UI, giving 2; the service application has services but no UI, giving 2 - 1
                // = 1.
                Assert.Equal(hasServices ? 2 - (uiProject == null ? 1 : 0) : 1, startup.Length);
            }
        }

        [Fact]
        public void CloudPresetAddsTheCloudServiceWithTheWebProjectsAsRoles()
        {
            using (var solution = new TestSolution())
            {
                Unfold(solution, "Layered Cloud Web Application");

                Assert.Equal(new[] { "Shop.CloudService" }, solution.Find("Cloud").Children.Select(c => c.Name));
                // The cloud service references the two web projects, in this order.
                Assert.Equal(new[] { "Shop.UI.Web", "Shop.Hosts.Web" }, solution.ReferencesOf("Shop.CloudService"));
            }
        }

        [Fact]
        public void OnASolutionFolderTheLayersGoInsideItUnderItsNamespace()
        {
            using (var solution = new TestSolution())
            {
                // The folder is made before unfolding and passed as the action's Project, so the
                // layers nest under it.
                var api = solution.Dte.SolutionStub.AddSolutionFolder("Api");

                Unfold(solution, "Basic 3-Layer Web Application", api);

                Assert.Equal(new[] { "Api" }, solution.Dte.SolutionStub.Roots.Select(r => r.Name));
                Assert.Contains("Data", solution.Find("Api").Children.Select(c => c.Name));
                // The folder's name is added to the namespace, giving Shop.Api.Data rather than
                // Shop.Data.
                Assert.NotNull(solution.Find("Shop.Api.Data"));
                Assert.Equal("Data", solution.Find("Shop.Api.Data").ParentFolder.Name);
            }
        }

        [Fact]
        public void ProjectNamesFollowTheNamespaceAcrossPresetsAndFolderEdits()
        {
            using (var solution = new TestSolution())
            {
                // Choose first selects the basic preset. The edits then change the name, switch
                // preset, enable the folder, and change the name and folder again. Only the last
                // values, Mall and Apis, are expected in the project names.
                using (new User(Choose("Basic 3-Layer Web Application", form =>
                {
                    var name = User.Control<TextBox>(form, "nameBox");
                    var folder = User.Control<TextBox>(form, "folderBox");
                    name.Text = "Store";
                    User.Control<ComboBox>(form, "templateBox").SelectedItem = "Layered Web Application";
                    User.Control<CheckBox>(form, "folderCheck").Checked = true;
                    folder.Text = "Api";
                    name.Text = "Mall";
                    folder.Text = "Apis";
                })))
                {
                    solution.Host.Run(new SetupProjectsAction());
                }

                Assert.NotNull(solution.Find("Mall.Apis.Workflows"));
                Assert.NotNull(solution.Find("Mall.Apis.Services"));
                Assert.NotNull(solution.Find("Mall.Apis.Data"));
            }
        }

        [Fact]
        public void AnExistingProjectIsSkippedAndNotReferenced()
        {
            using (var solution = new TestSolution())
            {
                // The project is added before unfolding, so the preset's Shop.Data already exists.
                solution.AddProject("Data", "Shop.Data");

                Unfold(solution, "Basic 3-Layer Web Application");

                Assert.Single(solution.Dte.SolutionStub.AllNodes(), n => n.Name == "Shop.Data");
                Assert.Single(solution.Dte.SolutionStub.Roots, r => r.Name == "Data");
                // The skipped project is not referenced, while the projects the action creates
                // still are.
                Assert.DoesNotContain("Shop.Data", solution.ReferencesOf("Shop.Business"));
                Assert.Contains("Shop.Entities", solution.ReferencesOf("Shop.Business"));
            }
        }

        /// <summary>
        /// Rows: a letter passes on empty text; a digit or period fails at the start; a digit
        /// passes after letters; a period passes only after a letter, not after another period;
        /// space fails; Backspace passes.
        /// </summary>
        [Theory]
        [InlineData(Keys.S, "", true)]
        [InlineData(Keys.D1, "", false)]
        [InlineData(Keys.D1, "Shop", true)]
        [InlineData(Keys.OemPeriod, "", false)]
        [InlineData(Keys.OemPeriod, "Shop.", false)]
        [InlineData(Keys.OemPeriod, "Shop", true)]
        [InlineData(Keys.Space, "Shop", false)]
        [InlineData(Keys.Back, "Shop", true)]
        public void TheNamespaceTakesOnlyKeysOfADottedName(Keys key, string text, bool passes)
        {
            var e = new KeyEventArgs(key);

            CodeGenerator.Framework.FormUtils.ValidateName(e, text);

            // A key passes when ValidateName leaves SuppressKeyPress false.
            Assert.Equal(passes, !e.SuppressKeyPress);
        }

        [Fact]
        public void CancelLeavesTheSolutionUntouched()
        {
            // The only handler clicks Cancel on the chooser.
            using (var solution = new TestSolution())
            using (new User(form => User.Control<Button>(form, "cancelButton").PerformClick()))
            {
                solution.Host.Run(new SetupProjectsAction());

                Assert.Empty(solution.Dte.SolutionStub.Roots);
                // Nothing is added, and no solution file is written to disk.
                Assert.False(File.Exists(solution.Dte.SolutionStub.FilePath));
            }
        }
    }
}
