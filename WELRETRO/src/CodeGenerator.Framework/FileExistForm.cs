/*
 * Modal dialog that asks how to handle one generated file that already exists, and reports the
 * answer through Action and UseSameChoice. The caller sets FileName, which rewrites the message,
 * and SupportsAppend before showing it. After it closes, Action holds Overwrite, Append or Backup
 * if OK was pressed, and Cancel otherwise. OK reads the radio buttons, while Cancel, Escape and
 * the window's close box all pass through OnFormClosing, which records Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CodeGenerator.Framework
{
    /// <summary>
    /// Asks what to do with a generated file that exists already.
    /// </summary>
    public class FileExistForm : Form
    {
        private readonly Label messageLabel;
        private readonly RadioButton overwriteRadio;
        private readonly RadioButton appendRadio;
        private readonly RadioButton backupRadio;
        private readonly CheckBox sameChoiceCheck;
        private readonly Button okButton;
        private readonly Button cancelButton;
        /// <summary>
        /// Backing field for FileName, kept so the getter returns exactly what was set rather than
        /// the formatted label text.
        /// </summary>
        private string fileName;

        public FileExistForm()
        {
            this.messageLabel = new Label { Name = "messageLabel", Location = new Point(12, 12), Size = new Size(360, 32) };
            // Overwrite starts checked, so an OK with no other choice made yields Overwrite.
            this.overwriteRadio = new RadioButton { Name = "overwriteRadio", Text = "Overwrite the existing file", Location = new Point(24, 50), Size = new Size(340, 20), Checked = true };
            this.appendRadio = new RadioButton { Name = "appendRadio", Text = "Append the generated members to the existing class", Location = new Point(24, 74), Size = new Size(340, 20) };
            this.backupRadio = new RadioButton { Name = "backupRadio", Text = "Back up the existing file, then overwrite it", Location = new Point(24, 98), Size = new Size(340, 20) };
            this.sameChoiceCheck = new CheckBox { Name = "sameChoiceCheck", Text = "Use the same choice for the remaining files", Location = new Point(12, 130), Size = new Size(360, 20) };
            this.okButton = new Button { Name = "okButton", Text = "OK", Location = new Point(216, 162), Size = new Size(75, 23) };
            this.cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Location = new Point(297, 162), Size = new Size(75, 23) };
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.Controls.AddRange(new Control[] { this.messageLabel, this.overwriteRadio, this.appendRadio, this.backupRadio, this.sameChoiceCheck, this.okButton, this.cancelButton });
            this.AcceptButton = this.okButton;
            // Escape clicks cancelButton, whose handler sets DialogResult itself, since the button
            // is given no DialogResult of its own.
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(384, 197);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "File Already Exists";
        }

        /// <summary>
        /// Gets or sets the name of the file that exists.
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                this.fileName = value;
                // The label is rebuilt on every set, so the form can be reused for the next file
                // by setting a new name.
                this.messageLabel.Text = string.Format("The file {0} already exists in the project. What do you want to do?", value);
            }
        }

        /// <summary>
        /// Sets whether Append is offered; a form that does not offer it falls back to Overwrite.
        /// </summary>
        public bool SupportsAppend
        {
            get { return this.appendRadio.Enabled; }
            set
            {
                this.appendRadio.Enabled = value;
                // Disabling Append while it is the checked option moves the choice to Overwrite,
                // so OK can never report an option the form no longer offers.
                if (!value && this.appendRadio.Checked)
                    this.overwriteRadio.Checked = true;
            }
        }

        /// <summary>
        /// Gets the choice made; Cancel when the form was cancelled.
        /// </summary>
        public FileExistAction Action { get; private set; }

        /// <summary>
        /// Gets whether the choice applies to the remaining files too.
        /// </summary>
        public bool UseSameChoice
        {
            get { return this.sameChoiceCheck.Checked; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The radios share one container, so at most one is checked; the final else covers
            // Overwrite.
            if (this.appendRadio.Checked)
                this.Action = FileExistAction.Append;
            else if (this.backupRadio.Checked)
                this.Action = FileExistAction.Backup;
            else
                this.Action = FileExistAction.Overwrite;
            // DialogResult must be OK before Close, because OnFormClosing treats any other result
            // as a cancel and would overwrite the Action just chosen.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs for every way the window closes, including the close box, where DialogResult is not
        /// OK.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window any other way than OK cancels.
            if (this.DialogResult != DialogResult.OK)
                this.Action = FileExistAction.Cancel;
            // The base call raises FormClosing after Action is final, so handlers of that event
            // already see the outcome.
            base.OnFormClosing(e);
        }
    }
}
