/*
 * Converts the control-input rows edited on screen into the project's function-key model, writes
 * that model to function.json, and rebuilds the on-screen lists from the model. SaveFunctionData
 * drives the save. It creates the model if it is missing, then fills it from the button list, the
 * input list or both. It then stamps the save time, serializes the model to JSON and writes it
 * either as plain text or through OpenSsl.Encrypt. SaveFuncSubInput maps each of the 48
 * _CtrlInputList rows onto one of three units of 16 ctrlin slots, so the list and the model must
 * both be sized for that before a save. LoadFunctionData goes the other way: it replaces
 * _FunctionKeyList and _CtrlInputList and refills them from ProjectFileFunctionKey through
 * LoadSubFuncData, and both a load and a save to the project folder clear ChangeKeyFlg.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using JKPILOG;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Windows;
using System.Windows.Controls;

namespace DTDR_Next.vm
{
    internal partial class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 機能選択（入力制御CHのみ）をファイルに保存する
        /// </summary>
        /// <returns></returns>
        int SaveFuncSubInput()
        {
            // 入力制御CHの場合のみ保存する
            for (int idx = 0; idx < 48; idx++)
            {
                // Each pass reads _CtrlInputList[idx] for idx 0 to 47, so the list must hold at
                // least 48 rows or the indexer throws. A fresh setting object is built per row, so
                // nothing from an earlier row carries over, and only the sub-objects created by
                // the chosen branch are filled here.
                model.FunctionKeySetting kmodel = new model.FunctionKeySetting(); // 機能選択（ファンクションキーorコントロールAorC）

                // 名前(共通)
                kmodel.name = _CtrlInputList[idx].Name;

                // Exactly one branch runs per row. Any InputType not matched by the explicit cases
                // falls into the final else and is saved as an audio entry, which is how chime,
                // announce and BGM rows get their settings.
                if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_NONE)
                {
                    // A none row still keeps the name set above but gets no type-specific block.
                    kmodel.type = "none";
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_CTRL)
                {
                    // 制御出力
                    kmodel.type                  = "ctrlout";
                    // Control-output rows carry three units matching the 拡張1 to 拡張3 groups, filled
                    // from terminals 01-08, 11-18 and 21-28 in that order.
                    kmodel.ctrlout               = new model.FunctionCtrloutSetting();
                    // The array starts with three null references; each is replaced below by a
                    // filled unit before the row is stored.
                    kmodel.ctrlout.unit          = new model.FunctionUnit3No8[3]; // x3UNIT

                    // 拡張1
                    model.FunctionUnit3No8 exp01   = new model.FunctionUnit3No8();
                    // Every terminal defaults to "off". A terminal value of 1 becomes "start", 2
                    // becomes "end", and any other value, 0 included, leaves "off". For example,
                    // OutputTerminal03 = 2 gives no[2] = "end".
                    exp01.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    if      (_CtrlInputList[idx].OutputTerminal01 == 1) {exp01.no[0] = "start";} // 起動時（オン）
                    else if (_CtrlInputList[idx].OutputTerminal01 == 2) {exp01.no[0] = "end"; }   // 終了時（オフ）
                    if      (_CtrlInputList[idx].OutputTerminal02 == 1) {exp01.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal02 == 2) {exp01.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal03 == 1) {exp01.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal03 == 2) {exp01.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal04 == 1) {exp01.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal04 == 2) {exp01.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal05 == 1) {exp01.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal05 == 2) {exp01.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal06 == 1) {exp01.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal06 == 2) {exp01.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal07 == 1) {exp01.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal07 == 2) {exp01.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal08 == 1) {exp01.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal08 == 2) {exp01.no[7] = "end"; }
                    // Unit 0 holds terminals 01-08, with slot k taken from the k-th terminal.
                    kmodel.ctrlout.unit[0] = exp01;

                    // 拡張2
                    model.FunctionUnit3No8 exp02   = new model.FunctionUnit3No8();
                    exp02.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    // Terminals 11-18 fill unit 1 with the same 1 to "start" and 2 to "end"
                    // mapping; for example, OutputTerminal14 = 1 sets no[3] to "start".
                    if      (_CtrlInputList[idx].OutputTerminal11 == 1) {exp02.no[0] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal11 == 2) {exp02.no[0] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal12 == 1) {exp02.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal12 == 2) {exp02.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal13 == 1) {exp02.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal13 == 2) {exp02.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal14 == 1) {exp02.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal14 == 2) {exp02.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal15 == 1) {exp02.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal15 == 2) {exp02.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal16 == 1) {exp02.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal16 == 2) {exp02.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal17 == 1) {exp02.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal17 == 2) {exp02.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal18 == 1) {exp02.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal18 == 2) {exp02.no[7] = "end"; }
                    // Unit 1 holds the second terminal group.
                    kmodel.ctrlout.unit[1] = exp02;

                    // 拡張3
                    model.FunctionUnit3No8 exp03   = new model.FunctionUnit3No8();
                    exp03.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    // Terminals 21-28 fill unit 2 the same way, so OutputTerminal21 lands in no[0]
                    // and OutputTerminal28 in no[7].
                    if      (_CtrlInputList[idx].OutputTerminal21 == 1) {exp03.no[0] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal21 == 2) {exp03.no[0] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal22 == 1) {exp03.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal22 == 2) {exp03.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal23 == 1) {exp03.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal23 == 2) {exp03.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal24 == 1) {exp03.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal24 == 2) {exp03.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal25 == 1) {exp03.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal25 == 2) {exp03.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal26 == 1) {exp03.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal26 == 2) {exp03.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal27 == 1) {exp03.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal27 == 2) {exp03.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal28 == 1) {exp03.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal28 == 2) {exp03.no[7] = "end"; }
                    // After this, all three units are set, so ctrlout.unit has no null entries for
                    // this row.
                    kmodel.ctrlout.unit[2] = exp03;
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_STOP_CTRL)
                {
                    // 停止[制御出力]
                    kmodel.type                  = "stop";
                    // A control-output stop nests its unit data under stop.ctrlout, not under the
                    // top-level ctrlout used by the plain control-output branch.
                    kmodel.stop                  = new model.FunctionStopSetting();
                    kmodel.stop.type             = "ctrlout";
                    kmodel.stop.ctrlout          = new model.FunctionCtrloutSetting();
                    kmodel.stop.ctrlout.unit     = new model.FunctionUnit3No8[3]; // x3UNIT
                    // 拡張1
                    model.FunctionUnit3No8 exp01   = new model.FunctionUnit3No8();
                    // Here the start/end distinction is dropped: any nonzero terminal value, 1 and
                    // 2 alike, becomes "on", and only 0 stays "off". So a terminal set to 2 on
                    // screen is saved as "on".
                    exp01.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    // "on"を配列に格納する
                    if (_CtrlInputList[idx].OutputTerminal01 != 0) { exp01.no[0] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal02 != 0) { exp01.no[1] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal03 != 0) { exp01.no[2] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal04 != 0) { exp01.no[3] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal05 != 0) { exp01.no[4] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal06 != 0) { exp01.no[5] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal07 != 0) { exp01.no[6] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal08 != 0) { exp01.no[7] = "on"; }
                    // Unit 0 of the stop holds terminals 01-08.
                    kmodel.stop.ctrlout.unit[0] = exp01;

                    // 拡張2
                    model.FunctionUnit3No8 exp02   = new model.FunctionUnit3No8();
                    exp02.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    // "on"を配列に格納する
                    if (_CtrlInputList[idx].OutputTerminal11 != 0) { exp02.no[0] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal12 != 0) { exp02.no[1] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal13 != 0) { exp02.no[2] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal14 != 0) { exp02.no[3] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal15 != 0) { exp02.no[4] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal16 != 0) { exp02.no[5] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal17 != 0) { exp02.no[6] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal18 != 0) { exp02.no[7] = "on"; }
                    // Unit 1 of the stop is stored.
                    kmodel.stop.ctrlout.unit[1] = exp02;

                    // 拡張3
                    model.FunctionUnit3No8 exp03   = new model.FunctionUnit3No8();
                    exp03.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    // "on"を配列に格納する
                    if (_CtrlInputList[idx].OutputTerminal21 != 0) { exp03.no[0] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal22 != 0) { exp03.no[1] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal23 != 0) { exp03.no[2] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal24 != 0) { exp03.no[3] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal25 != 0) { exp03.no[4] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal26 != 0) { exp03.no[5] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal27 != 0) { exp03.no[6] = "on"; }
                    if (_CtrlInputList[idx].OutputTerminal28 != 0) { exp03.no[7] = "on"; }
                    // With all three units set, the stop covers all 24 terminals.
                    kmodel.stop.ctrlout.unit[2] = exp03;
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_STOP_SCHEDULE)
                {
                    // 停止[予約]
                    kmodel.type           = "stop";
                    kmodel.stop           = new model.FunctionStopSetting();
                    // A scheduled stop uses only a duration; the terminal and audio fields of the
                    // row are not saved for it.
                    kmodel.stop.type      = "schedule";
                    kmodel.stop.schedule  = new model.FunctionStopScheduleSetting();
                    // A PlayTime of 0 means no time limit and is written as "continue". Any other
                    // value is written as its decimal text, so 5 becomes "5".
                    if(_CtrlInputList[idx].PlayTime == 0)
                    {
                        kmodel.stop.schedule.duration = "continue";
                    }
                    else
                    {
                        kmodel.stop.schedule.duration = _CtrlInputList[idx].PlayTime.ToString(); // "1"
                    }
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_PATTERN)
                {
                    // Pattern rows save only the pattern number and duration; the volume, channels
                    // and terminals of the row are not written.
                    kmodel.type              = "pattern";
                    kmodel.pattern           = new model.FunctionPatternSetting();
                    // PlayNo is written as its decimal text without any offset, so a PlayNo of 0
                    // stays "0".
                    kmodel.pattern.id        = _CtrlInputList[idx].PlayNo.ToString(); // 0～
                    // The duration follows the same rule as the scheduled stop: 0 gives
                    // "continue", and any other value gives its number as text.
                    if (_CtrlInputList[idx].PlayTime == 0)
                    {
                        kmodel.pattern.duration = "continue";
                    }
                    else
                    {
                        kmodel.pattern.duration = _CtrlInputList[idx].PlayTime.ToString(); // "1"
                    }
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_TIME_CORRECT)
                {
                    // A time-sync row has no settings beyond its type and name.
                    kmodel.type       = "timeSync";
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_STOP_AUDIO)
                {
                    // 停止[オーディオ]
                    kmodel.type       = "stop";
                    kmodel.stop       = new model.FunctionStopSetting();
                    kmodel.stop.type  = "audio";
                    kmodel.stop.audio = new model.FunctionStopAudioSetting();
                    // Both channels default to "off", and each becomes "on" only when its
                    // OutputAudio flag is true. For example, only OutputAudio2ch set gives
                    // ["off","on"].
                    kmodel.stop.audio.ch = new string[] { "off", "off" };
                    if      (_CtrlInputList[idx].OutputAudio1ch) { kmodel.stop.audio.ch[0] = "on"; }
                    if (_CtrlInputList[idx].OutputAudio2ch)      { kmodel.stop.audio.ch[1] = "on"; }
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_STOP_PATTERN)
                {
                    // 停止[パターン]
                    kmodel.type  = "stop";
                    kmodel.stop  = new model.FunctionStopSetting();
                    // A pattern stop carries no further data beneath its stop type.
                    kmodel.stop.type = "pattern";
                }
                else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_MEM_CLEAR)
                {
                    // A memory-clear row is saved with its type and name only.
                    kmodel.type = "clear";
                }
                else
                {
                    // オーディオタイプ決定
                    kmodel.type               = "audio";

                    // Audio rows get an audio block plus a control-output block; the audio block
                    // is either a file source or a playlist source.
                    kmodel.audio              = new model.FunctionAudioSetting();
                    // Only USE_FILE selects a single file; every other UsePlaylist value is saved
                    // as a playlist.
                    if (_CtrlInputList[idx].UsePlaylist == (int)UsePlayListType.USE_FILE)
                    {
                        kmodel.audio.type     = "file";

                        kmodel.audio.file     = new model.FunctionAudiofileSetting();
                        // The file type comes from InputType: INPUT_CHIME gives "chime",
                        // INPUT_ANNOUNCE gives "announce", and any other type reaching here is
                        // saved as "bgm".
                        if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_CHIME)
                        {
                            kmodel.audio.file.type    = "chime";
                        }
                        else if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE)
                        {
                            kmodel.audio.file.type    = "announce";
                        }
                        else
                        {
                            kmodel.audio.file.type    = "bgm";
                        }
                        // プリセットかユーザか
                        if (_CtrlInputList[idx].Preset == (int)PresetType.PRESET)
                        {
                            // Only PRESET gives "preset"; every other Preset value is saved as
                            // "user".
                            kmodel.audio.file.src     = "preset";
                        }
                        else
                        {
                            kmodel.audio.file.src     = "user";
                        }
                        // 本体＋SDカードか、ＳＤカードのみか
                        if (_CtrlInputList[idx].FileFolder == (int)FileFolderType.INTERNAL)
                        {
                            // Only INTERNAL gives "internal"; every other FileFolder value is
                            // saved as "sd".
                            kmodel.audio.file.media   = "internal"; // 本体＋SDカード
                        }
                        else
                        {
                            kmodel.audio.file.media   = "sd"; // SDカードのみ
                        }
                        // The file number is PlayNo as decimal text, with no offset applied.
                        kmodel.audio.file.id      = _CtrlInputList[idx].PlayNo.ToString(); // 対象番号
                    }
                    else
                    {
                        // プレイリスト
                        kmodel.audio.type              = "playlist";
                        kmodel.audio.playlist          = new model.FunctionAudioPlaylistSetting();
                        // Only INPUT_BGM gives a "bgm" playlist. Chime, announce and any other
                        // type reaching here share the "chime_announce" playlist kind.
                        if (_CtrlInputList[idx].InputType == (int)INPUT_SELECT.INPUT_BGM)
                        {
                            kmodel.audio.playlist.type = "bgm";
                        }
                        else 
                        { 
                            kmodel.audio.playlist.type = "chime_announce";
                        }
                        kmodel.audio.playlist.id = _CtrlInputList[idx].PlayNo.ToString();
                        // The shuffle flag is stored as the strings "false" and "true". Only
                        // ShuffleType.NORMAL gives "false", and every other value gives "true".
                        if (_CtrlInputList[idx].Shuffle == (int)ShuffleType.NORMAL)
                        { 
                            kmodel.audio.playlist.shuffle = "false";
                        }
                        else
                        {
                            kmodel.audio.playlist.shuffle = "true";
                        }

                        kmodel.audio.playlist.id = _CtrlInputList[idx].PlayNo.ToString(); // 対象番号
                    }
                    // Minutes and seconds are written as separate decimal strings, so an interval
                    // of 1 minute 30 seconds is saved as "1" and "30".
                    kmodel.audio.interval        = new model.IntervalSetting();
                    kmodel.audio.interval.minute = _CtrlInputList[idx].IntervalMin.ToString();
                    kmodel.audio.interval.second = _CtrlInputList[idx].IntervalSec.ToString();
                    // Volume is copied as text with no range check in this method.
                    kmodel.audio.vol             = _CtrlInputList[idx].Volume.ToString();
                    // Only a Priority of 0 gives "off"; any nonzero value gives "on".
                    if (_CtrlInputList[idx].Priority == 0)
                    {
                        kmodel.audio.priority = "off"; // 優先度	off
                    }
                    else
                    {
                        kmodel.audio.priority = "on"; // 優先度	on
                    }

                    // PlayTime is reused here as the repeat count. A value of 0 gives "endless",
                    // unlike the stop and pattern branches, which write "continue" for 0.
                    if (_CtrlInputList[idx].PlayTime == 0)
                    {
                        kmodel.audio.repeatNum = "endless"; // 繰り返し回数	0(endless)
                    }
                    else
                    {
                        kmodel.audio.repeatNum = _CtrlInputList[idx].PlayTime.ToString(); // 繰り返し回数	　等
                    }
                    // Audio output channels use the same two-slot on/off array as the audio stop.
                    kmodel.audio.ch = new string[] { "off", "off" };
                    if (_CtrlInputList[idx].OutputAudio1ch) { kmodel.audio.ch[0] = "on"; }
                    if (_CtrlInputList[idx].OutputAudio2ch) { kmodel.audio.ch[1] = "on"; }

                    // 制御出力
                    kmodel.ctrlout              = new model.FunctionCtrloutSetting();
                    // Audio rows also carry three control-output units, using the same 1 to
                    // "start" and 2 to "end" terminal mapping as the plain control-output branch.
                    kmodel.ctrlout.unit         = new model.FunctionUnit3No8[3]; // x3UNIT

                    // 拡張1
                    model.FunctionUnit3No8 exp01   = new model.FunctionUnit3No8();
                    // Terminals 01-08 fill unit 0; values other than 1 and 2 leave "off".
                    exp01.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    if      (_CtrlInputList[idx].OutputTerminal01 == 1) {exp01.no[0] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal01 == 2) {exp01.no[0] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal02 == 1) {exp01.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal02 == 2) {exp01.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal03 == 1) {exp01.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal03 == 2) {exp01.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal04 == 1) {exp01.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal04 == 2) {exp01.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal05 == 1) {exp01.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal05 == 2) {exp01.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal06 == 1) {exp01.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal06 == 2) {exp01.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal07 == 1) {exp01.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal07 == 2) {exp01.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal08 == 1) {exp01.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal08 == 2) {exp01.no[7] = "end"; }
                    kmodel.ctrlout.unit[0] = exp01;
                    // 拡張2
                    model.FunctionUnit3No8 exp02   = new model.FunctionUnit3No8();
                    // Terminals 11-18 fill unit 1.
                    exp02.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    if      (_CtrlInputList[idx].OutputTerminal11 == 1) {exp02.no[0] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal11 == 2) {exp02.no[0] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal12 == 1) {exp02.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal12 == 2) {exp02.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal13 == 1) {exp02.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal13 == 2) {exp02.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal14 == 1) {exp02.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal14 == 2) {exp02.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal15 == 1) {exp02.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal15 == 2) {exp02.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal16 == 1) {exp02.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal16 == 2) {exp02.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal17 == 1) {exp02.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal17 == 2) {exp02.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal18 == 1) {exp02.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal18 == 2) {exp02.no[7] = "end"; }
                    kmodel.ctrlout.unit[1] = exp02;
                    // 拡張3
                    model.FunctionUnit3No8 exp03   = new model.FunctionUnit3No8();
                    // Terminals 21-28 fill unit 2.
                    exp03.no = new string[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    if      (_CtrlInputList[idx].OutputTerminal21 == 1) {exp03.no[0] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal21 == 2) {exp03.no[0] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal22 == 1) {exp03.no[1] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal22 == 2) {exp03.no[1] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal23 == 1) {exp03.no[2] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal23 == 2) {exp03.no[2] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal24 == 1) {exp03.no[3] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal24 == 2) {exp03.no[3] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal25 == 1) {exp03.no[4] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal25 == 2) {exp03.no[4] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal26 == 1) {exp03.no[5] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal26 == 2) {exp03.no[5] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal27 == 1) {exp03.no[6] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal27 == 2) {exp03.no[6] = "end"; }
                    if      (_CtrlInputList[idx].OutputTerminal28 == 1) {exp03.no[7] = "start";}
                    else if (_CtrlInputList[idx].OutputTerminal28 == 2) {exp03.no[7] = "end"; }
                    kmodel.ctrlout.unit[2] = exp03;
                }

                // ファンクションのUNIT NOと機能NOを求める
                int en = idx / 16;
                // idx / 16 picks the unit and idx % 16 picks the slot. For example, idx 37 gives
                // unit 2, slot 5, and idx 15 gives unit 0, slot 15.
                int rn = idx % 16;
                // ProjectFileFunctionKey.unit must hold three units, each with at least 16 ctrlin
                // slots, or this indexing throws. Each call replaces all 48 slots, so values
                // loaded earlier do not survive here.
                ProjectFileFunctionKey.unit[en].ctrlin[rn] = kmodel;
            }

            // There is no failure return; the result is 0 in every case.
            return 0;
        }

        /// <summary>
        /// Functionファイルをpublicフォルダに保存する。
        /// </summary>
        public int SaveFunctionData(string path = null, int saveType = 0)
        {
            // With no model loaded yet, InitFunctionKeySetting is called before anything is
            // filled, so the fill steps below have a model to write into.
            if(ProjectFileFunctionKey == null)
            {
                InitFunctionKeySetting();
            }

            // buttonとinputを個別保存
            if (saveType == 0)
            {
                // A saveType of 0 refreshes both sections, buttons first and then inputs.
                this.SaveFuncSubButton();
                this.SaveFuncSubInput();
            }
            else if(saveType == 1)
            {
                // A saveType of 1 refreshes only the buttons, so the ctrlin slots keep whatever
                // the model already held.
                this.SaveFuncSubButton();
            }
            else
            {
                // Any other saveType, such as 2 or -1, refreshes only the inputs.
                this.SaveFuncSubInput();
            }

            DateTime dt = DateTime.Now;
            // The stamp uses local time as a four-digit year, zero-padded month, day, 24-hour
            // hour, minute and second. It is set before serializing, so it appears in the written
            // file.
            ProjectFileFunctionKey.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

            var options = new JsonSerializerOptions
            {
                // 日本語文字のエンコードを回避
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
            };

            // Serialization runs after the fill and the timestamp, so the JSON reflects both.
            string jsonString = JsonSerializer.Serialize(ProjectFileFunctionKey, options);
            String Json_path = "";


            // A null path means the save goes into the project's own public folder.
            if (path == null)
            {
                if (ProjectFolder != null)
                {
                    // ProjectFolder is joined to Title by plain concatenation, so it must already
                    // end with a separator. For example, "D:\\work\\" plus "Demo" gives
                    // "D:\\work\\Demo\\public\\function.json".
                    Json_path = ProjectFolder + Title + "\\public\\function.json";
                }
            }
            else
            {
                // An explicit path is treated as a folder; "\\function.json" is appended to it, so
                // the caller passes it without a trailing separator.
                Json_path = path + "\\function.json";

            }

            // EncryptState.IsEncrypted decides the output form for the whole file.
            if (EncryptState.IsEncrypted)
            {
                // Encrypted projects pass the JSON text to OpenSsl.Encrypt together with the same
                // path with its extension removed. For example, "...\\public\\function.json"
                // becomes "...\\public\\function".
                OpenSsl.Encrypt(jsonString, Path.ChangeExtension(Json_path, null));
            }
            else
            {
                // StreamWriter with only a path replaces any existing file and writes UTF-8.
                // WriteLine adds a line terminator after the JSON.
                StreamWriter writer = new StreamWriter(Json_path);
                writer.WriteLine(jsonString);
                writer.Close();
            }

            if (path == null)
            {
                // ChangeKeyFlg is cleared only for project-folder saves; writing to an explicit
                // folder leaves the unsaved-change state as it was.
                ChangeKeyFlg = false;
            }

            // The result is 0 for every save type and target.
            return 0;
        }

        /// <summary>
        /// 画面にファイルの設定を反映する
        /// </summary>
        public int LoadFunctionData()
        {
            // ファンクションボタンの設定
            this._FunctionKeyList = new System.Collections.ObjectModel.ObservableCollection<model.FunctionData>();

            // Both lists are replaced with new, empty collection instances before refilling, not
            // cleared in place.
            this._CtrlInputList = new System.Collections.ObjectModel.ObservableCollection<model.FunctionData>();

            // ProjectFileFunctionKey must already be set with units 0 to 2. Function keys are read
            // only from unit 0, each passed with kind 0, unit 0 and a fixed number of 1.
            foreach (model.FunctionKeySetting funckeymodel in ProjectFileFunctionKey.unit[0].funcKey)
            {
                this.LoadSubFuncData(0, funckeymodel, 0, 1);
            }

            // アップ/ダウンキーの設定
            int ctrlinputNo = 1;
            // Control inputs use kind 1 with a 1-based number that restarts in each unit, so the
            // first slot of unit 1 is numbered 1, not 17.
            foreach (model.FunctionKeySetting ctrlinputmodel in ProjectFileFunctionKey.unit[0].ctrlin)
            {
                this.LoadSubFuncData(1, ctrlinputmodel, 0, ctrlinputNo);
                ctrlinputNo++;
            }

            ctrlinputNo = 1;
            // アップ/ダウンキーの設定
            foreach (model.FunctionKeySetting ctrlinputmodel in ProjectFileFunctionKey.unit[1].ctrlin)
            {
                // Units are visited in the order 0, 1, 2, the same unit order SaveFuncSubInput
                // uses for idx / 16.
                this.LoadSubFuncData(1, ctrlinputmodel, 1, ctrlinputNo);
                ctrlinputNo++;
            }

            ctrlinputNo = 1;
            // アップ/ダウンキーの設定
            foreach (model.FunctionKeySetting ctrlinputmodel in ProjectFileFunctionKey.unit[2].ctrlin)
            {
                // Unit 2 holds the last 16 control inputs.
                this.LoadSubFuncData(1, ctrlinputmodel, 2, ctrlinputNo);
                ctrlinputNo++;
            }

            // The flag is cleared after every row is refilled, so the freshly loaded state counts
            // as unchanged.
            this.ChangeKeyFlg = false;

            // The result is 0 in every case.
            return 0;
        }



    }
}
