/*
 * Moves daily patterns and the weekly schedule between the string-typed project-file models and
 * the objects the editor works on, and writes them back as JSON. LoadDailyPattern rebuilds
 * _DailyPatternList from ProjectFilePattern and numbers each pattern by its position.
 * SaveDailyPattern reverses that mapping and writes one file per pattern into a pattern folder it
 * first empties. LoadWeekSchedule and SaveWeekSchedule do the same between ProjectFileWeekSchedule
 * and _WeekScheduleList, where each day holds a pattern number or none. Both saves encrypt the
 * text or write plain JSON depending on EncryptState, and they clear ChangePtnFlg or ChangeWeekFlg
 * only when saving into the open project rather than to a given path.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.view.page;
using DTDR_Next.vm;
using JKPILOG;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Unicode;
using System.Windows;
using System.Windows.Controls;
using static DTDR_Next.vm.MainViewModel;

namespace DTDR_Next.vm {
    /// <summary>
    /// メインViewModelクラス
    /// </summary>
    partial class MainViewModel : INotifyPropertyChanged {
        //ファイル保存用ファイル名
        internal static readonly string WeekFileName = "schedule_week.json";                     //カレンダースケジュール
        internal static readonly string YearFileName = "schedule_year.json";                   //年間スケージュール
        internal static readonly string HolidayFileName = "holiday.json";                            //休日データ
        internal static readonly string SystemFileName = "system.json";                                 //システム設定
        internal static readonly string FuncKeyFileName = "function.json";                                 //ファンクションキー
        /// <summary>
        /// Chime/announcement playlists and BGM playlists are kept in separate files, matching the
        /// split in pattern steps, where a playlist step is written either as chime_announce or as
        /// bgm.
        /// </summary>
        internal static readonly string PlaylistCmFileName = "playlist_cma.json";                  //プレイリスト チャイム・アナウンス用
        internal static readonly string PlaylistBgmFileName = "playlist_bgm.json";                  //プレイリスト バックグラウンドミュージック用
        /// <summary>
        /// Registered audio data is split by media into an internal file and an SD file, the same
        /// two media a file-based pattern step can point to.
        /// </summary>
        internal static readonly string AudioFileNameInternal = "audio_user_internal.json";    //登録音データ Internal
        internal static readonly string AudioFileNameSd = "audio_user_sd.json";                   //登録音データ SD

        /// <summary>
        /// 画面分類enum
        /// </summary>
        public enum PAGE_GROUP { 
            /// <summary>
            /// ERR at -1 lies outside the 0-based range of real groups, so it can be told apart
            /// from GROUP_AUDIO at 0.
            /// </summary>
            ERR = -1, 
            GROUP_AUDIO = 0, 
            GROUP_PROG = 1, 
            GROUP_FUNC = 2, 
            GROUP_DATA = 3 
        }

        /// <summary>
        /// 画面種別enum
        /// </summary>
        public enum PAGE_TYPE {
            ERR = -1,               //エラー
            /// <summary>
            /// Members after HOME have no explicit value and count up from it, so REGIST_SOUND is
            /// 1, WEEK_SCHEDULE is 3 and SAMPLE is 12; inserting a member shifts every later value.
            /// </summary>
            HOME = 0,           //ホーム
            REGIST_SOUND,       //音素材の登録
            /// <summary>
            /// SaveDailyPattern compares the shown page against this member's name string. Renaming
            /// it therefore changes when the step name is pulled from the editor before saving.
            /// </summary>
            DAILY_PATTERN,      //日パターン設定
            WEEK_SCHEDULE,      //タイマースケジュール設定
            YEAR_SCHEDULE,      //年間スケジュール設定
            EXPORT,             //データ出力
            PATTERN_EDIT,       //日パターン設定　編集画面
            PLAYLIST,           //プレイリスト設定
            INPUT_CONTROL,      //入力検出設定
            UNIT_SETTING,       //拡張ユニット設定
            UNIT_CONTROL,       //拡張ユニット制御
            FUNCTION_KEY,       //ファンクションキー設定
            SAMPLE
        }

        /// <summary>
        /// ローカルのプロジェクトファイルから 日パターンとパターンスケジュールを読み込む
        /// </summary>
        /// <returns>結果(0 OK : -1 NG)</returns>
        public int LoadDailyPattern() {
            // The whole rebuild runs inside one try. Any exception, such as int.Parse meeting a
            // non-numeric field or a missing unit or channel entry, is logged and turned into -1.
            // In that case _DailyPatternList keeps only the patterns added before the failure, and
            // ChangePtnFlg is left unchanged.
            try {
                //日パターン初期化
                _DailyPatternList = new ObservableCollection<DailyPattern>();

                //ファイル枚数分ループして内容コピー
                int iPatternFileNum = ProjectFilePattern.Count();
                // When there are no pattern files, the list stays empty and the method still
                // reports 0.
                if (0 < iPatternFileNum) {
                    for (int i = 0; i < iPatternFileNum; i++) {
                        if (ProjectFilePattern[i] != null && ProjectFilePattern[i].pattern != null) {
                            // The pattern ID comes from the position in ProjectFilePattern, not
                            // from the file. Index 0 becomes pattern 1, and a null entry at index
                            // 2 still uses up ID 3, so the next entry becomes 4. SaveDailyPattern
                            // later writes the pattern under that ID, e.g. pattern004.json.
                            int iPatternId = i + 1;
                            string sName = ProjectFilePattern[i].pattern.name;
                            DailyPattern dpTemp = new DailyPattern(iPatternId, sName);

                            //ローディング中はON（チェック免除中1　OFF=0 onで書き換えてもステップ数を変更できずJSONに１ステップだけの日パターンができてしまう）
                            dpTemp.LoadPattern = true;

                            // paracast must be numeric. Later in the loop it is also compared as
                            // the string "1" to decide whether both channels' add-step buttons are
                            // enabled for every step.
                            dpTemp.Output = int.Parse(ProjectFilePattern[i].pattern.paracast);
                            if (ProjectFilePattern[i].pattern.step != null) {
                                // A pattern with no step array loads with no steps; its name and
                                // paracast are still read.
                                int iStepNum = ProjectFilePattern[i].pattern.step.Count();

                                //記載順が1、2ch順になっていないのでそれぞれシーケンス管理
                                int iCh1Num = 1;    //Ch1 ステップ番号
                                int iCh2Num = 1;    //Ch2

                                // Each channel keeps its own counter, so ordinals "1","2","1" get
                                // step IDs 1, 1, 2. Any ordinal other than "1" is counted as
                                // channel 2.
                                int iStepId = 0;
                                for (int j = 0; j < iStepNum; j++) {
                                    if (ProjectFilePattern[i].pattern != null) {
                                        PatternDetailSetting pds = ProjectFilePattern[i].pattern;
                                        //出力が1chか2chかで採番方法をかえる
                                        if (pds.step[j].ordinal == "1") {
                                            iStepId = iCh1Num;
                                        } else {
                                            iStepId = iCh2Num;
                                        }
                                        // The step is created with the channel-local ID and the
                                        // raw ordinal string. The counters are advanced only
                                        // afterwards, so IDs start at 1.
                                        PatternStep step = new PatternStep(iStepId, pds.step[j].ordinal);

                                        if (pds.step[j].ordinal == "1") {
                                            iCh1Num++;
                                        } else {
                                            iCh2Num++;
                                        }

                                        //制御CHの場合
                                        if (pds.step[j].type == "ctrlout") {
                                            // Control-output steps get a fixed play count of 1 and
                                            // skip all audio parsing. Their terminal flags come
                                            // from the ctrlout block further down.
                                            step.StepType = (int)PatternStepType.CTRLOUT;
                                            step.PlayTime = 1;
                                        } else {
                                            //音データを流す場合
                                            if (pds.step[j].audio.type == "file") {
                                                //音素材ファイル指定の場合
                                                if (pds.step[j].audio.file.type == "chime") {
                                                    // File steps map the material type string to a step
                                                    // type: chime to MAT_CH01, announce to MAT_CH02, and
                                                    // anything else, bgm included, to MAT_CH03. The save
                                                    // writes these back as chime, announce and bgm.
                                                    step.StepType = (int)PatternStepType.MAT_CH01;
                                                } else if (pds.step[j].audio.file.type == "announce") {
                                                    step.StepType = (int)PatternStepType.MAT_CH02;
                                                } else {
                                                    step.StepType = (int)PatternStepType.MAT_CH03;
                                                }
                                                //内蔵か外部か
                                                if (pds.step[j].audio.file.media == "internal") {
                                                    // Any media value other than internal is treated as
                                                    // SD, and any src other than preset is treated as
                                                    // user material.
                                                    step.FileFolder = (int)FileFolderType.INTERNAL;
                                                } else {
                                                    step.FileFolder = (int)FileFolderType.SD;
                                                }
                                                //ユーザー登録ファイルか
                                                if (pds.step[j].audio.file.src == "preset") {
                                                    step.Preset = (int)PresetType.PRESET;
                                                } else {
                                                    step.Preset = (int)PresetType.USER;
                                                }
                                                //参照先ファイルのID
                                                step.PlayNo = int.Parse(pds.step[j].audio.file.id);
                                                // The file ID is parsed into an integer PlayNo,
                                                // which the save writes back as a plain decimal
                                                // string. A padded ID such as 007 is therefore saved
                                                // as 7.
                                                step.UsePlayList = (int)UsePlayListType.USE_FILE;
                                            } else {
                                                //プレイリストを使用する場合
                                                if (pds.step[j].audio.playlist.type == "chime_announce" || pds.step[j].audio.playlist.type == "chime"
                                                    || pds.step[j].audio.playlist.type == "announce") {
                                                    // Any audio type other than file lands in this
                                                    // branch, so a playlist block must be present. The
                                                    // types chime, announce and chime_announce become
                                                    // MAT_CH01, and anything else becomes MAT_CH03.
                                                    // Because the save writes every non-bgm playlist
                                                    // step as chime_announce, a MAT_CH02 playlist step
                                                    // comes back as MAT_CH01 after a save and reload.
                                                    step.StepType = (int)PatternStepType.MAT_CH01;
                                                } else {
                                                    step.StepType = (int)PatternStepType.MAT_CH03;
                                                }
                                                //プレイリストは本体内部のみ使う
                                                step.FileFolder = (int)FileFolderType.INTERNAL;
                                                // Playlist steps are always marked internal, and
                                                // Preset is not set for them, so it keeps whatever
                                                // PatternStep starts with. PlayNo holds the playlist
                                                // ID instead of a file ID.
                                                step.PlayNo = int.Parse(pds.step[j].audio.playlist.id);
                                                if (pds.step[j].audio.playlist.shuffle == "true") {
                                                    // Only the exact string true turns on random order;
                                                    // any other value, including True, gives normal
                                                    // order.
                                                    step.Shuffle = (int)ShuffleType.RANDOM;
                                                } else {
                                                    step.Shuffle = (int)ShuffleType.NORMAL;
                                                }
                                                step.UsePlayList = (int)UsePlayListType.USE_LIST;
                                            }
                                            //時間指定の場合はrepeatNumはnullになっている
                                            if (pds.step[j].end.repeatNum == null) {
                                                // Play counts are encoded as follows. No repeatNum
                                                // (an end by time) gives 1, endless gives 0, and a
                                                // number is used as is, e.g. 3 gives 3. The save
                                                // maps 0 back to endless and writes other counts as
                                                // digits, so a loaded null is stored as an explicit
                                                // 1 from then on.
                                                step.PlayTime = 1;
                                            } else if (pds.step[j].end.repeatNum == "endless") {
                                                step.PlayTime = 0;
                                            } else {
                                                step.PlayTime = int.Parse(pds.step[j].end.repeatNum);
                                            }
                                            // Interval, volume and both channel switches are read
                                            // for every audio step. Each audio step therefore
                                            // needs an interval block, a numeric vol and a ch
                                            // array with at least two entries, or the load fails.
                                            step.IntervalMin = int.Parse(pds.step[j].audio.interval.minute);
                                            step.IntervalSec = int.Parse(pds.step[j].audio.interval.second);
                                            step.Volume = int.Parse(pds.step[j].audio.vol);
                                            // Only the exact string on enables a channel. ch[0]
                                            // drives the 1ch output flag and ch[1] the 2ch output
                                            // flag.
                                            if (pds.step[j].audio.ch[0] == "on") {
                                                step.OutputAudio1ch = true;
                                            } else {
                                                step.OutputAudio1ch = false;
                                            }
                                            if (pds.step[j].audio.ch[1] == "on") {
                                                step.OutputAudio2ch = true;
                                            } else {
                                                step.OutputAudio2ch = false;
                                            }
                                        }
                                        // These fields apply to both control and audio steps, so
                                        // every step needs a start time with numeric hour, minute
                                        // and second.
                                        step.Output = pds.step[j].ordinal;
                                        step.Name = pds.step[j].name;
                                        step.StepStartTime = new StepTime(int.Parse(pds.step[j].start.time.hour), int.Parse(pds.step[j].start.time.minute), int.Parse(pds.step[j].start.time.second));
                                        step.EndType = pds.step[j].end.type;
                                        //終了時刻は繰り返しの場合や指定なしの場合はnullになります。
                                        //nullの場合は開始時刻と同じにする
                                        if (pds.step[j].end.time != null) {
                                            // A missing end time is replaced by a copy of the
                                            // start time, e.g. start 08:30:00 gives end 08:30:00.
                                            // Since the save always writes end.time, the copy is
                                            // stored explicitly from then on.
                                            step.StepEndTime = new StepTime(int.Parse(pds.step[j].end.time.hour)
                                            , int.Parse(pds.step[j].end.time.minute), int.Parse(pds.step[j].end.time.second));
                                        } else {
                                            step.StepEndTime = new StepTime(int.Parse(pds.step[j].start.time.hour)
                                            , int.Parse(pds.step[j].start.time.minute), int.Parse(pds.step[j].start.time.second));
                                        }

                                        //制御種類
                                        if (pds.step[j].ctrlout != null) {
                                            // All 24 terminal flags are reset before reading, so a
                                            // step whose ctrlout marks nothing ends with every
                                            // terminal off. A step without a ctrlout block keeps
                                            // PatternStep's initial flag values instead.
                                            step.OutputTerminal01 = false;
                                            step.OutputTerminal02 = false;
                                            step.OutputTerminal03 = false;
                                            step.OutputTerminal04 = false;
                                            step.OutputTerminal05 = false;
                                            step.OutputTerminal06 = false;
                                            step.OutputTerminal07 = false;
                                            step.OutputTerminal08 = false;
                                            step.OutputTerminal11 = false;
                                            step.OutputTerminal12 = false;
                                            step.OutputTerminal13 = false;
                                            step.OutputTerminal14 = false;
                                            step.OutputTerminal15 = false;
                                            step.OutputTerminal16 = false;
                                            step.OutputTerminal17 = false;
                                            step.OutputTerminal18 = false;
                                            step.OutputTerminal21 = false;
                                            step.OutputTerminal22 = false;
                                            step.OutputTerminal23 = false;
                                            step.OutputTerminal24 = false;
                                            step.OutputTerminal25 = false;
                                            step.OutputTerminal26 = false;
                                            step.OutputTerminal27 = false;
                                            step.OutputTerminal28 = false;
                                            //1枚目
                                            if (pds.step[j].ctrlout.unit[0].no[0] == "start") {
                                                // Unit 0 entries 0 to 7 map to terminals 01 to 08,
                                                // unit 1 to terminals 11 to 18, and unit 2 to
                                                // terminals 21 to 28; e.g. unit[1].no[2] set to
                                                // start turns on OutputTerminal13. Any value other
                                                // than start leaves the terminal off. Fewer than
                                                // three units, or fewer than eight entries in a
                                                // unit, aborts the load.
                                                step.OutputTerminal01 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[1] == "start") {
                                                step.OutputTerminal02 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[2] == "start") {
                                                step.OutputTerminal03 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[3] == "start") {
                                                step.OutputTerminal04 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[4] == "start") {
                                                step.OutputTerminal05 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[5] == "start") {
                                                step.OutputTerminal06 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[6] == "start") {
                                                step.OutputTerminal07 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[0].no[7] == "start") {
                                                step.OutputTerminal08 = true;
                                            }
                                            //2枚目
                                            if (pds.step[j].ctrlout.unit[1].no[0] == "start") {
                                                // In the terminal name, the tens digit is the unit
                                                // index and the ones digit is the entry index plus
                                                // one.
                                                step.OutputTerminal11 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[1] == "start") {
                                                step.OutputTerminal12 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[2] == "start") {
                                                step.OutputTerminal13 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[3] == "start") {
                                                step.OutputTerminal14 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[4] == "start") {
                                                step.OutputTerminal15 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[5] == "start") {
                                                step.OutputTerminal16 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[6] == "start") {
                                                step.OutputTerminal17 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[1].no[7] == "start") {
                                                step.OutputTerminal18 = true;
                                            }
                                            //3枚目
                                            if (pds.step[j].ctrlout.unit[2].no[0] == "start") {
                                                // This is the third and last unit read; entries
                                                // beyond unit index 2 are never looked at.
                                                step.OutputTerminal21 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[1] == "start") {
                                                step.OutputTerminal22 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[2] == "start") {
                                                step.OutputTerminal23 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[3] == "start") {
                                                step.OutputTerminal24 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[4] == "start") {
                                                step.OutputTerminal25 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[5] == "start") {
                                                step.OutputTerminal26 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[6] == "start") {
                                                step.OutputTerminal27 = true;
                                            }
                                            if (pds.step[j].ctrlout.unit[2].no[7] == "start") {
                                                step.OutputTerminal28 = true;
                                            }
                                        }

                                        //パラレル出力(1ch/2ch同時出力)設定の場合、step表示数調整
                                        if (ProjectFilePattern[i].pattern.paracast == "1") {
                                            //２つともONにする
                                            step.EnableCast1 = true;
                                            step.EnableCast2 = true;
                                        } else {
                                            //どちらかのステップ追加ボタンのみON。デフォルトは1チャネル
                                            if (pds.step[j].ordinal == "1") {
                                                // Outside parallel mode, only the add-step button
                                                // for the step's own channel is enabled, and any
                                                // ordinal other than "1" counts as channel 2.
                                                step.EnableCast1 = true;
                                                step.EnableCast2 = false;
                                            } else {
                                                step.EnableCast1 = false;
                                                step.EnableCast2 = true;
                                            }
                                        }

                                        // Steps are added in file order, not grouped by channel,
                                        // and all of them are added before LoadPattern is switched
                                        // off.
                                        dpTemp.AddStep(step);
                                    }
                                }
                            }

                            // LoadPattern is switched off before the pattern enters the list, so
                            // edits made after loading are no longer exempt.
                            dpTemp.LoadPattern = false;
                            _DailyPatternList.Add(dpTemp);
                        }
                    }
                }

                // A completed load matches the files, so the pattern change flag is cleared.
                ChangePtnFlg = false;
                return 0;
            } catch {
                JkpiLog.OutputLog(LogLevel.ERROR, "");
                return -1;
            }
        }

        /// <summary>
        /// 日パターンを保存する
        /// </summary>
        /// <returns>結果(0 OK : -1 NG)</returns>
        public int SaveDailyPattern(string? path = null) {
            // With path null, the patterns go to the open project's public pattern folder and the
            // change flag is cleared. With a path, they go to path\pattern and the flag is left
            // alone. Errors are logged with message and stack trace and then rethrown, so every
            // call that returns gives 0.
            try {
                //NameTextBoxのフォーカスは表に抜けてないので、ここで日パターン名を取得しておく
                if (_ShownPageType == PAGE_TYPE.DAILY_PATTERN.ToString("g")) {
                    // Pulls the step name being typed in the pattern view into the model before
                    // anything is serialized. This happens only when the daily pattern page is the
                    // page shown.
                    PatternView.CheckStepNameSave();
                }

                //パターンデータファイルの保存フォルダ削除（パターンが減っている場合があるので、一度ディレクトリごと削除する）
                if (path == null) {
                    // The whole folder is deleted and recreated so that files of patterns removed
                    // since the last save do not survive. DeletePermanently bypasses the recycle
                    // bin. ProjectFolder is joined to Title by plain concatenation, so it needs
                    // its own trailing separator.
                    if (System.IO.Directory.Exists(ProjectFolder + Title + "\\public\\pattern")) {
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(ProjectFolder + Title + "\\public\\pattern"
                                , Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs
                                , Microsoft.VisualBasic.FileIO.RecycleOption.DeletePermanently 
                        );
                    }
                    System.IO.Directory.CreateDirectory(ProjectFolder + Title + "\\public\\pattern");
                } else {
                    // An explicit target path gets the same treatment: its pattern subfolder is
                    // removed and recreated empty.
                    if (System.IO.Directory.Exists(path + "\\pattern")) {
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path + "\\pattern"
                                , Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs
                                , Microsoft.VisualBasic.FileIO.RecycleOption.DeletePermanently
                        );
                    }
                    System.IO.Directory.CreateDirectory(path + "\\pattern");
                }

                // A single PatternSetting is reused for every pattern. Its pattern and saveDate
                // are overwritten before each serialization, so each file holds only its own
                // pattern.
                PatternSetting ps = new PatternSetting();
                //とりあえず文言あわせのために定型設定
                InitPatternSetting();

                //JSONで保存する日時を作っておく
                DateTime now = DateTime.Now;

                //Ctrl+Aからの絵文字日本語データを復元させるために設定が必要
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
                };

                //日パターンリストから何も登録が無い場合
                if (_DailyPatternList.Count == 0) { return 0; } //NGじゃなく0を返却

                //パターン枚数分ループ
                int iLen = _DailyPatternList.Count;
                // An empty list has already returned 0 just above, after the folder was recreated
                // empty. Saving zero patterns therefore removes every previously written pattern
                // file.
                for (int i = 0; i < iLen; i++) {
                    //日パターンIDが0（新規）のものはバイ
                    if (_DailyPatternList[i].Id != 0) {
                        // Skipped patterns get no file, and because the folder was emptied first,
                        // no older file for them remains either.
                        PatternDetailSetting pd = new PatternDetailSetting();
                        pd.name = _DailyPatternList[i].Name;          //名称
                        // Output is written as its decimal string. LoadDailyPattern reads it back
                        // with int.Parse and also compares it against "1" for parallel mode.
                        pd.paracast = _DailyPatternList[i].Output.ToString();        //出力先1ch or 1ch&2ch

                        //ステップがない場合もある
                        if (0 < _DailyPatternList[i].StepNum) {
                            // The array is sized from StepNum but filled from StepList by index,
                            // so StepNum must not exceed the number of steps in StepList. With
                            // StepNum 0, pd.step is never assigned.
                            PatternStepSetting[] stepSettings = new PatternStepSetting[_DailyPatternList[i].StepNum];
                            for (int j = 0; j < stepSettings.Length; j++) {
                                stepSettings[j] = new PatternStepSetting();
                                stepSettings[j].ordinal = _DailyPatternList[i].StepList[j].Output;
                                if (_DailyPatternList[i].StepList[j].StepType == (int)PatternStepType.CTRLOUT) {
                                    // Only CTRLOUT steps are written as ctrlout; every other step
                                    // type becomes audio. Only audio steps get the repeat count
                                    // and audio block below.
                                    stepSettings[j].type = "ctrlout";
                                } else {
                                    stepSettings[j].type = "audio";
                                }
                                stepSettings[j].name = _DailyPatternList[i].StepList[j].Name;
                                stepSettings[j].start = new StepStartSetting();
                                // The start is always written as a time. Both start and end times
                                // are always written, even for steps that end by repeat count.
                                stepSettings[j].start.type = "time";
                                stepSettings[j].start.time = new StepTimeSetting();
                                stepSettings[j].start.time.hour = _DailyPatternList[i].StepList[j].StepStartTime.Hour.ToString();
                                stepSettings[j].start.time.minute = _DailyPatternList[i].StepList[j].StepStartTime.Minute.ToString();
                                stepSettings[j].start.time.second = _DailyPatternList[i].StepList[j].StepStartTime.Second.ToString();
                                stepSettings[j].end = new StepEndSetting();
                                // EndType is copied as the raw string that was read at load time.
                                stepSettings[j].end.type = _DailyPatternList[i].StepList[j].EndType;
                                stepSettings[j].end.time = new StepTimeSetting();
                                stepSettings[j].end.time.hour = _DailyPatternList[i].StepList[j].StepEndTime.Hour.ToString();
                                stepSettings[j].end.time.minute = _DailyPatternList[i].StepList[j].StepEndTime.Minute.ToString();
                                stepSettings[j].end.time.second = _DailyPatternList[i].StepList[j].StepEndTime.Second.ToString();

                                //制御情報
                                FunctionUnit3No8[] fu = new FunctionUnit3No8[3];        //出力枚数は最大3枚
                                // All three units with eight entries each are always written, each
                                // entry off unless its flag is set. This mirrors the layout
                                // LoadDailyPattern expects; e.g. OutputTerminal24 sets fu[2].no[3]
                                // to start.
                                fu[0] = new FunctionUnit3No8();
                                fu[0].no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                                if (_DailyPatternList[i].StepList[j].OutputTerminal01) {
                                    fu[0].no[0] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal02) {
                                    fu[0].no[1] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal03) {
                                    fu[0].no[2] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal04) {
                                    fu[0].no[3] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal05) {
                                    fu[0].no[4] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal06) {
                                    fu[0].no[5] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal07) {
                                    fu[0].no[6] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal08) {
                                    fu[0].no[7] = "start";
                                }
                                fu[1] = new FunctionUnit3No8();
                                fu[1].no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                                if (_DailyPatternList[i].StepList[j].OutputTerminal11) {
                                    fu[1].no[0] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal12) {
                                    fu[1].no[1] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal13) {
                                    fu[1].no[2] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal14) {
                                    fu[1].no[3] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal15) {
                                    fu[1].no[4] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal16) {
                                    fu[1].no[5] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal17) {
                                    fu[1].no[6] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal18) {
                                    fu[1].no[7] = "start";
                                }
                                fu[2] = new FunctionUnit3No8();
                                fu[2].no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                                if (_DailyPatternList[i].StepList[j].OutputTerminal21) {
                                    fu[2].no[0] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal22) {
                                    fu[2].no[1] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal23) {
                                    fu[2].no[2] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal24) {
                                    fu[2].no[3] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal25) {
                                    fu[2].no[4] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal26) {
                                    fu[2].no[5] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal27) {
                                    fu[2].no[6] = "start";
                                }
                                if (_DailyPatternList[i].StepList[j].OutputTerminal28) {
                                    fu[2].no[7] = "start";
                                }

                                //制御種類のセット
                                stepSettings[j].ctrlout = new StepCtrloutSetting();
                                // Every step gets this ctrlout block, audio steps included, so on
                                // reload each step's terminal flags are reset and reread from it.
                                stepSettings[j].ctrlout.unit = fu;

                                if (stepSettings[j].type == "audio") {
                                    //日パターンは鳴動回数のみ有効（チェックボックスは常にON）
                                    if (_DailyPatternList[i].StepList[j].PlayTime == 0) {
                                        // PlayTime 0 becomes endless, and any other value is
                                        // written as its digits, e.g. 3 becomes 3. This is the
                                        // inverse of the load mapping.
                                        stepSettings[j].end.repeatNum = "endless";
                                    } else {
                                        stepSettings[j].end.repeatNum = _DailyPatternList[i].StepList[j].PlayTime.ToString();
                                    }

                                    //音関連の設定
                                    stepSettings[j].audio = new StepAudioSetting();
                                    // sAudioType stays empty when the step type is none of the
                                    // three material types.
                                    string sAudioType = "";
                                    if (_DailyPatternList[i].StepList[j].StepType == (int)PatternStepType.MAT_CH01) {
                                        sAudioType = "chime";
                                    } else if (_DailyPatternList[i].StepList[j].StepType ==(int)PatternStepType.MAT_CH02) {
                                        sAudioType = "announce";
                                    } else if (_DailyPatternList[i].StepList[j].StepType == (int)PatternStepType.MAT_CH03) {
                                        sAudioType = "bgm";
                                    }
                                    //プレイリストを使用する or 使用しない
                                    if (_DailyPatternList[i].StepList[j].UsePlayList == (int)UsePlayListType.USE_FILE) {
                                        // File steps keep media and source: INTERNAL becomes
                                        // internal and any other folder becomes sd, while PRESET
                                        // becomes preset and anything else becomes user.
                                        stepSettings[j].audio.type = "file";                     //プレイリストを使用しない
                                        stepSettings[j].audio.file = new StepAudioFileSetting();
                                        stepSettings[j].audio.file.type = sAudioType;
                                        if (DailyPatternList[i].StepList[j].FileFolder == (int)FileFolderType.INTERNAL) {
                                            stepSettings[j].audio.file.media = "internal";
                                        } else {
                                            stepSettings[j].audio.file.media = "sd";
                                        }
                                        if (DailyPatternList[i].StepList[j].Preset == (int)PresetType.PRESET) {
                                            stepSettings[j].audio.file.src = "preset";
                                        } else {
                                            stepSettings[j].audio.file.src = "user";
                                        }
                                        stepSettings[j].audio.file.id = _DailyPatternList[i].StepList[j].PlayNo.ToString();
                                    } else {
                                        stepSettings[j].audio.type = "playlist";                 //プレイリストを使用する
                                        stepSettings[j].audio.playlist = new StepAudioPlaylistSetting();
                                        // Playlist steps only distinguish bgm from everything
                                        // else. chime, announce and an empty type are all written
                                        // as chime_announce.
                                        if (sAudioType != "bgm") { sAudioType = "chime_announce"; }
                                        stepSettings[j].audio.playlist.type = sAudioType;
                                        stepSettings[j].audio.playlist.id = _DailyPatternList[i].StepList[j].PlayNo.ToString();
                                        // NORMAL writes false and any other shuffle value writes
                                        // true. This matches the load, which only recognises the
                                        // exact string true.
                                        if (_DailyPatternList[i].StepList[j].Shuffle == (int)ShuffleType.NORMAL) {
                                            stepSettings[j].audio.playlist.shuffle = "false";
                                        } else {
                                            stepSettings[j].audio.playlist.shuffle = "true";
                                        }
                                    }
                                    // Interval, volume and channel switches are written for every
                                    // audio step, whichever source the step uses.
                                    stepSettings[j].audio.interval = new IntervalSetting();
                                    stepSettings[j].audio.interval.minute = _DailyPatternList[i].StepList[j].IntervalMin.ToString();
                                    stepSettings[j].audio.interval.second = _DailyPatternList[i].StepList[j].IntervalSec.ToString();
                                    stepSettings[j].audio.vol = _DailyPatternList[i].StepList[j].Volume.ToString();
                                    //outputチャンネルの指定
                                    stepSettings[j].audio.ch = new string[] { "off", "off" };
                                    if (_DailyPatternList[i].StepList[j].OutputAudio1ch) {
                                        stepSettings[j].audio.ch[0] = "on";
                                    }
                                    if (_DailyPatternList[i].StepList[j].OutputAudio2ch) {
                                        stepSettings[j].audio.ch[1] = "on";
                                    }
                                }
                            }
                            pd.step = stepSettings;
                        }
                        ps.pattern = pd;        //上記パターン詳細設定
                        // now is taken once before the loop, so every file written by one call
                        // carries the same saveDate, in yyyy-MM-dd HH:mm:ss form.
                        ps.saveDate = now.ToString("yyyy-MM-dd HH:mm:ss");

                        //JSONデータを文字列で作る
                        string sPtn = JsonSerializer.Serialize<PatternSetting>(ps, options);

                        //JSONを保存するファイル名
                        string file = "";
                        // The file name is pattern plus the ID padded to three digits, e.g. ID 5
                        // gives pattern005.json inside the folder emptied above.
                        if (path == null) {
                            if (ProjectFolder != null) {
                                    file = ProjectFolder + Title + "\\public\\pattern\\pattern" + _DailyPatternList[i].Id.ToString("000") + ".json";
                            }
                        } else {
                            file = path + "\\pattern\\pattern" + _DailyPatternList[i].Id.ToString("000") + ".json";
                        }

                        //暗号化状態を確認し、暗号化状態であれば暗号化して保存
                        if (EncryptState.IsEncrypted == true) {
                            // When encryption is on, the plain JSON is not written.
                            // OpenSsl.Encrypt receives the text and the path with its extension
                            // removed, e.g. ...\pattern005.
                            OpenSsl.Encrypt(sPtn, Path.ChangeExtension(file, null));
                        } else {
                            // Otherwise the JSON is written as text with a trailing line break
                            // from WriteLine, replacing any file of that name.
                            StreamWriter sw = new StreamWriter(file);
                            sw.WriteLine(sPtn);
                            sw.Close();
                        }
                    }
                }

                //インポートでなく、元から開かれていたデータの場合
                if (path == null) {
                    // Only a save into the open project marks the patterns as unchanged; writing
                    // to another path leaves ChangePtnFlg as it was.
                    ChangePtnFlg = false;
                }
            } catch (Exception eEx) {
                JkpiLog.OutputLog(LogLevel.ERROR, eEx.Message);
                JkpiLog.OutputLog(LogLevel.FATAL, eEx.StackTrace);
                // Rethrowing keeps the original stack trace and leaves the failure to the caller.
                // By then the pattern folder may already have been emptied and partly rewritten.
                throw;
            }

            return 0;
        }

        /// <summary>
        /// 日パターン名から日パターン番号を取得する
        /// </summary>
        /// <param name="name">日パターン名</param>
        /// <returns>日パターン番号</returns>
        public int GetPatternNo(string name) {
            // Linear search by name. With duplicate names, the first pattern in list order wins,
            // and no match gives -1.
            foreach (var row in _DailyPatternList) {
                if (row.Name == name) {
                    return row.Id;
                }
            }
            return -1;
        }

        /// <summary>
        /// 日パターン番号から日パターン名を取得する
        /// </summary>
        /// <param name="num">日パターン番号</param>
        /// <returns>日パターン名</returns>
        public string GetPatternName(int num) {
            // Returns the name of the first pattern with that ID, or an empty string when none
            // matches.
            foreach (var row in _DailyPatternList) {
                if (row.Id == num) {
                    return row.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// 日パターン番号から日パターンを取得する
        /// </summary>
        /// <param name="num">日パターン番号</param>
        /// <returns>日パターン</returns>
        public DailyPattern GetPattern(int num) {
            // Returns the pattern object from the list itself, or null when no pattern has that
            // ID, so callers need a null check.
            foreach (var row in _DailyPatternList) {
                if (row.Id == num) {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// 指定日パターンを削除する
        /// 主に日パターン編集ページで使用する
        /// </summary>
        /// <param name="num">PatternID</param>
        /// <returns>日パターンの削除（0 OK : -1 NG）</returns>
        public int DelPattern(int num) {
            // Returning right after Remove is needed, because changing an ObservableCollection
            // while foreach is still enumerating it throws on the next step. Only the first
            // pattern with that ID is removed and the change flag is set. An unknown ID returns -1
            // without touching the flag.
            foreach (var row in _DailyPatternList) {
                if (row.Id == num) {
                    _DailyPatternList.Remove(row);
                    ChangePtnFlg = true;
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// 指定日パターンの全ステップを取得する
        /// 主に日パターン編集ページで使用する
        /// </summary>
        /// <param name="num">PatternID</param>
        /// <returns>日パターンの全ステップ</returns>
        public ObservableCollection<PatternStep> GetAllStep(int num) {
            // Returns the StepList of the first pattern with that ID, or null when none matches.
            foreach (var row in _DailyPatternList) {
                if (row.Id == num) {
                    return row.StepList;
                }
            }
            return null;
        }

        /// <summary>
        /// 週間スケジュールを保存する
        /// </summary>
        /// <returns>処理結果(0 OK : -1 NG)</returns>
        public int SaveWeekSchedule(string? path = null) {
            // Copies the editor's week settings into the shared ProjectFileWeekSchedule and then
            // serializes that object. Because the copy happens before the write,
            // ProjectFileWeekSchedule reflects the editor even if writing fails. Errors are logged
            // and rethrown, so every call that returns gives 0.
            try {
                //一度いったんファイルに入れる形式に直す
                int iWeek;
                // Day indexes run from 0 for Sunday to 6 for Saturday, the same numbering
                // LoadWeekSchedule uses. Pattern number 0 means no pattern and is stored as none;
                // e.g. 0 gives none and 3 gives "3".
                iWeek = _WeekScheduleList.GetWeekPattern(1);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.monday = "none";
                } else {
                    ProjectFileWeekSchedule.monday = iWeek.ToString();
                }
                iWeek = _WeekScheduleList.GetWeekPattern(2);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.tuesday = "none";
                } else {
                    ProjectFileWeekSchedule.tuesday = iWeek.ToString();
                }
                iWeek = _WeekScheduleList.GetWeekPattern(3);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.wednesday = "none";
                } else {
                    ProjectFileWeekSchedule.wednesday = iWeek.ToString();
                }
                iWeek = _WeekScheduleList.GetWeekPattern(4);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.thursday = "none";
                } else {
                    ProjectFileWeekSchedule.thursday = iWeek.ToString();
                }
                iWeek = _WeekScheduleList.GetWeekPattern(5);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.friday = "none";
                } else {
                    ProjectFileWeekSchedule.friday = iWeek.ToString();
                }
                iWeek = _WeekScheduleList.GetWeekPattern(6);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.saturday = "none";
                } else {
                    ProjectFileWeekSchedule.saturday = iWeek.ToString();
                }
                // Sunday is read last even though its index is 0. The order of these calls does
                // not matter, since each day goes to its own field.
                iWeek = _WeekScheduleList.GetWeekPattern(0);
                if (iWeek == 0) {
                    ProjectFileWeekSchedule.sunday = "none";
                } else {
                    ProjectFileWeekSchedule.sunday = iWeek.ToString();
                }
                DateTime now = DateTime.Now;
                // The save time is local time in yyyy-MM-dd HH:mm:ss form.
                ProjectFileWeekSchedule.saveDate = now.ToString("yyyy-MM-dd HH:mm:ss");

                //Ctrl+Aからの絵文字日本語データを復元させるために設定
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
                };
                string sSch = JsonSerializer.Serialize<WeekScheduleSetting>(ProjectFileWeekSchedule, options);

                string file = "";
                if (path == null) {
                    if (ProjectFolder != null) {
                        // The file name matches WeekFileName. The file is placed directly in the
                        // project's public folder, or directly in the given path.
                        file = ProjectFolder + Title + "\\public\\schedule_week.json";
                    }
                } else {
                    file = path + "\\schedule_week.json";
                }

                //暗号化状態を確認し、暗号化状態であれば暗号化して保存
                if (EncryptState.IsEncrypted == true) {
                    // As with patterns, encryption receives the text and the path with .json
                    // stripped, and the plain file is not written.
                    OpenSsl.Encrypt(sSch, Path.ChangeExtension(file, null));
                } else {
                    StreamWriter sw = new StreamWriter(file);
                    sw.WriteLine(sSch);
                    sw.Close();
                }

                //エクスポートでなく、通常の保存のパス
                if (path == null) {
                    // Only a save into the open project clears ChangeWeekFlg.
                    ChangeWeekFlg = false;
                }
            } catch (Exception eEx) {
                JkpiLog.OutputLog(LogLevel.ERROR, eEx.Message);
                JkpiLog.OutputLog(LogLevel.FATAL, eEx.StackTrace);
                throw;
            }

            return 0;
        }

        /// <summary>
        /// パターンスケジュールをコントロール側にコピーする
        /// </summary>
        public int LoadWeekSchedule() {
            // Reverses SaveWeekSchedule: each weekday string in ProjectFileWeekSchedule becomes a
            // pattern number in _WeekScheduleList, with none mapped to 0. There is no try/catch. A
            // null day or a value that is neither none nor an integer therefore throws out of the
            // method midway, leaving earlier days already set. A completed call returns 0.
            int iWeek;
            string sWeek;

            //"none"はint変換でエラーになるので 
            sWeek = ProjectFileWeekSchedule.sunday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                // e.g. "12" gives pattern 12; the number is not checked against _DailyPatternList
                // here.
                iWeek = int.Parse(sWeek);
            }
            // Index 0 is Sunday, as in SaveWeekSchedule.
            _WeekScheduleList.SetWeekPattern(0, iWeek);

            sWeek = ProjectFileWeekSchedule.monday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            _WeekScheduleList.SetWeekPattern(1, iWeek);

            sWeek = ProjectFileWeekSchedule.tuesday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            _WeekScheduleList.SetWeekPattern(2, iWeek);

            sWeek = ProjectFileWeekSchedule.wednesday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            _WeekScheduleList.SetWeekPattern(3, iWeek);

            sWeek = ProjectFileWeekSchedule.thursday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            _WeekScheduleList.SetWeekPattern(4, iWeek);

            sWeek = ProjectFileWeekSchedule.friday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            _WeekScheduleList.SetWeekPattern(5, iWeek);

            sWeek = ProjectFileWeekSchedule.saturday;
            if (sWeek == "none") {
                iWeek = 0;
            } else {
                iWeek = int.Parse(sWeek);
            }
            // Saturday, index 6, is the last day set.
            _WeekScheduleList.SetWeekPattern(6, iWeek);

            return 0;
        }
    }
}
