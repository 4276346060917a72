using System.Collections.Generic;
using System.Text;

namespace WELRETRO.Newton.Motion
{
    /// <summary>
    /// Generates a business component a ticked entity, calling its data access component; the
    /// writes run in a TransactionScope.
    /// </summary>
    public class Motion : EntityGeneratorForm
    {
        /// <summary>
        /// Motion writes into the ".Business" project.
        /// </summary>
        public Motion(string projectName, string solutionFolder)
            : base(projectName, new[] { ".Business" }, "Motion - Business Component Generator", 0)
        {
        }

        protected override void Generate(List<string> items)
        {
            GeneratedFiles.Clear();
            foreach (string item in items)
            {
                EntityInfo entity = Entity(item);
                // Each operation creates its own data access component.
                string dac = "new " + entity.Name + "DAC()";
                var code = new StringBuilder();
                code.AppendLine("using System;");
                code.AppendLine("using System.Collections.Generic;");
                code.AppendLine("using System.Transactions;");
                code.AppendLine("using " + RootNamespace + ".Data;");
                code.AppendLine("using " + RootNamespace + ".Entities;");
                code.AppendLine();
                code.AppendLine("namespace " + RootNamespace + ".Business");
                code.AppendLine("{");
                code.AppendLine("    /// <summary>");
                code.AppendLine("    /// The business operations on " + entity.Name + ".");
                code.AppendLine("    /// </summary>");
                code.AppendLine("    public class " + entity.Name + "Component");
                code.AppendLine("    {");
                code.AppendLine("        public " + entity.Name + " Create(" + entity.Name + " entity)");
                code.AppendLine("        {");
                // The writes run in a TransactionScope. Disposing the scope without Complete rolls
                // the work back, so an exception from the data access component leaves nothing
                // committed. Select and SelectAll run without a scope.
                code.AppendLine("            using (var scope = new TransactionScope())");
                code.AppendLine("            {");
                // The result is taken first so that Complete runs before the return leaves the
                // using block.
                code.AppendLine("                " + entity.Name + " result = " + dac + ".Create(entity);");
                code.AppendLine("                scope.Complete();");
                code.AppendLine("                return result;");
                code.AppendLine("            }");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public " + entity.Name + " Select(" + entity.KeyParameters + ")");
                code.AppendLine("        {");
                // Reads pass the key arguments straight through, in the same order as
                // KeyParameters.
                code.AppendLine("            return " + dac + ".Select(" + entity.KeyArguments + ");");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public List<" + entity.Name + "> SelectAll()");
                code.AppendLine("        {");
                code.AppendLine("            return " + dac + ".SelectAll();");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public void Update(" + entity.Name + " entity)");
                code.AppendLine("        {");
                code.AppendLine("            using (var scope = new TransactionScope())");
                code.AppendLine("            {");
                code.AppendLine("                " + dac + ".Update(entity);");
                code.AppendLine("                scope.Complete();");
                code.AppendLine("            }");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public void Delete(" + entity.KeyParameters + ")");
                code.AppendLine("        {");
                code.AppendLine("            using (var scope = new TransactionScope())");
                code.AppendLine("            {");
                code.AppendLine("                " + dac + ".Delete(" + entity.KeyArguments + ");");
                code.AppendLine("                scope.Complete();");
                code.AppendLine("            }");
                code.AppendLine("        }");
                code.AppendLine("    }");
                code.Append("}");
                // The file is named after the entity, e.g. "OrderComponent.cs".
                GeneratedFiles[entity.Name + "Component.cs"] = code.ToString();
            }
        }
    }
}
