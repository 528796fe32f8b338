/*
 * A dialog that edits three numbers of a FormatInfo in place. The constructor shows the current
 * video bit rate, audio bit rate and sample rate. OK parses all three and writes them back only
 * when each one is a whole number, then closes with DialogResult.OK; Cancel closes without
 * writing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VideoConverterWF
{
    /// <summary>
    /// Edits an output's video bit rate, audio bit rate and sample rate.
    /// </summary>
    public partial class ParamForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Points at the caller's FormatInfo, and okBtn_Click writes into it directly, so that
        /// memory has to stay allocated while the dialog is open.
        /// </summary>
        private unsafe FormatInfo* m_fi;
        private System.Windows.Forms.Label vbitrateLabel;
        private System.Windows.Forms.Label bitrateLabel;
        private System.Windows.Forms.Label samplerateLabel;
        private System.Windows.Forms.TextBox vbitrateTxt;
        private System.Windows.Forms.TextBox bitrateTxt;
        private System.Windows.Forms.TextBox samplerateTxt;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public unsafe ParamForm(FormatInfo* format)
        {
            InitializeComponent();
            m_fi = format;
            vbitrateTxt.Text = Convert.ToString(format->vbitrate);
            bitrateTxt.Text = Convert.ToString(format->bitrate);
            samplerateTxt.Text = Convert.ToString(format->samplerate);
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
            this.vbitrateLabel = new System.Windows.Forms.Label();
            this.bitrateLabel = new System.Windows.Forms.Label();
            this.samplerateLabel = new System.Windows.Forms.Label();
            this.vbitrateTxt = new System.Windows.Forms.TextBox();
            this.bitrateTxt = new System.Windows.Forms.TextBox();
            this.samplerateTxt = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // vbitrateLabel
            // 
            this.vbitrateLabel.AutoSize = true;
            this.vbitrateLabel.Location = new System.Drawing.Point(12, 15);
            this.vbitrateLabel.Name = "vbitrateLabel";
            this.vbitrateLabel.Size = new System.Drawing.Size(112, 13);
            this.vbitrateLabel.TabIndex = 0;
            this.vbitrateLabel.Text = "Video bitrate (bit/s)";
            // 
            // bitrateLabel
            // 
            this.bitrateLabel.AutoSize = true;
            this.bitrateLabel.Location = new System.Drawing.Point(12, 45);
            this.bitrateLabel.Name = "bitrateLabel";
            this.bitrateLabel.Size = new System.Drawing.Size(112, 13);
            this.bitrateLabel.TabIndex = 2;
            this.bitrateLabel.Text = "Audio bitrate (bit/s)";
            // 
            // samplerateLabel
            // 
            this.samplerateLabel.AutoSize = true;
            this.samplerateLabel.Location = new System.Drawing.Point(12, 75);
            this.samplerateLabel.Name = "samplerateLabel";
            this.samplerateLabel.Size = new System.Drawing.Size(112, 13);
            this.samplerateLabel.TabIndex = 4;
            this.samplerateLabel.Text = "Sample rate (Hz)";
            // 
            // vbitrateTxt
            // 
            this.vbitrateTxt.Location = new System.Drawing.Point(140, 12);
            this.vbitrateTxt.Name = "vbitrateTxt";
            this.vbitrateTxt.Size = new System.Drawing.Size(100, 20);
            this.vbitrateTxt.TabIndex = 1;
            // 
            // bitrateTxt
            // 
            this.bitrateTxt.Location = new System.Drawing.Point(140, 42);
            this.bitrateTxt.Name = "bitrateTxt";
            this.bitrateTxt.Size = new System.Drawing.Size(100, 20);
            this.bitrateTxt.TabIndex = 3;
            // 
            // samplerateTxt
            // 
            this.samplerateTxt.Location = new System.Drawing.Point(140, 72);
            this.samplerateTxt.Name = "samplerateTxt";
            this.samplerateTxt.Size = new System.Drawing.Size(100, 20);
            this.samplerateTxt.TabIndex = 5;
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(84, 108);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 25);
            this.okBtn.TabIndex = 6;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(165, 108);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 25);
            this.cancelBtn.TabIndex = 7;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            // 
            // ParamForm
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(252, 145);
            this.Controls.Add(this.vbitrateLabel);
            this.Controls.Add(this.vbitrateTxt);
            this.Controls.Add(this.bitrateLabel);
            this.Controls.Add(this.bitrateTxt);
            this.Controls.Add(this.samplerateLabel);
            this.Controls.Add(this.samplerateTxt);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParamForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Parameters";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Writes the three numbers to the output and closes; a value that is not a whole number
        /// is named and the dialog stays.
        /// </summary>
        private unsafe void okBtn_Click(object sender, System.EventArgs e)
        {
            int vbitrate, bitrate, samplerate;
            // The checks stop at the first bad value, so each press shows at most one message, and
            // nothing is written unless all three parse. A 0 entered here means convertFile passes
            // no option for that rate.
            if (!wholeNumber(vbitrateTxt, "Video bitrate", out vbitrate) ||
                !wholeNumber(bitrateTxt, "Audio bitrate", out bitrate) ||
                !wholeNumber(samplerateTxt, "Sample rate", out samplerate))
                return;
            m_fi->vbitrate = vbitrate;
            m_fi->bitrate = bitrate;
            m_fi->samplerate = samplerate;
            // okBtn has no DialogResult of its own, so the dialog closes as OK only here, after
            // valid input.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private bool wholeNumber(TextBox box, string name, out int number)
        {
            // Accepts only a whole number in the current culture; for example, "9600O" with a
            // letter O fails.
            if (Int32.TryParse(box.Text, out number))
                return true;
            MessageBox.Show(this, name + " must be a whole number.", "Parameters");
            return false;
        }
    }
}
