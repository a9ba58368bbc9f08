namespace DocumentServicesExportAll
{
    partial class MainForm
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
            this._userNameLabel = new System.Windows.Forms.Label();
            this._userNameText = new System.Windows.Forms.TextBox();
            this._passwordLabel = new System.Windows.Forms.Label();
            this._passwordText = new System.Windows.Forms.TextBox();
            this._exportFolderLabel = new System.Windows.Forms.Label();
            this._exportFolderText = new System.Windows.Forms.TextBox();
            this._foldersWithDocumentsOnlyCheck = new System.Windows.Forms.CheckBox();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._statusLabel = new System.Windows.Forms.Label();
            this._startBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _userNameLabel
            // 
            this._userNameLabel.AutoSize = true;
            this._userNameLabel.Location = new System.Drawing.Point(12, 15);
            this._userNameLabel.Name = "_userNameLabel";
            this._userNameLabel.Text = "User name:";
            // 
            // _userNameText
            // 
            this._userNameText.Location = new System.Drawing.Point(110, 12);
            this._userNameText.Name = "_userNameText";
            this._userNameText.Size = new System.Drawing.Size(262, 20);
            this._userNameText.TabIndex = 1;
            // 
            // _passwordLabel
            // 
            this._passwordLabel.AutoSize = true;
            this._passwordLabel.Location = new System.Drawing.Point(12, 41);
            this._passwordLabel.Name = "_passwordLabel";
            this._passwordLabel.Text = "Password:";
            // 
            // _passwordText
            // 
            this._passwordText.Location = new System.Drawing.Point(110, 38);
            this._passwordText.Name = "_passwordText";
            this._passwordText.PasswordChar = '*';
            this._passwordText.Size = new System.Drawing.Size(262, 20);
            this._passwordText.TabIndex = 2;
            // 
            // _exportFolderLabel
            // 
            this._exportFolderLabel.AutoSize = true;
            this._exportFolderLabel.Location = new System.Drawing.Point(12, 67);
            this._exportFolderLabel.Name = "_exportFolderLabel";
            this._exportFolderLabel.Text = "Export folder:";
            // 
            // _exportFolderText
            // 
            this._exportFolderText.Location = new System.Drawing.Point(110, 64);
            this._exportFolderText.Name = "_exportFolderText";
            this._exportFolderText.Size = new System.Drawing.Size(262, 20);
            this._exportFolderText.TabIndex = 3;
            // 
            // _foldersWithDocumentsOnlyCheck
            // 
            this._foldersWithDocumentsOnlyCheck.AutoSize = true;
            this._foldersWithDocumentsOnlyCheck.Location = new System.Drawing.Point(110, 92);
            this._foldersWithDocumentsOnlyCheck.Name = "_foldersWithDocumentsOnlyCheck";
            this._foldersWithDocumentsOnlyCheck.TabIndex = 4;
            this._foldersWithDocumentsOnlyCheck.Text = "Export folders with documents only";
            this._foldersWithDocumentsOnlyCheck.UseVisualStyleBackColor = true;
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(15, 120);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(357, 23);
            this._progressBar.TabIndex = 5;
            // 
            // _statusLabel
            // 
            this._statusLabel.AutoSize = true;
            this._statusLabel.Location = new System.Drawing.Point(12, 152);
            this._statusLabel.Name = "_statusLabel";
            // 
            // _startBtn
            // 
            this._startBtn.Location = new System.Drawing.Point(216, 176);
            this._startBtn.Name = "_startBtn";
            this._startBtn.Size = new System.Drawing.Size(75, 23);
            this._startBtn.TabIndex = 6;
            this._startBtn.Text = "Start";
            this._startBtn.UseVisualStyleBackColor = true;
            this._startBtn.Click += new System.EventHandler(this._startBtn_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Location = new System.Drawing.Point(297, 176);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 7;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
            // 
            // MainForm
            // 
            this.AcceptButton = this._startBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(388, 214);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._startBtn);
            this.Controls.Add(this._statusLabel);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._foldersWithDocumentsOnlyCheck);
            this.Controls.Add(this._exportFolderText);
            this.Controls.Add(this._exportFolderLabel);
            this.Controls.Add(this._passwordText);
            this.Controls.Add(this._passwordLabel);
            this.Controls.Add(this._userNameText);
            this.Controls.Add(this._userNameLabel);
            this.Name = "MainForm";
            this.Text = "Export All Documents";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _userNameLabel;
        private System.Windows.Forms.TextBox _userNameText;
        private System.Windows.Forms.Label _passwordLabel;
        private System.Windows.Forms.TextBox _passwordText;
        private System.Windows.Forms.Label _exportFolderLabel;
        private System.Windows.Forms.TextBox _exportFolderText;
        private System.Windows.Forms.CheckBox _foldersWithDocumentsOnlyCheck;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.Label _statusLabel;
        private System.Windows.Forms.Button _startBtn;
        private System.Windows.Forms.Button _cancelBtn;
    }
}
