namespace WELRETRO.Forms
{
    partial class TemplateChooserForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateChooserForm));
            System.Windows.Forms.TreeNode uiProcessNode = new System.Windows.Forms.TreeNode("UI.Process");
            System.Windows.Forms.TreeNode presentationNode = new System.Windows.Forms.TreeNode("Presentation", 1, 1, new System.Windows.Forms.TreeNode[] {
            uiProcessNode});
            System.Windows.Forms.TreeNode servicesContractsNode = new System.Windows.Forms.TreeNode("Services.Contracts");
            System.Windows.Forms.TreeNode servicesImplNode = new System.Windows.Forms.TreeNode("Services");
            System.Windows.Forms.TreeNode servicesHttpNode = new System.Windows.Forms.TreeNode("Services.Http");
            System.Windows.Forms.TreeNode servicesNode = new System.Windows.Forms.TreeNode("Services", 1, 1, new System.Windows.Forms.TreeNode[] {
            servicesContractsNode,
            servicesImplNode,
            servicesHttpNode});
            System.Windows.Forms.TreeNode businessComponentsNode = new System.Windows.Forms.TreeNode("Business");
            System.Windows.Forms.TreeNode workflowsNode = new System.Windows.Forms.TreeNode("Workflows");
            System.Windows.Forms.TreeNode workflowActivitiesNode = new System.Windows.Forms.TreeNode("Workflows.Activities");
            System.Windows.Forms.TreeNode workflowDesignersNode = new System.Windows.Forms.TreeNode("Workflows.Designers");
            System.Windows.Forms.TreeNode businessNode = new System.Windows.Forms.TreeNode("Business", 1, 1, new System.Windows.Forms.TreeNode[] {
            businessComponentsNode,
            workflowsNode,
            workflowActivitiesNode,
            workflowDesignersNode});
            System.Windows.Forms.TreeNode dataAccessNode = new System.Windows.Forms.TreeNode("Data");
            System.Windows.Forms.TreeNode dataAgentsNode = new System.Windows.Forms.TreeNode("Data.Agents");
            System.Windows.Forms.TreeNode databaseNode = new System.Windows.Forms.TreeNode("Database");
            System.Windows.Forms.TreeNode dataNode = new System.Windows.Forms.TreeNode("Data", 1, 1, new System.Windows.Forms.TreeNode[] {
            dataAccessNode,
            dataAgentsNode,
            databaseNode});
            System.Windows.Forms.TreeNode webHostNode = new System.Windows.Forms.TreeNode("Hosts.Web");
            System.Windows.Forms.TreeNode hostsNode = new System.Windows.Forms.TreeNode("Hosts", 1, 1, new System.Windows.Forms.TreeNode[] {
            webHostNode});
            System.Windows.Forms.TreeNode entitiesNode = new System.Windows.Forms.TreeNode("Entities");
            System.Windows.Forms.TreeNode frameworkNode = new System.Windows.Forms.TreeNode("Framework");
            System.Windows.Forms.TreeNode sharedNode = new System.Windows.Forms.TreeNode("Shared", 1, 1, new System.Windows.Forms.TreeNode[] {
            entitiesNode,
            frameworkNode});
            System.Windows.Forms.TreeNode unitTestNode = new System.Windows.Forms.TreeNode("Test");
            System.Windows.Forms.TreeNode testsNode = new System.Windows.Forms.TreeNode("Tests", 1, 1, new System.Windows.Forms.TreeNode[] {
            unitTestNode});
            System.Windows.Forms.TreeNode modelingNode = new System.Windows.Forms.TreeNode("Modeling");
            System.Windows.Forms.TreeNode architectureNode = new System.Windows.Forms.TreeNode("Architecture", 1, 1, new System.Windows.Forms.TreeNode[] {
            modelingNode});
            this.nameBox = new System.Windows.Forms.TextBox();
            this.templateBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.treeImages = new System.Windows.Forms.ImageList(this.components);
            this.autoNuGet = new System.Windows.Forms.CheckBox();
            this.folderBox = new System.Windows.Forms.TextBox();
            this.folderCheck = new System.Windows.Forms.CheckBox();
            this.projectTree = new HotFixTreeView();
            this.SuspendLayout();
            // 
            // nameBox
            // 
            this.nameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameBox.Location = new System.Drawing.Point(13, 35);
            this.nameBox.MaxLength = 30;
            this.nameBox.Name = "nameBox";
            this.nameBox.Size = new System.Drawing.Size(232, 20);
            this.nameBox.TabIndex = 2;
            this.nameBox.TextChanged += new System.EventHandler(this.nameBox_TextChanged);
            this.nameBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.nameBox_KeyDown);
            // 
            // templateBox
            // 
            this.templateBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.templateBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.templateBox.FormattingEnabled = true;
            this.templateBox.Items.AddRange(new object[] {
            "Layered Web Application",
            "Layered Service Application",
            "Layered Windows Forms Application",
            "Layered WPF Application",
            "Layered Cloud Web Application",
            "Basic 3-Layer Web Application",
            "Basic 3-Layer Windows Forms Application",
            "Basic 3-Layer WPF Application"});
            this.templateBox.Location = new System.Drawing.Point(13, 85);
            this.templateBox.Name = "templateBox";
            this.templateBox.Size = new System.Drawing.Size(359, 21);
            this.templateBox.TabIndex = 5;
            this.templateBox.SelectedIndexChanged += new System.EventHandler(this.templateBox_SelectedIndexChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(216, 462);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Project namespace:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(13, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(232, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Layered application solution templates (presets):";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(297, 462);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(13, 119);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Project templates:";
            // 
            // treeImages
            // 
            this.treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImages.ImageStream")));
            this.treeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImages.Images.SetKeyName(0, "project.ico");
            this.treeImages.Images.SetKeyName(1, "folder.ico");
            // 
            // autoNuGet
            // 
            this.autoNuGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.autoNuGet.AutoSize = true;
            this.autoNuGet.Checked = true;
            this.autoNuGet.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoNuGet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoNuGet.Location = new System.Drawing.Point(13, 419);
            this.autoNuGet.Name = "autoNuGet";
            this.autoNuGet.Size = new System.Drawing.Size(312, 17);
            this.autoNuGet.TabIndex = 10;
            this.autoNuGet.Text = "Automatically download and install required NuGet packages";
            this.autoNuGet.UseVisualStyleBackColor = true;
            // 
            // folderBox
            // 
            this.folderBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.folderBox.Enabled = false;
            this.folderBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.folderBox.Location = new System.Drawing.Point(254, 35);
            this.folderBox.MaxLength = 30;
            this.folderBox.Name = "folderBox";
            this.folderBox.Size = new System.Drawing.Size(118, 20);
            this.folderBox.TabIndex = 11;
            this.folderBox.TextChanged += new System.EventHandler(this.folderBox_TextChanged);
            this.folderBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.folderBox_KeyDown);
            // 
            // folderCheck
            // 
            this.folderCheck.AutoSize = true;
            this.folderCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.folderCheck.Location = new System.Drawing.Point(254, 16);
            this.folderCheck.Name = "folderCheck";
            this.folderCheck.Size = new System.Drawing.Size(100, 17);
            this.folderCheck.TabIndex = 12;
            this.folderCheck.Text = "Create in folder:";
            this.folderCheck.UseVisualStyleBackColor = true;
            this.folderCheck.CheckedChanged += new System.EventHandler(this.folderCheck_CheckedChanged);
            // 
            // projectTree
            // 
            this.projectTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.projectTree.CheckBoxes = true;
            this.projectTree.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.projectTree.ImageIndex = 0;
            this.projectTree.ImageList = this.treeImages;
            this.projectTree.Location = new System.Drawing.Point(13, 137);
            this.projectTree.Name = "projectTree";
            uiProcessNode.Name = "uipcNode";
            uiProcessNode.Tag = "UIPC";
            uiProcessNode.Text = "UI.Process";
            presentationNode.ImageIndex = 1;
            presentationNode.Name = "uiNode";
            presentationNode.SelectedImageIndex = 1;
            presentationNode.Text = "Presentation";
            presentationNode.ToolTipText = "Presentation layer";
            servicesContractsNode.Name = "scNode";
            servicesContractsNode.Tag = "SC";
            servicesContractsNode.Text = "Services.Contracts";
            servicesImplNode.Name = "siNode";
            servicesImplNode.Tag = "SI";
            servicesImplNode.Text = "Services";
            servicesHttpNode.Name = "webApiNode";
            servicesHttpNode.Tag = "WEBAPI";
            servicesHttpNode.Text = "Services.Http";
            servicesNode.ImageIndex = 1;
            servicesNode.Name = "svcNode";
            servicesNode.SelectedImageIndex = 1;
            servicesNode.Text = "Services";
            servicesNode.ToolTipText = "Services layer";
            businessComponentsNode.Name = "bcNode";
            businessComponentsNode.Tag = "BC";
            businessComponentsNode.Text = "Business";
            workflowsNode.Name = "wfNode";
            workflowsNode.Tag = "WF";
            workflowsNode.Text = "Workflows";
            workflowActivitiesNode.Name = "wfaNode";
            workflowActivitiesNode.Tag = "WFA";
            workflowActivitiesNode.Text = "Workflows.Activities";
            workflowDesignersNode.Name = "wfdNode";
            workflowDesignersNode.Tag = "WFD";
            workflowDesignersNode.Text = "Workflows.Designers";
            businessNode.ImageIndex = 1;
            businessNode.Name = "bizNode";
            businessNode.SelectedImageIndex = 1;
            businessNode.Text = "Business";
            businessNode.ToolTipText = "Business layer";
            dataAccessNode.Name = "dacNode";
            dataAccessNode.Tag = "DAC";
            dataAccessNode.Text = "Data";
            dataAgentsNode.Name = "saNode";
            dataAgentsNode.Text = "Data.Agents";
            databaseNode.Name = "dbNode";
            databaseNode.Text = "Database";
            dataNode.ImageIndex = 1;
            dataNode.Name = "dataNode";
            dataNode.SelectedImageIndex = 1;
            dataNode.Text = "Data";
            dataNode.ToolTipText = "Data layer";
            webHostNode.Name = "webHostNode";
            webHostNode.Tag = "WebHost";
            webHostNode.Text = "Hosts.Web";
            hostsNode.ImageIndex = 1;
            hostsNode.Name = "hostNode";
            hostsNode.SelectedImageIndex = 1;
            hostsNode.Text = "Hosts";
            hostsNode.ToolTipText = "Services hosts";
            entitiesNode.Name = "beNode";
            entitiesNode.Tag = "BE";
            entitiesNode.Text = "Entities";
            frameworkNode.Name = "fxNode";
            frameworkNode.Tag = "FX";
            frameworkNode.Text = "Framework";
            sharedNode.ImageIndex = 1;
            sharedNode.Name = "sharedNode";
            sharedNode.SelectedImageIndex = 1;
            sharedNode.Text = "Shared";
            sharedNode.ToolTipText = "Shared libraries and components";
            unitTestNode.Name = "utNode";
            unitTestNode.Tag = "TEST";
            unitTestNode.Text = "Test";
            testsNode.ImageIndex = 1;
            testsNode.Name = "testNode";
            testsNode.SelectedImageIndex = 1;
            testsNode.Text = "Tests";
            testsNode.ToolTipText = "Tests projects";
            modelingNode.Name = "modelNode";
            modelingNode.Text = "Modeling";
            architectureNode.ImageIndex = 1;
            architectureNode.Name = "arcNode";
            architectureNode.SelectedImageIndex = 1;
            architectureNode.Text = "Architecture";
            architectureNode.ToolTipText = "Architecture and modeling";
            this.projectTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            presentationNode,
            servicesNode,
            businessNode,
            dataNode,
            hostsNode,
            sharedNode,
            testsNode,
            architectureNode});
            this.projectTree.SelectedImageIndex = 0;
            this.projectTree.Size = new System.Drawing.Size(359, 275);
            this.projectTree.TabIndex = 7;
            this.projectTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.projectTree_AfterCheck);
            // 
            // TemplateChooserForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 497);
            this.Controls.Add(this.folderCheck);
            this.Controls.Add(this.folderBox);
            this.Controls.Add(this.autoNuGet);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.projectTree);
            this.Controls.Add(this.templateBox);
            this.Controls.Add(this.nameBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(400, 800);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 500);
            this.Name = "TemplateChooserForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose WELRETRO Solution Template";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox nameBox;
        private System.Windows.Forms.ComboBox templateBox;
        private HotFixTreeView projectTree;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ImageList treeImages;
        private System.Windows.Forms.CheckBox autoNuGet;
        private System.Windows.Forms.TextBox folderBox;
        private System.Windows.Forms.CheckBox folderCheck;
    }
}
