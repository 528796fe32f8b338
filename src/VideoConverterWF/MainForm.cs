/*
 * Runs a desktop video conversion window. Each added file is probed into a ConvertParams holding
 * an input and an output FormatInfo struct, and convertFilesList is kept in the same order as the
 * rows of the input and output list views, so a row index or the selected row finds its
 * parameters. The format box, size boxes, profile tree and save dialog write straight into the
 * selected output struct, and displayFileList then rebuilds both lists, optionally copying the
 * settings to every file. Convert hands the list to Transcoder and starts ConvertThread.ThreadProc
 * on a new thread; setProgress, showMessage and handleEvent accept calls from other threads and
 * marshal them onto the UI thread. The addWork and changeWork flags silence handlers while the
 * form changes its own controls, and options persist in the current user's registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
using Aldato;

namespace VideoConverterWF {
    public partial class MainForm : Form {
        
        /// <summary>
        /// Index of the ad shown in productAd, shared by ShowAd and productAd_LinkClicked; the
        /// constructor picks a start value inside the ad arrays.
        /// </summary>
        public static int adIterator = 0;
        /// <summary>
        /// Passed with m_sVersion to the Advertising constructor.
        /// </summary>
        public static int m_ProductId = 18;
        public static string m_sVersion = "4.11";

        /// <summary>
        /// Contstructor 
        /// </summary>
        public unsafe MainForm() {
            //call InitializeComponent
            InitializeComponent();

            // Created before loadOptions and the format selection below, because handlers raised
            // by those steps search this list.
            convertFilesList = new List<ConvertParams>();            
            // Kept in a static field so the ad arrays are set up before the start index below is
            // chosen.
            m_Ad = new Advertising(m_ProductId, m_sVersion);

            // Must start true, or setResolution would never scale the other size box while
            // Proportional is checked.
            aspect_return = true;

            //initialize static Delegate objects
            staticProgDelInst = new ProgressDelegate(setProgress);
            // The three delegates are held in public fields, so they stay referenced for as long
            // as the form lives; each wraps a method that marshals to the UI thread.
            staticMsgDelInst = new MessageDelegate(showMessage);
            staticEventDelInst = new EventDelegate(handleEvent);            

            //load saved options
            loadOptions();

            //dynamically get total number of ads
            if(Advertising.m_AdLink.Length>0) {
                // The remainder of the time value modulo the link count gives a start index from 0
                // to count minus 1, e.g. 7 links and a time of 100 give index 2.
                adIterator = (int)(Module1.time(0) % Advertising.m_AdLink.Length);
            }
            
            // Raises outputFormatCbx_SelectedIndexChanged; with no files added, findParamsInList
            // returns null and nothing is written.
            outputFormatCbx.SelectedIndex = 0;
        }

        /// <summary>
        /// Dispose the form
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing) {
            // Disposes the designer's component container, which owns changeAdTimer, only on an
            // explicit dispose and not from a finalizer.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("MP4, 320x240");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Apple iPod", new System.Windows.Forms.TreeNode[] {
            treeNode4});
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("MP4, 480x320");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Apple iPhone", new System.Windows.Forms.TreeNode[] {
            treeNode6});
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("WMV, 320x240");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("WMV, 640x480");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Pocket PC", new System.Windows.Forms.TreeNode[] {
            treeNode8,
            treeNode9});
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("AVI, 320x240");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Creative Zen", new System.Windows.Forms.TreeNode[] {
            treeNode11});
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("MP4, 368x208");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Sony PSP", new System.Windows.Forms.TreeNode[] {
            treeNode13});
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("WMV, 320x240");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("MP4, 320x240");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Microsoft Zune", new System.Windows.Forms.TreeNode[] {
            treeNode15,
            treeNode16});
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("MP4, 480x320");
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Gphone", new System.Windows.Forms.TreeNode[] {
            treeNode18});
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDlg = new System.Windows.Forms.SaveFileDialog();
            this.convertProgress = new System.Windows.Forms.ProgressBar();
            this.proportionalChck = new System.Windows.Forms.CheckBox();
            this.heightTbx = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.widthTbx = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.outputFormatCbx = new System.Windows.Forms.ComboBox();
            this.paramsBtn = new System.Windows.Forms.Button();
            this.convertBtn = new System.Windows.Forms.Button();
            this.stopBtn = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.saveFileBtn = new System.Windows.Forms.Button();
            this.outputFileTxt = new System.Windows.Forms.TextBox();
            this.resolutionGrp = new System.Windows.Forms.GroupBox();
            this.status = new System.Windows.Forms.Label();
            this.playTarget = new System.Windows.Forms.Button();
            this.productAd = new System.Windows.Forms.LinkLabel();
            this.aldatoLink = new System.Windows.Forms.LinkLabel();
            this.changeAdTimer = new System.Windows.Forms.Timer(this.components);
            this.addFileBtn = new System.Windows.Forms.Button();
            this.removeFileBtn = new System.Windows.Forms.Button();
            this.optionsBtn = new System.Windows.Forms.Button();
            this.helpBtn = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.inputFiles = new System.Windows.Forms.TabPage();
            this.inputFilesLst = new System.Windows.Forms.ListView();
            this.fileName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.format = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.fileResolution = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.fileVBitrate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.fileABitrate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.outputFiles = new System.Windows.Forms.TabPage();
            this.outputFilesLst = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.profileTree = new System.Windows.Forms.TreeView();
            this.profilesLabel = new System.Windows.Forms.Label();
            this.resolutionGrp.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.inputFiles.SuspendLayout();
            this.outputFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDlg
            // 
            this.openFileDlg.Filter = resources.GetString("openFileDlg.Filter");
            this.openFileDlg.Multiselect = true;
            this.openFileDlg.Title = "Add Video File";
            // 
            // saveFileDlg
            // 
            this.saveFileDlg.Filter = resources.GetString("saveFileDlg.Filter");
            this.saveFileDlg.Title = "Select Output File";
            // 
            // convertProgress
            // 
            this.convertProgress.Location = new System.Drawing.Point(12, 390);
            this.convertProgress.Name = "convertProgress";
            this.convertProgress.Size = new System.Drawing.Size(612, 23);
            this.convertProgress.Step = 1;
            this.convertProgress.TabIndex = 12;
            // 
            // proportionalChck
            // 
            this.proportionalChck.AutoSize = true;
            this.proportionalChck.Checked = true;
            this.proportionalChck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.proportionalChck.Location = new System.Drawing.Point(123, 27);
            this.proportionalChck.Name = "proportionalChck";
            this.proportionalChck.Size = new System.Drawing.Size(82, 17);
            this.proportionalChck.TabIndex = 3;
            this.proportionalChck.Text = "Proportional";
            this.proportionalChck.UseVisualStyleBackColor = true;
            // 
            // heightTbx
            // 
            this.heightTbx.Location = new System.Drawing.Point(74, 22);
            this.heightTbx.Name = "heightTbx";
            this.heightTbx.Size = new System.Drawing.Size(40, 20);
            this.heightTbx.TabIndex = 2;
            this.heightTbx.Text = "480";
            this.heightTbx.TextChanged += new System.EventHandler(this.heightTbx_TextChanged);
            this.heightTbx.Leave += new System.EventHandler(this.heightTbx_Leave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(55, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(14, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "X";
            // 
            // widthTbx
            // 
            this.widthTbx.Location = new System.Drawing.Point(9, 22);
            this.widthTbx.Name = "widthTbx";
            this.widthTbx.Size = new System.Drawing.Size(40, 20);
            this.widthTbx.TabIndex = 0;
            this.widthTbx.Text = "640";
            this.widthTbx.TextChanged += new System.EventHandler(this.widthTbx_TextChanged);
            this.widthTbx.Leave += new System.EventHandler(this.widthTbx_Leave);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(440, 338);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Output format";
            // 
            // outputFormatCbx
            // 
            this.outputFormatCbx.DropDownHeight = 150;
            this.outputFormatCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.outputFormatCbx.FormattingEnabled = true;
            this.outputFormatCbx.IntegralHeight = false;
            this.outputFormatCbx.Items.AddRange(new object[] {
            "avi",
            "mpeg",
            "mov",
            "wmv",
            "dvd",
            "rm",
            "vcd",
            "mp4",
            "flv"});
            this.outputFormatCbx.Location = new System.Drawing.Point(443, 358);
            this.outputFormatCbx.Name = "outputFormatCbx";
            this.outputFormatCbx.Size = new System.Drawing.Size(95, 21);
            this.outputFormatCbx.TabIndex = 9;
            this.outputFormatCbx.SelectedIndexChanged += new System.EventHandler(this.outputFormatCbx_SelectedIndexChanged);
            // 
            // paramsBtn
            // 
            this.paramsBtn.Location = new System.Drawing.Point(548, 354);
            this.paramsBtn.Name = "paramsBtn";
            this.paramsBtn.Size = new System.Drawing.Size(75, 25);
            this.paramsBtn.TabIndex = 10;
            this.paramsBtn.Text = "Parameters";
            this.paramsBtn.UseVisualStyleBackColor = true;
            this.paramsBtn.Click += new System.EventHandler(this.paramsBtn_Click);
            // 
            // convertBtn
            // 
            this.convertBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.convertBtn.Image = ((System.Drawing.Image)(resources.GetObject("convertBtn.Image")));
            this.convertBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.convertBtn.Location = new System.Drawing.Point(418, 8);
            this.convertBtn.Name = "convertBtn";
            this.convertBtn.Size = new System.Drawing.Size(140, 50);
            this.convertBtn.TabIndex = 7;
            this.convertBtn.Text = "   Convert";
            this.convertBtn.UseVisualStyleBackColor = true;
            this.convertBtn.Click += new System.EventHandler(this.convertBtn_Click);
            // 
            // stopBtn
            // 
            this.stopBtn.Image = ((System.Drawing.Image)(resources.GetObject("stopBtn.Image")));
            this.stopBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.stopBtn.Location = new System.Drawing.Point(418, 8);
            this.stopBtn.Name = "stopBtn";
            this.stopBtn.Size = new System.Drawing.Size(140, 50);
            this.stopBtn.TabIndex = 11;
            this.stopBtn.Text = "Stop";
            this.stopBtn.UseVisualStyleBackColor = true;
            this.stopBtn.Visible = false;
            this.stopBtn.Click += new System.EventHandler(this.stopBtn_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(213, 278);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Output file";
            // 
            // saveFileBtn
            // 
            this.saveFileBtn.Location = new System.Drawing.Point(587, 300);
            this.saveFileBtn.Name = "saveFileBtn";
            this.saveFileBtn.Size = new System.Drawing.Size(36, 20);
            this.saveFileBtn.TabIndex = 6;
            this.saveFileBtn.Text = "...";
            this.saveFileBtn.UseVisualStyleBackColor = true;
            this.saveFileBtn.Click += new System.EventHandler(this.saveFileBtn_Click);
            // 
            // outputFileTxt
            // 
            this.outputFileTxt.Location = new System.Drawing.Point(242, 300);
            this.outputFileTxt.Name = "outputFileTxt";
            this.outputFileTxt.Size = new System.Drawing.Size(337, 20);
            this.outputFileTxt.TabIndex = 5;
            this.outputFileTxt.TextChanged += new System.EventHandler(this.outputFileTxt_TextChanged);
            this.outputFileTxt.Leave += new System.EventHandler(this.outputFileTxt_Leave);
            // 
            // resolutionGrp
            // 
            this.resolutionGrp.Controls.Add(this.heightTbx);
            this.resolutionGrp.Controls.Add(this.label3);
            this.resolutionGrp.Controls.Add(this.widthTbx);
            this.resolutionGrp.Controls.Add(this.proportionalChck);
            this.resolutionGrp.Location = new System.Drawing.Point(216, 329);
            this.resolutionGrp.Name = "resolutionGrp";
            this.resolutionGrp.Size = new System.Drawing.Size(214, 52);
            this.resolutionGrp.TabIndex = 7;
            this.resolutionGrp.TabStop = false;
            this.resolutionGrp.Text = "Resolution";
            // 
            // status
            // 
            this.status.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.status.Location = new System.Drawing.Point(12, 416);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(612, 17);
            this.status.TabIndex = 13;
            this.status.Text = "Ready...";
            // 
            // playTarget
            // 
            this.playTarget.Image = ((System.Drawing.Image)(resources.GetObject("playTarget.Image")));
            this.playTarget.Location = new System.Drawing.Point(216, 300);
            this.playTarget.Name = "playTarget";
            this.playTarget.Size = new System.Drawing.Size(20, 20);
            this.playTarget.TabIndex = 4;
            this.playTarget.UseVisualStyleBackColor = true;
            this.playTarget.Click += new System.EventHandler(this.playTarget_Click);
            // 
            // productAd
            // 
            this.productAd.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.productAd.Location = new System.Drawing.Point(142, 444);
            this.productAd.Name = "productAd";
            this.productAd.Size = new System.Drawing.Size(480, 17);
            this.productAd.TabIndex = 15;
            this.productAd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.productAd.MouseLeave += new System.EventHandler(this.productAd_MouseLeave);
            this.productAd.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.productAd_LinkClicked);
            this.productAd.MouseEnter += new System.EventHandler(this.productAd_MouseEnter);
            // 
            // aldatoLink
            // 
            this.aldatoLink.AutoSize = true;
            this.aldatoLink.LinkArea = new System.Windows.Forms.LinkArea(2, 18);
            this.aldatoLink.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.aldatoLink.Location = new System.Drawing.Point(11, 444);
            this.aldatoLink.Name = "aldatoLink";
            this.aldatoLink.Size = new System.Drawing.Size(111, 17);
            this.aldatoLink.TabIndex = 14;
            this.aldatoLink.TabStop = true;
            this.aldatoLink.Text = "© PrivaRen.com";
            this.aldatoLink.UseCompatibleTextRendering = true;
            this.aldatoLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.aldatoLink_LinkClicked);
            // 
            // changeAdTimer
            // 
            this.changeAdTimer.Interval = 15000;
            this.changeAdTimer.Tick += new System.EventHandler(this.changeAdTimer_Tick);
            // 
            // addFileBtn
            // 
            this.addFileBtn.Image = ((System.Drawing.Image)(resources.GetObject("addFileBtn.Image")));
            this.addFileBtn.Location = new System.Drawing.Point(12, 8);
            this.addFileBtn.Name = "addFileBtn";
            this.addFileBtn.Size = new System.Drawing.Size(50, 50);
            this.addFileBtn.TabIndex = 0;
            this.addFileBtn.UseVisualStyleBackColor = true;
            this.addFileBtn.Click += new System.EventHandler(this.addFileBtn_Click);
            // 
            // removeFileBtn
            // 
            this.removeFileBtn.Image = ((System.Drawing.Image)(resources.GetObject("removeFileBtn.Image")));
            this.removeFileBtn.Location = new System.Drawing.Point(78, 8);
            this.removeFileBtn.Name = "removeFileBtn";
            this.removeFileBtn.Size = new System.Drawing.Size(50, 50);
            this.removeFileBtn.TabIndex = 1;
            this.removeFileBtn.UseVisualStyleBackColor = true;
            this.removeFileBtn.Click += new System.EventHandler(this.removeFileBtn_Click);
            // 
            // optionsBtn
            // 
            this.optionsBtn.Image = ((System.Drawing.Image)(resources.GetObject("optionsBtn.Image")));
            this.optionsBtn.Location = new System.Drawing.Point(144, 8);
            this.optionsBtn.Name = "optionsBtn";
            this.optionsBtn.Size = new System.Drawing.Size(50, 50);
            this.optionsBtn.TabIndex = 16;
            this.optionsBtn.UseVisualStyleBackColor = true;
            this.optionsBtn.Click += new System.EventHandler(this.optionsBtn_Click);
            // 
            // helpBtn
            // 
            this.helpBtn.Cursor = System.Windows.Forms.Cursors.Default;
            this.helpBtn.Image = ((System.Drawing.Image)(resources.GetObject("helpBtn.Image")));
            this.helpBtn.Location = new System.Drawing.Point(574, 8);
            this.helpBtn.Name = "helpBtn";
            this.helpBtn.Size = new System.Drawing.Size(50, 50);
            this.helpBtn.TabIndex = 17;
            this.helpBtn.UseVisualStyleBackColor = true;
            this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.inputFiles);
            this.tabControl.Controls.Add(this.outputFiles);
            this.tabControl.Location = new System.Drawing.Point(12, 74);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(612, 196);
            this.tabControl.TabIndex = 18;
            // 
            // inputFiles
            // 
            this.inputFiles.Controls.Add(this.inputFilesLst);
            this.inputFiles.Location = new System.Drawing.Point(4, 22);
            this.inputFiles.Name = "inputFiles";
            this.inputFiles.Padding = new System.Windows.Forms.Padding(3);
            this.inputFiles.Size = new System.Drawing.Size(604, 170);
            this.inputFiles.TabIndex = 0;
            this.inputFiles.Text = "Input files";
            this.inputFiles.UseVisualStyleBackColor = true;
            // 
            // inputFilesLst
            // 
            this.inputFilesLst.AutoArrange = false;
            this.inputFilesLst.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileName,
            this.format,
            this.fileResolution,
            this.fileVBitrate,
            this.fileABitrate});
            this.inputFilesLst.FullRowSelect = true;
            this.inputFilesLst.GridLines = true;
            this.inputFilesLst.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.inputFilesLst.HideSelection = false;
            this.inputFilesLst.Location = new System.Drawing.Point(0, 0);
            this.inputFilesLst.Name = "inputFilesLst";
            this.inputFilesLst.ShowItemToolTips = true;
            this.inputFilesLst.Size = new System.Drawing.Size(604, 170);
            this.inputFilesLst.TabIndex = 3;
            this.inputFilesLst.UseCompatibleStateImageBehavior = false;
            this.inputFilesLst.View = System.Windows.Forms.View.Details;
            this.inputFilesLst.DoubleClick += new System.EventHandler(this.inputFilesLst_DoubleClick);
            this.inputFilesLst.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.inputFilesLst_ItemSelectionChanged);
            // 
            // fileName
            // 
            this.fileName.Text = "File Name";
            this.fileName.Width = 275;
            // 
            // format
            // 
            this.format.Text = "Format";
            this.format.Width = 70;
            // 
            // fileResolution
            // 
            this.fileResolution.Text = "Resolution";
            this.fileResolution.Width = 70;
            // 
            // fileVBitrate
            // 
            this.fileVBitrate.Text = "Video Bitrate";
            this.fileVBitrate.Width = 81;
            // 
            // fileABitrate
            // 
            this.fileABitrate.Text = "Audio Bitrate";
            this.fileABitrate.Width = 81;
            // 
            // outputFiles
            // 
            this.outputFiles.Controls.Add(this.outputFilesLst);
            this.outputFiles.Location = new System.Drawing.Point(4, 22);
            this.outputFiles.Name = "outputFiles";
            this.outputFiles.Padding = new System.Windows.Forms.Padding(3);
            this.outputFiles.Size = new System.Drawing.Size(604, 170);
            this.outputFiles.TabIndex = 1;
            this.outputFiles.Text = "Output files";
            this.outputFiles.UseVisualStyleBackColor = true;
            // 
            // outputFilesLst
            // 
            this.outputFilesLst.AutoArrange = false;
            this.outputFilesLst.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.outputFilesLst.FullRowSelect = true;
            this.outputFilesLst.GridLines = true;
            this.outputFilesLst.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.outputFilesLst.HideSelection = false;
            this.outputFilesLst.Location = new System.Drawing.Point(0, 0);
            this.outputFilesLst.Name = "outputFilesLst";
            this.outputFilesLst.Size = new System.Drawing.Size(604, 170);
            this.outputFilesLst.TabIndex = 4;
            this.outputFilesLst.UseCompatibleStateImageBehavior = false;
            this.outputFilesLst.View = System.Windows.Forms.View.Details;
            this.outputFilesLst.SelectedIndexChanged += new System.EventHandler(this.outputFilesLst_SelectedIndexChanged);
            this.outputFilesLst.DoubleClick += new System.EventHandler(this.outputFilesLst_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "File Name";
            this.columnHeader1.Width = 275;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Format";
            this.columnHeader2.Width = 70;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Resolution";
            this.columnHeader3.Width = 70;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Video Bitrate";
            this.columnHeader4.Width = 81;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Audio Bitrate";
            this.columnHeader5.Width = 81;
            // 
            // profileTree
            // 
            this.profileTree.Location = new System.Drawing.Point(12, 295);
            this.profileTree.Name = "profileTree";
            treeNode4.Name = "Node6";
            treeNode4.Tag = "mp4,libxvid,320,240,512000,25,libfaac,64000,44100";
            treeNode4.Text = "MP4, 320x240";
            treeNode5.Name = "Node0";
            treeNode5.Text = "Apple iPod";
            treeNode6.Name = "Node7";
            treeNode6.Tag = "mp4,libx264,480,320,512000,25,libfaac,128000,44100";
            treeNode6.Text = "MP4, 480x320";
            treeNode7.Name = "Node1";
            treeNode7.Text = "Apple iPhone";
            treeNode8.Name = "Node8";
            treeNode8.Tag = "wmv,wmv1,320,240,768000,25,wmav1,96000,44100";
            treeNode8.Text = "WMV, 320x240";
            treeNode9.Name = "Node9";
            treeNode9.Tag = "wmv,wmv2,640,480,768000,25,wmav2,128000,44100";
            treeNode9.Text = "WMV, 640x480";
            treeNode10.Name = "Node2";
            treeNode10.Text = "Pocket PC";
            treeNode11.Name = "Node1";
            treeNode11.Tag = "avi,mpeg4,320,240,384000,25,libmp3lame,96000,44100";
            treeNode11.Text = "AVI, 320x240";
            treeNode12.Name = "Node3";
            treeNode12.Text = "Creative Zen";
            treeNode13.Name = "Node5";
            treeNode13.Tag = "mp4,mpeg4,368,208,512000,29.97,libfaac,64000,24000";
            treeNode13.Text = "MP4, 368x208";
            treeNode14.Name = "Node5";
            treeNode14.Text = "Sony PSP";
            treeNode15.Name = "Node3";
            treeNode15.Tag = "wmv,wmv1,320,240,768000,25,wmav1,64000,22050";
            treeNode15.Text = "WMV, 320x240";
            treeNode16.Name = "Node4";
            treeNode16.Tag = "mp4,mpeg4,320,240,768000,25,libfaac,128000,44100";
            treeNode16.Text = "MP4, 320x240";
            treeNode17.Name = "Node11";
            treeNode17.Text = "Microsoft Zune";
            treeNode18.Name = "Node2";
            treeNode18.Tag = "mp4,libx264,480,320,512000,25,libfaac,128000,44100";
            treeNode18.Text = "MP4, 480x320";
            treeNode19.Name = "Node0";
            treeNode19.Text = "Gphone";
            this.profileTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode7,
            treeNode10,
            treeNode12,
            treeNode14,
            treeNode17,
            treeNode19});
            this.profileTree.ShowNodeToolTips = true;
            this.profileTree.Size = new System.Drawing.Size(182, 86);
            this.profileTree.TabIndex = 21;
            this.profileTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.profileTree_AfterSelect);
            this.profileTree.Click += new System.EventHandler(this.profileTree_Click);
            // 
            // profilesLabel
            // 
            this.profilesLabel.AutoSize = true;
            this.profilesLabel.Location = new System.Drawing.Point(12, 278);
            this.profilesLabel.Name = "profilesLabel";
            this.profilesLabel.Size = new System.Drawing.Size(96, 13);
            this.profilesLabel.TabIndex = 22;
            this.profilesLabel.Text = "Conversion profiles";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 464);
            this.Controls.Add(this.profilesLabel);
            this.Controls.Add(this.profileTree);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.helpBtn);
            this.Controls.Add(this.optionsBtn);
            this.Controls.Add(this.removeFileBtn);
            this.Controls.Add(this.addFileBtn);
            this.Controls.Add(this.productAd);
            this.Controls.Add(this.aldatoLink);
            this.Controls.Add(this.playTarget);
            this.Controls.Add(this.status);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.saveFileBtn);
            this.Controls.Add(this.outputFileTxt);
            this.Controls.Add(this.paramsBtn);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.outputFormatCbx);
            this.Controls.Add(this.convertProgress);
            this.Controls.Add(this.resolutionGrp);
            this.Controls.Add(this.convertBtn);
            this.Controls.Add(this.stopBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Video converter";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainForm_HelpRequested);
            this.resolutionGrp.ResumeLayout(false);
            this.resolutionGrp.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.inputFiles.ResumeLayout(false);
            this.outputFiles.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        #endregion

        /// <summary>
        /// Returns form application icon
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Icon getAppIcon() {
            // Returns the icon that was loaded from the form's resources in InitializeComponent.
            return this.Icon;
        }

        /// <summary>
        /// Use static delegate for progress bar
        /// </summary>
        /// <param name="progress"></param>
        private void setProgress(int progress) {
            // Called from the conversion thread, the update is sent to the UI thread with Invoke,
            // which blocks until the bar is set; on the UI thread it is set directly.
            if (this.convertProgress.InvokeRequired) {
                DoUpdateProgress progressDelInst = new DoUpdateProgress(setProgressUI);
                // Invoke takes its arguments as an object array, so the int is boxed and arrives
                // in setProgressUI as a ValueType.
                object[] parameters = { progress };
                this.convertProgress.Invoke(progressDelInst, parameters);
            } else {
                setProgressUI(progress);
            }
        }

        /// <summary>
        /// Runs only on the UI thread and unboxes the value passed through Invoke.
        /// </summary>
        private void setProgressUI(ValueType progress) {
            int prog = Convert.ToInt32(progress);
            // A ProgressBar throws on a value above its Maximum, so anything over 100 is clamped;
            // a value below zero is not clamped here.
            if (prog > 100) prog = 100;
            convertProgress.Value = prog;
        }

        /// <summary>
        /// Use static delegate for status bar, unsafe because we must
        /// convert unmanened string (C type string) to managed string.
        /// </summary>
        /// <param name="message"></param>
        unsafe private void showMessage(sbyte* message) {

            if (this.InvokeRequired) {
                DoShowMessage messageDelInst = new DoShowMessage(showMessageUI);
                // The C string is copied into a managed string before Invoke, because the form
                // cannot hold a raw pointer across threads.
                object[] parameters = { new string(message) };
                this.Invoke(messageDelInst, parameters);
            } else {
                showMessageUI(new string(message));
            }

        }
        /// <summary>
        /// Writes the status line; callable only on the UI thread.
        /// </summary>
        private void showMessageUI(String message) {
            status.Text = message;            
        }

        /// <summary>
        /// Carries an event code from the conversion thread to handleEventUI, which acts on 1 and
        /// -1 and ignores every other code.
        /// </summary>
        private void handleEvent(int eventCode) {
            // A closed window has no handle to invoke on; handleEventUI ignores the event then.
            if (this.InvokeRequired && !exitRequest) {
                DoHandleEvent eventDelInst = new DoHandleEvent(handleEventUI);
                object[] parameters = { eventCode };
                this.Invoke(eventDelInst, parameters);
            } else {
                handleEventUI(eventCode);
            }
        }

        unsafe private void handleEventUI(ValueType eventCode) {

            // Unboxes the code that Invoke delivered as an object.
            int code = Convert.ToInt32(eventCode);
            switch (code) {
                case 1: // conversion complete
                    // After the window has closed, no dialog is shown and the controls are not
                    // touched.
                    if (!exitRequest) {
                        
                        // A stop was asked for: the worker stored on the first list entry is
                        // aborted and cleared, and the flag is reset so Convert works again.
                        if (stopRequest) {
                            MessageBox.Show(this, "Conversion stopped by user!");                            
                            Transcoder.convertFilesList[0].convertThread.Abort();
                            Transcoder.convertFilesList[0].convertThread = null;
                            stopRequest = false;
                        } else {                           
                            // currentFile below the list count means files remain, so the progress
                            // bar is reset and the next file's path is shown; the break keeps the
                            // controls locked.
                            if (Transcoder.currentFile < Transcoder.convertFilesList.Count) {
                                convertProgress.Value = 0;
                                // The FormatInfo pointer is read as a C string because the struct
                                // begins with the file path, the same text displayFileList shows
                                // as the row name.
                                showMessageUI(Module1.fromCString((sbyte*)convertFilesList[Transcoder.currentFile].inputFormat));                                
                                break;
                            } else {                                                             
                                // When the last file is done, the Windows shutdown command runs
                                // instead of the message if that option is set.
                                if (shutdownComputer) {                                                                                                        
                                    Process.Start("ShutDown", "/s");                                        
                                } else {
                                    MessageBox.Show(this, "Conversion complete!");                                  
                                }                                
                            }
                        }

                        // Reached after a stop or after the last file: controls are unlocked, the
                        // progress bar is cleared and the status line resets.
                        manageControls(true);
                        showMessageUI("Ready...");
                    }                
                    break;
                // On an error the controls are unlocked without a status reset, and any remaining
                // files are not started from here.
                case -1: // conversion error
                    if (!exitRequest) {
                        manageControls(true);
                        MessageBox.Show(this, "Error occurred while converting.");
                    }
                    break;
                default:
                    break;
            }            
        }

        /// <summary>
        /// Closing sets exitRequest, so handleEvent stops calling Invoke on a window without a
        /// handle, and Transcoder.stopProcess tells the conversion to end.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
				exitRequest = true;
                Transcoder.stopProcess = true;             
        }        

        /// <summary>
        /// Returns a unique output file name that will be used for 
        /// conversion to avoid overwrite from previous conversions                
        /// </summary>
        /// <param name="inputName">path to unconverted file</param>
        /// <returns>full path and name of output file</returns>
        private string getUniName(string inputName, string sExt) {
            // Drops the extension of inputName and appends sExt, adding a counter until no file
            // with that name exists. For "C:\v\clip.avi" and ".mp4" it tries "C:\v\clip.mp4", then
            // "C:\v\clip0.mp4", then "C:\v\clip1.mp4".
            string outputName = null;
            // An empty name gives an empty result instead of a bare extension.
            if (inputName.Length <= 0) return "";

            outputName = inputName;
            // The last dot in the whole path counts as the extension start; a path with no dot is
            // used as it is.
            int dotPos = outputName.LastIndexOf(".");
            string name = (dotPos >= 0) ? outputName.Substring(0, dotPos) : outputName;
            outputName = name;
            int iter = 0;
            string iterString = null;
            
            // The check runs against the disk each time, so the result is only unique at the
            // moment of the call.
            while (File.Exists(outputName + sExt)) {
                iterString = String.Format("{0:D}", iter);                
                outputName =  name + iterString;
                iter++;
            }
			
            return outputName + sExt;
        }
        

        /// <summary>
        /// Controls the static buttons on the form.
        /// </summary>
        /// <param name="enable">true if controls are to be made ready to 
        /// accept user input, fasle if they are to be in a suspended mode 
        /// where only stop button or exit can be pressed.
        /// </param>
        private void manageControls(bool enable) {
            // Convert and Stop share one position, so exactly one of them is visible: Stop during
            // conversion, Convert otherwise.
            convertBtn.Visible = enable;
            stopBtn.Visible = (!enable);

            // Every control that edits the selected output is locked while converting, because
            // those edits write into the structs the worker reads.
            outputFileTxt.Enabled = enable;
            saveFileBtn.Enabled = enable;
            outputFormatCbx.Enabled = enable;
            paramsBtn.Enabled = enable;
            widthTbx.Enabled = enable;
            heightTbx.Enabled = enable;
            proportionalChck.Enabled = enable;
            profileTree.Enabled = enable;
            playTarget.Enabled = enable;

            // Each change of mode also resets the progress bar.
            convertProgress.Value = 0;
        }

        /// <summary>
        /// Start conversion in thread and pass infoput-output information
        /// to conversion function.
        /// In the thread itself we call non static function from 
        /// ConvertThread inner class via static delegate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        unsafe private void convertBtn_Click(object sender, EventArgs e) {
            // An empty list starts nothing, nor does a click while a stop waits for the worker.
            if (convertFilesList.Count <= 0 || stopRequest) return;

            // The thread runs the static ConvertThread.ThreadProc, which gets its work from the
            // Transcoder fields set on the next lines.
            Thread thread = new Thread(new ThreadStart(ConvertThread.ThreadProc));
            // Transcoder receives the same list object, not a copy, and the fields are set before
            // Start so the worker sees them from its first step.
            Transcoder.convertFilesList = convertFilesList;
            Transcoder.currentFile = 0;
            Transcoder.registered = registered;
            thread.Start();
            // The thread is stored on the first entry; handleEventUI aborts it from there when a
            // stop is confirmed.
            Transcoder.convertFilesList[0].convertThread = thread;
            // The status line shows the path of the first file, read from the start of its input
            // struct.
            showMessageUI(Module1.fromCString((sbyte*)convertFilesList[0].inputFormat));
            manageControls(false);
            // Records the start time of the whole batch.
            begTime = Module1.time(0);
        }        

        /// <summary>
        /// Abort thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stopBtn_Click(object sender, EventArgs e) {
            // Only flags are set; the worker sees Transcoder.stopProcess, and when its completion
            // event arrives handleEventUI shows the stop message. convertBtn_Click ignores clicks
            // until stopRequest is reset.
            convertBtn.Show();
            stopBtn.Hide();
            stopRequest = true;
            Transcoder.stopProcess = true;
        }        

        /// <summary>
        /// Catches format change event for output file (from ComboBox)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        unsafe private void outputFormatCbx_SelectedIndexChanged(object sender, EventArgs e) {

            // Works only when an input row is selected; with nothing selected the change is not
            // stored anywhere.
            ConvertParams convertParams = findParamsInList("");
            if (convertParams != null) {
                // Runs only when the container actually differs, so setting the box to the value
                // already stored, as selection changes do, renames nothing.
                if (Module1.fromCString(&convertParams.outputFormat->format) != outputFormatCbx.Text) {

                    // The output path gets a new unique name with the new container's extension,
                    // e.g. "C:\v\clip.avi" switched to "mpeg" becomes "C:\v\clip.mpg", written
                    // into the struct's 260-character path buffer.
                    Module1.strcpy_s((sbyte*)convertParams.outputFormat,260,Module1.toCString(getUniName(Module1.fromCString((sbyte*)convertParams.outputFormat), getFileExtFromFormat(Module1.toCString(outputFormatCbx.Text)))));
                    // The text box is set to the stored path, so outputFileTxt_TextChanged finds
                    // them equal and does not rename again.
                    outputFileTxt.Text = Module1.fromCString((sbyte*)convertParams.outputFormat);

                    Module1.setFormat(convertParams.outputFormat,Module1.toCString(outputFormatCbx.Text));
                    // While files are being added, addFileBtn_Click refreshes the lists once at
                    // the end instead.
                    if (!addWork) displayFileList();
                }
            }
        }

        /// <summary>
        /// Shows param form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        unsafe private void paramsBtn_Click(object sender, EventArgs e) {
            ConvertParams convertParams = findParamsInList("");
            if (convertParams != null) {
                // ParamForm gets a pointer to the selected output struct and edits it in place, so
                // the list is simply redrawn after the dialog closes.
                ParamForm paramForm = new ParamForm(convertParams.outputFormat);
                paramForm.ShowDialog();
                paramForm.Dispose();
                displayFileList();
            }
        }

        /// <summary>
        /// Saves output file - possibly this only makes sense while
        /// there is one output file in the output file ListView.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        unsafe private void saveFileBtn_Click(object sender, EventArgs e) {
            
            //try to catch the filter index for given output format
            saveFileDlg.FilterIndex = getFilterIndexFromFormat(&Transcoder.convertParams.outputFormat->format);
            // Unlike the other handlers, this one works on Transcoder.convertParams, the last file
            // added or the last row selected, rather than searching the list.
            saveFileDlg.FileName = outputFileTxt.Text;

            if (saveFileDlg.ShowDialog() == DialogResult.OK) {
                outputFileTxt.Text = saveFileDlg.FileName;
                // The chosen path is stored as picked, without the uniqueness check the other
                // handlers apply, so an existing file can be chosen.
                Module1.strcpy_s((sbyte*)Transcoder.convertParams.outputFormat,260,Module1.toCString(saveFileDlg.FileName));
                displayFileList();
            }
        }


        /// <summary>
        /// Get handle of the window's system menu
        /// </summary>
        /// <param name="hWnd">Window handle</param>
        /// <param name="bRevert">Revert to default</param>
        /// <returns>System handle</returns>
        [DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Insert menu item in system menu
        /// </summary>
        /// <param name="hMenu">Handle of window where menu will be inserted</param>
        /// <param name="wPosition">Insert position</param>        
        /// <param name="wFlags">Options</param>
        /// <param name="wIDNewItem">Menu item ID</param>
        /// <param name="lpNewItem">Menu item text</param>
        /// <returns>Operation result - is it successed or not.</returns>
        [DllImport("user32.dll", EntryPoint = "InsertMenuW", CharSet = CharSet.Auto)]
        static extern bool InsertMenuW(IntPtr hMenu, Int32 wPosition, Int32 wFlags,
Int32 wIDNewItem, string lpNewItem);

        /// <summary>
        /// When form is loading we must add menu items in system menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        private void MainForm_Load(object sender, EventArgs e) {
            // Passing false returns the window's own system menu for editing.
            IntPtr hMenu = GetSystemMenu(this.Handle, false);
            // 0xC00 is MF_BYPOSITION with MF_SEPARATOR: a separator at position 5, followed by two
            // string items whose IDs 1000 and 1001 are handled in WndProc.
            InsertMenuW(hMenu, 5, 0xC00, 0, string.Empty);
            InsertMenuW(hMenu, 6, 0x400, 1000, "Help...");
            InsertMenuW(hMenu, 7, 0x400, 1001, "About...");
        }

        /// <summary>
        /// Handle command messages which are comeed from custom menu items
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m) {
            const int WM_SYSCOMMAND = 0x0112;
            if (m.Msg == WM_SYSCOMMAND) {
                // Commands from the items added in MainForm_Load carry their IDs in WParam; each
                // other value falls through to the default handling.
                int command = (int)m.WParam;
                switch (command) {
                    case 1000:
                        //Execute help file...
                        Process.Start(Application.StartupPath + "\\help.chm");
                        // Returning without calling base marks the added command as handled.
                        return;
                    case 1001:
                        // The About box shows a fixed name and version text, separate from
                        // m_sVersion.
                        AboutDlg aboutDlg = new AboutDlg("Movie Converter", "Version 4", this.Icon);
                        aboutDlg.ShowDialog();
                        return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Show help if F1 is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hlpevent"></param>
        private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            // F1 opens the same help file as the system menu item and the Help button.
            Process.Start(Application.StartupPath + "\\help.chm");
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Answering No cancels the close, so MainForm_FormClosed and its stop request only run
            // after a Yes.
            if (MessageBox.Show("Are you sure you want to exit?", "Exit", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                e.Cancel = false;
            } else {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Play the output file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playTarget_Click(object sender, EventArgs e) {            
            // An empty box does nothing; a path that is not on disk gets a message instead of
            // being opened.
            if (outputFileTxt.Text.Length <= 0) return;
            if (File.Exists(outputFileTxt.Text)) {
                // The path is passed to the shell, which opens it with the program associated with
                // its extension.
                Process.Start(outputFileTxt.Text);
            } else {
                MessageBox.Show("File " + outputFileTxt.Text + " does not exists.", "Play");                
            }
        }

        /// <summary>
        /// Keeps the selected output's path in step with what is typed, and enables the play button
        /// only when the typed path exists on disk.
        /// </summary>
        unsafe private void outputFileTxt_TextChanged(object sender, EventArgs e) {
            ConvertParams convertParams = findParamsInList("");
            playTarget.Enabled = File.Exists(outputFileTxt.Text);
            // Nothing is stored when no row is selected, when the text already equals the stored
            // path (as after the form sets it itself), or while files are being added.
            if ((convertParams == null) || (Module1.fromCString((sbyte*)convertParams.outputFormat) == outputFileTxt.Text) || (addWork)) return;          
            // The typed path is stored under a unique name with the extension of the current
            // container, e.g. "C:\x\movie" with container "avi" becomes "C:\x\movie.avi", or
            // "C:\x\movie0.avi" if that exists; the box keeps showing the typed text.
            Module1.strcpy_s((sbyte*)convertParams.outputFormat,260,Module1.toCString(getUniName(outputFileTxt.Text, getFileExtFromFormat(&convertParams.outputFormat->format))));
        }

        private void productAd_MouseEnter(object sender, EventArgs e) {
            // Rotation pauses while the pointer is over the ad link.
            changeAdTimer.Stop();
        }

        private void productAd_MouseLeave(object sender, EventArgs e) {
            // Rotation resumes on leave only for unregistered copies, matching ShowAd, which does
            // nothing once registered.
            if(!registered) changeAdTimer.Start();
        }

        /// <summary>
        /// Gets file name from added file
        /// </summary>
        /// <param name="fullPath">Full path and file name</param>
        /// <returns>File name after last backslash or slash in passed string</returns>
        private string getFileName(string fullPath) {

            // An empty path returns an empty string.
            if (fullPath.Length == 0) return "";            
            
            // Either slash counts, so "C:\v/clip.avi" also gives "clip.avi".
            int retPos = fullPath.LastIndexOfAny("\\/".ToCharArray());
            string tempStr = null;

            // Returns the part after the last backslash or slash. One at index 0, or at the end,
            // returns the whole path.
            if(retPos > 0 && retPos + 1 < fullPath.Length)  {                
                // For "C:\v\clip.avi" the last separator is at index 4, so the text from index 5
                // is returned: "clip.avi".
                tempStr = fullPath.Substring(retPos + 1, fullPath.Length - retPos - 1);
            } else {
                tempStr = fullPath;
            }
            return tempStr;
        }

        /// <summary>
        /// Returns the text of the first selected input row, or an empty string when none is
        /// selected.
        /// </summary>
        private string getSelectedFileName() {            
            string inputFile = "";
            int i = 0;
            while (i < inputFilesLst.Items.Count) {
                if (inputFilesLst.Items[i].Selected) {
                    inputFile = inputFilesLst.Items[i].Text;
                    break;
                }
                i++;
            }
            return inputFile;
        }

        private void removeFileBtn_Click(object sender, EventArgs e) {
			// Rows are walked from last to first, and each selected row in either list removes the
			// list entry that matches its input path.
			int i = inputFilesLst.Items.Count - 1;
            while (i >= 0) {
				// The output list is indexed by the same row number because displayFileList builds
				// both lists in step from convertFilesList.
				if (inputFilesLst.Items[i].Selected || outputFilesLst.Items[i].Selected) {
				   ConvertParams param = findParamsInList(inputFilesLst.Items[i].Text);
				   convertFilesList.Remove(param);
				}
                i--;
            }
            // Rebuilding redraws both lists and selects the same row index again, or row 0 when
            // that index no longer exists.
            displayFileList();
        }

        /// <summary>
        /// With an empty string, returns the parameters of the first selected input row; with a
        /// path, those of the first row whose text equals it. Row i maps to entry i, which holds
        /// only while the rows mirror convertFilesList in order.
        /// </summary>
        private ConvertParams findParamsInList(string file) {
            ConvertParams param = null;
            int i = 0;
            while (i < convertFilesList.Count) {
                // Stops when the list has more entries than there are rows, e.g. while
                // addFileBtn_Click adds entries before the rows are rebuilt.
                if (inputFilesLst.Items.Count <= i) break;
                // && binds tighter than ||, so this reads as (selected and no name given) or (text
                // matches and a name is given).
                if (inputFilesLst.Items[i].Selected && file.Length == 0 || 
                    inputFilesLst.Items[i].Text == file && file.Length > 0) {
                    param = convertFilesList[i];
                    break;
                }
                i++;
            }
            return param;
        }


        unsafe private void inputFilesLst_ItemSelectionChanged(Object sender, 
            ListViewItemSelectionChangedEventArgs e) {

            ConvertParams param = null;
            if (e.IsSelected) {

                // changeWork makes setResolution and outputFilesLst_SelectedIndexChanged ignore
                // the events raised while the boxes and output selection are set below.
                changeWork = true;
                param = findParamsInList(e.Item.Text);
                if (param != null) {
                    // The "..." dialog works on the engine's current file: the one selected.
                    Transcoder.convertParams = param;
                    // Filling the boxes from the stored values makes the text-changed handlers
                    // find nothing new to store.
                    outputFileTxt.Text = Module1.fromCString((sbyte*)param.outputFormat); 
                    widthTbx.Text = Convert.ToString(param.outputFormat->width);
                    heightTbx.Text = Convert.ToString(param.outputFormat->height);
                    String fileFormat = new String(&param.outputFormat->format);
                    // The container string stored in the struct picks the matching combo box
                    // entry.
                    outputFormatCbx.SelectedIndex = outputFormatCbx.Items.IndexOf(fileFormat);
                    // A container missing from the combo box falls back to the first entry rather
                    // than leaving nothing selected.
                    if (outputFormatCbx.SelectedIndex == -1) outputFormatCbx.SelectedIndex = 0;
                }

                int i = 0;
                while (i < inputFilesLst.Items.Count) {
                    // The output list mirrors the input list's selection row by row.
                    outputFilesLst.Items[i].Selected = inputFilesLst.Items[i].Selected;
                    i++;
                }

                changeWork = false;                                
            }
        }

        private void outputFileTxt_Leave(object sender, EventArgs e) {
            // Only a warning; leaving the box does not change the stored path.
            if (File.Exists(outputFileTxt.Text)) {                
                MessageBox.Show("File " + outputFileTxt.Text + " exists.", "File exists");
            }
            displayFileList();
        }

        private void helpBtn_Click(object sender, EventArgs e) {
            Process.Start(Application.StartupPath + "\\help.chm");
        }

        /// <summary>
        /// save global program options
        /// </summary>
        private void saveOptions() {

            // Options live under the current user's registry key; the booleans are stored as their
            // text, "True" or "False".
            string keyPath = "HKEY_CURRENT_USER\\SOFTWARE\\PrivaRen\\" + "Movie Converter v4";        
            Registry.SetValue(keyPath, "OutputDir", outputDir);
            Registry.SetValue(keyPath, "ApplyForAll", applyForAll.ToString());
            Registry.SetValue(keyPath, "shutdownComputer", shutdownComputer.ToString());
        }

        /// <summary>
        /// while profile parametar are changed this function displays a new list of
        /// input and output files
        /// </summary>
        unsafe private void displayFileList() {

            // Holds the row to select again after the rebuild; it stays 0 when nothing is
            // selected.
            int counter = 0;
            // With Apply for all set, every other file takes the selected file's output settings;
            // each one keeps its own path base but is renamed for the copied container.
            if (applyForAll) {
                ConvertParams newParam = findParamsInList("");
                if (newParam != null) {
                    foreach (ConvertParams param in convertFilesList) {
                        if (param == null) continue;
                        if (param == newParam) continue;
                        param.outputFormat->bitrate = newParam.outputFormat->bitrate;
                        param.outputFormat->samplerate = newParam.outputFormat->samplerate;
                        Module1.copyFormat(&param.outputFormat->format,&newParam.outputFormat->format);
                        // The rename comes after the container copy so getUniName uses the new
                        // extension, e.g. ".mp4" once "mp4" has been copied.
                        Module1.strcpy_s((sbyte*)param.outputFormat, 260, Module1.toCString(getUniName(Module1.fromCString((sbyte*)param.outputFormat), getFileExtFromFormat(&param.outputFormat->format))));
                        param.outputFormat->height = newParam.outputFormat->height;
                        param.outputFormat->vbitrate = newParam.outputFormat->vbitrate;
                        param.outputFormat->vcodec = newParam.outputFormat->vcodec;
                        param.outputFormat->acodec = newParam.outputFormat->acodec;
                        param.outputFormat->abitrate = newParam.outputFormat->abitrate;
                        param.outputFormat->asamplerate = newParam.outputFormat->asamplerate;
                        param.outputFormat->width = newParam.outputFormat->width;                        
                    }
                }
            }

            if (inputFilesLst.Items.Count > 0) {
                int i = 0;
                while (i < inputFilesLst.Items.Count) {
                    if (inputFilesLst.Items[i].Selected) {
                        counter = i;
                        break;
                    }
                    i++;
                }
            }

            // Clearing and refilling the lists raises selection events; changeWork makes the
            // handlers that check it ignore them.
            changeWork = true;
            inputFilesLst.Items.Clear();
            outputFilesLst.Items.Clear();
            // Rows are added in list order, which keeps row i matched to convertFilesList entry i
            // for findParamsInList and the other handlers.
            foreach (ConvertParams param in convertFilesList) {
                FormatInfo* inputFormat = param.inputFormat;
                string tmpStr = Module1.fromCString((sbyte*)inputFormat);
                ListViewItem item = new ListViewItem(tmpStr);
                item.SubItems.Add(Module1.fromCString(&inputFormat->format));
                item.SubItems.Add(inputFormat->width + "x" + 
                                  inputFormat->height);
                // Bit rates are shown in kilobits, rounded down: 512000 gives "512 Kbps".
                item.SubItems.Add((inputFormat->vbitrate / 1000) + " Kbps");
                // The audio column shows the struct's bitrate field.
                item.SubItems.Add((inputFormat->bitrate / 1000) + " Kbps");
                item.ToolTipText = tmpStr;
                inputFilesLst.Items.Add(item);

                FormatInfo* outputFormat = param.outputFormat;
                tmpStr = Module1.fromCString((sbyte*)outputFormat);
                ListViewItem item2 = new ListViewItem(tmpStr);
                item2.SubItems.Add(Module1.fromCString(&outputFormat->format));
                item2.SubItems.Add(outputFormat->width + "x" + 
                                   outputFormat->height);
                item2.SubItems.Add((outputFormat->vbitrate / 1000) + " Kbps");
                item2.SubItems.Add((outputFormat->bitrate / 1000) + " Kbps");
                item2.ToolTipText = tmpStr;
                outputFilesLst.Items.Add(item2);
            }
            if (inputFilesLst.Items.Count > 0) {
                // When the remembered row no longer exists, e.g. after removing the last file, the
                // first row is selected instead.
                if (counter >= inputFilesLst.Items.Count) counter = 0;
                // Selecting the row raises inputFilesLst_ItemSelectionChanged, which loads that
                // file's values into the boxes.
                inputFilesLst.Items[counter].Selected = true;
                outputFilesLst.Items[counter].Selected = true;
            }
            changeWork = false;
        }

        /// <summary>
        /// load global program options
        /// </summary>
        private void loadOptions() {
            string keyPath = "HKEY_CURRENT_USER\\SOFTWARE\\PrivaRen\\" + "Movie Converter v4";
            // GetValue returns null when the key itself does not exist, which the next line turns
            // into an empty string.
            outputDir = (string)Registry.GetValue(keyPath, "OutputDir", "");
            if (outputDir == null) outputDir = "";
            // A missing value gives the default "False"; Convert.ToBoolean accepts "True" or
            // "False" in any case.
            applyForAll = Convert.ToBoolean((String)Registry.GetValue(keyPath, "ApplyForAll", "False"));
            shutdownComputer = Convert.ToBoolean((String)Registry.GetValue(keyPath, "shutdownComputer", "False"));
        }

        unsafe private void optionsBtn_Click(object sender, EventArgs e) {
            OptionsForm optionsForm = new OptionsForm(outputDir, applyForAll, shutdownComputer);
            if (optionsForm.ShowDialog() == DialogResult.OK) {
                // A directory that is not on disk is refused with a message and the previous one
                // is kept; an empty text is allowed and means no output directory.
                if (optionsForm.outputDirTxt.Text.Length > 0 && !Directory.Exists(optionsForm.outputDirTxt.Text)) {
                    MessageBox.Show(this, "Directory does not exists.");
                    optionsForm.outputDirTxt.Text = outputDir;
                }
                bool change = (outputDir != optionsForm.outputDirTxt.Text);
                outputDir = optionsForm.outputDirTxt.Text;
                // Ensures a trailing backslash, so "D:\out" becomes "D:\out\" and a file name can
                // be appended directly.
                if (outputDir.Length > 0) {
                    if (outputDir.Substring(outputDir.Length - 1, 1) != "\\") {
                        outputDir += "\\";
                    }                    
                }

                applyForAll = optionsForm.applyForAll.Checked;
                shutdownComputer = optionsForm.shutdownComputer.Checked;
                // Options are saved on every OK, even when nothing changed.
                saveOptions();
                // Only when the directory changed is each output moved there, keeping its file
                // name: "C:\v\clip.mp4" becomes "D:\out\clip.mp4", or just "clip.mp4" when the
                // directory is empty.
                if (change) {
                    string file = null;
                    foreach (ConvertParams param in convertFilesList) {
                        file = Module1.fromCString((sbyte*)param.outputFormat);
                        file = getFileName(file);
						Module1.strcpy_s((sbyte*)param.outputFormat,260,Module1.toCString(outputDir + file));
                    }
                    displayFileList();
                }
            }
        }

        private void heightTbx_Leave(object sender, EventArgs e) {
            displayFileList();
        }

        private void widthTbx_Leave(object sender, EventArgs e) {
            displayFileList();            
        }

        private void outputFilesLst_SelectedIndexChanged(object sender, EventArgs e) {
            // Ignored while the form itself sets the selection; otherwise the input list follows
            // the output list row by row.
            if (changeWork) return;
            
            int i = 0;
            while (i < outputFilesLst.Items.Count) {
                inputFilesLst.Items[i].Selected = outputFilesLst.Items[i].Selected;
                i++;
            }            
        }

        unsafe private void profileTree_AfterSelect(object sender, TreeViewEventArgs e) {
            ConvertParams convertParams = null;
            // Only nodes with a tag, the leaf profiles, apply settings; the device nodes above
            // them have no tag.
            if (e.Node.IsSelected && e.Node.Tag != null) {

                string tag = e.Node.Tag.ToString();
                convertParams = findParamsInList("");
                // The tag is a comma-separated list read by position: 0 container, 1 video codec,
                // 2 width, 3 height, 4 video bitrate, 6 audio codec, 7 audio bitrate, 8 sample
                // rate.
                if (tag.Length > 5 && convertParams != null) {
                    
					char[] delimiters = new char[] { ',' };
                    String[] profile = tag.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
					// The container is stored first so the rename on the next line uses its
					// extension.
					Module1.copyFormat(&convertParams.outputFormat->format, Module1.toCString(profile[0]));
					Module1.strcpy_s((sbyte*)convertParams.outputFormat, 260, Module1.toCString(getUniName(Module1.fromCString((sbyte*)convertParams.outputFormat), getFileExtFromFormat(&convertParams.outputFormat->format))));
                    outputFileTxt.Text = Module1.fromCString((sbyte*)convertParams.outputFormat);
                    // Default codecs for the container are set first; the profile's video and
                    // audio codecs then override them.
                    Module1.setDefaultCodecs(&convertParams.outputFormat->format,convertParams.outputFormat);                    
					convertParams.outputFormat->vcodec = Module1.codecId(Module1.toCString(profile[1]),0,1);
                    int tWidth = Convert.ToInt32(profile[2]);
                    int tHeight = Convert.ToInt32(profile[3]);
                    int iWidth = convertParams.inputFormat->width;
                    int iHeight = convertParams.inputFormat->height;

                    // The size is fitted to the input's aspect ratio, reducing one side of the
                    // profile's box. Skipped when any dimension is zero, which keeps the profile's
                    // size.
                    if(tHeight>0 && iHeight > 0 && tWidth>0 && iWidth>0) {
                        float displayAspectRatio = (float)tWidth/tHeight;
                        float aspectRatio = (float)iWidth/iHeight;

                        if(displayAspectRatio > aspectRatio) {
                             // A wider box narrows the width: a 640x480 input with a 480x320
                             // profile gives 640 * 320 / 480 = 426.67, truncated to 426, already
                             // even, so 426x320.
                             tWidth = (int)((float)iWidth * tHeight/iHeight);
                             tWidth = tWidth + (tWidth % 2);
                        }
                        else if(displayAspectRatio < aspectRatio) {
                             // A narrower box lowers the height: a 1920x1080 input with 480x320
                             // gives 1080 * 480 / 1920 = 270, so 480x270; an odd 271 would become
                             // 272.
                             tHeight = (int)((float)iHeight * tWidth/iWidth);
                             tHeight = (tHeight + tHeight % 2);
                        }
                    }

                    convertParams.outputFormat->width = tWidth;
                    convertParams.outputFormat->height = tHeight;
                    convertParams.outputFormat->vbitrate = Convert.ToInt32(profile[4]);
                    convertParams.outputFormat->acodec = Module1.codecId(Module1.toCString(profile[6]),1,1);
                    convertParams.outputFormat->bitrate = Convert.ToInt32(profile[7]);
                    convertParams.outputFormat->samplerate = Convert.ToInt32(profile[8]);
                    // The boxes are filled after the struct, so their text-changed handlers find
                    // the values already stored.
                    widthTbx.Text = Convert.ToString(convertParams.outputFormat->width);
                    heightTbx.Text = Convert.ToString(convertParams.outputFormat->height);
                    String fileFormat = new String(&convertParams.outputFormat->format);
                    // Setting the combo box to the profile's container raises its change handler,
                    // which finds the container already stored and renames nothing.
                    outputFormatCbx.SelectedIndex = outputFormatCbx.Items.IndexOf(fileFormat);

                    displayFileList();
                }
            }
        }

        /// <summary>
        /// If file is selected in "input files list view" we can playback that file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        unsafe private void inputFilesLst_DoubleClick(object sender, EventArgs e) {
            String inputFile = null;
            ConvertParams convertParams = findParamsInList("");
            if (convertParams != null) {
                // The input path is read from the start of the input struct and opened by the
                // shell if it exists.
                inputFile = Module1.fromCString((sbyte*)convertParams.inputFormat);
                if (inputFile.Length <= 0) return;
                if (File.Exists(inputFile)) {
                    Process.Start(inputFile);
                } else {
                    MessageBox.Show("File " + inputFile + " does not exists.", "Play");
                }
            }
        }

        unsafe private void outputFilesLst_DoubleClick(object sender, EventArgs e) {
            String outputFile = null;
            ConvertParams convertParams = findParamsInList("");
            if (convertParams != null) {
                // The output path is read from the start of the output struct; a file that has not
                // been converted yet gets the message.
                outputFile = Module1.fromCString((sbyte*)convertParams.outputFormat);
                if (outputFile.Length <= 0) return;
                if (File.Exists(outputFile)) {
                    Process.Start(outputFile);
                } else {
                    MessageBox.Show("File " + outputFile + " does not exists.", "Play");
                }
            }
        }

        /// <summary>
        /// This function first increases value of adIterator variable (which point to the actual ad)
        /// and then displays next ad.
        /// </summary>
        public void ShowAd(){
            // Registered copies never rotate the ad.
            if(registered) return;
            adIterator++;       
            // Wraps to the first ad after the last, so three ads cycle 0, 1, 2, 0.
            if(adIterator == Advertising.m_AdText.Length) adIterator=0;
            productAd.Text = Advertising.m_AdText[adIterator];       
       }
        
       
        private void profileTree_Click(object sender, EventArgs e) {
            // Clicking the node that is already selected raises no AfterSelect, so the click
            // reapplies that profile to the selected file.
            if(profileTree.SelectedNode != null) {
                TreeViewEventArgs tEvent = new TreeViewEventArgs(profileTree.SelectedNode);
                profileTree_AfterSelect(sender, tEvent);
            }
        }

        /// <summary>
        /// Adds the chosen files: each is probed, may ask for its streams, and gets an output of
        /// the selected container.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        unsafe private void addFileBtn_Click(object sender, EventArgs e) {
            // Canceling the dialog changes nothing; several files can be picked at once.
            if (openFileDlg.ShowDialog() != DialogResult.OK) return;
            // addWork keeps outputFormatCbx_SelectedIndexChanged and outputFileTxt_TextChanged
            // from acting until all chosen files are added.
            addWork = true;
            foreach (string file in openFileDlg.FileNames) {
                ConvertParams convertParams = new ConvertParams();
                // Probing fills the input struct; a file that fails is reported and skipped, and
                // the others are still added.
                if (!Transcoder.probeFile(file, convertParams.inputFormat)) {
                    MessageBox.Show(this, "File " + file + " is not a video file.", "Add Video File");
                    continue;
                }
                // The stream dialog is built only when the probe found at least one video and one
                // audio stream, and shown only if its constructor sets needToShow.
                if (Transcoder.videoStreams[0] != null && Transcoder.audioStreams[0] != null) {
                    StreamSelectForm.needToShow = false;
                    StreamSelectForm streamSelectForm = new StreamSelectForm(Transcoder.videoStreams, Transcoder.audioStreams, Transcoder.subtitleStreams, convertParams.inputFormat);
                    if (StreamSelectForm.needToShow) streamSelectForm.ShowDialog(this);
                }
                *convertParams.outputFormat = *convertParams.inputFormat;
                string outputName = Module1.fromCString((sbyte*)convertParams.inputFormat);
                // With an output directory set, the output keeps the input's file name in that
                // directory.
                if (outputDir.Length > 0) outputName = outputDir + getFileName(outputName);
                // The name is made unique with the extension of the container in the combo box,
                // e.g. "clip.avi" with "mp4" gives "clip.mp4" unless that exists.
                Module1.strcpy_s((sbyte*)convertParams.outputFormat, 260, Module1.toCString(getUniName(outputName, getFileExtFromFormat(Module1.toCString(outputFormatCbx.Text)))));
                Module1.setFormat(convertParams.outputFormat, Module1.toCString(outputFormatCbx.Text));
                convertFilesList.Add(convertParams);
                // The last file added becomes the engine's current one, which saveFileBtn_Click
                // works on.
                Transcoder.convertParams = convertParams;
            }
            addWork = false;
            // The lists are rebuilt once for all added files, and the previously selected row
            // stays selected.
            displayFileList();
        }

        /// <summary>
        /// Returns the file extension, with its dot, of an output container
        /// </summary>
        unsafe private string getFileExtFromFormat(sbyte* format) {
            string name = Module1.fromCString(format);
            // Containers whose files use another extension map to it; any other name becomes its
            // own extension, e.g. "mp4" gives ".mp4".
            if (name == "mpeg" || name == "vcd") return ".mpg";
            if (name == "dvd") return ".vob";
            return "." + name;
        }

        /// <summary>
        /// Returns the save dialog's filter index (from 1) of an output container
        /// </summary>
        unsafe private int getFilterIndexFromFormat(sbyte* format) {
            // Filter indexes count from 1, so the combo box position is shifted by one: "avi" at 0
            // gives 1, and a name missing from the box gives 0.
            return outputFormatCbx.Items.IndexOf(Module1.fromCString(format)) + 1;
        }

        private void widthTbx_TextChanged(object sender, EventArgs e) {
            // The width box drives the height box; heightTbx_TextChanged does the reverse.
            setResolution(widthTbx, heightTbx, true);
        }

        private void heightTbx_TextChanged(object sender, EventArgs e) {
            setResolution(heightTbx, widthTbx, false);
        }

        /// <summary>
        /// Writes the typed width or height to the selected output. With Proportional checked
        /// the other box follows the input's aspect ratio, rounded to an even number.
        /// </summary>
        unsafe private void setResolution(TextBox typed, TextBox other, bool width) {
            ConvertParams convertParams = findParamsInList("");
            int size;
            // Nothing is stored while the form fills the boxes itself, when no row is selected, or
            // when the text is not a whole number, e.g. while the box is empty.
            if (changeWork || convertParams == null || !Int32.TryParse(typed.Text, out size)) return;
            if (width) convertParams.outputFormat->width = size;
            else convertParams.outputFormat->height = size;
            // aspect_return is false while this method sets the other box, so the change that
            // raises stops here and the two boxes do not loop.
            if (!proportionalChck.Checked || !aspect_return) return;
            // An input with no known size cannot give a ratio, so only the typed side is stored.
            if (convertParams.inputFormat->width <= 0 || convertParams.inputFormat->height <= 0) return;
            aspect_ratio = (float)convertParams.inputFormat->width / convertParams.inputFormat->height;
            // aspect_return stays false while the other box is set, so its handler does not
            // set this box in turn.
            aspect_return = false;
            // The other side is scaled by the input's ratio and rounded to an even number: a
            // 640x480 input with width 320 gives 320 / 1.333 = 240, halved 120, rounded 120,
            // doubled 240.
            other.Text = Convert.ToString((int)Math.Round((width ? size / aspect_ratio : size * aspect_ratio) / 2) * 2);
            aspect_return = true;
        }

        private void changeAdTimer_Tick(object sender, EventArgs e) {
            // Fires every 15 seconds once the timer is started; ShowAd ignores it for registered
            // copies.
            ShowAd();
        }

        private void productAd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Opens the link at the current ad index through the shell.
            Process.Start(Advertising.m_AdLink[adIterator]);
        }

        private void aldatoLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process.Start("http://www.privaren.example/");
        }

        /// <summary>
        /// True while addFileBtn_Click adds files, so the format and output path handlers do not
        /// act on partly built entries.
        /// </summary>
        private static bool addWork = false;
        /// <summary>
        /// True while the form itself fills the lists or boxes, so the selection and size handlers
        /// ignore the events this raises.
        /// </summary>
        private static bool changeWork = false;
        /// <summary>
        /// When true, displayFileList copies the selected file's output settings to every file;
        /// loaded from and saved to the registry.
        /// </summary>
        private static bool applyForAll = false;
        /// <summary>
        /// When true, the last completed conversion shuts the computer down instead of showing the
        /// message.
        /// </summary>
        private static bool shutdownComputer = false;

        /// <summary>
        /// Entries are kept in the order of the list view rows; Transcoder receives this same list
        /// when conversion starts.
        /// </summary>
        private static List<ConvertParams> convertFilesList;
        /// <summary>
        /// Either empty or ending in a backslash, so a file name can be appended directly.
        /// </summary>
        private static string outputDir;
        /// <summary>
        /// When true, ShowAd and the ad timer no longer rotate the ad; the value is also passed to
        /// Transcoder at each conversion start.
        /// </summary>
        public bool registered;
        public ProgressDelegate staticProgDelInst;
        public MessageDelegate staticMsgDelInst;
        public EventDelegate staticEventDelInst;
        public static Advertising m_Ad;
        /// <summary>
        /// Set by Stop and cleared by handleEventUI once the completion event arrives; Convert is
        /// ignored while it is set.
        /// </summary>
        private bool stopRequest;
        /// <summary>
        /// Set when the form has closed, so late events from the worker neither invoke on the
        /// window nor show dialogs.
        /// </summary>
        private bool exitRequest;
        private long begTime;
        private float aspect_ratio;
        /// <summary>
        /// Cleared while setResolution sets the other size box, so that box's handler does not
        /// scale back.
        /// </summary>
        private bool aspect_return;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button optionsBtn;
        private System.Windows.Forms.Button helpBtn;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage inputFiles;
        private System.Windows.Forms.ListView inputFilesLst;
        private System.Windows.Forms.ColumnHeader fileName;
        private System.Windows.Forms.ColumnHeader format;
        private System.Windows.Forms.ColumnHeader fileResolution;
        private System.Windows.Forms.ColumnHeader fileVBitrate;
        private System.Windows.Forms.ColumnHeader fileABitrate;
        private System.Windows.Forms.TabPage outputFiles;
        private System.Windows.Forms.ListView outputFilesLst;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.TreeView profileTree;
        private System.Windows.Forms.Label profilesLabel;
        private System.Windows.Forms.Button playTarget;
        private System.Windows.Forms.LinkLabel productAd;
        private System.Windows.Forms.LinkLabel aldatoLink;
        public System.Windows.Forms.Timer changeAdTimer;
        private System.Windows.Forms.Button addFileBtn;
        private System.Windows.Forms.Button removeFileBtn;
        private System.Windows.Forms.OpenFileDialog openFileDlg;
        private System.Windows.Forms.SaveFileDialog saveFileDlg;
        private System.Windows.Forms.ProgressBar convertProgress;
        private System.Windows.Forms.CheckBox proportionalChck;
        private System.Windows.Forms.TextBox heightTbx;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox widthTbx;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox outputFormatCbx;
        private System.Windows.Forms.Button paramsBtn;
        private System.Windows.Forms.Button convertBtn;
        private System.Windows.Forms.Button stopBtn;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button saveFileBtn;
        private System.Windows.Forms.TextBox outputFileTxt;
        private System.Windows.Forms.GroupBox resolutionGrp;
        private System.Windows.Forms.Label status;

        /// <summary>
        /// Invoke passes its arguments as objects, so these delegates take ValueType and the target
        /// unboxes with Convert.ToInt32.
        /// </summary>
        private delegate void DoUpdateProgress(ValueType progress);
        private delegate void DoShowMessage(String message);
        private delegate void DoHandleEvent(ValueType eventCode);
    }
}
