/*
 * Builds printable pages of a project's settings as WPF fixed documents, and also writes playlist
 * and daily-pattern settings to one PDF per pattern. Private Create*Data methods read
 * MainViewModel, UnitSettingViewModel and AudioFileViewModel and turn raw numeric settings into
 * display strings and row objects. Generate* methods wrap those rows in print user controls and
 * split long lists into numbered pages. Public Create*Document methods put each control on its own
 * A4 FixedPage, append it to the FixedDocument passed in, and return that same document.
 * IsOverPage, ValidYearSchedule and ValidPlaylist let a caller check beforehand whether a section
 * has anything to print or is too large. IsCancel is read only by the two PDF export loops,
 * between patterns.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.view.print;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DTDR_Next.vm
{
    /// <summary>
    /// 印刷画面のビューモデルクラス
    /// </summary>
    internal class PrintViewModel
    {
        #region プロパティ

        /// <summary>
        /// Captured once in the constructor, so a MainViewModel must already exist before a
        /// PrintViewModel is created; some methods read MainViewModel.Instance at call time
        /// instead.
        /// </summary>
        private MainViewModel _MainVM;
        /// <summary>
        /// Set by every constructor call, so it refers to the most recently created PrintViewModel.
        /// </summary>
        public static PrintViewModel Instance { get; private set; }

        /// <summary>
        /// 印刷キャンセルフラグ
        /// </summary>
        public bool IsCancel = false;

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrintViewModel() 
        {
            // The main view model is read here rather than at print time; if
            // MainViewModel.Instance is still null at this point, every later use of _MainVM
            // dereferences null.
            _MainVM = MainViewModel.Instance;
            Instance = this;
        }

        #endregion

        #region private 関数

        /// <summary>
        /// int型をbool型に変換する関数
        /// </summary>
        /// <param name="param">変換したいint型のデータ</param>
        /// <returns>変換結果</returns>
        private bool IntToBool(int param)
        {
            // Any non-zero value, including negatives, counts as true: 2 gives true and 0 gives
            // false. This turns each output-terminal setting into a flag for a print row, while
            // the raw value is copied alongside it.
            if( param == 0 ) return false;
            return true;
        }

        /// <summary>
        /// 制御入力用データを作成する
        /// </summary>
        /// <param name="unit">ユニット番号(0～2)</param>
        /// <returns>制御入力用データのリスト</returns>
        private List<PrintFunction> CreateCtrlData(int unit)
        {
            // Builds exactly 16 rows for one unit, one per entry in that unit's slice of
            // CtrlInputList; every row gets the terminal flags even when the entry has no audio.
            List<PrintFunction> dataList = new List<PrintFunction>();
            // The list holds all units back to back, 16 entries each: unit 0 reads indexes 0 to
            // 15, unit 1 reads 16 to 31 and unit 2 reads 32 to 47, so CtrlInputList needs at least
            // (unit + 1) * 16 entries.
            int end = (unit + 1) * 16;
            int start = unit * 16;
            // Row numbers restart at 1 for each unit, so every unit's page shows 1 to 16 rather
            // than the list index.
            int cnt = 0;

            for (int num = start; num < end; num++)
            {
                FunctionData fd = _MainVM.CtrlInputList[num];
                cnt++;

                // Columns that apply only to audio entries default to a dash, and the audio branch
                // below overwrites them. Type and name start empty, so an InputType that matches
                // none of the branches prints blank.
                string strType = "";
                string strTime = "-";
                string strInterval = "-";
                string strPriority = "-";
                string strShuffle = "-";
                string strName = "";
                string strVol = "-";

                // Chime, announce and BGM entries get a playlist label instead of their own label
                // when UsePlaylist is USE_LIST; BGM uses its own BGM playlist label, while chime
                // and announce share one.
                if ( fd.InputType == (int)INPUT_SELECT.INPUT_NONE )
                {
                    strType = "[機能なし]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_CHIME )
                {
                    if( fd.UsePlaylist == (int)UsePlayListType.USE_LIST )
                        strType = "[プレイリスト]";
                    else
                        strType = "[チャイム]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE ) 
                {
                    if( fd.UsePlaylist == (int)UsePlayListType.USE_LIST )
                        strType = "[プレイリスト]";
                    else
                        strType = "[アナウンス]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_BGM ) 
                {
                    if( fd.UsePlaylist == (int)UsePlayListType.USE_LIST )
                        strType = "[BGMプレイリスト]";
                    else
                        strType = "[BGM]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_CTRL )
                {
                    strType = "[制御出力]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_PATTERN ) 
                {
                    strType = "[日課パターン]";

                    // Pattern entries show the daily pattern's name, looked up by PlayNo, even
                    // though they do not get the audio columns below.
                    strName = _MainVM.GetPatternName(fd.PlayNo);
                 }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_STOP_AUDIO ) 
                {
                    strType = "[音源再生停止]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_STOP_CTRL ) 
                {
                    strType = "[制御出力停止]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_STOP_PATTERN ) 
                {
                    strType = "[日課パターン停止]";
                }
                else if( fd.InputType == (int)INPUT_SELECT.INPUT_STOP_SCHEDULE )
                {
                    strType = "[スケジュール停止]";
                }
                else if (fd.InputType == (int)INPUT_SELECT.INPUT_TIME_CORRECT)
                {
                    strType = "[時刻補正]";
                }
                else if (fd.InputType == (int)INPUT_SELECT.INPUT_MEM_CLEAR)
                {
                    strType = "[順次記憶消去]";
                }

                //音声ファイル設定時のみ
                if ( 1 <= fd.InputType && fd.InputType <= 3 )
                {
                    // The audio columns are filled only for InputType values 1 to 3; every other
                    // type, including pattern, keeps the dashes set above. Priority prints ON only
                    // for the value 1, and any other value stays a dash.
                    if( fd.Priority == 1 ) strPriority = "ON"; //優先再生

                    // A play count of 0 means endless and is printed on two lines; any other count
                    // is printed with the count suffix, so 3 gives 3回.
                    if( fd.PlayTime == 0 )
                        strTime = "エンド\nレス";
                    else
                        strTime = fd.PlayTime.ToString() + "回";

                    // The interval is skipped when the entry plays exactly once. With IntervalMin
                    // 2 and IntervalSec 30 the text is 2分, a line break, then 30秒; with
                    // IntervalMin 5 and IntervalSec 0 it is just 5分.
                    if( fd.PlayTime != 1 )
                    {
                        if( fd.IntervalMin != 0 ) 
                        {
                            strInterval = fd.IntervalMin.ToString() + "分";

                            if( fd.IntervalSec != 0 ) 
                            {
                                // The line break is added only when both parts exist, so a
                                // minutes-only interval has no trailing empty line.
                                strInterval += "\n";
                            }
                        }
                        if( fd.IntervalSec != 0 ) 
                        {
                            strInterval = strInterval + fd.IntervalSec.ToString() + "秒";
                        }
                    }

                    // Shuffle prints ON only for the RANDOM value; every other value leaves a
                    // dash.
                    if (fd.Shuffle == (int)ShuffleType.RANDOM) strShuffle = "ON";

                    //プレイリスト再生設定の場合
                    if( fd.UsePlaylist == (int)UsePlayListType.USE_LIST )
                    {
                        // InputType - 1 turns the 1 to 3 range into the 0-based index that the
                        // playlist and file lookups take, so InputType 3 is passed as 2.
                        strName = MainViewModel.Instance.GetPLaylistName((fd.InputType - 1), fd.PlayNo);
                    }
                    //ファイル再生設定の場合
                    else
                    {
                        // For single-file entries the name comes from AudioFileViewModel's file
                        // record; when no record is found, the name column stays empty.
                        AudioFileList ar = AudioFileViewModel.Instance.GetFileInfo((fd.InputType - 1), fd.PlayNo, fd.Preset, fd.FileFolder, false);
                        if( ar != null ) strName = ar.Name;
                    }
                    // Volume is printed as a plain number with no unit.
                    strVol = fd.Volume.ToString();
                }

                // Each terminal appears twice, as a bool from IntToBool and as the raw int, so the
                // print control can bind to either; the terminals run 01 to 08, 11 to 18 and 21 to
                // 28, three groups of eight.
                dataList.Add(new PrintFunction
                {
                    No = cnt,
                    Type = strType,
                    Name = strName,
                    PlayTime = strTime,
                    Interval = strInterval,
                    Priority = strPriority,
                    Shuffle = strShuffle,
                    Volume = strVol,
                    Ch1 = fd.OutputAudio1ch,
                    Ch2 = fd.OutputAudio2ch,
                    Output01 = IntToBool(fd.OutputTerminal01),
                    Output02 = IntToBool(fd.OutputTerminal02),
                    Output03 = IntToBool(fd.OutputTerminal03),
                    Output04 = IntToBool(fd.OutputTerminal04),
                    Output05 = IntToBool(fd.OutputTerminal05),
                    Output06 = IntToBool(fd.OutputTerminal06),
                    Output07 = IntToBool(fd.OutputTerminal07),
                    Output08 = IntToBool(fd.OutputTerminal08),
                    Output11 = IntToBool(fd.OutputTerminal11),
                    Output12 = IntToBool(fd.OutputTerminal12),
                    Output13 = IntToBool(fd.OutputTerminal13),
                    Output14 = IntToBool(fd.OutputTerminal14),
                    Output15 = IntToBool(fd.OutputTerminal15),
                    Output16 = IntToBool(fd.OutputTerminal16),
                    Output17 = IntToBool(fd.OutputTerminal17),
                    Output18 = IntToBool(fd.OutputTerminal18),
                    Output21 = IntToBool(fd.OutputTerminal21),
                    Output22 = IntToBool(fd.OutputTerminal22),
                    Output23 = IntToBool(fd.OutputTerminal23),
                    Output24 = IntToBool(fd.OutputTerminal24),
                    Output25 = IntToBool(fd.OutputTerminal25),
                    Output26 = IntToBool(fd.OutputTerminal26),
                    Output27 = IntToBool(fd.OutputTerminal27),
                    Output28 = IntToBool(fd.OutputTerminal28),

                    Output01Int = fd.OutputTerminal01,
                    Output02Int = fd.OutputTerminal02,
                    Output03Int = fd.OutputTerminal03,
                    Output04Int = fd.OutputTerminal04,
                    Output05Int = fd.OutputTerminal05,
                    Output06Int = fd.OutputTerminal06,
                    Output07Int = fd.OutputTerminal07,
                    Output08Int = fd.OutputTerminal08,
                    Output11Int = fd.OutputTerminal11,
                    Output12Int = fd.OutputTerminal12,
                    Output13Int = fd.OutputTerminal13,
                    Output14Int = fd.OutputTerminal14,
                    Output15Int = fd.OutputTerminal15,
                    Output16Int = fd.OutputTerminal16,
                    Output17Int = fd.OutputTerminal17,
                    Output18Int = fd.OutputTerminal18,
                    Output21Int = fd.OutputTerminal21,
                    Output22Int = fd.OutputTerminal22,
                    Output23Int = fd.OutputTerminal23,
                    Output24Int = fd.OutputTerminal24,
                    Output25Int = fd.OutputTerminal25,
                    Output26Int = fd.OutputTerminal26,
                    Output27Int = fd.OutputTerminal27,
                    Output28Int = fd.OutputTerminal28
                });
            }
            // The returned list always has 16 items, in index order.
            return dataList;
        }
        /// <summary>
        /// ファンクションキー用の印刷データを作成する
        /// </summary>
        /// <returns></returns>
        private List<PrintFunction> CreateFuncData()
        {
            // Produces one row per entry of FunctionKeyList, in list order and numbered from 1; it
            // reads the Type field and the FUNC_TYPE values instead of InputType.
            List<PrintFunction> dataList = new List<PrintFunction>();
            int cnt = 0;

            foreach (var fd in _MainVM.FunctionKeyList)
            {
                cnt++;

                string strType = "";
                string strTime = "-";
                string strInterval = "-";
                string strPriority = "-";
                string strShuffle = "-";
                string strName = "";
                string strVol = "-";

                // Here the audio range is 0 to 2 and the type is passed to the lookups unchanged,
                // whereas control inputs use 1 to 3 and subtract one. Priority, play count and the
                // endless case follow the same rules as for control inputs.
                if ( 0 <= fd.Type && fd.Type <= 2 )//音声ファイル選択可能
                {
                    if (fd.Priority == 1) strPriority = "ON"; //優先再生

                    if( fd.PlayTime == 0 )
                        strTime = "エンド\nレス";
                    else
                        strTime = fd.PlayTime.ToString() + "回";

                    // The interval is built only when the key does not play exactly once, and
                    // minutes and seconds are joined on one line: IntervalMin 2 and IntervalSec 30
                    // give 2分30秒, and 5 with 0 gives 5分.
                    if (fd.PlayTime != 1)
                    {
                        if (fd.IntervalMin != 0)
                        {
                            strInterval = fd.IntervalMin.ToString() + "分";
                        }
                        if (fd.IntervalSec != 0)
                        {
                            strInterval = strInterval + fd.IntervalSec.ToString() + "秒";
                        }
                    }

                    if (fd.Shuffle == (int)ShuffleType.RANDOM) strShuffle = "ON";

                    // A playlist setting shows the playlist name; otherwise the file record's name
                    // is shown, or nothing when no record is found.
                    if (fd.UsePlaylist == (int)UsePlayListType.USE_LIST)
                    {
                        strName = MainViewModel.Instance.GetPLaylistName(fd.Type, fd.PlayNo);
                    }
                    else
                    {
                        AudioFileList ar = AudioFileViewModel.Instance.GetFileInfo(fd.Type, fd.PlayNo, fd.Preset, fd.FileFolder, false);
                        if (ar != null) strName = ar.Name;
                    }
                    strVol = fd.Volume.ToString();
                }
                // The type label is chosen after the audio block, and the pattern case writes the
                // pattern name from GetPatternName here. A Type that matches no case keeps an
                // empty label.
                switch (fd.Type)
                {
                    case (int)FUNC_TYPE.FUNC_CHIME:
                        if( fd.UsePlaylist == (int)UsePlayListType.USE_LIST)
                            strType = "[プレイリスト]";
                        else
                            strType = "[チャイム]";
                        break;
                    case (int)FUNC_TYPE.FUNC_ANNOUNCE:
                        if (fd.UsePlaylist == (int)UsePlayListType.USE_LIST)
                            strType = "[プレイリスト]";
                        else
                            strType = "[アナウンス]";
                        break;
                    case (int)FUNC_TYPE.FUNC_BGM:
                        if (fd.UsePlaylist == (int)UsePlayListType.USE_LIST)
                            strType = "[BGMプレイリスト]";
                        else
                            strType = "[BGM]";
                        break;
                    case (int)FUNC_TYPE.FUNC_CTRL:
                        strType = "[制御出力]";
                        break;
                    case (int)FUNC_TYPE.FUNC_PATTERN:
                        strType = "[日課パターン]";
                        strName = _MainVM.GetPatternName(fd.PlayNo);
                        break;
                    case (int)FUNC_TYPE.FUNC_STOP:
                        // The stop case prints the schedule-stop label; function keys have no
                        // separate audio, control or pattern stop labels.
                        strType = "[スケジュール停止]";
                        break;
                    case (int)FUNC_TYPE.FUNC_NONE:
                        strType = "[機能なし]";
                        break;
                }

                // The row layout, including the paired bool and int terminal columns, matches the
                // control-input rows, so both share the PrintFunction type.
                dataList.Add(new PrintFunction
                {
                    No = cnt,
                    Type = strType,
                    Name = strName,
                    PlayTime = strTime,
                    Interval = strInterval,
                    Priority = strPriority,
                    Shuffle = strShuffle,
                    Volume = strVol,
                    Ch1 = fd.OutputAudio1ch,
                    Ch2 = fd.OutputAudio2ch,
                    Output01 = IntToBool(fd.OutputTerminal01),
                    Output02 = IntToBool(fd.OutputTerminal02),
                    Output03 = IntToBool(fd.OutputTerminal03),
                    Output04 = IntToBool(fd.OutputTerminal04),
                    Output05 = IntToBool(fd.OutputTerminal05),
                    Output06 = IntToBool(fd.OutputTerminal06),
                    Output07 = IntToBool(fd.OutputTerminal07),
                    Output08 = IntToBool(fd.OutputTerminal08),
                    Output11 = IntToBool(fd.OutputTerminal11),
                    Output12 = IntToBool(fd.OutputTerminal12),
                    Output13 = IntToBool(fd.OutputTerminal13),
                    Output14 = IntToBool(fd.OutputTerminal14),
                    Output15 = IntToBool(fd.OutputTerminal15),
                    Output16 = IntToBool(fd.OutputTerminal16),
                    Output17 = IntToBool(fd.OutputTerminal17),
                    Output18 = IntToBool(fd.OutputTerminal18),
                    Output21 = IntToBool(fd.OutputTerminal21),
                    Output22 = IntToBool(fd.OutputTerminal22),
                    Output23 = IntToBool(fd.OutputTerminal23),
                    Output24 = IntToBool(fd.OutputTerminal24),
                    Output25 = IntToBool(fd.OutputTerminal25),
                    Output26 = IntToBool(fd.OutputTerminal26),
                    Output27 = IntToBool(fd.OutputTerminal27),
                    Output28 = IntToBool(fd.OutputTerminal28),

                    Output01Int = fd.OutputTerminal01,
                    Output02Int = fd.OutputTerminal02,
                    Output03Int = fd.OutputTerminal03,
                    Output04Int = fd.OutputTerminal04,
                    Output05Int = fd.OutputTerminal05,
                    Output06Int = fd.OutputTerminal06,
                    Output07Int = fd.OutputTerminal07,
                    Output08Int = fd.OutputTerminal08,
                    Output11Int = fd.OutputTerminal11,
                    Output12Int = fd.OutputTerminal12,
                    Output13Int = fd.OutputTerminal13,
                    Output14Int = fd.OutputTerminal14,
                    Output15Int = fd.OutputTerminal15,
                    Output16Int = fd.OutputTerminal16,
                    Output17Int = fd.OutputTerminal17,
                    Output18Int = fd.OutputTerminal18,
                    Output21Int = fd.OutputTerminal21,
                    Output22Int = fd.OutputTerminal22,
                    Output23Int = fd.OutputTerminal23,
                    Output24Int = fd.OutputTerminal24,
                    Output25Int = fd.OutputTerminal25,
                    Output26Int = fd.OutputTerminal26,
                    Output27Int = fd.OutputTerminal27,
                    Output28Int = fd.OutputTerminal28
                });
            }
            return dataList;
        }
        /// <summary>
        /// 日課パターン用の印刷データを作成する
        /// </summary>
        /// <param name="ptn">日課パターン</param>
        /// <param name="page">ページ番号</param>
        /// <param name="output">出力番号(0:出力1、1:出力2)</param>
        /// <returns></returns>
        private List<PrintPatternStep> CreatePtnData(DailyPattern ptn, int page, int output)
        {
            // Returns at most 15 rows: the page-th group of 15 among the steps assigned to the
            // requested output. Steps are taken in StepList order and keep their own StepNo, so
            // numbering does not restart on each page.
            List<PrintPatternStep> dataList = new List<PrintPatternStep>();
            int cnt = 0;

            foreach( PatternStep ps in ptn.StepList )
            {
                // Step outputs are stored as text, so output 0 matches steps whose Output is "1"
                // and output 1 matches "2"; steps for the other output are skipped and do not
                // advance the counter.
                if ((output + 1).ToString() != ps.Output) continue;

                cnt++;

                // Keeps only this page's window of the counter: page 1 takes matching steps 1 to
                // 15 and page 2 takes 16 to 30. With 20 matching steps, page 2 gets 5 rows. The
                // loop still walks the rest of StepList after the window has passed.
                if ((page - 1) * 15 < cnt && cnt <= page * 15)
                {
                    string strEnd = "";
                    // The end column shows the step's end time, or, when the step ends by count,
                    // the play count with the count suffix.
                    if (!ps.BoolEndType)
                    {
                        strEnd = ps.StepEndTime.Str;
                    }
                    else
                    {
                        strEnd = ps.PlayTime.ToString() + "回";
                    }

                    string strType = "";
                    string strInterval = "-";
                    string strShuffle = "-";
                    string strCh1 = "-";
                    string strCh2 = "-";
                    string strPlayName = "";

                    // Control-output steps get only a type label; every audio column keeps its
                    // dash or empty default.
                    if (ps.StepType == (int)PatternStepType.CTRLOUT)
                        strType = "[制御出力]";
                    else if (ps.StepType == (int)PatternStepType.MAT_CH03)
                    {
                        // For MAT_CH03, any value other than USE_FILE is labelled as a BGM
                        // playlist, while the other audio types are labelled as playlists only for
                        // USE_LIST. Shuffle ON is printed only for playlist steps.
                        if (ps.UsePlayList == (int)UsePlayListType.USE_FILE)
                            strType = "[BGM]";
                        else
                        {
                            strType = "[BGMプレイリスト]";
                            if (ps.Shuffle == (int)ShuffleType.RANDOM) strShuffle = "ON"; //ランダム再生         
                        }
                    }
                    else
                    {
                        if (ps.UsePlayList == (int)UsePlayListType.USE_LIST)
                        {
                            strType = "[プレイリスト]";
                            if (ps.Shuffle == (int)ShuffleType.RANDOM) strShuffle = "ON"; //ランダム再生         
                        }
                        else
                        {
                            // Among single-file steps, only MAT_CH01 gets the chime label; any
                            // other non-control type gets the announce label.
                            if (ps.StepType == (int)PatternStepType.MAT_CH01)
                                strType = "[チャイム]";
                            else
                                strType = "[アナウンス]";
                        }
                    }


                    if (ps.StepType != (int)PatternStepType.CTRLOUT)//制御出力でないとき
                    {
                        if (ps.UsePlayList == (int)UsePlayListType.USE_LIST)//プレイリスト設定の場合
                        {
                            // StepType itself is passed as the lookup index, without the offset
                            // used for control inputs.
                            strPlayName = MainViewModel.Instance.GetPLaylistName(ps.StepType, ps.PlayNo);
                        }
                        else
                        {
                            AudioFileList ar = AudioFileViewModel.Instance.GetFileInfo(ps.StepType, ps.PlayNo, ps.Preset, ps.FileFolder, false);
                            if (ar != null) strPlayName = ar.Name;
                        }
                    }

                    if (ps.StepType != (int)PatternStepType.CTRLOUT)//制御出力でないとき
                    {
                        // The interval always shows both parts, so a 45-second gap prints as
                        // 0分45秒; this differs from the control-input and function-key rows, which
                        // leave out zero parts. It falls back to a dash only when the step ends by
                        // count with a count of 1.
                        strInterval = ps.IntervalMin.ToString() + "分" + ps.IntervalSec.ToString() + "秒";
                        if (ps.BoolEndType == true && ps.PlayTime == 1)  strInterval = "-";
                    }


                    if (ps.StepType != (int)PatternStepType.CTRLOUT)//制御出力でないとき
                    {
                        // Audio channels print as the channel number or a dash; control-output
                        // steps always show dashes.
                        if (ps.OutputAudio1ch) strCh1 = "1";
                        if (ps.OutputAudio2ch) strCh2 = "2";
                    }

                    // Start uses the start time's Str text, and terminals are copied as stored,
                    // with no IntToBool conversion.
                    dataList.Add(new PrintPatternStep
                    {
                        No = ps.StepNo,
                        Start = ps.StepStartTime.Str,
                        End = strEnd,
                        Type = strType,
                        Name = strPlayName,
                        Interval = strInterval,
                        Shuffle = strShuffle,
                        Ch1 = strCh1,
                        Ch2 = strCh2,
                        Output01 = ps.OutputTerminal01,
                        Output02 = ps.OutputTerminal02,
                        Output03 = ps.OutputTerminal03,
                        Output04 = ps.OutputTerminal04,
                        Output05 = ps.OutputTerminal05,
                        Output06 = ps.OutputTerminal06,
                        Output07 = ps.OutputTerminal07,
                        Output08 = ps.OutputTerminal08,
                        Output11 = ps.OutputTerminal11,
                        Output12 = ps.OutputTerminal12,
                        Output13 = ps.OutputTerminal13,
                        Output14 = ps.OutputTerminal14,
                        Output15 = ps.OutputTerminal15,
                        Output16 = ps.OutputTerminal16,
                        Output17 = ps.OutputTerminal17,
                        Output18 = ps.OutputTerminal18,
                        Output21 = ps.OutputTerminal21,
                        Output22 = ps.OutputTerminal22,
                        Output23 = ps.OutputTerminal23,
                        Output24 = ps.OutputTerminal24,
                        Output25 = ps.OutputTerminal25,
                        Output26 = ps.OutputTerminal26,
                        Output27 = ps.OutputTerminal27,
                        Output28 = ps.OutputTerminal28
                    });
                }
            }
            return dataList;
        }

        /// <summary>
        /// スケジュールパターン設定用の印刷データを作成する
        /// </summary>
        /// <param name="year">対象の年</param>
        /// <returns></returns>
        private List<PrintYearSchedule> CreateYearData( int year )
        {
            // Collects the year-schedule entries whose Year matches, attaches each pattern's name
            // looked up by Id, and returns them sorted by Date; a year with no entries gives an
            // empty list.
            List<PrintYearSchedule> dataList=new List<PrintYearSchedule>();

            foreach( YearSchedulePattern pt in _MainVM.YearScheduleList)
            {
                if( pt.Year == year )
                {
                    string strName = _MainVM.GetPatternName(pt.Id);
                    dataList.Add(new PrintYearSchedule
                    {
                        Date = pt.Date,
                        PatName = strName,
                        PatNo = pt.Id
                    });
                }
            }

            // OrderBy is a stable sort, so entries that share a date keep their YearScheduleList
            // order.
            return dataList.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// プレイリストパターン用の印刷データを作成する
        /// </summary>
        /// <param name="ptn">プレイリストパターン</param>
        /// <param name="num">ページ番号(1:50番までのデータ、2:51番以降のデータ)</param>
        /// <returns></returns>
        private List<PrintPlaylistStep> CreateStepData(PlaylistPattern ptn , int num )
        {
            // Splits a playlist's steps into two pages by step number rather than by position:
            // page 1 takes No 1 to 50 and page 2 takes every No from 51 up, so page 2 can hold
            // more than 50 rows. Any num other than 1 or 2 gives an empty list.
            List<PrintPlaylistStep> dataList = new List<PrintPlaylistStep>();
            foreach (PlaylistStep ps in ptn.StepList)
            {
                // && binds tighter than ||, so this reads as (num is 1 and No is below 51) or (num
                // is 2 and No is 51 or more).
                if (num == 1 && ps.No < 51 || num == 2 && 51 <= ps.No)
                {

                    //種類
                    string strType;
                    int iType = 0;
                    // Types 1 and 2 are chime and announce; every other value, including 0, is
                    // treated as BGM. iType is the 0-based index for the file lookup, so it is
                    // always 0, 1 or 2.
                    if (ps.Type == 1)
                    {
                        strType = "チャイム";
                        iType = 0;
                    }
                    else if (ps.Type == 2)
                    {
                        strType = "アナウンス";
                        iType = 1;
                    }
                    else
                    {
                        strType = "BGM";
                        iType = 2;
                    }

                    //空白時間
                    string strWhite = "";

                    // Blank time is built from minutes, seconds and a fractional part: BlankMin 1,
                    // BlankSec 5 and BlankMS 3 give 1分5.3秒, and 0, 5 and 0 give 5秒. Seconds are
                    // always printed, even when zero.
                    if (0 < ps.BlankMin) strWhite = ps.BlankMin.ToString() + "分";
                    strWhite += ps.BlankSec.ToString();
                    if (0 < ps.BlankMS) strWhite = strWhite + "." + ps.BlankMS.ToString();
                    strWhite += "秒";

                    //ファイル情報
                    AudioFileList ar = AudioFileViewModel.Instance.GetFileInfo(iType, ps.Id, ps.Preset, ps.SrcFolder, false);

                    string strName = "";
                    string strCh = "";
                    string strTime = "";

                    // Name, channel and length come only from the file record, so all three stay
                    // empty when the lookup finds nothing. Minutes print only when non-zero:
                    // minute 2 and second 5 give 2分5秒, while minute 0 and second 45 give 45秒.
                    if(ar != null)
                    {
                        strName = ar.Name;
                        strCh = ar.Channel;
                        if( 0 < ar.minute) strTime = ar.minute.ToString() + "分";
                        strTime = strTime + ar.second.ToString() + "秒";
                    }

                    // Volume is passed through unchanged from the step.
                    dataList.Add(new PrintPlaylistStep
                    {
                        No = ps.No,
                        PlayVol = ps.Volume,
                        Type = strType,
                        PlayBlank = strWhite,
                        PlayName = strName,
                        PlayCh = strCh,
                        PlayTime = strTime,
                    });
                }
            }

            return dataList;
        }

        /// <summary>
        /// ユニット情報設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <param name="page">ページ番号</param>
        /// <returns></returns>
        private UserControl GenerateUnitInfo(int page)
        {

            // Every label is computed before the page check, including those used only on the
            // other page. The values come from two places, UnitSettingViewModel's UnitModel and
            // MainViewModel's SystemData. Input order 0 and 1 map to their own labels, and any
            // other value maps to the sequential-memory label.
            string strInPri = "";
            if (UnitSettingViewModel.Instance.UnitModel.InputOrder == 0)
                strInPri = "先優先";
            else if (UnitSettingViewModel.Instance.UnitModel.InputOrder == 1)
                strInPri = "後優先";
            else
                strInPri = "順次記憶";

            //入力検出信号
            string strInDetect = "";
            if (UnitSettingViewModel.Instance.UnitModel.InputSignal == 0)
                strInDetect = "パルス";
            else
                strInDetect = "レベル";

            //出力起動待ち時間
            string strWaitTime = _MainVM.SystemData.AmpWait.ToString() + "秒";

            //それ以降の入力受付停止時間
            string strInterlook;
            // Minutes are shown only when positive: AfterSyncMin 1 and AfterSyncSec 30 give 1分30秒,
            // and 0 with 30 gives 30秒.
            if (0 < _MainVM.SystemData.AfterSyncMin)
                strInterlook = _MainVM.SystemData.AfterSyncMin.ToString() + "分" + _MainVM.SystemData.AfterSyncSec.ToString() + "秒";
            else
                strInterlook = _MainVM.SystemData.AfterSyncSec.ToString() + "秒";

            //音声無入力自動停止
            string strBlankInterval = "";
            // Only 0 prints off; any non-zero BlankInterval prints on.
            if (_MainVM.SystemData.BlankInterval == 0)
                strBlankInterval = "オフ";
            else
                strBlankInterval = "オン";

            //外部音声出力
            string strExtAudioOut = "";
            // The two channel flags give four cases: both, ch1 only, ch2 only, or OFF when neither
            // is set.
            if (_MainVM.SystemData.ExtAudioOutCh1 && _MainVM.SystemData.ExtAudioOutCh2)
                strExtAudioOut = "ch1, ch2";
            else if (_MainVM.SystemData.ExtAudioOutCh1 && !_MainVM.SystemData.ExtAudioOutCh2)
                strExtAudioOut = "ch1";
            else if (!_MainVM.SystemData.ExtAudioOutCh1 && _MainVM.SystemData.ExtAudioOutCh2)
                strExtAudioOut = "ch2";
            else
                strExtAudioOut = "OFF";

            //優先音声
            string strAudioPri = "";
            if (UnitSettingViewModel.Instance.UnitModel.AudioPriority == 0)
                strAudioPri = "本体音源";
            else
                strAudioPri = "外部入力";

            //LCD バックライト
            string strLcdLight = "";
            if (UnitSettingViewModel.Instance.UnitModel.Backlight == 0)
                strLcdLight = "操作連動";
            else if (UnitSettingViewModel.Instance.UnitModel.Backlight == 1)
                strLcdLight = "点灯";
            else
                strLcdLight = "消灯";

            //電源ON時の動作
            string strAutoStart = "";
            if (UnitSettingViewModel.Instance.UnitModel.AutoStart == 0)
                strAutoStart = "継続";
            else if (UnitSettingViewModel.Instance.UnitModel.AutoStart == 1)
                strAutoStart = "実行";
            else
                strAutoStart = "停止";

            //記憶保持
            string strBackup = "";
            if (UnitSettingViewModel.Instance.UnitModel.Backup == 0)
                strBackup = "OFF";
            else
                strBackup = "ON";

            //NTP
            string strUseNtp = "";
            if (UnitSettingViewModel.Instance.UnitModel.UseNtp == false)
                strUseNtp = "使用しない";
            else
                strUseNtp = "使用する";

            //NTPアドレス
            string strNtpAddr = UnitSettingViewModel.Instance.UnitModel.NtpAddr1.ToString() + "." + UnitSettingViewModel.Instance.UnitModel.NtpAddr2.ToString() + "." + UnitSettingViewModel.Instance.UnitModel.NtpAddr3.ToString() + "." + UnitSettingViewModel.Instance.UnitModel.NtpAddr4.ToString();

            //NTP問合せ間隔
            string strNtpInterval = "";
            // Above 60, the interval is shown in whole hours by integer division, so 120 gives 2時間
            // and 90 gives 1時間; 60 or less is shown in minutes, so exactly 60 gives 60分. In these
            // custom formats 0 is the digit placeholder, and the characters after it are copied
            // literally.
            if (60 < UnitSettingViewModel.Instance.UnitModel.NtpInteval)
                strNtpInterval = (UnitSettingViewModel.Instance.UnitModel.NtpInteval / 60).ToString("0時間");
            else
                strNtpInterval = UnitSettingViewModel.Instance.UnitModel.NtpInteval.ToString("0分");


            // Page 0 returns the first sheet, with input settings and 24 control-output names and
            // link states, so each of the six name and state arrays needs at least 8 entries. Any
            // other page value returns the second sheet, with audio, display, power-on, backup and
            // NTP settings. The mix level prints as MixLv times ten with a percent sign, so 7
            // prints 70%, and fade time 3 prints 3秒.
            if( page == 0 )
                return new PrintUnitInf1
                {
                    DataContext = new PrintUnitSetModel1
                    {
                        //入力優先
                        InputPriority = strInPri,
                        //入力検出
                        InputDetect = strInDetect,
                        //出力起動待ち時間
                        WaitTime = strWaitTime,
                        //それ以降の入力受付停止時間
                        Interlook = strInterlook,
                        //音声無入力出力停止
                        BlankInterval = strBlankInterval,
                        //プロジェクト名
                        ProjName = _MainVM.Title,
                        //制御名称
                        CtrlOutName01 = _MainVM.SystemData.CtrlName[0],
                        CtrlOutName02 = _MainVM.SystemData.CtrlName[1],
                        CtrlOutName03 = _MainVM.SystemData.CtrlName[2],
                        CtrlOutName04 = _MainVM.SystemData.CtrlName[3],
                        CtrlOutName05 = _MainVM.SystemData.CtrlName[4],
                        CtrlOutName06 = _MainVM.SystemData.CtrlName[5],
                        CtrlOutName07 = _MainVM.SystemData.CtrlName[6],
                        CtrlOutName08 = _MainVM.SystemData.CtrlName[7],
                        CtrlOutName11 = _MainVM.SystemData.CtrlNameSub1[0],
                        CtrlOutName12 = _MainVM.SystemData.CtrlNameSub1[1],
                        CtrlOutName13 = _MainVM.SystemData.CtrlNameSub1[2],
                        CtrlOutName14 = _MainVM.SystemData.CtrlNameSub1[3],
                        CtrlOutName15 = _MainVM.SystemData.CtrlNameSub1[4],
                        CtrlOutName16 = _MainVM.SystemData.CtrlNameSub1[5],
                        CtrlOutName17 = _MainVM.SystemData.CtrlNameSub1[6],
                        CtrlOutName18 = _MainVM.SystemData.CtrlNameSub1[7],
                        CtrlOutName21 = _MainVM.SystemData.CtrlNameSub2[0],
                        CtrlOutName22 = _MainVM.SystemData.CtrlNameSub2[1],
                        CtrlOutName23 = _MainVM.SystemData.CtrlNameSub2[2],
                        CtrlOutName24 = _MainVM.SystemData.CtrlNameSub2[3],
                        CtrlOutName25 = _MainVM.SystemData.CtrlNameSub2[4],
                        CtrlOutName26 = _MainVM.SystemData.CtrlNameSub2[5],
                        CtrlOutName27 = _MainVM.SystemData.CtrlNameSub2[6],
                        CtrlOutName28 = _MainVM.SystemData.CtrlNameSub2[7],
                        //制御出力連動
                        CtrlOutLink01 = _MainVM.SystemData.CtrlState[0],
                        CtrlOutLink02 = _MainVM.SystemData.CtrlState[1],
                        CtrlOutLink03 = _MainVM.SystemData.CtrlState[2],
                        CtrlOutLink04 = _MainVM.SystemData.CtrlState[3],
                        CtrlOutLink05 = _MainVM.SystemData.CtrlState[4],
                        CtrlOutLink06 = _MainVM.SystemData.CtrlState[5],
                        CtrlOutLink07 = _MainVM.SystemData.CtrlState[6],
                        CtrlOutLink08 = _MainVM.SystemData.CtrlState[7],
                        CtrlOutLink11 = _MainVM.SystemData.CtrlStateSub1[0],
                        CtrlOutLink12 = _MainVM.SystemData.CtrlStateSub1[1],
                        CtrlOutLink13 = _MainVM.SystemData.CtrlStateSub1[2],
                        CtrlOutLink14 = _MainVM.SystemData.CtrlStateSub1[3],
                        CtrlOutLink15 = _MainVM.SystemData.CtrlStateSub1[4],
                        CtrlOutLink16 = _MainVM.SystemData.CtrlStateSub1[5],
                        CtrlOutLink17 = _MainVM.SystemData.CtrlStateSub1[6],
                        CtrlOutLink18 = _MainVM.SystemData.CtrlStateSub1[7],
                        CtrlOutLink21 = _MainVM.SystemData.CtrlStateSub2[0],
                        CtrlOutLink22 = _MainVM.SystemData.CtrlStateSub2[1],
                        CtrlOutLink23 = _MainVM.SystemData.CtrlStateSub2[2],
                        CtrlOutLink24 = _MainVM.SystemData.CtrlStateSub2[3],
                        CtrlOutLink25 = _MainVM.SystemData.CtrlStateSub2[4],
                        CtrlOutLink26 = _MainVM.SystemData.CtrlStateSub2[5],
                        CtrlOutLink27 = _MainVM.SystemData.CtrlStateSub2[6],
                        CtrlOutLink28 = _MainVM.SystemData.CtrlStateSub2[7],
                    }
                };
            else
                return new PrintUnitInf2
                {
                    DataContext = new PrintUnitSetModel2
                    {
                        //外部音声出力音量
                        ExtAudioLv = _MainVM.SystemData.AudioLv,
                        ExtAudioOutput = strExtAudioOut,
                        //併用時混合音量
                        MixLv = (_MainVM.SystemData.MixLv * 10).ToString() + "%",
                        //フェードイン・アウト時間
                        FadeTime = _MainVM.SystemData.FadeTime.ToString("0秒"),
                        //LCD バックライト
                        LcdLight = strLcdLight,
                        //LCDのバックライト輝度値
                        LcdBrightness = _MainVM.SystemData.Bright.ToString() + "%",
                        //電源ON時の動作
                        AutoStart = strAutoStart,
                        //優先音声
                        PrioSound = strAudioPri,
                        //バックアップキット
                        Backup = strBackup,
                        //NTP
                        UseNtp = strUseNtp,
                        //NTPアドレス
                        NtpAddr = strNtpAddr,
                        //NTP問合せ間隔
                        NtpInterval = strNtpInterval,
                        //プロジェクト名
                        ProjName = _MainVM.Title
                    }
                };
        }

        /// <summary>
        /// スケジュールパターン設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <param name="count">日付の登録数</param>
        /// <param name="year">対象の年</param>
        /// <returns></returns>
        private IEnumerable<UserControl> GenerateYearlist( int count , int year )
        {
            // The page count rounds up by adding 49 before dividing by 50: a count of 120 gives
            // 169 / 50 = 3 pages, 50 gives 1 and 0 gives 0. count should equal the number of
            // entries for the year, as CreateYearDocument counts them, so that each page has a
            // matching chunk.
            var total = (count + 49) / 50;
            // Chunk(50) splits the sorted list into groups of 50, with the last group possibly
            // shorter; 120 entries become groups of 50, 50 and 20.
            var dataListChunks = CreateYearData(year).Chunk(50).ToArray();
            // As an iterator, this method runs nothing until the caller enumerates it, and the
            // year data is built once on the first step rather than once per page.
            for( int current=1; current <= total; current++)
            {
                // Current is 1-based while the chunk array is 0-based, hence current - 1.
                yield return new PrintYear
                {
                    DataContext = new PrintYearModel
                    {
                        DataList = dataListChunks[(current - 1)].ToList(),
                        Current = current,
                        Total = total,
                        Year = year.ToString() + "年",
                        ProjName = MainViewModel.Instance.Title
                    }
                };
            }
        }

        /// <summary>
        /// ファンクションキー設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <returns>ファンクションキー設定の印刷ユーザーコントロール</returns>
        private UserControl GenerateFunction()
        {
            // All function keys go on a single page, with no paging of FunctionKeyList.
            return new PrintFunctionButton
            {
                DataContext = new PrintFuncModel
                {
                    DataList = CreateFuncData(),
                    ProjName = MainViewModel.Instance.Title
                }
            };
        }

        /// <summary>
        /// 制御入力設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <param name="num">ユニット番号(0～2)</param>
        /// <returns></returns>
        private UserControl GenerateCtrlIn(int num)
        {
            // Unit 0 is the main unit and 1 is the first expansion unit; any other number is
            // labelled as the second expansion unit.
            string strUnitName = "";
            if (num == 0) 
                strUnitName = "メインユニット";
            else if (num == 1) 
                strUnitName = "拡張ユニット1";
            else 
                strUnitName = "拡張ユニット2";

            // CreateCtrlData is called with the same number, so the label and the 16 rows always
            // describe the same unit.
            return new PrintCtrlIn
            {
                DataContext = new PrintCtrlModel
                {
                    UnitName = strUnitName,
                    DataList = CreateCtrlData(num),
                    ProjName = MainViewModel.Instance.Title
                }
            };
        }
         
        /// <summary>
        /// 日課パターン設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <param name="ptn">日課パターン</param>
        /// <returns></returns>
        private IEnumerable<UserControl> GeneratePattern(DailyPattern ptn)
        {
            // Pages are yielded lazily: output 1 pages first, then output 2 pages for two-output
            // patterns. The page totals start at 1 but are recomputed below before any page is
            // produced.
            int numOut1 = 0;
            int numOut2 = 0;
            int currentA = 1;
            int currentB = 1;
            int totalA = 1;
            int totalB = 1;

            // A one-output pattern takes its step count from StepNum without reading step outputs;
            // a two-output pattern counts steps whose Output is "1" for output 1 and every other
            // step for output 2.
            if (ptn.Output == 1)//出力形式が１出力の時
            {
                //パターン番号表示
                numOut1 = ptn.StepNum;
            }
            else//出力形式が２出力の時
            {
                // The page totals then round up to groups of 15: 20 steps give (20 + 14) / 15 = 2
                // pages, 15 give 1 and 0 give 0, so an output with no steps yields no pages.
                foreach(PatternStep ps in ptn.StepList)
                {
                    if (ps.Output == "1") 
                        numOut1++;
                    else
                        numOut2++;
                }

                //２出力ページ最大数
                totalB = ((numOut2 + 14) / 15);
            }
            //１出力ページ最大数
            totalA = ((numOut1 + 14) / 15);

            //１出力ページ
            while (currentA <= totalA)
            {
                // Rows for each page come from CreatePtnData with output index 0, and the name has
                // every underscore doubled, so A_B is passed as A__B.
                yield return new PrintPattern
                {
                    DataContext = new PrintPattenModel
                    {
                        DataList = CreatePtnData(ptn, currentA, 0),
                        Current = currentA,
                        Total = totalA,
                        PtnNo = ptn.Id,
                        PtnName = ptn.Name.Replace("_", "__"),
                        Output1 = true,
                        Output2 = false,
                        ProjName = MainViewModel.Instance.Title
                    }
                };
                currentA++;
            }

            //２出力ページ
            if (ptn.Output != 1)
            {
                // Output 2 pages use output index 1 and number their pages from 1 again.
                while (currentB <= totalB)
                {
                    yield return new PrintPattern
                    {
                        DataContext = new PrintPattenModel
                        {
                            DataList = CreatePtnData(ptn, currentB , 1),
                            Current = currentB,
                            Total = totalB,
                            PtnNo = ptn.Id,
                            PtnName = ptn.Name.Replace("_", "__"),
                            Output1 = false,
                            Output2 = true,
                            ProjName = MainViewModel.Instance.Title
                        }
                    };
                    currentB++;
                }
            }
        }

        /// <summary>
        /// プレイリストパターン設定の印刷ユーザーコントロールを作成する
        /// </summary>
        /// <param name="ptn"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        private IEnumerable<UserControl> GeneratePlaylist(PlaylistPattern ptn ,string title )
        {
            // A playlist prints on one page when it has 50 or fewer steps and on two pages
            // otherwise; there is never a third page, so every step numbered 51 or higher lands on
            // page 2.
            int chkMax = ptn.GetStepNum;
            int total = 1;
            if (50 < chkMax) total = 2;
            int current = 1;

            while (current <= total)
            {
                // Listname is passed unchanged, without the underscore doubling applied to daily
                // pattern names; Titlename is the section heading given by the caller.
                yield return new PrintPlayList
                {
                    DataContext = new PrintPlaylistModel
                    {
                        DataList = CreateStepData(ptn, current),
                        Current = current,
                        Total = total,
                        Listname = ptn.Name,
                        Titlename = title,
                        ProjName = MainViewModel.Instance.Title
                    }

                };
                current++;
            }
        }
        #endregion

        #region public 関数

        /// <summary>
        /// 印刷可能なページ数かチェックする
        /// </summary>
        /// <returns>可：true、不可：false</returns>
        public bool IsOverPage()
        {
            // Sums the step counts of every pattern that would be printed, across chime playlists,
            // BGM playlists and daily patterns, and returns false as soon as the running total
            // passes 1000. A total of exactly 1000 still returns true, and 1001 returns false.
            int cnt = 0;

            foreach(PlaylistPattern ptn in _MainVM.PlaylistPatternListChime)
            {
                // The filter is the same one the print methods use, so only patterns that would be
                // printed count toward the limit.
                if( 0 < ptn.GetStepNum || ptn.Name != "" )
                {
                    cnt = cnt + ptn.StepList.Count();
                }
                // The check runs after each pattern, so counting stops at the first pattern that
                // pushes the total over the limit.
                if (1000 < cnt) return false;
            }
            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListBgm)
            {
                if (0 < ptn.GetStepNum || ptn.Name != "" )
                {
                    cnt = cnt + ptn.StepList.Count();
                }
                if (1000 < cnt) return false;
            }
            foreach( DailyPattern ptn in _MainVM.DailyPatternList)
            {
                if( 0 < ptn.StepNum || ptn.Name != "" )
                {
                    cnt = cnt + ptn.StepList.Count();
                }
                if (1000 < cnt) return false;
            }
            return true;
        }

        /// <summary>
        /// 表紙の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>表紙データ追加後の印刷データ</returns>
        public FixedDocument CreateCover(FixedDocument doc)
        {
            // The cover goes on a fresh A4 page. FixedPage sizes are in WPF device-independent
            // units of 1/96 inch, so 793.92 by 1122.24 is about 8.27 by 11.69 inches.
            PrintCover cover = new PrintCover();

            // A4サイズのページを作成
            FixedPage fixedPage = new FixedPage
            {
                Height = 1122.24,   // 高さ（A4)
                Width = 793.92     // 幅（A4)
            };

            PageContent pageContent = new PageContent();

            // A WPF element can have only one visual parent, which is why every page gets a newly
            // built control rather than a shared one.
            fixedPage.Children.Add(cover);
            pageContent.Child = fixedPage;
            
            //印刷データにデータを追加
            doc.Pages.Add(pageContent);

            // The same document object is returned after Pages.Add, so calls can be chained.
            return doc;
        }

        /// <summary>
        /// 週間設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>週間設定データ追加後の印刷データ</returns>
        public FixedDocument CreateWeekDocument(FixedDocument doc )
        {
            // Adds one page holding a new week-settings control; no data context is set on it
            // here.
            PrintWeek myWeek = new PrintWeek();
            // A4サイズのページを作成
            FixedPage fixedPage = new FixedPage
            {
                Height = 1122.24,   // 高さ（A4)
                Width = 793.92     // 幅（A4)
            };

            PageContent pageContent = new PageContent();

            fixedPage.Children.Add(myWeek);
            pageContent.Child = fixedPage;
            //印刷データにデータを追加
            doc.Pages.Add(pageContent);

            return doc;
        }

        /// <summary>
        /// ユニット情報設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>ユニット情報設定データ追加後の印刷データ</returns>
        public FixedDocument CreateUnitInfo(FixedDocument doc )
        {
            // Adds two pages in order: GenerateUnitInfo(0) for the first sheet, then
            // GenerateUnitInfo(1) for the second.
            for (int i = 0; i < 2; i++)
            {
                UserControl unitPage = GenerateUnitInfo(i);
                // A4サイズのページを作成
                FixedPage fixedPage = new FixedPage
                {
                    Height = 1122.24,   // 高さ（A4)
                    Width = 793.92     // 幅（A4)
                };

                PageContent pageContent = new PageContent();

                fixedPage.Children.Add(unitPage);
                pageContent.Child = fixedPage;
                //印刷データにデータを追加
                doc.Pages.Add(pageContent);
            }

            return doc;
        }

        /// <summary>
        /// ファンクションキー設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>ファンクションキー設定データ追加後の印刷データ</returns>
        public FixedDocument CreateFuncBtnDocument(FixedDocument doc )
        {
            // Always adds exactly one page, because GenerateFunction puts all keys on one control.
            UserControl func = GenerateFunction();
            // A4サイズのページを作成
            FixedPage fixedPage = new FixedPage
            {
                Height = 1122.24,   // 高さ（A4)
                Width = 793.92     // 幅（A4)
            };

            PageContent pageContent = new PageContent();

            fixedPage.Children.Add(func);
            pageContent.Child = fixedPage;
            //印刷データにデータを追加
            doc.Pages.Add(pageContent);

            return doc;
        }

        /// <summary>
        /// 制御入力設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>制御入力設定データ追加後の印刷データ</returns>
        public FixedDocument CreateCtrlInDocument(FixedDocument doc)
        {
            // Adds three pages, one for each of units 0, 1 and 2, so CtrlInputList is read from
            // index 0 through 47.
            for (int unit = 0; unit < 3; unit++)
            {
                UserControl func = GenerateCtrlIn(unit);
                // A4サイズのページを作成
                FixedPage fixedPage = new FixedPage
                {
                    Height = 1122.24,   // 高さ（A4)
                    Width = 793.92     // 幅（A4)
                };

                PageContent pageContent = new PageContent();

                fixedPage.Children.Add(func);
                pageContent.Child = fixedPage;
                //印刷データにデータを追加
                doc.Pages.Add(pageContent);
            }

            return doc;
        }

        /// <summary>
        /// 日課パターン設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>日課パターン設定データ追加後の印刷データ</returns>
        public FixedDocument CreatePatternDocument(FixedDocument doc)
        {
            // Patterns are printed in DailyPatternList order, and each one that qualifies adds one
            // page per 15 steps of each output.
            foreach(DailyPattern ptn in _MainVM.DailyPatternList)
            {
                // With no steps, GeneratePattern's page totals are 0, so a named pattern with no
                // steps passes this check but adds no pages.
                if(0 < ptn.StepNum || ptn.Name != "")
                {
                    // The page controls are created one at a time as the inner loop enumerates the
                    // iterator.
                    IEnumerable<UserControl> data = GeneratePattern(ptn);
                    foreach (var function in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(function);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// スケジュールパターン設定の印刷有効性チェック
        /// </summary>
        /// <returns></returns>
        public bool ValidYearSchedule()
        {
            // Uses the local clock, so the window is the current calendar year and the next one;
            // entries for other years are ignored. Returns at the first matching entry.
            DateTime dt = DateTime.Now;

            foreach (var pt in _MainVM.YearScheduleList)
            {
                if (pt.Year == dt.Year) return true;
                else if (pt.Year == dt.Year + 1) return true;
            }
            return false;
        }

        /// <summary>
        /// スケジュールパターン設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>スケジュールパターン設定データ追加後の印刷データ</returns>
        public FixedDocument CreateYearDocument(FixedDocument doc)
        {
            // Counts entries for this year and next with the same rule as ValidYearSchedule, then
            // adds this year's pages before next year's. A year with no entries adds no pages.
            int CntThis = 0;
            int CntNext = 0;
            DateTime dt = DateTime.Now;
            foreach (YearSchedulePattern pt in _MainVM.YearScheduleList)
            {
                if (pt.Year == dt.Year) CntThis++;
                else if( pt.Year == dt.Year + 1) CntNext++;
            }

            if (0 < CntThis)
            {

                // The count passed here sets the page total in GenerateYearlist, and it comes from
                // the same list and year filter that CreateYearData uses, so the total and the
                // chunks agree.
                IEnumerable<UserControl> data = GenerateYearlist(CntThis, dt.Year);
                foreach (var yrlist in data)
                {
                    // A4サイズのページを作成
                    FixedPage fixedPage = new FixedPage
                    {
                        Height = 1122.24,   // 高さ（A4)
                        Width = 793.92     // 幅（A4)
                    };

                    PageContent pageContent = new PageContent();

                    fixedPage.Children.Add(yrlist);
                    pageContent.Child = fixedPage;
                    //印刷データにデータを追加
                    doc.Pages.Add(pageContent);
                }
            }
            if (0 < CntNext) 
            { 
                IEnumerable<UserControl> data = GenerateYearlist(CntNext, dt.Year + 1);
                foreach (var yrlist in data)
                {
                    // A4サイズのページを作成
                    FixedPage fixedPage = new FixedPage
                    {
                        Height = 1122.24,   // 高さ（A4)
                        Width = 793.92     // 幅（A4)
                    };

                    PageContent pageContent = new PageContent();

                    fixedPage.Children.Add(yrlist);
                    pageContent.Child = fixedPage;
                    //印刷データにデータを追加
                    doc.Pages.Add(pageContent);
                }
            }

            return doc;
        }

        /// <summary>
        /// プレイリストパターン設定の印刷有効性チェック
        /// </summary>
        /// <returns></returns>
        public bool ValidPlaylist()
        {
            // Returns true at the first chime or BGM playlist that has steps or a non-empty name,
            // the same condition CreatePlaylistDocument uses to choose what to print.
            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListChime)
            {
                if (0 < ptn.GetStepNum || ptn.Name != "")
                {
                    return true;
                }
            }

            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListBgm)
            {
                if (0 < ptn.GetStepNum || ptn.Name != "")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// プレイリスト設定の印刷データを印刷データに追加
        /// </summary>
        /// <param name="doc">印刷データ</param>
        /// <returns>プレイリスト設定データ追加後の印刷データ</returns>
        public FixedDocument CreatePlaylistDocument(FixedDocument doc)
        {
            // Chime and announce playlists come first under their heading. A named playlist with
            // no steps still adds one page, because GeneratePlaylist always yields at least one.
            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListChime)
            {
                if (0 < ptn.GetStepNum || ptn.Name != "")
                {

                    IEnumerable<UserControl> data = GeneratePlaylist(ptn, "チャイム/アナウンスプレイリスト");
                    foreach (var plylist in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(plylist);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }
                }
            }

            // BGM playlists follow every chime playlist, under their own heading.
            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListBgm)
            {
                if (0 < ptn.GetStepNum || ptn.Name != "")
                {
                    IEnumerable<UserControl> data = GeneratePlaylist(ptn, "BGMプレイリスト");
                    foreach (var plylist in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(plylist);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// プレイリスト設定をパターンごとにPDFファイルへ出力する
        /// </summary>
        /// <param name="path">出力先ファイルパス</param>
        /// <returns>成功：true、失敗：false</returns>
        public bool CreatePlaylistDocument(string path)
        {
            // The chosen path supplies only a folder and a base name, and each pattern is written
            // to its own PDF beside it: for settings.pdf in a folder named out and a chime pattern
            // with Id 3, the file is settings_C_A3.pdf in out.
            string dir = Path.GetDirectoryName(path);
            string fname = Path.GetFileNameWithoutExtension(path);

            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListChime)
            {
                // Cancel is checked before each pattern, so a pattern already being written
                // finishes first. A cancel breaks this loop, the BGM loop then breaks on its first
                // pattern, and the method returns true, so callers need IsCancel to tell a cancel
                // from success.
                if (IsCancel) break;

                // Each pattern gets a new document, so every PDF holds only its own pages.
                FixedDocument doc = new FixedDocument();

                if (0 < ptn.GetStepNum || ptn.Name != "")
                {

                    IEnumerable<UserControl> data = GeneratePlaylist(ptn, "チャイム/アナウンスプレイリスト");
                    foreach (var plylist in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(plylist);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }

                    // A pattern with a name but no steps has its pages built but is not written to
                    // a file.
                    if( 0 < ptn.GetStepNum )
                    {
                        // The first failed write returns false at once; PDFs already written for
                        // earlier patterns are left in place, and later patterns are not
                        // processed.
                        if( !PdfFilePrinter.FixedDocument2Pdf(doc,Path.Combine(dir,fname + "_C_A" + ptn.Id.ToString() + ".pdf")) ) return false;
                    }

                    //リソース解放
                    GC.Collect();
                    // This runs after every qualifying pattern, including a named pattern with no
                    // steps that wrote no file.
                    DoEvents.Exec();
                }
            }

            foreach (PlaylistPattern ptn in _MainVM.PlaylistPatternListBgm)
            {
                if (IsCancel) break;

                FixedDocument doc = new FixedDocument();
                if (0 < ptn.GetStepNum || ptn.Name != "")
                {
                    IEnumerable<UserControl> data = GeneratePlaylist(ptn, "BGMプレイリスト");
                    foreach (var plylist in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(plylist);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }

                    if (0 < ptn.GetStepNum)
                    {
                        // BGM files use a different infix, so a BGM pattern and a chime pattern
                        // with the same Id get different names: Id 3 gives settings_BGM_3.pdf.
                        if (!PdfFilePrinter.FixedDocument2Pdf(doc, Path.Combine(dir, fname + "_BGM_" + ptn.Id.ToString() + ".pdf"))) return false;
                    }

                    //リソース解放
                    GC.Collect();
                    DoEvents.Exec();
                }
            }
            // true also covers a cancel, and the case where no pattern qualified and nothing was
            // written.
            return true;
        }

        /// <summary>
        /// 日課パターン設定をパターンごとにPDFファイルへ出力する
        /// </summary>
        /// <param name="path">出力先ファイルパス</param>
        /// <returns>成功：true、失敗：false</returns>
        public bool CreatePatternDocument(string path)
        {
            // Follows the same flow as the playlist export: a new document for each daily pattern
            // with steps or a name, written under the base name plus the daily-pattern infix and
            // Id, so Id 5 gives settings_日課パターン_5.pdf.
            string dir = Path.GetDirectoryName(path);
            string fname = Path.GetFileNameWithoutExtension(path);

            foreach (DailyPattern ptn in _MainVM.DailyPatternList)
            {
                // As in the playlist export, a cancel stops before the next pattern and the method
                // still returns true.
                if (IsCancel) break;

                FixedDocument doc = new FixedDocument();

                if (0 < ptn.StepNum || ptn.Name != "")
                {
                    IEnumerable<UserControl> data = GeneratePattern(ptn);
                    foreach (var function in data)
                    {
                        // A4サイズのページを作成
                        FixedPage fixedPage = new FixedPage
                        {
                            Height = 1122.24,   // 高さ（A4)
                            Width = 793.92     // 幅（A4)
                        };

                        PageContent pageContent = new PageContent();

                        fixedPage.Children.Add(function);
                        pageContent.Child = fixedPage;
                        //印刷データにデータを追加
                        doc.Pages.Add(pageContent);
                    }

                    // A named pattern with no steps yields no pages from GeneratePattern, and no
                    // file is written for it.
                    if (0 < ptn.StepNum)
                    {
                        if (!PdfFilePrinter.FixedDocument2Pdf(doc, Path.Combine(dir, fname + "_日課パターン_" + ptn.Id.ToString() + ".pdf"))) return false;
                    }

                    //リソース解放
                    GC.Collect();
                    DoEvents.Exec();
                }
            }

            return true;
        }
        #endregion
    }
}
