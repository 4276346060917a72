using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CodeGenerator.Framework
{
    /// <summary>
    /// The form the code generators share: a panel for the generator's own options, the list of
    /// items to generate for, "Keep files open" and "Rebuild project", OK and Cancel. On OK the
    /// ticked items go to <see cref="Generate"/>; with none ticked the dialog stays open.
    /// </summary>
    public class CodeGeneratorForm : Form, ICodeGenerator
    {
        protected readonly Panel optionsPanel;
        protected readonly CheckedListBox itemList;
        private readonly Label itemLabel;
        private readonly CheckBox keepOpenCheck;
        private readonly CheckBox rebuildCheck;
        private readonly Button okButton;
        private readonly Button cancelButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGeneratorForm"/> class.
        /// </summary>
        /// <param name="title">The window title.</param>
        /// <param name="itemCaption">The caption of the item list.</param>
        /// <param name="optionsHeight">The height of the generator's own options panel.</param>
        public CodeGeneratorForm(string title, string itemCaption, int optionsHeight)
        {
            this.GeneratedFiles = new Dictionary<string, string>();
            this.optionsPanel = new Panel { Name = "optionsPanel", Location = new Point(12, 12), Size = new Size(400, optionsHeight) };
            this.itemLabel = new Label { Name = "itemLabel", Text = itemCaption, Location = new Point(12, 18 + optionsHeight), Size = new Size(400, 16) };
            this.itemList = new CheckedListBox { Name = "itemList", CheckOnClick = true, Location = new Point(12, 36 + optionsHeight), Size = new Size(400, 180) };
            this.keepOpenCheck = new CheckBox { Name = "keepOpenCheck", Text = "Keep files open", Location = new Point(12, 224 + optionsHeight), Size = new Size(200, 20) };
            this.rebuildCheck = new CheckBox { Name = "rebuildCheck", Text = "Rebuild project", Location = new Point(12, 246 + optionsHeight), Size = new Size(200, 20) };
            this.okButton = new Button { Name = "okButton", Text = "OK", Location = new Point(256, 276 + optionsHeight), Size = new Size(75, 23) };
            this.cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Location = new Point(337, 276 + optionsHeight), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.Controls.AddRange(new Control[] { this.optionsPanel, this.itemLabel, this.itemList, this.keepOpenCheck, this.rebuildCheck, this.okButton, this.cancelButton });
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(424, 311 + optionsHeight);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = title;
        }

        public bool KeepFilesOpen
        {
            get { return this.keepOpenCheck.Checked; }
        }

        public bool RebuildProject
        {
            get { return this.rebuildCheck.Checked; }
        }

        public string OutputPath { get; set; }

        public string TargetFramework { get; set; }

        public Dictionary<string, string> GeneratedFiles { get; private set; }

        /// <summary>
        /// Fills the generated files for the ticked items.
        /// </summary>
        protected virtual void Generate(List<string> items)
        {
        }

        /// <summary>
        /// Replaces the items to choose from.
        /// </summary>
        protected void SetItems(IEnumerable<string> items)
        {
            this.itemList.Items.Clear();
            this.itemList.Items.AddRange(items.Cast<object>().ToArray());
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            List<string> items = this.itemList.CheckedItems.Cast<object>().Select(i => i.ToString()).ToList();
            if (items.Count == 0)
            {
                FormUtils.ShowError(this, "Select at least one item to generate code for.", this.Text);
                return;
            }
            try
            {
                this.Generate(items);
            }
            catch (Exception ex)
            {
                FormUtils.ShowError(this, "The code could not be generated: " + ex.Message, this.Text);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
