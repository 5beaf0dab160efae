/*
 * Modal window for checking, previewing and editing one audio file before it is stored under a
 * memory number. The constructor analyses the file through the shared EditAudioViewModel and sets
 * FileErr on failure. It also hooks play start and stop callbacks so the view model can relabel
 * the play button. The public fields edit, processing, SaveName, FileErr and AlreadyDisp hold the
 * outcome once the window closes. Save either reuses the original path or writes a new file
 * through FileSave, and Open swaps in another file and resets that state. JavFileFlg and the
 * JAV-conversion checkbox decide which editing controls are enabled.
 */
using DTDR_Next.vm;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Media;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// Interaction logic for editaudio.xaml
    /// </summary>
    public partial class EditAudio : Window
    {
        /// <summary>
        /// ViewModelオブジェクト
        /// </summary>
        private EditAudioViewModel _EditVM;
        /// <summary>
        /// Both view models are shared Instance objects, so their state outlives this window.
        /// </summary>
        private MainViewModel _MainVM;

        /// <summary>
        /// 音源再生編集用一時ファイルパス
        /// </summary>
        public string FileName = System.IO.Path.GetTempPath() + "temp.wav";

        /// <summary>
        /// ファイルエラー時にメッセージ表示フラグ
        /// </summary>
        public bool FileErr;
        
        /// <summary>
        /// PA-ZSメモリ書き込み有無
        /// 初期値：-1 データ変更なし
        ///         0 再生及び編集方法変更
        ///         1 再生及び編集方法を初期値に戻した
        /// </summary>
        public int edit = -1;
        /// <summary>
        /// メモリエラー表示有無
        /// </summary>
        public bool AlreadyDisp = false;

        /// <summary>
        /// True when the window was opened on an already registered file; such files skip the hash
        /// check. Open sets it back to false.
        /// </summary>
        private bool _RegistFile = false;

        /// <summary>
        /// セットしたファイル番号
        /// </summary>
        private int SetFileNo = 0;
        // 初期は0で、編集後のみ1とする
        public int processing = 0;

        /// <summary>
        /// Stays null unless Save ran, because the constructor and Open both reset it and Close
        /// leaves it untouched.
        /// </summary>
        public string SaveName = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">ファイル名（フルパス）</param>
        /// <param name="name">ファイル名（拡張子含む）</param>
        /// <param name="no">メモリ番号</param>
        /// <param name="dispName">ニックネーム</param>
        /// <param name="registeredFile">登録済みファイルかどうか</param>
        public EditAudio(string path, string name, int no, string dispName = "", bool registeredFile = false)
        {
            InitializeComponent();

            this._RegistFile = registeredFile;
            this.FileErr = false;

            _MainVM = MainViewModel.Instance;
            _EditVM = EditAudioViewModel.Instance;

            // The view model is shared, so its combo settings are reinitialised for each new
            // window before it becomes the DataContext.
            _EditVM.initComboParam();

            this.DataContext = _EditVM;

            InfoName.Text = name;
            if (this._RegistFile == false)
            {
                // Only unregistered files get the hash check. Unlike Open, AnalyzeAudio below
                // still runs after a failed hash check.
                if (_EditVM.hashCheck(path) == -1)
                {
                    FileErr = true;
                }
            }
            // AnalyzeAudioの戻り値をチェックし、問題なければ
            if (_EditVM.AnalyzeAudio(path, this._RegistFile) == -1)
            {
                FileErr = true;
            }

            TBName.Text = dispName;
            // The memory number is zero-padded to three digits: 7 becomes "007", 123 stays "123".
            TBNo.Text = no.ToString("000");

            SetFileNo = no;

            this.processing = 0;
            this.SaveName = null;

            // コールバック・アクションにランタイムで処理
            _EditVM.ViewsideAvtionPlayStop = new Action(this.SetPlayStop);
            // These actions point at this window, so the view model updates the button of
            // whichever window set them last.
            _EditVM.ViewsideAvtionPlayStart = new Action(this.SetPlayStart);

            // Both enable checks read JavFileFlg, which is set during analysis, so they must come
            // after AnalyzeAudio.
            ChangeEnabledAudioEditArea();
            ChangeEnabledConvJavCheckbox();
        }

        /// <summary>
        /// ニックネームを返す
        /// </summary>
        /// <returns></returns>
        public string GetNickName()
        {
            return TBName.Text;
        }
        
        /// <summary>
        /// 時間を返す（文字列）
        /// </summary>
        /// <returns></returns>
        public string GetTimeStr()
        {
            return _EditVM.FileTime;
        }

        /// <summary>
        /// 時間を返す（分）
        /// </summary>
        /// <returns></returns>
        public int GetTimeMin()
        {
            return _EditVM.FileMin;
        }

        /// <summary>
        /// 時間を返す（秒）
        /// </summary>
        /// <returns></returns>
        public int GetTimeSec()
        {
            return _EditVM.FileSec;
        }

        /// <summary>
        /// チャンネル数を返す
        /// </summary>
        /// <returns></returns>
        public string GetChannel()
        {
            return _EditVM.FileChannel;
        }


        /// <summary>
        /// 保存ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            edit = 0;
            _EditVM.PlayStop();

            // The original path is reused only when nothing was edited, the file was already
            // registered and no JAV conversion is requested. For example, an edited file, a newly
            // opened file or a ticked conversion box all go through FileSave under SetFileNo.
            if (this.processing == 0 && _RegistFile
                && (_EditVM.IsConvToJav == false))
            {
                this.SaveName = _EditVM.GetOrigPath();
            }
            else
            {
                // 保存
                this.SaveName = _EditVM.FileSave(SetFileNo, false);
            }

            this.Close();
        }

        /// <summary>
        /// 閉じるボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            _EditVM.PlayStop();
            
            // Confirmation is asked only when edit is not -1, which means FileEdit has run. If the
            // answer is no, the window stays open and edit keeps its value.
            if (edit != -1)
            {
                // 確認画面の表示
                MessageWindow ans = new MessageWindow("確認", "保存せずに閉じます。\nよろしいですか？", (int)MESSAGE_BOX_TYPE.YES_NO);
                ans.Owner = _MainVM.MainOwner;

                ans.ShowDialog();

                // OKボタンが押された場合だけ処理を行う
                if (ans.Result == true)
                {
                    // edit値を戻す
                    edit = -1;

                    // edit is reset to -1 before closing, so a discarded edit reads as "no data
                    // change".
                    Close();
                }
            }

            else
            {
                // edit値を戻す
                edit = -1;
                Close();
            }
        }

        /// <summary>
        /// JAV sources are rejected before any edit. Otherwise FileEdit receives processing (0
        /// before the first edit, 1 after), and its return value becomes edit.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            // JAVファイルは加工できないのでメッセージ
            if (_EditVM.JavFileFlg == true)
            {
                var resultMsg = new MessageWindow("エラー", "JAVファイルは加工できません。", (int)MESSAGE_BOX_TYPE.OK);
                resultMsg.Owner = _MainVM.MainOwner;

                resultMsg.ShowDialog();

                return;
            }
            
            // ファイル編集（編集後、一時ファイルを再生）
            edit = _EditVM.FileEdit(processing);

            // 編集済み
            processing = 1;
        }

        /// <summary>
        /// Stops playback once the window has closed, whatever closed it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _EditVM.PlayStop();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            _EditVM.PlayStop();

            // 「開く」ボタン押下時（別の音源読み込み）
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                // フィルタ指定
                dialog.Filter = "音源ファイル(*.wav;*.mp3;*.jav)|*.wav;*.mp3;*.jav";
                // ダイアログタイトル
                dialog.Title = "音源の追加";

                // ファイルの存在チェック
                dialog.CheckFileExists = true;
                // Both checks make the dialog refuse names that do not exist, so FileName points
                // at an existing file when OK is returned.
                dialog.CheckPathExists = true;

                // ダイアログ表示
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A newly chosen file always counts as unregistered, so it always goes through
                    // the hash check.
                    this._RegistFile = false;
                    this.FileErr = false;

                    InfoName.Text = dialog.SafeFileName;

                    // The else-if means that a failed hash check skips AnalyzeAudio entirely.
                    if(_EditVM.hashCheck(dialog.FileName) == -1)
                    {
                        this.FileErr = true;
                    }

                    // AnalyzeAudioの戻り値をチェックし、問題なければ
                    else if (_EditVM.AnalyzeAudio(dialog.FileName, this._RegistFile) == -1)
                    {
                        this.FileErr = true;
                    }
                        
                    // 音源ファイル名のファイル名に基づいて文字数制限処理付きでニックネームを置き換え
                    string SetNickName = utl.CharacterCode.CheckMojiRemoveFobid(System.IO.Path.GetFileNameWithoutExtension(dialog.FileName));
                    SetNickName = utl.CharacterCode.CheckMojiLength(SetNickName, 24);
                    TBName.Text = SetNickName;
                    
                    // Clears edit, save and processing state left over from the previous file.
                    this.edit = -1;
                    this.processing = 0;
                    this.SaveName = null;
                        
                    // Setting IsChecked to false raises the Unchecked event if the box was
                    // checked, and that handler clears IsConvToJav.
                    this.ConvJavCheckbox.IsChecked = false;
                    if (FileErr == true)
                    {
                        // Records that the error message has already been shown in this window.
                        this.AlreadyDisp = true;

                        // エラー表示
                        var resultMsg = new MessageWindow("エラー", "このファイルは登録できません。", (int)MESSAGE_BOX_TYPE.OK);
                        resultMsg.Owner = _MainVM.MainOwner;

                        resultMsg.ShowDialog();

                        // ウィンドウを閉じる
                        Close();
                    }

                    // Nothing returns early after the error Close, so these still run on the
                    // closing window.
                    ChangeEnabledAudioEditArea();
                    ChangeEnabledConvJavCheckbox();
                }
            }

        }
        /// <summary>
        /// JAV変換するチェックが変更された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Ticking conversion disables the editing UI at once.
            _EditVM.IsConvToJav = true;
            ChangeEnabledAudioEditArea();

        }

        /// <summary>
        /// JAV変換するチェックが変更された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _EditVM.IsConvToJav = false;
            ChangeEnabledAudioEditArea();
        }

        /// <summary>
        /// The editing grid and its button are enabled only when the source is not JAV and no JAV
        /// conversion is requested.
        /// </summary>
        private void ChangeEnabledAudioEditArea()
        {
            // jav変換選択時や、JAV音源ファイル選択時、
            //「音源再生編集用UI」は無効にする
            if (_EditVM.JavFileFlg == true || _EditVM.IsConvToJav == true)
            {
                this.AudioEditGrid.IsEnabled = false;
                this.DoEditButton.IsEnabled = false;
            }
            else
            {
                this.AudioEditGrid.IsEnabled = true;
                this.DoEditButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// A JAV source cannot be converted to JAV again, so the checkbox is usable only for other
        /// formats.
        /// </summary>
        private void ChangeEnabledConvJavCheckbox()
        {
            // JAV音源が選択時は、「JAV変換」チェックボックスを使用不可にする
            if (_EditVM.JavFileFlg == true)
            {
                this.ConvJavCheckbox.IsEnabled = false;
            }
            else
            {
                this.ConvJavCheckbox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Idle label, shown when the view model reports that playback stopped.
        /// </summary>
        public void SetPlayStop()
        {
            this.PlayBtn.Content = "試聴";
        }

        /// <summary>
        /// Shown while playing, so the same button acts as stop.
        /// </summary>
        public void SetPlayStart()
        {
            this.PlayBtn.Content = "停止";
        }
    }
}
