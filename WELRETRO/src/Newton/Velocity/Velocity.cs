/*
 * Writes, for every selected entity, a WCF service contract interface and a service class that
 * implements it by forwarding each call to the entity's business component. It then writes one
 * web.config and one app.config covering all those services. Generate clears its three
 * dictionaries and resolves the entities once into a list. It builds both the contract and the
 * service from the same key parameter and argument strings, so their signatures match. The
 * configuration step runs after the loop because ServiceConfig.Build takes the whole entity list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRETRO.Newton.Velocity
{
    /// <summary>
    /// Generates a WCF service a ticked entity: its contract (GeneratedContracts), the service through
    /// the business component (GeneratedFiles), and the system.serviceModel configuration of the
    /// web host and the other hosts (GeneratedConfig).
    /// </summary>
    public class Velocity : EntityGeneratorForm
    {
        /// <summary>
        /// Both dictionaries are created before any Generate call, since Generate clears them
        /// first.
        /// </summary>
        public Velocity(string projectName, string solutionFolder)
            : base(projectName, new[] { ".Services", ".Services.Contracts" }, "Velocity - Service Generator", 0)
        {
            GeneratedContracts = new Dictionary<string, string>();
            GeneratedConfig = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the generated service contracts, file name to content.
        /// </summary>
        public Dictionary<string, string> GeneratedContracts { get; private set; }

        /// <summary>
        /// Gets the generated configuration: "web.config" and "app.config".
        /// </summary>
        public Dictionary<string, string> GeneratedConfig { get; private set; }

        protected override void Generate(List<string> items)
        {
            GeneratedFiles.Clear();
            GeneratedContracts.Clear();
            GeneratedConfig.Clear();
            // Kept as a list because the per-entity loop reads it, then each of the two
            // configuration builds reads it again.
            List<EntityInfo> entities = items.Select(Entity).ToList();
            foreach (EntityInfo entity in entities)
            {
                string name = entity.Name;
                var contract = new StringBuilder();
                contract.AppendLine("using System;");
                contract.AppendLine("using System.Collections.Generic;");
                contract.AppendLine("using System.ServiceModel;");
                contract.AppendLine("using " + RootNamespace + ".Entities;");
                contract.AppendLine();
                contract.AppendLine("namespace " + RootNamespace + ".Services.Contracts");
                contract.AppendLine("{");
                contract.AppendLine("    [ServiceContract]");
                // Five operations, each marked [OperationContract] so WCF exposes it. Select and
                // Delete take the entity's key parameters; Create and Update take a whole entity.
                contract.AppendLine("    public interface I" + name + "Service");
                contract.AppendLine("    {");
                contract.AppendLine("        [OperationContract]");
                contract.AppendLine("        " + name + " Create(" + name + " entity);");
                contract.AppendLine();
                contract.AppendLine("        [OperationContract]");
                contract.AppendLine("        " + name + " Select(" + entity.KeyParameters + ");");
                contract.AppendLine();
                contract.AppendLine("        [OperationContract]");
                contract.AppendLine("        List<" + name + "> SelectAll();");
                contract.AppendLine();
                contract.AppendLine("        [OperationContract]");
                contract.AppendLine("        void Update(" + name + " entity);");
                contract.AppendLine();
                contract.AppendLine("        [OperationContract]");
                contract.AppendLine("        void Delete(" + entity.KeyParameters + ");");
                contract.AppendLine("    }");
                contract.Append("}");
                // Keyed by file name, so a repeated entity overwrites its earlier contract and
                // service.
                GeneratedContracts["I" + name + "Service.cs"] = contract.ToString();

                // Each service operation constructs a new component and makes one call on it, so
                // no component instance is shared between calls.
                string component = "new " + name + "Component()";
                var service = new StringBuilder();
                service.AppendLine("using System;");
                service.AppendLine("using System.Collections.Generic;");
                service.AppendLine("using " + RootNamespace + ".Business;");
                service.AppendLine("using " + RootNamespace + ".Entities;");
                service.AppendLine("using " + RootNamespace + ".Services.Contracts;");
                service.AppendLine();
                service.AppendLine("namespace " + RootNamespace + ".Services");
                service.AppendLine("{");
                // The class must keep the interface's five signatures. Both use
                // entity.KeyParameters, and the forwarding calls pass entity.KeyArguments in the
                // same key order.
                service.AppendLine("    public class " + name + "Service : I" + name + "Service");
                service.AppendLine("    {");
                service.AppendLine("        public " + name + " Create(" + name + " entity)");
                service.AppendLine("        {");
                service.AppendLine("            return " + component + ".Create(entity);");
                service.AppendLine("        }");
                service.AppendLine();
                service.AppendLine("        public " + name + " Select(" + entity.KeyParameters + ")");
                service.AppendLine("        {");
                service.AppendLine("            return " + component + ".Select(" + entity.KeyArguments + ");");
                service.AppendLine("        }");
                service.AppendLine();
                service.AppendLine("        public List<" + name + "> SelectAll()");
                service.AppendLine("        {");
                service.AppendLine("            return " + component + ".SelectAll();");
                service.AppendLine("        }");
                service.AppendLine();
                service.AppendLine("        public void Update(" + name + " entity)");
                service.AppendLine("        {");
                service.AppendLine("            " + component + ".Update(entity);");
                service.AppendLine("        }");
                service.AppendLine();
                service.AppendLine("        public void Delete(" + entity.KeyParameters + ")");
                service.AppendLine("        {");
                service.AppendLine("            " + component + ".Delete(" + entity.KeyArguments + ");");
                service.AppendLine("        }");
                service.AppendLine("    }");
                service.Append("}");
                GeneratedFiles[name + "Service.cs"] = service.ToString();
            }

            foreach (bool isWeb in new[] { true, false })
            {
                GeneratedConfig[isWeb ? "web.config" : "app.config"] = ServiceConfig.Build(entities, isWeb,
                    e => "relativeAddress=\"" + e.Name + "Service.svc\" service=\"" + RootNamespace + ".Services." + e.Name + "Service\"",
                    e => RootNamespace + ".Services." + e.Name + "Service",
                    e => RootNamespace + ".Services.Contracts.I" + e.Name + "Service",
                    e => "http://localhost:8080/" + e.Name + "Service");
            }
        }
    }
}
