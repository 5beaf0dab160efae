/*
 * Checks how DailyPattern keeps its steps: sorting by time, renumbering within one output on
 * delete, overlap flags, output changes that go through a page handler, and the end-time and
 * output checks. The static constructor makes sure the shared PatternViewModel exists before any
 * PatternStep is built. Every test makes its steps through Step, which sets the end before the
 * start. The output test puts its own ViewsideActionMOutput handler on that shared instance and
 * sets it back to null at the end.
 */
using DTDR_Next.model;
using DTDR_Next.vm;
using Xunit;

namespace DTDR_Next.Tests
{
    /// <summary>
    /// The daily pattern rules that the pattern page relies on.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Runs once before the first test of the class; a view model that another test class
        /// already made is kept, not replaced.
        /// </summary>
        static ModelTests()
        {
            // PatternStep reads the shared PatternViewModel while it builds its defaults.
            if (PatternViewModel.Instance == null)
            {
                new PatternViewModel();
            }
        }

        /// <summary>
        /// The page's answer to an output change (PatternViewModel.ViewsideActionMOutput).
        /// </summary>
        private static void SetOutputConfirm(Action? action)
        {
            // The null-forgiving operator lets a null handler through, which the output test uses
            // to remove its handler.
            PatternViewModel.Instance.ViewsideActionMOutput = action!;
        }

        /// <summary>
        /// A step on output "1" or "2" from start to end (hh:mm). The end is set first and must be
        /// later, so the start never has to push it (StepTime's setters would need WPF).
        /// </summary>
        private static PatternStep Step(int no, string output, int type, string endType, int sh, int sm, int eh, int em)
        {
            var step = new PatternStep(no, output);
            step.StepType = type;
            step.EndType = endType;
            step.StepEndTime = new StepTime(eh, em, 0);
            step.StepStartTime = new StepTime(sh, sm, 0);
            return step;
        }

        [Fact]
        public void SortStep_OrdersByStartThenEnd_AndDelStepRenumbersOnlyThatOutput()
        {
            var pattern = new DailyPattern(1, "パターン001");
            var late = Step(1, "1", 0, "repeat", 10, 0, 10, 1);
            var range = Step(2, "1", 2, "time", 8, 0, 9, 0);
            var other = Step(1, "2", 0, "repeat", 7, 0, 7, 1);
            var point = Step(3, "1", 1, "repeat", 8, 0, 8, 30);
            pattern.AddStep(late);
            pattern.AddStep(range);
            pattern.AddStep(other);
            pattern.AddStep(point);
            var list = pattern.GetStepList();

            // Sorting works in place and across both outputs: the 07:00 step of output "2", then
            // the two 08:00 starts ordered by their ends, then 10:00. Step numbers stay as they
            // were.
            pattern.SortStep();

            // A repeat step ends one second after its start, so it comes before the 08:00-09:00 range.
            Assert.Same(list, pattern.StepList);
            Assert.Equal(new[] { other, point, range, late }, list);
            Assert.Equal(new[] { 1, 3, 2, 1 }, list.Select(s => s.StepNo));
            Assert.Same(range, pattern.GetStep(2, "1"));
            Assert.Null(pattern.GetStep(2, "2"));

            // Removing step 3 of output "1" renumbers that output's steps in list order, so the
            // 08:00 range becomes 1 and the 10:00 step becomes 2; the output "2" step keeps 1.
            pattern.DelStep(point);

            Assert.Equal(3, pattern.StepNum);
            Assert.Equal(2, pattern.GetStepNumOutput(1));
            Assert.Equal(new[] { 1, 1, 2 }, list.Select(s => s.StepNo));
            Assert.Same(late, pattern.GetStep(2, "1"));
        }

