/*
 * Checks that transform parameter files load correctly and that the pixel reshaping they drive
 * works. Files come from TestHelper.WritePrm and reach the form in one of two ways: dropped
 * through its private drag-and-drop handler, or passed straight to the private ReadTVParam. The
 * tests check return codes, the dialogs raised and the state left in the shared Data instance. The
 * reshaping test skips the form, fills Data's map fields by hand and calls DirectShowIF.TransFrame
 * in its three modes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TransMovie.Tests
{
    public class ParamTests
    {
        /// <summary>
        /// Sends map point (x, y) to input (7 - x, y), a left-right flip of an 8-pixel-wide frame;
        /// for example, map x 0 reads input x 7.
        /// </summary>
        internal static readonly Func<int, int, float[]> Mirror = (x, y) => new float[] { 7 - x, y };

        // ファイルをフォームへドロップする
        internal static void Drop(TestHelper t, string path)
        {
            // Wraps the one path in the file-drop format, then raises the event by invoking the
            // private handler through reflection rather than by a real drag.
            DataObject files = new DataObject(DataFormats.FileDrop, new[] { path });
            t.Call("MainForm_DragDrop", t.Form, new DragEventArgs(files, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        [Fact]
        public void DroppedParameterFileIsRead()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                MovieTests.Open(t, t.MakeMovie("a.avi", 8, 6, 2));
                Drop(t, t.WritePrm("mirror.prm", new[] { 8, 6, 8, 6, 8, 6 }, Mirror));
                Assert.Equal("mirror.prm", t.Get<Label>("label_transData").Text);
                Assert.Equal(8, t.Data.trans_width);
                Assert.True(t.Get<Button>("button_save").Enabled);
                Assert.Empty(t.Messages);
            }
        }

        [Fact]
        public void ReadTVParamReturnValues()
        {
            using (TestHelper t = new TestHelper(DateTime.Today))
            {
                Func<int, int, float[]> same = (x, y) => new float[] { x, y };
                string shortFile = Path.Combine(t.Dir, "short.prm");
                File.WriteAllBytes(shortFile, new byte[10]);
                string longFile = t.WritePrm("long.prm", new[] { 8, 6, 8, 6, 4, 3 }, same);
                File.AppendAllText(longFile, "x");
                // A 10-byte file is shorter than the 24-byte six-int header, and the long file has
                // one byte past its header plus 4x3 map points of two floats each. Both, a zero
                // map width and a missing file all give -1 without a dialog.
                Assert.Equal(-1, t.Call("ReadTVParam", shortFile));
                Assert.Equal(-1, t.Call("ReadTVParam", longFile));
                Assert.Equal(-1, t.Call("ReadTVParam", t.WritePrm("zero.prm", new[] { 8, 6, 8, 6, 0, 3 }, same)));
                Assert.Equal(-1, t.Call("ReadTVParam", Path.Combine(t.Dir, "none.prm")));
                Assert.Empty(t.Messages);
                // Unlike -1, codes -2 and -3 raise dialogs: input 8x6 against output 4x3, then a
                // 4x4 map against 4x3 sizes.
                Assert.Equal(-2, t.Call("ReadTVParam", t.WritePrm("inout.prm", new[] { 8, 6, 4, 3, 4, 3 }, same)));
                Assert.Equal(-3, t.Call("ReadTVParam", t.WritePrm("map.prm", new[] { 4, 3, 4, 3, 4, 4 }, same)));
                Assert.Equal(new[] { "変形パラメータの入出力サイズが異なります。", "変形パラメータの割付サイズが入出力サイズより大きいです。" }, t.Messages);
                Assert.Equal(0, t.Call("ReadTVParam", t.WritePrm("ok.prm", new[] { 8, 6, 8, 6, 4, 3 }, same)));
            }
        }

        [Fact]
        public void ReshapingRules()
        {
            Data data = Data.getInstance();
            // 3x2 の入力、割付 2x2: 整数位置、x の半画素、入力の外、y の半画素
            data.trans_width = 3;
            data.trans_height = 2;
            data.trans_map_width = 2;
            data.trans_map_height = 2;
            // Four (x, y) input points, one per map pixel in row order.
            data.trans_map = new float[] { 2, 1, 0.5f, 0, -1, 0, 1, 0.5f };
            byte[] src = new byte[3 * 2 * 3];
            // Each byte is 10 times its index, so input pixel (2, 1) starts at byte 15 and reads
            // 150, 160, 170.
            for (int i = 0; i < src.Length; i++) src[i] = (byte)(10 * i);
            DirectShowIF dsi = DirectShowIF.getInstance();

            byte[] nearest = dsi.TransFrame(src, 1);
            byte[] bilinear = dsi.TransFrame(src, 2);
            // Mode 0 returns the same array untouched.
            Assert.Same(src, dsi.TransFrame(src, 0));
            // (0,0) ← (2,1)
            Assert.Equal(new byte[] { 150, 160, 170 }, Sub(nearest, 0, 0));
            Assert.Equal(new byte[] { 150, 160, 170 }, Sub(bilinear, 0, 0));
            // (1,0) ← (0.5,0): 最近傍は (1,0)、補間は (0,0) と (1,0) の平均
            Assert.Equal(new byte[] { 30, 40, 50 }, Sub(nearest, 1, 0));
            Assert.Equal(new byte[] { 15, 25, 35 }, Sub(bilinear, 1, 0));
            // (0,1) ← 入力の外: 黒
            Assert.Equal(new byte[3], Sub(nearest, 0, 1));
            Assert.Equal(new byte[3], Sub(bilinear, 0, 1));
            // (1,1) ← (1,0.5): 補間は (1,0) と (1,1) の平均
            Assert.Equal(new byte[] { 75, 85, 95 }, Sub(bilinear, 1, 1));
            // 割付の外 (2,0): 黒
            Assert.Equal(new byte[3], Sub(nearest, 2, 0));
            Assert.Equal(new byte[3], Sub(bilinear, 2, 1));
        }

        /// <summary>
        /// Copies the three bytes of pixel (x, y) from a frame with a row stride of 3 pixels, the
        /// width set in ReshapingRules.
        /// </summary>
        private static byte[] Sub(byte[] frame, int x, int y)
        {
            byte[] p = new byte[3];
            Array.Copy(frame, (y * 3 + x) * 3, p, 0, 3);
            return p;
        }
    }
}
