/*
 * Shows a registration dialog and reports the outcome in m_RegResult: 1 when a 64-character code
 * validates against an email, 0 for Try and -1 for Exit. The constructor checks the code and email
 * stored under the current user's registry key. The Register button downloads a code from the
 * configured server, stores it there and runs the same check through getRK, which chains coder
 * twice.
 */
namespace Aldato
{
    using Microsoft.Win32;
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Net;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class RegisterDlg : Form
    {
        /// <summary>
        /// Starts at -1 and becomes 1 only when a code passes the getRK check; Try and Exit set 0
        /// and -1 before closing.
        /// </summary>
        public int m_RegResult;
        public int m_prodId;
        public string regPath;
        public string m_registerUrl;
        public string m_productName;
        private TextBox email;
        private Label emailLabel;
        private Button exitBtn;
        private Button tryBtn;
        private Button registerBtn;
        private Button regPageBtn;
        private Button liecenseBtn;
        private TextBox regText;
        private System.ComponentModel.Container components;

        public RegisterDlg(int prodId, string productName, string regText, string registerUrl, Icon icon)
        {
            string regKey = null, regEmail = null;
            // Stays false if anything below throws, such as a registry value that is not a string,
            // so the finally block disposes the half-built form before the exception propagates.
            bool completed = false;

            try{
                regKey = null;
                regEmail = null;
                string SecurityCode = null;

                this.m_prodId = prodId;
                this.m_RegResult = -1;
                this.m_registerUrl = registerUrl;
                this.m_productName = productName;
                this.Icon = icon;

                string regKeyPath = "HKEY_CURRENT_USER\\SOFTWARE\\PrivaRen\\" + this.m_productName;
                regKey = (string) Registry.GetValue(regKeyPath, "code", "");
                regEmail = (string) Registry.GetValue(regKeyPath, "email", "");

                // GetValue returns null when the key is absent and the empty-string default when a
                // value is missing, so these checks guard the Substring calls.
                if (((regKey != null) && (regEmail != null)) && ((regKey.Length == 0x40) && (regEmail.Length > 3)))
                {
                    // The first 32 characters are the expected result and the last 32 are the
                    // input that getRK must turn into it using the email.
                    SecurityCode = regKey.Substring(0, 0x20);
                    regKey = regKey.Substring(0x20, 0x20);
                    if (string.Compare(this.getRK(regKey, regEmail), SecurityCode) == 0)
                    {
                        this.m_RegResult = 1;
                    }
                }

                InitializeComponent();
                this.regText.Text = regText;
                completed = true;

            } finally{
                if(!completed) {
                    base.Dispose(true);
                }
            }
        }

        private void __Dispose()
        {
            if (components != null) 
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.email = new System.Windows.Forms.TextBox();
            this.emailLabel = new System.Windows.Forms.Label();
            this.exitBtn = new System.Windows.Forms.Button();
            this.tryBtn = new System.Windows.Forms.Button();
            this.registerBtn = new System.Windows.Forms.Button();
            this.regPageBtn = new System.Windows.Forms.Button();
            this.liecenseBtn = new System.Windows.Forms.Button();
            this.regText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // email
            // 
            this.email.Location = new System.Drawing.Point(12, 198);
            this.email.Name = "email";
            this.email.Size = new System.Drawing.Size(368, 20);
            this.email.TabIndex = 8;
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(12, 182);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(197, 13);
            this.emailLabel.TabIndex = 15;
            this.emailLabel.Text = "Enter email which you use while register:";
            // 
            // exitBtn
            // 
            this.exitBtn.Location = new System.Drawing.Point(290, 233);
            this.exitBtn.Name = "exitBtn";
            this.exitBtn.Size = new System.Drawing.Size(90, 25);
            this.exitBtn.TabIndex = 11;
            this.exitBtn.Text = "Exit";
            this.exitBtn.UseVisualStyleBackColor = true;
            this.exitBtn.Click += new System.EventHandler(this.exitBtn_Click);
            // 
            // tryBtn
            // 
            this.tryBtn.Location = new System.Drawing.Point(151, 233);
            this.tryBtn.Name = "tryBtn";
            this.tryBtn.Size = new System.Drawing.Size(90, 25);
            this.tryBtn.TabIndex = 10;
            this.tryBtn.Text = "Try";
            this.tryBtn.UseVisualStyleBackColor = true;
            this.tryBtn.Click += new System.EventHandler(this.tryBtn_Click);
            // 
            // registerBtn
            // 
            this.registerBtn.Location = new System.Drawing.Point(12, 234);
            this.registerBtn.Name = "registerBtn";
            this.registerBtn.Size = new System.Drawing.Size(90, 25);
            this.registerBtn.TabIndex = 9;
            this.registerBtn.Text = "Register";
            this.registerBtn.UseVisualStyleBackColor = true;
            this.registerBtn.Click += new System.EventHandler(this.registerBtn_Click);
            // 
            // regPageBtn
            // 
            this.regPageBtn.Location = new System.Drawing.Point(12, 142);
            this.regPageBtn.Name = "regPageBtn";
            this.regPageBtn.Size = new System.Drawing.Size(368, 25);
            this.regPageBtn.TabIndex = 13;
            this.regPageBtn.Text = "Open registration page";
            this.regPageBtn.UseVisualStyleBackColor = true;
            this.regPageBtn.Click += new System.EventHandler(this.regPageBtn_Click);
            // 
            // liecenseBtn
            // 
            this.liecenseBtn.Location = new System.Drawing.Point(12, 102);
            this.liecenseBtn.Name = "liecenseBtn";
            this.liecenseBtn.Size = new System.Drawing.Size(368, 25);
            this.liecenseBtn.TabIndex = 12;
            this.liecenseBtn.Text = "License Agreement";
            this.liecenseBtn.UseVisualStyleBackColor = true;
            this.liecenseBtn.Click += new System.EventHandler(this.liecenseBtn_Click);
            // 
            // regText
            // 
            this.regText.Location = new System.Drawing.Point(12, 10);
            this.regText.Multiline = true;
            this.regText.Name = "regText";
            this.regText.ReadOnly = true;
            this.regText.Size = new System.Drawing.Size(368, 77);
            this.regText.TabIndex = 14;
            this.regText.Text = "regText";
            // 
            // RegisterDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 273);
            this.Controls.Add(this.email);
            this.Controls.Add(this.emailLabel);
            this.Controls.Add(this.exitBtn);
            this.Controls.Add(this.tryBtn);
            this.Controls.Add(this.registerBtn);
            this.Controls.Add(this.regPageBtn);
            this.Controls.Add(this.liecenseBtn);
            this.Controls.Add(this.regText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterDlg";
            this.ShowIcon = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Registration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void setIcon(Icon icon)
        {
            this.Icon = icon;
        }

        private string coder(string @base, string key)
        {
            string[] characters;
            int i;
            String result = null;
            characters = null;
            char[] chars;
            char c;
            int index;
            char[] base64 = null;
            chars = null;
            result = "";
            characters = new string[16];
            characters[0] = "0";
            characters[1] = "1";
            characters[2] = "2";
            characters[3] = "3";
            characters[4] = "4";
            characters[5] = "5";
            characters[6] = "6";
            characters[7] = "7";
            characters[8] = "8";
            characters[9] = "9";
            characters[10] = "a";
            characters[11] = "b";
            characters[12] = "c";
            characters[13] = "d";
            characters[14] = "e";
            characters[15] = "f";

            base64 = @base.ToCharArray();

            chars = key.ToCharArray();
            for (i = 0; i < @base.Length; i ++ )
            {
                int ch;

                char x = base64[i];

                index = i;

                if(key.Length <= i) {
                    index = i%key.Length;
                }
                c = chars[index];

                char t = chars[(c%key.Length)];

                ch = (x + c + t + i + this.m_prodId)%16;

                result = result + characters[ch];


            }

            return result;
        }

        /// <summary>
        /// The first pass keys on the email and the second keys on that result, so the 32-character
        /// code yields a 32-digit value to compare with the stored first half.
        /// </summary>
        private string getRK(string code, string email)
        {
            string r1;
            string r2 = null;
            r1 = null;
            r2 = this.coder(code, email);
            r1 = this.coder(code, r2);

            string result = r1;
            return result;
        }

        private void liecenseBtn_Click(object sender, EventArgs e)
        {
            Process.Start(Application.StartupPath + "\\license.txt");
        }

        private void regPageBtn_Click(object sender, EventArgs e)
        {
            Process.Start(this.m_registerUrl);
        }

        /// <summary>
        /// Asks the registration server for this product's code for the email, stores it and
        /// checks it as the constructor does.
        /// </summary>
        private void registerBtn_Click(object sender, EventArgs e)
        {
            string regEmail = this.email.Text;
            string regKey = null;
            if (regEmail.Length <= 3)
            {
                MessageBox.Show(this, "Enter the email which you used while registering.", "Registration");
                return;
            }
            try
            {
                // A WebException leaves regKey null, which leads to the failure message; escaping
                // keeps characters such as '+' and '&' in the email intact.
                regKey = new WebClient().DownloadString(ConfigurationManager.AppSettings["ServerUrl"] +
                    "r?p=" + this.m_prodId + "&e=" + Uri.EscapeDataString(regEmail)).Trim();
            }
            catch (WebException)
            {
            }
            if ((regKey != null) && (regKey.Length == 0x40))
            {
                string regKeyPath = "HKEY_CURRENT_USER\\SOFTWARE\\PrivaRen\\" + this.m_productName;
                // The pair is saved before the check, so a 64-character code that fails still
                // overwrites the stored values and is rejected again at the next start.
                Registry.SetValue(regKeyPath, "code", regKey);
                Registry.SetValue(regKeyPath, "email", regEmail);
                if (string.Compare(this.getRK(regKey.Substring(0x20, 0x20), regEmail), regKey.Substring(0, 0x20)) == 0)
                {
                    this.m_RegResult = 1;
                    this.Close();
                    return;
                }
            }
            MessageBox.Show(this, "Registration failed.", "Registration");
        }

        private void tryBtn_Click(object sender, EventArgs e)
        {
            this.m_RegResult = 0;
            this.Close();
        }

        private void exitBtn_Click(object sender, EventArgs e)
        {
            this.m_RegResult = -1;
            this.Close();
        }

        /// <summary>
        /// The finally ensures the base form is disposed even if disposing the component container
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try{
                this.__Dispose();
                } finally {
                    base.Dispose(disposing);
                }
                return;
            }
            base.Dispose(disposing);
        }
    }
}
