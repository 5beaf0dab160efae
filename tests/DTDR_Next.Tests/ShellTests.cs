/*
 * Tests the shell commands of the shared MainViewModel and the week page's graph data from
 * WeekViewModel. ChangePageCommand is watched through a ChangePage handler that records each page
 * asked for; the save tests point ProjectFolder at a temp folder of their own and check which
 * files appear. Dispose removes the handler, clears the save flags and deletes the folder, so
 * pending changes from one test do not reach the next.
 */
using DTDR_Next.model;
using DTDR_Next.vm;
using Xunit;

namespace DTDR_Next.Tests
{
    /// <summary>
    /// The shell's commands on MainViewModel (page switching, page and menu saves) and the week
    /// page's graph data.
    /// </summary>
    public class ShellTests : IDisposable
    {
        private readonly MainViewModel _main = MainViewModel.Instance;
        /// <summary>
        /// A new temp folder per test object; the trailing "/" lets the program's appended names
        /// land inside it.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("shell").FullName + "/";

        public ShellTests()
        {
            // ??= keeps a logger that an earlier test already set.
            _main.JkpiLog ??= new JKPILOG.JKPILogging { Path = _dir, LogLevel = JKPILOG.LogLevel.None };
        }

        public void Dispose()
        {
            _main.ChangePage = null!;
            _main.SaveFlgClear();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ChangePageCommand_PassesEachPageTypeName_AndRefusesOtherValues()
        {
            var shown = new List<MainViewModel.PAGE_TYPE>();
            // The list's Add method serves as the handler, so each page the command asks for is
            // recorded in order.
            _main.ChangePage = shown.Add;

            foreach (string name in Enum.GetNames<MainViewModel.PAGE_TYPE>())
            {
                _main.ChangePageCommand.Execute(name);
            }
            // Every enum name maps to its own value, in declaration order.
            Assert.Equal(Enum.GetValues<MainViewModel.PAGE_TYPE>(), shown);

            shown.Clear();
            // An unknown name, a lowercase name, a numeric string, an empty string and null all
            // reach no handler.
            foreach (string? other in new[] { "NOT_A_PAGE", "home", "5", "", null })
            {
                _main.ChangePageCommand.Execute(other);
            }
            Assert.Empty(shown);
        }

        /// <summary>
        /// A project "P" in the temp folder. The program joins paths with backslashes, so on
        /// Linux each project file is one file of that name in the folder.
        /// </summary>
        private string OpenTempProject()
        {
            _main.ProjectFolder = _dir;
            _main.Title = "P";
            // A fresh week schedule holds only the value set next; day 1 is written as "monday" in
            // the file.
            _main.ProjectFileWeekSchedule = new WeekScheduleSetting();
            _main.SetWeekSchedule(1, 7);
            return _dir + "P\\public\\schedule_week.json";
        }

        [Fact]
        public void SaveCommand_PageSave_WritesOnlyThatPagesFile()
        {
            string weekFile = OpenTempProject();
            _main.ChangeWeekFlg = true;
            _main.ChangePtnFlg = true;

            _main.SaveCommand.Execute("WEEK_SCHEDULE");

            Assert.Contains("\"monday\":\"7\"", File.ReadAllText(weekFile));
            Assert.False(_main.ChangeWeekFlg);
            // The other pages' changes stay pending and nothing else is written.
            Assert.True(_main.ChangePtnFlg);
            // Only the week file appears although the pattern page is flagged too.
            Assert.Single(Directory.GetFiles(_dir));
        }

        [Fact]
        public void SaveCommand_MenuSave_WritesTheChangedFiles_ClearsFlagsAndClosesMenus()
        {
            string weekFile = OpenTempProject();
            _main.ChangeWeekFlg = true;
            _main.IsMainMenuOpen = true;
            _main.IsProjectMenuOpen = true;

            // A null parameter is the menu save: it writes only the files whose change flags are
            // set, here the week file, and closes both menus.
            _main.SaveCommand.Execute(null);

            Assert.Contains("\"monday\":\"7\"", File.ReadAllText(weekFile));
            Assert.Single(Directory.GetFiles(_dir));
            Assert.False(_main.ChangeWeekFlg);
            Assert.False(_main.IsMainMenuOpen);
            Assert.False(_main.IsProjectMenuOpen);
        }

        [Fact]
        public void WeekGraph_SplitsThePatternByOutputAndKind_AndClears()
        {
            if (PatternViewModel.Instance == null)
            {
                new PatternViewModel();
            }
            var pattern = new DailyPattern(5, "パターン005");
            pattern.AddStep(Step(1, "1", (int)PatternStepType.MAT_CH01, 8, 0, 8, 30));
            pattern.AddStep(Step(2, "1", (int)PatternStepType.CTRLOUT, 9, 0, 9, 10));
            pattern.AddStep(Step(1, "2", (int)PatternStepType.MAT_CH03, 12, 0, 13, 0));
            // Replaces the shared pattern list so pattern id 5 finds this pattern.
            _main.DailyPatternList = new System.Collections.ObjectModel.ObservableCollection<DailyPattern> { pattern };
            var week = new WeekViewModel();

            // Renews day 3 from pattern 5; the graphs are indexed by output first (output "1" is
            // 0, "2" is 1) and then by day.
            week.PatternChartGraphRenew(3, 5);

            // The MAT_CH01 step goes to the chime graph and the MAT_CH03 step to the BGM graph;
            // the CTRLOUT step appears in none of the chime, BGM or announce graphs.
            BroadcastGraphModel chime = Assert.Single(week.ChimeGraph[0][3]);
            Assert.Equal(new TimeSpan(8, 0, 0), chime.StartPosition);
            Assert.Equal(new TimeSpan(8, 30, 0), chime.EndPosition);
            Assert.Empty(week.BGMGraph[0][3]);
            Assert.Empty(week.AnnounceGraph[0][3]);
            Assert.Equal(new TimeSpan(13, 0, 0), Assert.Single(week.BGMGraph[1][3]).EndPosition);
            Assert.Empty(week.ChimeGraph[1][3]);
            // Day 2 stays untouched by renewing day 3.
            Assert.Empty(week.ChimeGraph[0][2]);

            // Clearing day 3 empties it on both outputs.
            week.PatternChartGraphClear(3);

            Assert.Empty(week.ChimeGraph[0][3]);
            Assert.Empty(week.BGMGraph[1][3]);
        }

        /// <summary>
        /// The end is set before the start, so the start never has to push it.
        /// </summary>
        private static PatternStep Step(int no, string output, int type, int sh, int sm, int eh, int em)
        {
            var step = new PatternStep(no, output);
            step.StepType = type;
            step.StepEndTime = new StepTime(eh, em, 0);
            step.StepStartTime = new StepTime(sh, sm, 0);
            return step;
        }
    }
}
