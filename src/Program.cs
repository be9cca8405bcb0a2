using System;
using System.Windows.Forms;

namespace TransMovie
{
    static class Program
    {
        //
        // アプリケーションのエントリポイント
        //
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
            return;
        }
    }
}
