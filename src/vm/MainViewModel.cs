/*
 * Holds the state of one open project, shared by every screen through the static Instance, and
 * raises PropertyChanged so WPF bindings follow it. CheckInitFolder sets ProjectFolder, and
 * LoadProject builds the project list from the .xml files found there. OpenProject sets Title and
 * prjPath, creates the temp folders and loads the files. It then navigates, unmasks the side view
 * and clears the change flags. Editing methods change the observable lists and set the matching
 * Change*Flg, and SaveProjectFiles writes only what a page or those flags select. ReadJsonText and
 * ReadPatternJson handle EncryptState, where files on disk have no extension and are decrypted to
 * plain .json when read.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Animation;
using JKPILOG;
using DTDR_Next.utl;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Text;
using DTDR_Next.model;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DTDR_Next.view.page;

namespace DTDR_Next.vm
{
    partial class MainViewModel : INotifyPropertyChanged
    {
        #region 共有インスタンス・通知
        /// <summary>
        /// 全画面で共有する唯一のビューモデル (MainWindow の DataContext)
        /// </summary>
        public static MainViewModel Instance { get; } = new MainViewModel();

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so each setter can call this with
        /// no argument. OpenProject passes string.Empty, which WPF treats as "every property
        /// changed" and so re-reads all bindings.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 画面・ログ
        /// <summary>
        /// Must be assigned before OpenProject or DeleteProject can fail, because their catch
        /// blocks log through it without a null check.
        /// </summary>
        public JKPILogging JkpiLog { get; set; }
        /// <summary>
        /// Used as the Owner of the modal save-confirmation dialog in ShutDownSave, which keeps the
        /// dialog on top of this window.
        /// </summary>
        public Window MainOwner { get; set; }
        public Pattern PatternView { get; set; }
        /// <summary>
        /// Invoked with ?. everywhere in this class, so leaving it unset silently disables
        /// navigation from OpenProject and ChangePageCommand rather than throwing.
        /// </summary>
        public Action<PAGE_TYPE> ChangePage { get; set; }
        /// <summary>
        /// OpenProject calls this after a successful load, once the HOME page has been requested.
        /// </summary>
        public Action ViewSideUnMaskAct { get; set; }
        public Action ViewSideUseMaskAct { get; set; }

        private object _MainWindowPage;
        /// <summary>
        /// Holds the page object the main window displays, and the setter notifies so the bound
        /// content is swapped.
        /// </summary>
        public object MainWindowPage
        {
            get { return _MainWindowPage; }
            set { _MainWindowPage = value; NotifyPropertyChanged(); }
        }
        private string _ShownPageType;
        public string ShownPageType
        {
            get { return _ShownPageType; }
            set { _ShownPageType = value; NotifyPropertyChanged(); }
        }
        private string _ShownPageGroup;
        public string ShownPageGroup
        {
            get { return _ShownPageGroup; }
            set { _ShownPageGroup = value; NotifyPropertyChanged(); }
        }
        private bool _IsMainMenuOpen;
        public bool IsMainMenuOpen
        {
            get { return _IsMainMenuOpen; }
            set { _IsMainMenuOpen = value; NotifyPropertyChanged(); }
        }
        private bool _IsProjectMenuOpen;
        public bool IsProjectMenuOpen
        {
            get { return _IsProjectMenuOpen; }
            set { _IsProjectMenuOpen = value; NotifyPropertyChanged(); }
        }
        private bool _IsOpenProject;
        public bool IsOpenProject
        {
            get { return _IsOpenProject; }
            set { _IsOpenProject = value; NotifyPropertyChanged(); }
        }
        private string _BuildTime;
        public string BuildTime
        {
            get { return _BuildTime; }
            set { _BuildTime = value; NotifyPropertyChanged(); }
        }
        private bool _MonthRepeat;
        public bool MonthRepeat
        {
            get { return _MonthRepeat; }
            set { _MonthRepeat = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Plain auto-property: unlike the properties above it raises no PropertyChanged, so a
        /// binding won't see a change made from code.
        /// </summary>
        public bool MultipleUpdate { get; set; }
        #endregion

        #region プロジェクト
        private string _Title;
        /// <summary>
        /// Name of the open project, which is also its .xml file name without extension under
        /// ProjectFolder. OpenProject sets it, and puts it back on failure.
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; NotifyPropertyChanged(); }
        }
        // %APPDATA%\JKPI\ZS700DA\Project\ (末尾に\)
        public string ProjectFolder { get; set; }
        // ProjectFolder + Title
        public string prjPath { get; set; }
        /// <summary>
        /// LoadProject replaces the whole collection instead of editing it, and the setter's
        /// notification makes bindings pick up the new instance.
        /// </summary>
        private ObservableCollection<ProjectDataModel> _ProjectList = new ObservableCollection<ProjectDataModel>();
        public ObservableCollection<ProjectDataModel> ProjectList
        {
            get { return _ProjectList; }
            set { _ProjectList = value; NotifyPropertyChanged(); }
        }

        // プロジェクト管理ファイル (Project\<Title>.xml)
        public ProjectManage ProjectManagement { get; set; } = new ProjectManage();
        // 画面で編集するシステム設定 (インスタンスは差し替えない)
        public SystemData SystemData { get; } = new SystemData();

        // publicフォルダの各jsonの内容
        public SystemSettig ProjectFileSystem { get; set; }
        /// <summary>
        /// Like the other ProjectFile* members, ReadProjectFiles only overwrites this when the
        /// matching json file exists; otherwise the earlier value stays.
        /// </summary>
        public FunctionSetting ProjectFileFunctionKey { get; set; }
        /// <summary>
        /// Holds 99 slots, where pattern number n lives at index n-1. ReadPatternJson sets a slot
        /// to null when patternNNN.json is absent, so readers must allow null entries.
        /// </summary>
        public PatternSetting[] ProjectFilePattern { get; set; }
        public WeekScheduleSetting ProjectFileWeekSchedule { get; set; }
        public YearScheduleSetting ProjectFileYearSchedule { get; set; }
        public HolidaySetting ProjectFileHoliday { get; set; }
        public PlaylistSetting ProjectFilePlaylistChime { get; set; }
        public PlaylistSetting ProjectFilePlaylistBgm { get; set; }

        // 変更フラグ (保存で落とす)
        public bool ChangeProjFlg { get; set; }
        /// <summary>
        /// Each flag marks one group of files as unsaved. ShutDownSave asks to save if any is set,
        /// the default branch of SaveProjectFiles writes the flagged groups, and SaveFlgClear
        /// resets them all.
        /// </summary>
        public bool ChangeSysFlg { get; set; }
        public bool ChangePtnFlg { get; set; }
        public bool ChangeWeekFlg { get; set; }
        public bool ChangeYearFlg { get; set; }
        public bool ChangeHoliFlg { get; set; }
        public bool ChangePlistFlg { get; set; }
        public bool ChangeKeyFlg { get; set; }
        #endregion

        #region 編集データのリスト
        /// <summary>
        /// Pattern Ids here are expected in 1..99, the range GetUnusedPatternNo searches and the
        /// number of ProjectFilePattern slots.
        /// </summary>
        private ObservableCollection<DailyPattern> _DailyPatternList = new ObservableCollection<DailyPattern>();
        public ObservableCollection<DailyPattern> DailyPatternList
        {
            get { return _DailyPatternList; }
            set { _DailyPatternList = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<YearSchedulePattern> _YearScheduleList = new ObservableCollection<YearSchedulePattern>();
        public ObservableCollection<YearSchedulePattern> YearScheduleList
        {
            get { return _YearScheduleList; }
            set { _YearScheduleList = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<Holiday> _HolidayList = new ObservableCollection<Holiday>();
        public ObservableCollection<Holiday> HolidayList
        {
            get { return _HolidayList; }
            set { _HolidayList = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<PlaylistPattern> _PlaylistPatternListChime = new ObservableCollection<PlaylistPattern>();
        public ObservableCollection<PlaylistPattern> PlaylistPatternListChime
        {
            get { return _PlaylistPatternListChime; }
            set { _PlaylistPatternListChime = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<PlaylistPattern> _PlaylistPatternListBgm = new ObservableCollection<PlaylistPattern>();
        public ObservableCollection<PlaylistPattern> PlaylistPatternListBgm
        {
            get { return _PlaylistPatternListBgm; }
            set { _PlaylistPatternListBgm = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<FunctionData> _FunctionKeyList = new ObservableCollection<FunctionData>();
        public ObservableCollection<FunctionData> FunctionKeyList
        {
            get { return _FunctionKeyList; }
            set { _FunctionKeyList = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<FunctionData> _CtrlInputList = new ObservableCollection<FunctionData>();
        public ObservableCollection<FunctionData> CtrlInputList
        {
            get { return _CtrlInputList; }
            set { _CtrlInputList = value; NotifyPropertyChanged(); }
        }

        // 曜日ごとの日パターン番号 (0:日 ～ 6:土、0は割当なし)
        private readonly WeekPatternList _WeekScheduleList = new WeekPatternList();
        /// <summary>
        /// Seven slots indexed by day 0..6; any other day index throws IndexOutOfRangeException.
        /// All slots start at 0.
        /// </summary>
        private class WeekPatternList
        {
            private readonly int[] _Pattern = new int[7];
            public int GetWeekPattern(int day) { return _Pattern[day]; }
            public void SetWeekPattern(int day, int id) { _Pattern[day] = id; }
        }

        /// <summary>
        /// Returns the pattern number stored for the day, where 0 means unassigned.
        /// </summary>
        public int GetWeekSchedule(int day)
        {
            return _WeekScheduleList.GetWeekPattern(day);
        }
        public void SetWeekSchedule(int day, int id)
        {
            // The flag is only raised when the id actually changes, so re-assigning the same
            // pattern does not mark the week schedule as unsaved.
            if (_WeekScheduleList.GetWeekPattern(day) != id)
            {
                _WeekScheduleList.SetWeekPattern(day, id);
                ChangeWeekFlg = true;
            }
        }

        /// <summary>
        /// 未使用の日パターン番号 (1～99) を返す。空きがなければ -1
        /// </summary>
        public int GetUnusedPatternNo()
        {
            // Returns the lowest free number by scanning upward. For example, with patterns 1, 2
            // and 4 present it returns 3. Each candidate rescans the list, so the cost is at most
            // 99 passes over it.
            for (int no = 1; no <= 99; no++)
            {
                if (!_DailyPatternList.Any(p => p.Id == no))
                {
                    return no;
                }
            }
            // Reached only when every number 1..99 is taken, so callers must handle -1 before
            // creating a pattern.
            return -1;
        }
        #endregion

        #region 休日・年間スケジュール
        private Holiday? FindHoliday(DateTime date)
        {
            // Compares only the .Date parts, so a holiday stored at 10:00 still matches a query
            // for midnight of the same day. If two entries share a date, the first one wins.
            return _HolidayList.FirstOrDefault(h => h.HoliDate.Date == date.Date);
        }
        // 同じ日の休日は置き換える
        public void AddHolidayList(DateTime date, string name)
        {
            // Removing first keeps at most one holiday per date. If one existed, DelHolidayList
            // has already set the flag, and setting it again here covers the case where none did.
            DelHolidayList(date);
            _HolidayList.Add(new Holiday(date, name));
            ChangeHoliFlg = true;
        }
        /// <summary>
        /// Returns 0 when a holiday was removed and -1 when the date had none; only the first match
        /// is removed.
        /// </summary>
        public int DelHolidayList(DateTime date)
        {
            Holiday? holi = FindHoliday(date);
            if (holi == null)
            {
                return -1;
            }
            _HolidayList.Remove(holi);
            ChangeHoliFlg = true;
            return 0;
        }
        public void DelHolidayYear(int year)
        {
            // ToList takes a snapshot first, because removing from an ObservableCollection while
            // enumerating a live Where over it would throw InvalidOperationException. The flag is
            // only set if at least one holiday of that year was removed.
            foreach (Holiday holi in _HolidayList.Where(h => h.HoliDate.Year == year).ToList())
            {
                _HolidayList.Remove(holi);
                ChangeHoliFlg = true;
            }
        }
        public void UpdateHolidayName(DateTime date, string name)
        {
            // The name is changed on the existing object, so the collection raises no change event
            // for it. A date with no holiday is silently ignored.
            Holiday? holi = FindHoliday(date);
            if (holi != null)
            {
                holi.Name = name;
                ChangeHoliFlg = true;
            }
        }
        // 1:休日 0:休日でない
        public int CheckHolidayExist(DateTime date)
        {
            // Returns an int flag rather than a bool: 1 when a holiday is registered on that date,
            // otherwise 0.
            return (FindHoliday(date) != null) ? 1 : 0;
        }
        public string GetHolidayName(DateTime date)
        {
            // Returns an empty string for a day that is not a holiday, so callers cannot tell "no
            // holiday" from a holiday with an empty name.
            return FindHoliday(date)?.Name ?? "";
        }

        // 指定日の配置を削除 (0:削除 -1:なし)
        public int DelAlllocatePatternList(DateTime date)
        {
            // Matches on year, month and day fields. Only the first matching entry is removed, so
            // if duplicates exist for that date the rest remain.
            YearSchedulePattern? pat = _YearScheduleList.FirstOrDefault(p => p.Year == date.Year && p.Month == date.Month && p.Day == date.Day);
            if (pat == null)
            {
                return -1;
            }
            _YearScheduleList.Remove(pat);
            ChangeYearFlg = true;
            return 0;
        }
        // 1年分の配置を削除 (0:削除 -1:なし)
        public int DelAllocatePatternYear(int year)
        {
            // Snapshotted with ToList so removal does not disturb the enumeration. The flag is set
            // once after the loop, and only when something was found.
            List<YearSchedulePattern> pats = _YearScheduleList.Where(p => p.Year == year).ToList();
            if (pats.Count == 0)
            {
                return -1;
            }
            foreach (YearSchedulePattern pat in pats)
            {
                _YearScheduleList.Remove(pat);
            }
            ChangeYearFlg = true;
            return 0;
        }
        #endregion

        #region 日パターンのグラフ (パターン画面の BroadcastGraph)
        /// <summary>
        /// The three graph lists are replaced as a whole on each renew instead of being edited, so
        /// the setter's notification is what makes the graph redraw.
        /// </summary>
        private List<BroadcastGraphModel> _BGMGraph;
        public List<BroadcastGraphModel> BGMGraph
        {
            get { return _BGMGraph; }
            set { _BGMGraph = value; NotifyPropertyChanged(); }
        }
        private List<BroadcastGraphModel> _ChimeGraph;
        public List<BroadcastGraphModel> ChimeGraph
        {
            get { return _ChimeGraph; }
            set { _ChimeGraph = value; NotifyPropertyChanged(); }
        }
        private List<BroadcastGraphModel> _AnnounceGraph;
        public List<BroadcastGraphModel> AnnounceGraph
        {
            get { return _AnnounceGraph; }
            set { _AnnounceGraph = value; NotifyPropertyChanged(); }
        }
        // 1 (最大表示) ～ 4。大きいほどグラフが縮む
        private int _GraphExpansionRate = 1;
        public int GraphExpansionRate
        {
            get { return _GraphExpansionRate; }
            set { _GraphExpansionRate = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Decrements down to 1 and no further. For example, from 4, three calls reach 1 and a
        /// fourth does nothing.
        /// </summary>
        public void GraphRateZoomIn()
        {
            if (1 < GraphExpansionRate)
            {
                GraphExpansionRate--;
            }
        }
        /// <summary>
        /// Increments up to 4 and stops there, so the rate always stays within 1..4.
        /// </summary>
        public void GraphRateZoomOut()
        {
            if (GraphExpansionRate < 4)
            {
                GraphExpansionRate++;
            }
        }

        /// <summary>
        /// 日パターン id の出力 output (1/2) のステップを種別ごとにグラフへ渡す
        /// </summary>
        public void PatternChartGraphRenew(int id, int output)
        {
            // GetGraph accepts a null pattern and then returns empty lists, so an id with no
            // pattern clears the three graphs instead of throwing.
            DailyPattern ptn = GetPattern(id);
            // MAT_CH03 steps feed the BGM graph, MAT_CH01 the chime graph and MAT_CH02 the
            // announcement graph.
            BGMGraph = GetGraph(ptn, output, PatternStepType.MAT_CH03);
            ChimeGraph = GetGraph(ptn, output, PatternStepType.MAT_CH01);
            AnnounceGraph = GetGraph(ptn, output, PatternStepType.MAT_CH02);
        }

        /// <summary>
        /// 出力chのステップのうち指定種別のものの開始～終了時刻 (日パターンと週スケジュールのグラフ)
        /// </summary>
        internal static List<BroadcastGraphModel> GetGraph(DailyPattern? pattern, int output, PatternStepType type)
        {
            if (pattern == null)
            {
                return new List<BroadcastGraphModel>();
            }
            // Output is compared as text, so output 1 matches a step whose Output is "1" but not
            // "01". Only hour, minute and second are copied. For example, a step from 08:30:15.7
            // to 08:45:00 becomes 08:30:15 to 08:45:00, and the fraction is dropped.
            return pattern.StepList
                .Where(step => step.Output == output.ToString() && step.StepType == (int)type)
                .Select(step => new BroadcastGraphModel()
                {
                    StartPosition = new TimeSpan(step.StepStartTime.Hour, step.StepStartTime.Minute, step.StepStartTime.Second),
                    EndPosition = new TimeSpan(step.StepEndTime.Hour, step.StepEndTime.Minute, step.StepEndTime.Second),
                })
                .ToList();
        }
        /// <summary>
        /// Setting null rather than empty lists still raises PropertyChanged, so bound graphs must
        /// accept a null source.
        /// </summary>
        public void ChartGraphClear()
        {
            BGMGraph = null;
            ChimeGraph = null;
            AnnounceGraph = null;
        }
        #endregion

        #region プロジェクトの作成・読込・削除・保存
        // 必要なフォルダを作る
        public void CheckInitFolder()
        {
            // Directory.CreateDirectory does nothing when the folder exists, so this is safe to
            // run at every start. It must run before LoadProject or OpenProject, because both
            // build paths from ProjectFolder.
            string appPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JKPI\ZS700DA\";
            // The trailing backslash matters: later code appends Title straight onto ProjectFolder
            // without a separator.
            ProjectFolder = appPath + @"Project\";
            Directory.CreateDirectory(appPath);
            Directory.CreateDirectory(ProjectFolder);
        }

        // プロジェクト一覧 (Project\*.xml) を作る
        public void LoadProject()
        {
            ObservableCollection<ProjectDataModel> list = new ObservableCollection<ProjectDataModel>();
            int id = 0;
            // Files are sorted by full path with the default string comparer. IDs are then
            // numbered 0,1,2… in that order, so a project's ID changes when another file is added
            // or removed before it.
            foreach (string file in Directory.GetFiles(ProjectFolder, "*.xml").OrderBy(f => f))
            {
                list.Add(new ProjectDataModel { ID = id++, Title = Path.GetFileNameWithoutExtension(file) });
            }
            ProjectList = list;
        }

        /// <summary>
        /// プロジェクトを開く。読めなければ false
        /// </summary>
        public bool OpenProject(string title)
        {
            // 開けなければ呼ぶ前のプロジェクトに戻す
            string prevTitle = Title;
            // Title, prjPath and IsOpenProject are captured before anything changes so the catch
            // block can restore them.
            string prevPath = prjPath;
            bool wasOpen = IsOpenProject;
            try
            {
                // The existence check comes before Title is touched, so a missing project returns
                // false with the current state left as it was and nothing to roll back.
                if (!File.Exists(ProjectFolder + title + ".xml"))
                {
                    return false;
                }
                Title = title;
                // prjPath is the project's folder, the .xml path without its extension.
                // CreateTempFolder needs it set first.
                prjPath = ProjectFolder + Title;
                CreateTempFolder();

                // <Title>.xml と全jsonの読込 (音源の登録リスト、ユニットのパスワードを含む)
                InitNewProject();
                UnitSettingViewModel.Instance.LoadSetting();

                // These run only after every load step has succeeded, so a failed open never shows
                // the HOME page or unmasks the side view.
                ChangePage?.Invoke(PAGE_TYPE.HOME);
                ViewSideUnMaskAct?.Invoke();
                IsOpenProject = true;
                // Flags are cleared after loading so that any flags set while filling the lists do
                // not count as unsaved edits.
                SaveFlgClear();
                // An empty name tells WPF that every property changed, which refreshes all
                // bindings to the newly loaded data at once.
                NotifyPropertyChanged(string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
                // Only Title and prjPath are restored here; IsOpenProject is not touched, and
                // lists already replaced by a partial load are not put back.
                Title = prevTitle;
                prjPath = prevPath;
                // 開いていたプロジェクトを開き直す
                // (取込みは呼ぶ前に Title を取込み先にしている: 読み直さず、呼び出し側が片付ける)
                if (wasOpen && prevTitle != title)
                {
                    // A reopen is only tried when another project was open. The nested call sees
                    // the restored Title, so its own prevTitle equals its title, and a second
                    // failure cannot recurse again.
                    OpenProject(prevTitle);
                }
                return false;
            }
        }

        // プロジェクトの.xmlとフォルダを削除 (開いているプロジェクトは呼び出し側で除く)
        public void DeleteProject(ProjectDataModel project)
        {
            try
            {
                // File.Delete does not throw when the file is already gone, and the folder is
                // removed recursively only if it exists. If either step throws, the exception is
                // logged and LoadProject is skipped, so the list keeps the old entry.
                File.Delete(ProjectFolder + project.Title + ".xml");
                if (Directory.Exists(ProjectFolder + project.Title))
                {
                    Directory.Delete(ProjectFolder + project.Title, true);
                }
                LoadProject();
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }

        /// <summary>
        /// 変更があれば 保存する/保存しない/キャンセル を聞く。0:続行 -1:キャンセル
        /// </summary>
        public async Task<int> ShutDownSave()
        {
            // With no flag set the dialog is skipped and 0 (continue) is returned at once.
            if (!ChangeProjFlg && !ChangeSysFlg && !ChangePtnFlg && !ChangeWeekFlg && !ChangeYearFlg && !ChangeHoliFlg && !ChangePlistFlg && !ChangeKeyFlg)
            {
                return 0;
            }
            // Shown modally with MainOwner as owner; SaveResult is read once the dialog has
            // closed.
            MessageWindow msg = new MessageWindow("確認", Title + " プロジェクトは変更されています。保存しますか？", (int)MESSAGE_BOX_TYPE.SELECT_SAVE) { Owner = MainOwner };
            msg.ShowDialog();
            if (msg.SaveResult == (int)SELECT_SAVE_RESULT.RESULT_CANCEL)
            {
                return -1;
            }
            // The save path goes through the default branch of SaveProjectFiles, which writes only
            // the flagged file groups. A "don't save" answer skips this and still reaches
            // SaveFlgClear, so the next call will not ask again.
            if (msg.SaveResult == (int)SELECT_SAVE_RESULT.RESULT_SAVE)
            {
                // 変更のあるファイルをすべて書く (メニューの上書き保存と同じ)
                await SaveProjectFiles(null);
            }
            // Clears flags for both save and don't-save, so ShutDownSave returns 0 with the
            // project considered clean either way.
            SaveFlgClear();
            return 0;
        }

        // 接続中のユニットをすべて切断
        public async Task ShutDownDisconnect()
        {
            // Iterates over a copy of UnitList, so changes to the list while a disconnect is
            // awaited do not break the loop. Units with Connect == 1 are disconnected one after
            // another, each await finishing before the next.
            foreach (UnitControlModel unit in UnitContViewModel.Instance.UnitList.ToList())
            {
                if (unit.Connect == 1)
                {
                    await UnitContViewModel.Instance.DisconnectUnit(unit);
                }
            }
        }

        // 作業フォルダ prjPath\temp (音源の登録待ち、機器からのダウンロード)
        public void CreateTempFolder()
        {
            // CreateDirectory also creates the missing parents, so this makes both prjPath\temp
            // and its download subfolder. prjPath must already be set.
            Directory.CreateDirectory(prjPath + "\\temp\\download");
            CreateAudioDir(prjPath + "\\temp");
        }

        /// <summary>
        /// Resets every change flag; callers use it after a save or load so the project counts as
        /// unchanged.
        /// </summary>
        public void SaveFlgClear()
        {
            ChangeProjFlg = false;
            ChangeSysFlg = false;
            ChangePtnFlg = false;
            ChangeWeekFlg = false;
            ChangeYearFlg = false;
            ChangeHoliFlg = false;
            ChangePlistFlg = false;
            ChangeKeyFlg = false;
        }

        //プロジェクトファイルsystem.jsonの初期設定情報
        public void InitSystemSetting()
        {
            // Builds a complete default system.json object tree so that every nested member is
            // non-null before anything reads it.
            ProjectFileSystem = new SystemSettig();
            ProjectFileSystem.ctrl = new SystemCtrlSet();
            ProjectFileSystem.ctrl.input = new SystemCtrlInput { priority = "first", trigger = "pulse" };
            ProjectFileSystem.ctrl.ampOutput = new SystemCtrlAmpOutput { waitAudioTime = "0", intervalOutput = "off" };
            ProjectFileSystem.ctrl.output = new SystemCtrlOutput();
            // Three output units, each with eight empty names and eight "off" defaults. The lambda
            // runs once per unit, so each unit gets its own arrays and editing one does not touch
            // the others.
            ProjectFileSystem.ctrl.output.unit = Enumerable.Range(0, 3).Select(_ => new SystemCtrlOutName
            {
                name = new string[] { "", "", "", "", "", "", "", "" },
                @default = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" },
            }).ToArray();
            ProjectFileSystem.ctrl.output.afterAudioTime = new SystemAfterAudio { minute = "0", second = "0" };
            ProjectFileSystem.audio = new SystemAudioSet();
            ProjectFileSystem.audio.input = new SystemAudioInput { vol = "0", output = new string[] { "on", "on" } };
            ProjectFileSystem.audio.output = new SystemAudioOutput { @default = new string[] { "on", "on" }, priority = "file", fadeTime = "0", mixLevel = "0" };
            ProjectFileSystem.basic = new SystemBasicSet();
            ProjectFileSystem.basic.autoScheduleStart = "continue";
            ProjectFileSystem.basic.display = new SystemDisplaySet { brightness = "100", lighting = new SystemLightingSet { mode = "event", time = "60" } };
            ProjectFileSystem.basic.autoBackup = "off";
            ProjectFileSystem.basic.timeSync = "off";
            ProjectFileSystem.basic.ntp = new SystemNtpSet { serverIp = "0.0.0.0", syncInterval = "24" };
            // Cleared so that filling in defaults does not count as an unsaved change.
            ChangeSysFlg = false;
        }

        /// <summary>
        /// SD書き出し: folder\PA-DA700 に 1:音源 2,3:プログラム 4:設定 を書く
        /// (ImportProjectFolder が読む形。EncryptState.IsEncrypted の間は暗号化・拡張子なし)
        /// </summary>
        public async Task<int> WritePrj(int kind, string folder)
        {
            // Every kind first creates PA-DA700\config\public under the chosen folder. A kind
            // other than 1..4 writes nothing more, and the method returns 0 in all cases.
            string outPath = folder + "\\PA-DA700";
            string pubPath = outPath + "\\config\\public";
            Directory.CreateDirectory(pubPath);
            if (kind == 1)
            {
                // Kind 1 copies the project's audio folder and then writes the audio management
                // file into the public folder.
                CopyDirectory(prjPath + "\\audio", outPath + "\\audio");
                await AudioFileViewModel.Instance.SaveAudioManagementFile(pubPath);
            }
            else if (kind == 2)
            {
                // Kind 2 writes the daily patterns, week and year schedules and holidays; kind 3
                // writes the two playlists and the function-key data; kind 4 writes the system
                // settings.
                SaveDailyPattern(pubPath);
                SaveWeekSchedule(pubPath);
                SaveYearSchedule(pubPath);
                SaveHolidayData(pubPath);
            }
            else if (kind == 3)
            {
                SavePlaylistChime(pubPath);
                SavePlaylistBgm(pubPath);
                SaveFunctionData(pubPath);
            }
            else if (kind == 4)
            {
                SaveSystemSetting(pubPath);
            }
            return 0;
        }

        /// <summary>
        /// 旧機種(ZS600B)のフォルダを選び、読める音源 (.jav) を開いているプロジェクトへ取り込む
        /// </summary>
        public async Task ConvertZs600bProject()
        {
            // The WinForms dialog is disposed by the using block. Cancelling the dialog skips the
            // import, so the open project is left unchanged.
            using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = "フォルダ選択";
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    await Import600b.Instance.JavFolderImport(fbd.SelectedPath);
                }
            }
        }

        /// <summary>
        /// プロジェクト管理ファイル srcDir.xml を ProjectManagement に、publicフォルダの各jsonを
        /// ProjectFile* に読む (ないファイルは初期値のまま)
        /// </summary>
        private void ReadProjectFiles(string srcDir)
        {
            // A missing .xml leaves ProjectManagement as a fresh default, while an existing one is
            // deserialized from UTF-8.
            if (File.Exists(srcDir + ".xml"))
            {
                // 新規作成直後の空ファイルには初期内容を書く
                if (new FileInfo(srcDir + ".xml").Length == 0)
                {
                    // An empty file is filled with initial content first, because XmlSerializer
                    // throws on a document with no root element.
                    InitXml(srcDir + ".xml");
                }
                XmlSerializer serializer = new XmlSerializer(typeof(ProjectManage));
                using (StreamReader sr = new StreamReader(srcDir + ".xml", Encoding.UTF8))
                {
                    ProjectManagement = (ProjectManage)serializer.Deserialize(sr)!;
                }
            }
            else
            {
                ProjectManagement = new ProjectManage();
            }
            // The public folder sits inside the project folder named srcDir, next to srcDir.xml.
            string dir = srcDir + "\\public\\";
            string json;
            // The assignment inside the condition reads each file at most once. A missing file
            // keeps whatever the property already held, so defaults must be set before this is
            // called to avoid keeping the previous project's data.
            if ((json = ReadJsonText(dir + SystemFileName)) != null)
            {
                ProjectFileSystem = JsonSerializer.Deserialize<SystemSettig>(json);
            }
            if ((json = ReadJsonText(dir + FuncKeyFileName)) != null)
            {
                ProjectFileFunctionKey = JsonSerializer.Deserialize<FunctionSetting>(json);
            }
            if ((json = ReadJsonText(dir + WeekFileName)) != null)
            {
                ProjectFileWeekSchedule = JsonSerializer.Deserialize<WeekScheduleSetting>(json);
            }
            if ((json = ReadJsonText(dir + YearFileName)) != null)
            {
                ProjectFileYearSchedule = JsonSerializer.Deserialize<YearScheduleSetting>(json);
            }
            if ((json = ReadJsonText(dir + HolidayFileName)) != null)
            {
                ProjectFileHoliday = JsonSerializer.Deserialize<HolidaySetting>(json);
            }
            if ((json = ReadJsonText(dir + PlaylistCmFileName)) != null)
            {
                ProjectFilePlaylistChime = JsonSerializer.Deserialize<PlaylistSetting>(json);
            }
            if ((json = ReadJsonText(dir + PlaylistBgmFileName)) != null)
            {
                ProjectFilePlaylistBgm = JsonSerializer.Deserialize<PlaylistSetting>(json);
            }
            // Patterns are read last and written into ProjectFilePattern by index, so that array
            // must already exist, as InitPatternSetting makes it; otherwise this throws
            // NullReferenceException.
            ReadPatternJson(srcDir);
        }

        // 暗号化中は拡張子なしのファイルを復号し、平文の.jsonとして残す (ReadPatternJson と同じ)
        internal string? ReadJsonText(string jsonName)
        {
            // In encrypted mode the extension is removed from the name, so for example "abc.json"
            // is looked up as "abc". Plain mode uses the name as given.
            string file = EncryptState.IsEncrypted ? Path.ChangeExtension(jsonName, null) : jsonName;
            if (!File.Exists(file))
            {
                return null;
            }
            string json;
            if (EncryptState.IsEncrypted)
            {
                // The decrypted text is written back as the plain .json file and the extensionless
                // file is deleted. After that, a second call while still encrypted finds no file
                // and returns null.
                OpenSsl.Decrypt(out json, file);
                File.WriteAllText(jsonName, json, Encoding.UTF8);
                File.Delete(file);
            }
            else
            {
                // In plain mode the file is read unchanged and nothing on disk changes.
                json = File.ReadAllText(jsonName);
            }
            return json;
        }
        #endregion

        //プロジェクトファイルkey.jsonの初期設定情報	
        private void InitFunctionKeySetting()
        {
            // Creates three units, each with 8 function keys and 16 control inputs. Every nested
            // object and array is allocated in the loops below before the value loop dereferences
            // them, because a missing allocation there would throw NullReferenceException.
            ProjectFileFunctionKey = new FunctionSetting();
            ProjectFileFunctionKey.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnitSetting()).ToArray();

            for (int unit = 0; unit < 3; unit++)
            {
                ProjectFileFunctionKey.unit[unit].funcKey = Enumerable.Range(0, 8).Select(_ => new FunctionKeySetting()).ToArray();
                for (int i = 0; i < 8; i++)
                {
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio = new FunctionAudioSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.file = new FunctionAudiofileSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.playlist = new FunctionAudioPlaylistSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.interval = new IntervalSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].pattern = new FunctionPatternSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout = new FunctionCtrloutSetting();
                    // Each key's ctrlout holds three units of eight entries, and its stop.ctrlout
                    // has the same shape; the value loop later sets all of them to "off".
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop = new FunctionStopSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.audio = new FunctionStopAudioSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.schedule = new FunctionStopScheduleSetting();
                }
                ProjectFileFunctionKey.unit[unit].ctrlin = Enumerable.Range(0, 16).Select(_ => new FunctionKeySetting()).ToArray();
                for (int i = 0; i < 16; i++)
                {
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio = new FunctionAudioSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.file = new FunctionAudiofileSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.playlist = new FunctionAudioPlaylistSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.interval = new IntervalSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].pattern = new FunctionPatternSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop = new FunctionStopSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.audio = new FunctionStopAudioSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.schedule = new FunctionStopScheduleSetting();
                }

            }

            //内容初期化
            for (int unit = 0; unit < 3; unit++)
            {
                // Names use ASCII digits 1..8 here, while the control-input names below use
                // full-width digits.
                ProjectFileFunctionKey.unit[unit].funcKey[0].name = "機能ボタン1";
                ProjectFileFunctionKey.unit[unit].funcKey[1].name = "機能ボタン2";
                ProjectFileFunctionKey.unit[unit].funcKey[2].name = "機能ボタン3";
                ProjectFileFunctionKey.unit[unit].funcKey[3].name = "機能ボタン4";
                ProjectFileFunctionKey.unit[unit].funcKey[4].name = "機能ボタン5";
                ProjectFileFunctionKey.unit[unit].funcKey[5].name = "機能ボタン6";
                ProjectFileFunctionKey.unit[unit].funcKey[6].name = "機能ボタン7";
                ProjectFileFunctionKey.unit[unit].funcKey[7].name = "機能ボタン8";

                for (int no = 0; no < 8; no++)
                {
                    // A type of "none" leaves the key without an action. The remaining fields are
                    // filled anyway, so switching the type later finds a complete default set.
                    ProjectFileFunctionKey.unit[unit].funcKey[no].type = "none";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.type = "file";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.vol = "10";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.priority = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.repeatNum = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.ch[1] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.type = "chime";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.src = "preset";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.media = "internal";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.id = "1";
                    // Function keys default the playlist type to "bgm", while control inputs below
                    // default it to "chime".
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.type = "bgm";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.id = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.interval.minute = "0";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.interval.second = "0";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.shuffle = "false";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].pattern.id = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].pattern.duration = "1";

                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.type = "audio";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.audio.ch[1] = "off";
                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.schedule.duration = "1";
                }

                ProjectFileFunctionKey.unit[unit].ctrlin[0].name = "制御入力１";
                ProjectFileFunctionKey.unit[unit].ctrlin[1].name = "制御入力２";
                ProjectFileFunctionKey.unit[unit].ctrlin[2].name = "制御入力３";
                ProjectFileFunctionKey.unit[unit].ctrlin[3].name = "制御入力４";
                ProjectFileFunctionKey.unit[unit].ctrlin[4].name = "制御入力５";
                ProjectFileFunctionKey.unit[unit].ctrlin[5].name = "制御入力６";
                ProjectFileFunctionKey.unit[unit].ctrlin[6].name = "制御入力７";
                ProjectFileFunctionKey.unit[unit].ctrlin[7].name = "制御入力８";
                ProjectFileFunctionKey.unit[unit].ctrlin[8].name = "制御入力９";
                ProjectFileFunctionKey.unit[unit].ctrlin[9].name = "制御入力１０";
                ProjectFileFunctionKey.unit[unit].ctrlin[10].name = "制御入力１１";
                ProjectFileFunctionKey.unit[unit].ctrlin[11].name = "制御入力１２";
                ProjectFileFunctionKey.unit[unit].ctrlin[12].name = "制御入力１３";
                ProjectFileFunctionKey.unit[unit].ctrlin[13].name = "制御入力１４";
                ProjectFileFunctionKey.unit[unit].ctrlin[14].name = "制御入力１５";
                ProjectFileFunctionKey.unit[unit].ctrlin[15].name = "制御入力１６";

                for (int no = 0; no < 16; no++)
                {
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].type = "none";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.type = "file";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.vol = "10";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.priority = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.repeatNum = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.ch[1] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.type = "chime";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.src = "preset";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.media = "internal";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.id = "1";
                    // Differs from the function-key default of "bgm" shown above; the other
                    // control-input defaults match the function keys.
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.type = "chime";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.id = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.interval.minute = "0";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.interval.second = "0";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.shuffle = "false";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].pattern.id = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].pattern.duration = "1";

                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.type = "audio";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.audio.ch[1] = "off";
                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.schedule.duration = "1";
                }

            }
            // Cleared so that the defaults built here do not count as an unsaved key change.
            ChangeKeyFlg = false;
        }

        //プロジェクトファイルpatXXXX.jsonの初期設定情報	
        private void InitPatternSetting()
        {
            // All 99 slots are filled with empty settings. ReadPatternJson later replaces each
            // slot, with null where the file is missing.
            ProjectFilePattern = Enumerable.Range(0, 99).Select(_ => new PatternSetting()).ToArray();
        }

        //プロジェクトファイルwesk.jsonの初期設定情報	
        private void InitWeekScheduleSetting()
        {
            // All seven days start as "none". The flag is cleared before building, so the defaults
            // do not count as unsaved.
            ChangeWeekFlg = false;

            ProjectFileWeekSchedule = new WeekScheduleSetting();
            ProjectFileWeekSchedule.sunday = "none";
            ProjectFileWeekSchedule.monday = "none";
            ProjectFileWeekSchedule.tuesday = "none";
            ProjectFileWeekSchedule.wednesday = "none";
            ProjectFileWeekSchedule.thursday = "none";
            ProjectFileWeekSchedule.friday = "none";
            ProjectFileWeekSchedule.saturday = "none";
        }

        //プロジェクトファイルyeaseh.jsonの初期設定情報	
        private void InitYearSchduleSetting()
        {
            // Holds no year entries until a file is read; the flag is cleared so the reset does
            // not count as unsaved.
            ChangeYearFlg = false;
            ProjectFileYearSchedule = new YearScheduleSetting();
        }

        //プロジェクトファイルholi.jsonの初期設定情報	
        private void InitHolidaySetting()
        {
            ChangeHoliFlg = false;
            ProjectFileHoliday = new HolidaySetting();
        }

        //プロジェクトファイルplac.jsonの初期設定情報	
        private void InitPlaylistSettingChime()
        {
            ProjectFilePlaylistChime = new PlaylistSetting();
        }

        //プロジェクトファイルplab.jsonの初期設定情報	
        private void InitPlaylistSettingBgm()
        {
            ProjectFilePlaylistBgm = new PlaylistSetting();
        }

        //プロジェクトファイルaud_mgr.jsonの初期設定情報
        private void InitAudioFileSetting()
        {
            //INSTANCE更新
            AudioFileViewModel.Instance.InitAudioManagementFile();

            //リスト更新
            AudioFileViewModel.Instance.ClearList();
        }


        /// <summary>
        /// すべての設定ファイルを初期化
        /// </summary>
        public void InitAllSystemSetting()
        {
            // Builds a default for every file group. Only the system, key, week, year and holiday
            // steps clear their flags; the pattern and playlist steps leave their flags untouched.
            InitSystemSetting();
            InitFunctionKeySetting();
            InitPatternSetting();
            InitWeekScheduleSetting();
            InitYearSchduleSetting();
            InitPlaylistSettingChime();
            InitPlaylistSettingBgm();
            InitAudioFileSetting();
            InitHolidaySetting();
        }
   

        /// <summary>
        /// 鳴動パターンファイルpatXXX.jsonを読み込む
        /// </summary>
        private void ReadPatternJson(string srcDir)
        {
            //プロジェクトファイルpatXXXX.jsonデータ読み込み
            {
                string strFileName;
                string strFullPathFileName;
                string jsonstrtmp;
                // Probes all 99 numbers. For example, i = 7 gives pattern007.json under
                // srcDir\public\pattern.
                for (int i = 1; i <= 99; i++)
                {
                    strFileName = "pattern" + i.ToString("000") + ".json";
                    strFullPathFileName = srcDir + Path.DirectorySeparatorChar + "public" + Path.DirectorySeparatorChar + "pattern" + Path.DirectorySeparatorChar + strFileName;
                    if (EncryptState.IsEncrypted)
                    {
                        // In encrypted mode the file has no extension, so pattern007.json is
                        // looked up as pattern007.
                        strFullPathFileName = Path.ChangeExtension(strFullPathFileName, null);
                    }
                    if (File.Exists(strFullPathFileName))
                    {
                        if (EncryptState.IsEncrypted)
                        {
                            // The plain text is saved as the extensionless name plus ".json",
                            // which is the original file name. The extensionless encrypted file is
                            // then deleted, matching what ReadJsonText does.
                            OpenSsl.Decrypt(out jsonstrtmp, strFullPathFileName);
                            using (var writer = new StreamWriter(strFullPathFileName + ".json", false, Encoding.UTF8))
                            {
                                writer.Write(jsonstrtmp);
                            }
                            File.Delete(Path.ChangeExtension(strFullPathFileName, null));
                        }
                        else
                        {
                            // The plain file is read with StreamReader's default encoding
                            // detection, which falls back to UTF-8.
                            StreamReader sr2 = new StreamReader(strFullPathFileName);
                            jsonstrtmp = sr2.ReadToEnd();
                            sr2.Close();
                        }
                        // Malformed json throws here and the exception propagates out of
                        // ReadProjectFiles; slots already filled keep their new values.
                        PatternSetting settingFile = JsonSerializer.Deserialize<PatternSetting>(jsonstrtmp);
                        ProjectFilePattern[i - 1] = settingFile;
                    }
                    else
                    {
                        // Clears the slot so a pattern left from a previously loaded project
                        // cannot survive when its file is absent.
                        ProjectFilePattern[i - 1] = null;
                    }
                }
            }
        }

        #region 画面切替・保存のコマンド
        /// <summary>
        /// 画面切替。CommandParameter は PAGE_TYPE の名前で、それ以外の値 (数字も) では切り替えない
        /// </summary>
        public DelegateCommand ChangePageCommand => new DelegateCommand
        {
            ExecuteHandler = (string parameter) =>
            {
                // The name must match exactly and is case-sensitive. Checking with GetNames first
                // keeps Enum.Parse from accepting numeric strings, so "HOME" navigates but "0" or
                // a null parameter does nothing.
                if (Enum.GetNames<PAGE_TYPE>().Contains(parameter))
                {
                    ChangePage?.Invoke(Enum.Parse<PAGE_TYPE>(parameter));
                }
            }
        };

        /// <summary>
        /// 保存。CommandParameter が画面の PAGE_TYPE の名前ならその画面の内容を確定してファイルに書く。
        /// 指定なし(メニューの上書き保存)は ShutDownSave と同じく変更のあるファイルを書く
        /// </summary>
        public DelegateCommand SaveCommand => new DelegateCommand
        {
            ExecuteHandler = async (string parameter) =>
            {
                // The parameter goes straight through, so no CommandParameter (null) takes the
                // default branch and saves every flagged file group.
                await SaveProjectFiles(parameter);
            }
        };

        private async Task SaveProjectFiles(string? pageType)
        {
            // Cases match the enum names as strings. Any other page name, for example HOME, falls
            // into default just as null does.
            switch (pageType)
            {
                case nameof(PAGE_TYPE.FUNCTION_KEY):
                    // The screen's edits are committed to memory first, so SaveFunctionData writes
                    // the current values. Argument 1 is used here and 2 on the control-input page.
                    // Page saves do not clear the change flags, so ShutDownSave may still ask.
                    FunctionViewModel.Instance.SaveFuncMem();
                    SaveFunctionData(null, 1);
                    break;
                case nameof(PAGE_TYPE.INPUT_CONTROL):
                    // 出力先のない制御入力があれば保存しない
                    if (SaveInputDataCheck())
                    {
                        SaveFunctionData(null, 2);
                    }
                    break;
                case nameof(PAGE_TYPE.UNIT_SETTING):
                    // Unit settings are committed before system.json is written, so the file
                    // includes the edits from that page.
                    UnitSettingViewModel.Instance.SaveSetting();
                    SaveSystemSetting();
                    break;
                case nameof(PAGE_TYPE.WEEK_SCHEDULE):
                    SaveWeekSchedule();
                    break;
                case nameof(PAGE_TYPE.YEAR_SCHEDULE):
                    // The year page saves both the year schedule and the holidays, since both are
                    // edited there.
                    SaveYearSchedule();
                    SaveHolidayData();
                    break;
                default:
                    // Unit settings are committed first when the system flag is set, so the
                    // SaveSystemSetting call below writes them.
                    if (ChangeSysFlg)
                    {
                        UnitSettingViewModel.Instance.SaveSetting();
                    }
                    if (ChangeProjFlg || ChangeSysFlg)
                    {
                        // A project or system change writes system.json, the project .xml, the
                        // audio management file and the audio files together.
                        SaveSystemSetting();
                        SaveXml();
                        await AudioFileViewModel.Instance.SaveAudioManagementFile();
                        AudioFileViewModel.Instance.AudioFilePrjWrite();
                    }
                    if (ChangePtnFlg)
                    {
                        SaveDailyPattern();
                    }
                    if (ChangeWeekFlg)
                    {
                        SaveWeekSchedule();
                    }
                    if (ChangeYearFlg)
                    {
                        SaveYearSchedule();
                    }
                    if (ChangeHoliFlg)
                    {
                        SaveHolidayData();
                    }
                    if (ChangePlistFlg)
                    {
                        SavePlaylistChime();
                        SavePlaylistBgm();
                    }
                    if (ChangeKeyFlg)
                    {
                        SaveFunctionData();
                    }
                    // Flags are cleared even though each write above ran only for its own flag,
                    // and both menus are closed after a menu save.
                    SaveFlgClear();
                    IsProjectMenuOpen = false;
                    IsMainMenuOpen = false;
                    break;
            }
        }
        #endregion

    }


}
