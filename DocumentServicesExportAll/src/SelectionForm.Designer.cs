namespace DocumentServicesExportAll
{
    partial class SelectionForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._list = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this._clientsSelectedLabel = new System.Windows.Forms.Label();
            this._documentsSelectedLabel = new System.Windows.Forms.Label();
            this._selectAllBtn = new System.Windows.Forms.Button();
            this._unselectAllBtn = new System.Windows.Forms.Button();
            this._exportBtn = new System.Windows.Forms.Button();
            this._clientsLabel = new System.Windows.Forms.Label();
            this._documentsLabel = new System.Windows.Forms.Label();
            this.copyToClipboardBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _list
            // 
            this._list.CheckBoxes = true;
            this._list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this._list.HideSelection = false;
            this._list.Location = new System.Drawing.Point(39, 37);
            this._list.Name = "_list";
            this._list.Size = new System.Drawing.Size(428, 291);
            this._list.TabIndex = 1;
            this._list.UseCompatibleStateImageBehavior = false;
            this._list.View = System.Windows.Forms.View.Details;
            this._list.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this._list_ItemChecked);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Client";
            this.columnHeader1.Width = 262;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Documents";
            this.columnHeader2.Width = 158;
            // 
            // _clientsSelectedLabel
            // 
            this._clientsSelectedLabel.AutoSize = true;
            this._clientsSelectedLabel.Location = new System.Drawing.Point(125, 21);
            this._clientsSelectedLabel.Name = "_clientsSelectedLabel";
            this._clientsSelectedLabel.Size = new System.Drawing.Size(52, 13);
            this._clientsSelectedLabel.TabIndex = 2;
            this._clientsSelectedLabel.Text = "Selected:";
            // 
            // _documentsSelectedLabel
            // 
            this._documentsSelectedLabel.AutoSize = true;
            this._documentsSelectedLabel.Location = new System.Drawing.Point(381, 21);
            this._documentsSelectedLabel.Name = "_documentsSelectedLabel";
            this._documentsSelectedLabel.Size = new System.Drawing.Size(52, 13);
            this._documentsSelectedLabel.TabIndex = 3;
            this._documentsSelectedLabel.Text = "Selected:";
            // 
            // _selectAllBtn
            // 
            this._selectAllBtn.Location = new System.Drawing.Point(39, 334);
            this._selectAllBtn.Name = "_selectAllBtn";
            this._selectAllBtn.Size = new System.Drawing.Size(75, 23);
            this._selectAllBtn.TabIndex = 4;
            this._selectAllBtn.Text = "Select All";
            this._selectAllBtn.UseVisualStyleBackColor = true;
            this._selectAllBtn.Click += new System.EventHandler(this._selectAllBtn_Click);
            // 
            // _unselectAllBtn
            // 
            this._unselectAllBtn.Location = new System.Drawing.Point(120, 334);
            this._unselectAllBtn.Name = "_unselectAllBtn";
            this._unselectAllBtn.Size = new System.Drawing.Size(75, 23);
            this._unselectAllBtn.TabIndex = 5;
            this._unselectAllBtn.Text = "Unselect All";
            this._unselectAllBtn.UseVisualStyleBackColor = true;
            this._unselectAllBtn.Click += new System.EventHandler(this._unselectAllBtn_Click);
            // 
            // _exportBtn
            // 
            this._exportBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._exportBtn.Location = new System.Drawing.Point(392, 334);
            this._exportBtn.Name = "_exportBtn";
            this._exportBtn.Size = new System.Drawing.Size(75, 23);
            this._exportBtn.TabIndex = 6;
            this._exportBtn.Text = "Export";
            this._exportBtn.UseVisualStyleBackColor = true;
            this._exportBtn.Click += new System.EventHandler(this._exportBtn_Click);
            // 
            // _clientsLabel
            // 
            this._clientsLabel.AutoSize = true;
            this._clientsLabel.Location = new System.Drawing.Point(39, 21);
            this._clientsLabel.Name = "_clientsLabel";
            this._clientsLabel.Size = new System.Drawing.Size(41, 13);
            this._clientsLabel.TabIndex = 7;
            this._clientsLabel.Text = "Clients:";
            // 
            // _documentsLabel
            // 
            this._documentsLabel.AutoSize = true;
            this._documentsLabel.Location = new System.Drawing.Point(276, 21);
            this._documentsLabel.Name = "_documentsLabel";
            this._documentsLabel.Size = new System.Drawing.Size(64, 13);
            this._documentsLabel.TabIndex = 8;
            this._documentsLabel.Text = "Documents:";
            // 
            // copyToClipboardBtn
            // 
            this.copyToClipboardBtn.Location = new System.Drawing.Point(201, 334);
            this.copyToClipboardBtn.Name = "copyToClipboardBtn";
            this.copyToClipboardBtn.Size = new System.Drawing.Size(113, 23);
            this.copyToClipboardBtn.TabIndex = 9;
            this.copyToClipboardBtn.Text = "Copy to Clipboard";
            this.copyToClipboardBtn.UseVisualStyleBackColor = true;
            this.copyToClipboardBtn.Click += new System.EventHandler(this.copyToClipboardBtn_Click);
            // 
            // SelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(508, 377);
            this.Controls.Add(this.copyToClipboardBtn);
            this.Controls.Add(this._documentsLabel);
            this.Controls.Add(this._clientsLabel);
            this.Controls.Add(this._exportBtn);
            this.Controls.Add(this._unselectAllBtn);
            this.Controls.Add(this._selectAllBtn);
            this.Controls.Add(this._documentsSelectedLabel);
            this.Controls.Add(this._clientsSelectedLabel);
            this.Controls.Add(this._list);
            this.Name = "SelectionForm";
            this.Text = "Client Selection";
            this.Load += new System.EventHandler(this.SelectionForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView _list;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label _clientsSelectedLabel;
        private System.Windows.Forms.Label _documentsSelectedLabel;
        private System.Windows.Forms.Button _selectAllBtn;
        private System.Windows.Forms.Button _unselectAllBtn;
        private System.Windows.Forms.Button _exportBtn;
        private System.Windows.Forms.Label _clientsLabel;
        private System.Windows.Forms.Label _documentsLabel;
        private System.Windows.Forms.Button copyToClipboardBtn;
    }
}
