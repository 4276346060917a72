using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRETRO.Newton.Inertia
{
    /// <summary>
    /// Generates the entity classes of the ticked tables: one [DataContract] class a table, one
    /// [DataMember] property a column, with [Key] on the primary key.
    /// </summary>
    public class Inertia : DatabaseGeneratorForm
    {
        /// <summary>
        /// Inertia writes into the ".Entities" project.
        /// </summary>
        public Inertia(string projectName, string solutionFolder, string connectionString, string database)
            : base(projectName, ".Entities", connectionString, database, "Inertia - Entity Generator", 0)
        {
        }

        protected override void Generate(List<string> items)
        {
            // Clearing first drops files from an earlier run.
            GeneratedFiles.Clear();
            foreach (EntityInfo entity in ReadTables(items))
            {
                var code = new StringBuilder();
                code.AppendLine("using System;");
                code.AppendLine("using System.ComponentModel.DataAnnotations;");
                code.AppendLine("using System.Runtime.Serialization;");
                code.AppendLine();
                code.AppendLine("namespace " + RootNamespace + ".Entities");
                code.AppendLine("{");
                code.AppendLine("    /// <summary>");
                code.AppendLine("    /// A row of the " + entity.Table + " table.");
                code.AppendLine("    /// </summary>");
                code.AppendLine("    [DataContract]");
                code.AppendLine("    public class " + entity.Name);
                code.AppendLine("    {");
                foreach (EntityMember member in entity.Members)
                {
                    // Every key member gets [Key], so a composite key marks several properties.
                    if (member.IsKey)
                        code.AppendLine("        [Key]");
                    code.AppendLine("        [DataMember]");
                    code.AppendLine("        public " + member.TypeName + " " + member.Name + " { get; set; }");
                    // The blank line goes between properties only. The loop runs at least once, so
                    // Last() has an element.
                    if (member != entity.Members.Last())
                        code.AppendLine();
                }
                code.AppendLine("    }");
                code.Append("}");
                // The file is named after the entity, e.g. "Order.cs".
                GeneratedFiles[entity.Name + ".cs"] = code.ToString();
            }
        }
    }
}
