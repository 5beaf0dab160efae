/*
 * Holds one daily pattern: its id, name, output mode and one collection of steps for both outputs,
 * along with the logic to edit, order, overlap-check and validate them. Most edits raise
 * MainViewModel.Instance.ChangePtnFlg; AddStep skips this while LoadPattern is true. StepNum is
 * kept up to date only by AddStep and RefreshStepNum, so code that changes StepList directly
 * leaves it stale until RefreshStepNum runs. Times are compared as seconds from midnight through
 * ToSecond, and a count-type step counts as lasting one second.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DTDR_Next.vm;

namespace DTDR_Next.model
{
    /// <summary>
    /// 日パターン。ステップは出力 1 と出力 2 の分を 1 つのリストに時刻順で持ち、
    /// PatternStep.Output("1"/"2")で分ける。StepNo は出力ごとに 1 から振る。
    /// Output は 1 が 1 出力(1ch/2ch 同時出力)、2 が 2 出力。
    /// </summary>
    public class DailyPattern : INotifyPropertyChanged
    {
        #region プロパティ
        private int _Id;
        /// <summary>
        /// 日パターン番号
        /// </summary>
        public int Id
        {
            get { return _Id; }
            // Notifies on every set, even when the value is the same, and unlike Name it never
            // raises the change flag.
            set
            {
                _Id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        private string _Name;
        /// <summary>
        /// 日パターン名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                // The equality check keeps a same-value write from marking the pattern changed.
                // The flag is raised even while LoadPattern is true.
                if (_Name != value)
                {
                    _Name = value;
                    NotifyPropertyChanged(nameof(Name));
                    MainViewModel.Instance.ChangePtnFlg = true;
                }
            }
        }

        /// <summary>
        /// 変更前の出力(ReverseOutput で戻す値)
        /// </summary>
        private int _OldOutput;
        private int _Output;
        /// <summary>
        /// 出力形式。読み込み中でなければ、変更をパターン画面に確認させる
        /// (PatternViewModel.ChangeConfirm から DetermineOutput か ReverseOutput が呼ばれる)。
        /// </summary>
        public int Output
        {
            get { return _Output; }
            set
            {
                if (_Output != value)
                {
                    // The previous value is saved first so that ReverseOutput can restore it; only
                    // a real change reaches this point.
                    _OldOutput = _Output;
                    _Output = value;
                    NotifyPropertyChanged(nameof(Output));
                    // PropertyChanged has already gone out with the new value, so bindings show it
                    // while the confirmation is pending. During loading, no confirmation is asked.
                    if (LoadPattern == false)
                    {
                        PatternViewModel.Instance?.ChangeConfirm(_Id);
                    }
                }
            }
        }

        /// <summary>
        /// ファイルから読み込み中は true。出力変更の確認と変更フラグを免除する。
        /// </summary>
        public bool LoadPattern { get; set; }

        /// <summary>
        /// ステップ一覧(両出力分)
        /// </summary>
        public ObservableCollection<PatternStep> StepList { get; set; }

        private int _StepNum;
        /// <summary>
        /// ステップ数(両出力分)
        /// </summary>
        public int StepNum
        {
            get { return _StepNum; }
            private set
            {
                _StepNum = value;
                NotifyPropertyChanged(nameof(StepNum));
            }
        }
        #endregion

        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// コンストラクタ。新しいパターンはステップなしの 1 出力。
        /// </summary>
        public DailyPattern(int id, string name)
        {
            // Fields are set directly, so construction raises no PropertyChanged, no change flag
            // and no output confirmation. LoadPattern starts as false.
            _Id = id;
            _Name = name;
            _Output = 1;
            _OldOutput = 1;
            StepList = new ObservableCollection<PatternStep>();
        }

        #region ステップ操作
        /// <summary>
        /// ステップ一覧を取得する
        /// </summary>
        public ObservableCollection<PatternStep> GetStepList()
        {
            return StepList;
        }

        /// <summary>
        /// 出力("1"/"2")とステップ番号からステップを取得する。見つからなければ null。
        /// </summary>
        public PatternStep GetStep(int stepNo, string output)
        {
            foreach (PatternStep step in StepList)
            {
                // StepNo restarts at 1 for each output, so both keys are needed; when there are
                // duplicates, the first in list order wins.
                if (step.StepNo == stepNo && step.Output == output)
                {
                    return step;
                }
            }
            return null;
        }

        /// <summary>
        /// 指定出力のステップ数を取得する
        /// </summary>
        public int GetStepNumOutput(int output)
        {
            // Output is stored as a string, so the int is converted first: 2 matches steps whose
            // Output is "2".
            string key = output.ToString();
            return StepList.Count(step => step.Output == key);
        }

        /// <summary>
        /// ステップを末尾に追加する。ステップ番号は呼び出し側が振ったものをそのまま使う。
        /// </summary>
        public void AddStep(PatternStep step)
        {
            StepList.Add(step);
            StepNum = StepList.Count;
            // While loading, steps are added without marking the pattern changed.
            if (LoadPattern == false)
            {
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        /// <summary>
        /// ステップを削除し、ステップ番号を振り直す(null や一覧にないステップは何もしない)
        /// </summary>
        public void DelStep(PatternStep step)
        {
            // Renumbering closes the gap: output-1 steps 1, 2, 3 with step 2 removed become 1, 2.
            // The flag is raised even during loading.
            if (StepList.Remove(step))
            {
                RefreshStepNum();
                MainViewModel.Instance.ChangePtnFlg = true;
            }
        }

        /// <summary>
        /// ステップ数を数え直し、出力ごとにリストの並び順で 1 からステップ番号を振り直す
        /// </summary>
        public void RefreshStepNum()
        {
            int no1 = 0;
            int no2 = 0;
            foreach (PatternStep step in StepList)
            {
                // Any Output other than "2", including null, counts as output 1. For example,
                // outputs 1, 2, 1 in list order get StepNo 1, 1, 2.
                if (step.Output == "2")
                {
                    step.StepNo = ++no2;
                }
                else
                {
                    step.StepNo = ++no1;
                }
            }
            StepNum = StepList.Count;
        }

        /// <summary>
        /// ステップを開始時刻順に並べる。同じ開始時刻なら早く終わるものが先。
        /// 同じ一覧のまま入れ替えるので、表示中のビューや選択はそのまま残る。ステップ番号は変えない。
        /// </summary>
        public void SortStep()
        {
            // OrderBy and ThenBy are stable, so steps with equal start and end keep their current
            // relative order.
            var sorted = StepList.OrderBy(StartSecond).ThenBy(EndSecond).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                // Each pass moves sorted[i] to index i, so the positions before i already hold the
                // earlier sorted items. Move raises move notifications rather than a reset.
                int oldIndex = StepList.IndexOf(sorted[i]);
                if (oldIndex != i)
                {
                    StepList.Move(oldIndex, i);
                }
            }
        }

        /// <summary>
        /// 同じ出力で鳴動時間が重なるステップの OverlapFlg を立て、それ以外は下ろす。
        /// 終了時刻指定のステップは開始から終了まで、回数指定のステップは開始の 1 秒を占める。
        /// 終了時刻と次の開始時刻が同じなら重なりではない。
        /// </summary>
        public void DetectOverlap()
        {
            foreach (PatternStep step in StepList)
            {
                bool overlap = false;
                foreach (PatternStep other in StepList)
                {
                    // Intervals are half-open. A step from 08:00:00 to 08:10:00 covers
                    // 28800–29400, and a count step at 08:10:00 covers 29400–29401; since 29400 <
                    // 29400 fails, they do not overlap. A count step at 08:05:00 would overlap.
                    // The check compares every pair, so its cost grows with the square of the step
                    // count.
                    if (other != step && other.Output == step.Output
                        && StartSecond(step) < EndSecond(other) && StartSecond(other) < EndSecond(step))
                    {
                        overlap = true;
                        break;
                    }
                }
                step.OverlapFlg = overlap;
            }
        }
        #endregion

        #region 出力形式
        /// <summary>
        /// 出力形式の変更を確定する。既存のステップはすべて削除する。
        /// </summary>
        public void DetermineOutput()
        {
            // _Output already holds the new value from the setter, so copying it means a later
            // ReverseOutput restores nothing.
            _OldOutput = _Output;
            // On the now-empty list, this brings StepNum to 0.
            StepList.Clear();
            RefreshStepNum();
            MainViewModel.Instance.ChangePtnFlg = true;
        }

        /// <summary>
        /// 出力形式の変更を取り消し、変更前に戻す
        /// </summary>
        public void ReverseOutput()
        {
            // The field is written directly, not through Output, so reverting does not open
            // another confirmation. The notification makes bindings show the old value again.
            _Output = _OldOutput;
            NotifyPropertyChanged(nameof(Output));
        }
        #endregion

        #region 入力チェック
        /// <summary>
        /// 終了時刻指定のステップで、終了時刻が開始時刻より後になっているかを調べる。
        /// output は "1"/"2" でその出力だけ、"0" で全ステップ。
        /// </summary>
        /// <returns>0:OK -1:終了時刻が開始時刻以前のステップがある</returns>
        public int CheckEndTime(string output)
        {
            foreach (PatternStep step in StepList)
            {
                // Only steps that end at a time are checked, and an end equal to the start also
                // fails, such as 08:00:00 to 08:00:00. The first offender returns -1.
                if (IsTarget(step, output) && step.EndType == "time" && ToSecond(step.StepEndTime) <= ToSecond(step.StepStartTime))
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 各ステップの出力と音源を調べる(ステップ編集画面のエラー判定と同じ順)。
        /// output は "1"/"2" でその出力だけ、"0" で全ステップ。
        /// </summary>
        /// <returns>0:OK 1:音声出力なし 2:制御出力なし 3:音源未選択</returns>
        public int CheckOutput(string output)
        {
            foreach (PatternStep step in StepList)
            {
                if (IsTarget(step, output) == false)
                {
                    continue;
                }
                // Steps are checked in list order, so the first failing step decides the result: a
                // control-output step with no terminal returns 2 even if a later audio step has no
                // channel. Within one audio step, a missing channel (1) is reported before a
                // missing source (3).
                if (step.StepType != (int)PatternStepType.CTRLOUT)
                {
                    if (step.OutputAudio1ch == false && step.OutputAudio2ch == false)
                    {
                        return 1;
                    }
                    if (step.PlayNo == 0)
                    {
                        return 3;
                    }
                }
                else if (!(step.OutputTerminal01 || step.OutputTerminal02 || step.OutputTerminal03 || step.OutputTerminal04
                        || step.OutputTerminal05 || step.OutputTerminal06 || step.OutputTerminal07 || step.OutputTerminal08
                        || step.OutputTerminal11 || step.OutputTerminal12 || step.OutputTerminal13 || step.OutputTerminal14
                        || step.OutputTerminal15 || step.OutputTerminal16 || step.OutputTerminal17 || step.OutputTerminal18
                        || step.OutputTerminal21 || step.OutputTerminal22 || step.OutputTerminal23 || step.OutputTerminal24
                        || step.OutputTerminal25 || step.OutputTerminal26 || step.OutputTerminal27 || step.OutputTerminal28))
                {
                    return 2;
                }
            }
            return 0;
        }
        #endregion

        private static bool IsTarget(PatternStep step, string output)
        {
            // "0" selects every step; any other value is matched against Output as a string.
            return output == "0" || step.Output == output;
        }

        private static int ToSecond(StepTime time)
        {
            // For example, 08:10:05 gives 8*3600 + 10*60 + 5 = 29405.
            return time.Hour * 3600 + time.Minute * 60 + time.Second;
        }

        private static int StartSecond(PatternStep step)
        {
            return ToSecond(step.StepStartTime);
        }

        /// <summary>
        /// 鳴動の終わり(秒)。回数指定のステップは開始の 1 秒後。
        /// </summary>
        private static int EndSecond(PatternStep step)
        {
            // Any EndType other than "time" is treated as a count step that occupies one second.
            if (step.EndType == "time")
            {
                return ToSecond(step.StepEndTime);
            }
            return StartSecond(step) + 1;
        }
    }
}
