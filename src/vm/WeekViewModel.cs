/*
 * Holds the week-schedule screen's state: a pattern name and a selection flag for each weekday,
 * and three graph tables indexed by output and weekday. PatternChartGraphRenew loads one daily
 * pattern from the shared MainViewModel singleton and rebuilds that day's graphs for both outputs
 * through MainViewModel.GetGraph. It then signals that every property changed. The zoom rate is
 * held only in MainViewModel; the zoom methods change it there and then announce the pass-through
 * property.
 */
using DTDR_Next.model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DTDR_Next.vm
{
    /// <summary>
    /// 週スケジュール画面の ViewModel
    /// 曜日の番号は MainViewModel.GetWeekSchedule と同じ (0:日 1:月 … 6:土)
    /// </summary>
    internal class WeekViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so each setter announces itself.
        /// The empty string passed by PatternChartGraphRenew tells WPF bindings that all properties
        /// changed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Read once when this object is built, so every later pattern, graph and zoom call goes to
        /// that one instance.
        /// </summary>
        private readonly MainViewModel _MainVM = MainViewModel.Instance;

        private string _PtnNameMon = "";
        private string _PtnNameTue = "";
        private string _PtnNameWed = "";
        private string _PtnNameThu = "";
        private string _PtnNameFri = "";
        private string _PtnNameSat = "";
        private string _PtnNameSun = "";
        private bool _PtnSelectMon;
        private bool _PtnSelectTue;
        private bool _PtnSelectWed;
        private bool _PtnSelectThu;
        private bool _PtnSelectFri;
        private bool _PtnSelectSat;
        private bool _PtnSelectSun;

        // 曜日ごとのパターン名
        public string PtnNameMon
        {
            get { return _PtnNameMon; }
            // Each setter raises PropertyChanged on every assignment, even when the value is the
            // same.
            set { _PtnNameMon = value; NotifyPropertyChanged(); }
        }
        public string PtnNameTue
        {
            get { return _PtnNameTue; }
            set { _PtnNameTue = value; NotifyPropertyChanged(); }
        }
        public string PtnNameWed
        {
            get { return _PtnNameWed; }
            set { _PtnNameWed = value; NotifyPropertyChanged(); }
        }
        public string PtnNameThu
        {
            get { return _PtnNameThu; }
            set { _PtnNameThu = value; NotifyPropertyChanged(); }
        }
        public string PtnNameFri
        {
            get { return _PtnNameFri; }
            set { _PtnNameFri = value; NotifyPropertyChanged(); }
        }
        public string PtnNameSat
        {
            get { return _PtnNameSat; }
            set { _PtnNameSat = value; NotifyPropertyChanged(); }
        }
        public string PtnNameSun
        {
            get { return _PtnNameSun; }
            set { _PtnNameSun = value; NotifyPropertyChanged(); }
        }

        // 曜日ごとの選択状態 (「設定」ボタンで選択中の曜日にパターンを割り当てる)
        public bool PtnSelectMon
        {
            get { return _PtnSelectMon; }
            set { _PtnSelectMon = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectTue
        {
            get { return _PtnSelectTue; }
            set { _PtnSelectTue = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectWed
        {
            get { return _PtnSelectWed; }
            set { _PtnSelectWed = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectThu
        {
            get { return _PtnSelectThu; }
            set { _PtnSelectThu = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectFri
        {
            get { return _PtnSelectFri; }
            set { _PtnSelectFri = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectSat
        {
            get { return _PtnSelectSat; }
            set { _PtnSelectSat = value; NotifyPropertyChanged(); }
        }
        public bool PtnSelectSun
        {
            get { return _PtnSelectSun; }
            set { _PtnSelectSun = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// 放送グラフ [出力 (0:1ch 1:2ch)][曜日]。画面の BroadcastGraphMini がバインドする
        /// </summary>
        public List<BroadcastGraphModel>[][] BGMGraph { get; } = NewGraph();
        /// <summary>
        /// Each table is built once and never replaced. PatternChartGraphRenew swaps its inner
        /// lists in place, which arrays do not report, so bindings see the new lists only through
        /// the all-properties notification.
        /// </summary>
        public List<BroadcastGraphModel>[][] ChimeGraph { get; } = NewGraph();
        public List<BroadcastGraphModel>[][] AnnounceGraph { get; } = NewGraph();

        /// <summary>
        /// グラフの拡大率 (日パターン画面と共通の MainViewModel の値)
        /// </summary>
        public int GraphExpansionRate => _MainVM.GraphExpansionRate;

        private static List<BroadcastGraphModel>[][] NewGraph()
        {
            // The outer array has 2 entries, one per output (0 and 1). Each holds 7 empty lists,
            // one per weekday 0 to 6; for example, ChimeGraph[1][3] is the second output on
            // Wednesday.
            return Enumerable.Range(0, 2).Select(_ => Enumerable.Range(0, 7).Select(_ => new List<BroadcastGraphModel>()).ToArray()).ToArray();
        }

        /// <summary>
        /// 曜日のグラフを日パターンのステップで描き直す
        /// </summary>
        /// <param name="day">曜日 (0:日 … 6:土)</param>
        /// <param name="ptnId">日パターン番号</param>
        public void PatternChartGraphRenew(int day, int ptnId)
        {
            // The result is nullable and is passed to GetGraph without a check.
            DailyPattern? pattern = _MainVM.GetPattern(ptnId);
            // day is not range-checked: a value outside 0 to 6 throws IndexOutOfRangeException at
            // the first array store, after the pattern lookup. The array index is 0-based but
            // GetGraph takes a 1-based output, so index 0 asks for output 1 and index 1 asks for
            // output 2.
            for (int output = 0; output < 2; output++)
            {
                // The step types do not follow the table order: BGM uses MAT_CH03, chime uses
                // MAT_CH01 and announce uses MAT_CH02.
                BGMGraph[output][day] = MainViewModel.GetGraph(pattern, output + 1, PatternStepType.MAT_CH03);
                ChimeGraph[output][day] = MainViewModel.GetGraph(pattern, output + 1, PatternStepType.MAT_CH01);
                AnnounceGraph[output][day] = MainViewModel.GetGraph(pattern, output + 1, PatternStepType.MAT_CH02);
            }
            NotifyPropertyChanged("");
        }

        /// <summary>
        /// 曜日のグラフを消す
        /// </summary>
        public void PatternChartGraphClear(int day)
        {
            // 番号0の日パターンは無いので、どの出力も空のグラフになる
            PatternChartGraphRenew(day, 0);
        }

        public void GraphRateZoomIn()
        {
            // The rate lives in MainViewModel and GraphExpansionRate only forwards it, so the
            // property must be announced by hand after the change; GraphRateZoomOut does the same.
            _MainVM.GraphRateZoomIn();
            NotifyPropertyChanged(nameof(GraphExpansionRate));
        }

        public void GraphRateZoomOut()
        {
            _MainVM.GraphRateZoomOut();
            NotifyPropertyChanged(nameof(GraphExpansionRate));
        }
    }
}
