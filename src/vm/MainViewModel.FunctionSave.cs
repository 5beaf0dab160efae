/*
 * Checks the function-key and control-input settings held by the view model and turns the
 * function-key settings into text fields for the project file. SaveFuncSubButton reads the eight
 * entries of _FunctionKeyList and maps each one's enum, integer and boolean settings to strings
 * such as "off", "start", "continue" or "endless". It builds a fresh FunctionKeySetting for each
 * entry and stores it in ProjectFileFunctionKey.unit[0].funcKey. SaveInputDataCheck reads the 48
 * entries of _CtrlInputList and stops at the first entry that has no usable output. For that entry
 * it shows a modal warning owned by MainOwner and returns false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using DTDR_Next.model;
using DTDR_Next.view.page;

namespace DTDR_Next.vm
{
    /// <summary>
    /// Viewにバインドするすべての変数、メソッドを定義（MVVMのVM）
    /// </summary>
    partial class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 機能割り当て変更、プロジェクト保存機能
        /// </summary>
        /// <returns>0:正常終了</returns>
        private Int32 SaveFuncSubButton()
        {
            // Holds the setting being built for the current key; it is given a new instance on
            // every pass, so no two funcKey slots share an object.
            FunctionKeySetting tmpFunc;
            // The count is fixed at 8, so _FunctionKeyList and
            // ProjectFileFunctionKey.unit[0].funcKey must each have at least 8 entries, or the
            // indexing below throws.
            for (Int32 i = 0; i < 8; i++)
            {
                // Starting from a new object means that only the sub-settings of the chosen type
                // are filled in; all others keep whatever a new FunctionKeySetting holds.
                tmpFunc = new FunctionKeySetting();

                //機能割当名称設定
                tmpFunc.name = _FunctionKeyList[i].Name;

                //機能モード設定
                if (_FunctionKeyList[i].Type == FunctionModel.none) { tmpFunc.type = "none"; }//何もしない
                else if (_FunctionKeyList[i].Type == FunctionModel.ctrlOutput) //制御出力
                {
                    // A pure control-output key gets a ctrlout block and nothing else; the audio,
                    // stop and pattern blocks are not created on this path.
                    tmpFunc.type = "ctrlout";
                    // The ctrlout block always holds exactly 3 units of 8 terminals each, 24
                    // terminal strings in all.
                    tmpFunc.ctrlout = new FunctionCtrloutSetting();
                    //出力端子8個×3回路
                    tmpFunc.ctrlout.unit = new FunctionUnit3No8[3];
                    //1回路目
                    FunctionUnit3No8 ctrlunit01 = new FunctionUnit3No8();
                    // Every terminal starts as "off", and only the values 1 and 2 overwrite it,
                    // giving "start" and "end". A value of 0 or any other number stays "off". For
                    // example, OutputTerminal03 == 2 sets no[2] to "end".
                    ctrlunit01.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal01 == 1) { ctrlunit01.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal01 == 2) { ctrlunit01.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal02 == 1) { ctrlunit01.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal02 == 2) { ctrlunit01.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal03 == 1) { ctrlunit01.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal03 == 2) { ctrlunit01.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal04 == 1) { ctrlunit01.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal04 == 2) { ctrlunit01.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal05 == 1) { ctrlunit01.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal05 == 2) { ctrlunit01.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal06 == 1) { ctrlunit01.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal06 == 2) { ctrlunit01.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal07 == 1) { ctrlunit01.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal07 == 2) { ctrlunit01.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal08 == 1) { ctrlunit01.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal08 == 2) { ctrlunit01.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[0] = ctrlunit01;

                    //2回路目
                    FunctionUnit3No8 ctrlunit02 = new FunctionUnit3No8();
                    // The second unit reads properties OutputTerminal11 to 18. The tens digit of
                    // the property name picks the unit and the ones digit minus one picks the
                    // index, so OutputTerminal15 goes to unit[1].no[4].
                    ctrlunit02.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal11 == 1) { ctrlunit02.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal11 == 2) { ctrlunit02.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal12 == 1) { ctrlunit02.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal12 == 2) { ctrlunit02.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal13 == 1) { ctrlunit02.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal13 == 2) { ctrlunit02.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal14 == 1) { ctrlunit02.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal14 == 2) { ctrlunit02.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal15 == 1) { ctrlunit02.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal15 == 2) { ctrlunit02.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal16 == 1) { ctrlunit02.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal16 == 2) { ctrlunit02.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal17 == 1) { ctrlunit02.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal17 == 2) { ctrlunit02.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal18 == 1) { ctrlunit02.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal18 == 2) { ctrlunit02.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[1] = ctrlunit02;

                    //3回路目
                    FunctionUnit3No8 ctrlunit03 = new FunctionUnit3No8();
                    // The third unit reads OutputTerminal21 to 28 with the same mapping, so
                    // OutputTerminal28 == 1 sets unit[2].no[7] to "start".
                    ctrlunit03.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal21 == 1) { ctrlunit03.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal21 == 2) { ctrlunit03.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal22 == 1) { ctrlunit03.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal22 == 2) { ctrlunit03.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal23 == 1) { ctrlunit03.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal23 == 2) { ctrlunit03.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal24 == 1) { ctrlunit03.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal24 == 2) { ctrlunit03.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal25 == 1) { ctrlunit03.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal25 == 2) { ctrlunit03.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal26 == 1) { ctrlunit03.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal26 == 2) { ctrlunit03.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal27 == 1) { ctrlunit03.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal27 == 2) { ctrlunit03.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal28 == 1) { ctrlunit03.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal28 == 2) { ctrlunit03.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[2] = ctrlunit03;
                }
                else if (_FunctionKeyList[i].Type == FunctionModel.stopMode) //動作停止
                {
                    // A stop key carries only a stop block; the ctrlout and audio blocks are not
                    // set.
                    tmpFunc.type = "stop";
                    tmpFunc.stop = new FunctionStopSetting();
                    // The stop type is written as "schedule" no matter what the key holds; only
                    // the duration depends on the entry.
                    tmpFunc.stop.type = "schedule";
                    tmpFunc.stop.schedule = new FunctionStopScheduleSetting();
                    // A StopParam of zero means no time limit and is written as the word
                    // "continue" rather than as the number.
                    if (_FunctionKeyList[i].StopParam == 0)
                    {
                        tmpFunc.stop.schedule.duration = "continue";
                    }
                    else
                    {
                        // Any non-zero StopParam is written as its decimal text, so 30 becomes
                        // "30"; no range check is done here.
                        tmpFunc.stop.schedule.duration = _FunctionKeyList[i].StopParam.ToString();
                    }
                }
                else if (_FunctionKeyList[i].Type == FunctionModel.patternPlay) //パターン再生
                {
                    // A pattern key carries only a pattern block, which holds an id and a
                    // duration.
                    tmpFunc.type = "pattern";
                    tmpFunc.pattern = new FunctionPatternSetting();
                    // PlayNo is stored as text, so 3 becomes "3".
                    tmpFunc.pattern.id = _FunctionKeyList[i].PlayNo.ToString();
                    // PlayTime means a play duration here, unlike the audio branch below, where
                    // the same property means a repeat count.
                    if (_FunctionKeyList[i].PlayTime == 0)
                    {
                        // A zero duration becomes "continue", the same word the stop branch uses.
                        tmpFunc.pattern.duration = "continue";
                    }
                    else
                    {
                        // A non-zero PlayTime, for example 10, is written as "10".
                        tmpFunc.pattern.duration = _FunctionKeyList[i].PlayTime.ToString();
                    }
                }
                else
                {
                    // Every Type not matched above lands here, chime, announce and BGM included,
                    // so any new FunctionModel value added later would also be saved as audio.
                    tmpFunc.type = "audio";
                    // Audio keys get an audio block and, further down, a ctrlout block as well.
                    tmpFunc.audio = new FunctionAudioSetting();

                    //単一ファイルモード
                    if (_FunctionKeyList[i].UsePlaylist == (int)UsePlayListType.USE_FILE)
                    {
                        // Single-file mode is chosen only when UsePlaylist equals USE_FILE; only
                        // the file sub-block is filled, never the playlist one.
                        tmpFunc.audio.type = "file";
                        // In file mode chime and announce are kept as separate type strings, and
                        // every other type maps to "bgm".
                        tmpFunc.audio.file = new FunctionAudiofileSetting();

                        //再生モード
                        if (_FunctionKeyList[i].Type == FunctionModel.chimeMode) { tmpFunc.audio.file.type = "chime"; }
                        else if (_FunctionKeyList[i].Type == FunctionModel.announceMode) { tmpFunc.audio.file.type = "announce"; }
                        else { tmpFunc.audio.file.type = "bgm"; }


                        //フォルダ設定
                        if (_FunctionKeyList[i].FileFolder == (int)FileFolderType.INTERNAL)//内蔵メモリー
                        {
                            // Only the INTERNAL value maps to "internal".
                            tmpFunc.audio.file.media = "internal";
                        }
                        else//SDカード
                        {
                            // Any FileFolder value other than INTERNAL, including one that is out
                            // of range, is saved as "sd".
                            tmpFunc.audio.file.media = "sd";
                        }

                        //プリセット
                        if (_FunctionKeyList[i].Preset == (int)PresetType.PRESET)
                        {
                            // Only the PRESET value gives "preset".
                            tmpFunc.audio.file.src = "preset";
                        }
                        else
                        {
                            // Every other Preset value is saved as "user".
                            tmpFunc.audio.file.src = "user";
                        }

                        //ファイル番号
                        tmpFunc.audio.file.id = _FunctionKeyList[i].PlayNo.ToString();

                    }
                    else//プレイリストモード
                    {
                        // Any UsePlaylist value other than USE_FILE selects playlist mode.
                        tmpFunc.audio.type = "playlist";
                        // Unlike file mode, chime and announce share the single playlist type
                        // "chime_announce", and every other type becomes "bgm".
                        tmpFunc.audio.playlist = new FunctionAudioPlaylistSetting();
                        //再生モード（※BGM設定可能です@ZS-700D)
                        if (_FunctionKeyList[i].Type == FunctionModel.chimeMode || _FunctionKeyList[i].Type == FunctionModel.announceMode)
                        { tmpFunc.audio.playlist.type = "chime_announce"; }
                        else
                        { tmpFunc.audio.playlist.type = "bgm" ;}

                        //プレイリスト番号
                        tmpFunc.audio.playlist.id = _FunctionKeyList[i].PlayNo.ToString();
                        //ランダム
                        if (_FunctionKeyList[i].Shuffle == (int)ShuffleType.NORMAL)
                        {
                            // Only the NORMAL shuffle value gives "false"; any other value turns
                            // shuffle on.
                            tmpFunc.audio.playlist.shuffle = "false";
                        }
                        else
                        {
                            // Shuffle is stored as the text "true" or "false", not as a bool.
                            tmpFunc.audio.playlist.shuffle = "true";
                        }

                    }

                    //インターバル（分秒）
                    tmpFunc.audio.interval = new IntervalSetting();
                    // Minutes and seconds are stored as two separate strings, and no check is made
                    // here that they form a valid time.
                    tmpFunc.audio.interval.minute = _FunctionKeyList[i].IntervalMin.ToString();
                    // Seconds are written as given, so a value such as 75 is saved as "75".
                    tmpFunc.audio.interval.second = _FunctionKeyList[i].IntervalSec.ToString();
                    //音量設定
                    tmpFunc.audio.vol = _FunctionKeyList[i].Volume.ToString();
                    //割込設定
                    if (_FunctionKeyList[i].Priority == 0)
                    {
                        // A Priority of 0 gives "off"; any non-zero value, not only 1, gives "on".
                        tmpFunc.audio.priority = "off";
                    }
                    else
                    {
                        // Interrupt is saved as the text "on" or "off".
                        tmpFunc.audio.priority = "on";
                    }
                    //再生回数
                    if (_FunctionKeyList[i].PlayTime == 0)
                    {
                        // A PlayTime of 0 means an unlimited repeat count and is written as
                        // "endless".
                        tmpFunc.audio.repeatNum = "endless";
                    }
                    else
                    {
                        // A non-zero repeat count, for example 2, is written as "2".
                        tmpFunc.audio.repeatNum = _FunctionKeyList[i].PlayTime.ToString();
                    }
                    //音声出力先
                    tmpFunc.audio.ch = new String[2] { "off", "off" };
                    // The two channel flags are independent, so a key can play on one channel, on
                    // both, or on neither.
                    if (_FunctionKeyList[i].OutputAudio1ch)
                    {
                        // Index 0 of the two-element ch array stands for channel 1.
                        tmpFunc.audio.ch[0] = "on";
                    }
                    // The second flag is checked separately, not as an else, so both entries can
                    // be "on".
                    if (_FunctionKeyList[i].OutputAudio2ch)
                    {
                        // Index 1 stands for channel 2.
                        tmpFunc.audio.ch[1] = "on";
                    }
                    //音声再生時の制御出力
                    tmpFunc.ctrlout = new FunctionCtrloutSetting();
                    //出力端子8個×3回路
                    tmpFunc.ctrlout.unit = new FunctionUnit3No8[3];
                    //1回路目
                    FunctionUnit3No8 ctrlunit01 = new FunctionUnit3No8();
                    // Audio keys also save a full 3×8 control-output pattern. It uses the same
                    // terminal mapping as the control-output branch above, so a change to that
                    // mapping must be made in both places.
                    ctrlunit01.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal01 == 1) { ctrlunit01.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal01 == 2) { ctrlunit01.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal02 == 1) { ctrlunit01.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal02 == 2) { ctrlunit01.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal03 == 1) { ctrlunit01.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal03 == 2) { ctrlunit01.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal04 == 1) { ctrlunit01.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal04 == 2) { ctrlunit01.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal05 == 1) { ctrlunit01.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal05 == 2) { ctrlunit01.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal06 == 1) { ctrlunit01.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal06 == 2) { ctrlunit01.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal07 == 1) { ctrlunit01.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal07 == 2) { ctrlunit01.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal08 == 1) { ctrlunit01.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal08 == 2) { ctrlunit01.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[0] = ctrlunit01;

                    //2回路目
                    FunctionUnit3No8 ctrlunit02 = new FunctionUnit3No8();
                    // Second unit for audio keys; OutputTerminal11 to 18 map to no[0] to no[7], as
                    // above.
                    ctrlunit02.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal11 == 1) { ctrlunit02.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal11 == 2) { ctrlunit02.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal12 == 1) { ctrlunit02.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal12 == 2) { ctrlunit02.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal13 == 1) { ctrlunit02.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal13 == 2) { ctrlunit02.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal14 == 1) { ctrlunit02.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal14 == 2) { ctrlunit02.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal15 == 1) { ctrlunit02.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal15 == 2) { ctrlunit02.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal16 == 1) { ctrlunit02.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal16 == 2) { ctrlunit02.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal17 == 1) { ctrlunit02.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal17 == 2) { ctrlunit02.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal18 == 1) { ctrlunit02.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal18 == 2) { ctrlunit02.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[1] = ctrlunit02;

                    //3回路目
                    FunctionUnit3No8 ctrlunit03 = new FunctionUnit3No8();
                    // Third unit for audio keys; OutputTerminal21 to 28 map to no[0] to no[7], as
                    // above.
                    ctrlunit03.no = new String[] { "off", "off", "off", "off", "off", "off", "off", "off" };
                    //1ch
                    if (_FunctionKeyList[i].OutputTerminal21 == 1) { ctrlunit03.no[0] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal21 == 2) { ctrlunit03.no[0] = "end"; }
                    //2ch
                    if (_FunctionKeyList[i].OutputTerminal22 == 1) { ctrlunit03.no[1] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal22 == 2) { ctrlunit03.no[1] = "end"; }
                    //3ch
                    if (_FunctionKeyList[i].OutputTerminal23 == 1) { ctrlunit03.no[2] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal23 == 2) { ctrlunit03.no[2] = "end"; }
                    //4ch
                    if (_FunctionKeyList[i].OutputTerminal24 == 1) { ctrlunit03.no[3] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal24 == 2) { ctrlunit03.no[3] = "end"; }
                    //5ch
                    if (_FunctionKeyList[i].OutputTerminal25 == 1) { ctrlunit03.no[4] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal25 == 2) { ctrlunit03.no[4] = "end"; }
                    //6ch
                    if (_FunctionKeyList[i].OutputTerminal26 == 1) { ctrlunit03.no[5] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal26 == 2) { ctrlunit03.no[5] = "end"; }
                    //7ch
                    if (_FunctionKeyList[i].OutputTerminal27 == 1) { ctrlunit03.no[6] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal27 == 2) { ctrlunit03.no[6] = "end"; }
                    //8ch
                    if (_FunctionKeyList[i].OutputTerminal28 == 1) { ctrlunit03.no[7] = "start"; }
                    else if (_FunctionKeyList[i].OutputTerminal28 == 2) { ctrlunit03.no[7] = "end"; }

                    //出力端子8個登録
                    tmpFunc.ctrlout.unit[2] = ctrlunit03;
                }
                // Only unit[0] of the project file is written, and the key at slot i is replaced
                // by the new object, so settings that were saved earlier in that slot are not
                // merged.
                ProjectFileFunctionKey.unit[0].funcKey[i] = tmpFunc;
            }

            // Always returns 0; the only way out other than this is an exception from the
            // indexing.
            return 0;
        }
        /// <summary>
        /// 制御入力保存条件検査
        /// </summary>
        /// <returns>T:OK F:NG</returns>
        private Boolean SaveInputDataCheck()
        {
            // A new window is made for each failed check; at most one is shown per call, because
            // the method returns right after showing it.
            MessageWindow msgWindow;

            // The 48 control-input entries are checked in index order, so the warning always
            // concerns the lowest-numbered entry that fails.
            for (Int32 i = 0; i < 48; i++)
            {
                //制御入力内容が「制御出力」で出力が全てのチェックがない場合
                if (_CtrlInputList[i].InputType == (int)INPUT_SELECT.INPUT_CTRL &&
                    _CtrlInputList[i].OutputTerminal01 == 0 && _CtrlInputList[i].OutputTerminal02 == 0 &&
                    _CtrlInputList[i].OutputTerminal03 == 0 && _CtrlInputList[i].OutputTerminal04 == 0 &&
                    _CtrlInputList[i].OutputTerminal05 == 0 && _CtrlInputList[i].OutputTerminal06 == 0 &&
                    _CtrlInputList[i].OutputTerminal07 == 0 && _CtrlInputList[i].OutputTerminal08 == 0 &&
                    _CtrlInputList[i].OutputTerminal11 == 0 && _CtrlInputList[i].OutputTerminal12 == 0 &&
                    _CtrlInputList[i].OutputTerminal13 == 0 && _CtrlInputList[i].OutputTerminal14 == 0 &&
                    _CtrlInputList[i].OutputTerminal15 == 0 && _CtrlInputList[i].OutputTerminal16 == 0 &&
                    _CtrlInputList[i].OutputTerminal17 == 0 && _CtrlInputList[i].OutputTerminal18 == 0 &&
                    _CtrlInputList[i].OutputTerminal21 == 0 && _CtrlInputList[i].OutputTerminal22 == 0 &&
                    _CtrlInputList[i].OutputTerminal23 == 0 && _CtrlInputList[i].OutputTerminal24 == 0 &&
                    _CtrlInputList[i].OutputTerminal25 == 0 && _CtrlInputList[i].OutputTerminal26 == 0 &&
                    _CtrlInputList[i].OutputTerminal27 == 0 && _CtrlInputList[i].OutputTerminal28 == 0)
                {
                    // The first rule fails only when the input type is control output and all 24
                    // terminal values are exactly 0. Any non-zero terminal value, even one other
                    // than 1 or 2, lets the entry pass.
                    msgWindow = new MessageWindow("警告", "制御出力で有効な出力が存在しません。", (int)MESSAGE_BOX_TYPE.OK);
                    // Setting the owner ties the warning to the main window.
                    msgWindow.Owner = MainOwner;
                    // ShowDialog blocks until the user closes the window; its result is ignored
                    // because the window is made with only an OK button.
                    msgWindow.ShowDialog();

                    // Returning here skips the checks for every later entry.
                    return false;
                }
                //制御入力内容アナウンス、BGM、チャイム出力の場合、ともにOffであれば
                else if ((_CtrlInputList[i].InputType == (int)INPUT_SELECT.INPUT_CHIME ||
                         _CtrlInputList[i].InputType == (int)INPUT_SELECT.INPUT_ANNOUNCE ||
                         _CtrlInputList[i].InputType == (int)INPUT_SELECT.INPUT_BGM) &&
                         (!_CtrlInputList[i].OutputAudio1ch &&
                         !_CtrlInputList[i].OutputAudio2ch))
                {
                    // The second rule fails when the input plays chime, announce or BGM and both
                    // audio channels are off. Inputs of other types are never checked for audio
                    // channels.
                    msgWindow = new MessageWindow("警告", "チャイム、アナウンス、またはBGMで\n有効な音声出力が存在しません。", (int)MESSAGE_BOX_TYPE.OK);
                    // Owned by the main window, like the first warning.
                    msgWindow.Owner = MainOwner;
                    // Modal, so the check does not go on until the warning is closed.
                    msgWindow.ShowDialog();
                    // Like the first rule, this stops at the first failing entry.
                    return false;
                }
            }

            // True is returned only after all 48 entries pass both rules.
            return true;
        }
        
    }
}
