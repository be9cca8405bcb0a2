/*
 * Main window of a movie deformation tool: it opens an AVI movie and a binary deformation
 * parameter file (.prm), previews the movie with or without deformation, and exports a converted
 * AVI. Button, menu, timer, trackbar and drag-and-drop events are turned into numeric requests
 * through eventproc.SendMessage. Replies come back as window messages whose ids are stored in
 * data, and WndProc matches them to update play_state, button images, timers and which controls
 * are enabled. State shared with the other side lives in the Data singleton: play state, the
 * loaded map and its sizes, file names, play and save modes, and save_enable. MainForm_Load must
 * run first, because data, eventproc and dsi stay null until it assigns them;
 * pictureBox_SizeChanged and WndProc guard against that.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace TransMovie
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
        // ダイアログメッセージ
        private static string error_title = "エラー";
        /// <summary>
        /// param_format_error_title is the caption for every parameter-file dialog. The two size
        /// messages go with return codes -2 and -3 of ReadTVParam, which shows them itself before
        /// returning.
        /// </summary>
        private static string param_format_error_title = "変形パラメータファイルエラー";
        private static string param_format_error_msg = "変形パラメータファイルが異常です。";
        /// <summary>
        /// capture_error1_msg is shown when dsi.SnapShot returns false; capture_error2_msg is shown
        /// when WndProc receives capture_msg with a nonzero WParam.
        /// </summary>
        private static string capture_error1_msg = "画面のキャプチャに失敗しました。";
        private static string capture_error2_msg = "このファイルは再生できません。";
        private static string param_size_error1_msg = "変形パラメータの入出力サイズが異なります。";
        private static string param_size_error2_msg = "変形パラメータの割付サイズが入出力サイズより大きいです。";
        private static string save_file_error1_msg = "AVI以外のファイルは変換できません。";
        /// <summary>
        /// These two warnings are used only by CheckChangeTransData, with an empty caption, and
        /// only when its fMsg argument is true.
        /// </summary>
        private static string param_data_none_msg = "変形パラメータがありません。";
        private static string param_movie_size_error_msg = "変形パラメータと動画のサイズが異なります。";
        private static string help_file_no_exists = "ヘルプファイルが見つかりません。";

        // ライセンス認証結果
        private const int LICENSE_NOT_FOUND = -2;
        private const int LICENSE_TRIAL_END = 0;
        private const int LICENSE_REGISTRATION_OK = 2;

        /////////////////////////////////////
        // コントロール変数

        private System.Windows.Forms.RadioButton radioButton_save_Nearest;
        /// <summary>
        /// Its Enabled flag also serves as the "save in progress" marker: MainForm_FormClosing
        /// cancels closing and MainForm_DragEnter refuses drops while it is on.
        /// </summary>
        private System.Windows.Forms.Timer timer_progress_bar;
        /// <summary>
        /// Maximum is 1000 in the designer. The raw value is sent with SCROLL_SEEKBAR and set from
        /// the WParam of preview_timer_msg; reaching Maximum during playback triggers STOP.
        /// </summary>
        private System.Windows.Forms.TrackBar trackBar_play;
        private System.Windows.Forms.ToolStripMenuItem captureToolStripMenuItem;
        private System.Windows.Forms.RadioButton radioButton_preview_BiLinear;
        private System.Windows.Forms.Label label_back;
        private System.Windows.Forms.RadioButton radioButton_save_BiLinear;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.ToolStripMenuItem paramReadToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog Image_saveFileDialog;
        private System.Windows.Forms.ToolStripMenuItem OptionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseRegistrationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.SaveFileDialog movie_saveFileDialog;
        private System.Windows.Forms.RadioButton radioButton_preview_Nearest;
        private System.Windows.Forms.OpenFileDialog openFileDialog_Movie;
        private System.Windows.Forms.RadioButton radioButton_preview_normal;
        private System.Windows.Forms.Button button_save;
        private System.Windows.Forms.GroupBox groupBox_preview;
        private System.Windows.Forms.GroupBox groupBox_save;
        /// <summary>
        /// WndProc turns it on for play_msg and replay_msg and off for pause_msg and stop_msg, so
        /// DO_SEEKBAR is requested every 20 ms only while playing.
        /// </summary>
        private System.Windows.Forms.Timer timer_seek_bar;
        private System.Windows.Forms.Button button_prm_read;
        private System.Windows.Forms.ToolStripMenuItem EqualtoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HalftoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DoubletoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMovieToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionToolStripMenuItem;
        private System.Windows.Forms.Label label_transTitle;
        private System.Windows.Forms.OpenFileDialog openFileDialog_prm;
        private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Button button_stop;
		private System.Windows.Forms.Button button_play;
		private System.Windows.Forms.Label label_transData;
		private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.Label label_TransFrame;

/////////////////////////////////////
// 非コントロール起因のメンバ変数

        private EventProc eventproc;
        private Data data;
        private DirectShowIF dsi;
        private IntPtr hWnd;
        
        /// <summary>
        /// Captured in MainForm_ResizeBegin and compared in MainForm_ResizeEnd. A different size
        /// after a manual drag clears the zoom menu checks.
        /// </summary>
        private Size window_size;               // クライアントウィンドウの表示前のサイズ
        
        /// <summary>
        /// Opened with FileShare.Read and held while the movie is loaded. It is closed when another
        /// movie is opened and when the form closes.
        /// </summary>
        private FileStream fsMov;				// キャプチャで使用する動画ファイル
		/// <summary>
		/// After a successful ReadTVParam the file stays open until the next read or until the form
		/// closes; a failed read closes it again.
		/// </summary>
		private FileStream fsPrm;               // 変形パラメータファイル
        
        /// <summary>
        /// Set only when no license is found. MainForm_DragEnter then refuses every drop, in
        /// addition to the controls that DisableControl turns off.
        /// </summary>
        private bool licenseNG;                 // ライセンスエラーのコントロール
        private string iniFileName;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			bool success = false;
			try
			{
				InitializeComponent();

				// Starts as an empty size and is first filled by MainForm_ResizeBegin.
				window_size = new Size();

				// 正常終了
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the two timers created with it in InitializeComponent, so an
			// explicit disposal stops and releases them before the base form disposes its
			// controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.radioButton_save_Nearest = new System.Windows.Forms.RadioButton();
            this.trackBar_play = new System.Windows.Forms.TrackBar();
            this.radioButton_preview_BiLinear = new System.Windows.Forms.RadioButton();
            this.label_back = new System.Windows.Forms.Label();
            this.radioButton_save_BiLinear = new System.Windows.Forms.RadioButton();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.movie_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.radioButton_preview_Nearest = new System.Windows.Forms.RadioButton();
            this.openFileDialog_Movie = new System.Windows.Forms.OpenFileDialog();
            this.radioButton_preview_normal = new System.Windows.Forms.RadioButton();
            this.button_save = new System.Windows.Forms.Button();
            this.groupBox_preview = new System.Windows.Forms.GroupBox();
            this.groupBox_save = new System.Windows.Forms.GroupBox();
            this.timer_seek_bar = new System.Windows.Forms.Timer(this.components);
            this.EqualtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HalftoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DoubletoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMovieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paramReadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.captureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.versionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label_transTitle = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.label_transData = new System.Windows.Forms.Label();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.OptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseRegistrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label_TransFrame = new System.Windows.Forms.Label();
            this.openFileDialog_prm = new System.Windows.Forms.OpenFileDialog();
            this.timer_progress_bar = new System.Windows.Forms.Timer(this.components);
            this.Image_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.button_prm_read = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_play)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.groupBox_preview.SuspendLayout();
            this.groupBox_save.SuspendLayout();
            this.panel.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButton_save_Nearest
            // 
            this.radioButton_save_Nearest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_save_Nearest.AutoSize = true;
            this.radioButton_save_Nearest.Checked = true;
            this.radioButton_save_Nearest.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioButton_save_Nearest.Location = new System.Drawing.Point(10, 13);
            this.radioButton_save_Nearest.Name = "radioButton_save_Nearest";
            this.radioButton_save_Nearest.Size = new System.Drawing.Size(47, 16);
            this.radioButton_save_Nearest.TabIndex = 53;
            this.radioButton_save_Nearest.TabStop = true;
            this.radioButton_save_Nearest.Text = "変形";
            this.radioButton_save_Nearest.UseVisualStyleBackColor = true;
            this.radioButton_save_Nearest.CheckedChanged += new System.EventHandler(this.radioButton_save_Nearest_CheckedChanged);
            // 
            // trackBar_play
            // 
            this.trackBar_play.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBar_play.BackColor = System.Drawing.Color.Black;
            this.trackBar_play.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.trackBar_play.Location = new System.Drawing.Point(0, 361);
            this.trackBar_play.Maximum = 1000;
            this.trackBar_play.Name = "trackBar_play";
            this.trackBar_play.Size = new System.Drawing.Size(501, 45);
            this.trackBar_play.TabIndex = 67;
            this.trackBar_play.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar_play.Scroll += new System.EventHandler(this.trackBar_play_Scroll);
            // 
            // radioButton_preview_BiLinear
            // 
            this.radioButton_preview_BiLinear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_preview_BiLinear.AutoSize = true;
            this.radioButton_preview_BiLinear.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioButton_preview_BiLinear.Location = new System.Drawing.Point(13, 58);
            this.radioButton_preview_BiLinear.Name = "radioButton_preview_BiLinear";
            this.radioButton_preview_BiLinear.Size = new System.Drawing.Size(83, 16);
            this.radioButton_preview_BiLinear.TabIndex = 48;
            this.radioButton_preview_BiLinear.Text = "変形＋補間";
            this.radioButton_preview_BiLinear.UseVisualStyleBackColor = true;
            this.radioButton_preview_BiLinear.CheckedChanged += new System.EventHandler(this.radioButton_preview_BiLinear_CheckedChanged);
            // 
            // label_back
            // 
            this.label_back.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_back.BackColor = System.Drawing.SystemColors.WindowText;
            this.label_back.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_back.Location = new System.Drawing.Point(0, 28);
            this.label_back.Name = "label_back";
            this.label_back.Size = new System.Drawing.Size(317, 253);
            this.label_back.TabIndex = 66;
            this.label_back.Text = "label1";
            // 
            // radioButton_save_BiLinear
            // 
            this.radioButton_save_BiLinear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_save_BiLinear.AutoSize = true;
            this.radioButton_save_BiLinear.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioButton_save_BiLinear.Location = new System.Drawing.Point(10, 35);
            this.radioButton_save_BiLinear.Name = "radioButton_save_BiLinear";
            this.radioButton_save_BiLinear.Size = new System.Drawing.Size(83, 16);
            this.radioButton_save_BiLinear.TabIndex = 54;
            this.radioButton_save_BiLinear.Text = "変形＋補間";
            this.radioButton_save_BiLinear.UseVisualStyleBackColor = true;
            this.radioButton_save_BiLinear.CheckedChanged += new System.EventHandler(this.radioButton_save_BiLinear_CheckedChanged);
            // 
            // pictureBox
            // 
            this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox.BackColor = System.Drawing.SystemColors.WindowText;
            this.pictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox.Location = new System.Drawing.Point(0, 28);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(501, 333);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 61;
            this.pictureBox.TabStop = false;
            this.pictureBox.SizeChanged += new System.EventHandler(this.pictureBox_SizeChanged);
            // 
            // movie_saveFileDialog
            // 
            this.movie_saveFileDialog.Filter = "AVI ファイル|*.avi";
            // 
            // radioButton_preview_Nearest
            // 
            this.radioButton_preview_Nearest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_preview_Nearest.AutoSize = true;
            this.radioButton_preview_Nearest.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioButton_preview_Nearest.Location = new System.Drawing.Point(13, 37);
            this.radioButton_preview_Nearest.Name = "radioButton_preview_Nearest";
            this.radioButton_preview_Nearest.Size = new System.Drawing.Size(47, 16);
            this.radioButton_preview_Nearest.TabIndex = 47;
            this.radioButton_preview_Nearest.Text = "変形";
            this.radioButton_preview_Nearest.UseVisualStyleBackColor = true;
            this.radioButton_preview_Nearest.CheckedChanged += new System.EventHandler(this.radioButton_preview_Nearest_CheckedChanged);
            // 
            // openFileDialog_Movie
            // 
            this.openFileDialog_Movie.Filter = "AVI ファイル|*.avi|全てのファイル|*.*";
            // 
            // radioButton_preview_normal
            // 
            this.radioButton_preview_normal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_preview_normal.AutoSize = true;
            this.radioButton_preview_normal.Checked = true;
            this.radioButton_preview_normal.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioButton_preview_normal.Location = new System.Drawing.Point(13, 17);
            this.radioButton_preview_normal.Name = "radioButton_preview_normal";
            this.radioButton_preview_normal.Size = new System.Drawing.Size(76, 16);
            this.radioButton_preview_normal.TabIndex = 46;
            this.radioButton_preview_normal.TabStop = true;
            this.radioButton_preview_normal.Text = "変形しない";
            this.radioButton_preview_normal.UseVisualStyleBackColor = true;
            this.radioButton_preview_normal.CheckedChanged += new System.EventHandler(this.radioButton_preview_normal_CheckedChanged);
            // 
            // button_save
            // 
            this.button_save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_save.Enabled = false;
            this.button_save.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_save.Location = new System.Drawing.Point(10, 53);
            this.button_save.Name = "button_save";
            this.button_save.Size = new System.Drawing.Size(91, 24);
            this.button_save.TabIndex = 32;
            this.button_save.Text = "変換データ出力";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_save_Click);
            // 
            // groupBox_preview
            // 
            this.groupBox_preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_preview.Controls.Add(this.radioButton_preview_BiLinear);
            this.groupBox_preview.Controls.Add(this.radioButton_preview_Nearest);
            this.groupBox_preview.Controls.Add(this.radioButton_preview_normal);
            this.groupBox_preview.Location = new System.Drawing.Point(249, 482);
            this.groupBox_preview.Name = "groupBox_preview";
            this.groupBox_preview.Size = new System.Drawing.Size(116, 81);
            this.groupBox_preview.TabIndex = 69;
            this.groupBox_preview.TabStop = false;
            this.groupBox_preview.Text = "再生";
            // 
            // groupBox_save
            // 
            this.groupBox_save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_save.Controls.Add(this.radioButton_save_Nearest);
            this.groupBox_save.Controls.Add(this.radioButton_save_BiLinear);
            this.groupBox_save.Controls.Add(this.button_save);
            this.groupBox_save.Location = new System.Drawing.Point(369, 481);
            this.groupBox_save.Name = "groupBox_save";
            this.groupBox_save.Size = new System.Drawing.Size(129, 82);
            this.groupBox_save.TabIndex = 68;
            this.groupBox_save.TabStop = false;
            this.groupBox_save.Text = "保存";
            this.groupBox_save.MouseCaptureChanged += new System.EventHandler(this.groupBox_save_MouseCaptureChanged);
            // 
            // timer_seek_bar
            // 
            this.timer_seek_bar.Interval = 20;
            this.timer_seek_bar.Tick += new System.EventHandler(this.timer_seek_bar_Tick);
            // 
            // EqualtoolStripMenuItem
            // 
            this.EqualtoolStripMenuItem.Name = "EqualtoolStripMenuItem";
            this.EqualtoolStripMenuItem.Size = new System.Drawing.Size(109, 22);
            this.EqualtoolStripMenuItem.Text = "100％";
            this.EqualtoolStripMenuItem.Click += new System.EventHandler(this.EqualtoolStripMenuItem_Click);
            // 
            // HalftoolStripMenuItem
            // 
            this.HalftoolStripMenuItem.Name = "HalftoolStripMenuItem";
            this.HalftoolStripMenuItem.Size = new System.Drawing.Size(109, 22);
            this.HalftoolStripMenuItem.Text = "50％";
            this.HalftoolStripMenuItem.Click += new System.EventHandler(this.HalftoolStripMenuItem_Click);
            // 
            // DoubletoolStripMenuItem
            // 
            this.DoubletoolStripMenuItem.Name = "DoubletoolStripMenuItem";
            this.DoubletoolStripMenuItem.Size = new System.Drawing.Size(109, 22);
            this.DoubletoolStripMenuItem.Text = "200％";
            this.DoubletoolStripMenuItem.Click += new System.EventHandler(this.DoubletoolStripMenuItem_Click);
            // 
            // sizeToolStripMenuItem
            // 
            this.sizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HalftoolStripMenuItem,
            this.EqualtoolStripMenuItem,
            this.DoubletoolStripMenuItem});
            this.sizeToolStripMenuItem.Name = "sizeToolStripMenuItem";
            this.sizeToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.sizeToolStripMenuItem.Text = "サイズ";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openMovieToolStripMenuItem,
            this.paramReadToolStripMenuItem,
            this.captureToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(68, 22);
            this.fileToolStripMenuItem.Text = "ファイル";
            // 
            // openMovieToolStripMenuItem
            // 
            this.openMovieToolStripMenuItem.Name = "openMovieToolStripMenuItem";
            this.openMovieToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.openMovieToolStripMenuItem.Text = "動画ファイルを開く";
            this.openMovieToolStripMenuItem.Click += new System.EventHandler(this.openMovieToolStripMenuItem_Click);
            // 
            // paramReadToolStripMenuItem
            // 
            this.paramReadToolStripMenuItem.Name = "paramReadToolStripMenuItem";
            this.paramReadToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.paramReadToolStripMenuItem.Text = "変形パラメータ読込";
            this.paramReadToolStripMenuItem.Click += new System.EventHandler(this.paramReadToolStripMenuItem_Click);
            // 
            // captureToolStripMenuItem
            // 
            this.captureToolStripMenuItem.Name = "captureToolStripMenuItem";
            this.captureToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.captureToolStripMenuItem.Text = "画面キャプチャ";
            this.captureToolStripMenuItem.Click += new System.EventHandler(this.captureToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.exitToolStripMenuItem.Text = "アプリケーションの終了";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // displayToolStripMenuItem
            // 
            this.displayToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sizeToolStripMenuItem});
            this.displayToolStripMenuItem.Font = new System.Drawing.Font("メイリオ", 9F);
            this.displayToolStripMenuItem.Name = "displayToolStripMenuItem";
            this.displayToolStripMenuItem.Size = new System.Drawing.Size(44, 22);
            this.displayToolStripMenuItem.Text = "表示";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.versionToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(56, 22);
            this.helpToolStripMenuItem.Text = "ヘルプ";
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(160, 22);
            this.helpToolStripMenuItem1.Text = "ヘルプ";
            this.helpToolStripMenuItem1.Click += new System.EventHandler(this.helpToolStripMenuItem1_Click);
            // 
            // versionToolStripMenuItem
            // 
            this.versionToolStripMenuItem.Name = "versionToolStripMenuItem";
            this.versionToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.versionToolStripMenuItem.Text = "バージョン情報";
            this.versionToolStripMenuItem.Click += new System.EventHandler(this.versionToolStripMenuItem_Click);
            // 
            // label_transTitle
            // 
            this.label_transTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_transTitle.AutoSize = true;
            this.label_transTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_transTitle.Location = new System.Drawing.Point(0, 461);
            this.label_transTitle.Name = "label_transTitle";
            this.label_transTitle.Size = new System.Drawing.Size(63, 12);
            this.label_transTitle.TabIndex = 65;
            this.label_transTitle.Text = "変形データ：";
            // 
            // panel
            // 
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel.BackColor = System.Drawing.Color.Black;
            this.panel.Controls.Add(this.button_stop);
            this.panel.Controls.Add(this.button_play);
            this.panel.Location = new System.Drawing.Point(0, 406);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(501, 47);
            this.panel.TabIndex = 62;
            // 
            // button_stop
            // 
            this.button_stop.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.button_stop.Enabled = false;
            this.button_stop.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_stop.Location = new System.Drawing.Point(186, 4);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(40, 40);
            this.button_stop.TabIndex = 2;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.button_play.Enabled = false;
            this.button_play.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_play.Location = new System.Drawing.Point(262, 4);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(40, 40);
            this.button_play.TabIndex = 1;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // label_transData
            // 
            this.label_transData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_transData.AutoSize = true;
            this.label_transData.BackColor = System.Drawing.SystemColors.Control;
            this.label_transData.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_transData.Location = new System.Drawing.Point(69, 463);
            this.label_transData.Name = "label_transData";
            this.label_transData.Size = new System.Drawing.Size(81, 12);
            this.label_transData.TabIndex = 63;
            this.label_transData.Text = "                   ";
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.displayToolStripMenuItem,
            this.OptionToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(501, 26);
            this.menuStrip.TabIndex = 60;
            this.menuStrip.Text = "menuStrip1";
            // 
            // OptionToolStripMenuItem
            // 
            this.OptionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenseRegistrationToolStripMenuItem});
            this.OptionToolStripMenuItem.Name = "OptionToolStripMenuItem";
            this.OptionToolStripMenuItem.Size = new System.Drawing.Size(80, 22);
            this.OptionToolStripMenuItem.Text = "オプション";
            // 
            // licenseRegistrationToolStripMenuItem
            // 
            this.licenseRegistrationToolStripMenuItem.Name = "licenseRegistrationToolStripMenuItem";
            this.licenseRegistrationToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.licenseRegistrationToolStripMenuItem.Text = "ライセンス登録";
            this.licenseRegistrationToolStripMenuItem.Click += new System.EventHandler(this.licenseRegistrationToolStripMenuItem_Click);
            // 
            // label_TransFrame
            // 
            this.label_TransFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_TransFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_TransFrame.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_TransFrame.Location = new System.Drawing.Point(64, 457);
            this.label_TransFrame.Name = "label_TransFrame";
            this.label_TransFrame.Size = new System.Drawing.Size(434, 21);
            this.label_TransFrame.TabIndex = 64;
            // 
            // openFileDialog_prm
            // 
            this.openFileDialog_prm.Filter = "パラメータ ファイル|*.prm";
            // 
            // timer_progress_bar
            // 
            this.timer_progress_bar.Interval = 20;
            this.timer_progress_bar.Tick += new System.EventHandler(this.timer_progress_bar_Tick);
            // 
            // Image_saveFileDialog
            // 
            this.Image_saveFileDialog.Filter = "ビットマップ|*.bmp";
            // 
            // button_prm_read
            // 
            this.button_prm_read.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_prm_read.Location = new System.Drawing.Point(26, 499);
            this.button_prm_read.Name = "button_prm_read";
            this.button_prm_read.Size = new System.Drawing.Size(124, 36);
            this.button_prm_read.TabIndex = 70;
            this.button_prm_read.Text = "変形パラメータ読込";
            this.button_prm_read.UseVisualStyleBackColor = true;
            this.button_prm_read.Click += new System.EventHandler(this.button_prm_read_Click);
            // 
            // helpProvider
            // 
            this.helpProvider.HelpNamespace = "TransMovieHelp.chm";
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(501, 565);
            this.Controls.Add(this.button_prm_read);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.trackBar_play);
            this.Controls.Add(this.label_back);
            this.Controls.Add(this.groupBox_preview);
            this.Controls.Add(this.groupBox_save);
            this.Controls.Add(this.label_transTitle);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.label_transData);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.label_TransFrame);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(417, 279);
            this.Name = "MainForm";
            this.Text = "TransMovie";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResizeBegin += new System.EventHandler(this.MainForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_play)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.groupBox_preview.ResumeLayout(false);
            this.groupBox_preview.PerformLayout();
            this.groupBox_save.ResumeLayout(false);
            this.groupBox_save.PerformLayout();
            this.panel.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        //////////////////////////////////////
        // 画面関係メッセージ処理
        //////////////////////////////////////

        //
        // 初期化
        //
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            // ライセンス認証
            licenseNG = false;
            // The result selects one of the three license cases below.
            switch (Protect.getInstance().CheckRegistory(true))
            {
                // DisableControl leaves the option and help menus enabled, so the user can still
                // open license registration.
                case LICENSE_NOT_FOUND:
                    licenseNG = true;
                    DisableControl();
                    break;
                // Already registered, so the registration menu is hidden.
                case LICENSE_REGISTRATION_OK:
                    OptionToolStripMenuItem.Visible = false;
                    break;
                case LICENSE_TRIAL_END:
                    // The dialog is modal, and the registry is checked again after it closes.
                    Protect.getInstance().ShowDialog(); // ライセンス認証ダイアログ表示
                    if (Protect.getInstance().CheckRegistory(true) == LICENSE_TRIAL_END) // まだ使えないので終了
                    {
                        // Returning before the singletons are assigned leaves data null; the null
                        // checks in pictureBox_SizeChanged and WndProc cover this path.
                        Close();
                        return;
                    }
                    break;
            }

		    data = Data.getInstance();
            eventproc = EventProc.getInstance();
            dsi = DirectShowIF.getInstance();
            
            // ボタンビットマップ
            button_play.Image = data.getButtonBitmap(1);
            // The same getButtonBitmap indexes are used in WndProc: 1 for the play button while
            // stopped or paused, 2 while playing, and 0 for the stop button.
            button_stop.Image = data.getButtonBitmap(0);

            // メインフォームのhwnd取得
            data.main_form_hwnd = this.Handle;

            // ピクチャボックスの座標を設定
            // The picture box rectangle is recorded now and again on every size change, so the
            // rendering side always has the current client area.
            data.picture_box_rect = new Rectangle(pictureBox.Left, pictureBox.Top, pictureBox.Width, pictureBox.Height);
            
            // 画質レベル初期化
            data.trans_save_type = 1;

            // Pathのセット
            InitializePath();

            return;
        }

        // 
        // ソフトの終了
        //
        private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Goes through MainForm_FormClosing, which can refuse to close while a save is
            // running.
            this.Close();
        }

        //
        // ダイアログ終了処理 
        //
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 進捗バーが動いてる最中はソフト終了禁止
            if (this.timer_progress_bar.Enabled)
            {
                // The window stays open until WndProc receives save_timer_msg and turns the
                // progress timer off.
                e.Cancel = true;
                return; // 終了キャンセル
            }
            else
            {
                // 結果ファイルを閉じる
                if (fsMov != null)
                {
                    // Each stream is set to null after closing, so a second close request does not
                    // close it again.
                    fsMov.Close();
                    fsMov = null;
                }
                // パラメータファイルを閉じる
                if (fsPrm != null)
                {
                    fsPrm.Close();
                    fsPrm = null;
                }
            }

            return;
        }

        //
        // ピクチャボックスのサイズが変更されたときの通知
        //
        private void pictureBox_SizeChanged(object sender, System.EventArgs e)
        {
            // Layout can resize the picture box before MainForm_Load has assigned data and
            // eventproc.
            if (data == null) // 起動時の処理
            {
                return;
            }

            // ピクチャボックスの座標を設定
            data.picture_box_rect = new Rectangle(pictureBox.Left, pictureBox.Top, pictureBox.Width, pictureBox.Height);

            // ピクチャボックスサイズ変更メッセージ
            eventproc.SendMessage((int)EventProc.MSG_ID.CHANGE_PICTURE_BOX_SIZE, 0, 0);
        }

        //
        // 再生
        //
        private void button_play_Click(object sender, System.EventArgs e)
        {
            // 変形データの整合性チェック
            if (radioButton_preview_normal.Checked == false)
            {
                // The stored parameter path is rebuilt from data.tv_parameter_name, and this check
                // runs only when a deforming preview mode is selected. After it, the click is
                // dispatched by play_state: STOP sends PLAY, START sends PAUSE and PAUSE sends
                // RESTART. play_state itself changes only when WndProc receives the matching
                // reply.
                String trans_file_name = new string(data.tv_parameter_name);
                if (!System.IO.File.Exists(trans_file_name))    // 変形データがなければ初期登録する
                {
                    // The return code of ReadTVParam is not used here. CheckChangeTransData(true)
                    // then reports a missing or mismatched parameter with its own dialogs.
                    ReadTVParam(trans_file_name);
                    CheckChangeTransData(true);
                }
            }
            // 再生状態に応じて通知
            if (data.play_state == (int)Data.PLAY_STATE.STOP)
            {
                // 準備完了
                eventproc.SendMessage((int)EventProc.MSG_ID.PLAY, 0, 0);
            }
            else if (data.play_state == (int)Data.PLAY_STATE.START)
            {
                // 一時停止
                eventproc.SendMessage((int)EventProc.MSG_ID.PAUSE, 0, 0);
            }
            else if (data.play_state == (int)Data.PLAY_STATE.PAUSE)
            {
                // 再開
                eventproc.SendMessage((int)EventProc.MSG_ID.RESTART, 0, 0);
            }
            // 保存モードはあえて動かさない
            return;
        }

        //
        // 停止
        //
        private void button_stop_Click(object sender, System.EventArgs e)
        {
            // 再生中のみ適応
            if (data.play_state != (int)Data.PLAY_STATE.STOP)
            {
                // 通知
                eventproc.SendMessage((int)EventProc.MSG_ID.STOP, 0, 0);
            }
         
            return;
        }

        //
        // シークバー再生中動作
        //
        private void timer_seek_bar_Tick(object sender, System.EventArgs e)
        {
            // シークバー通知
            eventproc.SendMessage((int)EventProc.MSG_ID.DO_SEEKBAR, 0, 0);
            return;
        }

        //
        // 進捗バーの表示（保存モード）
        //
        private void timer_progress_bar_Tick(object sender, System.EventArgs e)
        {
            // 進捗状況表示要求を通知
            eventproc.SendMessage((int)EventProc.MSG_ID.PROGRESS, 0, 0);

            return;
        }

        //
        // シークバー移動 (再生中限定)
        //
        private void trackBar_play_Scroll(object sender, System.EventArgs e)
        {
            // シークバー移動通知
            eventproc.SendMessage((int)EventProc.MSG_ID.SCROLL_SEEKBAR, trackBar_play.Value, 0);

            return;
        }

        //
        // 再生用ラジオ通常
        //
        private void radioButton_preview_normal_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged fires both for the button being unchecked and for the one being
            // checked, so only the newly selected button writes its mode. The play types are 0 for
            // this button, 1 for nearest and 2 for bilinear.
            if (this.radioButton_preview_normal.Checked)
            {
                this.data.trans_play_type = 0;
                this.data.change_trans_type = true;
            }
        }

        //
        // 再生用ラジオ変形
        //
        private void radioButton_preview_Nearest_CheckedChanged(object sender, System.EventArgs e)
        {
            // On a size mismatch, CheckChangeTransData sets radioButton_preview_normal.Checked,
            // which unchecks this button. The second test below then fails, so mode 1 is never
            // stored and the normal handler stores 0 instead.
            if (this.radioButton_preview_Nearest.Checked)
            {
                // 整合性チェック
                CheckChangeTransData(true);
            }

            // Reached with Checked still true only when the movie and parameter sizes match, or
            // when no movie is loaded yet.
            if (this.radioButton_preview_Nearest.Checked)
            {
                this.data.trans_play_type = 1;
                this.data.change_trans_type = true;
            }
        }

        //
        // 再生用ラジオ補間
        //
        private void radioButton_preview_BiLinear_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same sequence as the nearest button: a mismatch switches the preview back to normal
            // before mode 2 can be stored.
            if (this.radioButton_preview_BiLinear.Checked)
            {
                // 整合性チェック
                CheckChangeTransData(true);
            }

            if (this.radioButton_preview_BiLinear.Checked)
            {
                this.data.trans_play_type = 2;
                this.data.change_trans_type = true;
            }
        }

        //
        // 保存用ラジオ変形
        //
        private void radioButton_save_Nearest_CheckedChanged(object sender, System.EventArgs e)
        {
            // Save mode 1 matches the designer default check on this button and the value set in
            // MainForm_Load.
            if (this.radioButton_save_Nearest.Checked)
            {
                this.data.trans_save_type = 1;
            }
        }

        //
        // 保存用ラジオ補間
        //
        private void radioButton_save_BiLinear_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButton_save_BiLinear.Checked)
            {
                // Save mode 2 is stored only when this button becomes the checked one.
                this.data.trans_save_type = 2;
            }
        }

        //
        // ウィンドウサイズメニュー 50% 表示
        //
        private void HalftoolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The three zoom items are kept mutually exclusive by hand. WndProc reads their checks
            // after each capture to choose the size again.
            this.HalftoolStripMenuItem.Checked = true;
            this.EqualtoolStripMenuItem.Checked = false;
            this.DoubletoolStripMenuItem.Checked = false;
            this.FormBorderStyle = FormBorderStyle.Sizable; // 外周を表示
            // Size codes passed to ChangeWindowSize are 1 for 50 %, 2 for 100 % and 3 for 200 %.
            this.ChangeWindowSize(1);
        }

        //
        // ウィンドウサイズメニュー 100％ 表示
        //
        private void EqualtoolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            this.HalftoolStripMenuItem.Checked = false;
            this.EqualtoolStripMenuItem.Checked = true;
            this.DoubletoolStripMenuItem.Checked = false;
            this.FormBorderStyle = FormBorderStyle.Sizable; // 外周を表示
            this.ChangeWindowSize(2);
        }

        //
        // ウィンドウサイズメニュー 200％ 表示
        //
        private void DoubletoolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            this.HalftoolStripMenuItem.Checked = false;
            this.EqualtoolStripMenuItem.Checked = false;
            this.DoubletoolStripMenuItem.Checked = true;
            this.FormBorderStyle = FormBorderStyle.Sizable; // 外周を表示
            this.ChangeWindowSize(3);
        }

        //
        // バージョン情報ダイアログ起動
        //
        private void versionToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The dialog is modal, and ShowDialog does not dispose the form on close, hence the
            // explicit Dispose.
            VersionInfo versionInfo = new VersionInfo();
            versionInfo.StartPosition = FormStartPosition.CenterParent;
            versionInfo.ShowDialog();
            versionInfo.Dispose();
        }

        //
        // 画面キャプチャ
        //
        private void captureToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (Image_saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen path is stored in data before SnapShot is called.
                data.save_image_file_name = Image_saveFileDialog.FileName;   // 出力先フォルダ名格納        
            }
            else
            {
                return;     // キャンセルが押されたとき終了
            }

            // DXF起動済みの場合だけ実行
            if (dsi.SnapShot() == false)
            {
                // Shown only when SnapShot returns false; nothing else reports the outcome.
                MessageBox.Show(capture_error1_msg, error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //
        // 動画ファイルを開く
        //
        private void openMovieToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (openFileDialog_Movie.ShowDialog() != DialogResult.OK)
            {
                return;     // キャンセルが押されたとき終了
            }
            // Any running playback is stopped before the new movie replaces it.
            if (data.play_state != (int)Data.PLAY_STATE.STOP)
            {
                // 再生中なら再生終了
                eventproc.SendMessage((int)EventProc.MSG_ID.STOP, 0, 0);
            }
            OpenMovieFile(openFileDialog_Movie.FileName);
            return;
        }

        //
        // 変形パラメータ読込（メニュー）
        //
        private void paramReadToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (openFileDialog_prm.ShowDialog() == DialogResult.OK)
            {
                // LoadTVParam shows every error dialog, so cancelling the file dialog does
                // nothing.
                LoadTVParam(openFileDialog_prm.FileName);
            }
            return;
        }

        //
        // 変形パラメータ読込（ボタン）
        //
        private void button_prm_read_Click(object sender, System.EventArgs e)
        {
            // Shares the menu handler, so both paths behave the same way.
            paramReadToolStripMenuItem_Click(sender, e);
            return;
        }

        //
        // 変換データ出力
        //
        private void button_save_Click(object sender, System.EventArgs e)
        {
            if (movie_saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;     // キャンセルが押されたとき終了
            }
            // 出力はAVIのみ
            if (String.Compare(Path.GetExtension(movie_saveFileDialog.FileName), ".avi", true) != 0)
            {
                MessageBox.Show(save_file_error1_msg, error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            data.save_movie_file_name = movie_saveFileDialog.FileName;
            // WndProc later receives save_msg, which starts the progress timer and disables the
            // controls until save_timer_msg arrives.
            eventproc.SendMessage((int)EventProc.MSG_ID.SAVE, 0, 0);
            return;
        }

        //
        // ウィンドウサイズ変更開始
        //
        private void MainForm_ResizeBegin(object sender, System.EventArgs e)
        {
            // ClientSize is used rather than Size, so the comparison in ResizeEnd ignores border
            // changes.
            window_size = this.ClientSize;
            return;
        }

        //
        // ウィンドウサイズ変更終了
        //
        private void MainForm_ResizeEnd(object sender, System.EventArgs e)
        {
            // 手でサイズを変えたときはサイズメニューのチェックを外す
            if (!window_size.Equals(this.ClientSize))
            {
                // Code 0 reaches the default branch of ChangeWindowSize, which only clears the
                // three zoom checks and does not resize.
                ChangeWindowSize(0);
            }
            return;
        }

        //
        // キャプチャ用D&D受け入れ
        //
        private void MainForm_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // If Effect is left unset, it stays at its default of none and the drop is refused.
            // The data format is not checked here; MainForm_DragDrop ignores anything that is not
            // a file.
            if (this.licenseNG == true || timer_progress_bar.Enabled == true)
            {
                // 保存中はD&D受け入れない
            }
            else
            {
                // 取込み指示
                e.Effect = DragDropEffects.All;
            }
            return;
        }

        //
        // キャプチャ用D&D取得
        //
        private void MainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            string[] f;

            // With autoConvert false, non-file drags return null. Only the first dropped file is
            // used.
            f = (string[])(e.Data.GetData(DataFormats.FileDrop,false));
            if (f == null || f.Length == 0)
            {
                return;     // ファイル以外は無視
            }

            // 拡張子によって読み込みと表示を分ける
            if (String.Compare(System.IO.Path.GetExtension(f[0]), ".prm", true) == 0)
            {
                // The .prm test ignores case. Every other extension is treated as a movie, and
                // failures are reported later through capture_msg.
                LoadTVParam(f[0]);          // パラメータファイル読込
            }
            else
            {
                // 他のファイルならば動画ファイル読込
                if (data.play_state != (int)Data.PLAY_STATE.STOP)
                {
                    // 再生中なら再生終了
                    eventproc.SendMessage((int)EventProc.MSG_ID.STOP, 0, 0);
                }
                OpenMovieFile(f[0]);        // 動画ファイル読込
            }

            return;
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // ヘルプファイルは実行ファイルと同じフォルダ
            FileInfo file = new FileInfo(Path.Combine(Application.StartupPath, "TransMovieHelp.chm"));
            // The help file must sit next to the executable; otherwise a warning is shown.
            if (file.Exists)
            {
                // Mono は関連付けでファイルを開けないので、デスクトップのビューアを xdg-open で起動する
                Process.Start("xdg-open", "\"" + file.FullName + "\"");
            }
            else
            {
                MessageBox.Show(help_file_no_exists, error_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // ライセンス登録
        private void licenseRegistrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This is the same Protect instance used in MainForm_Load; CheckRegistory is called
            // with false after the dialog closes.
            Protect p = Protect.getInstance();
            p.StartPosition = FormStartPosition.CenterParent;
            p.ShowDialog(this);
            if (p.CheckRegistory(false) == LICENSE_REGISTRATION_OK)
            {
                // Only the menu is hidden here; licenseNG and the controls disabled at load are
                // left as they were.
                OptionToolStripMenuItem.Visible = false;
            }
        }

        private void groupBox_save_MouseCaptureChanged(object sender, EventArgs e)
        {
        }

        //////////////////////////////////////
        // ファンクション
        //////////////////////////////////////

        //
        // コントロール再初期化
        //
        private void setInitializeControl()
        {
            // Called after every movie open. If WndProc then receives capture_msg with a nonzero
            // WParam, it disables play and stop again.
            this.button_play.Enabled = true;
            this.button_stop.Enabled = true;
            this.trackBar_play.Value = 0;

            return;
        }

        //
        // Pathの初期化
        //
        private void InitializePath()
        {
            // 設定ファイルは実行ファイルと同じフォルダ
            iniFileName = Path.Combine(Application.StartupPath, "TransMovie.ini");
            return;
        }

        //
        // 動画ファイル読込
        //
        private void OpenMovieFile(string fileName)
        {
            // 前の動画ファイルを閉じる
            if (fsMov != null)
            {
                // The previous stream is closed before the new one is opened, so at most one movie
                // file is held.
                fsMov.Close();
                fsMov = null;
            }
            // An open failure is swallowed and fsMov stays null. The file name is still stored and
            // CAPTURE is still sent, so the capture result decides whether playback is possible.
            try
            {
                // 読込中の動画ファイルは開いたままにする
                fsMov = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception)
            {
                // 開けないファイルは再生できないことがキャプチャで通知される
            }
            data.open_movie_file_name = fileName;
            // CheckChangeTransData compares this extension with ".avi", ignoring case, to decide
            // whether saving is allowed.
            data.open_movie_file_ex = Path.GetExtension(fileName);

            // 動画の読込（先頭フレームのキャプチャ）
            eventproc.SendMessage((int)EventProc.MSG_ID.CAPTURE, 0, 0);
            setInitializeControl();
            // fMsg false checks quietly, so opening a movie never raises a parameter warning; it
            // only updates save_enable, the save button and possibly the preview mode.
            CheckChangeTransData(false);

            return;
        }

        //
        // 変形パラメータファイル読込と結果の表示
        //
        private void LoadTVParam(string fileName)
        {
            // Only -1 is reported here, because -2 and -3 already showed their dialog inside
            // ReadTVParam. 0 runs the consistency check with messages.
            int ret = ReadTVParam(fileName);    // パラメータファイル読込
            if (ret == -1)  // パラメータ異常
            {
                MessageBox.Show(param_format_error_msg, param_format_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (ret == 0)   // 読み込み正常終了
            {
                CheckChangeTransData(true);     // 変形データの整合性チェック
            }
            return;
        }

        //
        // 変形パラメータファイル読込
        // 戻り値 0:正常 -1:読めない・異常 -2:入出力サイズ不一致 -3:割付サイズが入出力サイズより大きい
        //
        private int ReadTVParam(string fileName)
        {
            // The header is six Int32 values (24 bytes, read little-endian by BinaryReader),
            // followed by two floats per map cell, 8 bytes per cell. For example, a 640x480 map
            // needs 24 + 640*480*8 = 2,457,624 bytes.
            int[] size = new int[6];    // 入力幅, 入力高さ, 出力幅, 出力高さ, 割付幅, 割付高さ
            float[] map;
            int ret = 0;

            // 前のパラメータファイルを閉じる
            if (fsPrm != null)
            {
                // The old stream is closed even if the new file later fails, but the fields in
                // data are replaced only on success.
                fsPrm.Close();
                fsPrm = null;
            }
            try
            {
                fsPrm = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader br = new BinaryReader(fsPrm);
                for (int i = 0; i < size.Length; i++)
                {
                    // A file shorter than 24 bytes throws EndOfStreamException here, which the
                    // catch turns into -1.
                    size[i] = br.ReadInt32();
                }
                // 0以下のサイズ、割付サイズと合わない長さは異常
                if (Array.Exists(size, s => s <= 0) || fsPrm.Length != 24 + (long)size[4] * size[5] * 8)
                {
                    ret = -1;
                }
                else if (size[0] != size[2] || size[1] != size[3])
                {
                    MessageBox.Show(param_size_error1_msg, param_format_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = -2;
                }
                else if (size[4] > size[2] || size[5] > size[3])
                {
                    MessageBox.Show(param_size_error2_msg, param_format_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = -3;
                }
                else
                {
                    // The floats are read in file order as two per map cell, and the flat array is
                    // stored as it was read.
                    map = new float[size[4] * size[5] * 2];
                    for (int i = 0; i < map.Length; i++)
                    {
                        map[i] = br.ReadSingle();
                    }
                    // Only the input size is kept in trans_width and trans_height;
                    // CheckChangeTransData compares it with the movie size.
                    data.trans_width = size[0];
                    data.trans_height = size[1];
                    data.trans_map_width = size[4];
                    data.trans_map_height = size[5];
                    data.trans_map = map;
                    // The full path is stored as a char array; button_play_Click and
                    // CheckChangeTransData rebuild it as a string.
                    data.tv_parameter_name = fileName.ToCharArray();
                    label_transData.Text = Path.GetFileName(fileName);
                }
            }
            catch (Exception)
            {
                // This covers open failures as well as read errors, and all of them return -1.
                ret = -1;   // 読めないファイル
            }

            // 読み込めなかったファイルは閉じる
            if (ret != 0 && fsPrm != null)
            {
                // Only a fully read file keeps fsPrm open.
                fsPrm.Close();
                fsPrm = null;
            }
            return ret;
        }

        //
        // コントロール操作禁止
        //
        private void DisableControl()
        {
            // The option and help menus are left enabled so registration and help stay reachable.
            this.fileToolStripMenuItem.Enabled = false;
            this.displayToolStripMenuItem.Enabled = false;

            this.trackBar_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_play.Enabled = false;

            this.groupBox_preview.Enabled = false;
            this.groupBox_save.Enabled = false;
            this.button_prm_read.Enabled = false;

            return;
        }

        //
        // コントロール操作許可
        //
        private void EnableControl()
        {
            // Mirror of DisableControl, called from WndProc when save_timer_msg ends a save.
            this.fileToolStripMenuItem.Enabled = true;
            this.displayToolStripMenuItem.Enabled = true;

            this.trackBar_play.Enabled = true;
            this.button_stop.Enabled = true;
            this.button_play.Enabled = true;

            this.groupBox_preview.Enabled = true;
            this.groupBox_save.Enabled = true;
            this.button_prm_read.Enabled = true;

            return;
        }

        //
        // キャプチャ動画と変形データの整合性チェック
        //
        private void CheckChangeTransData(bool fMsg)
        {
            // A zero width or height means no movie has been captured, so saving is switched off.
            if (this.data.movie_width != 0 && this.data.movie_height != 0)
            {
                // For example, a 640x480 movie with a parameter file built for 720x480 reaches
                // this branch.
                if (this.data.movie_width != this.data.trans_width || this.data.movie_height != this.data.trans_height)
                {
                    // サイズ不一致
                    if (String.Compare(new String(data.tv_parameter_name), "", true) == 0)
                    {
                        // 必要データなし
                        if (fMsg) MessageBox.Show(param_data_none_msg, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        if (fMsg) MessageBox.Show(param_movie_size_error_msg, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    
                    // Checking this button runs radioButton_preview_normal_CheckedChanged, which
                    // stores play type 0.
                    this.radioButton_preview_normal.Checked = true;
                    this.data.save_enable = false;
                    this.button_save.Enabled = false;
                }
                else
                {
                    // サイズ一致
                    // 保存するにはキャプチャ動画 == AVIが条件
                    if (String.Compare(data.open_movie_file_ex, ".avi", true) == 0)
                    {
                        this.data.save_enable = true;
                        // While playing, the button stays disabled; WndProc enables it on stop_msg
                        // because save_enable is now true.
                        if (this.data.play_state == (int)Data.PLAY_STATE.STOP)
                        {
                            this.button_save.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                this.data.save_enable = false;
                this.button_save.Enabled = false;
            }

            return;
        }

        //
        // 表示ウィンドウサイズの設定
        //
        private void ChangeWindowSize(int WindowSizeType)
        {

            // 同倍率
            switch (WindowSizeType)
            {
                // For example, with a 640x480 movie, a client width of 500 and a picture box
                // height of 333: Width changes by 320-500 = -180 and Height by 240-333 = -93. The
                // all-side anchors then shrink the picture box to 240 high.
                case 1:
                    {
                        // 50%縮小
                        this.Width += this.data.movie_width / 2 - this.ClientSize.Width;
                        // ピクチャボックスはフォームと同じだけ伸縮するので、その高さの差だけ変える
                        // (Mono ではフォームが拡大されるため、下のコントロールの高さは一定でない)
                        this.Height += this.data.movie_height / 2 - this.pictureBox.Height;
                        break;
                    }
                case 2:
                    {
                        // 100%表示
                        this.Width += data.movie_width - this.ClientSize.Width;
                        // At 100 % the target is the movie size itself, measured on the client
                        // width and the picture box height.
                        this.Height += data.movie_height - this.pictureBox.Height;
                        break;
                    }
                case 3:
                    {
                        // 200%表示
                        this.Width += this.data.movie_width * 2 - this.ClientSize.Width;
                        // At 200 % the targets are doubled. For example, 640x480 gives 1280x960,
                        // so the form can grow past the screen.
                        this.Height += this.data.movie_height * 2 - this.pictureBox.Height;
                        break;
                    }
                // Code 0 and any unknown code only clear the zoom checks.
                default:
                    {
                        HalftoolStripMenuItem.Checked = false;
                        EqualtoolStripMenuItem.Checked = false;
                        DoubletoolStripMenuItem.Checked = false;
                        return;
                    }
            }

            return;
        }

        /// <summary>
        /// Message ids are not constants; they are read from data and compared with each incoming
        /// message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Before MainForm_Load assigns data, every message goes straight to the base class.
            if (data == null) // 起動時の処理
            {
                base.WndProc(ref m);
                return;
            }

            // 再生
            if (m.Msg == (int)data.play_msg || m.Msg == (int)data.replay_msg)
            {
                // Play and replay both lead to the START state, show bitmap 2 and start the seek
                // timer.
                this.button_play.Image = data.getButtonBitmap(2);
                data.play_state = (int)Data.PLAY_STATE.START;
                this.timer_seek_bar.Enabled = true;
                if (data.save_enable == true)
                {
                    // Saving is blocked during playback and allowed again on stop_msg when
                    // save_enable is true.
                    this.button_save.Enabled = false;
                }
            }
            // 一時停止
            else if (m.Msg == (int)data.pause_msg)
            {
                // Pause keeps the trackbar where it is, but the seek timer stops asking for
                // updates.
                this.button_play.Image = data.getButtonBitmap(1);
                data.play_state = (int)Data.PLAY_STATE.PAUSE;
                this.timer_seek_bar.Enabled = false;
            }
            // 終了
            else if (m.Msg == (int)data.stop_msg)
            {
                // Stop returns the play button image to bitmap 1 and the trackbar to position 0.
                this.button_play.Image = data.getButtonBitmap(1);
                data.play_state = (int)Data.PLAY_STATE.STOP;
                this.timer_seek_bar.Enabled = false;
                this.trackBar_play.Value = 0;
                if (data.save_enable == true)
                {
                    this.button_save.Enabled = true;
                }
            }
            // 保存
            else if (m.Msg == (int)data.save_msg)  // save開始メッセージ
            {
                // While this timer runs, FormClosing cancels closing and DragEnter refuses drops.
                this.timer_progress_bar.Enabled = true;
                DisableControl();   // 当分実行不可
            }
            // 保存終了
            else if (m.Msg == (int)data.save_timer_msg)
            {
                this.timer_progress_bar.Enabled = false;
                // WParam is forwarded unchanged as the first parameter of SAVE_END.
                eventproc.SendMessage((int)EventProc.MSG_ID.SAVE_END, (int)m.WParam, 0);
                EnableControl();   // 実行可
            }
            // プレビュータイマーからのメッセージ
            else if (m.Msg == (int)data.preview_timer_msg)
            {
                // The trackbar value comes straight from WParam. Reaching the Maximum of 1000
                // requests STOP, and stop_msg then resets the bar.
                trackBar_play.Value = (int)m.WParam;
                if (trackBar_play.Value == trackBar_play.Maximum)
                {
                    eventproc.SendMessage((int)EventProc.MSG_ID.STOP, 0, 0);
                }
            }
            else if (m.Msg == (int)data.capture_msg)
            {
                // A nonzero WParam means the capture failed; the image is cleared and playback is
                // disabled.
                if ((int)m.WParam != 0)
                {
                    // 登録エラー
                    pictureBox.Image = null;
                    data.capture_bmp = null;
                    MessageBox.Show(capture_error2_msg, error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_play.Enabled = false;
                    button_stop.Enabled = false;
                }
                else
                {
                    // The checked zoom item is reapplied so the window fits the new movie size.
                    // With no item checked, the value stays 0 and only the checks are cleared.
                    pictureBox.Image = data.capture_bmp;

                    int window_size_type = 0;
                    if (HalftoolStripMenuItem.Checked)
                    {
                        window_size_type = 1;
                    }
                    else if (EqualtoolStripMenuItem.Checked)
                    {
                        window_size_type = 2;
                    }
                    else if (DoubletoolStripMenuItem.Checked)
                    {
                        window_size_type = 3;
                    }
                    this.ChangeWindowSize(window_size_type);
                }
            }
            
            // Every message, handled or not, is still passed to the base class.
            base.WndProc(ref m);
        }
	}
}
