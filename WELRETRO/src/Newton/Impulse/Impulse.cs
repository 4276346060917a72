using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace WELRETRO.Newton.Impulse
{
    /// <summary>
    /// How a UI process controller reaches its service.
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// Through the proxy that Add Service Reference generates.
        /// </summary>
        WCF,

        /// <summary>
        /// Through a ChannelFactory of the service contract.
        /// </summary>
        Message
    }

    /// <summary>
    /// Generates a UI process controller a ticked entity, calling its service.
    /// </summary>
    public class Impulse : EntityGeneratorForm
    {
        private readonly ControllerType controllerType;
        private readonly CheckBox svcRefCheck;

        /// <summary>
        /// Impulse writes only into the ".UI.Process" project.
        /// </summary>
        public Impulse(string projectName, string solutionFolder, ControllerType controllerType)
            : base(projectName, new[] { ".UI.Process" }, "Impulse - UI Process Controller Generator", 24)
        {
            this.controllerType = controllerType;
            // The box starts ticked only for WCF, the mode whose controller uses the Add Service
            // Reference proxy. The user can still change it.
            this.svcRefCheck = new CheckBox { Name = "svcRefCheck", Text = "Launch the Add Service Reference dialog", Location = new Point(0, 0), Size = new Size(400, 20), Checked = controllerType == ControllerType.WCF };
            this.optionsPanel.Controls.Add(this.svcRefCheck);
        }

        /// <summary>
        /// Gets whether Add Service Reference runs after the files are written.
        /// </summary>
        public bool LaunchSvcRefDialog
        {
            get { return this.svcRefCheck.Checked; }
        }

        protected override void Generate(List<string> items)
        {
            // Clearing first keeps files of entities unticked since the last run out of the
            // result.
            GeneratedFiles.Clear();
            bool isWcf = this.controllerType == ControllerType.WCF;
            foreach (string item in items)
            {
                EntityInfo entity = Entity(item);
                string name = entity.Name;
                var code = new StringBuilder();
                code.AppendLine("using System;");
                code.AppendLine("using System.Collections.Generic;");
                code.AppendLine("using System.Linq;");
                code.AppendLine("using System.ServiceModel;");
                code.AppendLine("using " + RootNamespace + ".Entities;");
                // The contracts namespace is needed only for the channel mode. WCF mode uses the
                // proxy's own types.
                if (!isWcf)
                    code.AppendLine("using " + RootNamespace + ".Services.Contracts;");
                code.AppendLine();
                code.AppendLine("namespace " + RootNamespace + ".UI.Process");
                code.AppendLine("{");
                code.AppendLine("    public class " + name + "Controller");
                code.AppendLine("    {");
                if (!isWcf)
                {
                    // One static factory is shared by all calls of the controller. It is built
                    // from the endpoint configuration named after the contract, e.g. entity Order
                    // gives ChannelFactory<IOrderService>("IOrderService").
                    code.AppendLine("        private static readonly ChannelFactory<I" + name + "Service> factory = new ChannelFactory<I" + name + "Service>(\"I" + name + "Service\");");
                    code.AppendLine();
                }
                // Each row holds the return type, the signature and the call made on the service.
                // Select and Delete take the entity's key parameters.
                string[][] operations =
                {
                    new[] { name, "Create(" + name + " entity)", "Create(entity)" },
                    new[] { name, "Select(" + entity.KeyParameters + ")", "Select(" + entity.KeyArguments + ")" },
                    new[] { "List<" + name + ">", "SelectAll()", "SelectAll().ToList()" },
                    new[] { "void", "Update(" + name + " entity)", "Update(entity)" },
                    new[] { "void", "Delete(" + entity.KeyParameters + ")", "Delete(" + entity.KeyArguments + ")" }
                };
                foreach (string[] operation in operations)
                {
                    // Void operations get no return, e.g. "service.Update(entity);" against
                    // "return service.Create(entity);".
                    string call = (operation[0] == "void" ? "" : "return ") + "service." + operation[2] + ";";
                    code.AppendLine("        public " + operation[0] + " " + operation[1]);
                    code.AppendLine("        {");
                    if (isWcf)
                    {
                        // A new proxy is made and disposed for every call.
                        code.AppendLine("            using (var service = new " + name + "ServiceClient())");
                        code.AppendLine("            {");
                        code.AppendLine("                " + call);
                        code.AppendLine("            }");
                    }
                    else
                    {
                        code.AppendLine("            I" + name + "Service service = factory.CreateChannel();");
                        // The cast is needed because the contract interface is not IDisposable,
                        // but the channel CreateChannel returns implements IClientChannel. The
                        // using then closes it.
                        code.AppendLine("            using ((IClientChannel)service)");
                        code.AppendLine("            {");
                        code.AppendLine("                " + call);
                        code.AppendLine("            }");
                    }
                    code.AppendLine("        }");
                    // This adds a blank line between methods but not after the last. The rows are
                    // compared by reference.
                    if (operation != operations[operations.Length - 1])
                        code.AppendLine();
                }
                code.AppendLine("    }");
                code.Append("}");
                // The key is the file name, so two items with the same entity name leave only the
                // last one.
                GeneratedFiles[name + "Controller.cs"] = code.ToString();
            }
        }
    }
}
