/*
 * Tests UnitContViewModel against the project data held by the shared MainViewModel. The
 * constructor makes a temp folder, points ProjectFolder, Title and prjPath into it and gives
 * ProjectManagement a control-output table of three units plus empty audio info. LoadUnits puts
 * the given units into the project and builds a new UnitContViewModel from them; passwords go in
 * encrypted with AesPass and come back plain in UnitList.
 */
using System.Xml.Serialization;
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using Xunit;

namespace DTDR_Next.Tests;

/// <summary>
/// The unit list of UnitContViewModel (load, add and save through SaveXml, delete, sort) and the
/// unit's playlists. The jobs that talk to a unit go through EtherClient, whose constructor names
/// a WPF type (ColorConverter), so they cannot run here.
/// </summary>
public class UnitTests : IDisposable
{
    private readonly string _dir;
    private readonly MainViewModel _main;

    public UnitTests()
    {
        _dir = Path.Combine(Path.GetTempPath(), "unittests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
        _main = MainViewModel.Instance;
        _main.JkpiLog = new JKPILOG.JKPILogging { Path = _dir, LogLevel = JKPILOG.LogLevel.None };
        // With the separator at the end, SaveXml's file lands as prj.xml in the temp folder, where
        // the add test reads it.
        _main.ProjectFolder = _dir + Path.DirectorySeparatorChar;
        _main.Title = "prj";
        _main.prjPath = Path.Combine(_dir, "prj");
        _main.ProjectManagement = new ProjectManage
        {
            CtrlOutput = new CtrlOnOffInfo { Unit = Enumerable.Range(0, 3).Select(_ => new UnitCtrlInfo { No = new string[8] }).ToArray() },
            Audio = new AudioOutputInfo(),
        };
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The password is stored encrypted as in a saved project; an empty ext1 loads as ExtUse1 "off"
    /// and any address as "on".
    /// </summary>
    private static UnitInfo Info(string name, string ip4, string pass, string ext1 = "")
    {
        return new UnitInfo
        {
            Name = name, IpAddr1 = "192", IpAddr2 = "168", IpAddr3 = "1", IpAddr4 = ip4,
            User = "1", Password = AesPass.Encrypt(pass), Ext1Addr = ext1, Ext2Addr = "", Mode = "1",
        };
    }

    private UnitContViewModel LoadUnits(params UnitInfo[] units)
    {
        _main.ProjectManagement.Unit = units;
        // The first test shows this new view model becomes UnitContViewModel.Instance.
        return new UnitContViewModel();
    }

    [Fact]
    public void LoadUnitData_ReadsTheProjectUnitsWithTheirPasswords()
    {
        var vm = LoadUnits(Info("A", "10", "pass-a", "192.168.1.11"), Info("", "20", "pass-b"));

        Assert.Same(vm, UnitContViewModel.Instance);
        // Number and SortNumber follow array order from 1, the string User and Mode load as 1, and
        // an unnamed unit still loads.
        Assert.Equal(new[] { 1, 2 }, vm.UnitList.Select(x => x.Number));
        Assert.Equal(new[] { 1, 2 }, vm.UnitList.Select(x => x.SortNumber));
        Assert.Equal(new[] { "pass-a", "pass-b" }, vm.UnitList.Select(x => x.Pass));
        Assert.Equal("10", vm.UnitList[0].IpAddr4);
        Assert.Equal(1, vm.UnitList[0].UserType);
        Assert.Equal(1, vm.UnitList[0].Mode);
        Assert.Equal(new[] { "on", "off" }, vm.UnitList.Select(x => x.ExtUse1));
        Assert.All(vm.UnitList, x => Assert.Equal(0, x.Connect));
        // Loading does not mark the project as changed.
        Assert.False(_main.ChangeProjFlg);
    }

    [Fact]
    public void AddedUnit_IsSavedThroughSaveXml_AndLoadsBack()
    {
        var vm = LoadUnits(Info("A", "10", "pass-a"));

        // NewUnitParam then AddUnitParam append a unit numbered 2 after the one loaded.
        vm.NewUnitParam();
        vm.AddUnitParam();
        Assert.Equal(2, vm.UnitList[1].Number);
        // the registration form: the edited copy goes back into the list on save
        vm.EditUnit.Name = "B";
        vm.EditUnit.IpAddr1 = "10";
        vm.EditUnit.IpAddr2 = "0";
        vm.EditUnit.IpAddr3 = "0";
        vm.EditUnit.IpAddr4 = "7";
        // The save asks the view for the password through ViewSideActionPass, which here writes it
        // into EditUnit.
        vm.ViewSideActionPass = () => vm.EditUnit.Pass = "secret";
        vm.SaveParamCommand.Execute(null);

        // The project's copy has the password encrypted, and decrypting it gives the typed value
        // back.
        UnitInfo saved = _main.ProjectManagement.Unit[1];
        Assert.Equal("B", saved.Name);
        Assert.NotEqual("secret", saved.Password);
        Assert.Equal("secret", AesPass.Decrypt(saved.Password));
        ProjectManage file;
        using (var reader = new StreamReader(Path.Combine(_dir, "prj.xml")))
        {
            file = (ProjectManage)new XmlSerializer(typeof(ProjectManage)).Deserialize(reader)!;
        }
        Assert.Equal(new[] { "A", "B" }, file.Unit.Select(x => x.Name));

        // A view model built from the deserialized file shows the address and password survive the
        // whole round trip.
        _main.ProjectManagement = file;
        vm = new UnitContViewModel();
        Assert.Equal("10.0.0.7", string.Join(".", vm.UnitList[1].IpAddr1, vm.UnitList[1].IpAddr2, vm.UnitList[1].IpAddr3, vm.UnitList[1].IpAddr4));
        Assert.Equal("secret", vm.UnitList[1].Pass);
    }

    [Fact]
    public void DelUnit_RemovesTheUnitAndClosesTheNumbers()
    {
        var vm = LoadUnits(Info("A", "10", "a"), Info("B", "20", "b"), Info("C", "30", "c"));
        // The form shows unit 3, so deleting unit 2 must move the form's number down with it.
        vm.EditUnit.Number = 3;   // the third unit is shown in the form

        vm.DelUnit(2);

        Assert.Equal(new[] { "A", "C" }, vm.UnitList.Select(x => x.Name));
        Assert.Equal(new[] { 1, 2 }, vm.UnitList.Select(x => x.Number));
        Assert.Equal(2, vm.EditUnit.Number);
        // A number past the end deletes nothing.
        vm.DelUnit(5);
        Assert.Equal(2, vm.UnitList.Count);
    }

    [Fact]
    public void SortUnitList_OrdersBySortNumber()
    {
        var vm = LoadUnits(Info("A", "10", "a"), Info("B", "20", "b"), Info("C", "30", "c"));
        // Sort numbers 3, 1, 2 give the order B, C, A.
        vm.UnitList[0].SortNumber = 3;
        vm.UnitList[1].SortNumber = 1;
        vm.UnitList[2].SortNumber = 2;

        vm.SortUnitList();

        Assert.Equal(new[] { "B", "C", "A" }, vm.UnitList.Select(x => x.Name));
    }

    [Fact]
    public void DownloadedPlaylists_GiveNamesAndTimesFromTheUnitsAudioList()
    {
        var vm = LoadUnits();
        var audio = new AudioFileViewModel();
        new PlaylistViewModel();
        audio.ExternalMemChimeList.Add(new AudioFileList { Number = 1, Name = "bell", minute = 1, second = 30 });
        audio.ExternalMemAnnounceList.Add(new AudioFileList { Number = 1, Name = "talk", minute = 0, second = 10 });
        // prjPath has no trailing separator and the rest uses backslashes, so on Linux each file
        // is one name in the temp folder starting with "prj\temp\download\".
        string download = _main.prjPath + "\\temp\\download\\";
        File.WriteAllText(download + "playlist_cma.json",
            "{\"playlist\":[{\"id\":\"2\",\"name\":\"朝\",\"volume\":\"8\",\"step\":[" +
            "{\"type\":\"chime\",\"src\":\"user\",\"media\":\"internal\",\"id\":\"1\",\"volume\":\"8\",\"blank\":{\"minute\":\"0\",\"second\":\"5\",\"milisec\":\"0\"}}," +
            "{\"type\":\"announce\",\"src\":\"user\",\"media\":\"internal\",\"id\":\"1\",\"volume\":\"8\",\"blank\":{\"minute\":\"0\",\"second\":\"0\",\"milisec\":\"0\"}}]}],\"saveDate\":\"\"}");
        File.WriteAllText(download + "playlist_bgm.json", "{\"playlist\":[{\"id\":\"1\",\"name\":\"夜\",\"volume\":\"8\",\"step\":null}],\"saveDate\":\"\"}");

        vm.LoadDownloadPlaylist();

        Assert.Equal("朝", vm.GetExternalPLaylistName(0, 2));
        // The time of playlist id 2 adds its audio lengths and blanks: 1:30 chime + 0:05 blank +
        // 0:10 announce = 1 min 45 s.
        Assert.Equal("1分45秒", vm.GetExternalPLaylistTime(1, 2));
        // Step types come back as 1 for the chime and 2 for the announce.
        Assert.Equal(new[] { 1, 2 }, vm.PlaylistPatternListChime[0].StepList.Select(x => x.Type));
        Assert.Equal("夜", vm.GetExternalPLaylistName(2, 1));
        // The BGM playlist with a null step list still loads by name, and an id missing from the
        // list gives an empty name.
        Assert.Equal("", vm.GetExternalPLaylistName(2, 2));
    }
}
