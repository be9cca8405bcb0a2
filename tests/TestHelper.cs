// テスト用の補助: フォームの起動とメッセージ処理、ダイアログの自動クローズ、テスト動画と変形パラメータの作成
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TransMovie.Tests
{
    public sealed class TestHelper : IDisposable
    {
        /// <summary>
        /// Binding flags for the form's private instance members, used by Call, Get and
        /// CloseDialogs.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private const string RegistryKeyName = @"Software\TransMovie";

        public readonly MainForm Form;
        public readonly Data Data = Data.getInstance();
        public readonly List<string> Messages = new List<string>();   // 閉じたダイアログの本文
        /// <summary>
        /// A new directory per helper, so files from different tests do not mix and Dispose can
        /// delete it whole.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "transmovie-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Ticks every 50 ms on the UI thread, also inside modal dialog loops, so dialogs shown
        /// during startup or a test get closed.
        /// </summary>
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
        private readonly object[] savedLicence;

        // trialStart: 試用開始日 (null なら試用なし)。ライセンス状態はテスト後に元へ戻す
        public TestHelper(DateTime? trialStart)
        {
            Directory.CreateDirectory(Dir);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
            {
                // Saved before SetLicence overwrites them; a value that was missing is saved as
                // null and deleted again on restore.
                savedLicence = new object[] { key.GetValue("TrialStart"), key.GetValue("LicenseKey") };
            }
            SetLicence(trialStart == null ? null : trialStart.Value.ToString("yyyy-MM-dd"), null);
            closer.Interval = 50;
            closer.Tick += delegate { CloseDialogs(); };
            // Started before the form is built, so dialogs shown while the form is constructed or
            // shown are closed instead of waiting for input.
            closer.Start();
            Form = new MainForm();
            Form.Show();
            // The condition is never true, so this always processes messages for the full 300 ms
            // of startup.
            Pump(() => false, 300);
        }

        public static void SetLicence(string trialStart, string licenseKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
            {
                string[] names = { "TrialStart", "LicenseKey" };
                string[] values = { trialStart, licenseKey };
                for (int i = 0; i < names.Length; i++)
                {
                    if (values[i] == null) key.DeleteValue(names[i], false);
                    else key.SetValue(names[i], values[i]);
                }
                key.Flush();
            }
        }

        public object Call(string method, params object[] args)
        {
            // Invokes a private instance method of the form and returns its boxed result, which
            // the tests compare with int codes.
            return typeof(MainForm).GetMethod(method, Private).Invoke(Form, args);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(MainForm).GetField(field, Private).GetValue(Form);
        }

        // メッセージを処理しながら条件を待つ
        public static bool Pump(Func<bool> until, int timeoutMs = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Checks the condition after each DoEvents and returns false once the timeout, 15 s by
            // default, passes without it becoming true.
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                if (until()) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        // メッセージボックスとダイアログを閉じて本文を記録する
        private void CloseDialogs()
        {
            // ToList takes a snapshot, since closing forms changes OpenForms during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is MainForm || !f.Visible) continue;
                FieldInfo text = f.GetType().GetField("msgbox_text", Private);
                // Forms with a private msgbox_text field record that text; other dialogs record
                // their caption.
                Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                f.Close();
            }
        }

        public void Dispose()
        {
            // Stops the closer, closes and disposes the form, and lets pending messages run before
            // restoring the registry values and deleting the directory.
            closer.Stop();
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
            SetLicence((string)savedLicence[0], (string)savedLicence[1]);
            Directory.Delete(Dir, true);
        }

        // テスト動画の画素 (b, g, r)
        public static byte[] Pixel(int x, int y, int frame)
        {
            // Each channel follows one coordinate, so every test pixel can be predicted; for
            // example, Pixel(7, 2, 0) is 220, 90, 10.
            return new byte[] { (byte)(30 * x + 10), (byte)(40 * y + 10), (byte)(50 * frame + 10) };
        }

        // 非圧縮AVIのテスト動画を ffmpeg で作る
        public string MakeMovie(string name, int width, int height, int frames)
        {
            string path = Path.Combine(Dir, name);
            // Raw bgr24 frames are piped into stdin at 10 fps and stored with the rawvideo codec,
            // so decoding gives back the bytes of Pixel.
            Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f rawvideo -pix_fmt bgr24 -s " + width + "x" + height
                + " -r 10 -i - -c:v rawvideo -pix_fmt bgr24 \"" + path + "\"") { UseShellExecute = false, RedirectStandardInput = true });
            for (int f = 0; f < frames; f++)
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        p.StandardInput.BaseStream.Write(Pixel(x, y, f), 0, 3);
            // Closing stdin ends the input so the process can finish writing the file.
            p.StandardInput.Close();
            p.WaitForExit();
            return path;
        }

        // 動画の全フレームを bgr24 で読む
        public static byte[] Decode(string path)
        {
            Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -i \"" + path + "\" -f rawvideo -pix_fmt bgr24 -")
                { UseShellExecute = false, RedirectStandardOutput = true });
            MemoryStream ms = new MemoryStream();
            // Stdout is read to the end before WaitForExit, so the process is not left blocked on
            // a full pipe.
            p.StandardOutput.BaseStream.CopyTo(ms);
            p.WaitForExit();
            return ms.ToArray();
        }

        // 変形パラメータファイルを書く (map: 割付先 → 入力座標)
        public string WritePrm(string name, int[] sizes, Func<int, int, float[]> map)
        {
            string path = Path.Combine(Dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Six header ints, then sizes[5] rows of sizes[4] points, each written row by row
                // as the floats that map returns.
                foreach (int s in sizes) w.Write(s);
                for (int y = 0; y < sizes[5]; y++)
                    for (int x = 0; x < sizes[4]; x++)
                        foreach (float v in map(x, y)) w.Write(v);
            }
            return path;
        }
    }
}
