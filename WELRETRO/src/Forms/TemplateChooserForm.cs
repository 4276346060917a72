/*
 * A dialog for choosing a project namespace, a preset and the projects to generate, shown as a
 * two-level checkbox tree of folder nodes and project nodes. Every project node's text carries the
 * namespace as a "Name." prefix: each namespace edit, template switch or folder edit strips the
 * old prefix with RemovePrefix and reapplies it with AddPrefix. Switching presets detaches or
 * reinserts cached nodes, resets the check marks and inserts one preset-specific UI project at
 * index 0 under Presentation. On OK, the checked folder texts go to FoldersList and the checked,
 * prefixed project texts go to ProjectsList, for the caller to read after DialogResult.OK.
 */
namespace WELRETRO.Forms
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using CodeGenerator.Framework;

    public partial class TemplateChooserForm : Form
    {
        /// <summary>
        /// True only while AfterCheck checks a parent, so the parent's own AfterCheck skips pushing
        /// its state down; without it, checking one child would check all its siblings.
        /// </summary>
        private bool _isChecking = false;
        /// <summary>
        /// _prevName is the prefix currently on the project node texts, and _hasText says whether
        /// one is applied and must be stripped before the next change.
        /// </summary>
        private bool _hasText = false;
        private string _prevName = string.Empty;

        /// <summary>
        /// References to nodes that template switches detach, kept so they can be reinserted later
        /// with their children and settings intact.
        /// </summary>
        private TreeNode _svcNode;
        private TreeNode _uiNode;
        private TreeNode _uipcNode;
        private TreeNode _hostNode;
        private TreeNode _wfNode;
        private TreeNode _wfaNode;
        private TreeNode _wfdNode;

        /// <summary>
        /// _prevProjName holds the namespace without the ".folder" suffix that
        /// folderBox_TextChanged appends.
        /// </summary>
        private bool _hasProjName = false;
        private string _prevProjName = string.Empty;

        public List<string> FoldersList { get; set; }
        public List<string> ProjectsList { get; set; }
        public string TargetFramework { get; set; }

        /// <summary>
        /// Write-only; it decides whether the user can tick "Create in folder" at all.
        /// </summary>
        public bool SupportSubFolder
        {
            set { folderCheck.Enabled = value; }
        }

        public string ProjectNamespace
        {
            get { return nameBox.Text; }
        }

        /// <summary>
        /// Empty whenever the checkbox is off, even if folderBox still holds text.
        /// </summary>
        public string FolderName
        {
            get { return !folderCheck.Checked ? string.Empty : folderBox.Text; }
        }

        public bool AutoNuGet
        {
            get { return autoNuGet.Checked; }
        }
       
        public TemplateChooserForm(string projectName, string edition)
        {
            this.InitializeComponent();
            this.TargetFramework = "4.6";
            // Names longer than the box's limit of 30 are cut, so a 35-character name keeps its
            // first 30. The assignment fires nameBox_TextChanged, which prefixes the tree while
            // _hasText is still false.
            if (projectName.Length > this.nameBox.MaxLength)
            {
                this.nameBox.Text = projectName.Remove(this.nameBox.MaxLength);
            }
            else
            {
                this.nameBox.Text = projectName;
            }
            this._hasText = true;
            // This runs templateBox_SelectedIndexChanged before the node fields below are set;
            // preset 0 needs none of them, because every designer node is still attached at this
            // point.
            this.templateBox.SelectedIndex = 0;
            this.projectTree.ExpandAll();
            this.FoldersList = new List<string>();
            this.ProjectsList = new List<string>();
            // The string indexer looks nodes up by Name, not by Text, so the prefixed texts do not
            // affect these lookups.
            this._uiNode = this.projectTree.Nodes["uiNode"];
            this._svcNode = this.projectTree.Nodes["svcNode"];
            this._hostNode = this.projectTree.Nodes["hostNode"];
            this._uipcNode = this.projectTree.Nodes["uiNode"].Nodes["uipcNode"];
            this._wfNode = this.projectTree.Nodes["bizNode"].Nodes["wfNode"];
            this._wfaNode = this.projectTree.Nodes["bizNode"].Nodes["wfaNode"];
            this._wfdNode = this.projectTree.Nodes["bizNode"].Nodes["wfdNode"];
            // Any edition other than "Enterprise" loses the Architecture folder; later code checks
            // ContainsKey("arcNode") before touching it.
            if (edition != "Enterprise")
            {
                this.projectTree.Nodes["arcNode"].Remove();
            }
        }

        private void templateBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 under Presentation holds the UI project that the previous switch inserted,
            // unless it is UI.Process; removing it leaves exactly one preset UI project after the
            // switch below.
            if (this.projectTree.Nodes.ContainsKey("uiNode") && !this.projectTree.Nodes["uiNode"].Nodes[0].Text.EndsWith("UI.Process"))
            {
                this.projectTree.Nodes["uiNode"].Nodes.RemoveAt(0);
            }
            // Drops the Cloud folder that only the cloud preset adds.
            var azureNode = this.projectTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "azureNode");
            if (azureNode != null)
            {
                this.projectTree.Nodes.Remove(azureNode);
            }
            // Node texts lose the namespace prefix while nodes are detached and reinserted, so a
            // detached node does not keep a prefix that a later rename would not update.
            var prefixed = this._hasText && !string.IsNullOrWhiteSpace(this._prevName);
            if (prefixed)
            {
                this.RemovePrefix(this._prevName);
            }
            // Presets whose text contains "Service" have no Presentation folder; all other presets
            // get it back at the top.
            var uiExist = this.projectTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "uiNode");
            if (uiExist == null && !this.templateBox.Text.Contains("Service"))
            {
                this.projectTree.Nodes.Insert(0, this._uiNode);
            }
            else if (uiExist != null && this.templateBox.Text.Contains("Service"))
            {
                this.projectTree.Nodes.Remove(this._uiNode);
            }
            if (this.projectTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "uiNode") != null)
            {
                var uipcInUi = this.projectTree.Nodes["uiNode"].Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "uipcNode");
                if (uipcInUi != null && this.templateBox.Text.Contains("Services"))
                {
                    this.projectTree.Nodes["uiNode"].Nodes.Remove(this._uipcNode);
                }
                else if (uipcInUi == null && !this.templateBox.Text.Contains("Services"))
                {
                    this.projectTree.Nodes["uiNode"].Nodes.Add(this._uipcNode);
                }
            }
            var svcExist = this.projectTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "svcNode");
            // Basic presets drop Services, Hosts and the three workflow projects. Going back from
            // Basic, the order (ui, biz, data, shared, tests, arc) becomes (ui, biz, svc, data,
            // shared, hosts, tests, arc) after the inserts at 2 and 5; the workflow nodes are
            // appended after Business.
            if (svcExist == null && !this.templateBox.Text.StartsWith("Basic"))
            {
                this.projectTree.Nodes.Insert(2, this._svcNode);
                this.projectTree.Nodes.Insert(5, this._hostNode);
                this.projectTree.Nodes["bizNode"].Nodes.Add(this._wfNode);
                this.projectTree.Nodes["bizNode"].Nodes.Add(this._wfaNode);
                this.projectTree.Nodes["bizNode"].Nodes.Add(this._wfdNode);
            }
            else if (svcExist != null && this.templateBox.Text.StartsWith("Basic"))
            {
                this.projectTree.Nodes.Remove(this._svcNode);
                this.projectTree.Nodes.Remove(this._hostNode);
                this.projectTree.Nodes["bizNode"].Nodes.Remove(this._wfNode);
                this.projectTree.Nodes["bizNode"].Nodes.Remove(this._wfaNode);
                this.projectTree.Nodes["bizNode"].Nodes.Remove(this._wfdNode);
            }
            // Reapplies the prefix to every project node, including the nodes just reinserted
            // without one.
            if (prefixed)
            {
                this.AddPrefix(this._prevName);
            }
            this.SelectAllNodes();

            switch (this.templateBox.Text)
            {
                case "Layered Cloud Web Application":
                    var azureFolderNode = new TreeNode("Cloud");
                    azureFolderNode.Checked = true;
                    azureFolderNode.Name = "azureNode";
                    // Texts added here get the prefix through GetFullNodeName, because AddPrefix
                    // has already run.
                    azureFolderNode.Nodes.Insert(0, this.GetFullNodeName("CloudService")).Checked = true;
                    azureFolderNode.ExpandAll();
                    this.projectTree.Nodes.Insert(0, azureFolderNode);
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.Web")).Checked = true;
                    break;
                case "Layered Web Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.Web")).Checked = true;
                    break;
                case "Layered Windows Forms Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.WinForms")).Checked = true;
                    break;
                case "Layered WPF Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.Windows")).Checked = true;
                    break;
                case "Basic 3-Layer Web Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.Web")).Checked = true;
                    break;
                case "Basic 3-Layer Windows Forms Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.WinForms")).Checked = true;
                    break;
                case "Basic 3-Layer WPF Application":
                    this.projectTree.Nodes["uiNode"].Nodes.Insert(0, this.GetFullNodeName("UI.Windows")).Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Uses the same test as the prefixed flag in the template handler, so new nodes match the
        /// existing ones: with _prevName "Shop", "UI.Web" becomes "Shop.UI.Web".
        /// </summary>
        string GetFullNodeName(string name)
        {
            var fullName = string.Empty;
            if (this._hasText && !string.IsNullOrWhiteSpace(this._prevName))
            {
                fullName = this._prevName + "." + name;
            }
            else
            {
                fullName = name;
            }
            return fullName;
        }

        /// <summary>
        /// Each folder check cascades to its children through AfterCheck. Afterwards Data.Agents,
        /// Database and Services.Http are unchecked, and Architecture is unchecked, which cascades
        /// to Modeling.
        /// </summary>
        private void SelectAllNodes()
        {
            foreach (TreeNode node in this.projectTree.Nodes)
            {
                node.Checked = true;
                foreach (TreeNode childNode in node.Nodes)
                {
                    childNode.Checked = true;
                }
            }
            this.projectTree.Nodes["dataNode"].Nodes["saNode"].Checked = false;
            this.projectTree.Nodes["dataNode"].Nodes["dbNode"].Checked = false;
            if (this.projectTree.Nodes.ContainsKey("svcNode"))
            {
                this.projectTree.Nodes["svcNode"].Nodes["webApiNode"].Checked = false;
            }
            if (this.projectTree.Nodes.ContainsKey("arcNode"))
            {
                this.projectTree.Nodes["arcNode"].Checked = false;
            }
        }

        /// <summary>
        /// Strips the old prefix and applies the new one: with "Shop" changed to "Shops",
        /// "Shop.Business" becomes "Business" and then "Shops.Business". A blank name leaves the
        /// texts bare and clears _hasText, so the next edit strips nothing.
        /// </summary>
        private void nameBox_TextChanged(object sender, EventArgs e)
        {
            if (this._hasText)
            {
                this.RemovePrefix(this._prevName);
            }
            this._hasText = true;
            this._prevName = this.nameBox.Text;
            if (!string.IsNullOrWhiteSpace(this._prevName))
            {
                this.AddPrefix(this._prevName);
            }
            else
            {
                this._hasText = false;
            }
        }

        /// <summary>
        /// Cuts name.Length + 1 characters from every project node text without checking them, so
        /// it relies on every project node carrying exactly this prefix. For "Shop" it cuts 5
        /// characters, turning "Shop.Data" into "Data".
        /// </summary>
        private void RemovePrefix(string name)
        {
            var index = name.Length + 1;
            foreach (TreeNode node in this.projectTree.Nodes)
            {
                foreach (TreeNode subNode in node.Nodes)
                {
                    subNode.Text = subNode.Text.Remove(0, index);
                }
            }
        }

        /// <summary>
        /// Touches only second-level nodes, so folder texts, and therefore FoldersList, never carry
        /// the namespace.
        /// </summary>
        private void AddPrefix(string name)
        {
            foreach (TreeNode node in this.projectTree.Nodes)
            {
                foreach (TreeNode subNode in node.Nodes)
                {
                    subNode.Text = name + "." + subNode.Text;
                }
            }
        }

        /// <summary>
        /// Checking or unchecking a node sets all its direct children to match, and checking a
        /// child checks its parent; unchecking a child never unchecks the parent.
        /// </summary>
        private void projectTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!this._isChecking)
            {
                this.CheckChildNodes(e.Node.Checked, e.Node.Nodes);
            }
            if (e.Node.Parent != null && e.Node.Checked)
            {
                this._isChecking = true;
                e.Node.Parent.Checked = true;
                this._isChecking = false;
            }

            TreeNode depNode = null;
            // Services needs Services.Contracts, so checking it forces the contracts project on
            // and tells the user why.
            if (e.Node.Name == "siNode")
            {
                depNode = this.projectTree.Nodes["svcNode"].Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Name == "scNode");
                if (depNode != null && e.Node.Checked && !depNode.Checked)
                {
                    depNode.Checked = true;
                    String message = String.Format("{0} is automatically selected because it is a required dependency for {1}.", depNode.Text, e.Node.Text);
                    FormUtils.ShowInfo(this, message, "Project Dependency Information");
                }
            }
        }

        private void CheckChildNodes(bool check, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = check;
            }
        }

        /// <summary>
        /// Top-level nodes are folders and their children are projects; the project texts are
        /// passed on with the namespace prefix already applied.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.projectTree.Nodes)
            {
                if (node.Checked)
                {
                    this.FoldersList.Add(node.Text);
                }
                foreach (TreeNode child in node.Nodes)
                {
                    if (child.Checked)
                    {
                        this.ProjectsList.Add(child.Text);
                    }
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void nameBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = (TextBox)sender;
            FormUtils.ValidateName(e, tb.Text);
        }

        /// <summary>
        /// Keeps folderBox editable only while the checkbox is ticked.
        /// </summary>
        private void folderCheck_CheckedChanged(object sender, EventArgs e)
        {
            this.folderBox.Enabled = this.folderCheck.Checked;
        }

        /// <summary>
        /// Appends ".folder" to the namespace in nameBox; _prevProjName holds the namespace without
        /// it. E.g. "Shop" and "Api" give "Shop.Api"; typing "Apis" cuts back to 4 characters, then
        /// gives "Shop.Apis". A namespace edited so that it no longer starts with _prevProjName
        /// and a dot is kept whole. Each nameBox assignment also re-prefixes the tree through
        /// nameBox_TextChanged.
        /// </summary>
        private void folderBox_TextChanged(object sender, EventArgs e)
        {
            if (this._hasProjName && this.nameBox.Text.StartsWith(this._prevProjName + "."))
            {
                int index = this._prevProjName.Length;
                this.nameBox.Text = this.nameBox.Text.Remove(index);
            }
            this._hasProjName = true;
            this._prevProjName = this.nameBox.Text;
            if (!string.IsNullOrWhiteSpace(this._prevProjName) &&
                !string.IsNullOrWhiteSpace(this.folderBox.Text))
            {
                this.nameBox.Text = this._prevProjName + "." + this.folderBox.Text;
            }
            else
            {
                // With a blank namespace or folder there is no suffix to strip next time; clearing
                // "Api" from "Shop.Api" cuts the namespace back to "Shop" and leaves it that way.
                this._hasProjName = false;
            }
        }

        private void folderBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = (TextBox)sender;
            FormUtils.ValidateName(e, tb.Text);
            // These editing and navigation keys are always let through, which overrides any
            // SuppressKeyPress set during validation.
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Insert || e.KeyCode == Keys.Delete
                || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Back)
            {
                e.SuppressKeyPress = false;
            }
            else
            {
                // Each folder character is also appended to nameBox by code, which MaxLength does
                // not limit, so typing stops once the namespace reaches 30 characters.
                if (this.nameBox.Text.Length >= this.nameBox.MaxLength)
                {
                    e.SuppressKeyPress = true;
                }
            }
        }
    }
}
