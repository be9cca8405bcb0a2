using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TransMovie.Tests
{
    public class MovieTests
    {
        // 動画を開いて先頭フレームの表示を待つ
        internal static void Open(TestHelper t, string path)
        {
            t.Data.capture_bmp = null;
            t.Get<PictureBox>("pictureBox").Image = null;
            t.Call("OpenMovieFile", path);
            TestHelper.Pump(() => t.Get<PictureBox>("pictureBox").Image != null || t.Messages.Count > 0);
        }

        [Fact]
        public void OpenShowsTheFirstFrame()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                Open(t, t.MakeMovie("a.avi", 8, 6, 3));
                Assert.Equal(new Size(8, 6), t.Data.capture_bmp.Size);
                Assert.Equal(8, t.Data.movie_width);
                byte[] p = TestHelper.Pixel(5, 4, 0);
                Assert.Equal(Color.FromArgb(p[2], p[1], p[0]).ToArgb(), t.Data.capture_bmp.GetPixel(5, 4).ToArgb());
                Assert.True(t.Get<Button>("button_play").Enabled);
            }
        }

        [Fact]
        public void PlayRunsToTheEndAndStops()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                Open(t, t.MakeMovie("a.avi", 8, 6, 5));
                t.Call("button_play_Click", null, EventArgs.Empty);
                Assert.True(TestHelper.Pump(() => t.Data.play_state == (int)Data.PLAY_STATE.START));
                Assert.True(TestHelper.Pump(() => t.Get<TrackBar>("trackBar_play").Value > 0));
                Assert.True(TestHelper.Pump(() => t.Data.play_state == (int)Data.PLAY_STATE.STOP));
                Assert.Equal(0, t.Get<TrackBar>("trackBar_play").Value);
            }
        }

        [Fact]
        public void CaptureSavesTheShownFrame()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                Open(t, t.MakeMovie("a.avi", 8, 6, 2));
                t.Data.save_image_file_name = Path.Combine(t.Dir, "shot.bmp");
                Assert.True(DirectShowIF.getInstance().SnapShot());
                using (Bitmap shot = new Bitmap(t.Data.save_image_file_name))
                {
                    for (int y = 0; y < 6; y++)
                        for (int x = 0; x < 8; x++)
                            Assert.Equal(t.Data.capture_bmp.GetPixel(x, y).ToArgb(), shot.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Fact]
        public void UnplayableFileAndCaptureWithoutMovie()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                string bad = Path.Combine(t.Dir, "text.avi");
                File.WriteAllText(bad, "not a movie");
                Open(t, bad);
                Assert.Equal(new[] { "このファイルは再生できません。" }, t.Messages);
                Assert.False(t.Get<Button>("button_play").Enabled);
                Assert.Equal(0, t.Data.movie_width);
                Assert.False(DirectShowIF.getInstance().SnapShot());
            }
        }
    }
}