        [Fact]
        public void DetectOverlap_FlagsStepsWhoseTimesMeetOnTheSameOutput()
        {
            var pattern = new DailyPattern(2, "パターン002");
            var bgm = Step(1, "1", 2, "time", 8, 0, 9, 0);
            var chime = Step(2, "1", 0, "repeat", 8, 30, 8, 31);
            var next = Step(3, "1", 3, "time", 9, 0, 9, 10);
            var otherOutput = Step(1, "2", 0, "repeat", 8, 30, 8, 31);
            foreach (var step in new[] { bgm, chime, next, otherOutput })
            {
                pattern.AddStep(step);
            }

            // The 08:30 chime falls inside the 08:00-09:00 range, so both are flagged; the same
            // time on output "2" is not compared with output "1".
            pattern.DetectOverlap();

            // 09:00 ends the range and starts the next step: that is no overlap.
            Assert.True(bgm.OverlapFlg);
            Assert.True(chime.OverlapFlg);
            Assert.False(next.OverlapFlg);
            Assert.False(otherOutput.OverlapFlg);

            // Running the check again clears the flag once its partner is gone, so flags are
            // recomputed and not only set.
            pattern.DelStep(chime);
            pattern.DetectOverlap();

            Assert.False(bgm.OverlapFlg);
        }

        [Fact]
        public void Output_ChangeIsConfirmedThroughThePage_DeclineRestoresIt_LoadingSkipsIt()
        {
            var pattern = new DailyPattern(3, "パターン003");
            pattern.AddStep(Step(1, "1", 0, "repeat", 8, 0, 8, 1));
            int asked = 0;

            // Setting Output calls the handler instead of changing at once; ReverseOutput puts the
            // old value back and keeps the steps.
            SetOutputConfirm(() => { asked++; pattern.ReverseOutput(); });
            pattern.Output = 2;
            Assert.Equal(1, pattern.Output);
            Assert.Equal(1, pattern.StepNum);

            // DetermineOutput accepts the new output and drops every step.
            SetOutputConfirm(() => { asked++; pattern.DetermineOutput(); });
            pattern.Output = 2;
            Assert.Equal(2, pattern.Output);
            Assert.Equal(0, pattern.StepNum);
            Assert.Empty(pattern.StepList);

            // While LoadPattern is true the change is applied without calling the handler, so the
            // count stays at two.
            pattern.LoadPattern = true;
            pattern.Output = 1;
            pattern.LoadPattern = false;
            Assert.Equal(2, asked);
            Assert.Equal(1, pattern.Output);
            SetOutputConfirm(null);
        }

        [Fact]
        public void CheckEndTime_AndCheckOutput_ReportTheFirstBrokenRuleOfTheChosenOutput()
        {
            var pattern = new DailyPattern(4, "パターン004");
            var chime = Step(1, "1", 0, "repeat", 8, 0, 8, 1);
            chime.OutputAudio1ch = true;
            chime.StepEndTime = new StepTime(7, 0, 0);
            var ctrl = Step(1, "2", 3, "time", 9, 0, 9, 10);
            ctrl.StepEndTime = new StepTime(9, 0, 0);
            // Clears every OutputTerminal property by reflection, so the control step has no
            // terminal chosen and CheckOutput("2") reports 2.
            foreach (var terminal in typeof(PatternStep).GetProperties().Where(p => p.Name.StartsWith("OutputTerminal")))
            {
                terminal.SetValue(ctrl, false);
            }
            pattern.AddStep(chime);
            pattern.AddStep(ctrl);

            // Only a step that ends by time needs its end after its start.
            Assert.Equal(0, pattern.CheckEndTime("1"));
            // The control step on output "2" ends exactly at its 09:00 start, which fails; the
            // repeat step on output "1" passes although its end was moved to 07:00.
            Assert.Equal(-1, pattern.CheckEndTime("2"));
            Assert.Equal(-1, pattern.CheckEndTime("0"));

            Assert.Equal(0, pattern.CheckOutput("1"));
            Assert.Equal(2, pattern.CheckOutput("2"));
            ctrl.OutputTerminal25 = true;
            Assert.Equal(0, pattern.CheckOutput("0"));
            chime.PlayNo = 0;
            Assert.Equal(3, pattern.CheckOutput("0"));
            // With both the channel rule and PlayNo 0 broken, the result is 1 rather than 3, so
            // the channel rule is reported first.
            chime.OutputAudio1ch = false;
            chime.OutputAudio2ch = false;
            Assert.Equal(1, pattern.CheckOutput("0"));
        }
    }
}
