// スタブ: user32.dll の PostMessage の代わり（Mono には user32 がないため）。
// hWnd のコントロールのUIスレッドで、そのコントロールの WndProc にメッセージを渡す。
using System;
using System.Reflection;
using System.Windows.Forms;

namespace TransMovie
{
    public static class User32
    {
        private static MethodInfo wnd_proc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        //
        // メッセージを送り先のキューに置いてすぐに戻る
        //
        public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || control.IsDisposed)
            {
                return false;
            }
            Message m = Message.Create(hWnd, (int)msg, wParam, lParam);
            control.BeginInvoke((MethodInvoker)delegate { wnd_proc.Invoke(control, new object[] { m }); });
            return true;
        }
    }
}
