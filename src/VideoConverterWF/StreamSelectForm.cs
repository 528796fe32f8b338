/*
 * Offers a dialog to choose one video and one audio stream when a source file has more than one of
 * either. The constructor lists every stream from the null-terminated pointer arrays in two combo
 * boxes, and sets the static needToShow flag only when there is a choice to make. The OK handler
 * writes the chosen streams' index fields into the FormatInfo the caller passed. The form keeps
 * the raw pointers, so the arrays and the FormatInfo must stay valid until the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VideoConverterWF
{
    public partial class StreamSelectForm : System.Windows.Forms.Form
    {
        private unsafe FormatInfo* m_fi;
        private unsafe AVStream** m_vs;
        private unsafe AVStream** m_as;
        private unsafe AVStream** m_ss;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button OKBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox videoCbx;
        private System.Windows.Forms.ComboBox audioCbx;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, and the constructor only ever sets it to true, so a value set by an earlier form
        /// carries over to later ones.
        /// </summary>
        public static bool needToShow = false;

        public unsafe StreamSelectForm(AVStream** vStream,
                                     AVStream** aStream, AVStream** sStream,
                                     FormatInfo* formatInfo)
        {
            int i;
            AVStream* st;
            string name = null, title="";
            bool constructed = false;

            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                m_vs = vStream;
                m_as = aStream;
                m_ss = sStream;

                // The array ends with a null entry; each item shows the stream's index plus its
                // title, e.g. index 2 titled English shows as 2 - English.
                for (i = 0; ; i++)
                {
                    st = vStream[i];
                    if (st == null)
                        break;
                    name = Module1.fromCString(st->title);
                    if (name.Length != 0)
                        title = " - " + name;
                    else
                        title = "";
                    videoCbx.Items.Add(System.Convert.ToString(st->index) +
                         title);
                }
                for (i = 0; ; i++)
                {
                    st = aStream[i];
                    if (st == null)
                        break;
                    name = Module1.fromCString(st->title);
                    if (name.Length != 0)
                        title = " - " + name;
                    else
                        title = "";
                    audioCbx.Items.Add(System.Convert.ToString(st->index) +
                         title);
                }

                // Selecting item 0 needs at least one stream in each array; an empty list throws
                // here, and the finally block disposes the form.
                videoCbx.SelectedIndex = 0;
                audioCbx.SelectedIndex = 0;

                m_fi = formatInfo;

                // With at most one stream of each kind the preselected defaults already fit, so
                // needToShow is left as it was.
                if (videoCbx.Items.Count <= 1 && audioCbx.Items.Count <= 1)
                {
                    constructed = true;
                    return;
                }
                needToShow = true;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        private void __Dispose()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            OKBtn = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            videoCbx = new System.Windows.Forms.ComboBox();
            audioCbx = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.Location = new System.Drawing.Point(267, 112);
            this.OKBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(100, 25);
            this.OKBtn.TabIndex = 0;
            this.OKBtn.Text = "OK";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 84);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Video stream #";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 121);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "Audio stream #";
            // 
            // videoCbx
            // 
            this.videoCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.videoCbx.FormattingEnabled = true;
            this.videoCbx.Location = new System.Drawing.Point(128, 74);
            this.videoCbx.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.videoCbx.Name = "videoCbx";
            this.videoCbx.Size = new System.Drawing.Size(105, 24);
            this.videoCbx.TabIndex = 3;
            // 
            // audioCbx
            // 
            this.audioCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.audioCbx.FormattingEnabled = true;
            this.audioCbx.Location = new System.Drawing.Point(129, 111);
            this.audioCbx.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.audioCbx.Name = "audioCbx";
            this.audioCbx.Size = new System.Drawing.Size(104, 24);
            this.audioCbx.TabIndex = 4;
            this.audioCbx.SelectedIndexChanged += new System.EventHandler(this.audioCbx_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 11);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(353, 17);
            this.label3.TabIndex = 5;
            this.label3.Text = "Source file contains several streams of  the same type.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 38);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(320, 17);
            this.label4.TabIndex = 6;
            this.label4.Text = "Select streams you want to include into target file.";
            // 
            // StreamSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 149);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.audioCbx);
            this.Controls.Add(this.videoCbx);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OKBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StreamSelectForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select streams ";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Keeps the chosen streams' indices in the file's FormatInfo, where the engine reads them.
        /// </summary>
        private unsafe void OKBtn_Click(object sender, System.EventArgs e)
        {
            // Combo item k was added from array entry k, so the selected position maps straight
            // back to its stream pointer.
            m_fi->videoStream = m_vs[videoCbx.SelectedIndex]->index;
            m_fi->audioStream = m_as[audioCbx.SelectedIndex]->index;
            Close();
        }

        private void audioCbx_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

    }
}
