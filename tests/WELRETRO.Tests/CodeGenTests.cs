/*
 * Tests each code generator end to end against a TestSolution whose layer projects build into a
 * shared bin folder, driving the generator dialogs through scripted answers. A test first prepares
 * its input: either real tables in a local MariaDB test database through MySqlConnector, or a
 * Shop.Entities.dll compiled from source into that bin folder. Generate then selects a target
 * project, runs LaunchCodeGenAction and hands each dialog that opens to the next answer in order.
 * The tests then read the written files, configs, opened documents and commands run. They also
 * check the prompt shown when an output file already exists, and the error messages that keep a
 * dialog open.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CodeGenerator.Framework;
using MySqlConnector;
using WELRETRO.Actions;
using WELRETRO.Stubs.VisualStudio;
using Xunit;

namespace WELRETRO.Tests
{
    public class CodeGenTests
    {
        /// <summary>
        /// The tests' own MariaDB user and database on this machine, made by .ci/run.
        /// </summary>
        private const string Server = "Data Source=127.0.0.1;Initial Catalog=;User ID=welretro;Password=welretro";
        /// <summary>
        /// Name of the test database; CreateTables and FromDatabase both put it in place of the
        /// empty Initial Catalog in Server.
        /// </summary>
        private const string TestDatabase = "welretro_test";

        /// <summary>
        /// The entity types the non-database generators work from: Customer has an int key and a
        /// nullable DateTime, and Invoice has a Guid key. The asserts later show the key property's
        /// name lowercased as the method parameter, so Number becomes number in Select(Guid number)
        /// and Id becomes id in Select(int id). Customer has no Email here, although the Customer
        /// table does.
        /// </summary>
        private const string EntitySource = @"
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
namespace Shop.Entities
{
    [DataContract] public class Customer { [Key, DataMember] public int Id { get; set; } [DataMember] public string Name { get; set; } [DataMember] public DateTime? Joined { get; set; } }
    [DataContract] public class Invoice { [Key, DataMember] public Guid Number { get; set; } [DataMember] public decimal Total { get; set; } }
}";

        /// <summary>
        /// Rebuilds both tables on every call, so each database test starts from the same schema
        /// whatever an earlier run left behind.
        /// </summary>
        private static void CreateTables()
        {
            // Server has an empty Initial Catalog, so the Replace turns it into Initial
            // Catalog=welretro_test for this connection only.
            using (var connection = new MySqlConnection(Server.Replace("Initial Catalog=", "Initial Catalog=" + TestDatabase)))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // One command runs the drop and both creates as separate statements. OrderLine
                // gets a composite primary key (OrderId, LineNo), Customer a single auto-increment
                // key, and Email and Joined are nullable.
                command.CommandText = "DROP TABLE IF EXISTS Customer, OrderLine; " +
                    "CREATE TABLE Customer (Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50) NOT NULL, Email VARCHAR(100) NULL, Joined DATETIME NULL); " +
                    "CREATE TABLE OrderLine (OrderId INT NOT NULL, LineNo INT NOT NULL, Amount DECIMAL(10,2) NOT NULL, PRIMARY KEY (OrderId, LineNo));";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Compiles EntitySource with the CodeDom C# provider into bin\Shop.Entities.dll, the same
        /// bin folder WithLayers points the projects' output to.
        /// </summary>
        private static void CompileEntities(TestSolution solution)
        {
            string bin = Path.Combine(solution.Folder, "bin");
            Directory.CreateDirectory(bin);
            var options = new CompilerParameters(new[] { "System.dll", "System.Runtime.Serialization.dll", "System.ComponentModel.DataAnnotations.dll" },
                Path.Combine(bin, "Shop.Entities.dll"));
            CompilerResults results = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(options, EntitySource);
            // Any compile error fails the test here, before a generator runs on a missing
            // assembly.
            Assert.Empty(results.Errors);
        }

        /// <summary>
        /// Adds class libraries that build into the solution's bin folder, as the unfolded layers do.
        /// </summary>
        private static TestSolution WithLayers(params string[] names)
        {
            var solution = new TestSolution();
            foreach (string name in names)
            {
                var project = solution.AddProject("Layers", name);
                // Sets OutputPath on the first build configuration; ..\..\bin climbs two folders
                // up from the project folder to reach the shared bin.
                project.ConfigurationManager.Item(1, "").Properties.Item("OutputPath").Value = @"..\..\bin";
            }
            return solution;
        }

        internal static void Tick(Form form, params string[] items)
        {
            // Every item must be in the list: IndexOf gives -1 for a missing one and
            // SetItemChecked does not accept that index.
            var list = User.Control<CheckedListBox>(form, "itemList");
            foreach (string item in items)
                list.SetItemChecked(list.Items.IndexOf(item), true);
        }

        internal static void Click(Form form, string button)
        {
            User.Control<Button>(form, button).PerformClick();
        }

        /// <summary>
        /// Answers a database generator: MariaDB through MySqlConnector, the test database, the tables.
        /// </summary>
        private static Action<Form> FromDatabase(params string[] tables)
        {
            // The answer sets the provider and connection string, clicks Connect, and only then
            // picks the database and ticks the tables before confirming.
            return form =>
            {
                User.Control<ComboBox>(form, "providerBox").SelectedItem = "MySqlConnector";
                User.Control<TextBox>(form, "connectionBox").Text = Server;
                Click(form, "connectButton");
                User.Control<ComboBox>(form, "databaseBox").SelectedItem = TestDatabase;
                Tick(form, tables);
                Click(form, "okButton");
            };
        }

        /// <summary>
        /// Answer for the generators that list entity types from the compiled assembly: tick the
        /// named types and click OK.
        /// </summary>
        private static Action<Form> Entities(params string[] names)
        {
            return form =>
            {
                Tick(form, names);
                Click(form, "okButton");
            };
        }

        /// <summary>
        /// Each answer handles one dialog, taken in the order the dialogs open; a test that expects
        /// a second dialog passes a second answer.
        /// </summary>
        private static User Generate(TestSolution solution, string generator, string target, params Action<Form>[] answers)
        {
            var user = new User(answers);
            // The user is disposed before it is returned, and callers still read its recorded
            // MessageCaptions afterwards.
            using (user)
            {
                // The target is either a project or a project item; for an item, its containing
                // project becomes the action's Project, and anything else fails the cast.
                object item = solution.Host.FindTarget(target);
                solution.Host.Select(item);
                var projectItem = item as EnvDTE.ProjectItem;
                solution.Host.Run(new LaunchCodeGenAction
                {
                    CodeGenName = generator,
                    Project = projectItem == null ? (EnvDTE.Project)item : projectItem.ContainingProject
                });
            }
            return user;
        }

        private static string Read(TestSolution solution, string project, string file)
        {
            return File.ReadAllText(Path.Combine(solution.Find(project).FolderPath, file));
        }

        [Fact]
        public void InertiaWritesAnEntityClassATable()
        {
            CreateTables();
            using (var solution = WithLayers("Shop.Entities"))
            {
                Generate(solution, "Inertia", "Shop.Entities", FromDatabase("Customer", "OrderLine"));

                string customer = Read(solution, "Shop.Entities", "Customer.cs");
                Assert.Contains("namespace Shop.Entities", customer);
                // Line endings are first normalized to \r\n, so this match of the attribute line
                // followed by the class line does not depend on the platform's newline.
                Assert.Contains("[DataContract]\r\n    public class Customer", customer.Replace(Environment.NewLine, "\r\n"));
                Assert.Contains("[Key]", customer);
                Assert.Contains("public int Id { get; set; }", customer);
                Assert.Contains("public string Email { get; set; }", customer);
                Assert.Contains("public DateTime? Joined { get; set; }", customer);
                // Counts [Key] markers by splitting: two markers give three pieces, and 3 - 1 = 2.
                // This matches OrderLine's two key columns, OrderId and LineNo.
                Assert.Equal(2, Read(solution, "Shop.Entities", "OrderLine.cs").Split(new[] { "[Key]" }, StringSplitOptions.None).Length - 1);
                // LaunchCodeGenAction.Database is read statically after the run and must hold the
                // database picked in the dialog.
                Assert.Equal(TestDatabase, LaunchCodeGenAction.Database);
            }
        }

        [Fact]
        public void MomentumWritesDataAccessAndTheConnectionStringOnce()
        {
            CreateTables();
            using (var solution = WithLayers("Shop.Data", "Shop.Hosts.Web"))
            {
                // The host's config starts with one unrelated connection string, which must
                // survive the merge.
                string webConfig = solution.WriteFile(solution.Find("Shop.Hosts.Web"), "Web.config",
                    "<configuration>\r\n  <connectionStrings>\r\n    <add name=\"Other\" connectionString=\"x\" />\r\n  </connectionStrings>\r\n</configuration>");

                Generate(solution, "Momentum", "Shop.Data", FromDatabase("Customer"));

                string dac = Read(solution, "Shop.Data", "CustomerDAC.cs");
                Assert.Contains("public class CustomerDAC : DataAccessComponent", dac);
                // The SELECT lists every column and filters on the single key Id, and the UPDATE
                // sets every non-key column.
                Assert.Contains("\"SELECT Id, Name, Email, Joined FROM Customer WHERE Id = @Id\"", dac);
                Assert.Contains("\"UPDATE Customer SET Name = @Name, Email = @Email, Joined = @Joined WHERE Id = @Id\"", dac);
                Assert.Contains("public void Delete(int id)", dac);
                Assert.Contains("CONNECTION_NAME = \"ShopConnection\"", Read(solution, "Shop.Data", "DataAccessComponent.cs"));
                // The file was written as Web.config and is read back as web.config; this relies
                // on a case-insensitive file system.
                string config = File.ReadAllText(Path.Combine(solution.Find("Shop.Hosts.Web").FolderPath, "web.config"));
                Assert.Contains("name=\"Other\"", config);
                // The new entry's connection string carries the database chosen in the dialog in
                // Initial Catalog, not the empty one typed into the connection box.
                Assert.Contains("<add name=\"ShopConnection\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=welretro_test;", config);

                // Replaces the config with an empty root, so the assert after the second run shows
                // that run did not write the connection string again.
                File.WriteAllText(webConfig.Replace("Web.config", "web.config"), "<configuration />");
                Generate(solution, "Momentum", "Shop.Data", FromDatabase("OrderLine"));

                // With a composite key, the WHERE clause joins one condition per key column with
                // AND.
                Assert.Contains("WHERE OrderId = @OrderId AND LineNo = @LineNo", Read(solution, "Shop.Data", "OrderLineDAC.cs"));
                Assert.Equal("<configuration />", File.ReadAllText(Path.Combine(solution.Find("Shop.Hosts.Web").FolderPath, "web.config")));
            }
        }

        [Fact]
        public void MotionWritesABusinessComponentAndKeepsItOpen()
        {
            using (var solution = WithLayers("Shop.Business"))
            {
                CompileEntities(solution);

                Generate(solution, "Motion", "Shop.Business", form =>
                {
                    // Both options are set before the entity is ticked, because Entities clicks OK
                    // and closes the dialog.
                    User.Control<CheckBox>(form, "keepOpenCheck").Checked = true;
                    User.Control<CheckBox>(form, "rebuildCheck").Checked = true;
                    Entities("Invoice")(form);
                });

                string component = Read(solution, "Shop.Business", "InvoiceComponent.cs");
                Assert.Contains("public class InvoiceComponent", component);
                Assert.Contains("using System;", component);
                Assert.Contains("public Invoice Select(Guid number)", component);
                Assert.Contains("new InvoiceDAC().Delete(number);", component);
                Assert.Contains("using (var scope = new TransactionScope())", component);
                // Only ticked types get a component; Customer exists in the assembly but was not
                // ticked.
                Assert.False(File.Exists(Path.Combine(solution.Find("Shop.Business").FolderPath, "CustomerComponent.cs")));
                Assert.Contains(Path.Combine(solution.Find("Shop.Business").FolderPath, "InvoiceComponent.cs"), solution.Dte.OpenDocuments);
                // The rebuild option runs exactly one command, and no other command is recorded.
                Assert.Equal(new[] { "Build.RebuildSelection" }, solution.Dte.CommandsRun);
            }
        }

        [Fact]
        public void VelocityWritesServicesContractsAndMergesTheirConfig()
        {
            using (var solution = WithLayers("Shop.Services", "Shop.Services.Contracts", "Shop.Hosts.Web"))
            {
                CompileEntities(solution);
                // Web.config already holds one service, which must survive the merge of the new
                // entries.
                string webConfig = solution.WriteFile(solution.Find("Shop.Hosts.Web"), "Web.config",
                    "<configuration><system.serviceModel><services><service name=\"Shop.Services.OldService\" /></services></system.serviceModel></configuration>");

                Generate(solution, "Velocity", "Shop.Services", Entities("Customer", "Invoice"));

                Assert.Contains("public class InvoiceService : IInvoiceService", Read(solution, "Shop.Services", "InvoiceService.cs"));
                Assert.Contains("Invoice Select(Guid number);", Read(solution, "Shop.Services.Contracts", "IInvoiceService.cs"));
                string web = Read(solution, "Shop.Hosts.Web", "Web.config");
                Assert.Contains("Shop.Services.OldService", web);
                // The host's Web.config gains a service element per ticked type plus an activation
                // with a .svc relative address. The Services project's App.config gets the service
                // elements but no serviceActivations.
                Assert.Contains("<service name=\"Shop.Services.CustomerService\">", web);
                Assert.Contains("relativeAddress=\"InvoiceService.svc\"", web);
                string app = Read(solution, "Shop.Services", "App.config");
                Assert.Contains("<service name=\"Shop.Services.InvoiceService\">", app);
                Assert.DoesNotContain("serviceActivations", app);
            }
        }

        [Fact]
        public void RelativityWritesControllersAndTheirWrappers()
        {
            using (var solution = WithLayers("Shop.Services.Http", "Shop.Services.Contracts"))
            {
                CompileEntities(solution);

                Generate(solution, "Relativity", "Shop.Services.Http", Entities("Invoice"));

                // The controller's parameter is named id even for the Guid key, unlike Motion's
                // number. The request and response wrappers go to Requests and Responses
                // subfolders of the contracts project.
                string controller = Read(solution, "Shop.Services.Http", "InvoiceController.cs");
                Assert.Contains("public class InvoiceController : ApiController", controller);
                Assert.Contains("public InvoiceResponse Get(Guid id)", controller);
                Assert.Contains("response.Items.Add(new InvoiceComponent().Select(id));", controller);
                Assert.Contains("public void Delete(Guid id)", controller);
                Assert.Contains("public Invoice Item { get; set; }", Read(solution, "Shop.Services.Contracts", @"Requests/InvoiceRequest.cs"));
                Assert.Contains("public List<Invoice> Items", Read(solution, "Shop.Services.Contracts", @"Responses/InvoiceResponse.cs"));
            }
        }

        [Fact]
        public void VectorWritesWorkflowsActivitiesDesignersAndTheWrapperOnce()
        {
            using (var solution = WithLayers("Shop.Workflows", "Shop.Workflows.Activities", "Shop.Workflows.Designers", "Shop.Hosts.Web"))
            {
                CompileEntities(solution);
                // The config's existing system.web element must still be there after the workflow
                // activation is added.
                solution.WriteFile(solution.Find("Shop.Hosts.Web"), "Web.config", "<configuration><system.web /></configuration>");

                Generate(solution, "Vector", "Shop.Workflows", Entities("Customer"));

                XDocument workflow = XDocument.Parse(Read(solution, "Shop.Workflows", "CustomerWorkflow.xaml"));
                XNamespace serviceModel = "http://schemas.microsoft.com/netfx/2009/xaml/servicemodel";
                XElement receive = workflow.Descendants(serviceModel + "Receive").Single();
                XElement activity = workflow.Descendants().Single(e => e.Name.LocalName == "CustomerActivity");
                // The Receive element's grandchildren must carry the activity's Message and then
                // Operation values, in that order, and the single SendReply grandchild must carry
                // its Result.
                Assert.Equal(receive.Elements().Elements().Select(e => e.Value), new[] { activity.Attribute("Message").Value, activity.Attribute("Operation").Value });
                Assert.Equal(activity.Attribute("Result").Value, workflow.Descendants(serviceModel + "SendReply").Single().Elements().Elements().Single().Value);
                Assert.Contains("class CustomerActivity : MessagingWrapperActivity<Customer>", Read(solution, "Shop.Workflows.Activities", "CustomerActivity.cs"));
                Assert.Contains("abstract class MessagingWrapperActivity<T>", Read(solution, "Shop.Workflows.Activities", "MessagingWrapperActivity.cs"));
                Assert.Contains("CustomerActivityDesigner", Read(solution, "Shop.Workflows.Designers", "CustomerActivityDesigner.xaml"));
                string web = Read(solution, "Shop.Hosts.Web", "Web.config");
                Assert.Contains("<system.web />", web);
                Assert.Contains("relativeAddress=\"CustomerWorkflow.xamlx\" service=\"Shop.Workflows.CustomerWorkflow, Shop.Workflows\"", web);
                Assert.Equal("Shop.Workflows.CustomerWorkflow", workflow.Root.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class").Value);
                // Takes the part of ServiceContractName after the first colon, up to any second
                // colon, and expects it as the endpoint contract in Web.config.
                Assert.Contains("contract=\"" + receive.Attribute("ServiceContractName").Value.Split(':')[1] + "\"", web);

                string existingFilePrompt = null;
                // The second answer would handle a prompt about an existing file.
                // existingFilePrompt staying null shows no such dialog opened, although
                // MessagingWrapperActivity.cs already exists from the first run.
                Generate(solution, "Vector", "Shop.Workflows", Entities("Invoice"), form =>
                {
                    existingFilePrompt = form.Text;
                    Click(form, "okButton");
                });

                Assert.Null(existingFilePrompt);
                Assert.Contains("Invoice", Read(solution, "Shop.Workflows.Activities", "InvoiceActivity.cs"));
            }
        }

        /// <summary>
        /// With a contracts project, the controller uses ChannelFactory and adds no service
        /// reference. Without one, it uses the generated client proxy, and
        /// Project.AddServiceReference is run once.
        /// </summary>
        [Theory]
        [InlineData(true, "ChannelFactory<ICustomerService>", 0)]
        [InlineData(false, "using (var service = new CustomerServiceClient())", 1)]
        public void ImpulseWritesControllersForMessagesOrTheServiceProxy(bool withContracts, string expected, int commands)
        {
            using (var solution = withContracts ? WithLayers("Shop.UI.Process", "Shop.Services.Contracts") : WithLayers("Shop.UI.Process"))
            {
                CompileEntities(solution);

                Generate(solution, "Impulse", "Shop.UI.Process", Entities("Customer"));

                Assert.Contains(expected, Read(solution, "Shop.UI.Process", "CustomerController.cs"));
                Assert.Equal(commands, solution.Dte.CommandsRun.Count(c => c == "Project.AddServiceReference"));
            }
        }

        /// <summary>
        /// The existing file holds Audit(). Overwrite drops it and adds Select, append keeps both,
        /// backup drops it but saves the old text to .bak, and cancel leaves the file as it was.
        /// </summary>
        [Theory]
        [InlineData("overwriteRadio")]
        [InlineData("appendRadio")]
        [InlineData("backupRadio")]
        [InlineData("cancelButton")]
        public void AnExistingFileIsOverwrittenAppendedToBackedUpOrKept(string choice)
        {
            using (var solution = WithLayers("Shop.Business"))
            {
                CompileEntities(solution);
                string old = "namespace Shop.Business\r\n{\r\n    public class CustomerComponent\r\n    {\r\n        public void Audit() { }\r\n    }\r\n}";
                string path = solution.WriteFile(solution.Find("Shop.Business"), "CustomerComponent.cs", old);

                var user = Generate(solution, "Motion", "Shop.Business", Entities("Customer"), form =>
                {
                    // The second dialog must be the existing-file prompt; Cancel closes it without
                    // choosing a radio button.
                    Assert.IsType<FileExistForm>(form);
                    if (choice == "cancelButton")
                    {
                        Click(form, choice);
                        return;
                    }
                    User.Control<RadioButton>(form, choice).Checked = true;
                    Click(form, "okButton");
                });

                string text = File.ReadAllText(path);
                Assert.Equal(choice == "cancelButton" || choice == "appendRadio", text.Contains("Audit()"));
                Assert.Equal(choice != "cancelButton", text.Contains("public Customer Select(int id)"));
                // Even when appending, the file holds exactly one CustomerComponent declaration.
                Assert.Equal(1, text.Split(new[] { "class CustomerComponent" }, StringSplitOptions.None).Length - 1);
                if (choice == "backupRadio")
                {
                    Assert.Equal(old, File.ReadAllText(path + ".bak"));
                    // The backup is also added to the project as an item of the None type.
                    Assert.Contains("CustomerComponent.cs.bak", solution.Find("Shop.Business").File.GetItems("None"));
                }
                else
                {
                    Assert.False(File.Exists(path + ".bak"));
                }
            }
        }

        [Fact]
        public void AppendIsNotOfferedForVector()
        {
            using (var solution = WithLayers("Shop.Workflows", "Shop.Workflows.Activities", "Shop.Workflows.Designers"))
            {
                CompileEntities(solution);
                // A file already exists at the workflow's path, so the existing-file prompt opens;
                // there the append option is disabled and OK overwrites it.
                solution.WriteFile(solution.Find("Shop.Workflows"), "CustomerWorkflow.xaml", "<Activity />");
                bool appendOffered = true;

                Generate(solution, "Vector", "Shop.Workflows", Entities("Customer"), form =>
                {
                    appendOffered = User.Control<RadioButton>(form, "appendRadio").Enabled;
                    Click(form, "okButton");
                });

                Assert.False(appendOffered);
                Assert.Contains("CustomerActivity", Read(solution, "Shop.Workflows", "CustomerWorkflow.xaml"));
            }
        }

        [Fact]
        public void MistakesAreShownAndTheDialogStaysOpen()
        {
            using (var solution = WithLayers("Shop.Business", "Shop.Data"))
            {
                bool stayedOpen = false;
                var user = Generate(solution, "Motion", "Shop.Business", form =>
                {
                    // With nothing ticked, OK must show a message and leave the dialog visible.
                    // Two messages with the Motion caption are recorded across the OK and Cancel
                    // clicks.
                    Click(form, "okButton");
                    stayedOpen = form.Visible;
                    Click(form, "cancelButton");
                });
                Assert.True(stayedOpen);
                Assert.Equal(new[] { "Motion - Business Component Generator", "Motion - Business Component Generator" }, user.MessageCaptions);

                user = Generate(solution, "Momentum", "Shop.Data", form =>
                {
                    User.Control<ComboBox>(form, "providerBox").SelectedItem = "MySqlConnector";
                    // A wrong password makes Connect fail with one message under the Momentum
                    // caption. The dialog stays open, and Cancel then writes no DAC file.
                    User.Control<TextBox>(form, "connectionBox").Text = Server.Replace("Password=welretro", "Password=wrong");
                    Click(form, "connectButton");
                    stayedOpen = form.Visible;
                    Click(form, "cancelButton");
                });
                Assert.True(stayedOpen);
                Assert.Equal(new[] { "Momentum - Data Access Generator" }, user.MessageCaptions);
                Assert.Empty(Directory.GetFiles(solution.Find("Shop.Data").FolderPath, "*DAC.cs"));
            }
        }
    }
}
