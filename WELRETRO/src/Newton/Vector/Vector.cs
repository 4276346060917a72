/*
 * Produces four kinds of text for every selected entity. The first is a XAML workflow service that
 * receives an entity with an operation name, runs a code activity and replies with the result. The
 * second is the C# activity that performs the operation through the entity's business component,
 * and the third is a minimal activity designer. Once per run it also builds a web.config and an
 * app.config from all entities. Generate clears all four dictionaries and resolves the entities
 * once into a list, which both the per-entity loop and the configuration step read. The activities
 * derive from a generic messaging base class, which is written out only when
 * GenerateMessagingWrapperClass is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRETRO.Newton.Vector
{
    /// <summary>
    /// Generates a workflow a ticked entity (GeneratedWorkflowFiles), its activity through the
    /// business component (GeneratedFiles), the activity's designer (GeneratedDesignerFiles), and the
    /// workflow service configuration (GeneratedConfigFiles).
    /// </summary>
    public class Vector : EntityGeneratorForm
    {
        /// <summary>
        /// The three extra dictionaries are created here because Generate clears them before
        /// writing; GeneratedFiles comes from the base form.
        /// </summary>
        public Vector(string projectName, string solutionFolder)
            : base(projectName, new[] { ".Workflows", ".Workflows.Activities", ".Workflows.Designers" }, "Vector - Workflow Generator", 0)
        {
            GeneratedWorkflowFiles = new Dictionary<string, string>();
            GeneratedDesignerFiles = new Dictionary<string, string>();
            GeneratedConfigFiles = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the generated workflows, file name to content.
        /// </summary>
        public Dictionary<string, string> GeneratedWorkflowFiles { get; private set; }

        /// <summary>
        /// Gets the generated activity designers, file name to content.
        /// </summary>
        public Dictionary<string, string> GeneratedDesignerFiles { get; private set; }

        /// <summary>
        /// Gets the generated configuration: "web.config" and "app.config".
        /// </summary>
        public Dictionary<string, string> GeneratedConfigFiles { get; private set; }

        /// <summary>
        /// Gets or sets whether MessagingWrapperActivity.cs, the activities' base, is generated too.
        /// </summary>
        public bool GenerateMessagingWrapperClass { get; set; }

        protected override void Generate(List<string> items)
        {
            GeneratedFiles.Clear();
            GeneratedWorkflowFiles.Clear();
            GeneratedDesignerFiles.Clear();
            GeneratedConfigFiles.Clear();
            // One string serves as both the activities' namespace and their assembly name, and the
            // workflow's a: prefix uses it for both.
            string activities = RootNamespace + ".Workflows.Activities";
            // Materialised once so Entity runs a single time per item, although the list is read
            // again by each of the two configuration builds.
            List<EntityInfo> entities = items.Select(Entity).ToList();
            foreach (EntityInfo entity in entities)
            {
                string name = entity.Name;
                // Per message, Receive may create a new workflow instance and binds the incoming
                // entity and operation name to the message and operation variables. The entity's
                // activity then writes its output into result, and SendReply, tied to the Receive
                // by its x:Name "request", sends result back. The contract name I{name}Workflow is
                // the same string the configuration step passes as contract.
                GeneratedWorkflowFiles[name + "Workflow.xaml"] = string.Join("\r\n", new[]
                {
                    "<Activity x:Class=\"" + RootNamespace + ".Workflows." + name + "Workflow\"",
                    "          xmlns=\"http://schemas.microsoft.com/netfx/2009/xaml/activities\"",
                    "          xmlns:p=\"http://schemas.microsoft.com/netfx/2009/xaml/servicemodel\"",
                    "          xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"",
                    "          xmlns:c=\"http://tempuri.org/\"",
                    "          xmlns:e=\"clr-namespace:" + RootNamespace + ".Entities;assembly=" + RootNamespace + ".Entities\"",
                    "          xmlns:a=\"clr-namespace:" + activities + ";assembly=" + activities + "\">",
                    "  <Sequence DisplayName=\"" + name + " Workflow\">",
                    "    <Sequence.Variables>",
                    "      <Variable x:TypeArguments=\"e:" + name + "\" Name=\"message\" />",
                    "      <Variable x:TypeArguments=\"x:String\" Name=\"operation\" />",
                    "      <Variable x:TypeArguments=\"e:" + name + "\" Name=\"result\" />",
                    "    </Sequence.Variables>",
                    "    <p:Receive x:Name=\"request\" CanCreateInstance=\"True\" OperationName=\"Process\" ServiceContractName=\"c:I" + name + "Workflow\">",
                    "      <p:ReceiveParametersContent>",
                    "        <OutArgument x:TypeArguments=\"e:" + name + "\" x:Key=\"message\">[message]</OutArgument>",
                    "        <OutArgument x:TypeArguments=\"x:String\" x:Key=\"operation\">[operation]</OutArgument>",
                    "      </p:ReceiveParametersContent>",
                    "    </p:Receive>",
                    "    <a:" + name + "Activity Message=\"[message]\" Operation=\"[operation]\" Result=\"[result]\" />",
                    "    <p:SendReply Request=\"{x:Reference request}\">",
                    "      <p:SendParametersContent>",
                    "        <InArgument x:TypeArguments=\"e:" + name + "\" x:Key=\"result\">[result]</InArgument>",
                    "      </p:SendParametersContent>",
                    "    </p:SendReply>",
                    "  </Sequence>",
                    "</Activity>"
                });
                // The designer is only a labelled box showing the entity name, in the Designers
                // namespace.
                GeneratedDesignerFiles[name + "ActivityDesigner.xaml"] = string.Join("\r\n", new[]
                {
                    "<sap:ActivityDesigner x:Class=\"" + RootNamespace + ".Workflows.Designers." + name + "ActivityDesigner\"",
                    "                      xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"",
                    "                      xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"",
                    "                      xmlns:sap=\"clr-namespace:System.Activities.Presentation;assembly=System.Activities.Presentation\">",
                    "  <TextBlock Text=\"" + name + "\" />",
                    "</sap:ActivityDesigner>"
                });

                var code = new StringBuilder();
                code.AppendLine("using System.Activities;");
                code.AppendLine("using " + RootNamespace + ".Business;");
                code.AppendLine("using " + RootNamespace + ".Entities;");
                code.AppendLine();
                code.AppendLine("namespace " + activities);
                code.AppendLine("{");
                code.AppendLine("    /// <summary>");
                code.AppendLine("    /// Runs an operation of " + name + "Component: Create, Update or Delete.");
                code.AppendLine("    /// </summary>");
                // Process overrides the base class's abstract method; the base's Execute passes in
                // the entity from the Message argument and returns Process's value as the
                // activity's Result.
                code.AppendLine("    public sealed class " + name + "Activity : MessagingWrapperActivity<" + name + ">");
                code.AppendLine("    {");
                code.AppendLine("        public InArgument<string> Operation { get; set; }");
                code.AppendLine();
                code.AppendLine("        protected override " + name + " Process(CodeActivityContext context, " + name + " entity)");
                code.AppendLine("        {");
                code.AppendLine("            var component = new " + name + "Component();");
                // Any operation other than Create, Update or Delete, null included, reaches the
                // default branch and selects the stored entity by its keys.
                code.AppendLine("            switch (Operation.Get(context))");
                code.AppendLine("            {");
                code.AppendLine("                case \"Create\":");
                code.AppendLine("                    return component.Create(entity);");
                // Update and Delete return the incoming entity unchanged, so the reply always
                // carries an entity.
                code.AppendLine("                case \"Update\":");
                code.AppendLine("                    component.Update(entity);");
                code.AppendLine("                    return entity;");
                code.AppendLine("                case \"Delete\":");
                // Keys are passed in the entity's key order, e.g. keys Id and Code give
                // component.Delete(entity.Id, entity.Code).
                code.AppendLine("                    component.Delete(" + string.Join(", ", entity.Keys.Select(k => "entity." + k.Name)) + ");");
                code.AppendLine("                    return entity;");
                code.AppendLine("                default:");
                code.AppendLine("                    return component.Select(" + string.Join(", ", entity.Keys.Select(k => "entity." + k.Name)) + ");");
                code.AppendLine("            }");
                code.AppendLine("        }");
                code.AppendLine("    }");
                code.Append("}");
                GeneratedFiles[name + "Activity.cs"] = code.ToString();
            }
            // Written once rather than per entity, since one generic base serves every activity;
            // with the flag off, no base class is added to GeneratedFiles.
            if (GenerateMessagingWrapperClass)
            {
                // Because the class derives from CodeActivity<T>, the value Process returns
                // becomes the activity's Result, which the workflow binds to its result variable.
                GeneratedFiles["MessagingWrapperActivity.cs"] = string.Join("\r\n", new[]
                {
                    "using System.Activities;",
                    "",
                    "namespace " + activities,
                    "{",
                    "    /// <summary>",
                    "    /// The base of the generated activities: takes the message's entity and gives the result.",
                    "    /// </summary>",
                    "    public abstract class MessagingWrapperActivity<T> : CodeActivity<T>",
                    "    {",
                    "        public InArgument<T> Message { get; set; }",
                    "",
                    "        protected override T Execute(CodeActivityContext context)",
                    "        {",
                    "            return Process(context, Message.Get(context));",
                    "        }",
                    "",
                    "        protected abstract T Process(CodeActivityContext context, T entity);",
                    "    }",
                    "}"
                });
            }
            foreach (bool isWeb in new[] { true, false })
            {
                GeneratedConfigFiles[isWeb ? "web.config" : "app.config"] = ServiceConfig.Build(entities, isWeb,
                    e => "relativeAddress=\"" + e.Name + "Workflow.xamlx\" service=\"" + RootNamespace + ".Workflows." + e.Name + "Workflow, " + RootNamespace + ".Workflows\" factory=\"System.ServiceModel.Activities.Activation.WorkflowServiceHostFactory\"",
                    e => e.Name + "Workflow",
                    e => "I" + e.Name + "Workflow",
                    e => "http://localhost:8080/" + e.Name + "Workflow");
            }
        }
    }
}
