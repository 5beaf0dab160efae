/*
 * Builds the lists behind the control-input screen: fixed, numbered placeholder names for chime,
 * announce and BGM files, playlists and patterns, and three bindable collections of FunctionData
 * split by unit. LoadCtrlInput reads the shared MainViewModel's control-input list, fills each
 * entry's TmpPlayName with a three-digit number and a file, playlist or pattern name, and routes
 * the entry to the main, sub 1 or sub 2 collection. ChangeType and ChangeInterval hand control to
 * the view through delegates, passing the unit and CTRL number in public fields.
 */
using System;
using System.Collections.Generic;
using DTDR_Next.model;
using DTDR_Next.view;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Design;
using System.Windows.Markup;
using System.Runtime.CompilerServices;

using System.Transactions;

namespace DTDR_Next.vm
{
    class InputVewModel : INotifyPropertyChanged
    {
        private MainViewModel _MainVM;
        /// <summary>
        /// Set in the constructor from Instance, so it always refers to this same object.
        /// </summary>
        private InputVewModel _InputVM;

        /// <summary>
        /// Created once here; LoadCtrlInput clears and refills these same instances, so bound views
        /// see item changes rather than a new collection.
        /// </summary>
        private ObservableCollection<FunctionData> _CtrlInputMainList = new ObservableCollection<FunctionData>();
        private ObservableCollection<FunctionData> _CtrlInputSub1List = new ObservableCollection<FunctionData>();
        private ObservableCollection<FunctionData> _CtrlInputSub2List = new ObservableCollection<FunctionData>();
        /// <summary>
        /// Unit and CTRL number of the row being edited, written by ChangeType or ChangeInterval
        /// just before the view's delegate runs, so the handler can read them to know which row to
        /// change.
        /// </summary>
        public int changeNo;
        public int changeUnit;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public static InputVewModel Instance { get; private set; }

        /// <summary>
        /// Publishes this object as Instance before loading lists; MainViewModel must already be
        /// constructed, because its Instance is captured here and LoadCtrlInput depends on it.
        /// </summary>
        public InputVewModel()
        {
            Instance = this;
            _MainVM = MainViewModel.Instance;
            _InputVM= Instance;
            LoadAudioList();
        }

        public List<NameList> ChimeFileList { get; set; }
        public List<NameList> ChimePlaylist { get; set; }
        public List<NameList> AnnounceFileList { get; set; }
        public List<NameList> BgmFileList { get; set; }
        public List<NameList> BgmPlaylist { get; set; }
        public List<NameList> Patternlist { get; set; }

        public int IntervalSec { get; set; }
        public int IntervalMin { get; set; }

        /// <summary>
        /// Rebuilds the six lists from fixed text plus a one-based number, while each NameList
        /// keeps the zero-based index: i = 0 gives number 1. File lists have 99 entries, and
        /// playlist and pattern lists have 100. Replacing the lists raises no PropertyChanged.
        /// </summary>
        public void LoadAudioList()
        {
            ChimeFileList = new List<NameList>();
            for (int i = 0; i < 99; i++)
            {
                string name = "チャイムファイル " + (i + 1).ToString();
                ChimeFileList.Add(new NameList(i, name));
            }

            ChimePlaylist = new List<NameList>();
            for (int i = 0; i < 100; i++)
            {
                string name = "チャイム・アナウンスプレイリスト " + (i + 1).ToString();
                ChimePlaylist.Add(new NameList(i, name));
            }

            AnnounceFileList = new List<NameList>();
            for (int i = 0; i < 99; i++)
            {
                string name = "アナウンスファイル " + (i + 1).ToString();
                AnnounceFileList.Add(new NameList(i, name));
            }

            BgmFileList = new List<NameList>();
            for (int i = 0; i < 99; i++)
            {
                string name = "BGMファイル " + (i + 1).ToString();
                BgmFileList.Add(new NameList(i, name));
            }

            BgmPlaylist = new List<NameList>();
            for (int i = 0; i < 100; i++)
            {
                string name = "BGMプレイリスト " + (i + 1).ToString();
                BgmPlaylist.Add(new NameList(i, name));
            }

            Patternlist = new List<NameList>();
            for (int i = 0; i < 100; i++)
            {
                string name = "日課パターンリスト " + (i + 1).ToString();
                Patternlist.Add(new NameList(i, name));
            }
        }

        #region CtrlInputList

    
        public ObservableCollection<FunctionData> CtrlInputMainList
        {
            get
            {
                return _CtrlInputMainList;
            }
            set
            {
                _CtrlInputMainList = value;
                RaisePropertyChanged("CtrlInputMainList");
            }
        }

