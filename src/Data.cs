using System;
using System.Drawing;

namespace TransMovie
{
    /// <summary>
    /// 画面・イベント処理・動画処理で共有するデータ
    /// </summary>
    public class Data
    {
        // 再生状態
        public enum PLAY_STATE
        {
            STOP,
            START,
            PAUSE
        }

        private static Data instance;

        // メインフォームへのメッセージ (WM_APP 以降)
        private const uint WM_APP = 0x8000;
        public uint play_msg = WM_APP + 1;          // 再生開始
        public uint replay_msg = WM_APP + 2;        // 再生再開
        public uint pause_msg = WM_APP + 3;         // 一時停止
        public uint stop_msg = WM_APP + 4;          // 停止
        public uint capture_msg = WM_APP + 5;       // 動画読込 (WParam 0:正常 0以外:再生不可)
        public uint preview_timer_msg = WM_APP + 6; // 再生位置 (WParam 0～1000)
        public uint save_msg = WM_APP + 7;          // 保存開始
        public uint save_timer_msg = WM_APP + 8;    // 保存終了 (WParam 0:正常 0以外:エラー)

        public IntPtr main_form_hwnd;               // メインフォームのhwnd
        public Rectangle picture_box_rect;          // ピクチャボックスの座標
        public Bitmap capture_bmp;                  // 表示中のフレーム

        public int play_state = (int)PLAY_STATE.STOP;
        public int trans_play_type;                 // 再生の変形方法 (0:なし 1:変形 2:変形＋補間)
        public int trans_save_type;                 // 保存の変形方法 (1:変形 2:変形＋補間)
        public bool change_trans_type;              // 再生の変形方法の変更あり
        public bool save_enable;                    // 保存可能

        // 動画
        public string open_movie_file_name = "";
        public string open_movie_file_ex = "";
        public int movie_width;
        public int movie_height;
        public string save_image_file_name = "";    // 画面キャプチャの出力先
        public string save_movie_file_name = "";    // 変換データの出力先

        // 変形パラメータ
        public char[] tv_parameter_name = new char[0];
        public int trans_width;                     // 入力サイズ
        public int trans_height;
        public int trans_map_width;                 // 割付サイズ
        public int trans_map_height;
        public float[] trans_map;                   // 割付先ごとの入力座標 (x, y)

        private Bitmap[] button_bmp;                // 0:停止 1:再生 2:一時停止 3:ロゴ

        //
        // 初期化
        //
        private Data()
        {
            // 画像は空のプレースホルダ
            button_bmp = new Bitmap[] { new Bitmap(32, 32), new Bitmap(32, 32), new Bitmap(32, 32), new Bitmap(300, 80) };
        }

        //
        // インスタンス取得
        //
        public static Data getInstance()
        {
            if (instance == null)
            {
                instance = new Data();
            }
            return instance;
        }

        //
        // ボタン画像取得
        //
        public Bitmap getButtonBitmap(int no)
        {
            return button_bmp[no];
        }
    }
}
