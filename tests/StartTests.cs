/*
 * Starts the form under three registry licence states and checks which controls are usable and
 * which dialogs appeared. It then calls Protect.CheckRegistory directly to check its return codes.
 * Each TestHelper writes the trial start date before the form is built and restores the old values
 * when disposed.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace TransMovie.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFollowsTheLicence()
        {
            // 試用期間中: 使える状態で開く
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                Assert.True(t.Form.Visible);
                Assert.True(t.Get<ToolStripMenuItem>("fileToolStripMenuItem").Enabled);
                Assert.True(t.Get<Button>("button_prm_read").Enabled);
                Assert.Empty(t.Messages);
            }
            // ライセンスなし: メッセージの後、操作できない状態で開く
            using (TestHelper t = new TestHelper(null))
            {
                Assert.True(t.Form.Visible);
                Assert.False(t.Get<ToolStripMenuItem>("fileToolStripMenuItem").Enabled);
                Assert.False(t.Get<GroupBox>("groupBox_preview").Enabled);
                Assert.Equal(new[] { "ライセンスが見つかりません。機能は使用できません。" }, t.Messages);
            }
            // 試用期間終了: ライセンス登録ダイアログを閉じても終了したままなら閉じる
            using (TestHelper t = new TestHelper(DateTime.Today.AddDays(-31)))
            {
                // The form ends up hidden, and Contains matches a recorded dialog whose text is
                // exactly the registration title.
                Assert.False(t.Form.Visible);
                Assert.Contains("ライセンス登録", t.Messages);
            }
        }

        [Fact]
        public void LicenceBranches()
        {
            using (TestHelper t = new TestHelper(DateTime.Today.AddDays(-30)))
            {
                Protect p = Protect.getInstance();
                // A trial started 30 days ago still returns 1, while 31 days ago returns 0.
                Assert.Equal(1, p.CheckRegistory(false));
                // 試用期間終了、読めない日付、未来の日付
                foreach (string start in new[] { DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd"), "never", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") })
                {
                    TestHelper.SetLicence(start, null);
                    Assert.Equal(0, p.CheckRegistory(false));
                }
                // 登録されたキーもサーバーが拒否すれば未登録
                TestHelper.SetLicence(null, "ABCD-1234");
                // With no trial date and only a key set, the result is -2.
                Assert.Equal(-2, p.CheckRegistory(false));
            }
        }
    }
}