        public ObservableCollection<FunctionData> CtrlInputSub1List
        {
            get
            {
                return _CtrlInputSub1List;
            }
            set
            {
                _CtrlInputSub1List = value;
                RaisePropertyChanged("CtrlInputSub1List");
            }
        }

        public ObservableCollection<FunctionData> CtrlInputSub2List
        {
            get
            {
                return _CtrlInputSub2List;
            }
            set
            {
                _CtrlInputSub2List = value;
                RaisePropertyChanged("CtrlInputSub2List");
            }
        }


        /// <summary>
        /// Rebuilds the three unit collections from MainViewModel.CtrlInputList by adding the same
        /// FunctionData objects, so a TmpPlayName set here is also seen through the main list.
        /// </summary>
        public void LoadCtrlInput()
        {
            _CtrlInputMainList.Clear();
            _CtrlInputSub1List.Clear();
            _CtrlInputSub2List.Clear();
            int fileType;

            foreach (model.FunctionData func in _MainVM.CtrlInputList)
            {
                if (func.InputType == (int)INPUT_SELECT.INPUT_CHIME || func.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE || func.InputType == (int)INPUT_SELECT.INPUT_BGM)
                {
                    if (func.UsePlaylist == (int)UsePlayListType.USE_FILE)
                    {
                        // The audio file type index is the input type minus one.
                        fileType = func.InputType - 1;
                        AudioFileList file = AudioFileViewModel.Instance.GetFileInfo(fileType, func.PlayNo, func.Preset, func.FileFolder, false);
                        // When no file info is found, TmpPlayName is left as it was, which may
                        // still hold a name from an earlier load.
                        if (file != null)
                        {
                            // PlayNo is zero-padded to three digits, so PlayNo 7 with file name X
                            // gives 007 X.
                            func.TmpPlayName = func.PlayNo.ToString("000") + " " + file.Name;
                        }
                    }
                    else
                    {
                        // Only BGM inputs use BGM playlists; chime and announce inputs both look
                        // up chime playlists.
                        if (func.InputType == (int)FunctionInputType.BGM)
                        {
                            fileType = (int)PlaylistAudioType.BGM;
                        }
                        else
                        {
                            fileType = (int)PlaylistAudioType.Chime;
                        }
                        func.TmpPlayName = func.PlayNo.ToString("000") + " " + _MainVM.GetPLaylistName(fileType, func.PlayNo);
                    }
                }
                else if (func.InputType == (int)FunctionInputType.Pattern)
                {
                    // PlayNo 0 is skipped, leaving TmpPlayName unchanged.
                    if (func.PlayNo != 0)
                    {
                        func.TmpPlayName = func.PlayNo.ToString("000") + " " + _MainVM.GetPatternName(func.PlayNo);
                    }
                }
                // Unit 0 goes to main and 1 to sub 1; any other value, including negatives, goes
                // to sub 2.
                if (func.Unit == 0)
                {
                    _CtrlInputMainList.Add(func);
                }
                else if (func.Unit == 1)
                {
                    _CtrlInputSub1List.Add(func);
                }
                else
                {
                    _CtrlInputSub2List.Add(func);
                }
            }
        }

        /// <summary>
        /// 機能入力タイプ変更呼び出し
        /// </summary>
        /// <param name="unit">ユニット番号</param>
        /// <param name="no">CTRL番号</param>
        public void ChangeType(int unit, int no)
        {
            // The fields are set before the delegate runs so the handler can read them; with no
            // handler assigned, the values are stored and nothing else happens.
            changeNo = no;
            changeUnit = unit;
            ViewsideAction?.Invoke();
        }

        /// <summary>
        /// 機能入力間隔変更
        /// </summary>
        /// <param name="unit">ユニット番号</param>
        /// <param name="no">CTRL番号</param>
        public void ChangeInterval(int unit, int no)
        {
            // Same hand-off as ChangeType, but through ViewsideActionInterval.
            changeNo = no;
            changeUnit = unit;
            ViewsideActionInterval?.Invoke();
        }

        public Action ViewsideAction { get; set; }
        public Action ViewsideActionInterval { get; set; }

        /// <summary>
        /// 画面で選択した間隔(hh:mm:ss)を機能RAM変数に代入する
        /// </summary>
        /// <param name="min">間隔　分</param>
        /// <param name="sec">間隔　秒</param>
        public void SelectInterval(int min, int sec)
        {
            // Stores the chosen interval as given, without raising PropertyChanged.
            IntervalMin = min;
            IntervalSec = sec;
        }

        #endregion
    }
}
