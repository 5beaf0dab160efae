/*
 * Manages the project lifecycle: it creates new projects, imports external ones, copies the
 * current project under a new name ("save as"), and converts the holiday, yearly schedule and
 * playlist collections to and from their JSON file models. The create, import and save-as paths
 * work in a set order. They call ShutDownSave and ShutDownDisconnect where used, then build a
 * folder tree under the roaming AppData project root. Next they create an empty "<name>.xml"
 * beside that folder and run the Save* methods. LoadProject runs last. These methods share
 * ProjectFolder, prjPath, Title and the Change*Flg flags. EncryptState.IsEncrypted decides whether
 * a JSON save writes plain text or goes through OpenSsl.Encrypt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using JKPILOG;
using DTDR_Next.model;
using DTDR_Next.vm;
using DTDR_Next.view;
using DTDR_Next.utl;
using DTDR_Next.view.page;
using System.Xml.Serialization;
using System.Security.Policy;
using NAudio.Wave;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Windows.Media.Animation;
using System.Windows.Input;





namespace DTDR_Next.vm
{
    partial class MainViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Copies src into dest recursively, file by file, overwriting files that already exist.
        /// Any exception is logged and swallowed, so a failure partway leaves a partial copy and
        /// the caller receives no result to check.
        /// </summary>
        public void CopyDirectory(string src, string dest)
        {
            try
            {
                // コピー先のディレクトリがなければ作成する
                if (Directory.Exists(dest) == false)
                {
                    Directory.CreateDirectory(dest);
                    // Attributes are copied from src only when dest is newly created; an existing
                    // dest keeps its own attributes.
                    File.SetAttributes(dest, File.GetAttributes(src));
                }
                // コピー先のディレクトリパスの末尾に「\」をつける
                if (dest[dest.Length - 1] != Path.DirectorySeparatorChar)
                    dest = dest + Path.DirectorySeparatorChar;
                // ファイルのコピー
                foreach (var file in Directory.GetFiles(src))
                {
                    // The overwrite flag is true, so a file of the same name in dest is replaced.
                    File.Copy(file, dest + Path.GetFileName(file), true);
                }

                // ディレクトリのコピー（再帰を使用）
                foreach (var dir in Directory.GetDirectories(src))
                    CopyDirectory(dir, dest + Path.GetFileName(dir));
            }
            catch (Exception ex)
            {
                // The message is logged at ERROR and the stack trace at TRACE; the same pair
                // appears in every catch in this class.
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs ShutDownSave first and continues only when it returns 0; other values skip the
        /// disconnect and the dialog. In both cases the menus are then closed.
        /// </summary>
        public async Task OpenZs600Project() {
            try
            {

                if (await ShutDownSave() == 0)
                {

                    await ShutDownDisconnect();

                    // The null-conditional call means that nothing happens when no page-change
                    // handler is attached.
                    ChangePage?.Invoke(PAGE_TYPE.HOME);

                    ImportOldProject prjSvWindow = new ImportOldProject();
                    prjSvWindow.Owner = MainOwner;
                    // ShowDialog blocks until the dialog closes, and its result is not checked
                    // here.
                    prjSvWindow.ShowDialog();

                }
                IsProjectMenuOpen = false;
                IsMainMenuOpen = false;

            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }

        public void SaveAsProject()
        {
            try
            {
                // The dialog is owned by MainOwner, so it stays above the main window while it is
                // modal.
                CopyProject prjSvWindow = new CopyProject();
                prjSvWindow.Owner = MainOwner;
                prjSvWindow.ShowDialog();

                IsProjectMenuOpen = false;
                IsMainMenuOpen = false;

            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }
        /// <summary>
        /// Return codes: 0 on success, -2 for an empty or null name, -1 when "&lt;name&gt;.xml" or
        /// the "&lt;name&gt;" folder already exists, and -3 when any later step throws. The
        /// existence checks use ProjectFolder as it stands on entry, before it is reassigned below.
        /// </summary>
        public async Task<int> SaveAsProjectSub(string path)
        {
            int result = 0;
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return -2;
                }
                if (File.Exists(ProjectFolder + path + ".xml"))
                {
                    return -1;
                }
                if (Directory.Exists(ProjectFolder + path))
                {
                    return -1;
                }
                // The wait cursor is set only after validation, so the -1 and -2 early returns
                // leave the cursor alone. After this point it is cleared on both success and
                // failure.
                Mouse.OverrideCursor = Cursors.Wait;

                // The project root is the roaming ApplicationData folder plus
                // \JKPI\ZS700DA\Project\, and every later path in this method builds on it.
                ProjectFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JKPI\ZS700DA\Project\";
                Directory.CreateDirectory(ProjectFolder + path);
                Directory.CreateDirectory(ProjectFolder + path + "\\public");
                Directory.CreateDirectory(ProjectFolder + path + "\\public\\pattern");
                Directory.CreateDirectory(ProjectFolder + path + "\\audio");
                // The audio and temp folders are copied from prjPath while it still points at the
                // current project. prjPath is repointed only afterwards, so reordering these lines
                // would copy the new folder onto itself.
                CopyDirectory(prjPath + "\\audio", ProjectFolder + path + "\\audio");
                CopyDirectory(prjPath + "\\temp", ProjectFolder + path + "\\temp");
                Title = path;
                // prjPath is derived from Title, so Title must be assigned first.
                prjPath = ProjectFolder + Title;
                CreateTempFolder();
                // File.Create makes a zero-length file, and Close releases the handle at once so
                // later writers can open it.
                File.Create(ProjectFolder + Title + ".xml").Close();

                // Without a path argument, the Save methods write into ProjectFolder + Title +
                // "\public\". The holiday and yearly saves also clear their change flags.
                SaveSystemSetting();
                SavePlaylistChime();
                SavePlaylistBgm();
                SaveYearSchedule();
                SaveWeekSchedule();
                SaveHolidayData();
                SaveDailyPattern();
                SaveFunctionData();
                SaveXml();
                // The audio management file is awaited before AudioFilePrjWrite runs, so the two
                // steps happen in this order.
                await AudioFileViewModel.Instance.SaveAudioManagementFile();
                AudioFileViewModel.Instance.AudioFilePrjWrite();
                // The new copy is reloaded from disk, so the view reflects what was actually
                // written.
                LoadProject();
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
                result = -3;
            }
            // The cursor is reset after the catch; -3 is returned when a step above threw.
            Mouse.OverrideCursor = null;
            return result;
        }
        private void CreateAudioDir(string path)
        {
            try
            {
                if (!Directory.Exists(path + "\\audio\\user\\internal\\"))
                {
                    // CreateDirectory does nothing for a folder that already exists, so repeating
                    // the parent folders here is harmless.
                    Directory.CreateDirectory(path + "\\audio");
                    Directory.CreateDirectory(path + "\\audio\\user");
                    Directory.CreateDirectory(path + "\\audio\\user\\internal");
                    Directory.CreateDirectory(path + "\\audio\\user\\internal\\chime");
                    Directory.CreateDirectory(path + "\\audio\\user\\internal\\announce");
                    Directory.CreateDirectory(path + "\\audio\\user\\internal\\bgm");
                }
                if (!Directory.Exists(path + "\\audio\\user\\sd\\"))
                {
                    Directory.CreateDirectory(path + "\\audio");
                    Directory.CreateDirectory(path + "\\audio\\user");
                    Directory.CreateDirectory(path + "\\audio\\user\\sd");
                    Directory.CreateDirectory(path + "\\audio\\user\\sd\\chime");
                    Directory.CreateDirectory(path + "\\audio\\user\\sd\\announce");
                    Directory.CreateDirectory(path + "\\audio\\user\\sd\\bgm");
                }
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }
        /// <summary>
        /// Imports a project folder chosen in the ImportProject dialog. Unlike the other entry
        /// points, it ignores the ShutDownSave result. The finally block always runs
        /// EncryptState.Init, even when an exception occurs.
        /// </summary>
        public async Task ImportProjectFolder()
        {
            try
            {
                await ShutDownSave();
                await ShutDownDisconnect();
                // While this flag is true, the shown Save methods write through OpenSsl.Encrypt
                // instead of a plain StreamWriter.
                EncryptState.IsEncrypted = true;
                ImportProject prjSvWindow = new ImportProject();
                prjSvWindow.Owner = MainOwner;
                if (prjSvWindow.ShowDialog() == true)
                {
                    var importName = prjSvWindow.ProjectName;
                    // The target root is built afresh here instead of from ProjectFolder, so an
                    // earlier change to ProjectFolder does not redirect the import.
                    string newDataProjectFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JKPI\ZS700DA\Project\";
                    // An existing "<name>.xml" and an existing "<name>" folder each block the
                    // import, and each case shows its own error message.
                    if (!File.Exists(newDataProjectFolder + importName + ".xml"))
                    {
                        if (!Directory.Exists(newDataProjectFolder + importName))
                        {
                            ChangePage?.Invoke(PAGE_TYPE.HOME);

                            // The folders are remapped: ImportPath\audio goes to <name>\audio, and
                            // ImportPath\config\public goes to <name>\public.
                            CopyDirectory(prjSvWindow.ImportPath + "\\audio", newDataProjectFolder + importName + "\\audio");
                            CopyDirectory(prjSvWindow.ImportPath + "\\config\\public", newDataProjectFolder + importName + "\\public");
                            File.Create(newDataProjectFolder + importName + ".xml").Close();
                            // The empty .xml is filled with InitXml's default content before the
                            // project is opened.
                            InitXml(newDataProjectFolder + importName + ".xml");
                            // Runs after the copy so it adds only the internal or sd audio folders
                            // the imported project lacks.
                            CreateAudioDir(newDataProjectFolder + importName);

                            LoadProject();

                            Title = importName;
                            ViewSideUnMaskAct();
                            // When OpenProject fails, the import is rolled back: Title is cleared,
                            // the side mask is reapplied, and both the new folder (recursively)
                            // and its .xml are deleted.
                            if (OpenProject(Title) == false)
                            {
                                Title = "";
                                ViewSideUseMaskAct();
                                Directory.Delete(newDataProjectFolder + importName, true);
                                File.Delete(newDataProjectFolder + importName + ".xml");
                            }
                            // The save flags are cleared on both the success path and the rollback
                            // path.
                            SaveFlgClear();
                        }
                        else
                        {
                            MessageWindow modalWindow = new MessageWindow("エラー", "同名フォルダが既に存在しています。", (int)MESSAGE_BOX_TYPE.OK);
                            modalWindow.Owner = MainOwner;
                            modalWindow.ShowDialog();
                        }
                    }
                    else
                    {
                        MessageWindow modalWindow = new MessageWindow("エラー", "同名ファイルが既に存在しています。", (int)MESSAGE_BOX_TYPE.OK);
                        modalWindow.Owner = MainOwner;
                        modalWindow.ShowDialog();
                    }
                }
                IsProjectMenuOpen = false;
                IsMainMenuOpen = false;


            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
            finally
            {
                // This runs on every exit path, including after a caught exception.
                EncryptState.Init();
            }
        }


        //新規プロジェクト作成
        public async Task CreateProjectFolder()
        {
            // Creates a new, empty project under the AppData project root. Here only a
            // ShutDownSave result of -1 aborts; OpenZs600Project, by contrast, requires exactly 0.
            try
            {
                if (await ShutDownSave() == -1)
                {
                    IsProjectMenuOpen = false;
                    IsMainMenuOpen = false;
                    return;
                }
                await ShutDownDisconnect();

                ChangePage?.Invoke(PAGE_TYPE.HOME);
                // The previous ProjectFolder is saved here and restored on every cancel and error
                // branch, so a failed attempt leaves the earlier root in place.
                string projectForderBk = ProjectFolder;
                string appPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JKPI\ZS700DA\";
                ProjectFolder = appPath + @"Project\";

                NewProject prjNewWindow = new NewProject();
                prjNewWindow.Owner = MainOwner;
              
                if (prjNewWindow.ShowDialog() == true)
                {
                    // No cursor reset appears in this method; the wait cursor is left to
                    // AutoResetWaitCursor.
                    AutoResetWaitCursor.Start();

                    string getName = prjNewWindow.ProjectName;
                    // An empty name shows an error and restores ProjectFolder without touching the
                    // disk.
                    if (getName != "")
                    {
                        if (!File.Exists(ProjectFolder + getName + ".xml"))
                        {
                            if (!Directory.Exists(ProjectFolder + getName))
                            {
                                ChangePage?.Invoke(PAGE_TYPE.HOME);

                                Directory.CreateDirectory(ProjectFolder + getName);
                                Directory.CreateDirectory(ProjectFolder + getName + "\\public");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\public\\pattern");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\internal");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\internal\\chime");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\internal\\announce");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\internal\\bgm");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\sd");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\sd\\chime");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\sd\\announce");
                                Directory.CreateDirectory(ProjectFolder + getName + "\\audio\\user\\sd\\bgm");
                                // prjPath changes only once the name is accepted
                                prjPath = ProjectFolder + getName;
                                // CreateTempFolder runs only after prjPath points at the new
                                // project.
                                CreateTempFolder();


                                File.Create(ProjectFolder + getName + ".xml").Close();
                                // Title must be set before InitNewProject, because that method
                                // reads its files from ProjectFolder + Title.
                                Title = getName;
                                InitNewProject();


                                // The defaults that InitNewProject just loaded are written out, so
                                // the new project starts with a complete set of files.
                                SaveSystemSetting();
                                SavePlaylistChime();
                                SavePlaylistBgm();
                                SaveYearSchedule();
                                SaveWeekSchedule();
                                SaveHolidayData();
                                SaveDailyPattern();
                                SaveFunctionData();

                                SaveXml();
                                await AudioFileViewModel.Instance.SaveAudioManagementFile();
                                // The unit settings are reloaded before LoadProject so they match
                                // the new project.
                                UnitSettingViewModel.Instance.LoadSetting();
                                LoadProject();

                                ViewSideUnMaskAct();

                                SaveFlgClear();
                                string log = "新規プロジェクト作成_" + getName;
                                JkpiLog.OutputLog(LogLevel.INFO, log);
                                // Ether clients from the previous project are cleared once
                                // creation has succeeded.
                                UnitContViewModel.Instance.ClearEtherClient();
                            }
                            else
                            {
                                MessageWindow modalWindow = new MessageWindow("エラー", "同名フォルダが既に存在しています。", (int)MESSAGE_BOX_TYPE.OK);
                                modalWindow.Owner = MainOwner;
                                modalWindow.ShowDialog();
                                // The previous root is restored so the open project keeps working
                                // after this error.
                                ProjectFolder = projectForderBk;
                            }
                        }
                        else
                        {
                            MessageWindow modalWindow = new MessageWindow("エラー", "同名ファイルが既に存在しています。", (int)MESSAGE_BOX_TYPE.OK);
                            modalWindow.Owner = MainOwner;
                            modalWindow.ShowDialog();
                            ProjectFolder = projectForderBk;
                        }
                    }
                    else
                    {
                        MessageWindow modalWindow = new MessageWindow("エラー", "プロジェクト名が入力されていません。", (int)MESSAGE_BOX_TYPE.OK);
                        modalWindow.Owner = MainOwner;
                        modalWindow.ShowDialog();
                        ProjectFolder = projectForderBk;
                    }
                }
                else
                {
                    ProjectFolder = projectForderBk;
                }

                IsProjectMenuOpen = false;
                IsMainMenuOpen = false;


            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds an entry for the given date, or replaces an existing entry that falls on the same
        /// calendar day. It returns 1 for a replacement and 0 for an append. ChangeYearFlg is set
        /// in both cases.
        /// </summary>
        public int AddYearScheduleList(DateTime date, int id)
        {
            YearSchedulePattern ptn = new YearSchedulePattern(date, id);
            if (ptn != null)
            {
                ChangeYearFlg = true;
                // The display name is the id as three digits plus the pattern name; for example,
                // id 7 becomes "007 " followed by GetPatternName(7).
                ptn.Name = id.ToString("000") + " " + GetPatternName(id);
                foreach (YearSchedulePattern pat in _YearScheduleList)
                {
                    if (pat.Year == date.Year && pat.Month == date.Month && pat.Day == date.Day)
                    {
                        // The method returns right after Remove, so the foreach never advances
                        // over the modified collection. The replacement is appended at the end
                        // rather than at the old position.
                        _YearScheduleList.Remove(pat);
                        _YearScheduleList.Add(ptn);
                        return 1;
                    }
                }
                _YearScheduleList.Add(ptn);
            }

            return 0;
        }
        //Projectフォルダからの読み込み
        public int LoadHolidayData()
        {
            // Rebuilds the holiday list from ProjectFileHoliday. Years whose events are null are
            // skipped. The year, month and day strings go through Int32.Parse and DateTime, so bad
            // text or an impossible date throws out of this method.
            _HolidayList = new ObservableCollection<DTDR_Next.model.Holiday>();
            if (ProjectFileHoliday.holiday != null)
            {
                foreach (holidayYear data in ProjectFileHoliday.holiday)
                {
                    int year = Int32.Parse(data.year);
                    if (data.events != null)
                    {
                        foreach (HolidayInfo hol in data.events)
                        {
                            DTDR_Next.model.Holiday pt = new DTDR_Next.model.Holiday(new DateTime(year, Int32.Parse(hol.month), Int32.Parse(hol.day)), hol.name);
                            _HolidayList.Add(pt);
                        }
                    }
                }
            }
            return 0;
        }

        //Projectフォルダへの書き出し
        public int SaveHolidayData(string path = null!)
        {
            // Regroups the flat holiday list by year into ProjectFileHoliday, stamps it with a
            // save time, and writes it as JSON to the project's public folder or to the given
            // path. Exceptions are logged and rethrown, so SaveAsProjectSub turns them into -3.
            try
            {


                // The min and max years are seeded at 2999 and 0 so the first holiday replaces
                // both. With holidays only in years N and N+2, the span is 2 and the array has
                // three slots.
                int minYear = 2999;
                int maxYear = 0;

                int holiMaxCnt = 0;
                int yearCount = 0;
                int yearSpan = 0;
                foreach (DTDR_Next.model.Holiday item in _HolidayList)
                {
                    if (item.HoliDate.Year < minYear) minYear = item.HoliDate.Year;
                    if (maxYear < item.HoliDate.Year) maxYear = item.HoliDate.Year;
                }
                // For an empty list the span is negative, but the Count check below keeps it from
                // being used as an array size.
                yearSpan = maxYear - minYear;

                //Json内容入れ物初期化
                ProjectFileHoliday = new HolidaySetting();

                //Json保存
                if (0 < _HolidayList.Count)
                {
                    // Every year in the range gets an entry, including years with no holidays. In
                    // the N, N+1, N+2 example, year N+1 is written with an empty events array.
                    ProjectFileHoliday.holiday = new DTDR_Next.model.holidayYear[yearSpan + 1];
                    DTDR_Next.model.holidayYear[] arryHolidayYaer = new DTDR_Next.model.holidayYear[yearSpan + 1];
                    for (int year = minYear; year <= maxYear; year++)
                    {
                        // Each year uses two passes over the list: one counts that year's
                        // holidays, and the next fills an array of exactly that size, in list
                        // order.
                        holiMaxCnt = 0;
                        foreach (DTDR_Next.model.Holiday item in _HolidayList)
                        {
                            if (item.HoliDate.Year == year)
                            {
                                holiMaxCnt++;
                            }
                        }
                        HolidayInfo[] holidays = new HolidayInfo[holiMaxCnt];

                        {

                            int tmpCount = 0;
                            foreach (Holiday item in _HolidayList)
                            {
                                if (item.HoliDate.Year == year)
                                {
                                    holidays[tmpCount] = new HolidayInfo();
                                    holidays[tmpCount].month = item.HoliDate.Month.ToString();
                                    holidays[tmpCount].day = item.HoliDate.Day.ToString();
                                    holidays[tmpCount].name = item.Name;
                                    tmpCount++;
                                }
                            }

                            arryHolidayYaer[yearCount] = new DTDR_Next.model.holidayYear();
                            arryHolidayYaer[yearCount].events = new HolidayInfo[holidays.Length];
                            for (int j = 0; j < holidays.Length; j++)
                            {
                                arryHolidayYaer[yearCount].events[j] = new HolidayInfo();
                                // The events slot ends up holding the same HolidayInfo object that
                                // was built in holidays, not a new copy.
                                arryHolidayYaer[yearCount].events[j] = holidays[j];
                            }
                            arryHolidayYaer[yearCount].year = year.ToString();

                            yearCount++;
                        }
                    }
                    ProjectFileHoliday.holiday = arryHolidayYaer;
                }

                DateTime dt = DateTime.Now;
                // The save time is local time, written as "yyyy-MM-dd HH:mm:ss".
                ProjectFileHoliday.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

                var options = new JsonSerializerOptions()
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
                };

                string toJsonString = JsonSerializer.Serialize(ProjectFileHoliday, options);

                string jsonName = "";
                // With no path, the file goes to ProjectFolder + Title + "\public\holiday.json";
                // otherwise it is written as holiday.json directly inside path.
                if (path == null)
                {
                    if (ProjectFolder != null)
                    {
                        jsonName = ProjectFolder + Title + "\\public\\holiday.json";
                    }
                }
                else
                {
                    jsonName = path + "\\holiday.json";
                }
                if (EncryptState.IsEncrypted == false)
                {
                    StreamWriter sw = new StreamWriter(jsonName);
                    sw.WriteLine(toJsonString);
                    sw.Close();
                }
                else
                {
                    // ChangeExtension with null strips ".json", so the encrypted output is passed
                    // a name without the extension.
                    OpenSsl.Encrypt(toJsonString, Path.ChangeExtension(jsonName, null)!);
                }
                // The change flag is cleared only when saving into the project itself, so writing
                // to another path leaves pending changes marked.
                if (path == null)
                {
                    ChangeHoliFlg = false;
                }
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
                throw;
            }
            return 0;
        }
        //Projectフォルダからの読み込み
        public int LoadYearSchedule()
        {
            // Rebuilds the yearly schedule from ProjectFileYearSchedule. Each year, month, day and
            // id string is parsed, so bad text or an impossible date throws here.
            _YearScheduleList = new ObservableCollection<YearSchedulePattern>();
            if (ProjectFileYearSchedule.schedule != null)
            {
                foreach (ScheduleInfo data in ProjectFileYearSchedule.schedule)
                {
                    int year = Int32.Parse(data.year);
                    foreach (ScheduleDay day in data.events)
                    {
                        YearSchedulePattern pt = new YearSchedulePattern(new DateTime(year, Int32.Parse(day.month), Int32.Parse(day.day)), Int32.Parse(day.id));
                        _YearScheduleList.Add(pt);
                    }
                }
            }
            return 0;
        }
        //Projectフォルダへの書き出し
        public int SaveYearSchedule(string path = null!)
        {
            // The year range starts from the same 2999 and 0 seeds as SaveHolidayData, and the
            // grouping below follows the same count-then-fill pattern.
            int minYear = 2999;
            int maxYear = 0;

            int dayMaxCnt = 0;
            int yearCount = 0;
            int yearSpan = 0;
            try
            {
                foreach (DTDR_Next.model.YearSchedulePattern item in _YearScheduleList)
                {
                    if (item.Year < minYear) minYear = item.Year;
                    if (maxYear < item.Year) maxYear = item.Year;
                }
                yearSpan = maxYear - minYear;

                ProjectFileYearSchedule = new YearScheduleSetting();

                if (0 < _YearScheduleList.Count)
                {
                    // Years in the range that have no entries are still written, with an empty
                    // events array.
                    ProjectFileYearSchedule.schedule = new DTDR_Next.model.ScheduleInfo[yearSpan + 1];
                    DTDR_Next.model.ScheduleInfo[] arryScheduleInfo = new DTDR_Next.model.ScheduleInfo[yearSpan + 1];

                    for (int year = minYear; year <= maxYear; year++)
                    {
                        dayMaxCnt = 0;
                        foreach (DTDR_Next.model.YearSchedulePattern item in _YearScheduleList)
                        {
                            if (item.Year == year)
                            {
                                dayMaxCnt++;
                            }
                        }

                        DTDR_Next.model.ScheduleDay[] days = new DTDR_Next.model.ScheduleDay[dayMaxCnt];

                        {
                            int tmpCount = 0;
                            foreach (DTDR_Next.model.YearSchedulePattern item in _YearScheduleList)
                            {
                                if (item.Year == year)
                                {
                                    days[tmpCount] = new DTDR_Next.model.ScheduleDay();
                                    days[tmpCount].month = item.Month.ToString();
                                    days[tmpCount].day = item.Day.ToString();
                                    // The id is stored as text and parsed back with Int32.Parse in
                                    // LoadYearSchedule.
                                    days[tmpCount].id = item.Id.ToString();
                                    tmpCount++;
                                }
                            }

                            arryScheduleInfo[yearCount] = new DTDR_Next.model.ScheduleInfo();
                            arryScheduleInfo[yearCount].events = new DTDR_Next.model.ScheduleDay[days.Length];
                            for (int j = 0; j < days.Length; j++)
                            {
                                arryScheduleInfo[yearCount].events[j] = new DTDR_Next.model.ScheduleDay();
                                arryScheduleInfo[yearCount].events[j] = days[j];
                            }

                            arryScheduleInfo[yearCount].year = year.ToString();
                            yearCount++;
                        }
                    }
                    ProjectFileYearSchedule.schedule = arryScheduleInfo;
                }

                DateTime dt = DateTime.Now;
                ProjectFileYearSchedule.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

                var options = new JsonSerializerOptions()
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
                };

                // The same all-Unicode encoder is used as for holidays, so any text fields keep
                // their characters unescaped.
                string toJsonString = JsonSerializer.Serialize(ProjectFileYearSchedule, options);

                string jsonName = "";
                if (path == null)
                {
                    if (ProjectFolder != null)
                    {
                        jsonName = ProjectFolder + Title + "\\public\\schedule_year.json";
                    }
                }
                else
                {
                    // With a path, the file is schedule_year.json directly inside it; without one,
                    // it goes to the project's public folder.
                    jsonName = path + "\\schedule_year.json";
                }
                if (EncryptState.IsEncrypted == false) { 
                    StreamWriter sw = new StreamWriter(jsonName);
                    sw.WriteLine(toJsonString);
                    sw.Close();
                }
                else
                {
                    // As with holidays, the encrypted branch receives the name without ".json".
                    OpenSsl.Encrypt(toJsonString, Path.ChangeExtension(jsonName, null)!);
                }

                if (path == null)
                {
                    // Only a save into the project clears ChangeYearFlg.
                    ChangeYearFlg = false;
                }
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
                // The exception is rethrown after logging, so the caller decides how to handle it.
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Types 0 and 1 both search the chime list, and any other value searches the BGM list. The
        /// first pattern with a matching Id wins, and "" is returned when none matches.
        /// </summary>
        public string GetPLaylistName(int type, int no)
        {
            if (type == 0 || type == 1)
            {
                for (int i = 0; i < _PlaylistPatternListChime.Count; i++)
                {
                    if (_PlaylistPatternListChime[i].Id == no)
                    {
                        return _PlaylistPatternListChime[i].Name;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _PlaylistPatternListBgm.Count; i++)
                {
                    if (_PlaylistPatternListBgm[i].Id == no)
                    {
                        return _PlaylistPatternListBgm[i].Name;
                    }
                }
            }

            return "";
        }
        /// <summary>
        /// Uses the same type mapping and lookup as GetPLaylistName but returns PlayTimeStr, with
        /// "" when no Id matches.
        /// </summary>
        public string GetPLaylistTime(int type, int no)
        {
            if (type == 0 || type == 1)
            {
                for (int i = 0; i < _PlaylistPatternListChime.Count; i++)
                {
                    if (_PlaylistPatternListChime[i].Id == no)
                    {
                        return _PlaylistPatternListChime[i].PlayTimeStr;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _PlaylistPatternListBgm.Count; i++)
                {
                    if (_PlaylistPatternListBgm[i].Id == no)
                    {
                        return _PlaylistPatternListBgm[i].PlayTimeStr;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Replaces the pattern that has ptn.Id in place, so the ObservableCollection raises a
        /// replace rather than a remove and add. Here only type 0 selects the chime list; type 1
        /// goes to BGM, unlike the getters. The method returns 0 and adds nothing when no Id
        /// matches.
        /// </summary>
        public int SetPlaylist(int type, PlaylistPattern ptn)
        {
            if (type == 0)
            {
                for (int i = 0; i < _PlaylistPatternListChime.Count; i++)
                {
                    if (_PlaylistPatternListChime[i].Id == ptn.Id)
                    {
                        // ChangePlistFlg is set only for a name or volume difference, and volume
                        // is compared only when the names are equal. Changes to other fields, such
                        // as the steps, do not set the flag.
                        if (_PlaylistPatternListChime[i].Name != ptn.Name)
                        {
                            ChangePlistFlg = true;
                        }
                        else if (_PlaylistPatternListChime[i].Volume != ptn.Volume)
                        {
                            ChangePlistFlg = true;
                        }
                        _PlaylistPatternListChime[i] = ptn;

                        return 1;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _PlaylistPatternListBgm.Count; i++)
                {
                    if (_PlaylistPatternListBgm[i].Id == ptn.Id)
                    {
                        if (_PlaylistPatternListBgm[i].Name != ptn.Name)
                        {
                            ChangePlistFlg = true;
                        }
                        else if (_PlaylistPatternListBgm[i].Volume != ptn.Volume)
                        {
                            ChangePlistFlg = true;
                        }
                        _PlaylistPatternListBgm[i] = ptn;

                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the StepList of the first BGM pattern whose Id equals num, or null when none
        /// matches, so callers must check for null.
        /// </summary>
        public ObservableCollection<PlaylistStep> GetPlaylistBgmStep(int num)
        {
            foreach (PlaylistPattern pattern in _PlaylistPatternListBgm)
            {
                if (pattern.Id == num)
                {
                    return pattern.StepList;
                }
            }
            return null!;
        }
        /// <summary>
        /// Works like GetPlaylistBgmStep but searches the chime playlist list.
        /// </summary>
        public ObservableCollection<PlaylistStep> GetPlaylistChimeStep(int num)
        {
            foreach (PlaylistPattern pattern in _PlaylistPatternListChime)
            {
                if (pattern.Id == num)
                {
                    return pattern.StepList;
                }
            }
            return null!;
        }


        /// <summary>
        /// All settings are reset and the project's json files read before each Load call, so the
        /// loads start from the project (or defaults) rather than from the previous project.
        /// </summary>
        public int InitNewProject()
        {
            InitAllSystemSetting();
            // ProjectFolder and Title must already name the new project, because the files are
            // read from that folder.
            ReadProjectFiles(ProjectFolder + Title);
            LoadSystemSetting();
            LoadPlaylist();
            LoadDailyPattern();
            LoadYearSchedule();
            LoadWeekSchedule();
            LoadHolidayData();
            LoadFunctionData();
            return 0;
        }


        /// <summary>
        /// Writes a default ProjectManage XML to file, overwriting any content. Unit is null; three
        /// control units each get eight outputs set to "off"; audio ch1 and ch2 are set to "on".
        /// Errors are logged and swallowed, so the import continues with whatever was written.
        /// </summary>
        private void InitXml(string file)
        {
            try
            {
                ProjectManage project = new ProjectManage();
                project.Unit = null!;
                project.CtrlOutput = new DTDR_Next.model.CtrlOnOffInfo();
                project.CtrlOutput.Unit = new DTDR_Next.model.UnitCtrlInfo[3] {
                                                                            new DTDR_Next.model.UnitCtrlInfo() ,
                                                                            new DTDR_Next.model.UnitCtrlInfo(),
                                                                            new DTDR_Next.model.UnitCtrlInfo()  };

                project.CtrlOutput.Unit[0].No = new string[8];
                project.CtrlOutput.Unit[1].No = new string[8];
                project.CtrlOutput.Unit[2].No = new string[8];

                project.Audio = new DTDR_Next.model.AudioOutputInfo();

                for (int i = 0; i < 8; i++)
                {
                    project.CtrlOutput.Unit[0].No[i] = "off";
                    project.CtrlOutput.Unit[1].No[i] = "off";
                    project.CtrlOutput.Unit[2].No[i] = "off";
                }
                project.Audio.ch1 = "on";
                project.Audio.ch2 = "on";

                XmlSerializer serializer = new XmlSerializer(typeof(ProjectManage));
                // The StreamWriter uses UTF-8 and append=false, so any existing content in the
                // file is replaced.
                StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8);
                serializer.Serialize(sw, project);

                sw.Close();
            }
            catch (Exception ex)
            {
                JkpiLog.OutputLog(LogLevel.ERROR, ex.Message);
                JkpiLog.OutputLog(LogLevel.TRACE, ex.StackTrace);
            }
        }

    }
}
