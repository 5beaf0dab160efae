using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using JKPILOG;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// AudioFile.xaml の相互作用ロジック (音素材の登録)
    /// </summary>
    public partial class AudioFile : UserControl, IOverlayDark
    {
        private MainViewModel _MainVM;
        private AudioFileViewModel _AudioVM;

        public AudioFile()
        {
            InitializeComponent();

            _MainVM = MainViewModel.Instance;
            _AudioVM = AudioFileViewModel.Instance;

            HomeBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;
        }

        /// <summary>
        /// 0 プリセット, 1 機器内, 2 SD (UsageState の list、TestPlay の type と同じ番号)
        /// </summary>
        private int Media
        {
            get { return PresetRBtn.IsChecked == true ? 0 : (InternalRBtn.IsChecked == true ? 1 : 2); }
        }

        /// <summary>
        /// 0 チャイム, 1 アナウンス, 2 BGM
        /// </summary>
        private int Kind
        {
            get { return ChimeRBtn.IsChecked == true ? 0 : (AnnounceRBtn.IsChecked == true ? 1 : 2); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _MainVM.ShownPageType = "REGIST_SOUND";
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);
            ShowList();
        }

        /// <summary>
        /// 選択中のリストを表示し、ListType (EditAudioViewModel.FileSave の保存先) を合わせる
        /// </summary>
        private void ShowList()
        {
            _AudioVM.ListType = Media * 3 + Kind + 1;
            AudioList.ItemsSource = _AudioVM.GetList(_AudioVM.ListType);
            // プリセット音は登録・削除できない
            RegistBtn.IsEnabled = Media != 0;
            DeleteBtn.IsEnabled = Media != 0;
        }

        private void List_Checked(object sender, RoutedEventArgs e)
        {
            // The radio buttons checked in the XAML raise this before the page is built.
            if (IsLoaded)
            {
                ShowList();
            }
        }

        private void ShowError(string msg)
        {
            MessageWindow wnd = new MessageWindow("エラー", msg, (int)MESSAGE_BOX_TYPE.OK);
            wnd.Owner = _MainVM.MainOwner;
            wnd.ShowDialog();
        }

        /// <summary>
        /// 登録: 選んだ音源を編集画面で確認・加工し、空いている番号に登録する
        /// </summary>
        private void RegistBtn_Click(object sender, RoutedEventArgs e)
        {
            // An import in between may have changed ListType.
            ShowList();
            int listType = _AudioVM.ListType;

            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "音源ファイル(*.wav;*.mp3;*.jav)|*.wav;*.mp3;*.jav";
                dialog.Title = "音源の追加";
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                int no = _AudioVM.GetFreeNumber(listType);
                string nickName = CharacterCode.CheckMojiRemoveFobid(Path.GetFileNameWithoutExtension(dialog.FileName));
                nickName = CharacterCode.CheckMojiLength(nickName, 24);

                EditAudio edit = new EditAudio(dialog.FileName, dialog.SafeFileName, no, nickName);
                edit.Owner = _MainVM.MainOwner;
                if (edit.FileErr)
                {
                    ShowError("このファイルは登録できません。");
                    return;
                }
                edit.ShowDialog();

                // SaveName stays null unless the editor was closed with Save.
                if (edit.SaveName != null)
                {
                    string name = CharacterCode.CheckMojiLength(CharacterCode.CheckMojiRemoveFobid(edit.GetNickName()), 24);
                    _AudioVM.RegistFile(listType, no, name, edit.GetChannel(), edit.GetTimeMin(), edit.GetTimeSec(), edit.SaveName);
                }
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            AudioFileList? item = AudioList.SelectedItem as AudioFileList;
            if (item == null)
            {
                return;
            }
            MessageWindow ans = new MessageWindow("確認", item.Number.ToString("000") + " " + item.Name + "\nを削除します。よろしいですか？", (int)MESSAGE_BOX_TYPE.YES_NO);
            ans.Owner = _MainVM.MainOwner;
            ans.ShowDialog();
            if (ans.Result == true)
            {
                _AudioVM.DeleteFile(_AudioVM.ListType, item);
            }
        }

        private void UsageBtn_Click(object sender, RoutedEventArgs e)
        {
            AudioFileList? item = AudioList.SelectedItem as AudioFileList;
            if (item == null)
            {
                return;
            }
            UsageState wnd = new UsageState(Media, Kind, item.Number);
            wnd.Owner = _MainVM.MainOwner;
            wnd.ShowDialog();
        }

        private void TestPlayBtn_Click(object sender, RoutedEventArgs e)
        {
            AudioFileList? item = AudioList.SelectedItem as AudioFileList;
            if (item == null)
            {
                return;
            }
            TestPlay wnd = new TestPlay(item, Media, Kind);
            wnd.Owner = _MainVM.MainOwner;
            wnd.ShowDialog();
        }

        /// <summary>
        /// ZS600B の音源フォルダをSDカードのリストへ取り込む
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            ImportAudio wnd = new ImportAudio();
            wnd.Owner = _MainVM.MainOwner;
            wnd.ShowDialog();
            ShowList();
        }

        /// <summary>
        /// 登録音データと音声ファイルをプロジェクトへ保存する
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await _AudioVM.SaveAudioManagementFile();
                _AudioVM.AudioFilePrjWrite();
            }
            catch (Exception ex)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                ShowError("保存できませんでした。");
            }
        }

        void IOverlayDark.Show()
        {
            overlay.Visibility = Visibility.Visible;
        }
        void IOverlayDark.Hide()
        {
            overlay.Visibility = Visibility.Collapsed;
        }
    }
}
