using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CodeGenerator.Framework;
using Newton.Providers;

namespace WELRETRO.Newton
{
    /// <summary>
    /// A generator that works from the tables of a database: a provider, a server connection string
    /// with an empty "Initial Catalog=", the server's databases, and the chosen database's tables.
    /// </summary>
    public class DatabaseGeneratorForm : CodeGeneratorForm
    {
        private const string DefaultConnectionString = "Data Source=.;Initial Catalog=;Integrated Security=True";

        protected readonly ComboBox providerBox;
        protected readonly TextBox connectionBox;
        protected readonly Button connectButton;
        protected readonly ComboBox databaseBox;
        private readonly string initialDatabase;
        private SchemaProvider schema;

        /// <summary>
        /// Gets or sets the connection string used last.
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the database used last.
        /// </summary>
        public static string Database { get; set; }

        public DatabaseGeneratorForm(string projectName, string layerSuffix, string connectionString, string database, string title, int extraHeight)
            : base(title, "Tables:", 112 + extraHeight)
        {
            this.RootNamespace = Naming.RootOf(projectName, layerSuffix);
            this.providerBox = new ComboBox { Name = "providerBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 0), Size = new Size(290, 21) };
            this.connectionBox = new TextBox { Name = "connectionBox", Location = new Point(110, 28), Size = new Size(290, 20) };
            this.connectButton = new Button { Name = "connectButton", Text = "Connect", Location = new Point(325, 54), Size = new Size(75, 23) };
            this.databaseBox = new ComboBox { Name = "databaseBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 84), Size = new Size(290, 21) };
            this.optionsPanel.Controls.AddRange(new Control[]
            {
                new Label { Text = "Provider:", Location = new Point(0, 3), Size = new Size(100, 16) }, this.providerBox,
                new Label { Text = "Server:", Location = new Point(0, 31), Size = new Size(100, 16) }, this.connectionBox, this.connectButton,
                new Label { Text = "Database:", Location = new Point(0, 87), Size = new Size(100, 16) }, this.databaseBox
            });

            foreach (DataRow row in DbProviderFactories.GetFactoryClasses().Rows)
                this.providerBox.Items.Add(row["InvariantName"]);
            this.providerBox.SelectedItem = this.providerBox.Items.Contains(SchemaProvider.DefaultProvider) ? (object)SchemaProvider.DefaultProvider : null;
            this.connectionBox.Text = string.IsNullOrEmpty(connectionString) ? DefaultConnectionString : connectionString;
            this.initialDatabase = database;
            this.connectButton.Click += new EventHandler(this.connectButton_Click);
            this.databaseBox.SelectedIndexChanged += new EventHandler(this.databaseBox_SelectedIndexChanged);
        }

        /// <summary>
        /// Gets the project name less its layer suffix.
        /// </summary>
        protected string RootNamespace { get; private set; }

        /// <summary>
        /// Reads the ticked tables as entities.
        /// </summary>
        protected List<EntityInfo> ReadTables(List<string> tables)
        {
            string database = (string)this.databaseBox.SelectedItem;
            ConnectionString = this.connectionBox.Text;
            Database = database;
            return tables.Select(t => new EntityInfo(Naming.Identifier(t), this.schema.GetColumns(database, t).Select(c => new EntityMember
            {
                Name = Naming.Identifier(c.Name),
                TypeName = Naming.ClrType(c.DataType, c.IsNullable),
                IsKey = c.IsPrimaryKey,
                Column = c.Name
            }).ToList()) { Table = t }).ToList();
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.schema = new SchemaProvider(this.connectionBox.Text, (string)this.providerBox.SelectedItem);
                List<string> databases = this.schema.GetDatabases();
                this.databaseBox.Items.Clear();
                this.databaseBox.Items.AddRange(databases.Cast<object>().ToArray());
                if (databases.Contains(this.initialDatabase))
                    this.databaseBox.SelectedItem = this.initialDatabase;
            }
            catch (Exception ex)
            {
                FormUtils.ShowError(this, "The server could not be reached: " + ex.Message, this.Text);
            }
        }

        private void databaseBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.SetItems(this.schema.GetTables((string)this.databaseBox.SelectedItem));
            }
            catch (Exception ex)
            {
                FormUtils.ShowError(this, "The tables could not be read: " + ex.Message, this.Text);
            }
        }
    }

    /// <summary>
    /// A generator that works from the entity classes of "&lt;root&gt;.Entities.dll" in the output path.
    /// </summary>
    public class EntityGeneratorForm : CodeGeneratorForm
    {
        private readonly Dictionary<string, EntityInfo> entities = new Dictionary<string, EntityInfo>();

        public EntityGeneratorForm(string projectName, string[] layerSuffixes, string title, int optionsHeight)
            : base(title, "Entities:", optionsHeight)
        {
            this.RootNamespace = layerSuffixes.Select(s => Naming.RootOf(projectName, s)).OrderBy(r => r.Length).First();
        }

        /// <summary>
        /// Gets the project name less its layer suffix.
        /// </summary>
        protected string RootNamespace { get; private set; }

        /// <summary>
        /// Gets the entity of a ticked item.
        /// </summary>
        protected EntityInfo Entity(string name)
        {
            return this.entities[name];
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string assembly = Path.Combine(this.OutputPath ?? string.Empty, this.RootNamespace + ".Entities.dll");
            if (!File.Exists(assembly))
            {
                FormUtils.ShowError(this, string.Format("The entity assembly {0} was not found. Build the Entities project first.", assembly), this.Text);
                return;
            }
            foreach (Type type in Assembly.Load(File.ReadAllBytes(assembly)).GetTypes().Where(t => t.IsClass && t.IsPublic && !t.IsAbstract).OrderBy(t => t.Name))
            {
                this.entities[type.Name] = new EntityInfo(type.Name, type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => new EntityMember
                {
                    Name = p.Name,
                    TypeName = Naming.TypeName(p.PropertyType),
                    IsKey = p.CustomAttributes.Any(a => a.AttributeType.Name == "KeyAttribute")
                }).ToList());
            }
            this.SetItems(this.entities.Keys);
        }
    }

    /// <summary>
    /// The system.serviceModel configuration the service generators write.
    /// </summary>
    public static class ServiceConfig
    {
        /// <summary>
        /// Builds a configuration with one service an entity: for web.config with its
        /// serviceActivations entry, for app.config with an address of its own.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="isWeb">Whether the configuration is web.config.</param>
        /// <param name="activation">The attributes of an entity's serviceActivations entry.</param>
        /// <param name="service">The service name of an entity.</param>
        /// <param name="contract">The contract of an entity's endpoint.</param>
        /// <param name="address">The address of an entity's endpoint in app.config.</param>
        public static string Build(List<EntityInfo> entities, bool isWeb, Func<EntityInfo, string> activation,
            Func<EntityInfo, string> service, Func<EntityInfo, string> contract, Func<EntityInfo, string> address)
        {
            var config = new StringBuilder();
            config.AppendLine("<configuration>");
            config.AppendLine("  <system.serviceModel>");
            if (isWeb)
            {
                config.AppendLine("    <serviceHostingEnvironment>");
                config.AppendLine("      <serviceActivations>");
                foreach (EntityInfo entity in entities)
                    config.AppendLine("        <add " + activation(entity) + " />");
                config.AppendLine("      </serviceActivations>");
                config.AppendLine("    </serviceHostingEnvironment>");
            }
            config.AppendLine("    <services>");
            foreach (EntityInfo entity in entities)
            {
                config.AppendLine("      <service name=\"" + service(entity) + "\">");
                config.AppendLine("        <endpoint address=\"" + (isWeb ? "" : address(entity)) + "\" binding=\"basicHttpBinding\" contract=\"" + contract(entity) + "\" />");
                config.AppendLine("      </service>");
            }
            config.AppendLine("    </services>");
            config.AppendLine("  </system.serviceModel>");
            config.Append("</configuration>");
            return config.ToString();
        }
    }

    /// <summary>
    /// Names and types in the generated code.
    /// </summary>
    public static class Naming
    {
        /// <summary>
        /// Gives the project name less the layer suffix: "Shop.Data" and ".Data" give "Shop"; a name
        /// without the suffix stays whole.
        /// </summary>
        public static string RootOf(string projectName, string layerSuffix)
        {
            int position = projectName.LastIndexOf(layerSuffix, StringComparison.OrdinalIgnoreCase);
            return position > 0 ? projectName.Remove(position) : projectName;
        }

        /// <summary>
        /// Makes a C# identifier of a table or column name: "order item" gives "order_item".
        /// </summary>
        public static string Identifier(string name)
        {
            string identifier = Regex.Replace(name, @"[^\w]", "_");
            return char.IsDigit(identifier[0]) ? "_" + identifier : identifier;
        }

        /// <summary>
        /// Gives the C# type of a database column type; a nullable value type for a nullable column.
        /// </summary>
        public static string ClrType(string dataType, bool isNullable)
        {
            string type;
            switch (dataType.ToLowerInvariant())
            {
                case "int": case "integer": case "mediumint": type = "int"; break;
                case "bigint": type = "long"; break;
                case "smallint": type = "short"; break;
                case "tinyint": type = "byte"; break;
                case "bit": case "bool": case "boolean": type = "bool"; break;
                case "decimal": case "numeric": case "money": case "smallmoney": type = "decimal"; break;
                case "float": case "double": type = "double"; break;
                case "real": type = "float"; break;
                case "date": case "datetime": case "datetime2": case "smalldatetime": case "timestamp": type = "DateTime"; break;
                case "datetimeoffset": type = "DateTimeOffset"; break;
                case "time": type = "TimeSpan"; break;
                case "uniqueidentifier": type = "Guid"; break;
                case "binary": case "varbinary": case "image": case "blob": case "tinyblob": case "mediumblob": case "longblob": case "rowversion": return "byte[]";
                case "sql_variant": return "object";
                default: return "string";
            }
            return isNullable ? type + "?" : type;
        }

        /// <summary>
        /// Gives the C# name of a property type: "int?", "string", "List&lt;Order&gt;".
        /// </summary>
        public static string TypeName(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return TypeName(underlying) + "?";
            if (type.IsArray)
                return TypeName(type.GetElementType()) + "[]";
            if (type.IsGenericType)
                return type.Name.Remove(type.Name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ">";
            switch (type.FullName)
            {
                case "System.Int32": return "int";
                case "System.Int64": return "long";
                case "System.Int16": return "short";
                case "System.Byte": return "byte";
                case "System.Boolean": return "bool";
                case "System.Decimal": return "decimal";
                case "System.Double": return "double";
                case "System.Single": return "float";
                case "System.String": return "string";
                case "System.Object": return "object";
                default: return type.Name;
            }
        }

        /// <summary>
        /// Gives the DbType member for a C# type name, for Enterprise Library parameters.
        /// </summary>
        public static string DbType(string typeName)
        {
            switch (typeName.TrimEnd('?'))
            {
                case "int": return "Int32";
                case "long": return "Int64";
                case "short": return "Int16";
                case "byte": return "Byte";
                case "bool": return "Boolean";
                case "decimal": return "Decimal";
                case "double": return "Double";
                case "float": return "Single";
                case "DateTime": return "DateTime";
                case "DateTimeOffset": return "DateTimeOffset";
                case "TimeSpan": return "Time";
                case "Guid": return "Guid";
                case "byte[]": return "Binary";
                case "object": return "Object";
                default: return "String";
            }
        }
    }
}
