/*
 * Holds one function-key or control-input entry as a set of bindable properties. Every setter ends
 * in SetInfo, which stores the value and raises PropertyChanged. Setting values go through
 * SetParam, which also raises MainViewModel.Instance.ChangeKeyFlg when the shown page is
 * "INPUT_CONTROL". Neither helper compares the old and new values, so every assignment notifies
 * and, on that page, marks the data changed even when the value is the same. Identity and display
 * fields use SetInfo alone.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DTDR_Next.vm;

namespace DTDR_Next.model
{
    /// <summary>
    /// ファンクションキー(Key 1)または制御入力(Key 0)の 1 件。Type は FunctionModel の値、
    /// InputType は制御入力の入力タイプ。端子(OutputTerminalXX)は 0 なし、1 開始、2 終了。
    /// 設定値の変更は、制御入力画面の表示中だけ ChangeKeyFlg を立てる(ファンクションキー画面は
    /// 一時データとの比較で自分で立てる)。
    /// </summary>
    public class FunctionData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// 表示用・識別用の値を設定する
        /// </summary>
        private void SetInfo<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            field = value;
            // propertyName comes from CallerMemberName, so a call made inside the Key setter
            // reports "Key" without passing it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 設定値を設定する
        /// </summary>
        private void SetParam<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // The name is forwarded explicitly; otherwise CallerMemberName inside this method
            // would supply "SetParam" instead of the property's name.
            SetInfo(ref field, value, propertyName);
            // The page is checked on each write, so the same assignment marks a change on one page
            // and not on another. MainViewModel.Instance must exist before any setting property is
            // assigned.
            if (MainViewModel.Instance.ShownPageType == "INPUT_CONTROL")
            {
                MainViewModel.Instance.ChangeKeyFlg = true;
            }
        }

        /// <summary>
        /// 1:ファンクションキー 0:制御入力
        /// </summary>
        private int _Key;
        /// <summary>
        /// The identity fields Key, No and Unit use SetInfo, so changing them never marks the data
        /// changed.
        /// </summary>
        public int Key
        {
            get { return _Key; }
            set { SetInfo(ref _Key, value); }
        }

        /// <summary>
        /// 表示番号("001"～)
        /// </summary>
        private string _No;
        /// <summary>
        /// A string, so "001" keeps its leading zeros.
        /// </summary>
        public string No
        {
            get { return _No; }
            set { SetInfo(ref _No, value); }
        }

        /// <summary>
        /// 制御入力のユニット(0:本体 1,2:拡張)
        /// </summary>
        private int _Unit;
        public int Unit
        {
            get { return _Unit; }
            set { SetInfo(ref _Unit, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string _Name;
        /// <summary>
        /// Name is a setting value, so renaming on the control-input page raises ChangeKeyFlg.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { SetParam(ref _Name, value); }
        }

        /// <summary>
        /// 機能種別(FunctionModel)
        /// </summary>
        private int _Type;
        public int Type
        {
            get { return _Type; }
            set { SetParam(ref _Type, value); }
        }

        /// <summary>
        /// 制御入力の入力タイプ
        /// </summary>
        private int _InputType;
        /// <summary>
        /// Its values follow FunctionInputType, which takes its numbers from INPUT_SELECT.
        /// </summary>
        public int InputType
        {
            get { return _InputType; }
            set { SetParam(ref _InputType, value); }
        }

        /// <summary>
        /// 0:ファイル 1:プレイリスト
        /// </summary>
        private int _UsePlaylist;
        public int UsePlaylist
        {
            get { return _UsePlaylist; }
            set { SetParam(ref _UsePlaylist, value); }
        }

        /// <summary>
        /// 0:内蔵 1:SD
        /// </summary>
        private int _FileFolder;
        /// <summary>
        /// Uses the same 0/1 numbering as the FileFolderType enum (INTERNAL, SD).
        /// </summary>
        public int FileFolder
        {
            get { return _FileFolder; }
            set { SetParam(ref _FileFolder, value); }
        }

        /// <summary>
        /// 1:プリセット 0:ユーザー
        /// </summary>
        private int _Preset;
        /// <summary>
        /// 1 is preset and 0 is user, so an entry left unset counts as user.
        /// </summary>
        public int Preset
        {
            get { return _Preset; }
            set { SetParam(ref _Preset, value); }
        }

        /// <summary>
        /// The numeric settings from here on have no range checks; any int is stored and notified
        /// as given.
        /// </summary>
        private int _PlayNo;
        public int PlayNo
        {
            get { return _PlayNo; }
            set { SetParam(ref _PlayNo, value); }
        }

        private int _Volume;
        public int Volume
        {
            get { return _Volume; }
            set { SetParam(ref _Volume, value); }
        }

        private int _Priority;
        public int Priority
        {
            get { return _Priority; }
            set { SetParam(ref _Priority, value); }
        }

        /// <summary>
        /// 再生回数・時間長(0:継続)
        /// </summary>
        private int _PlayTime;
        public int PlayTime
        {
            get { return _PlayTime; }
            set { SetParam(ref _PlayTime, value); }
        }

        private int _Shuffle;
        public int Shuffle
        {
            get { return _Shuffle; }
            set { SetParam(ref _Shuffle, value); }
        }

        private int _SyncTime;
        public int SyncTime
        {
            get { return _SyncTime; }
            set { SetParam(ref _SyncTime, value); }
        }

        /// <summary>
        /// Minutes and seconds are kept as two separate ints; nothing here carries 60 seconds into
        /// a minute.
        /// </summary>
        private int _IntervalMin;
        public int IntervalMin
        {
            get { return _IntervalMin; }
            set { SetParam(ref _IntervalMin, value); }
        }

        private int _IntervalSec;
        public int IntervalSec
        {
            get { return _IntervalSec; }
            set { SetParam(ref _IntervalSec, value); }
        }

        /// <summary>
        /// 停止種別(0:音声 1:パターン 2:スケジュール 3:制御出力)
        /// </summary>
        private int _StopType;
        public int StopType
        {
            get { return _StopType; }
            set { SetParam(ref _StopType, value); }
        }

        /// <summary>
        /// スケジュール停止の時間長(0:継続)
        /// </summary>
        private int _StopParam;
        public int StopParam
        {
            get { return _StopParam; }
            set { SetParam(ref _StopParam, value); }
        }

        /// <summary>
        /// The two channel flags are independent booleans, so both, one or neither may be on.
        /// </summary>
        private bool _OutputAudio1ch;
        public bool OutputAudio1ch
        {
            get { return _OutputAudio1ch; }
            set { SetParam(ref _OutputAudio1ch, value); }
        }

        private bool _OutputAudio2ch;
        public bool OutputAudio2ch
        {
            get { return _OutputAudio2ch; }
            set { SetParam(ref _OutputAudio2ch, value); }
        }

        /// <summary>
        /// The terminals come in three groups of eight, 01–08, 11–18 and 21–28, with no 09, 10, 19
        /// or 20. Each is an int (0, 1 or 2) here, unlike the bool terminal flags that
        /// DailyPattern.CheckOutput reads on pattern steps.
        /// </summary>
        private int _OutputTerminal01;
        public int OutputTerminal01
        {
            get { return _OutputTerminal01; }
            set { SetParam(ref _OutputTerminal01, value); }
        }

        private int _OutputTerminal02;
        public int OutputTerminal02
        {
            get { return _OutputTerminal02; }
            set { SetParam(ref _OutputTerminal02, value); }
        }

        private int _OutputTerminal03;
        public int OutputTerminal03
        {
            get { return _OutputTerminal03; }
            set { SetParam(ref _OutputTerminal03, value); }
        }

        private int _OutputTerminal04;
        public int OutputTerminal04
        {
            get { return _OutputTerminal04; }
            set { SetParam(ref _OutputTerminal04, value); }
        }

        private int _OutputTerminal05;
        public int OutputTerminal05
        {
            get { return _OutputTerminal05; }
            set { SetParam(ref _OutputTerminal05, value); }
        }

        private int _OutputTerminal06;
        public int OutputTerminal06
        {
            get { return _OutputTerminal06; }
            set { SetParam(ref _OutputTerminal06, value); }
        }

        private int _OutputTerminal07;
        public int OutputTerminal07
        {
            get { return _OutputTerminal07; }
            set { SetParam(ref _OutputTerminal07, value); }
        }

        private int _OutputTerminal08;
        public int OutputTerminal08
        {
            get { return _OutputTerminal08; }
            set { SetParam(ref _OutputTerminal08, value); }
        }

        /// <summary>
        /// This starts the second group; the tens digit goes up by one for each group of eight.
        /// </summary>
        private int _OutputTerminal11;
        public int OutputTerminal11
        {
            get { return _OutputTerminal11; }
            set { SetParam(ref _OutputTerminal11, value); }
        }

        private int _OutputTerminal12;
        public int OutputTerminal12
        {
            get { return _OutputTerminal12; }
            set { SetParam(ref _OutputTerminal12, value); }
        }

        private int _OutputTerminal13;
        public int OutputTerminal13
        {
            get { return _OutputTerminal13; }
            set { SetParam(ref _OutputTerminal13, value); }
        }

        private int _OutputTerminal14;
        public int OutputTerminal14
        {
            get { return _OutputTerminal14; }
            set { SetParam(ref _OutputTerminal14, value); }
        }

        private int _OutputTerminal15;
        public int OutputTerminal15
        {
            get { return _OutputTerminal15; }
            set { SetParam(ref _OutputTerminal15, value); }
        }

        private int _OutputTerminal16;
        public int OutputTerminal16
        {
            get { return _OutputTerminal16; }
            set { SetParam(ref _OutputTerminal16, value); }
        }

        private int _OutputTerminal17;
        public int OutputTerminal17
        {
            get { return _OutputTerminal17; }
            set { SetParam(ref _OutputTerminal17, value); }
        }

        private int _OutputTerminal18;
        public int OutputTerminal18
        {
            get { return _OutputTerminal18; }
            set { SetParam(ref _OutputTerminal18, value); }
        }

        /// <summary>
        /// This starts the third and last group; 28 is the final terminal.
        /// </summary>
        private int _OutputTerminal21;
        public int OutputTerminal21
        {
            get { return _OutputTerminal21; }
            set { SetParam(ref _OutputTerminal21, value); }
        }

        private int _OutputTerminal22;
        public int OutputTerminal22
        {
            get { return _OutputTerminal22; }
            set { SetParam(ref _OutputTerminal22, value); }
        }

        private int _OutputTerminal23;
        public int OutputTerminal23
        {
            get { return _OutputTerminal23; }
            set { SetParam(ref _OutputTerminal23, value); }
        }

        private int _OutputTerminal24;
        public int OutputTerminal24
        {
            get { return _OutputTerminal24; }
            set { SetParam(ref _OutputTerminal24, value); }
        }

        private int _OutputTerminal25;
        public int OutputTerminal25
        {
            get { return _OutputTerminal25; }
            set { SetParam(ref _OutputTerminal25, value); }
        }

        private int _OutputTerminal26;
        public int OutputTerminal26
        {
            get { return _OutputTerminal26; }
            set { SetParam(ref _OutputTerminal26, value); }
        }

        private int _OutputTerminal27;
        public int OutputTerminal27
        {
            get { return _OutputTerminal27; }
            set { SetParam(ref _OutputTerminal27, value); }
        }

        private int _OutputTerminal28;
        public int OutputTerminal28
        {
            get { return _OutputTerminal28; }
            set { SetParam(ref _OutputTerminal28, value); }
        }

        /// <summary>
        /// 一覧に表示する音源名
        /// </summary>
        private string _TmpPlayName;
        /// <summary>
        /// Display text set with SetInfo, so updating the list label never raises ChangeKeyFlg.
        /// </summary>
        public string TmpPlayName
        {
            get { return _TmpPlayName; }
            set { SetInfo(ref _TmpPlayName, value); }
        }

        /// <summary>
        /// ファンクションキーの設定内容の表示文字列
        /// </summary>
        private string _FuncParam;
        /// <summary>
        /// The summary text is display-only; refreshing it on the control-input page leaves the
        /// change flag untouched.
        /// </summary>
        public string FuncParam
        {
            get { return _FuncParam; }
            set { SetInfo(ref _FuncParam, value); }
        }

        /// <summary>
        /// Set through SetInfo, so unlike the setting fields above it never marks the key data as
        /// changed.
        /// </summary>
        private int _Output;
        public int Output
        {
            get { return _Output; }
            set { SetInfo(ref _Output, value); }
        }

        /// <summary>
        /// Length text for display, set through SetInfo only.
        /// </summary>
        private string _FileLength;
        public string FileLength
        {
            get { return _FileLength; }
            set { SetInfo(ref _FileLength, value); }
        }

        /// <summary>
        /// Kept as text like FileLength; changing it does not mark the data as changed.
        /// </summary>
        private string _FileCh;
        public string FileCh
        {
            get { return _FileCh; }
            set { SetInfo(ref _FileCh, value); }
        }
    }
}
