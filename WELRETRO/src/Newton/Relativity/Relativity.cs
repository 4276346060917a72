/*
 * Builds, for each entity name passed to Generate, the C# source of an ASP.NET Web API controller
 * plus a request and a response contract class, and keeps all three as strings in dictionaries
 * keyed by file name. Generate clears the three dictionaries first, so each run holds only the
 * current selection. It then reads each entity's name and keys and writes the controller text line
 * by line. The controller creates a fresh business component in every action, and its actions
 * exchange the wrapper classes that Wrapper produces in the Services.Contracts namespace.
 */
using System.Collections.Generic;
using System.Text;

namespace WELRETRO.Newton.Relativity
{
    /// <summary>
    /// Generates a Web API controller a ticked entity through its business component, with its
    /// request and response wrappers.
    /// </summary>
    public class Relativity : EntityGeneratorForm
    {
        /// <summary>
        /// Both wrapper dictionaries are created here because Generate clears them before any use,
        /// and it would throw on a null dictionary.
        /// </summary>
        public Relativity(string projectName, string solutionFolder)
            : base(projectName, new[] { ".Services.Http" }, "Relativity - Http Service Generator", 0)
        {
            GeneratedRequestWrappers = new Dictionary<string, string>();
            GeneratedResponseWrappers = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the generated request wrappers, file name to content.
        /// </summary>
        public Dictionary<string, string> GeneratedRequestWrappers { get; private set; }

        /// <summary>
        /// Gets the generated response wrappers, file name to content.
        /// </summary>
        public Dictionary<string, string> GeneratedResponseWrappers { get; private set; }

        protected override void Generate(List<string> items)
        {
            GeneratedFiles.Clear();
            GeneratedRequestWrappers.Clear();
            GeneratedResponseWrappers.Clear();
            // Output is keyed by entity name, so an entity listed twice overwrites its own three
            // entries.
            foreach (string item in items)
            {
                EntityInfo entity = Entity(item);
                string name = entity.Name;
                string component = "new " + name + "Component()";
                // The route api/{controller}/{id} binds a single key only under the name "id".
                bool singleKey = entity.Keys.Count == 1;
                // Example: a single key of TypeName int gives the parameter "int id" and the
                // argument "id". With two or more keys, the entity's own KeyParameters and
                // KeyArguments strings are used unchanged.
                string keyParameters = singleKey ? entity.Keys[0].TypeName + " id" : entity.KeyParameters;
                string keyArguments = singleKey ? "id" : entity.KeyArguments;
                var code = new StringBuilder();
                code.AppendLine("using System;");
                code.AppendLine("using System.Web.Http;");
                code.AppendLine("using " + RootNamespace + ".Business;");
                code.AppendLine("using " + RootNamespace + ".Services.Contracts;");
                code.AppendLine();
                code.AppendLine("namespace " + RootNamespace + ".Services.Http");
                code.AppendLine("{");
                code.AppendLine("    public class " + name + "Controller : ApiController");
                code.AppendLine("    {");
                code.AppendLine("        public " + name + "Response Get()");
                code.AppendLine("        {");
                code.AppendLine("            return new " + name + "Response { Items = " + component + ".SelectAll() };");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public " + name + "Response Get(" + keyParameters + ")");
                code.AppendLine("        {");
                // The single-item actions rely on the response wrapper initialising Items to an
                // empty list, so Add needs no null check.
                code.AppendLine("            var response = new " + name + "Response();");
                code.AppendLine("            response.Items.Add(" + component + ".Select(" + keyArguments + "));");
                code.AppendLine("            return response;");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public " + name + "Response Post(" + name + "Request request)");
                code.AppendLine("        {");
                code.AppendLine("            var response = new " + name + "Response();");
                code.AppendLine("            response.Items.Add(" + component + ".Create(request.Item));");
                code.AppendLine("            return response;");
                code.AppendLine("        }");
                code.AppendLine();
                // Put is void and reads the entity from the request wrapper's Item, as Post does.
                code.AppendLine("        public void Put(" + name + "Request request)");
                code.AppendLine("        {");
                code.AppendLine("            " + component + ".Update(request.Item);");
                code.AppendLine("        }");
                code.AppendLine();
                code.AppendLine("        public void Delete(" + keyParameters + ")");
                code.AppendLine("        {");
                code.AppendLine("            " + component + ".Delete(" + keyArguments + ");");
                code.AppendLine("        }");
                code.AppendLine("    }");
                // Append rather than AppendLine leaves the file without a trailing line break,
                // like the wrappers.
                code.Append("}");
                GeneratedFiles[name + "Controller.cs"] = code.ToString();
                // The request wrapper carries one Item. The response wrapper carries an Items list
                // that starts empty, which the Get-by-key and Post actions above add to.
                GeneratedRequestWrappers[name + "Request.cs"] = Wrapper(name + "Request", "public " + name + " Item { get; set; }");
                GeneratedResponseWrappers[name + "Response.cs"] = Wrapper(name + "Response", "public List<" + name + "> Items { get; set; } = new List<" + name + ">();");
            }
        }

        /// <summary>
        /// Returns a one-member data-contract class in Services.Contracts, with its lines joined by
        /// CRLF and no trailing break. member is the full property declaration; it sits under
        /// [DataMember] so the data contract serializer includes it. The Entities using lets it
        /// name the entity type.
        /// </summary>
        private string Wrapper(string className, string member)
        {
            return string.Join("\r\n", new[]
            {
                "using System.Collections.Generic;",
                "using System.Runtime.Serialization;",
                "using " + RootNamespace + ".Entities;",
                "",
                "namespace " + RootNamespace + ".Services.Contracts",
                "{",
                "    [DataContract]",
                "    public class " + className,
                "    {",
                "        [DataMember]",
                "        " + member,
                "    }",
                "}"
            });
        }
    }
}
