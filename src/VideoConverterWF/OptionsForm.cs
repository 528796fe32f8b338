/*
 * A fixed dialog for the output folder and two checkboxes. The constructor fills them from the
 * caller's values, and the caller reads the public controls back afterwards. OK and Cancel close
 * the dialog through their DialogResult, and Enter and Escape press them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VideoConverterWF
{
    /// <summary>
    /// The program's options: output folder, apply settings to all files, shut down after
    /// conversion. MainForm reads and saves them.
    /// </summary>
    public partial class OptionsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Public so that the caller and the tests can read and set the values directly.
        /// </summary>
        public System.Windows.Forms.TextBox outputDirTxt;
        public System.Windows.Forms.CheckBox applyForAll;
        public System.Windows.Forms.CheckBox shutdownComputer;
        private System.Windows.Forms.Label outputDirLabel;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public OptionsForm(string outputDir, bool applyForAll, bool shutdownComputer)
        {
            // Must run first, because it creates the controls that the next lines fill.
            InitializeComponent();
            this.outputDirTxt.Text = outputDir;
            this.applyForAll.Checked = applyForAll;
            this.shutdownComputer.Checked = shutdownComputer;
        }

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
            this.outputDirLabel = new System.Windows.Forms.Label();
            this.outputDirTxt = new System.Windows.Forms.TextBox();
            this.applyForAll = new System.Windows.Forms.CheckBox();
            this.shutdownComputer = new System.Windows.Forms.CheckBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // outputDirLabel
            // 
            this.outputDirLabel.AutoSize = true;
            this.outputDirLabel.Location = new System.Drawing.Point(12, 12);
            this.outputDirLabel.Name = "outputDirLabel";
            this.outputDirLabel.Size = new System.Drawing.Size(71, 13);
            this.outputDirLabel.TabIndex = 0;
            this.outputDirLabel.Text = "Output folder";
            // 
            // outputDirTxt
            // 
            this.outputDirTxt.Location = new System.Drawing.Point(12, 30);
            this.outputDirTxt.Name = "outputDirTxt";
            this.outputDirTxt.Size = new System.Drawing.Size(360, 20);
            this.outputDirTxt.TabIndex = 1;
            // 
            // applyForAll
            // 
            this.applyForAll.AutoSize = true;
            this.applyForAll.Location = new System.Drawing.Point(12, 62);
            this.applyForAll.Name = "applyForAll";
            this.applyForAll.Size = new System.Drawing.Size(150, 17);
            this.applyForAll.TabIndex = 2;
            this.applyForAll.Text = "Apply settings to all files";
            this.applyForAll.UseVisualStyleBackColor = true;
            // 
            // shutdownComputer
            // 
            this.shutdownComputer.AutoSize = true;
            this.shutdownComputer.Location = new System.Drawing.Point(12, 88);
            this.shutdownComputer.Name = "shutdownComputer";
            this.shutdownComputer.Size = new System.Drawing.Size(290, 17);
            this.shutdownComputer.TabIndex = 3;
            this.shutdownComputer.Text = "Shut down the computer when conversion is complete";
            this.shutdownComputer.UseVisualStyleBackColor = true;
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(216, 120);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 25);
            this.okBtn.TabIndex = 4;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(297, 120);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 25);
            this.cancelBtn.TabIndex = 5;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(384, 157);
            this.Controls.Add(this.outputDirLabel);
            this.Controls.Add(this.outputDirTxt);
            this.Controls.Add(this.applyForAll);
            this.Controls.Add(this.shutdownComputer);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
