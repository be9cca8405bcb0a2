/*
 * Runs a full save of a 4-frame 8x6 movie with the mirror map loaded. It watches the progress
 * timer turn on and off, checks that parameter reading is disabled meanwhile, then decodes the
 * output and compares it with the input.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TransMovie.Tests
{
    public class SaveTests
    {
        [Fact]
        public void SaveWritesTheReshapedMovie()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                string input = t.MakeMovie("a.avi", 8, 6, 4);
                MovieTests.Open(t, input);
                ParamTests.Drop(t, t.WritePrm("mirror.prm", new[] { 8, 6, 8, 6, 8, 6 }, ParamTests.Mirror));
                t.Data.save_movie_file_name = Path.Combine(t.Dir, "out.avi");
                EventProc.getInstance().SendMessage((int)EventProc.MSG_ID.SAVE, 0, 0);
                Timer progress = t.Get<Timer>("timer_progress_bar");
                Assert.True(TestHelper.Pump(() => progress.Enabled));
                Assert.False(t.Get<Button>("button_prm_read").Enabled);
                Assert.True(TestHelper.Pump(() => !progress.Enabled));
                Assert.True(t.Get<Button>("button_prm_read").Enabled);

                byte[] output = TestHelper.Decode(t.Data.save_movie_file_name);
                Assert.Equal(TestHelper.Decode(input).Length, output.Length);
                // 先頭フレームは左右反転
                for (int x = 0; x < 8; x++)
                    Assert.Equal(TestHelper.Pixel(7 - x, 2, 0), new[] { output[(2 * 8 + x) * 3], output[(2 * 8 + x) * 3 + 1], output[(2 * 8 + x) * 3 + 2] });
            }
        }
    }
}
