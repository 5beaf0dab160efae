/*
 * Data holders for printed pages. Each Print*Model pairs a list of row objects with header values
 * for one page, such as page numbers and the project name. The row types are PrintYearSchedule,
 * PrintFunction, PrintPatternStep and PrintPlaylistStep. PrintUnitSetModel1 and PrintUnitSetModel2
 * hold one page of device settings, mostly as display strings. Outputs and control names are
 * numbered in three groups of eight (01-08, 11-18, 21-28), the same numbering UnitContViewModel
 * uses for its OutputTerminal properties.
 */
using System;
using System.Collections.Generic;

namespace DTDR_Next.vm
{
    /// <summary>
    /// One page of the yearly schedule. Current and Total carry the page number and page count, and
    /// each row in DataList links a date to a pattern number and name.
    /// </summary>
    internal class PrintYearModel
    {
        /// <summary>
        /// 年間予定データ
        /// </summary>
        public List<PrintYearSchedule> DataList { get; set; }
        /// <summary>
        /// 現在ページ
        /// </summary>
        public int Current { get; set; }
        /// <summary>
        /// 総ページ
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public string Year { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// One page of function key settings. The rows share the PrintFunction type with
    /// PrintCtrlModel, so both pages carry the same per-row fields.
    /// </summary>
    internal class PrintFuncModel
    {
        /// <summary>
        /// 汎用機能設定データ
        /// </summary>
        public List<PrintFunction> DataList { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// One page of control output names. It differs from PrintFuncModel only by the extra UnitName
    /// header; its rows are also PrintFunction objects.
    /// </summary>
    internal class PrintCtrlModel
    {
        /// <summary>
        /// 制御出力名称データ
        /// </summary>
        public List<PrintFunction> DataList { get; set; }
        /// <summary>
        /// 現場名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// One page of a daily pattern, identified by PtnNo and PtnName. Output1 and Output2 are
    /// separate flags for the 11-18 and 21-28 groups in each step, so a layout can tell which of
    /// those groups the page covers.
    /// </summary>
    internal class PrintPattenModel
    {
        /// <summary>
        /// パターンデータ
        /// </summary>
        public List<PrintPatternStep> DataList { get; set; }
        /// <summary>
        /// 現在ページ
        /// </summary>
        public int Current { get; set; }
        /// <summary>
        /// 総ページ
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// パターンNo
        /// </summary>
        public int PtnNo { get; set; }
        /// <summary>
        /// パターン名称
        /// </summary>
        public string PtnName { get; set; }
        /// <summary>
        /// 出力1-8か
        /// </summary>
        public bool Output1 { get; set; }
        /// <summary>
        /// 出力11-18か
        /// </summary>
        public bool Output2 { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// One page of a playlist. Listname and Titlename are separate header strings next to the
    /// project name, and Current and Total give the page position.
    /// </summary>
    internal class PrintPlaylistModel
    {
        /// <summary>
        /// プレイリストデータ
        /// </summary>
        public List<PrintPlaylistStep> DataList { get; set; }
        /// <summary>
        /// 現在ページ
        /// </summary>
        public int Current { get; set; }
        /// <summary>
        /// 総ページ
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// リスト名
        /// </summary>
        public string Listname { get; set; }
        /// <summary>
        /// タイトル
        /// </summary>
        public string Titlename { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// First page of device settings. Every value is kept as a string, ready for display, and
    /// CtrlOutName and CtrlOutLink share the same 24 suffixes.
    /// </summary>
    internal class PrintUnitSetModel1
    {
        /// <summary>
        /// 入出力優先
        /// </summary>
        public string InputPriority { get; set; }
        /// <summary>
        /// 入力検出
        /// </summary>
        public string InputDetect { get; set; }
        /// <summary>
        /// 待機時間
        /// </summary>
        public string WaitTime { get; set; }
        /// <summary>
        /// インターロック
        /// </summary>
        public string Interlook { get; set; }
        /// <summary>
        /// ブランクインターバル
        /// </summary>
        public string BlankInterval { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
        #region 制御名称
        /// <summary>
        /// Control output names for the main outputs 01-08. Each name pairs with the CtrlOutLink
        /// property that has the same suffix.
        /// </summary>
        public string CtrlOutName01 { get; set; }
        public string CtrlOutName02 { get; set; }
        public string CtrlOutName03 { get; set; }
        public string CtrlOutName04 { get; set; }
        public string CtrlOutName05 { get; set; }
        public string CtrlOutName06 { get; set; }
        public string CtrlOutName07 { get; set; }
        public string CtrlOutName08 { get; set; }
        /// <summary>
        /// Names for the 11-18 group. There is no 09, 10, 19 or 20 suffix, so indexes in steps of
        /// eight do not map straight onto these names.
        /// </summary>
        public string CtrlOutName11 { get; set; }
        public string CtrlOutName12 { get; set; }
        public string CtrlOutName13 { get; set; }
        public string CtrlOutName14 { get; set; }
        public string CtrlOutName15 { get; set; }
        public string CtrlOutName16 { get; set; }
        public string CtrlOutName17 { get; set; }
        public string CtrlOutName18 { get; set; }
        /// <summary>
        /// Names for the 21-28 group, the last of the three eight-output groups, which gives 24
        /// names in total.
        /// </summary>
        public string CtrlOutName21 { get; set; }
        public string CtrlOutName22 { get; set; }
        public string CtrlOutName23 { get; set; }
        public string CtrlOutName24 { get; set; }
        public string CtrlOutName25 { get; set; }
        public string CtrlOutName26 { get; set; }
        public string CtrlOutName27 { get; set; }
        public string CtrlOutName28 { get; set; }
        #endregion

        #region 制御リンク
        /// <summary>
        /// Link flags for outputs 01-08, one per name with the same suffix in the region above.
        /// </summary>
        public bool CtrlOutLink01 { get; set; }
        public bool CtrlOutLink02 { get; set; }
        public bool CtrlOutLink03 { get; set; }
        public bool CtrlOutLink04 { get; set; }
        public bool CtrlOutLink05 { get; set; }
        public bool CtrlOutLink06 { get; set; }
        public bool CtrlOutLink07 { get; set; }
        public bool CtrlOutLink08 { get; set; }
        /// <summary>
        /// Link flags for the 11-18 group, matching CtrlOutName11 to CtrlOutName18.
        /// </summary>
        public bool CtrlOutLink11 { get; set; }
        public bool CtrlOutLink12 { get; set; }
        public bool CtrlOutLink13 { get; set; }
        public bool CtrlOutLink14 { get; set; }
        public bool CtrlOutLink15 { get; set; }
        public bool CtrlOutLink16 { get; set; }
        public bool CtrlOutLink17 { get; set; }
        public bool CtrlOutLink18 { get; set; }
        /// <summary>
        /// Link flags for the 21-28 group, matching CtrlOutName21 to CtrlOutName28.
        /// </summary>
        public bool CtrlOutLink21 { get; set; }
        public bool CtrlOutLink22 { get; set; }
        public bool CtrlOutLink23 { get; set; }
        public bool CtrlOutLink24 { get; set; }
        public bool CtrlOutLink25 { get; set; }
        public bool CtrlOutLink26 { get; set; }
        public bool CtrlOutLink27 { get; set; }
        public bool CtrlOutLink28 { get; set; }
        #endregion
    }

    /// <summary>
    /// Second page of device settings: audio, display, startup, backup and NTP values. ExtAudioLv
    /// is the only number here; every other value is a display string.
    /// </summary>
    internal class PrintUnitSetModel2
    {
        /// <summary>
        /// 外部アナログゲイン
        /// </summary>
        public int ExtAudioLv { get; set; }
        /// <summary>
        /// 外部アナログ出力CH
        /// </summary>
        public string ExtAudioOutput { get; set; }
        /// <summary>
        /// プライオリティサウンド
        /// </summary>
        public string PrioSound { get; set; }
        /// <summary>
        /// ミックスアッテネータ
        /// </summary>
        public string MixLv { get; set; }
        /// <summary>
        /// フェードタイム
        /// </summary>
        public string FadeTime { get; set; }
        /// <summary>
        /// LCD消灯回復機能
        /// </summary>
        public string LcdLight { get; set; }
        /// <summary>
        /// 輝度
        /// </summary>
        public string LcdBrightness { get; set; }
        /// <summary>
        /// 自動起動機能
        /// </summary>
        public string AutoStart { get; set; }
        /// <summary>
        /// バックアップ
        /// </summary>
        public string Backup { get; set; }
        /// <summary>
        /// NTP利用
        /// </summary>
        public string UseNtp { get; set; }
        /// <summary>
        /// NTPサーバアドレス
        /// </summary>
        public string NtpAddr { get; set; }
        /// <summary>
        /// NTP有効期間
        /// </summary>
        public string NtpInterval { get; set; }
        /// <summary>
        /// プロジェクト名
        /// </summary>
        public string ProjName { get; set; }
    }

    /// <summary>
    /// One row of a function key or control output page. Ch1 and Ch2 are bools here, while
    /// PrintPatternStep keeps its channels as strings. Each output exists twice, as a bool and as
    /// an int with the same suffix.
    /// </summary>
    internal class PrintFunction
    {
        /// <summary>
        /// No
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// 種別
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 再生時間
        /// </summary>
        public string PlayTime { get; set; }
        /// <summary>
        /// 間隔
        /// </summary>
        public string Interval { get; set; }
        /// <summary>
        /// シャッフル
        /// </summary>
        public string Shuffle { get; set; }
        /// <summary>
        /// 優先
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// ボリューム
        /// </summary>
        public string Volume { get; set; }
        /// <summary>
        /// チャンネル1
        /// </summary>
        public bool Ch1 { get; set; }
        /// <summary>
        /// チャンネル2
        /// </summary>
        public bool Ch2 { get; set; }
        #region 1-8出力
        /// <summary>
        /// Bool output flags, 24 in all across the 01-08, 11-18 and 21-28 groups. Each one has an
        /// int twin in the region below with the same suffix.
        /// </summary>
        public bool Output01 { get; set; }
        public bool Output02 { get; set; }
        public bool Output03 { get; set; }
        public bool Output04 { get; set; }
        public bool Output05 { get; set; }
        public bool Output06 { get; set; }
        public bool Output07 { get; set; }
        public bool Output08 { get; set; }
        /// <summary>
        /// Bool flags for the 11-18 group, matching Output11Int to Output18Int below.
        /// </summary>
        public bool Output11 { get; set; }
        public bool Output12 { get; set; }
        public bool Output13 { get; set; }
        public bool Output14 { get; set; }
        public bool Output15 { get; set; }
        public bool Output16 { get; set; }
        public bool Output17 { get; set; }
        public bool Output18 { get; set; }
        /// <summary>
        /// Bool flags for the 21-28 group, matching Output21Int to Output28Int below.
        /// </summary>
        public bool Output21 { get; set; }
        public bool Output22 { get; set; }
        public bool Output23 { get; set; }
        public bool Output24 { get; set; }
        public bool Output25 { get; set; }
        public bool Output26 { get; set; }
        public bool Output27 { get; set; }
        public bool Output28 { get; set; }
        #endregion
        #region 制御出力
        /// <summary>
        /// Int versions of the same 24 outputs, one per bool flag above, for layouts that need a
        /// number rather than a tick.
        /// </summary>
        public int Output01Int { get; set; }
        public int Output02Int { get; set; }
        public int Output03Int { get; set; }
        public int Output04Int { get; set; }
        public int Output05Int { get; set; }
        public int Output06Int { get; set; }
        public int Output07Int { get; set; }
        public int Output08Int { get; set; }
        /// <summary>
        /// Int values for the 11-18 group.
        /// </summary>
        public int Output11Int { get; set; }
        public int Output12Int { get; set; }
        public int Output13Int { get; set; }
        public int Output14Int { get; set; }
        public int Output15Int { get; set; }
        public int Output16Int { get; set; }
        public int Output17Int { get; set; }
        public int Output18Int { get; set; }
        /// <summary>
        /// Int values for the 21-28 group.
        /// </summary>
        public int Output21Int { get; set; }
        public int Output22Int { get; set; }
        public int Output23Int { get; set; }
        public int Output24Int { get; set; }
        public int Output25Int { get; set; }
        public int Output26Int { get; set; }
        public int Output27Int { get; set; }
        public int Output28Int { get; set; }
        #endregion
    }

    /// <summary>
    /// One step of a daily pattern. Start and End are display strings, not times, and Ch1 and Ch2
    /// are also strings, unlike the bool channels in PrintFunction.
    /// </summary>
    internal class PrintPatternStep
    {
        /// <summary>
        /// No
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// 開始
        /// </summary>
        public string Start { get; set; }
        /// <summary>
        /// 終了
        /// </summary>
        public string End { get; set; }
        /// <summary>
        /// 種別
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 間隔
        /// </summary>
        public string Interval { get; set; }
        /// <summary>
        /// シャッフル
        /// </summary>
        public string Shuffle { get; set; }
        /// <summary>
        /// チャンネル1
        /// </summary>
        public string Ch1 { get; set; }
        /// <summary>
        /// チャンネル2
        /// </summary>
        public string Ch2 { get; set; }
        #region 1-8出力
        /// <summary>
        /// Output flags for the step in the main 01-08 group. PrintPattenModel.Output1 and Output2
        /// tell whether the page also covers the 11-18 and 21-28 groups below.
        /// </summary>
        public bool Output01 { get; set; }
        public bool Output02 { get; set; }
        public bool Output03 { get; set; }
        public bool Output04 { get; set; }
        public bool Output05 { get; set; }
        public bool Output06 { get; set; }
        public bool Output07 { get; set; }
        public bool Output08 { get; set; }
        /// <summary>
        /// Flags for the 11-18 group.
        /// </summary>
        public bool Output11 { get; set; }
        public bool Output12 { get; set; }
        public bool Output13 { get; set; }
        public bool Output14 { get; set; }
        public bool Output15 { get; set; }
        public bool Output16 { get; set; }
        public bool Output17 { get; set; }
        public bool Output18 { get; set; }
        /// <summary>
        /// Flags for the 21-28 group.
        /// </summary>
        public bool Output21 { get; set; }
        public bool Output22 { get; set; }
        public bool Output23 { get; set; }
        public bool Output24 { get; set; }
        public bool Output25 { get; set; }
        public bool Output26 { get; set; }
        public bool Output27 { get; set; }
        public bool Output28 { get; set; }
        #endregion
    }

    /// <summary>
    /// One row of the yearly schedule. Date is a full DateTime even though only month and day are
    /// described, and PatNo and PatName name the pattern that runs on that date.
    /// </summary>
    internal class PrintYearSchedule
    {
        /// <summary>
        /// 月日
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// No
        /// </summary>
        public int PatNo { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string PatName { get; set; }
    }

    /// <summary>
    /// One step of a playlist. PlayVol is an int, while blank, channel and time are display
    /// strings.
    /// </summary>
    internal class PrintPlaylistStep
    {
        /// <summary>
        /// No
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// 種別
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string PlayName { get; set; }
        /// <summary>
        /// ボリューム
        /// </summary>
        public int PlayVol { get; set; }
        /// <summary>
        /// 間隔
        /// </summary>
        public string PlayBlank { get; set; }
        /// <summary>
        /// チャンネル
        /// </summary>
        public string PlayCh { get; set; }
        /// <summary>
        /// 時間
        /// </summary>
        public string PlayTime { get; set; }
    }
}
