/*
 * Shows a fixed-size About dialog whose picture, window icon, product name and version text come
 * from the constructor's arguments. The OK button closes it, and disposal releases the designer
 * container before the base form.
 */
namespace Aldato
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class AboutDlg : System.Windows.Forms.Form
	{
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Label version;
		private System.Windows.Forms.LinkLabel label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label product;
		private System.Windows.Forms.Button okBtn;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.Container components = null;

		public AboutDlg(string productName, 
            string version,
            System.Drawing.Icon icon)
		{
			// If any step below throws, for example icon.ToBitmap() on a null icon, the finally
			// block disposes the half-built form before the exception leaves the constructor.
			bool constructed = false;
			try {
//
// Required for Windows Form Designer support
//
InitializeComponent();

pictureBox1.Image = icon.ToBitmap();
this.Icon = icon;
product.Text = productName;
this.version.Text = version;
constructed = true;
            } finally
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.version = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.product = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.linkLabel1);
            this.groupBox1.Controls.Add(this.version);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.product);
            this.groupBox1.Location = new System.Drawing.Point(11, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(373, 92);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Development";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(8, 21);
            this.linkLabel1.Location = new System.Drawing.Point(205, 61);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(162, 17);
            this.linkLabel1.TabIndex = 6;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "e-mail: soft@privaren.example";
            this.linkLabel1.UseCompatibleTextRendering = true;
            // 
            // version
            // 
            this.version.Location = new System.Drawing.Point(202, 32);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(113, 13);
            this.version.TabIndex = 4;
            this.version.Text = "version";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.LinkArea = new System.Windows.Forms.LinkArea(4, 12);
            this.label2.Location = new System.Drawing.Point(47, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(122, 17);
            this.label2.TabIndex = 3;
            this.label2.TabStop = true;
            this.label2.Tag = "";
            this.label2.Text = "(c) PrivaRen, 2002";
            this.label2.UseCompatibleTextRendering = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(6, 19);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // product
            // 
            this.product.Location = new System.Drawing.Point(44, 32);
            this.product.Name = "product";
            this.product.Size = new System.Drawing.Size(152, 13);
            this.product.TabIndex = 2;
            this.product.Text = "product";
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(314, 107);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(70, 20);
            this.okBtn.TabIndex = 5;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // AboutDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(396, 136);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        private void okBtn_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Managed parts are released only when disposing is true; base.Dispose runs in every case,
        /// even if releasing the container throws.
        /// </summary>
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

    }
}
