using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WELRETRO.Newton.Momentum
{
    /// <summary>
    /// Generates a data access component a ticked table, deriving from DataAccessComponent: Create,
    /// Select by key, SelectAll, Update and Delete on Enterprise Library Data, with SQL built from the
    /// table's columns and key.
    /// </summary>
    public class Momentum : DatabaseGeneratorForm
    {
        private readonly TextBox connectionNameBox;

        public Momentum(string projectName, string solutionFolder, string connectionString, string database)
            : base(projectName, ".Data", connectionString, database, "Momentum - Data Access Generator", 28)
        {
            // The default name is the root namespace without its dots plus "Connection", e.g.
            // "My.App" gives "MyAppConnection".
            this.connectionNameBox = new TextBox { Name = "connectionNameBox", Location = new Point(110, 112), Size = new Size(290, 20), Text = RootNamespace.Replace(".", "") + "Connection" };
            this.optionsPanel.Controls.Add(new Label { Text = "Connection name:", Location = new Point(0, 115), AutoSize = true });
            this.optionsPanel.Controls.Add(this.connectionNameBox);
        }

        /// <summary>
        /// Gets the name of the connection string the components use.
        /// </summary>
        public string ConnectionName
        {
            // The box is read at generation time, so edits made before generating are used.
            get { return this.connectionNameBox.Text; }
        }

        /// <summary>
        /// Gets or sets whether DataAccessComponent.cs is generated too.
        /// </summary>
        public bool GenerateBaseClass { get; set; }

        /// <summary>
        /// Gets or sets whether the connection string goes into the web host's config.
        /// </summary>
        public bool AddConfig { get; set; }

        protected override void Generate(List<string> items)
        {
            GeneratedFiles.Clear();
            foreach (EntityInfo entity in ReadTables(items))
            {
                GeneratedFiles[entity.Name + "DAC.cs"] = DataAccessClass(entity);
            }
            // The components refer to CONNECTION_NAME. They compile only where a
            // DataAccessComponent defines it, either this one or one that already exists.
            if (GenerateBaseClass)
            {
                // The lines are joined with CRLF and there is no trailing newline.
                GeneratedFiles["DataAccessComponent.cs"] = string.Join("\r\n", new[]
                {
                    "namespace " + RootNamespace + ".Data",
                    "{",
                    "    /// <summary>",
                    "    /// The base of the data access components: the connection they use.",
                    "    /// </summary>",
                    "    public abstract class DataAccessComponent",
                    "    {",
                    "        protected const string CONNECTION_NAME = \"" + ConnectionName + "\";",
                    "    }",
                    "}"
                });
            }
        }

        private string DataAccessClass(EntityInfo entity)
        {
            List<EntityMember> keys = entity.Keys;
            // INSERT and SELECT both use Members order for columns. The INSERT value list below
            // uses the same order, so columns and values line up.
            string columns = string.Join(", ", entity.Members.Select(m => m.Column));
            // Columns are matched to parameters named after the member, e.g. "Id = @Id", or "A =
            // @A AND B = @B" for a composite key.
            string where = string.Join(" AND ", keys.Select(k => k.Column + " = @" + k.Name));
            // SET lists only the non-key members. The keys appear in WHERE instead.
            string sets = string.Join(", ", entity.Members.Where(m => !keys.Contains(m)).Select(m => m.Column + " = @" + m.Name));
            var code = new StringBuilder();
            code.AppendLine("using System;");
            code.AppendLine("using System.Collections.Generic;");
            code.AppendLine("using System.Data;");
            code.AppendLine("using System.Data.Common;");
            code.AppendLine("using Microsoft.Practices.EnterpriseLibrary.Data;");
            code.AppendLine("using " + RootNamespace + ".Entities;");
            code.AppendLine();
            code.AppendLine("namespace " + RootNamespace + ".Data");
            code.AppendLine("{");
            code.AppendLine("    /// <summary>");
            code.AppendLine("    /// Reads and writes the " + entity.Table + " table.");
            code.AppendLine("    /// </summary>");
            code.AppendLine("    public class " + entity.Name + "DAC : DataAccessComponent");
            code.AppendLine("    {");
            code.AppendLine("        private const string INSERT_SQL = \"INSERT INTO " + entity.Table + " (" + columns + ") VALUES (" + string.Join(", ", entity.Members.Select(m => "@" + m.Name)) + ")\";");
            code.AppendLine("        private const string SELECT_SQL = \"SELECT " + columns + " FROM " + entity.Table + " WHERE " + where + "\";");
            code.AppendLine("        private const string SELECT_ALL_SQL = \"SELECT " + columns + " FROM " + entity.Table + "\";");
            code.AppendLine("        private const string UPDATE_SQL = \"UPDATE " + entity.Table + " SET " + sets + " WHERE " + where + "\";");
            code.AppendLine("        private const string DELETE_SQL = \"DELETE FROM " + entity.Table + " WHERE " + where + "\";");
            code.AppendLine();
            code.AppendLine("        public " + entity.Name + " Create(" + entity.Name + " entity)");
            code.AppendLine("        {");
            code.AppendLine("            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);");
            code.AppendLine("            using (DbCommand command = db.GetSqlStringCommand(INSERT_SQL))");
            code.AppendLine("            {");
            // All members are bound, keys included, and the same entity is returned.
            AppendParameters(code, entity.Members, true);
            code.AppendLine("                db.ExecuteNonQuery(command);");
            code.AppendLine("            }");
            code.AppendLine("            return entity;");
            code.AppendLine("        }");
            code.AppendLine();
            code.AppendLine("        public " + entity.Name + " Select(" + entity.KeyParameters + ")");
            code.AppendLine("        {");
            code.AppendLine("            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);");
            code.AppendLine("            using (DbCommand command = db.GetSqlStringCommand(SELECT_SQL))");
            code.AppendLine("            {");
            // Select and Delete take their values from the method's key parameters, not from an
            // entity.
            AppendParameters(code, keys, false);
            code.AppendLine("                using (IDataReader reader = db.ExecuteReader(command))");
            code.AppendLine("                {");
            // Only the first row is read. No row gives null.
            code.AppendLine("                    return reader.Read() ? Load(reader) : null;");
            code.AppendLine("                }");
            code.AppendLine("            }");
            code.AppendLine("        }");
            code.AppendLine();
            code.AppendLine("        public List<" + entity.Name + "> SelectAll()");
            code.AppendLine("        {");
            code.AppendLine("            var result = new List<" + entity.Name + ">();");
            code.AppendLine("            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);");
            code.AppendLine("            using (DbCommand command = db.GetSqlStringCommand(SELECT_ALL_SQL))");
            code.AppendLine("            using (IDataReader reader = db.ExecuteReader(command))");
            code.AppendLine("            {");
            code.AppendLine("                while (reader.Read())");
            code.AppendLine("                    result.Add(Load(reader));");
            code.AppendLine("            }");
            code.AppendLine("            return result;");
            code.AppendLine("        }");
            code.AppendLine();
            code.AppendLine("        public void Update(" + entity.Name + " entity)");
            code.AppendLine("        {");
            code.AppendLine("            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);");
            code.AppendLine("            using (DbCommand command = db.GetSqlStringCommand(UPDATE_SQL))");
            code.AppendLine("            {");
            // All members are bound because UPDATE_SQL uses the non-keys in SET and the keys in
            // WHERE.
            AppendParameters(code, entity.Members, true);
            code.AppendLine("                db.ExecuteNonQuery(command);");
            code.AppendLine("            }");
            code.AppendLine("        }");
            code.AppendLine();
            code.AppendLine("        public void Delete(" + entity.KeyParameters + ")");
            code.AppendLine("        {");
            code.AppendLine("            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);");
            code.AppendLine("            using (DbCommand command = db.GetSqlStringCommand(DELETE_SQL))");
            code.AppendLine("            {");
            AppendParameters(code, keys, false);
            code.AppendLine("                db.ExecuteNonQuery(command);");
            code.AppendLine("            }");
            code.AppendLine("        }");
            code.AppendLine();
            code.AppendLine("        private static " + entity.Name + " Load(IDataRecord record)");
            code.AppendLine("        {");
            code.AppendLine("            var entity = new " + entity.Name + "();");
            foreach (EntityMember member in entity.Members)
                code.AppendLine("            entity." + member.Name + " = record[\"" + member.Column + "\"] == DBNull.Value ? default(" + member.TypeName + ") : (" + member.TypeName.TrimEnd('?') + ")record[\"" + member.Column + "\"];");
            code.AppendLine("            return entity;");
            code.AppendLine("        }");
            code.AppendLine("    }");
            code.Append("}");
            return code.ToString();
        }

        /// <summary>
        /// Adds a command parameter a member, valued from the entity or from the key parameters.
        /// </summary>
        private static void AppendParameters(StringBuilder code, IEnumerable<EntityMember> members, bool fromEntity)
        {
            foreach (EntityMember member in members)
            {
                // The parameter name "@" + Name matches the placeholders in the SQL constants. The
                // value is "entity.Name" or the key's ParameterName.
                code.AppendLine("                db.AddInParameter(command, \"@" + member.Name + "\", DbType." + Naming.DbType(member.TypeName) + ", "
                    + (fromEntity ? "entity." + member.Name : member.ParameterName) + ");");
            }
        }
    }
}
