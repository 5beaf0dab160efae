/*
 * Turns one FunctionKeySetting, whose fields arrive as strings such as "on", "endless" or numeric
 * text, into a FunctionData record. It then appends that record to either _FunctionKeyList or
 * _CtrlInputList. LoadSubFuncData first fills a set of defaults, then branches on item.type to set
 * the function and input kinds and the audio, pattern or stop parameters. For audio and ctrlout
 * entries it then reads a shared ctrlout terminal block. The type argument picks the destination
 * list and the Key value, unit is stored only for the control-input list, and ChangeKeyFlg is
 * captured on entry and written back on normal exit.
 */
using DTDR_Next.model;
using System;
using System.ComponentModel;

namespace DTDR_Next.vm
{
    internal partial class MainViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Builds and stores one record: type 0 means a function key, and any other value means a
        /// control input. num becomes the zero-padded No, and unit is kept only for control inputs.
        /// Numeric text is read with int.Parse, so a null or non-numeric string in a branch that is
        /// taken throws. The method then leaves before adding anything or restoring ChangeKeyFlg.
        /// Nested objects such as item.audio, item.stop or item.pattern must be present for the
        /// branch that reads them, or a NullReferenceException follows.
        /// </summary>
        private void LoadSubFuncData(int type, FunctionKeySetting item, int unit = 0, int num = 1)
        {
            // Snapshot of ChangeKeyFlg, written back as the last step. Whatever the property sets
            // and list additions below do to the flag, a successful load ends with the value the
            // flag had on entry.
            bool savedChangeKeyFlg = ChangeKeyFlg;

            // A fresh record on every call, so each call adds a new entry to one of the lists
            // rather than updating an existing one.
            FunctionData dat = new FunctionData();
            // Key mirrors the destination chosen at the end: 1 for the function-key list (type 0),
            // and 0 for the control-input list (any other type, including negative values).
            if (type == 0)
            {
                dat.Key = 1;
            }
            else
            {
                dat.Key = 0;

            }
            dat.Name = item.name;

            // Defaults that hold unless a branch overrides them: volume 8, a single file on
            // internal media, play number 0, and PlayTime and StopParam of 1. Kinds such as
            // "none", "ctrlout", "clear" and "timeSync" keep all of these values as they are.
            dat.Volume = 8;
            dat.UsePlaylist = (int)UsePlayListType.USE_FILE;
            dat.FileFolder = (int)FileFolderType.INTERNAL;
            dat.PlayNo = 0;

            dat.PlayTime = 1;
            dat.StopParam = 1;


            // Padded to at least three digits: 1 gives "001", 42 gives "042", 1234 stays "1234",
            // and -5 gives "-005".
            dat.No = num.ToString("000");

            // Input kind starts at none. An item.type that matches none of the branches below
            // keeps INPUT_NONE, and its Type keeps whatever a new FunctionData starts with.
            dat.InputType = (int)INPUT_SELECT.INPUT_NONE;
            // All comparisons are exact and case-sensitive, so "Audio" does not match "audio" and
            // is handled as an unknown type.
            if (item.type == "none")
            {
                dat.Type = (int)FUNC_TYPE.FUNC_NONE;
                dat.InputType = (int)INPUT_SELECT.INPUT_NONE;
            }
            else if (item.type == "audio")
            {
                // Volume text replaces the default 8. Priority is 0 only for the exact text "off",
                // and 1 for any other value, including null.
                dat.Volume = int.Parse(item.audio.vol);
                if (item.audio.priority == "off")
                {
                    dat.Priority = 0;
                }
                else
                {
                    dat.Priority = 1;
                }

                // The literal "endless" maps to PlayTime 0. Any other text must parse as an
                // integer; for example "3" gives PlayTime 3.
                if (item.audio.repeatNum == "endless")
                {
                    dat.PlayTime = 0;
                }
                else
                {
                    dat.PlayTime = int.Parse(item.audio.repeatNum);
                }

                // Channel flags are only ever switched on here, never off, and ch needs at least
                // two entries. A value other than "on" leaves the flag at its FunctionData
                // default.
                if (item.audio.ch[0] == "on")
                {
                    dat.OutputAudio1ch = true;
                }
                if (item.audio.ch[1] == "on")
                {
                    dat.OutputAudio2ch = true;
                }

                // Minute and second are parsed separately; for example "1" and "30" give
                // IntervalMin 1 and IntervalSec 30. Both must be numeric text, even when no
                // interval is wanted.
                dat.IntervalMin = int.Parse(item.audio.interval.minute);
                dat.IntervalSec = int.Parse(item.audio.interval.second);


                // Only the exact value "file" selects a single file. Every other value takes the
                // playlist path, so item.audio.playlist must then be present.
                if (item.audio.type == "file")
                {
                    dat.UsePlaylist = (int)UsePlayListType.USE_FILE;
                    // The file category sets Type and InputType together. Any category other than
                    // "chime" or "announce" becomes BGM.
                    if (item.audio.file.type == "chime")
                    {
                        dat.Type = (int)FUNC_TYPE.FUNC_CHIME;
                        dat.InputType = (int)INPUT_SELECT.INPUT_CHIME;
                    }
                    else if (item.audio.file.type == "announce")
                    {
                        dat.Type = (int)FUNC_TYPE.FUNC_ANNOUNCE;
                        dat.InputType = (int)INPUT_SELECT.INPUT_ANNOUNCE;
                    }
                    else
                    {
                        dat.Type = (int)FUNC_TYPE.FUNC_BGM;
                        dat.InputType = (int)INPUT_SELECT.INPUT_BGM;
                    }

                    // Only "internal" selects internal media; every other value selects SD.
                    if (item.audio.file.media == "internal")
                    {
                        dat.FileFolder = (int)FileFolderType.INTERNAL;
                    }
                    else
                    {
                        dat.FileFolder = (int)FileFolderType.SD;
                    }

                    // Only "preset" gives PRESET; every other source value is stored as USER.
                    if (item.audio.file.src == "preset")
                    {
                        dat.Preset = (int)PresetType.PRESET;
                    }
                    else
                    {
                        dat.Preset = (int)PresetType.USER;

                    }

                    // The file id text becomes the play number within the media and source chosen
                    // just above; for example "12" gives PlayNo 12.
                    dat.PlayNo = int.Parse(item.audio.file.id);
                }
                else
                {
                    // Playlist path. Only "chime_announce" maps to the chime kinds, and every
                    // other playlist type maps to BGM. The playlist id becomes PlayNo.
                    dat.UsePlaylist = (int)UsePlayListType.USE_LIST;

                    if (item.audio.playlist.type == "chime_announce")
                    {
                        dat.Type = (int)FUNC_TYPE.FUNC_CHIME;
                        dat.InputType = (int)INPUT_SELECT.INPUT_CHIME;
                    }
                    else
                    {
                        dat.Type = (int)FUNC_TYPE.FUNC_BGM;
                        dat.InputType = (int)INPUT_SELECT.INPUT_BGM;

                    }
                    dat.PlayNo = int.Parse(item.audio.playlist.id);

                    // Shuffle is compared with the text "true" rather than parsed as a bool, so
                    // "True" or "1" yields NORMAL.
                    if (item.audio.playlist.shuffle == "true")
                    {
                        dat.Shuffle = (int)ShuffleType.RANDOM;
                    }
                    else
                    {
                        dat.Shuffle = (int)ShuffleType.NORMAL;
                    }
                }
            }
            else if (item.type == "pattern")
            {
                // Pattern entries use the pattern id as PlayNo. The duration "continue" gives
                // PlayTime 0, and any other duration is parsed; for example "10" gives PlayTime
                // 10.
                dat.Type = (int)FUNC_TYPE.FUNC_PATTERN;
                dat.InputType = (int)INPUT_SELECT.INPUT_PATTERN;
                dat.PlayNo = int.Parse(item.pattern.id);
                if (item.pattern.duration == "continue")
                {
                    dat.PlayTime = 0;
                }
                else
                {
                    dat.PlayTime = int.Parse(item.pattern.duration);

                }

            }
            else if (item.type == "ctrlout")
            {
                // Control-output entries set only their kinds here. Their terminal states are read
                // by the shared ctrlout block further down.
                dat.Type = (int)FUNC_TYPE.FUNC_CTRL;
                dat.InputType = (int)INPUT_SELECT.INPUT_CTRL;
            }
            else if (item.type == "clear")
            {
                // Memory clear sets only the input kind. Type is not assigned on this path, so it
                // keeps the FunctionData default.
                dat.InputType = (int)INPUT_SELECT.INPUT_MEM_CLEAR;
            }
            else if (item.type == "stop")
            {
                // Stop entries all share FUNC_STOP and differ by StopType 0 to 3 and the matching
                // stop input kind. item.stop must be present.
                dat.Type = (int)FUNC_TYPE.FUNC_STOP;
                // Audio stop reuses the channel flags to mark which outputs it applies to,
                // switching each one on only for an exact "on".
                if (item.stop.type == "audio")
                {
                    dat.StopType = 0;
                    dat.InputType = (int)INPUT_SELECT.INPUT_STOP_AUDIO;
                    if (item.stop.audio.ch[0] == "on")
                    {
                        dat.OutputAudio1ch = true;
                    }
                    if (item.stop.audio.ch[1] == "on")
                    {
                        dat.OutputAudio2ch = true;
                    }
                }
                else if (item.stop.type == "pattern")
                {
                    // Pattern stop sets only StopType 1 and its input kind; no duration or id is
                    // read.
                    dat.StopType = 1;
                    dat.InputType = (int)INPUT_SELECT.INPUT_STOP_PATTERN;
                }
                else if (item.stop.type == "schedule")
                {
                    // Schedule stop: "continue" sets StopParam and PlayTime to 0. Otherwise the
                    // parsed duration is stored in both; for example "5" sets each to 5.
                    dat.StopType = 2;
                    dat.InputType = (int)INPUT_SELECT.INPUT_STOP_SCHEDULE;
                    if (item.stop.schedule.duration == "continue")
                    {
                        dat.StopParam = 0;
                        dat.PlayTime = 0;
                    }
                    else
                    {
                        dat.StopParam = int.Parse(item.stop.schedule.duration);
                        dat.PlayTime = dat.StopParam;
                    }
                    
                }
                else
                {
                    // Any stop.type other than audio, pattern or schedule lands here as the
                    // control-output stop. item.stop.ctrlout must then be present, with three
                    // units of at least eight entries each.
                    dat.StopType = 3;
                    dat.InputType = (int)INPUT_SELECT.INPUT_STOP_CTRL;
                    // Each terminal is set to 1 when its entry is exactly "on" and otherwise keeps
                    // its default. Unit u, entry n maps to the terminal whose tens digit is u and
                    // ones digit is n+1. For example, unit[0].no[0] is OutputTerminal01 and
                    // unit[2].no[7] is OutputTerminal28. The shared ctrlout block below runs only
                    // for ctrlout and audio, so these values are not overwritten.
                    if (item.stop.ctrlout.unit[0].no[0] == "on")
                    {
                        dat.OutputTerminal01 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[1] == "on")
                    {
                        dat.OutputTerminal02 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[2] == "on")
                    {
                        dat.OutputTerminal03 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[3] == "on")
                    {
                        dat.OutputTerminal04 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[4] == "on")
                    {
                        dat.OutputTerminal05 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[5] == "on")
                    {
                        dat.OutputTerminal06 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[6] == "on")
                    {
                        dat.OutputTerminal07 = 1;
                    }
                    if (item.stop.ctrlout.unit[0].no[7] == "on")
                    {
                        dat.OutputTerminal08 = 1;
                    }
                    // The second unit drives terminals 11 to 18 in the same on/other way.
                    if (item.stop.ctrlout.unit[1].no[0] == "on")
                    {
                        dat.OutputTerminal11 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[1] == "on")
                    {
                        dat.OutputTerminal12 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[2] == "on")
                    {
                        dat.OutputTerminal13 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[3] == "on")
                    {
                        dat.OutputTerminal14 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[4] == "on")
                    {
                        dat.OutputTerminal15 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[5] == "on")
                    {
                        dat.OutputTerminal16 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[6] == "on")
                    {
                        dat.OutputTerminal17 = 1;
                    }
                    if (item.stop.ctrlout.unit[1].no[7] == "on")
                    {
                        dat.OutputTerminal18 = 1;
                    }
                    // The third unit drives terminals 21 to 28.
                    if (item.stop.ctrlout.unit[2].no[0] == "on")
                    {
                        dat.OutputTerminal21 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[1] == "on")
                    {
                        dat.OutputTerminal22 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[2] == "on")
                    {
                        dat.OutputTerminal23 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[3] == "on")
                    {
                        dat.OutputTerminal24 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[4] == "on")
                    {
                        dat.OutputTerminal25 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[5] == "on")
                    {
                        dat.OutputTerminal26 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[6] == "on")
                    {
                        dat.OutputTerminal27 = 1;
                    }
                    if (item.stop.ctrlout.unit[2].no[7] == "on")
                    {
                        dat.OutputTerminal28 = 1;
                    }
                }
            }
            else if (item.type == "timeSync")
            {
                // Time sync sets only the input kind, leaving Type at its default.
                dat.InputType = (int)INPUT_SELECT.INPUT_TIME_CORRECT;
            }

            // Runs after the type branches, for ctrlout and audio entries only. For an audio entry
            // it is read in addition to the channel and file data set above.
            if (item.type == "ctrlout" || item.type == "audio")
            {
                // With no ctrlout object, every terminal is cleared to 0. With one present, each
                // of the 24 entries is mapped in turn, so unit must hold three units of at least
                // eight entries.
                if (item.ctrlout != null)
                {
                    // Each terminal uses a three-state mapping: "start" gives 1, "end" gives 2,
                    // and anything else gives 0. For example, unit[0].no[0] of "end" sets
                    // OutputTerminal01 to 2. Every terminal is assigned on this path, so no
                    // earlier value survives.
                    if (item.ctrlout.unit[0].no[0] == "start")
                    {
                        dat.OutputTerminal01 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[0] == "end")
                    {
                        dat.OutputTerminal01 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal01 = 0;
                    }
                    if (item.ctrlout.unit[0].no[1] == "start")
                    {
                        dat.OutputTerminal02 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[1] == "end")
                    {
                        dat.OutputTerminal02 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal02 = 0;
                    }
                    if (item.ctrlout.unit[0].no[2] == "start")
                    {
                        dat.OutputTerminal03 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[2] == "end")
                    {
                        dat.OutputTerminal03 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal03 = 0;
                    }
                    if (item.ctrlout.unit[0].no[3] == "start")
                    {
                        dat.OutputTerminal04 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[3] == "end")
                    {
                        dat.OutputTerminal04 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal04 = 0;
                    }
                    if (item.ctrlout.unit[0].no[4] == "start")
                    {
                        dat.OutputTerminal05 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[4] == "end")
                    {
                        dat.OutputTerminal05 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal05 = 0;
                    }
                    if (item.ctrlout.unit[0].no[5] == "start")
                    {
                        dat.OutputTerminal06 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[5] == "end")
                    {
                        dat.OutputTerminal06 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal06 = 0;
                    }
                    if (item.ctrlout.unit[0].no[6] == "start")
                    {
                        dat.OutputTerminal07 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[6] == "end")
                    {
                        dat.OutputTerminal07 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal07 = 0;
                    }
                    if (item.ctrlout.unit[0].no[7] == "start")
                    {
                        dat.OutputTerminal08 = 1;
                    }
                    else if (item.ctrlout.unit[0].no[7] == "end")
                    {
                        dat.OutputTerminal08 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal08 = 0;
                    }
                    // unit[1] fills OutputTerminal11 to 18 with the same start/end/other mapping.
                    if (item.ctrlout.unit[1].no[0] == "start")
                    {
                        dat.OutputTerminal11 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[0] == "end")
                    {
                        dat.OutputTerminal11 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal11 = 0;
                    }
                    if (item.ctrlout.unit[1].no[1] == "start")
                    {
                        dat.OutputTerminal12 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[1] == "end")
                    {
                        dat.OutputTerminal12 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal12 = 0;
                    }
                    if (item.ctrlout.unit[1].no[2] == "start")
                    {
                        dat.OutputTerminal13 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[2] == "end")
                    {
                        dat.OutputTerminal13 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal13 = 0;
                    }
                    if (item.ctrlout.unit[1].no[3] == "start")
                    {
                        dat.OutputTerminal14 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[3] == "end")
                    {
                        dat.OutputTerminal14 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal14 = 0;
                    }
                    if (item.ctrlout.unit[1].no[4] == "start")
                    {
                        dat.OutputTerminal15 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[4] == "end")
                    {
                        dat.OutputTerminal15 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal15 = 0;
                    }
                    if (item.ctrlout.unit[1].no[5] == "start")
                    {
                        dat.OutputTerminal16 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[5] == "end")
                    {
                        dat.OutputTerminal16 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal16 = 0;
                    }
                    if (item.ctrlout.unit[1].no[6] == "start")
                    {
                        dat.OutputTerminal17 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[6] == "end")
                    {
                        dat.OutputTerminal17 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal17 = 0;
                    }
                    if (item.ctrlout.unit[1].no[7] == "start")
                    {
                        dat.OutputTerminal18 = 1;
                    }
                    else if (item.ctrlout.unit[1].no[7] == "end")
                    {
                        dat.OutputTerminal18 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal18 = 0;
                    }
                    // unit[2] fills OutputTerminal21 to 28 with the same mapping.
                    if (item.ctrlout.unit[2].no[0] == "start")
                    {
                        dat.OutputTerminal21 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[0] == "end")
                    {
                        dat.OutputTerminal21 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal21 = 0;
                    }
                    if (item.ctrlout.unit[2].no[1] == "start")
                    {
                        dat.OutputTerminal22 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[1] == "end")
                    {
                        dat.OutputTerminal22 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal22 = 0;
                    }
                    if (item.ctrlout.unit[2].no[2] == "start")
                    {
                        dat.OutputTerminal23 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[2] == "end")
                    {
                        dat.OutputTerminal23 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal23 = 0;
                    }
                    if (item.ctrlout.unit[2].no[3] == "start")
                    {
                        dat.OutputTerminal24 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[3] == "end")
                    {
                        dat.OutputTerminal24 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal24 = 0;
                    }
                    if (item.ctrlout.unit[2].no[4] == "start")
                    {
                        dat.OutputTerminal25 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[4] == "end")
                    {
                        dat.OutputTerminal25 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal25 = 0;
                    }
                    if (item.ctrlout.unit[2].no[5] == "start")
                    {
                        dat.OutputTerminal26 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[5] == "end")
                    {
                        dat.OutputTerminal26 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal26 = 0;
                    }
                    if (item.ctrlout.unit[2].no[6] == "start")
                    {
                        dat.OutputTerminal27 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[6] == "end")
                    {
                        dat.OutputTerminal27 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal27 = 0;
                    }
                    if (item.ctrlout.unit[2].no[7] == "start")
                    {
                        dat.OutputTerminal28 = 1;
                    }
                    else if (item.ctrlout.unit[2].no[7] == "end")
                    {
                        dat.OutputTerminal28 = 2;
                    }
                    else
                    {
                        dat.OutputTerminal28 = 0;
                    }
                }
                else
                {
                    // With ctrlout absent, all 24 terminals are set to 0 explicitly instead of
                    // keeping their defaults.
                    dat.OutputTerminal01 = 0;
                    dat.OutputTerminal02 = 0;
                    dat.OutputTerminal03 = 0;
                    dat.OutputTerminal04 = 0;
                    dat.OutputTerminal05 = 0;
                    dat.OutputTerminal06 = 0;
                    dat.OutputTerminal07 = 0;
                    dat.OutputTerminal08 = 0;
                    dat.OutputTerminal11 = 0;
                    dat.OutputTerminal12 = 0;
                    dat.OutputTerminal13 = 0;
                    dat.OutputTerminal14 = 0;
                    dat.OutputTerminal15 = 0;
                    dat.OutputTerminal16 = 0;
                    dat.OutputTerminal17 = 0;
                    dat.OutputTerminal18 = 0;
                    dat.OutputTerminal21 = 0;
                    dat.OutputTerminal22 = 0;
                    dat.OutputTerminal23 = 0;
                    dat.OutputTerminal24 = 0;
                    dat.OutputTerminal25 = 0;
                    dat.OutputTerminal26 = 0;
                    dat.OutputTerminal27 = 0;
                    dat.OutputTerminal28 = 0;
                }
            }

            // The destination follows type again. Type 0 goes to _FunctionKeyList with Key 1.
            // Otherwise Key is 0, the unit number is stored, and the record goes to
            // _CtrlInputList. Records are appended, so calling order sets list order, and a
            // repeated num adds a second entry rather than replacing the first.
            if (type == 0)
            {
                dat.Key = 1;
                _FunctionKeyList.Add(dat);
            }
            else
            {
                dat.Key = 0;
                dat.Unit = unit;
                _CtrlInputList.Add(dat);
            }

            // Restores the flag captured on entry. This line is reached only when no parse or null
            // access above has thrown.
            ChangeKeyFlg = savedChangeKeyFlg;
        }

    }

}
