using System;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TransMovie
{
    /// <summary>
    /// ライセンス認証とライセンス登録ダイアログ
    /// </summary>
    public class Protect : System.Windows.Forms.Form
    {
        // ダイアログメッセージ
        private static string license_title = "ライセンス";
        private static string license_not_found_msg = "ライセンスが見つかりません。機能は使用できません。";
        private static string trial_end_msg = "試用期間が終了しました。ライセンスを登録してください。";
        private static string license_key_error_msg = "ライセンスキーが正しくありません。";

        // ライセンス認証結果
        private const int LICENSE_NOT_FOUND = -2;
        private const int LICENSE_TRIAL_END = 0;
        private const int LICENSE_TRIAL = 1;
        private const int LICENSE_REGISTRATION_OK = 2;
        private const int TRIAL_DAYS = 30;

        private const string registry_key = @"Software\TransMovie";

        private static Protect instance;

        private System.Windows.Forms.Label label_key;
        private System.Windows.Forms.TextBox textBox_key;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_cancel;

        //
        // 初期化
        //
        private Protect()
        {
            this.label_key = new System.Windows.Forms.Label();
            this.textBox_key = new System.Windows.Forms.TextBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();

            this.label_key.AutoSize = true;
            this.label_key.Location = new System.Drawing.Point(12, 15);
            this.label_key.Text = "ライセンスキー";
            this.textBox_key.Location = new System.Drawing.Point(12, 35);
            this.textBox_key.Size = new System.Drawing.Size(288, 19);
            this.button_OK.Location = new System.Drawing.Point(144, 68);
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            this.button_cancel.DialogResult = DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(225, 68);
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.Text = "キャンセル";

            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(312, 103);
            this.Controls.Add(this.label_key);
            this.Controls.Add(this.textBox_key);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ライセンス登録";
        }

        //
        // インスタンス取得
        //
        public static Protect getInstance()
        {
            if (instance == null)
            {
                instance = new Protect();
            }
            return instance;
        }

        //
        // レジストリのライセンス確認 (-2:なし 0:試用期間終了 1:試用期間中 2:登録済み)
        //
        public int CheckRegistory(bool fMsg)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registry_key))
            {
                string license = key == null ? null : key.GetValue("LicenseKey") as string;
                string trial = key == null ? null : key.GetValue("TrialStart") as string;

                // 登録済みのキーはライセンスサーバーで確認
                if (license != null && LicenseServer.Authenticate(license))
                {
                    return LICENSE_REGISTRATION_OK;
                }
                if (trial == null)
                {
                    if (fMsg) MessageBox.Show(license_not_found_msg, license_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return LICENSE_NOT_FOUND;
                }

                // 試用期間は開始日から30日
                DateTime start;
                if (DateTime.TryParse(trial, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                {
                    double days = (DateTime.Today - start.Date).TotalDays;
                    if (days >= 0 && days <= TRIAL_DAYS)
                    {
                        return LICENSE_TRIAL;
                    }
                }
                if (fMsg) MessageBox.Show(trial_end_msg, license_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return LICENSE_TRIAL_END;
            }
        }

        //
        // OK: ライセンスキーを認証して登録
        //
        private void button_OK_Click(object sender, EventArgs e)
        {
            if (!LicenseServer.Authenticate(textBox_key.Text))
            {
                // 認証エラーのときはダイアログを閉じない
                MessageBox.Show(license_key_error_msg, license_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registry_key))
            {
                key.SetValue("LicenseKey", textBox_key.Text);
            }
            this.DialogResult = DialogResult.OK;
            return;
        }
    }
}
