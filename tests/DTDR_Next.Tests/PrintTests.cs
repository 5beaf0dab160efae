/*
 * Tests PrintViewModel's print guards and its paging of pattern steps against the shared
 * MainViewModel lists. The constructor keeps the four shared collections, swaps in empty ones,
 * makes sure the playlist and pattern view models exist and builds a new PrintViewModel; Dispose
 * puts the kept collections back. xUnit builds the class anew for each test, so every test starts
 * from empty lists and leaves the shared ones as it found them.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using DTDR_Next.model;
using DTDR_Next.vm;
using Xunit;

namespace DTDR_Next.Tests;

/// <summary>
/// Printing: the guards that the PrintSetting window asks before it builds the document, and the
/// paging of a pattern's steps. The documents themselves are WPF and are not built here.
/// </summary>
public class PrintTests : IDisposable
{
    private readonly MainViewModel _main = MainViewModel.Instance;
    private readonly ObservableCollection<DailyPattern> _patterns;
    private readonly ObservableCollection<PlaylistPattern> _chime;
    private readonly ObservableCollection<PlaylistPattern> _bgm;
    private readonly ObservableCollection<YearSchedulePattern> _year;
    private readonly PrintViewModel _print;

    public PrintTests()
    {
        // The project is made in the test; the shared lists are put back afterwards.
        _patterns = _main.DailyPatternList;
        _chime = _main.PlaylistPatternListChime;
        _bgm = _main.PlaylistPatternListBgm;
        _year = _main.YearScheduleList;
        _main.DailyPatternList = new ObservableCollection<DailyPattern>();
        _main.PlaylistPatternListChime = new ObservableCollection<PlaylistPattern>();
        _main.PlaylistPatternListBgm = new ObservableCollection<PlaylistPattern>();
        _main.YearScheduleList = new ObservableCollection<YearSchedulePattern>();
        if (PlaylistViewModel.Instance == null) new PlaylistViewModel();
        if (PatternViewModel.Instance == null) new PatternViewModel();
        _print = new PrintViewModel();
    }

    public void Dispose()
    {
        _main.DailyPatternList = _patterns;
        _main.PlaylistPatternListChime = _chime;
        _main.PlaylistPatternListBgm = _bgm;
        _main.YearScheduleList = _year;
    }

    /// <summary>
    /// Makes a playlist whose steps are numbered 1 to steps, each built as PlaylistStep(i, 1); zero
    /// gives an empty list.
    /// </summary>
    private static PlaylistPattern Playlist(int id, string name, int steps)
    {
        var list = new PlaylistPattern(id, name);
        for (int i = 1; i <= steps; i++)
        {
            list.StepList.Add(new PlaylistStep(i, 1));
        }
        return list;
    }

    /// <summary>A control-output step (no audio lookup) on output "1" or "2".</summary>
    private static PatternStep CtrlStep(int no, string output, int h, int m)
    {
        // Ends one minute after the start, with the end set first as in the other step helpers.
        var step = new PatternStep(no, output, 3);
        step.EndType = "time";
        step.StepEndTime = new StepTime(h, m + 1, 0);
        step.StepStartTime = new StepTime(h, m, 0);
        return step;
    }

    [Fact]
    public void IsOverPage_RefusesMoreThan1000StepsOverPlaylistsAndPatterns()
    {
        for (int id = 1; id <= 9; id++)
        {
            _main.PlaylistPatternListChime.Add(Playlist(id, "チャイム" + id, 100));
        }
        // An unnamed BGM playlist still adds its 99 steps to the count.
        _main.PlaylistPatternListBgm.Add(Playlist(1, "", 99));
        var pattern = new DailyPattern(1, "パターン001");
        pattern.AddStep(CtrlStep(1, "1", 8, 0));
        _main.DailyPatternList.Add(pattern);

        // 900 + 99 + 1 = 1000 steps still print.
        Assert.True(_print.IsOverPage());

        // A second pattern step makes 1001 and IsOverPage turns false, so true means the project
        // still fits.
        pattern.AddStep(CtrlStep(2, "1", 9, 0));

        Assert.False(_print.IsOverPage());
    }

    [Fact]
    public void ValidYearSchedule_OnlyThisYearOrNextYearPrints()
    {
        int year = DateTime.Now.Year;
        // The last day of last year and the first day of the year after next both fall outside the
        // accepted years.
        _main.YearScheduleList.Add(new YearSchedulePattern(new DateTime(year - 1, 12, 31), 1));
        _main.YearScheduleList.Add(new YearSchedulePattern(new DateTime(year + 2, 1, 1), 1));

        Assert.False(_print.ValidYearSchedule());

        // One entry in next year is enough for the whole list to pass.
        _main.YearScheduleList.Add(new YearSchedulePattern(new DateTime(year + 1, 1, 1), 1));

        Assert.True(_print.ValidYearSchedule());
    }

    [Fact]
    public void ValidPlaylist_NeedsANameOrSteps()
    {
        // Unnamed playlists with no steps in both lists leave nothing to print.
        _main.PlaylistPatternListChime.Add(Playlist(1, "", 0));
        _main.PlaylistPatternListBgm.Add(Playlist(1, "", 0));

        Assert.False(_print.ValidPlaylist());

        // A name alone, with zero steps, is enough.
        _main.PlaylistPatternListBgm.Add(Playlist(2, "BGM", 0));

        Assert.True(_print.ValidPlaylist());
    }

    [Fact]
    public void PatternPrintData_TakesFifteenStepsOfOneOutputPerPage()
    {
        var pattern = new DailyPattern(3, "パターン003");
        for (int i = 1; i <= 17; i++)
        {
            pattern.AddStep(CtrlStep(i, "2", 6, i * 2));
        }
        pattern.AddStep(CtrlStep(1, "1", 5, 0));
        // CreatePtnData is private and is reached by reflection; its arguments are the pattern,
        // the output number and a zero-based page index.
        MethodInfo create = typeof(PrintViewModel).GetMethod("CreatePtnData", BindingFlags.NonPublic | BindingFlags.Instance)!;

        // Output 1 has its single step; the 17 steps of output 2 are not mixed in.
        var output1 = (IList)create.Invoke(_print, new object[] { pattern, 1, 0 })!;
        var page2 = (IList)create.Invoke(_print, new object[] { pattern, 2, 1 })!;

        Assert.Single(output1);
        // Page 1 holds steps 16 and 17, since each page takes 15; step 16 starts at 06:00 plus 16
        // × 2 minutes, 06:32, and as a control step shows "-" for interval and channel.
        Assert.Equal(2, page2.Count);
        var row = (PrintPatternStep)page2[0]!;
        Assert.Equal(16, row.No);
        Assert.Equal("[制御出力]", row.Type);
        Assert.Equal("06:32:00", row.Start);
        Assert.Equal("06:33:00", row.End);
        Assert.Equal("-", row.Interval);
        Assert.Equal("-", row.Ch1);
    }
}
