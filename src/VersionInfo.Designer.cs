using System;

using System.Windows.Forms;
using System.Drawing;

namespace TransMovie
{
	public class VersionInfo : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public VersionInfo()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				pictureBox_logo.Image = Data.getInstance().getButtonBitmap(3);
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.label_version = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.pictureBox_logo = new System.Windows.Forms.PictureBox();
			this.linkLabel_hp = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_logo)).BeginInit();
			this.SuspendLayout();
			// 
			// label_version
			// 
			this.label_version.AutoSize = true;
			this.label_version.Location = new System.Drawing.Point(12, 121);
			this.label_version.Name = "label_version";
			this.label_version.Size = new System.Drawing.Size(68, 12);
			this.label_version.TabIndex = 5;
			this.label_version.Text = "Version 1.10";
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(225, 116);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 4;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// pictureBox_logo
			// 
			this.pictureBox_logo.Location = new System.Drawing.Point(2, 12);
			this.pictureBox_logo.Name = "pictureBox_logo";
			this.pictureBox_logo.Size = new System.Drawing.Size(309, 88);
			this.pictureBox_logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox_logo.TabIndex = 3;
			this.pictureBox_logo.TabStop = false;
			// 
			// linkLabel_hp
			// 
			this.linkLabel_hp.AutoSize = true;
			this.linkLabel_hp.Location = new System.Drawing.Point(12, 103);
			this.linkLabel_hp.Name = "linkLabel_hp";
			this.linkLabel_hp.Size = new System.Drawing.Size(127, 12);
			this.linkLabel_hp.TabIndex = 7;
			this.linkLabel_hp.TabStop = true;
			this.linkLabel_hp.Text = "http://www.vendor.example/";
			this.linkLabel_hp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_hp_LinkClicked);
			// 
			// VersionInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(312, 150);
			this.Controls.Add(this.linkLabel_hp);
			this.Controls.Add(this.label_version);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.pictureBox_logo);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(328, 189);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 189);
			this.Name = "VersionInfo";
			this.ShowIcon = false;
			this.Text = "Trans Movie バージョン情報";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_logo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label_version;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.PictureBox pictureBox_logo;

		private void button_OK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void linkLabel_hp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(linkLabel_hp.Text);
		}

		private System.Windows.Forms.LinkLabel linkLabel_hp;
	}
}
