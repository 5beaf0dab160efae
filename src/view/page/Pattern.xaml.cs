/*
 * Drives a WPF page for editing daily patterns, each a list of timed steps tagged with output "1"
 * or "2", across three tabs: the pattern grid (MyDataGrid), a step list grid (StepListLeft) and a
 * chart view (CtrlStepListPage2) with a step editor canvas. All data lives in patterns fetched
 * from MainViewModel through GetPattern(SelectPatternNum), while PatternViewModel holds the
 * selected output, the edited step number and the list settings. In the chart view a step is
 * copied into the detached _EditStep, and SaveStepNextErrDisp writes it back, re-sorts, redraws
 * the chart and reruns DetectOverlap. Most handlers that leave a view first validate it and stop
 * when that fails. Loading a step and writing it back both put ChangePtnFlg back to its earlier
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DTDR_Next.Control;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// Pattern.xaml の相互作用ロジック
    /// </summary>
    public partial class Pattern : UserControl, IOverlayDark, INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティ変更通知の発行
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The setters below pass an empty
        /// name, which by the INotifyPropertyChanged convention tells bindings that any property of
        /// this control may have changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Holds the most recently constructed page so other code can reach it statically;
        /// constructing another page replaces it.
        /// </summary>
        static public Pattern Instance { get; private set; }
        /// <summary>
        /// Chooses which outputs the next paste takes from the copied pattern: 0 both, 1 output 1
        /// only, 2 output 2 only, as set by PatternCopyOutput1, PatternCopyOutput2 and
        /// PatternCopyOutputBoth. It stays -1 until one of them runs, and at -1 the paste stops
        /// before touching the target pattern.
        /// </summary>
        private int CopyPatternType = -1;
        /// <summary>
        /// Holds all steps of the pattern opened for editing, loaded in EditPtnBtn_Click. The
        /// select-all check boxes and the bulk time-shift buttons walk this collection, so it must
        /// be loaded before they are used.
        /// </summary>
        private ObservableCollection<PatternStep> StepListData;
        /// <summary>
        /// Both view models are the static instances, taken in the constructor, so any state set
        /// through them is seen by other code reading the same instances.
        /// </summary>
        private MainViewModel _MainVM;

        //2023.2.8 Gridのロスが最後の一回込める場合があるので対応
        private bool _MemSaveFlg = true;

        /// <summary>
        /// Detached working copy of the step shown on the editor canvas, and that canvas's
        /// DataContext. Edits land here and reach the stored step only when SaveStepNextErrDisp or
        /// SaveStepBtn_Click copy them back.
        /// </summary>
        private PatternStep _EditStep = null;
        public PatternStep EditStep
        {
            get { return _EditStep; }
            set { _EditStep = value; NotifyPropertyChanged(""); }
        }

        /// <summary>
        /// PlayName and PlayInfo are display labels for the chosen audio file or playlist. They
        /// reach the step only where SelectAudioBtn_Click copies PlayName into TmpPlayName.
        /// </summary>
        private string _PlayName;
        public string PlayName
        {
            get { return _PlayName; }
            set { _PlayName = value; NotifyPropertyChanged(""); }
        }

        private string _PlayInfo;
        public string PlayInfo
        {
            get { return _PlayInfo; }
            set { _PlayInfo = value; NotifyPropertyChanged(""); }
        }

        //プレースホルダー文字列
        private const string PlaceHolderText = "名前を入力してください";

        //選択中のパターンナンバーを保持する
        private int SelectPatternNum = 0;
        /// <summary>
        /// Id of the pattern last marked for copying, from which MenuPastePtnBtn_Click reads its
        /// steps. It stays 0 until a copy handler runs with a pattern row selected.
        /// </summary>
        private int CopyPatternNo = 0;
        private PatternViewModel _PatternVM = null;

        /// <summary>
        /// Step sizes in minutes for the bulk time shift: Minute10 is used when TimeSelect is 1,
        /// and Minute1 for any TimeSelect other than 1 or 2.
        /// </summary>
        private const int Minute10 = 10;
        private const int Minute1 = 1;


        /// <summary>
        /// Bound commands created in the constructor. Copy runs StepCreateCopy; delete runs
        /// StepDeleteExecute and then hides the editor canvas.
        /// </summary>
        public DelegateCommand StepCopyCommand
        {
            get;
        }

        public DelegateCommand StepDeleteCommand
        {
            get;
        }

        /// <summary>
        /// 選択中の出力を文字列で取得する
        /// </summary>
        /// <returns></returns>
        public string GetMultiOutputString()
        {
            // Returns "1" when the selected pattern does not exist, when the pattern's Output is
            // 1, or when output 1 is selected, and "2" otherwise. The string form matches
            // PatternStep.Output, so this is the value handed to GetStep and to the PatternStep
            // constructor.
            DailyPattern pattern = _MainVM.GetPattern(SelectPatternNum);
            if (pattern == null)
            {
                return "1";
            }
            if (pattern.Output == 1)
            {
                return "1";
            }
            if (_PatternVM.SelectOutput == 1)
            {
                return "1";
            }
            return "2";
        }

        /// <summary>
        /// 選択中のステップ情報を編集領域に表示する
        /// </summary>
        /// <param name="dispSave"></param>
        /// <returns></returns>
        public bool DispStepInfo(bool dispSave = true)
        {
            // With dispSave true, the step being left is first validated and stored. A validation
            // error keeps the old step in the editor and returns false, so callers can leave the
            // selection where it was.
            if (dispSave == true)
            {
                if (SaveStepNextErrDisp() == false)
                {
                    return false;
                }
            }

            // Only the chart tab has an editor canvas; in the list tab the call just reruns
            // overlap detection for the pattern.
            if (TabPatternEdit.IsSelected)
            {
                int stepNo = CtrlStepListPage2.GetSelectStepNo();
                // Step numbers start at 1, so a value of 0 or below is treated as no selection and
                // leaves the editor untouched.
                if (0 < stepNo)
                {
                    _PatternVM.EditStepNo = stepNo;
                    StepEditCanvas.Visibility = Visibility.Visible;
                    string output = GetMultiOutputString();
                    PatternStep step = _MainVM.GetPattern(SelectPatternNum).GetStep(stepNo, output);
                    if (step != null)
                    {
                        // LoadStep stays true while the editor is filled, so StepTypeSelectChanged
                        // ignores the selection changes this causes. memFlg lets the method
                        // restore ChangePtnFlg afterwards, so merely showing a step does not leave
                        // the pattern marked as changed.
                        LoadStep = true;
                        bool memFlg = _MainVM.ChangePtnFlg;
                        // Fields are copied one by one into a fresh PatternStep rather than
                        // binding the stored step, so editor changes stay out of the pattern until
                        // they are written back. Any field added to PatternStep needs a line here,
                        // in SaveStepNextErrDisp, SaveStepBtn_Click, StepCreateCopy and the paste
                        // loop.
                        _EditStep = new PatternStep(stepNo, output);
                        _PatternVM.EditStepNo = step.StepNo;
                        _EditStep.StepNo = step.StepNo;
                        _EditStep.StepType = step.StepType;
                        _EditStep.UsePlayList = step.UsePlayList;
                        _EditStep.Shuffle = step.Shuffle;
                        _EditStep.StepStartTime.Hour = step.StepStartTime.Hour;
                        _EditStep.StepStartTime.Minute = step.StepStartTime.Minute;
                        _EditStep.StepStartTime.Second = step.StepStartTime.Second;
                        _EditStep.StepEndTime.Hour = step.StepEndTime.Hour;
                        _EditStep.StepEndTime.Minute = step.StepEndTime.Minute;
                        _EditStep.StepEndTime.Second = step.StepEndTime.Second;
                        _EditStep.EndType = step.EndType;
                        _EditStep.Volume = step.Volume;
                        _EditStep.PlayNo = step.PlayNo;
                        _EditStep.PlayTime = step.PlayTime;
                        _EditStep.IntervalMin = step.IntervalMin;
                        _EditStep.IntervalSec = step.IntervalSec;
                        _EditStep.TmpPlayName = step.TmpPlayName;
                        _EditStep.FileLength = step.FileLength;
                        _EditStep.Name = step.Name;
                        _EditStep.Preset = step.Preset;
                        _EditStep.FileFolder = step.FileFolder;
                        _EditStep.OutputAudio1ch = step.OutputAudio1ch;
                        _EditStep.OutputAudio2ch = step.OutputAudio2ch;
                        _EditStep.OutputTerminal01 = step.OutputTerminal01;
                        _EditStep.OutputTerminal02 = step.OutputTerminal02;
                        _EditStep.OutputTerminal03 = step.OutputTerminal03;
                        _EditStep.OutputTerminal04 = step.OutputTerminal04;
                        _EditStep.OutputTerminal05 = step.OutputTerminal05;
                        _EditStep.OutputTerminal06 = step.OutputTerminal06;
                        _EditStep.OutputTerminal07 = step.OutputTerminal07;
                        _EditStep.OutputTerminal08 = step.OutputTerminal08;
                        _EditStep.OutputTerminal11 = step.OutputTerminal11;
                        _EditStep.OutputTerminal12 = step.OutputTerminal12;
                        _EditStep.OutputTerminal13 = step.OutputTerminal13;
                        _EditStep.OutputTerminal14 = step.OutputTerminal14;
                        _EditStep.OutputTerminal15 = step.OutputTerminal15;
                        _EditStep.OutputTerminal16 = step.OutputTerminal16;
                        _EditStep.OutputTerminal17 = step.OutputTerminal17;
                        _EditStep.OutputTerminal18 = step.OutputTerminal18;
                        _EditStep.OutputTerminal21 = step.OutputTerminal21;
                        _EditStep.OutputTerminal22 = step.OutputTerminal22;
                        _EditStep.OutputTerminal23 = step.OutputTerminal23;
                        _EditStep.OutputTerminal24 = step.OutputTerminal24;
                        _EditStep.OutputTerminal25 = step.OutputTerminal25;
                        _EditStep.OutputTerminal26 = step.OutputTerminal26;
                        _EditStep.OutputTerminal27 = step.OutputTerminal27;
                        _EditStep.OutputTerminal28 = step.OutputTerminal28;
                        // The canvas is rebound only after every field is set, so the editor
                        // controls read a complete step at once. PlaySetTab is reopened so each
                        // step starts on the playback settings page.
                        StepEditCanvas.DataContext = _EditStep;
                        PlaySetTab.IsSelected = true;

                        // EndType is compared with the literal "time". Any other value, including
                        // the "repeat" set by SetEndNumOfTimeBtn_Checked, checks the second
                        // end-type button.
                        if (_EditStep.EndType == "time")
                        {
                            StepEndType1.IsChecked = true;
                            StepEndType2.IsChecked = false;
                        }
                        else
                        {
                            StepEndType1.IsChecked = false;
                            StepEndType2.IsChecked = true;
                        }

                        // These radio checks may raise File_Checked or Playlist_Checked.
                        // UsePlayList already equals the loaded value, so those handlers keep
                        // PlayNo instead of resetting it to 0.
                        if (_EditStep.UsePlayList == (int)UsePlayListType.USE_LIST)
                        {
                            SelectPlaylistRBtn.IsChecked = true;
                        }
                        else
                        {
                            SelectFileRBtn.IsChecked = true;
                        }

                        // Control-output steps edit terminals in EditCtrlGrid. Every other step
                        // type edits an audio source in EditFileGrid, whose labels are rebuilt
                        // below.
                        if (_EditStep.StepType == (int)PatternStepType.CTRLOUT)
                        {
                            EditFileGrid.Visibility = Visibility.Hidden;
                            EditCtrlGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            EditFileGrid.Visibility = Visibility.Visible;
                            EditCtrlGrid.Visibility = Visibility.Hidden;
                            if (_EditStep.UsePlayList == (int)UsePlayListType.USE_FILE)
                            {
                                // File names and lengths come from AudioFileViewModel. A file that
                                // cannot be found gives empty labels rather than an error. For
                                // PlayNo 12 the name label reads "012", a space, then the file
                                // name.
                                AudioFileList audioData = AudioFileViewModel.Instance.GetFileInfo(_EditStep.StepType, _EditStep.PlayNo, _EditStep.Preset, _EditStep.FileFolder, false);
                                if (audioData != null)
                                {
                                    PlayName = _EditStep.PlayNo.ToString("000") + " " + audioData.Name;
                                    PlayInfo = audioData.Channel + " " + audioData.minute.ToString("00") + "分" + audioData.second.ToString("00") + "秒";
                                }
                                else
                                {
                                    PlayName = "";
                                    PlayInfo = "";
                                }
                            }
                            else
                            {
                                // Playlist labels come from MainViewModel by step type and number,
                                // formatted with the same three-digit prefix as files.
                                PlayName = _EditStep.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(_EditStep.StepType, _EditStep.PlayNo);
                                PlayInfo = _MainVM.GetPLaylistTime(_EditStep.StepType, _EditStep.PlayNo);
                            }
                        }
                        StepNameTb.Text = _EditStep.Name;

                        //選択中のスケジュールのグラフを再設定
                        _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
                        // The flag is restored only after the chart redraw, so it ends up exactly
                        // as it was before the step was shown.
                        _MainVM.ChangePtnFlg = memFlg;
                        LoadStep = false;
                    }
                }
            }
            else if (TabPatternList.IsSelected)
            {
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
            }
            return true;
        }

        /// <summary>
        /// 選択中のステップのコピーを作成する
        /// </summary>
        private void StepCreateCopy()
        {
            // Duplicates the selected step into the selected output as a new step. The chart tab
            // first stores the open editor and takes the selected chart step; the list tab
            // validates the list and takes the grid's selected row.
            PatternStep source = null;
            if (TabPatternEdit.IsSelected)
            {
                if (SaveStepNextErrDisp() == false)
                {
                    return;
                }
                // With the canvas hidden, SaveStepNextErrDisp did nothing, so overlap detection is
                // run here instead.
                if (StepEditCanvas.Visibility != Visibility.Visible)
                {
                    _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
                }
                int stepNo = CtrlStepListPage2.GetSelectStepNo();
                source = _MainVM.GetPattern(SelectPatternNum).GetStep(stepNo, _PatternVM.SelectOutput.ToString());
            }
            if (TabPatternList.IsSelected)
            {
                // CheckStepCorrect with "0" validates the list view before copying; false leaves
                // the pattern unchanged.
                if (_PatternVM.CheckStepCorrect(SelectPatternNum, "0") == false)
                {
                    return;
                }
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
                source = StepListLeft.SelectedItem as PatternStep;
            }

            if (source != null)
            {
                // If GetStepNumOutput reports 5 for the selected output, the copy is numbered 6.
                // The source's StepNo is not copied, and ordering is left to the sort below.
                PatternStep copy = new PatternStep(_MainVM.GetPattern(SelectPatternNum).GetStepNumOutput(_PatternVM.SelectOutput) + 1, GetMultiOutputString());
                copy.StepType = source.StepType;
                copy.Shuffle = source.Shuffle;
                copy.StepStartTime.Hour = source.StepStartTime.Hour;
                copy.StepStartTime.Minute = source.StepStartTime.Minute;
                copy.StepStartTime.Second = source.StepStartTime.Second;
                copy.StepEndTime.Hour = source.StepEndTime.Hour;
                copy.StepEndTime.Minute = source.StepEndTime.Minute;
                copy.StepEndTime.Second = source.StepEndTime.Second;
                copy.EndType = source.EndType;
                copy.Volume = source.Volume;
                copy.PlayNo = source.PlayNo;
                copy.PlayTime = source.PlayTime;
                copy.UsePlayList = source.UsePlayList;
                copy.Preset = source.Preset;
                copy.OutputAudio1ch = source.OutputAudio1ch;
                copy.OutputAudio2ch = source.OutputAudio2ch;
                copy.Name = source.Name;
                copy.BoolEndType = source.BoolEndType;
                copy.FileFolder = source.FileFolder;
                copy.FileLength = source.FileLength;
                copy.IntervalMin = source.IntervalMin;
                copy.IntervalSec = source.IntervalSec;
                copy.RunTime = source.RunTime;
                copy.TmpPlayName = source.TmpPlayName;
                copy.OutputTerminal01 = source.OutputTerminal01;
                copy.OutputTerminal02 = source.OutputTerminal02;
                copy.OutputTerminal03 = source.OutputTerminal03;
                copy.OutputTerminal04 = source.OutputTerminal04;
                copy.OutputTerminal05 = source.OutputTerminal05;
                copy.OutputTerminal06 = source.OutputTerminal06;
                copy.OutputTerminal07 = source.OutputTerminal07;
                copy.OutputTerminal08 = source.OutputTerminal08;
                copy.OutputTerminal11 = source.OutputTerminal11;
                copy.OutputTerminal12 = source.OutputTerminal12;
                copy.OutputTerminal13 = source.OutputTerminal13;
                copy.OutputTerminal14 = source.OutputTerminal14;
                copy.OutputTerminal15 = source.OutputTerminal15;
                copy.OutputTerminal16 = source.OutputTerminal16;
                copy.OutputTerminal17 = source.OutputTerminal17;
                copy.OutputTerminal18 = source.OutputTerminal18;
                copy.OutputTerminal21 = source.OutputTerminal21;
                copy.OutputTerminal22 = source.OutputTerminal22;
                copy.OutputTerminal23 = source.OutputTerminal23;
                copy.OutputTerminal24 = source.OutputTerminal24;
                copy.OutputTerminal25 = source.OutputTerminal25;
                copy.OutputTerminal26 = source.OutputTerminal26;
                copy.OutputTerminal27 = source.OutputTerminal27;
                copy.OutputTerminal28 = source.OutputTerminal28;
                _MainVM.GetPattern(SelectPatternNum).AddStep(copy);

                //選択中のスケジュールのグラフを再設定
                _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            }

            // Sorting and overlap detection run even when no source step was found.
            _MainVM.GetPattern(SelectPatternNum).SortStep();
            _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
        }

        /// <summary>
        /// 選択中のステップを削除する
        /// </summary>
        private void StepDeleteExecute()
        {
            // The list tab deletes the grid's selected row. The chart tab looks up the selected
            // step by number and current output, and deletes nothing when no step is selected. The
            // chart and overlap marks are refreshed afterwards either way.
            if (TabPatternList.IsSelected)
            {
                PatternStep step = StepListLeft.SelectedItem as PatternStep;
                _MainVM.GetPattern(SelectPatternNum).DelStep(step);
            }
            else
            {
                int stepNo = CtrlStepListPage2.GetSelectStepNo();
                if (0 < stepNo)
                {
                    PatternStep step = _MainVM.GetPattern(SelectPatternNum).GetStep(stepNo, GetMultiOutputString());
                    _MainVM.GetPattern(SelectPatternNum).DelStep(step);
                }
            }

            //選択中のスケジュールのグラフを再設定
            _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
        }

        /// <summary>
        /// Wires the page to the shared view models. PatternViewModel gets ChangeOutput as its
        /// output-change callback, the graphs and header buttons bind MainViewModel, and the page
        /// itself binds PatternViewModel.
        /// </summary>
        public Pattern()
        {
            InitializeComponent();
            Instance = this;
            StepEditCanvas.Visibility = Visibility.Hidden;

            _MainVM = MainViewModel.Instance;
            // _PatternVM must be set before GetMultiOutputString runs further down, because that
            // method reads SelectOutput when pattern 0 has two outputs.
            _PatternVM= PatternViewModel.Instance;

            StepCopyCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    StepCreateCopy();
                }
            };

            StepDeleteCommand = new DelegateCommand
            {
                ExecuteHandler = (parameter) =>
                {
                    StepDeleteExecute();
                    // After a delete, the editor canvas would show a step that is gone, so it is
                    // hidden.
                    StepEditCanvas.Visibility = Visibility.Hidden;
                }
            };


            // Builds 100 entries, Code 0 to 99, each labelled with its two-digit number followed
            // by 秒前 (seconds before); Code 5 gets "05秒前".
            this.AdjustOutputTerminalList = new List<AdjustOutputTerminal>();
            Int32 i;
            for (i = 0;i<100;i++)
            {
                this.AdjustOutputTerminalList.Add(new AdjustOutputTerminal(i, string.Format("{0:00}秒前", i)));
            }

            this.BCastGraph1A.DataContext = _MainVM;
            this.BCastGraph1B.DataContext = _MainVM;

            HomeBtn.DataContext = _MainVM;
            SaveBtn.DataContext = _MainVM;
            HelpBtn.DataContext = _MainVM;

            this.DataContext = _PatternVM;
            // ChangeOutput is called back from PatternViewModel, so an output change made through
            // the view model can show its confirmation dialog on this page.
            _PatternVM.ViewsideActionMOutput = ChangeOutput;

            // A placeholder step numbered 1 gives the editor canvas a DataContext before any step
            // is chosen. DispStepInfo replaces it.
            _EditStep = new PatternStep(1,GetMultiOutputString());
            StepEditCanvas.DataContext = _EditStep;

            // Output 1 is the starting view.
            _PatternVM.SelectOutput = 1;
            return;
        }

        
        /// <summary>
        /// 音声選択画面の更新(ComboBox項目更新)
        /// </summary>
        private void LoadAudioList()
        {
            return;
        }

        /// <summary>
        /// 出力の変更
        /// </summary>
        private void ChangeOutput()
        {
            // Applies a pattern's switch between one and two outputs. A pattern with no steps
            // switches at once. Otherwise a yes/no dialog warns that the steps will be deleted,
            // and declining calls ReverseOutput instead of DetermineOutput.
            if (MyDataGrid.SelectedItem == null)
            {
                return;
            }

            DailyPattern dailyPattern = MyDataGrid.SelectedItem as DailyPattern;

            if (dailyPattern != null)
            {
                if(dailyPattern.StepNum == 0)
                {
                    dailyPattern.DetermineOutput();
                    // The output-2 button is usable only while the pattern's Output is 2.
                    BCastSelectBtn2.IsEnabled = (dailyPattern.Output == 2) ? true : false;
                    return;
                }
                else
                {
                    // The dialog is owned by the main window and placed with SetPosition(100, 0).
                    // ShowDialog blocks until the user answers, and Result tells which button was
                    // pressed.
                    var mWindow = new MessageWindow("確認", "変更するとステップを削除しますが、よろしいですか？", (int)MESSAGE_BOX_TYPE.YES_NO);
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.SetPosition(100, 0);
                    mWindow.ShowDialog();
                    if (mWindow.Result)
                    {
                        dailyPattern.DetermineOutput();
                        BCastSelectBtn2.IsEnabled = (dailyPattern.Output == 2) ? true : false;

                        //選択中のスケジュールのグラフを再設定
                        _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);

                    }
                    else
                    {
                        dailyPattern.ReverseOutput();

                    }
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            return;
        }

        /// <summary>
        /// Pairs a numeric code with its display label for the entries of AdjustOutputTerminalList.
        /// </summary>
        public class AdjustOutputTerminal
        {
            public int Code { get; set; }
            public string Type { get; set; }

            public AdjustOutputTerminal(int i, string s)
            {
                this.Code = i;
                this.Type = s;
            }
        }

        /// <summary>
        /// Filled once in the constructor. As an auto-property without change notification,
        /// assigning a new list later would not be announced to bindings.
        /// </summary>
        public List<AdjustOutputTerminal> AdjustOutputTerminalList { get; set; }
        #region 親画面用グラフ拡大　縮御処理
        /// <summary>
        /// Each zoom button changes the expansion rate in MainViewModel first, then copies the
        /// result into ZoomParam so PatternViewModel carries the same rate.
        /// </summary>
        private void ZoomOutBtn_Click(object sender, RoutedEventArgs e)
        {
            _MainVM.GraphRateZoomOut();
            _PatternVM.ZoomParam = _MainVM.GraphExpansionRate;
        }

        private void ZoomInBtn_Click(object sender, RoutedEventArgs e)
        {
            _MainVM.GraphRateZoomIn();
            _PatternVM.ZoomParam = _MainVM.GraphExpansionRate;
        }
        #endregion

        //音源再選択
        private void SelectParamBtn_Click(object sender, RoutedEventArgs e)
        {
            // List-tab counterpart of SelectAudioBtn_Click. It reopens the file or playlist picker
            // for the selected grid row and writes the choice straight into that stored step, with
            // no editor copy in between. A cancelled dialog leaves the row unchanged.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                if (tmp.UsePlayList == (int)UsePlayListType.USE_FILE)
                {
                    // The file picker opens on the row's current type, folder, preset and number.
                    SelectAudio mSelectAudio = new SelectAudio(tmp.StepType, tmp.FileFolder, tmp.Preset, tmp.PlayNo, false, false);
                    mSelectAudio.Owner = _MainVM.MainOwner;
                    DialogHelper.Show(mSelectAudio);
                    if (mSelectAudio.IsOK)
                    {
                        tmp.FileFolder = mSelectAudio.FileFolder;
                        tmp.Preset = mSelectAudio.Preset;
                        tmp.PlayNo = mSelectAudio.selectFile;
                        AudioFileList audioData = AudioFileViewModel.Instance.GetFileInfo(tmp.StepType, tmp.PlayNo, tmp.Preset, tmp.FileFolder, false);
                        if (audioData != null)
                        {
                            // TmpPlayName and FileLength are display strings. For file 3 lasting 2
                            // minutes 5 seconds they become "003 " followed by the name, and
                            // "02分05秒".
                            tmp.TmpPlayName = tmp.PlayNo.ToString("000") + " " + audioData.Name;
                            tmp.FileLength = audioData.minute.ToString("00") + "分" + audioData.second.ToString("00") + "秒";
                        }
                        else
                        {
                            // If the file lookup fails, only the name is cleared, and FileLength
                            // keeps its old text.
                            tmp.TmpPlayName = "";
                        }
                    }
                }
                else
                {
                    // The playlist picker is given the step type. The chosen number, the playlist
                    // name and the reported length replace the row's values.
                    SelectPlaylistWindow mSelectPLWindow = new SelectPlaylistWindow(tmp.StepType, 0, false, false);
                    mSelectPLWindow.Owner = _MainVM.MainOwner;
                    DialogHelper.Show(mSelectPLWindow);
                    if (mSelectPLWindow.IsOK)
                    {
                        tmp.PlayNo = mSelectPLWindow.SelectNo;
                        tmp.TmpPlayName = tmp.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(tmp.StepType, tmp.PlayNo);
                        tmp.FileLength = mSelectPLWindow.SelectLenght;
                    }

                }
            }
        }

        //パターン編集画面へ
        private void EditPtnBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the selected pattern in the chart tab. It loads audio and playlist names for
            // the grids, binds the step list, resets the chart list and the editor, and starts on
            // output 1 with overlap detection run once.
            if (MyDataGrid.SelectedIndex != -1)
            {
                // The tab switches before the pattern checks below, so it changes even when those
                // checks return early.
                TabPatternEdit.IsSelected = true;
                int selectId;
                DailyPattern mDailyPattern = MyDataGrid.SelectedItem as DailyPattern;
                if (mDailyPattern == null)
                {
                    return;
                }
                selectId = mDailyPattern.Id;
                if (0 > selectId)
                {
                    return;
                }
                AutoResetWaitCursor.Start();

                //ステップリストビューのDatagridのComboBoxに表示させるために
                //音声、プレイリスト名を取得しておく。
                _PatternVM.LoadAudioNameAndLength(selectId);

                // Each underscore is doubled because WPF content controls treat a single
                // underscore as an access-key marker and hide it. "A_B" becomes "A__B", which such
                // a control shows as "A_B".
                _PatternVM.PtnName = mDailyPattern.Name.Replace("_", "__");

                SelectPatternNum = selectId;
                // SelectPatternNum is updated first because every lookup that follows reads it.
                StepListLeft.ItemsSource = _MainVM.GetPattern(SelectPatternNum).GetStepList();

                //グラフ再設定
                CtrlStepListPage2.SetDispPattern(SelectPatternNum, 1);

                //ビューモデルのステップ情報をロード
                StepListData = _MainVM.GetAllStep(SelectPatternNum);

                // Clearing the chart selection and hiding the canvas keep any step of the
                // previously open pattern out of the editor.
                CtrlStepListPage2.ClearSelect();
                StepEditCanvas.Visibility = Visibility.Hidden;
                // SelectBroadCastBtn4_Click checks PatternMultiOutput to refuse output 2 for a
                // single-output pattern; the output-2 toggles are also disabled then.
                _PatternVM.PatternMultiOutput = mDailyPattern.Output;
                _PatternVM.SelectOutput  = 1;

                //選択中のスケジュールのグラフを再設定
                _MainVM.PatternChartGraphRenew(SelectPatternNum, 1);

                BCastSelectBtn1Chart.IsChecked = true;
                BCastSelectBtn2Chart.IsEnabled = (mDailyPattern.Output == 2) ? true : false;
                BCastSelectBtn2List.IsEnabled = (mDailyPattern.Output == 2) ? true : false;

                //オーバーラップエラー判定
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
            }
        }

        //パターン入力画面に戻る
        private void ReturnPtnBtn_Click(object sender, RoutedEventArgs e)
        {

            // Leaves the step views for the pattern grid after validating whichever step view is
            // open; a failure keeps the user where they are. The steps are then sorted, and the
            // grid view is reset to output 1 through ViewInitPtnStep.
            if (TabPatternEdit.IsSelected)
            {
                if (SaveStepNextErrDisp() == false)
                {
                    return;
                }
            }
            if (TabPatternList.IsSelected)
            {
                if (_PatternVM.CheckStepCorrect(SelectPatternNum, "0") == false)
                {
                    return;
                }
            }

            AutoResetWaitCursor.Start();
            _MainVM.GetPattern(SelectPatternNum).SortStep();
            TabPatternAll.IsSelected = true;
            StepEditCanvas.Visibility = Visibility.Hidden;
            BCastSelectBtn1.IsChecked = true;
            ViewInitPtnStep();
            return;
        }

        //音声ファイル・プレイリストのボタンイベント
        private void SelectAudioBtn_Click(object sender, RoutedEventArgs e)
        {

            // Picks an audio source for the step in the editor: the file picker when the file
            // radio button is checked, the playlist picker otherwise. Results go only into
            // _EditStep and the display labels; the stored step changes at the next save.
            if (SelectFileRBtn.IsChecked == true)
            {
                SelectAudio mSelectAudio = new SelectAudio(_EditStep.StepType, _EditStep.FileFolder, _EditStep.Preset, _EditStep.PlayNo, false, false);
                mSelectAudio.Owner = _MainVM.MainOwner;
                DialogHelper.Show(mSelectAudio);
                if (mSelectAudio.IsOK)
                {
                    //未設定と取れる場合には０で記載をしている。
                    _EditStep.PlayNo = mSelectAudio.selectFile;
                    _EditStep.Preset = mSelectAudio.Preset;
                    _EditStep.FileFolder = mSelectAudio.FileFolder;

                    AudioFileList audioData = AudioFileViewModel.Instance.GetFileInfo(_EditStep.StepType, _EditStep.PlayNo, _EditStep.Preset, _EditStep.FileFolder, false);
                    if (audioData != null)
                    {
                        PlayName = _EditStep.PlayNo.ToString("000") + " " + audioData.Name;
                        PlayInfo = audioData.Channel + " " + audioData.minute.ToString("00") + "分" + audioData.second.ToString("00") + "秒";
                        // FileLength keeps only the length, while PlayInfo puts the channel text
                        // in front of it.
                        _EditStep.FileLength = audioData.minute.ToString("00") + "分" + audioData.second.ToString("00") + "秒";
                    }
                    else
                    {
                        PlayName = "";
                        PlayInfo = "";
                        _EditStep.FileLength = PlayInfo;
                    }
                }
            }
            else
            {
                SelectPlaylistWindow mSelectPLWindow = new SelectPlaylistWindow(_EditStep.StepType, 0, false, false);
                mSelectPLWindow.Owner = _MainVM.MainOwner;
                DialogHelper.Show(mSelectPLWindow);
                if (mSelectPLWindow.IsOK)
                {
                    //未設定と取れる場合には０で記載をしている。
                    _EditStep.PlayNo = mSelectPLWindow.SelectNo;
                    PlayName = _EditStep.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(_EditStep.StepType, _EditStep.PlayNo);
                    PlayInfo = mSelectPLWindow.SelectLenght;
                    _EditStep.FileLength = PlayInfo;
                }
            }
            // Runs after either picker, whether it was confirmed or cancelled, so after this
            // handler TmpPlayName equals PlayName. After a cancel that is the previous label.
            _EditStep.TmpPlayName = PlayName;

            return;
        }

        /// <summary>
        /// 一覧表示に変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeViewListBtn_Click(object sender, RoutedEventArgs e)
        {
            //エラーが無いかチェックを行う
            if (SaveStepNextErrDisp() == false)
            {
                return;
            }

            // Once the editor is stored, the page switches to the list tab. It checks the list
            // toggle that matches SelectOutput, so the list opens on the same output as the chart.
            AutoResetWaitCursor.Start();
            TabPatternList.IsSelected = true;
            CtrlStepListPage2.ClearSelect();
            StepEditCanvas.Visibility = Visibility.Hidden;
            if (_PatternVM.SelectOutput == 1)
            {
                BCastSelectBtn1List.IsChecked = true;
            }
            else
            {
                BCastSelectBtn2List.IsChecked = true;
            }
            CtrlStepListPage2.SetDispPattern(SelectPatternNum, _PatternVM.SelectOutput);

            //選択中のスケジュールのグラフを再設定
            _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);

        }


        private void IntervalBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the selected row's interval into the view model so the interval input starts
            // from it. SaveIntervalListBtn_Click writes the edited values back to the same row.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                _PatternVM.IntervalMin = tmp.IntervalMin;
                _PatternVM.IntervalSec = tmp.IntervalSec;
            }
        }

        private void SaveIntervalListBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, the edited interval is dropped.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                tmp.IntervalMin = _PatternVM.IntervalMin;
                tmp.IntervalSec = _PatternVM.IntervalSec;
            }

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Toggles the step list between two column sets, using StepHeader1's visibility as the
            // current state. The first branch hides the audio, interval, volume and shuffle
            // columns and shows the channel columns with terminal group 1x, checking
            // OutputSelectBtn so the group selector matches. The second branch restores the audio
            // columns and hides every output column.
            if (StepHeader1.Visibility == Visibility.Visible)
            {
                StepInfoViewChange.Text = "音源情報・再生設定";
                StepHeader1.Visibility = Visibility.Hidden;
                StepHeader2.Visibility = Visibility.Visible;

                OutputSelectBtn.IsChecked = true;
                ColumnAudioInfo.Visibility = Visibility.Hidden;
                ColumnInterval.Visibility = Visibility.Hidden;
                ColumnVolume.Visibility = Visibility.Hidden;
                ColumnShuffle.Visibility = Visibility.Hidden;

                Column1ch.Visibility = Visibility.Visible;
                Column2ch.Visibility = Visibility.Visible;
                OutputT11.Visibility = Visibility.Visible;
                OutputT12.Visibility = Visibility.Visible;
                OutputT13.Visibility = Visibility.Visible;
                OutputT14.Visibility = Visibility.Visible;
                OutputT15.Visibility = Visibility.Visible;
                OutputT16.Visibility = Visibility.Visible;
                OutputT17.Visibility = Visibility.Visible;
                OutputT18.Visibility = Visibility.Visible;
                OutputT21.Visibility = Visibility.Hidden;
                OutputT22.Visibility = Visibility.Hidden;
                OutputT23.Visibility = Visibility.Hidden;
                OutputT24.Visibility = Visibility.Hidden;
                OutputT25.Visibility = Visibility.Hidden;
                OutputT26.Visibility = Visibility.Hidden;
                OutputT27.Visibility = Visibility.Hidden;
                OutputT28.Visibility = Visibility.Hidden;
                OutputT31.Visibility = Visibility.Hidden;
                OutputT32.Visibility = Visibility.Hidden;
                OutputT33.Visibility = Visibility.Hidden;
                OutputT34.Visibility = Visibility.Hidden;
                OutputT35.Visibility = Visibility.Hidden;
                OutputT36.Visibility = Visibility.Hidden;
                OutputT37.Visibility = Visibility.Hidden;
                OutputT38.Visibility = Visibility.Hidden;
            }
            else
            {
                StepInfoViewChange.Text = "音声出力・制御出力";
                StepHeader1.Visibility = Visibility.Visible;
                StepHeader2.Visibility = Visibility.Hidden;
                ColumnAudioInfo.Visibility = Visibility.Visible;
                ColumnInterval.Visibility = Visibility.Visible;
                ColumnVolume.Visibility = Visibility.Visible;
                ColumnShuffle.Visibility = Visibility.Visible;

                Column1ch.Visibility = Visibility.Hidden;
                Column2ch.Visibility = Visibility.Hidden;
                OutputT11.Visibility = Visibility.Hidden;
                OutputT12.Visibility = Visibility.Hidden;
                OutputT13.Visibility = Visibility.Hidden;
                OutputT14.Visibility = Visibility.Hidden;
                OutputT15.Visibility = Visibility.Hidden;
                OutputT16.Visibility = Visibility.Hidden;
                OutputT17.Visibility = Visibility.Hidden;
                OutputT18.Visibility = Visibility.Hidden;
                OutputT21.Visibility = Visibility.Hidden;
                OutputT22.Visibility = Visibility.Hidden;
                OutputT23.Visibility = Visibility.Hidden;
                OutputT24.Visibility = Visibility.Hidden;
                OutputT25.Visibility = Visibility.Hidden;
                OutputT26.Visibility = Visibility.Hidden;
                OutputT27.Visibility = Visibility.Hidden;
                OutputT28.Visibility = Visibility.Hidden;
                OutputT31.Visibility = Visibility.Hidden;
                OutputT32.Visibility = Visibility.Hidden;
                OutputT33.Visibility = Visibility.Hidden;
                OutputT34.Visibility = Visibility.Hidden;
                OutputT35.Visibility = Visibility.Hidden;
                OutputT36.Visibility = Visibility.Hidden;
                OutputT37.Visibility = Visibility.Hidden;
                OutputT38.Visibility = Visibility.Hidden;
            }

        }

        private void OutputT1Check(object sender, RoutedEventArgs e)
        {
            // The three group handlers each show one group of eight terminal columns (1x, 2x or
            // 3x) and hide the other two.
            OutputT11.Visibility = Visibility.Visible;
            OutputT12.Visibility = Visibility.Visible;
            OutputT13.Visibility = Visibility.Visible;
            OutputT14.Visibility = Visibility.Visible;
            OutputT15.Visibility = Visibility.Visible;
            OutputT16.Visibility = Visibility.Visible;
            OutputT17.Visibility = Visibility.Visible;
            OutputT18.Visibility = Visibility.Visible;
            OutputT21.Visibility = Visibility.Hidden;
            OutputT22.Visibility = Visibility.Hidden;
            OutputT23.Visibility = Visibility.Hidden;
            OutputT24.Visibility = Visibility.Hidden;
            OutputT25.Visibility = Visibility.Hidden;
            OutputT26.Visibility = Visibility.Hidden;
            OutputT27.Visibility = Visibility.Hidden;
            OutputT28.Visibility = Visibility.Hidden;
            OutputT31.Visibility = Visibility.Hidden;
            OutputT32.Visibility = Visibility.Hidden;
            OutputT33.Visibility = Visibility.Hidden;
            OutputT34.Visibility = Visibility.Hidden;
            OutputT35.Visibility = Visibility.Hidden;
            OutputT36.Visibility = Visibility.Hidden;
            OutputT37.Visibility = Visibility.Hidden;
            OutputT38.Visibility = Visibility.Hidden;
        }

        private void OutputT2Check(object sender, RoutedEventArgs e)
        {
            OutputT11.Visibility = Visibility.Hidden;
            OutputT12.Visibility = Visibility.Hidden;
            OutputT13.Visibility = Visibility.Hidden;
            OutputT14.Visibility = Visibility.Hidden;
            OutputT15.Visibility = Visibility.Hidden;
            OutputT16.Visibility = Visibility.Hidden;
            OutputT17.Visibility = Visibility.Hidden;
            OutputT18.Visibility = Visibility.Hidden;
            OutputT21.Visibility = Visibility.Visible;
            OutputT22.Visibility = Visibility.Visible;
            OutputT23.Visibility = Visibility.Visible;
            OutputT24.Visibility = Visibility.Visible;
            OutputT25.Visibility = Visibility.Visible;
            OutputT26.Visibility = Visibility.Visible;
            OutputT27.Visibility = Visibility.Visible;
            OutputT28.Visibility = Visibility.Visible;
            OutputT31.Visibility = Visibility.Hidden;
            OutputT32.Visibility = Visibility.Hidden;
            OutputT33.Visibility = Visibility.Hidden;
            OutputT34.Visibility = Visibility.Hidden;
            OutputT35.Visibility = Visibility.Hidden;
            OutputT36.Visibility = Visibility.Hidden;
            OutputT37.Visibility = Visibility.Hidden;
            OutputT38.Visibility = Visibility.Hidden;
        }

        private void OutputT3Check(object sender, RoutedEventArgs e)
        {
            OutputT11.Visibility = Visibility.Hidden;
            OutputT12.Visibility = Visibility.Hidden;
            OutputT13.Visibility = Visibility.Hidden;
            OutputT14.Visibility = Visibility.Hidden;
            OutputT15.Visibility = Visibility.Hidden;
            OutputT16.Visibility = Visibility.Hidden;
            OutputT17.Visibility = Visibility.Hidden;
            OutputT18.Visibility = Visibility.Hidden;
            OutputT21.Visibility = Visibility.Hidden;
            OutputT22.Visibility = Visibility.Hidden;
            OutputT23.Visibility = Visibility.Hidden;
            OutputT24.Visibility = Visibility.Hidden;
            OutputT25.Visibility = Visibility.Hidden;
            OutputT26.Visibility = Visibility.Hidden;
            OutputT27.Visibility = Visibility.Hidden;
            OutputT28.Visibility = Visibility.Hidden;
            OutputT31.Visibility = Visibility.Visible;
            OutputT32.Visibility = Visibility.Visible;
            OutputT33.Visibility = Visibility.Visible;
            OutputT34.Visibility = Visibility.Visible;
            OutputT35.Visibility = Visibility.Visible;
            OutputT36.Visibility = Visibility.Visible;
            OutputT37.Visibility = Visibility.Visible;
            OutputT38.Visibility = Visibility.Visible;
        }



        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void BtnClick_ViewChart(object sender, RoutedEventArgs e)
        {
            // Returns from the list tab to the chart tab once the list validates. The steps are
            // sorted and the chart opens on the output already selected, with no step in the
            // editor.
            if (_PatternVM.CheckStepCorrect(SelectPatternNum, "0") == false)
            {
                return;
            }

            AutoResetWaitCursor.Start();
            _MainVM.GetPattern(SelectPatternNum).SortStep();
            CtrlStepListPage2.ClearSelect();
            StepEditCanvas.Visibility = Visibility.Hidden;
            TabPatternEdit.IsSelected = true;

            if(_PatternVM.SelectOutput == 1)
            {
                BCastSelectBtn1Chart.IsChecked = true;
            }
            else
            {
                BCastSelectBtn2Chart.IsChecked = true;
            }

            //ステップリストのを選択中の出力に切り替えて表示
            CtrlStepListPage2.SetDispPattern(SelectPatternNum, _PatternVM.SelectOutput);

            //選択中のスケジュールのグラフを再設定
            _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
        }



        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Selects every step of the shown output by comparing Output with the string form of
            // SelectOutput; steps of the other output keep their state. A SelectOutput other than
            // 1 or 2 selects nothing.
            int count = StepListData.Count;
            for (int i = 0; i < count; i++)
            {

                if (_PatternVM.SelectOutput == 1)
                {
                    if (StepListData[i].Output == "1")
                    {
                        StepListData[i].SelectStep = true;
                    }
                }else if(_PatternVM.SelectOutput == 2)
                {
                    if (StepListData[i].Output == "2")
                    {
                        StepListData[i].SelectStep = true;
                    }
                }
            }
        }

        private void CheckSelectStepAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the selection of every step, both outputs included.
            int count = StepListData.Count;
            for (int i = 0; i < count; i++)
            {
                StepListData[i].SelectStep = false;
            }

        }

        private void StepListLeft_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void SetAudioSource(ComboBox cb, int type, int list)
        {
            // Chooses the source list for a step's audio combo box. Type 0 uses the chime lists
            // and type 2 the BGM lists, where list 0 gives files and any other list value gives
            // playlists. A type outside 0 to 2 leaves ItemsSource as it was.
            if (type == 0)
            {
                if (list == 0)
                {
                    cb.ItemsSource = _PatternVM.ChimeFileList;
                }
                else
                {
                    cb.ItemsSource = _PatternVM.ChimePlaylist;
                }
            }
            else if (type == 1)
            {
                if (list == 0)
                {
                    cb.ItemsSource = _PatternVM.AnnounceFileList;
                }
                else
                {
                    cb.ItemsSource = _PatternVM.ChimePlaylist;
                }
            }
            else if (type == 2)
            {
                if (list == 0)
                {
                    cb.ItemsSource = _PatternVM.BgmFileList;
                }
                else
                {
                    cb.ItemsSource = _PatternVM.BgmPlaylist;
                }
            }
        }

        private async void ChangeAudioList(int i, int type = 0)
        {
            // Fills the audio combo box of row i once the grid has built the cell for column 8.
            // GetCellContent gives null for rows not yet generated, so the loop retries every 100
            // ms; being async, it yields to the UI thread between tries.
            PatternStep tmp = StepListLeft.Items[i] as PatternStep;
            if (tmp != null)
            {
                FrameworkElement cellContent = StepListLeft.Columns[8].GetCellContent(tmp);
                while (cellContent == null)
                {
                    await Task.Delay(100);
                    cellContent = StepListLeft.Columns[8].GetCellContent(tmp);
                }

                ComboBox thirdCell = VisualTreeHelper.GetChild(cellContent, 0) as ComboBox;
                SetAudioSource(thirdCell, tmp.StepType, tmp.UsePlayList);

                // With type 0, a PlayNo of 0 or more is kept. A negative PlayNo, or any other
                // type, sets PlayNo to 0, the value that StepErrCheck reports as no source chosen.
                int playNo = 0;
                //通常ファイル操作
                if (type == 0)
                {
                    if (0 <= tmp.PlayNo)
                    {
                        playNo = tmp.PlayNo;
                    }
                }

                //音源再選択初期化
                tmp.PlayNo = playNo;
            }
        }

        //時間変更
        private void TimeDownBtnClick(object sender, RoutedEventArgs e)
        {
            // Moves every selected step earlier by the amount TimeSelect picks: 2 for one hour, 1
            // for ten minutes, anything else for one minute. Seconds do not change. With
            // CheckSyncEnd checked, the end moves by the same amount, with its own floor, but only
            // when the start moved.
            int count = StepListData.Count;
            for (int i = 0; i < count; i++)
            {
                if (StepListData[i].SelectStep == true)
                {
                    int hour;
                    int min;
                    if (_PatternVM.TimeSelect == 2)
                    {
                        hour = StepListData[i].StepStartTime.Hour;
                        // In hour mode a start at hour 0 stays put and the end is not shifted. The
                        // end hour only goes down while it is above 0.
                        if (0 < hour)
                        {
                            hour--;
                            StepListData[i].StepStartTime.Hour = hour;
                            if (CheckSyncEnd.IsChecked == true)
                            {
                                hour = StepListData[i].StepEndTime.Hour;
                                if (0 < hour)
                                {
                                    hour--;
                                }
                                StepListData[i].StepEndTime.Hour = hour;
                            }

                        }
                    }
                    else if (_PatternVM.TimeSelect == 1)
                    {
                        // The minute modes work in minutes from midnight, so a shift can borrow
                        // across the hour: 01:05 is 65, minus 10 is 55, stored as 00:55. A start
                        // below the step size, such as 00:05 with a ten-minute step, is left as it
                        // is.
                        min = StepListData[i].StepStartTime.Minute + StepListData[i].StepStartTime.Hour * 60;
                        if (Minute10 <= min)
                        {
                            min -= Minute10;
                            StepListData[i].StepStartTime.Hour = min / 60;
                            StepListData[i].StepStartTime.Minute = min % 60;

                            if (CheckSyncEnd.IsChecked == true)
                            {
                                min = StepListData[i].StepEndTime.Minute + StepListData[i].StepEndTime.Hour * 60;
                                if (Minute10 <= min)
                                {
                                    min -= Minute10;
                                    StepListData[i].StepEndTime.Hour = min / 60;
                                    StepListData[i].StepEndTime.Minute = min % 60;
                                }
                            }
                        }
                    }
                    else
                    {
                        min = StepListData[i].StepStartTime.Minute + StepListData[i].StepStartTime.Hour * 60;
                        if (Minute1 <= min)
                        {
                            min -= Minute1;
                            StepListData[i].StepStartTime.Hour = min / 60;
                            StepListData[i].StepStartTime.Minute = min % 60;

                            if (CheckSyncEnd.IsChecked == true)
                            {
                                min = StepListData[i].StepEndTime.Minute + StepListData[i].StepEndTime.Hour * 60;
                                if (Minute1 <= min)
                                {
                                    min -= Minute1;
                                    StepListData[i].StepEndTime.Hour = min / 60;
                                    StepListData[i].StepEndTime.Minute = min % 60;
                                }
                            }
                        }
                    }
                    StepListData[i].RefreshRunTime();
                }
            }

            // Shifted steps can change order or start to overlap, so the pattern is re-sorted and
            // overlap detection is rerun once after the loop.
            _MainVM.GetPattern(SelectPatternNum).SortStep();
            _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
        }

        private void TimeUpBtnClick(object sender, RoutedEventArgs e)
        {
            // Moves every selected step later, with the same TimeSelect modes as TimeDownBtnClick,
            // limited so that no start passes the last hour, ten-minute or minute slot of the day.
            int count = StepListData.Count;
            for (int i = 0; i < count; i++)
            {
                if (StepListData[i].SelectStep == true)
                {
                    int hour;
                    int min;
                    if (_PatternVM.TimeSelect == 2)
                    {
                        hour = StepListData[i].StepStartTime.Hour;
                        // Hour mode caps both hours at 23. Unlike the backward shift, the end hour
                        // is processed whenever CheckSyncEnd is checked, even when the start was
                        // already at 23.
                        if (hour < 23)
                        {
                            hour++;
                        }
                        StepListData[i].StepStartTime.Hour = hour;
                        if (CheckSyncEnd.IsChecked == true)
                        {
                            hour = StepListData[i].StepEndTime.Hour;
                            if (hour < 23)
                            {
                                hour++;
                            }
                            StepListData[i].StepEndTime.Hour = hour;
                        }
                    }
                    else if (_PatternVM.TimeSelect == 1)
                    {
                        min = StepListData[i].StepStartTime.Minute + StepListData[i].StepStartTime.Hour * 60;
                        // 1430 minutes is 23:50, so only starts before 23:50 move: 23:45 (1425)
                        // becomes 1435, which is 23:55.
                        if (min < 1430) //23:50まで
                        {
                            min += Minute10;
                            StepListData[i].StepStartTime.Hour = min / 60;
                            StepListData[i].StepStartTime.Minute = min % 60;

                            if (CheckSyncEnd.IsChecked == true)
                            {
                                min = StepListData[i].StepEndTime.Minute + StepListData[i].StepEndTime.Hour * 60;
                                if (min < 1430) //23:50まで
                                {
                                    min += Minute10;
                                    StepListData[i].StepEndTime.Hour = min / 60;
                                    StepListData[i].StepEndTime.Minute = min % 60;
                                }
                            }
                        }
                    }
                    else
                    {
                        min = StepListData[i].StepStartTime.Minute + StepListData[i].StepStartTime.Hour * 60;
                        // 1439 minutes is 23:59, the last minute of the day, so a start at 23:59
                        // stays there.
                        if (min < 1439)
                        {
                            min += Minute1;
                            StepListData[i].StepStartTime.Hour = min / 60;
                            StepListData[i].StepStartTime.Minute = min % 60;

                            if (CheckSyncEnd.IsChecked == true)
                            {
                                min = StepListData[i].StepEndTime.Minute + StepListData[i].StepEndTime.Hour * 60;
                                if (min < 1439)
                                {
                                    min += Minute1;
                                    StepListData[i].StepEndTime.Hour = min / 60;
                                    StepListData[i].StepEndTime.Minute = min % 60;
                                }
                            }
                        }
                    }
                    StepListData[i].RefreshRunTime();
                }
            }

            _MainVM.GetPattern(SelectPatternNum).SortStep();
            _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //ウィンドウ全てに、disp_flgをT/Fで設定し、
            //画面左上の時間、ランプと、画面下のボタンを表示/非表示をさせる。
            _MainVM.ShownPageType = "DAILY_PATTERN";
            EditStepBar.SetRadioBtn(_MainVM.ShownPageType);

            // Each load resets the page: the pattern grid bound with no selection, the
            // pattern-list tab shown, pattern 0 output 1 in the preview, and the edit button
            // disabled until a pattern is picked.
            MyDataGrid.ItemsSource = _MainVM.DailyPatternList;
            // SelectedIndex -1 starts with no pattern selected, which is why EditPtnBtn is
            // disabled at the end.
            MyDataGrid.SelectedIndex = -1;

            //パターン一覧タブを表示させておくように
            TabPatternAll.IsSelected = true;
            StepEditCanvas.Visibility = Visibility.Hidden;
            //ステップボタン全体をdisabled（グレーアウト）ボタン表示
            BCastSelectBtn2.IsEnabled = false;
            SelectPatternNum = 0;

            // The chart and the preview step list point at pattern 0, output 1, matching the
            // SelectPatternNum reset just above.
            _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            StepListCnt1.SetDispPattern(0, 1);

            //音声ファイルリスト・プレイリスト作成
            _PatternVM.LoadCtrlOutName();
            _PatternVM.ZoomParam = _MainVM.GraphExpansionRate;

            //パターン編集ボタンを無効化
            EditPtnBtn.IsEnabled = false;

            // Logs the start of pattern editing at INFO level.
            _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.INFO, "パターン編集開始");
        }

        private void AddPtnBtn_Click(object sender, RoutedEventArgs e  )
        {
            // GetUnusedPatternNo gives -1 when no pattern number is free, and then nothing is
            // added.
            int allocNo = _MainVM.GetUnusedPatternNo();
            if(allocNo != -1)
            {
                // Default names use three digits, so number 5 is named パターン005.
                string name = "パターン" + allocNo.ToString("000");
                ClearSelectPattern();

                //パターン一覧画面でのパターンパラメータの初期化
                DailyPattern dailyPattern = new DailyPattern(allocNo, name);
                _MainVM.DailyPatternList.Add(dailyPattern);
                // The new row is the last one, so it is focused and scrolled into view, and the
                // edit button is enabled for it.
                DataGridUtility.FocusAndScrollToLastItem(MyDataGrid);
                //グラフDayStackPannel位置調整
                BCastGraph1A.InitScrollPosition(null, null);
                //パターン編集ボタンを有効化
                EditPtnBtn.IsEnabled = true;
            }
        }

        private void SetStepStartTime(PatternStep step)
        {
            // Gives a new step the latest start time found among all steps of the pattern,
            // whatever their output, and an end one second later. An empty pattern yields 00:00:00
            // to 00:00:01; a latest start of 08:30:15 gives 08:30:15 to 08:30:16.
            int lastHour = 0;
            int lastMinute = 0;
            int lastSecond = 0;
            ObservableCollection<PatternStep> steps = _MainVM.GetPattern(SelectPatternNum).GetStepList();
            foreach (PatternStep mStep in steps)
            {
                // Compares hour, then minute, then second, so the three values end up holding the
                // maximum start time.
                if (lastHour < mStep.StepStartTime.Hour)
                {
                    lastHour = mStep.StepStartTime.Hour;
                    lastMinute = mStep.StepStartTime.Minute;
                    lastSecond = mStep.StepStartTime.Second;
                }
                else if (lastHour == mStep.StepStartTime.Hour)
                {
                    if (lastMinute < mStep.StepStartTime.Minute)
                    {
                        lastMinute = mStep.StepStartTime.Minute;
                        lastSecond = mStep.StepStartTime.Second;
                    }
                    else if (lastMinute == mStep.StepStartTime.Minute)
                    {
                        if (lastSecond <= mStep.StepStartTime.Second)
                        {
                            lastSecond = mStep.StepStartTime.Second;
                        }
                    }
                }
            }

            step.StepStartTime.Hour = lastHour;
            step.StepStartTime.Minute = lastMinute;
            step.StepStartTime.Second = lastSecond;

            // 86399 seconds is 23:59:59. At that start the end equals the start instead of rolling
            // past midnight.
            int startTime = lastHour * 3600 + lastMinute * 60 + lastSecond;
            if (startTime != 86399)
            {
                startTime++;
            }
            step.StepEndTime.Hour = startTime / 3600;
            step.StepEndTime.Minute = (startTime % 3600) / 60;
            step.StepEndTime.Second = startTime % 60;

            step.RefreshRunTime();
        }

        private void ClearOutput(PatternStep step)
        {
            // Clears all 24 control terminal flags: groups 01-08, 11-18 and 21-28.
            step.OutputTerminal01 = false;
            step.OutputTerminal02 = false;
            step.OutputTerminal03 = false;
            step.OutputTerminal04 = false;
            step.OutputTerminal05 = false;
            step.OutputTerminal06 = false;
            step.OutputTerminal07 = false;
            step.OutputTerminal08 = false;
            step.OutputTerminal11 = false;
            step.OutputTerminal12 = false;
            step.OutputTerminal13 = false;
            step.OutputTerminal14 = false;
            step.OutputTerminal15 = false;
            step.OutputTerminal16 = false;
            step.OutputTerminal17 = false;
            step.OutputTerminal18 = false;
            step.OutputTerminal21 = false;
            step.OutputTerminal22 = false;
            step.OutputTerminal23 = false;
            step.OutputTerminal24 = false;
            step.OutputTerminal25 = false;
            step.OutputTerminal26 = false;
            step.OutputTerminal27 = false;
            step.OutputTerminal28 = false;
        }

        //コピー作成
        private void SetStepCopyParam(PatternStep step)
        {
            // Seeds a new step from the highest-numbered existing step on the same output. A
            // control-output predecessor passes on only its type, with all terminals cleared. An
            // audio predecessor also passes on its source, volume and display strings, while the
            // output flags come from the defaults. With no step on that output, the new step keeps
            // its constructor values.
            int maxStepNo = -1;
            ObservableCollection<PatternStep> lastlist = _MainVM.GetPattern(SelectPatternNum).GetStepList();
            foreach (PatternStep last in lastlist)
            {
                if (step.Output != last.Output)
                {
                    continue;
                }
                if (maxStepNo < last.StepNo)
                {
                    maxStepNo = last.StepNo;
                }
            }

            // A maxStepNo still at -1 means no step on the same output, so nothing is copied.
            if (0 <= maxStepNo)
            {
                foreach (PatternStep last in lastlist)
                {
                    if (last.StepNo != maxStepNo)
                    {
                        continue;
                    }
                    if (step.Output != last.Output)
                    {
                        continue;
                    }
                    step.StepType = last.StepType;
                    if (step.StepType == (int)PatternStepType.CTRLOUT)
                    {
                        ClearOutput(step);
                        break;
                    }

                    step.UsePlayList = last.UsePlayList;
                    step.PlayNo = last.PlayNo;
                    step.Preset = last.Preset;
                    step.FileFolder = last.FileFolder;
                    step.Volume = last.Volume;

                    // Audio steps get the default outputs from LoadOutputDefault instead of the
                    // predecessor's output flags.
                    step.LoadOutputDefault(); ;
                    step.TmpPlayName = last.TmpPlayName;
                    step.FileLength = last.FileLength;
                    break;
                }
            }
            lastlist = null;
        }

        //ステップの挿入
        private void AddStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // Inserts a new step on the selected output after validating the open view.
            // SetStepStartTime and SetStepCopyParam set its times and seed its fields, and then
            // the chart is redrawn and the visible list scrolled to its end.
            if (TabPatternEdit.IsSelected)
            {
                if (SaveStepNextErrDisp() == false)
                {
                    return;
                }
                if (StepEditCanvas.Visibility != Visibility.Visible)
                {
                    _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
                }
            }
            if (TabPatternList.IsSelected)
            {
                if (_PatternVM.CheckStepCorrect(SelectPatternNum, "0") == false)
                {
                    return;
                }
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
            }

            PatternStep tmp = new PatternStep(_MainVM.GetPattern(SelectPatternNum).GetStepNumOutput(_PatternVM.SelectOutput) + 1, GetMultiOutputString());

            // Output is set before the helpers run because SetStepCopyParam only looks at steps
            // whose Output equals the new step's. It replaces whatever GetMultiOutputString gave
            // the constructor.
            tmp.Output = _PatternVM.SelectOutput.ToString();
            SetStepStartTime(tmp);
            SetStepCopyParam(tmp);
            _MainVM.GetPattern(SelectPatternNum).AddStep(tmp);

            //選択中のスケジュールのグラフを再設定
            _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            ScrollAndFocusLastItem();
        }

        /// <summary>
        /// ステップリスト最下部にスクロール
        /// </summary>
        private void ScrollAndFocusLastItem()
        {
            // Scrolls whichever step view is open to its last row.
            if (TabPatternEdit.IsSelected)
            {
                CtrlStepListPage2.ScrollAndFocusLastItem();
            }
            if (TabPatternList.IsSelected)
            {
                DataGridUtility.FocusAndScrollToLastItem(StepListLeft);
            }
        }

        /// <summary>
        /// 下流で選択する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Runs when the current cell moves to a pattern row, and is also called directly after
            // a paste. It shows that pattern's output 1 in the preview list and graph, enables the
            // output-2 button only when the pattern's Output is 2, and enables editing. The sender
            // and event arguments are not read, so null is accepted.
            DailyPattern tmp = MyDataGrid.CurrentItem as DailyPattern;
            if (tmp != null)
            {
                if (tmp != null)
                {
                    StepListCnt1.SetDispPattern(tmp.Id, 1);
                    BCastSelectBtn1.IsChecked = true;
                    _PatternVM.SelectOutput = 1;
                    _MainVM.PatternChartGraphRenew(tmp.Id, _PatternVM.SelectOutput);
                    BCastSelectBtn2.IsEnabled = (tmp.Output == 2) ? true : false;
                    EditPtnBtn.IsEnabled = true;
                }
            }
        }

        //チャンネル1表示
        private void SelectBroadCastBtn1_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when output 1 is not already shown.
            if (_PatternVM.SelectOutput != 1)
            {
                ViewInitPtnStep();
            }
        }

        /// <summary>
        /// Ch1を選択する。
        /// </summary>
        private void ViewInitPtnStep()
        {
            // Resets the pattern-grid view to output 1. When a pattern row is selected, it redraws
            // that pattern's list and graph for output 1.
            _PatternVM.SelectOutput = 1;
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;
            if (tmp != null)
            {
                if (tmp != null)
                {
                    StepListCnt1.SetDispPattern(tmp.Id, 1);
                    BCastSelectBtn1.IsChecked = true;
                    _MainVM.PatternChartGraphRenew(tmp.Id, _PatternVM.SelectOutput);
                }
            }
        }

        //チャンネル2表示
        private void SelectBroadCastBtn2_Click(object sender, RoutedEventArgs e)
        {
            // Switches the pattern-grid preview to output 2. For a single-output pattern the
            // toggle is pushed back to output 1 and nothing else changes.
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;

            if (tmp != null)
            {
                if (tmp.Output == 1)
                {
                    BCastSelectBtn1.IsChecked = true;
                    return;
                }
                if (_PatternVM.SelectOutput != 2)
                {
                    _PatternVM.SelectOutput = 2;
                    DailyPattern tmp2 = MyDataGrid.SelectedItem as DailyPattern;
                    if (tmp2 != null)
                    {
                        if (tmp2 != null)
                        {
                            StepListCnt1.SetDispPattern(tmp2.Id, 2);
                            _MainVM.PatternChartGraphRenew(tmp2.Id, _PatternVM.SelectOutput);
                        }
                    }
                }
            }
        }

        //チャンネル1表示
        private void SelectBroadCastBtn3_Click(object sender, RoutedEventArgs e)
        {
            // Output-1 toggle in the step views. The editor is stored first, and in the list tab
            // output 2 is validated with CheckStepCorrect "2". On failure the output-2 toggles are
            // re-checked, so the UI keeps showing output 2.
            if (_PatternVM.SelectOutput != 1)
            {
                AutoResetWaitCursor.Start();
                if (SaveStepNextErrDisp() == false)
                {
                    BCastSelectBtn2List.IsChecked = true;
                    BCastSelectBtn2Chart.IsChecked = true;
                    return;
                }
                if (TabPatternList.IsSelected)
                {
                    if (_PatternVM.CheckStepCorrect(SelectPatternNum, "2") == false)
                    {
                        BCastSelectBtn2List.IsChecked = true;
                        return;
                    }
                }

                StepEditCanvas.Visibility = Visibility.Hidden;
                _PatternVM.SelectOutput = 1;
                CtrlStepListPage2.SetDispPattern(SelectPatternNum, _PatternVM.SelectOutput);
                _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            }
        }
        //チャンネル2表示
        private void SelectBroadCastBtn4_Click(object sender, RoutedEventArgs e)
        {
            // Output-2 toggle in the step views, refused for a single-output pattern by
            // re-checking the output-1 toggles. Otherwise the same store and check as
            // SelectBroadCastBtn3_Click run, with "1" checked in the list tab, before switching to
            // output 2.
            if ((_PatternVM.PatternMultiOutput == 1))
            {
                BCastSelectBtn1Chart.IsChecked = true;
                BCastSelectBtn1List.IsChecked = true;
                return;
            }
            if (_PatternVM.SelectOutput != 2)
            {
                AutoResetWaitCursor.Start();
                if (SaveStepNextErrDisp() == false)
                {
                    BCastSelectBtn1Chart.IsChecked = true;
                    BCastSelectBtn1List.IsChecked = true;
                    return;
                }
                if (TabPatternList.IsSelected)
                {
                    if (_PatternVM.CheckStepCorrect(SelectPatternNum, "1") == false)
                    {
                        BCastSelectBtn1List.IsChecked = true;
                        return;
                    }
                }

                StepEditCanvas.Visibility = Visibility.Hidden;
                _PatternVM.SelectOutput = 2;
                CtrlStepListPage2.SetDispPattern(SelectPatternNum, _PatternVM.SelectOutput);
                _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);
            }
        }
        //パターン削除
        private void MenuDelPtnBtn_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected pattern through MainViewModel, then clears the preview list and
            // graph and resets the output toggles; a negative id deletes nothing. The edit button
            // is disabled whether or not anything was deleted.
            var tmp = MyDataGrid.SelectedItem as DailyPattern;
            if (tmp != null)
            {
                int selectId = tmp.Id;

                if (0 <= selectId)
                {
                    _MainVM.DelPattern(selectId);

                    //ステップリストで表示させていたものをクリアさせる。
                    StepListCnt1.SetDispPattern(-1, 1);
                    _MainVM.ChartGraphClear();

                    BCastSelectBtn1.IsChecked = true;
                    BCastSelectBtn2.IsEnabled = false;
                    BCastGraph1A.InitScrollPosition(null, null);
                }
            }

            //パターン編集ボタンを無効化
            EditPtnBtn.IsEnabled = false;
        }

        //パターンペースト
        private void MenuPastePtnBtn_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the selected pattern's steps and name with those of the pattern marked by
            // CopyPatternNo, filtered by CopyPatternType. Nothing changes when no row is selected
            // or no copy mode has been set.
            AutoResetWaitCursor.Start();
            // The marked source can be gone by now, for example after MenuDelPtnBtn_Click. In that
            // case the grid selection is cleared and editing is disabled.
            if (_MainVM.GetPattern(CopyPatternNo)  == null)
            {
                ClearSelectPattern();
                MyDataGrid.SelectedIndex = -1;
                //パターン編集ボタンを無効化
                EditPtnBtn.IsEnabled = false;
                return;
            }
            ObservableCollection<PatternStep> stepData = _MainVM.GetPattern(CopyPatternNo).GetStepList();


            if (MyDataGrid.SelectedItem == null)
            {
                return;
            }

            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;

            if (tmp != null)
            {
                if (CopyPatternType == -1)
                {
                    return;
                }
                // The target's existing steps are discarded by replacing StepList with an empty
                // collection before copying.
                tmp.StepList = new ObservableCollection<PatternStep>();
                tmp.RefreshStepNum();
                tmp.Name = _MainVM.GetPattern(CopyPatternNo).Name;

                //2出力の設定変更
                DailyPattern copyDaily = _MainVM.GetPattern(CopyPatternNo);

                if (copyDaily != null)
                {
                    // Copying both outputs, or output 2 alone, turns the target into a two-output
                    // pattern. Copying output 1 alone keeps the target's own output setting.
                    if (CopyPatternType == 0 || CopyPatternType == 2)
                    {
                        tmp.Output = 2;
                    }
                }

                if (CopyPatternType == 0 || CopyPatternType == 1 || CopyPatternType == 2)
                {
                    //ペースト
                    int stepNum = 0;
                    foreach (PatternStep mStepData in stepData)
                    {
                        // Steps of the output left out by the copy mode are skipped: mode 1 skips
                        // output "2" steps and mode 2 skips output "1" steps.
                        if (CopyPatternType == 1 && mStepData.Output == "2")
                        {
                            continue;
                        }
                        if (CopyPatternType == 2 && mStepData.Output == "1")
                        {
                            continue;
                        }

                        PatternStep step = new PatternStep(stepNum, GetMultiOutputString());
                        // A two-output target keeps each step's own output; a single-output target
                        // puts every step on output "1".
                        if (tmp.Output == 2)
                        {
                            step.Output = mStepData.Output;
                        }
                        else
                        {
                            step.Output = "1";
                        }
                        // Pasted steps are numbered in copy order from 1, so three copied steps
                        // become 1, 2 and 3, whatever numbers they had in the source.
                        step.StepNo = stepNum + 1;
                        step.StepType = mStepData.StepType;
                        step.Shuffle = mStepData.Shuffle;
                        step.StepStartTime.Hour = mStepData.StepStartTime.Hour;
                        step.StepStartTime.Minute = mStepData.StepStartTime.Minute;
                        step.StepStartTime.Second = mStepData.StepStartTime.Second;
                        step.StepEndTime.Hour = mStepData.StepEndTime.Hour;
                        step.StepEndTime.Minute = mStepData.StepEndTime.Minute;
                        step.StepEndTime.Second = mStepData.StepEndTime.Second;
                        step.EndType = mStepData.EndType;
                        step.Volume = mStepData.Volume;
                        step.PlayNo = mStepData.PlayNo;
                        step.PlayTime = mStepData.PlayTime;
                        step.UsePlayList = mStepData.UsePlayList;
                        step.Preset = mStepData.Preset;
                        step.OutputAudio1ch = mStepData.OutputAudio1ch;
                        step.OutputAudio2ch = mStepData.OutputAudio2ch;
                        step.Name = mStepData.Name;

                        step.FileFolder = mStepData.FileFolder;
                        step.IntervalMin = mStepData.IntervalMin;
                        step.IntervalSec = mStepData.IntervalSec;
                        step.EnableCast1 = mStepData.EnableCast1;
                        step.EnableCast2 = mStepData.EnableCast2;
                        step.OutputTerminal01 = mStepData.OutputTerminal01;
                        step.OutputTerminal02 = mStepData.OutputTerminal02;
                        step.OutputTerminal03 = mStepData.OutputTerminal03;
                        step.OutputTerminal04 = mStepData.OutputTerminal04;
                        step.OutputTerminal05 = mStepData.OutputTerminal05;
                        step.OutputTerminal06 = mStepData.OutputTerminal06;
                        step.OutputTerminal07 = mStepData.OutputTerminal07;
                        step.OutputTerminal08 = mStepData.OutputTerminal08;
                        step.OutputTerminal11 = mStepData.OutputTerminal11;
                        step.OutputTerminal12 = mStepData.OutputTerminal12;
                        step.OutputTerminal13 = mStepData.OutputTerminal13;
                        step.OutputTerminal14 = mStepData.OutputTerminal14;
                        step.OutputTerminal15 = mStepData.OutputTerminal15;
                        step.OutputTerminal16 = mStepData.OutputTerminal16;
                        step.OutputTerminal17 = mStepData.OutputTerminal17;
                        step.OutputTerminal18 = mStepData.OutputTerminal18;
                        step.OutputTerminal21 = mStepData.OutputTerminal21;
                        step.OutputTerminal22 = mStepData.OutputTerminal22;
                        step.OutputTerminal23 = mStepData.OutputTerminal23;
                        step.OutputTerminal24 = mStepData.OutputTerminal24;
                        step.OutputTerminal25 = mStepData.OutputTerminal25;
                        step.OutputTerminal26 = mStepData.OutputTerminal26;
                        step.OutputTerminal27 = mStepData.OutputTerminal27;
                        step.OutputTerminal28 = mStepData.OutputTerminal28;


                        // When a single-output source lands in a two-output target, the second
                        // audio channel and terminals 05-08, 15-18 and 25-28 are switched off on
                        // each copied step.
                        if (tmp.Output == 2 && copyDaily.Output == 1)
                        {
                            step.OutputAudio2ch = false;
                            step.OutputTerminal05 = false;
                            step.OutputTerminal06 = false;
                            step.OutputTerminal07 = false;
                            step.OutputTerminal08 = false;
                            step.OutputTerminal15 = false;
                            step.OutputTerminal16 = false;
                            step.OutputTerminal17 = false;
                            step.OutputTerminal18 = false;
                            step.OutputTerminal25 = false;
                            step.OutputTerminal26 = false;
                            step.OutputTerminal27 = false;
                            step.OutputTerminal28 = false;
                        }



                        tmp.AddStep(step);
                        stepNum++;
                    }
                    // The grid handler is reused to redraw the target pattern's preview on output
                    // 1.
                    MyDataGrid_CurrentCellChanged(null, null);

                    //パターン編集ボタンを有効化
                    EditPtnBtn.IsEnabled = true;
                    return;
                }
            }
            else
            {
                ClearSelectPattern();
                MyDataGrid.SelectedIndex = -1;
                //パターン編集ボタンを無効化
                EditPtnBtn.IsEnabled = false;
                return;
            }
        }

        /// <summary>
        /// 選択中のパターンを解除する
        /// </summary>
        private void ClearSelectPattern()
        {
            // Blanks the preview list (pattern -1) and the graph, returns the toggles to output 1
            // and disables output 2.
            StepListCnt1.SetDispPattern(-1, 1);
            BCastSelectBtn2.IsEnabled = false;
            _MainVM.ChartGraphClear();
            BCastSelectBtn1.IsChecked = true;
        }

        private void CopyDefaultOutput(object sender, RoutedEventArgs e)
        {
            // Replaces the edited step's output flags with the defaults from LoadOutputDefault;
            // the stored step changes only at the next save.
            _EditStep.LoadOutputDefault();
        }

        // 2021.12.5 設定が正解かチェックを行う処理
        public bool SaveStepCheck()
        {
            // Silent version of the first two StepErrCheck tests. It returns false, without a
            // message, when a timed step ends at or before its start or when an audio step has
            // neither audio channel. A hidden editor counts as valid. It does not check PlayNo or
            // the control terminals.
            if (StepEditCanvas.Visibility != Visibility.Visible)
            {
                return true;
            }
            if (_EditStep.EndType == "time")
            {
                // Times are compared in seconds from midnight. 10:00:00 to 10:00:00 gives 36000
                // and 36000, which fails because the end must be strictly later.
                int startTime = _EditStep.StepStartTime.Hour * 3600 + _EditStep.StepStartTime.Minute * 60 + _EditStep.StepStartTime.Second;
                int endTime = _EditStep.StepEndTime.Hour * 3600 + _EditStep.StepEndTime.Minute * 60 + _EditStep.StepEndTime.Second;
                if (endTime <= startTime)
                {
                    return false;
                }
            }

            // Step types 0 to 2 need an audio channel; in StepErrCheck any other type goes to the
            // terminal test instead.
            if ((0 <= _EditStep.StepType) && (_EditStep.StepType <= 2))
            {
                if ((_EditStep.OutputAudio1ch == false) && (_EditStep.OutputAudio2ch == false))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ステップエラー判定
        /// </summary>
        /// <returns></returns>
        public bool StepErrCheck()
        {
            // Validates the edited step and shows a modal error for the first problem found. The
            // checks are: end not after start for timed steps; no audio channel, or no source
            // (PlayNo 0), for types 0 to 2; and no terminal for any other type. Returns true when
            // the editor is hidden.
            if (StepEditCanvas.Visibility != Visibility.Visible)
            {
                return true;
            }
            if (_EditStep.EndType == "time")
            {
                int startTime;
                int endTime;
                startTime = _EditStep.StepStartTime.Hour * 3600 + _EditStep.StepStartTime.Minute * 60 + _EditStep.StepStartTime.Second;
                endTime = _EditStep.StepEndTime.Hour * 3600 + _EditStep.StepEndTime.Minute * 60 + _EditStep.StepEndTime.Second;
                if (endTime <= startTime)
                {
                    MessageWindow mWindow =  new MessageWindow("エラー", "終了時刻は、開始時刻より後ろに設定してください。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return false;
                }
            }

            //2023.11.20 チャイム、音楽の音声出力設定、音源未設定エラー表示を制御出力と合わせて修正
            if ((0 <= _EditStep.StepType) && (_EditStep.StepType <= 2))
            {
                if ((_EditStep.OutputAudio1ch == false) && (_EditStep.OutputAudio2ch == false))
                {
                    MessageWindow mWindow = new MessageWindow("エラー", "有効な音声出力がありません。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return false;
                }

                if (_EditStep.PlayNo == 0)
                {
                    MessageWindow mWindow = new MessageWindow("エラー", "音源選択が未選択です。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return false;
                }
            }
            else
            {
                // All 24 terminals are tested, and one set flag is enough to pass.
                if ((_EditStep.OutputTerminal01 == false) && (_EditStep.OutputTerminal02 == false) && (_EditStep.OutputTerminal03 == false) && (_EditStep.OutputTerminal04 == false) && (_EditStep.OutputTerminal05 == false) && (_EditStep.OutputTerminal06 == false) && (_EditStep.OutputTerminal07 == false) && (_EditStep.OutputTerminal08 == false) && (_EditStep.OutputTerminal11 == false) && (_EditStep.OutputTerminal12 == false) && (_EditStep.OutputTerminal13 == false) && (_EditStep.OutputTerminal14 == false) && (_EditStep.OutputTerminal15 == false) && (_EditStep.OutputTerminal16 == false) && (_EditStep.OutputTerminal17 == false) && (_EditStep.OutputTerminal18 == false) && (_EditStep.OutputTerminal21 == false) && (_EditStep.OutputTerminal22 == false) && (_EditStep.OutputTerminal23 == false) && (_EditStep.OutputTerminal24 == false) && (_EditStep.OutputTerminal25 == false) && (_EditStep.OutputTerminal26 == false) && (_EditStep.OutputTerminal27 == false) && (_EditStep.OutputTerminal28 == false))
                {

                    MessageWindow mWindow = new MessageWindow("エラー", "有効な制御出力がありません。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ステップ情報を保存する、駅エラーが出た場合には「FALSE」を返却
        /// </summary>
        /// <returns></returns>
        private bool SaveStepNextErrDisp(bool disp = true,bool stepSort = true)
        {
            // Writes _EditStep back into the stored step with the same number and output. Nothing
            // happens while the editor is hidden. With disp true, a failed validation returns
            // false before anything is written; field handlers pass false so that a half-finished
            // edit is still stored.
            if (StepEditCanvas.Visibility != Visibility.Visible)
            {
                return true;
            }

            if (disp == true)
            {
                if(StepErrCheck() == false)
                {
                    return false;
                }
            }

            // ChangePtnFlg is captured here and restored on both exits, so the write-back leaves
            // the flag as it was. Changes are marked elsewhere, for example by
            // StepNameTb_TextChanged.
            bool memFlg = _MainVM.ChangePtnFlg;
            // The stored step is found by EditStepNo and output. If none matches, the method still
            // reports success.
            PatternStep tmp = _MainVM.GetPattern(SelectPatternNum).GetStep(_PatternVM.EditStepNo, GetMultiOutputString());
            if (tmp != null)
            {
                tmp.StepType = _EditStep.StepType;
                tmp.Volume = _EditStep.Volume;
                tmp.EndType = _EditStep.EndType;
                tmp.StepStartTime.Hour = _EditStep.StepStartTime.Hour;
                tmp.StepStartTime.Minute = _EditStep.StepStartTime.Minute;
                tmp.StepStartTime.Second = _EditStep.StepStartTime.Second;
                tmp.StepEndTime.Hour = _EditStep.StepEndTime.Hour;
                tmp.StepEndTime.Minute = _EditStep.StepEndTime.Minute;
                tmp.StepEndTime.Second = _EditStep.StepEndTime.Second;
                tmp.PlayTime = _EditStep.PlayTime;
                tmp.UsePlayList = _EditStep.UsePlayList;
                tmp.PlayNo = _EditStep.PlayNo;
                tmp.Shuffle = _EditStep.Shuffle;
                tmp.Preset = _EditStep.Preset;

                tmp.FileFolder = _EditStep.FileFolder;
                tmp.Name = CharacterCode.CheckMojiLength(_EditStep.Name, 14); //文字列の長さをJISコードの14バイトで収まるように制限

                tmp.IntervalMin = _EditStep.IntervalMin;
                tmp.IntervalSec = _EditStep.IntervalSec;
                tmp.FileLength = _EditStep.FileLength;
                tmp.TmpPlayName = _EditStep.TmpPlayName;

                tmp.OutputAudio1ch = _EditStep.OutputAudio1ch;
                tmp.OutputAudio2ch = _EditStep.OutputAudio2ch;
                tmp.OutputTerminal01 = _EditStep.OutputTerminal01;
                tmp.OutputTerminal02 = _EditStep.OutputTerminal02;
                tmp.OutputTerminal03 = _EditStep.OutputTerminal03;
                tmp.OutputTerminal04 = _EditStep.OutputTerminal04;
                tmp.OutputTerminal05 = _EditStep.OutputTerminal05;
                tmp.OutputTerminal06 = _EditStep.OutputTerminal06;
                tmp.OutputTerminal07 = _EditStep.OutputTerminal07;
                tmp.OutputTerminal08 = _EditStep.OutputTerminal08;
                tmp.OutputTerminal11 = _EditStep.OutputTerminal11;
                tmp.OutputTerminal12 = _EditStep.OutputTerminal12;
                tmp.OutputTerminal13 = _EditStep.OutputTerminal13;
                tmp.OutputTerminal14 = _EditStep.OutputTerminal14;
                tmp.OutputTerminal15 = _EditStep.OutputTerminal15;
                tmp.OutputTerminal16 = _EditStep.OutputTerminal16;
                tmp.OutputTerminal17 = _EditStep.OutputTerminal17;
                tmp.OutputTerminal18 = _EditStep.OutputTerminal18;
                tmp.OutputTerminal21 = _EditStep.OutputTerminal21;
                tmp.OutputTerminal22 = _EditStep.OutputTerminal22;
                tmp.OutputTerminal23 = _EditStep.OutputTerminal23;
                tmp.OutputTerminal24 = _EditStep.OutputTerminal24;
                tmp.OutputTerminal25 = _EditStep.OutputTerminal25;
                tmp.OutputTerminal26 = _EditStep.OutputTerminal26;
                tmp.OutputTerminal27 = _EditStep.OutputTerminal27;
                tmp.OutputTerminal28 = _EditStep.OutputTerminal28;


                //選択中のスケジュールのグラフを再設定
                _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);

                // Sorting may reorder steps, so the stored step is reselected in the chart list
                // afterwards. Grid_MouseEnter passes stepSort false to store without moving the
                // selection.
                if (stepSort == true)
                {
                    //2021.12.8 ステップを終了時間が早く終わるように並び変える
                    _MainVM.GetPattern(SelectPatternNum).SortStep();
                    CtrlStepListPage2.SelectStep(tmp);

                }
                
                //オーバーラップエラー判定
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();

                _MainVM.ChangePtnFlg = memFlg;
                return true;
            }
            else
            {
                _MainVM.ChangePtnFlg = memFlg;
                return true;
            }
        }

        /// <summary>
        /// ステップを保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveStepBtn_Click(object sender, RoutedEventArgs e)
        {
            // Explicit save of the edited step. For timed steps the end must be after the start,
            // and types 0 to 2 need at least one audio channel; on failure a message is shown and
            // the method stops. Then it copies the same fields as SaveStepNextErrDisp, but does
            // not check PlayNo or terminals, restore ChangePtnFlg or reselect after sorting.
            PatternStep tmp;
            if (_EditStep.EndType == "time")
            {
                int startTime;
                int endTime;
                startTime = _EditStep.StepStartTime.Hour * 3600 + _EditStep.StepStartTime.Minute * 60 + _EditStep.StepStartTime.Second;
                endTime = _EditStep.StepEndTime.Hour * 3600 + _EditStep.StepEndTime.Minute * 60 + _EditStep.StepEndTime.Second;
                if (endTime <= startTime)
                {
                    MessageWindow mWindow = new MessageWindow("エラー", "終了時刻は、開始時刻より後ろに設定してください。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return;
                }
            }

            if ((0 <= _EditStep.StepType) && (_EditStep.StepType <= 2))
            {
                if ((_EditStep.OutputAudio1ch == false) && (_EditStep.OutputAudio2ch == false))
                {
                    MessageWindow mWindow = new MessageWindow("エラー", "有効な音声出力がありません。");
                    mWindow.Owner = _MainVM.MainOwner;
                    mWindow.ShowDialog();
                    return;
                }
            }

            tmp = _MainVM.GetPattern(SelectPatternNum).GetStep(_PatternVM.EditStepNo, GetMultiOutputString());
            if (tmp != null)
            {
                tmp.StepType = _EditStep.StepType;
                tmp.Volume = _EditStep.Volume;
                tmp.EndType = _EditStep.EndType;
                tmp.StepStartTime.Hour = _EditStep.StepStartTime.Hour;
                tmp.StepStartTime.Minute = _EditStep.StepStartTime.Minute;
                tmp.StepStartTime.Second = _EditStep.StepStartTime.Second;
                tmp.StepEndTime.Hour = _EditStep.StepEndTime.Hour;
                tmp.StepEndTime.Minute = _EditStep.StepEndTime.Minute;
                tmp.StepEndTime.Second = _EditStep.StepEndTime.Second;
                tmp.PlayTime = _EditStep.PlayTime;
                tmp.UsePlayList = _EditStep.UsePlayList;
                tmp.PlayNo = _EditStep.PlayNo;
                tmp.Shuffle = _EditStep.Shuffle;
                tmp.Preset = _EditStep.Preset;
                
                tmp.FileFolder = _EditStep.FileFolder;
                tmp.Name = CharacterCode.CheckMojiLength(_EditStep.Name, 14); //文字列の長さをJISコードの14バイトで収まるように制限

                tmp.IntervalMin = _EditStep.IntervalMin;
                tmp.IntervalSec = _EditStep.IntervalSec;
                tmp.FileLength = _EditStep.FileLength;
                tmp.TmpPlayName = _EditStep.TmpPlayName;

                tmp.OutputAudio1ch = _EditStep.OutputAudio1ch;
                tmp.OutputAudio2ch = _EditStep.OutputAudio2ch;
                tmp.OutputTerminal01 = _EditStep.OutputTerminal01;
                tmp.OutputTerminal02 = _EditStep.OutputTerminal02;
                tmp.OutputTerminal03 = _EditStep.OutputTerminal03;
                tmp.OutputTerminal04 = _EditStep.OutputTerminal04;
                tmp.OutputTerminal05 = _EditStep.OutputTerminal05;
                tmp.OutputTerminal06 = _EditStep.OutputTerminal06;
                tmp.OutputTerminal07 = _EditStep.OutputTerminal07;
                tmp.OutputTerminal08 = _EditStep.OutputTerminal08;
                tmp.OutputTerminal11 = _EditStep.OutputTerminal11;
                tmp.OutputTerminal12 = _EditStep.OutputTerminal12;
                tmp.OutputTerminal13 = _EditStep.OutputTerminal13;
                tmp.OutputTerminal14 = _EditStep.OutputTerminal14;
                tmp.OutputTerminal15 = _EditStep.OutputTerminal15;
                tmp.OutputTerminal16 = _EditStep.OutputTerminal16;
                tmp.OutputTerminal17 = _EditStep.OutputTerminal17;
                tmp.OutputTerminal18 = _EditStep.OutputTerminal18;
                tmp.OutputTerminal21 = _EditStep.OutputTerminal21;
                tmp.OutputTerminal22 = _EditStep.OutputTerminal22;
                tmp.OutputTerminal23 = _EditStep.OutputTerminal23;
                tmp.OutputTerminal24 = _EditStep.OutputTerminal24;
                tmp.OutputTerminal25 = _EditStep.OutputTerminal25;
                tmp.OutputTerminal26 = _EditStep.OutputTerminal26;
                tmp.OutputTerminal27 = _EditStep.OutputTerminal27;
                tmp.OutputTerminal28 = _EditStep.OutputTerminal28;


                //選択中のスケジュールのグラフを再設定
                _MainVM.PatternChartGraphRenew(SelectPatternNum, _PatternVM.SelectOutput);

                _MainVM.GetPattern(SelectPatternNum).SortStep();
                //オーバーラップエラー判定
                _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
            }
        }

        /// <summary>
        /// 開始時刻を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveStartTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Applies the start time from StartInput. When the new start reaches the end, the end
            // moves to one second after the start, or equals it at 23:59:59 (86399 s).
            int hour = 0;
            int minute = 0;
            int second = 0;
            int addSecond;

            //Canvas上のTimeRollから時刻を取得
            StartInput.GetTime(ref hour, ref minute, ref second);
            int startTime = second + minute * 60 + hour * 3600;
            int endTime = _EditStep.StepEndTime.Second + _EditStep.StepEndTime.Minute * 60 + _EditStep.StepEndTime.Hour * 3600;
            _EditStep.StepStartTime.Hour = hour;
            _EditStep.StepStartTime.Minute = minute;
            _EditStep.StepStartTime.Second = second;
            // Example: an end of 10:00:00 and a new start of 10:00:30 give 36030 >= 36000, so the
            // end becomes 36031 s, which is 10:00:31.
            if (endTime <= startTime)
            {
                addSecond = startTime;
                if (startTime != 86399)
                {
                    addSecond++;
                }
                _EditStep.StepEndTime.Hour = addSecond / 3600;
                _EditStep.StepEndTime.Minute = (addSecond % 3600) / 60;
                _EditStep.StepEndTime.Second = addSecond % 60;
            }

            // A timed step may not start at 23:59:59. The start drops to 23:59:58, while the end
            // stays at 23:59:59 from the adjustment above, so the end is still after the start.
            if ((_EditStep.EndType == "time") && (_EditStep.StepStartTime.Second == 59) && (_EditStep.StepStartTime.Minute == 59) && (_EditStep.StepStartTime.Hour == 23))
            {
                _EditStep.StepStartTime.Second = 58;
            }

            // Stored without validation, then sorted. The number of the still-selected step is
            // then read back into EditStepNo and the editor copy, so later saves find the right
            // step.
            SaveStepNextErrDisp(false);

            //StepInfoをDatagridで選択しているデータを再設定
            _PatternVM.EditStepNo = CtrlStepListPage2.GetSelectStepNo();
            _EditStep.StepNo = _PatternVM.EditStepNo;
            CtrlStepListPage2.ScrollToSelectedItem();
        }

        /// <summary>
        /// 制御のTimeRollから開始時刻を取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCtrlStartTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same as SaveStartTimeBtn_Click but reads the control editor's StartInput2. Here a
            // 23:59:59 start moves to 23:59:58 whatever the end type.
            int hour = 0;
            int minute = 0;
            int second = 0;
            int addSecond;

            //Canvas上のTimeRollから時刻を取得
            StartInput2.GetTime(ref hour, ref minute, ref second);
            int startTime = second + minute * 60 + hour * 3600;
            int endTime = _EditStep.StepEndTime.Second + _EditStep.StepEndTime.Minute * 60 + _EditStep.StepEndTime.Hour * 3600;
            _EditStep.StepStartTime.Hour = hour;
            _EditStep.StepStartTime.Minute = minute;
            _EditStep.StepStartTime.Second = second;
            if (endTime <= startTime)
            {
                addSecond = startTime;
                if (startTime != 86399)
                {
                    addSecond++;
                }
                _EditStep.StepEndTime.Hour = addSecond / 3600;
                _EditStep.StepEndTime.Minute = (addSecond % 3600) / 60;
                _EditStep.StepEndTime.Second = addSecond % 60;
            }
            if ((_EditStep.StepStartTime.Second == 59) && (_EditStep.StepStartTime.Minute == 59) && (_EditStep.StepStartTime.Hour == 23))
            {
                _EditStep.StepStartTime.Second = 58;
            }
            SaveStepNextErrDisp(false);

            //StepInfoをDatagridで選択しているデータを再設定
            _PatternVM.EditStepNo = CtrlStepListPage2.GetSelectStepNo();
            _EditStep.StepNo = _PatternVM.EditStepNo;
            CtrlStepListPage2.ScrollToSelectedItem();
        }

        //終了時刻を取得する
        private void EditEndTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the end-time roll with the edited step's current end before the user changes
            // it.
            EndInput.setTime(_EditStep.StepEndTime.Hour, _EditStep.StepEndTime.Minute, _EditStep.StepEndTime.Second);
        }

        /// <summary>
        /// Canvasの時刻をステップ情報のTimeRollに設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditCtrlEndTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            EndInput2.setTime(_EditStep.StepEndTime.Hour, _EditStep.StepEndTime.Minute, _EditStep.StepEndTime.Second);
        }

        //終了時刻を設定する
        private void SaveEndTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Applies the end time from EndInput. An end at or before the start is replaced by one
            // second after the start, so a start of 09:00:00 with a chosen end of 08:59:00 gives
            // 09:00:01.
            int hour = 0;
            int minute = 0;
            int second = 0;
            int addSecond;

            EndInput.GetTime(ref hour, ref minute, ref second);
            int endTime = second + minute * 60 + hour * 3600;
            int startTime = _EditStep.StepStartTime.Hour * 3600 + _EditStep.StepStartTime.Minute * 60 + _EditStep.StepStartTime.Second;
            if (endTime <= startTime)
            {
                addSecond = startTime;
                addSecond++;
                _EditStep.StepEndTime.Hour = addSecond / 3600;
                _EditStep.StepEndTime.Minute = (addSecond % 3600) / 60;
                _EditStep.StepEndTime.Second = addSecond % 60;
            }
            else
            {
                _EditStep.StepEndTime.Hour = hour;
                _EditStep.StepEndTime.Minute = minute;
                _EditStep.StepEndTime.Second = second;
            }
            SaveStepNextErrDisp(false);
        }

        /// <summary>
        /// 制御のTimeRollから終了時刻を取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCtrlEndTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Control-editor version of SaveEndTimeBtn_Click; it reads EndInput2 and applies the
            // same correction.
            int hour = 0;
            int minute = 0;
            int second = 0;
            int addSecond;

            EndInput2.GetTime(ref hour, ref minute, ref second);
            int endTime = second + minute * 60 + hour * 3600;
            int startTime = _EditStep.StepStartTime.Hour * 3600 + _EditStep.StepStartTime.Minute * 60 + _EditStep.StepStartTime.Second;
            if (endTime <= startTime)
            {
                addSecond = startTime;
                addSecond++;
                _EditStep.StepEndTime.Hour = addSecond / 3600;
                _EditStep.StepEndTime.Minute = (addSecond % 3600) / 60;
                _EditStep.StepEndTime.Second = addSecond % 60;
            }
            else
            {
                _EditStep.StepEndTime.Hour = hour;
                _EditStep.StepEndTime.Minute = minute;
                _EditStep.StepEndTime.Second = second;
            }
            SaveStepNextErrDisp(false);
        }

        //開始時刻を入れるやつ
        private void EditStartTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the start roll from the edited step before it is changed.
            StartInput.setTime(_EditStep.StepStartTime.Hour, _EditStep.StepStartTime.Minute, _EditStep.StepStartTime.Second);
        }

        /// <summary>
        /// 制御のStartTimeRollにステップのStartTimeを設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditCtrlStartTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            StartInput2.setTime(_EditStep.StepStartTime.Hour, _EditStep.StepStartTime.Minute, _EditStep.StepStartTime.Second);
        }

        private void EditIntervalBtn_Click(object sender, RoutedEventArgs e)
        {
            // Loads the interval input from the edited step. SaveIntervalBtn_Click writes the
            // minute and second back into the editor copy only.
            IntervalInput.Set(_EditStep.IntervalMin, _EditStep.IntervalSec);
        }

        private void SaveIntervalBtn_Click(object sender, RoutedEventArgs e)
        {
            _EditStep.IntervalMin = IntervalInput.GetMinute();
            _EditStep.IntervalSec = IntervalInput.GetSecond();
        }

        //パターン出力１コピー
        private void PatternCopyOutput1(object sender, RoutedEventArgs e)
        {
            // The three copy handlers record the copy mode and the selected pattern's id. With no
            // row selected the previous CopyPatternNo stays, so a later paste uses the earlier
            // source with the new mode.
            CopyPatternType = 1;
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;
            if (tmp != null)
            {
                CopyPatternNo = tmp.Id;
            }
        }

        //パターン出力２コピー
        private void PatternCopyOutput2(object sender, RoutedEventArgs e)
        {
            CopyPatternType = 2;
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;
            if (tmp != null)
            {
                CopyPatternNo = tmp.Id;
            }
        }

        //パターン出力1,2コピー
        private void PatternCopyOutputBoth(object sender, RoutedEventArgs e)
        {
            CopyPatternType = 0;
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;
            if (tmp != null)
            {
                CopyPatternNo = tmp.Id;
            }
        }

        /// <summary>
        /// 終了時刻指定選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetEndTimeBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to an end time shows the time tab and hides the repeat tab. It applies the
            // 23:59:59 start rule, then stores the step without validation.
            SetPlayNumTab.Visibility = Visibility.Hidden;
            SetPlayTimeTab.Visibility = Visibility.Visible;
            _EditStep.EndType = "time";

            //23:59:59時間指定が出来ないように修正
            if ((_EditStep.StepStartTime.Hour == 23) && (_EditStep.StepStartTime.Minute == 59) && (_EditStep.StepStartTime.Second == 59))
            {
                _EditStep.StepStartTime.Second = 58;
            }
            SaveStepNextErrDisp(false);
        }

        /// <summary>
        /// 繰り返し回数指定選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetEndNumOfTimeBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to a repeat count stores EndType "repeat" and saves without validation. No
            // start-time limit applies.
            SetPlayNumTab.Visibility = Visibility.Visible;
            SetPlayTimeTab.Visibility = Visibility.Hidden;
            _EditStep.EndType = "repeat";
            SaveStepNextErrDisp(false);
        }

        //ステップ編集中かどうかの判定フラグ
        private bool LoadStep
        {
            // True only while DispStepInfo fills the editor, so handlers can tell loading apart
            // from user edits.
            get;set;
        }

        //ステップ編集タブの設定値が切り替われば保存するように修正
        //種類別チェック
        private void StepTypeSelectChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts to a step type change made by the user. It is skipped while a step is
            // loading, before the canvas has a height, or without an editor copy. Moving to an
            // audio type resets the source to file mode with PlayNo 0, the end type to repeat, and
            // shuffle to normal.
            if (!LoadStep && 0 < StepEditCanvas.ActualHeight && null != _EditStep)
            {
                if ((int)PatternStepType.CTRLOUT == _EditStep.StepType)
                {
                    EditFileGrid.Visibility = Visibility.Hidden;
                    EditCtrlGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    EditFileGrid.Visibility = Visibility.Visible;
                    EditCtrlGrid.Visibility = Visibility.Hidden;
                    _EditStep.UsePlayList = (int)UsePlayListType.USE_FILE;
                    SelectFileRBtn.IsChecked = true;
                    // StepEndType2 is the button that DispStepInfo checks for any end type other
                    // than "time".
                    StepEndType2.IsChecked = true;
                    _EditStep.PlayNo = 0;
                    PlayName = "";
                    PlayInfo = "";
                    _EditStep.Shuffle = (int)ShuffleType.NORMAL;
                }

                // Control steps and timed steps follow the same 23:59:59 start rule.
                if ((_EditStep.StepType == (int)PatternStepType.CTRLOUT) || (_EditStep.EndType == "time"))
                {
                    //23:59:59時間指定が出来ないように修正
                    if ((_EditStep.StepStartTime.Hour == 23) && (_EditStep.StepStartTime.Minute == 59) && (_EditStep.StepStartTime.Second == 59))
                    {
                        _EditStep.StepStartTime.Second = 58;
                    }
                }
            }
            // The save runs even when the guard above skipped the type handling.
            SaveStepNextErrDisp(false);
        }

        // ラジオＢＴＮー通常ファイル
        private void File_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to a single file clears the source and labels only when the mode actually
            // changes, so DispStepInfo re-checking the button for a loaded step keeps its PlayNo.
            if (_EditStep != null)
            {
                if (_EditStep.UsePlayList != (int)UsePlayListType.USE_FILE)
                {
                    _EditStep.UsePlayList = (int)UsePlayListType.USE_FILE;
                    _EditStep.PlayNo = 0;
                    PlayName = "";
                    PlayInfo = "";
                }
            }
        }

        // ラジオＢＴＮープレイリスト
        private void Playlist_Checked(object sender, RoutedEventArgs e)
        {
            // Playlist counterpart of File_Checked, with the same reset only on an actual change.
            if (_EditStep != null)
            {
                if (_EditStep.UsePlayList != (int)UsePlayListType.USE_LIST)
                {
                    _EditStep.UsePlayList = (int)UsePlayListType.USE_LIST;
                    _EditStep.PlayNo = 0;
                    PlayName = "";
                    PlayInfo = "";
                }
            }
        }

        /// <summary>
        /// 日毎スケジュールを変更し、入力チェッをしないといけないので
        /// 修正した。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StepListLeft_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Called when a binding in the step list grid writes a value back to its source.
            // Overlap detection reruns on the selected pattern, so cell edits are checked at once.
            DailyPattern tmp = MyDataGrid.SelectedItem as DailyPattern;
            if(tmp != null)
            {
                tmp.DetectOverlap();
            }

            return;
        }

        /// <summary>
        /// 時刻は半角数字のみ入力可
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Time_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text that contains no ASCII digit; for single-character input this
            // allows only 0-9. Paste does not raise this event, so TextBox_PreviewExecuted blocks
            // it separately.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        /// <summary>
        /// 時刻（時）の補正値設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeHour_LostFocus(object sender, RoutedEventArgs e)
        {

            // When an hour box loses focus, empty text becomes "0" and a value above 23 becomes
            // "23", so "25" becomes "23". Text that int.Parse cannot read, such as a number too
            // large for int, is logged and left as typed.
            if (sender is TextBox)
            {
                try
                {
                    if (((TextBox)sender).Text != "")
                    {
                        int chk = int.Parse(((TextBox)sender).Text);
                        if (23 < chk)
                        {
                            ((TextBox)sender).Text = "23";
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Text = "0";
                    }
                }
                catch (Exception ex)
                {
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.STACKTRACE, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// 時刻（時分秒）の補正値設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Time59_LostFocus(object sender, RoutedEventArgs e)
        {
            
            // Same rule with 59 as the upper bound, for minute and second boxes: "75" becomes
            // "59".
            if (sender is TextBox)
            {
                try
                {
                    if (((TextBox)sender).Text != "")
                    {
                        int chk = int.Parse(((TextBox)sender).Text);
                        if (59 < chk)
                        {
                            ((TextBox)sender).Text = "59";
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Text = "0";
                    }
                }
                catch (Exception ex)
                {
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, ex.Message);
                    _MainVM.JkpiLog.OutputLog(JKPILOG.LogLevel.STACKTRACE, ex.StackTrace);
                }
            }
        }


        //ステップ名にフォーカスが外れた場合修正を行う
        private void StepName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commits the step name box. An empty box clears the name. Otherwise the text is cut
            // by CheckMojiLength with limit 14 and accepted only if CheckMojiCode passes; if not,
            // the box reverts to the previous name. The step is then stored without validation.
            if (StepNameTb.Text == "")
            {
                _EditStep.Name = "";
            }
            else
            {
                string chk = StepNameTb.Text;
                chk = CharacterCode.CheckMojiLength(chk, 14);
                if (CharacterCode.CheckMojiCode(chk) == true)
                {
                    StepNameTb.Text = chk;
                    _EditStep.Name = chk;
                }
                else
                {
                    StepNameTb.Text = _EditStep.Name;
                }
            }
            SaveStepNextErrDisp(false);
        }

        #region オーバーレイ表示及び非表示
        void IOverlayDark.Show()
        {
            // Show makes the dark overlay visible. Hide uses Collapsed, so the overlay also takes
            // no layout space.
            overlay.Visibility = Visibility.Visible;
        }

        void IOverlayDark.Hide()
        {
            overlay.Visibility = Visibility.Collapsed;
        }
        #endregion



        #region フォーカスがライブを選択した場合にフォーカスが切り替わったら保存をする仕組み

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // _MemSaveFlg arms a one-shot save: leaving the grid sets it, and the next entry
            // clears it and saves, so further enter events without a leave do nothing.
            _MemSaveFlg = true;
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if(_MemSaveFlg == true)
            {
                _MemSaveFlg = false;

                if (TabPatternList.IsSelected == true)
                {
                    _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
                }
                // In the chart tab the editor is stored without validation or sorting. When the
                // editor is hidden, overlap detection is run directly instead.
                if (TabPatternEdit.IsSelected == true)
                {
                    SaveStepNextErrDisp(false, false);
                    if (StepEditCanvas.Visibility != Visibility.Visible)
                    {
                        _MainVM.GetPattern(SelectPatternNum).DetectOverlap();
                    }
                }

            }
        }
        #endregion


        /// <summary>
        /// ステップ名が変更された場合で保存されていないの場合には保存を行う。
        /// </summary>
        public void CheckStepNameSave()
        {
            // Stores a changed step name when the chart editor is open and the box differs from
            // the stored name. Empty text clears the name. Text that fails CheckMojiCode leaves
            // the editor copy's current name, and that name is what gets written.
            if (TabPatternEdit.IsSelected)
            {
                PatternStep tmp = _MainVM.GetPattern(SelectPatternNum).GetStep(_PatternVM.EditStepNo, GetMultiOutputString());
                if (tmp != null)
                {
                    //不具合実行でステップ編集状態の場合
                    if (StepEditCanvas.Visibility == Visibility.Visible && tmp.Name != StepNameTb.Text)
                    {
                        if (StepNameTb.Text == "")
                        {
                            _EditStep.Name = "";
                        }
                        else
                        {
                            string chk = StepNameTb.Text;
                            chk = CharacterCode.CheckMojiLength(chk, 14);
                            if (CharacterCode.CheckMojiCode(chk) == true)
                            {
                                StepNameTb.Text = chk;
                                _EditStep.Name = chk;
                            }
                        }
                        tmp.Name = _EditStep.Name;

                    }
                }
            }
        }
        /// <summary>
        /// 画面を戻さずに修正して保存する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Save button handling for each tab. In the chart tab the pending name is stored, the
            // step checked, the editor closed and the steps sorted. In the list tab the list is
            // checked and the steps sorted.
            if(TabPatternEdit.IsSelected)
            {
                CheckStepNameSave();
                StepErrCheck();
                if (StepEditCanvas.Visibility == Visibility.Visible)
                {
                    StepEditCanvas.Visibility = Visibility.Hidden;
                    CtrlStepListPage2.ClearSelect();
                }
                _MainVM.GetPattern(SelectPatternNum).SortStep();
                return;
            }

            if (TabPatternList.IsSelected)
            {
                _PatternVM.CheckStepCorrect(SelectPatternNum, "0");
                _MainVM.GetPattern(SelectPatternNum).SortStep();
            }
        }

        //ステップ名が変わったらフラグ付け
        private void StepNameTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text that differs from the editor copy's name marks the pattern as changed,
            // before the name itself is stored.
            if (_EditStep.Name != StepNameTb.Text)
            {
                _MainVM.ChangePtnFlg = true;
            }
        }

        // 画面復帰にかかわらず、0を入力できるように修正
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in an empty box puts "0" into it, so Enter commits 0 rather than empty text.
            if (e.Key == Key.Enter)
            {
                if (((TextBox)sender).Text == "")
                {
                    ((TextBox)sender).Text = "0";
                }
            }
        }

        private void StartTime_LostFocus(object sender, RoutedEventArgs e)
        {
            // List-tab version of the editor rule: a timed or control step whose start is 23:59:59
            // is moved to 23:59:58.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                if((tmp.EndType == "time") || (tmp.StepType == (int)PatternStepType.CTRLOUT))
                {
                    //23:59:59時間指定が出来ないように修正
                    if((tmp.StepStartTime.Hour == 23) && (tmp.StepStartTime.Minute == 59) && (tmp.StepStartTime.Second == 59))
                    {
                        tmp.StepStartTime.Second = 58;
                    }
                }
            }
        }


        //リストビューの再生時間で編集をしている場合には小さい場合には加算をさせるように保存をする。
        private void EndTime_LostFocus(object sender, RoutedEventArgs e)
        {
            // If a cell edit leaves the end at or before the start, the end becomes one second
            // after the start, or equal to it at 23:59:59. A start of 12:00:00 with an end of
            // 11:00:00 becomes an end of 12:00:01.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                int startTime;
                int endTime;
                startTime = tmp.StepStartTime.Hour * 3600 + tmp.StepStartTime.Minute * 60 + tmp.StepStartTime.Second;
                endTime = tmp.StepEndTime.Hour * 3600 + tmp.StepEndTime.Minute * 60 + tmp.StepEndTime.Second;
                if (endTime <= startTime)
                {
                    if(startTime < 86399)
                    {
                        startTime++;
                    }

                    tmp.StepEndTime.Hour = startTime / 3600;
                    tmp.StepEndTime.Minute = (startTime % 3600) / 60;
                    tmp.StepEndTime.Second = startTime % 60;
                }
            }
        }


        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Applies the 23:59:59 start rule to the selected row whatever its type or end type.
            PatternStep tmp = StepListLeft.SelectedItem as PatternStep;
            if (tmp != null)
            {
                //23:59:59時間指定が出来ないように修正
                if ((tmp.StepStartTime.Hour == 23) && (tmp.StepStartTime.Minute == 59) && (tmp.StepStartTime.Second == 59))
                {
                    tmp.StepStartTime.Second = 58;
                }
            }
        }

        //ペーストを禁止にしておく
        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Blocks Paste on these boxes so that text cannot bypass the digit filter, which only
            // sees typed input.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        //コンテキストメニュー表示禁止
        private void TextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled keeps the box's context menu, and with it its paste entry,
            // from opening.
            e.Handled = true;
        }

        //キーボード入力にてステップ名を入力した判定
        private void StepNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the name through StepName_LostFocus, which does not read its
            // arguments.
            if (e.Key == Key.Enter)
            {
                StepName_LostFocus(null,null);
            }
        }

        private void MyDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a different pattern row resets the graph's scroll position.
            BCastGraph1A.InitScrollPosition(null, null);
        }
    }
}
