/*
 * Runs MainViewModel's project jobs on real files in a temp folder made for each test. The
 * constructor points XDG_CONFIG_HOME at that folder, gives the log a LogLevel None logger there,
 * creates the playlist, unit-setting and audio-file view models, then calls EncryptState.Init and
 * CheckInitFolder; Dispose calls Init again, clears the variable and deletes the folder. Tests
 * open projects through NewProject, change every saved file through EditAndSave and check those
 * values with AssertEdited after switching, a failed open or an import. The encryption switch is
 * process-wide, so tests turn it on only around the write or open that needs it and call Init
 * right after.
 */
using System.Text;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using Xunit;

namespace DTDR_Next.Tests;

/// <summary>
/// Project jobs of MainViewModel on files under %APPDATA%\JKPI\ZS700DA\Project\ (XDG_CONFIG_HOME
/// points %APPDATA% at a temp folder). The program builds paths with "\", which on Linux is one
/// file name inside that folder. CreateProjectFolder, SaveAsProjectSub, ImportProjectFolder,
/// ShutDownSave and SaveDailyPattern name WPF types and cannot run here.
/// </summary>
public class ProjectTests : IDisposable
{
    private readonly string _dir;
    private readonly MainViewModel _main = MainViewModel.Instance;

    public ProjectTests()
    {
        // The GUID keeps runs apart; the trailing "/" matters because paths are made by appending
        // names, as with the export folder "sd" below.
        _dir = Path.Combine(Path.GetTempPath(), "projecttests_" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(_dir);
        // Set before CheckInitFolder, since .NET on Linux takes the application-data folder from
        // XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
        _main.JkpiLog = new JKPILOG.JKPILogging { Path = _dir, LogLevel = JKPILOG.LogLevel.None };
        new PlaylistViewModel();
        new UnitSettingViewModel();
        new AudioFileViewModel();
        EncryptState.Init();
        _main.CheckInitFolder();
    }

    public void Dispose()
    {
        EncryptState.Init();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>A project as the new-project job leaves it on disk (empty .xml, public folder), opened.</summary>
    private void NewProject(string name)
    {
        // The name holds backslashes, so on Linux this is one directory named like "A\public" in
        // the project folder; OpenProject succeeds although the .xml is empty.
        Directory.CreateDirectory(_main.ProjectFolder + name + "\\public");
        File.Create(_main.ProjectFolder + name + ".xml").Close();
        Assert.True(_main.OpenProject(name));
    }

    /// <summary>Edits in every saved file, then the saves that ShutDownSave makes.</summary>
    private void EditAndSave()
    {
        // Relies on the opened project already having at least two chime playlists and one
        // function key.
        _main.SetWeekSchedule(1, 5);
        _main.AddYearScheduleList(new DateTime(2025, 4, 1), 3);
        _main.AddHolidayList(new DateTime(2025, 5, 5), "kodomo");
        _main.PlaylistPatternListChime[1].Name = "chime2";
        _main.FunctionKeyList[0].Name = "key1";
        _main.SystemData.Bright = 7;
        UnitContViewModel.Instance.UnitList.Add(new UnitControlModel { Name = "u1", IpAddr1 = "192", IpAddr2 = "168", IpAddr3 = "0", IpAddr4 = "10", Pass = "secret", Mode = 0, UserType = 1 });
        // Each save writes its own file; SaveXml writes the project .xml, which holds the unit
        // list.
        _main.SaveSystemSetting();
        _main.SaveWeekSchedule();
        _main.SaveYearSchedule();
        _main.SaveHolidayData();
        _main.SavePlaylistChime();
        _main.SavePlaylistBgm();
        _main.SaveFunctionData();
        _main.SaveXml();
    }

    private void AssertEdited()
    {
        // The unit list is left out here and checked in the open-and-switch test; the year list
        // must hold exactly one entry, with pattern id 3.
        Assert.Equal(5, _main.GetWeekSchedule(1));
        Assert.Equal(3, Assert.Single(_main.YearScheduleList).Id);
        Assert.Equal("kodomo", _main.GetHolidayName(new DateTime(2025, 5, 5)));
        Assert.Equal("chime2", _main.PlaylistPatternListChime[1].Name);
        Assert.Equal("key1", _main.FunctionKeyList[0].Name);
        Assert.Equal(7, _main.SystemData.Bright);
    }

    [Fact]
    public void OpenSwitchAndBack_ReadsTheSavedFiles()
    {
        NewProject("A");
        EditAndSave();
        // Opening B replaces A's data in the shared lists rather than adding to it: the week
        // value, holidays and units are back to empty.
        NewProject("B");

        Assert.Equal("B", _main.Title);
        Assert.Equal(0, _main.GetWeekSchedule(1));
        Assert.Empty(_main.HolidayList);
        Assert.Empty(UnitContViewModel.Instance.UnitList);

        Assert.True(_main.OpenProject("A"));
        Assert.True(_main.IsOpenProject);
        AssertEdited();
        // The unit password is kept encrypted in the .xml and read back through AesPass.
        Assert.Equal("secret", Assert.Single(UnitContViewModel.Instance.UnitList).Pass);
        Assert.DoesNotContain("secret", File.ReadAllText(_main.ProjectFolder + "A.xml"));
    }

    [Fact]
    public void DeleteProject_RemovesXmlAndFolder_ThenOpenFails()
    {
        NewProject("A");
        NewProject("B");

        _main.DeleteProject(new ProjectDataModel { Title = "A" });

        Assert.False(File.Exists(_main.ProjectFolder + "A.xml"));
        Assert.False(Directory.Exists(_main.ProjectFolder + "A"));
        Assert.True(File.Exists(_main.ProjectFolder + "B.xml"));
        Assert.False(_main.OpenProject("A"));
    }

    [Fact]
    public void OpenBrokenProject_KeepsTheOpenOne()
    {
        NewProject("A");
        EditAndSave();
        Directory.CreateDirectory(_main.ProjectFolder + "B\\public");
        File.Create(_main.ProjectFolder + "B.xml").Close();
        // B has a system file that does not parse, so opening it fails.
        File.WriteAllText(_main.ProjectFolder + "B\\public\\system.json", "not json");

        // The failed open leaves A's title, path, open flag and all edited values in place.
        Assert.False(_main.OpenProject("B"));

        Assert.Equal("A", _main.Title);
        Assert.Equal(_main.ProjectFolder + "A", _main.prjPath);
        Assert.True(_main.IsOpenProject);
        AssertEdited();
    }

    [Fact]
    public async Task ExportThenImport_SameData_EncryptedOnDisk()
    {
        NewProject("A");
        EditAndSave();
        string export = _dir + "sd";
        string pub = export + "\\PA-DA700\\config\\public\\";

        // With encryption on, each file is written without the .json extension into the export's
        // config public folder.
        EncryptState.IsEncrypted = true;
        await _main.WritePrj(1, export);
        await _main.WritePrj(3, export);
        await _main.WritePrj(4, export);
        // WritePrj(2) without SaveDailyPattern (it names a WPF type); an export is no save, so
        // unsaved edits stay flagged.
        _main.ChangeYearFlg = _main.ChangeHoliFlg = true;
        _main.SaveYearSchedule(pub.TrimEnd('\\'));
        _main.SaveHolidayData(pub.TrimEnd('\\'));
        EncryptState.Init();
        Assert.True(_main.ChangeYearFlg && _main.ChangeHoliFlg);

        // Each of the seven files must exist only without .json and begin with the 8-byte
        // "Salted__" marker.
        string[] names = { "system", "function", "playlist_cma", "playlist_bgm", "audio_user_internal", "schedule_year", "holiday" };
        foreach (string name in names)
        {
            Assert.False(File.Exists(pub + name + ".json"));
            byte[] data = File.ReadAllBytes(pub + name);
            Assert.Equal("Salted__", Encoding.ASCII.GetString(data, 0, 8));
        }
        // The function key name cannot be read in the encrypted file.
        Assert.DoesNotContain("key1", File.ReadAllText(pub + "function"));

        // Import as a new project C (after switching away from A): the export's config\public
        // becomes the project's public folder.
        NewProject("B");
        // C is built by hand from the exported files, kept under their names without .json.
        Directory.CreateDirectory(_main.ProjectFolder + "C\\public");
        foreach (string name in names)
        {
            File.Copy(pub + name, _main.ProjectFolder + "C\\public\\" + name);
        }
        File.Create(_main.ProjectFolder + "C.xml").Close();
        // Encryption is on while C opens so the copied files are read as encrypted.
        EncryptState.IsEncrypted = true;
        Assert.True(_main.OpenProject("C"));
        EncryptState.Init();

        Assert.Equal(3, Assert.Single(_main.YearScheduleList).Id);
        Assert.Equal("kodomo", _main.GetHolidayName(new DateTime(2025, 5, 5)));
        Assert.Equal("chime2", _main.PlaylistPatternListChime[1].Name);
        Assert.Equal("key1", _main.FunctionKeyList[0].Name);
        Assert.Equal(7, _main.SystemData.Bright);
        // The imported files are kept as plain json in the project.
        Assert.Contains("key1", File.ReadAllText(_main.ProjectFolder + "C\\public\\function.json"));
        // Opening converted the file: the plain .json is there and the encrypted one is gone.
        Assert.False(File.Exists(_main.ProjectFolder + "C\\public\\function"));
    }

    [Fact]
    public void HolidayAndYearScheduleLists()
    {
        NewProject("A");
        DateTime day = new DateTime(2025, 1, 1);

        _main.AddHolidayList(day, "first");
        // Adding a holiday on a day that already has one replaces its name, so two entries remain.
        _main.AddHolidayList(day, "second");
        _main.AddHolidayList(new DateTime(2026, 1, 1), "next");
        Assert.Equal(2, _main.HolidayList.Count);
        // CheckHolidayExist gives 1 for a listed day and 0 otherwise; DelHolidayList gives -1 when
        // the day has no holiday.
        Assert.Equal(1, _main.CheckHolidayExist(day));
        Assert.Equal("second", _main.GetHolidayName(day));
        _main.DelHolidayYear(2025);
        Assert.Equal(0, _main.CheckHolidayExist(day));
        Assert.Equal(-1, _main.DelHolidayList(day));

        _main.AddYearScheduleList(day, 1);
        _main.AddYearScheduleList(day.AddDays(1), 2);
        // Deleting by a year or a day with no entries returns -1 and a successful delete returns
        // 0, so deleting the same day twice gives 0 then -1.
        Assert.Equal(-1, _main.DelAllocatePatternYear(2024));
        Assert.Equal(0, _main.DelAlllocatePatternList(day));
        Assert.Equal(-1, _main.DelAlllocatePatternList(day));
        Assert.Equal(0, _main.DelAllocatePatternYear(2025));
        Assert.Empty(_main.YearScheduleList);

        _main.DailyPatternList.Add(new DailyPattern(1, "p1"));
        _main.DailyPatternList.Add(new DailyPattern(3, "p3"));
        // Numbers 1 and 3 are taken, so the gap 2 is returned, not 4.
        Assert.Equal(2, _main.GetUnusedPatternNo());
    }
}
