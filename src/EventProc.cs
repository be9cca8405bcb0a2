using System;

namespace TransMovie
{
    /// <summary>
    /// メインフォームからの指示を動画処理へ渡し、結果をメインフォームへ通知する
    /// </summary>
    public class EventProc
    {
        // 指示
        public enum MSG_ID
        {
            CHANGE_PICTURE_BOX_SIZE,
            PLAY,
            PAUSE,
            RESTART,
            STOP,
            DO_SEEKBAR,
            PROGRESS,
            SCROLL_SEEKBAR,
            SAVE_END,
            CAPTURE,
            SAVE
        }

        private static EventProc instance;
        private Data data;
        private DirectShowIF dsi;

        //
        // 初期化
        //
        private EventProc()
        {
            data = Data.getInstance();
            dsi = DirectShowIF.getInstance();
        }

        //
        // インスタンス取得
        //
        public static EventProc getInstance()
        {
            if (instance == null)
            {
                instance = new EventProc();
            }
            return instance;
        }

        //
        // 指示の実行（呼び出し元のスレッドで処理する）
        //
        public void SendMessage(int msg, int wParam, int lParam)
        {
            int err;

            switch ((MSG_ID)msg)
            {
                case MSG_ID.CAPTURE:
                    PostMessage(data.capture_msg, dsi.OpenMovie());
                    break;
                case MSG_ID.PLAY:
                    dsi.Play();
                    PostMessage(data.play_msg, 0);
                    break;
                case MSG_ID.PAUSE:
                    dsi.Pause();
                    PostMessage(data.pause_msg, 0);
                    break;
                case MSG_ID.RESTART:
                    dsi.Restart();
                    PostMessage(data.replay_msg, 0);
                    break;
                case MSG_ID.STOP:
                    // 再生していなければ何もしない
                    if (dsi.Stop())
                    {
                        PostMessage(data.stop_msg, 0);
                    }
                    break;
                case MSG_ID.DO_SEEKBAR:
                    PostMessage(data.preview_timer_msg, dsi.GetPlayPosition());
                    break;
                case MSG_ID.SCROLL_SEEKBAR:
                    dsi.Seek(wParam);
                    break;
                case MSG_ID.CHANGE_PICTURE_BOX_SIZE:
                    dsi.Repaint();
                    break;
                case MSG_ID.SAVE:
                    dsi.StartSave();
                    PostMessage(data.save_msg, 0);
                    break;
                case MSG_ID.PROGRESS:
                    PostMessage(data.preview_timer_msg, dsi.GetSavePosition());
                    // 書き込み終了の通知は一度だけ
                    if (dsi.CheckSaveEnd(out err))
                    {
                        PostMessage(data.save_timer_msg, err);
                    }
                    break;
                case MSG_ID.SAVE_END:
                    dsi.EndSave();
                    break;
            }

            return;
        }

        //
        // メインフォームへの通知
        //
        private void PostMessage(uint msg, int wParam)
        {
            User32.PostMessage(data.main_form_hwnd, msg, (IntPtr)wParam, IntPtr.Zero);
            return;
        }
    }
}
