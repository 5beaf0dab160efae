/*
 * Moves settings between the view model's live state and the project's files, in both directions.
 * SystemData, the unit list and the two playlist collections are the live state. The file models
 * are ProjectManagement, ProjectFileSystem, ProjectFilePlaylistBgm and ProjectFilePlaylistChime.
 * Each save method copies live values into one file model, turning flags and integer codes into
 * string tokens such as "on"/"off". It then writes the model as XML or JSON, to the project's
 * public folder or a folder the caller gives, encrypting through OpenSsl when EncryptState says
 * so. The load methods read file models that must already be filled, parse them back, and rebuild
 * each playlist collection with blank placeholders for missing ids. Change flags are cleared after
 * loads and after most saves to the project's own location.
 */
using JKPILOG;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DTDR_Next.utl;
using System.Text.Json;

namespace DTDR_Next.vm
{
    partial class MainViewModel : INotifyPropertyChanged
    {
        // プロジェクト管理ファイル保存
        public void SaveXml()
        {
            try
            {
                // The unit array is rebuilt from scratch on every save, sized to the current unit
                // count, so units removed in the UI no longer appear in the file.
                int cnt = UnitContViewModel.Instance.UnitList.Count;
                ProjectManagement.Unit = new DTDR_Next.model.UnitInfo[cnt];
                int i = 0;
                // The index i follows the foreach position, so the units are written in the order
                // UnitList holds them.
                foreach (model.UnitControlModel data in UnitContViewModel.Instance.UnitList)
                {
                    ProjectManagement.Unit[i] = new model.UnitInfo();
                    ProjectManagement.Unit[i].Name = data.Name;
                    ProjectManagement.Unit[i].IpAddr1 = data.IpAddr1;
                    ProjectManagement.Unit[i].IpAddr2 = data.IpAddr2;
                    ProjectManagement.Unit[i].IpAddr3 = data.IpAddr3;
                    ProjectManagement.Unit[i].IpAddr4 = data.IpAddr4;
                    // An extension address is written only when its use flag is exactly the string
                    // "on". Any other value, including null, stores an empty string, so the file
                    // never records an address for an unused extension.
                    if (data.ExtUse1 == "on")
                    {
                        ProjectManagement.Unit[i].Ext1Addr = data.ExtUnit1;
                    }
                    else
                    {
                        ProjectManagement.Unit[i].Ext1Addr = "";
                    }
                    if (data.ExtUse2 == "on")
                    {
                        ProjectManagement.Unit[i].Ext2Addr = data.ExtUnit2;
                    }
                    else
                    {
                        ProjectManagement.Unit[i].Ext2Addr = "";
                    }
                    // Mode and UserType are stored by their ToString() text, so the file holds
                    // whatever names or numbers those values print as.
                    ProjectManagement.Unit[i].Mode = data.Mode.ToString();
                    ProjectManagement.Unit[i].User = data.UserType.ToString();
                    // A null password is replaced on the unit model itself, not just in the
                    // output, so after a save the live unit holds "" instead of null.
                    // AesPass.Encrypt then always gets a string.
                    if (data.Pass == null) { data.Pass = ""; }
                    // Only the encrypted form of the password goes into UnitInfo. The plain text
                    // stays in the unit model.
                    string pass = AesPass.Encrypt(data.Pass);
                    ProjectManagement.Unit[i].Password = pass;
                    i++;
                }
                // Each audio output channel flag becomes "on" or "off". SaveSystemSetting writes
                // the same two flags again into the system JSON as its output defaults.
                if (SystemData.AudioOut1ch)
                {
                    ProjectManagement.Audio.ch1 = "on";
                }
                else
                {
                    ProjectManagement.Audio.ch1 = "off";
                }
                if (SystemData.AudioOut2ch)
                {
                    ProjectManagement.Audio.ch2 = "on";
                }
                else
                {
                    ProjectManagement.Audio.ch2 = "off";
                }
                // Copies the eight control output states of each of the three units (main, sub 1,
                // sub 2) into the existing No arrays. CtrlOutput.Unit must already hold three
                // entries, each with at least eight slots, because they are indexed here, not
                // created.
                for (int j = 0; j < 8; j++)
                {
                    if (!SystemData.CtrlState[j])
                    {
                        ProjectManagement.CtrlOutput.Unit[0].No[j] = "off";
                    }
                    else
                    {
                        ProjectManagement.CtrlOutput.Unit[0].No[j] = "on";
                    }
                    if (!SystemData.CtrlStateSub1[j])
                    {
                        ProjectManagement.CtrlOutput.Unit[1].No[j] = "off";
                    }
                    else
                    {
                        ProjectManagement.CtrlOutput.Unit[1].No[j] = "on";
                    }
                    if (!SystemData.CtrlStateSub2[j])
                    {
                        ProjectManagement.CtrlOutput.Unit[2].No[j] = "off";
                    }
                    else
                    {
                        ProjectManagement.CtrlOutput.Unit[2].No[j] = "on";
                    }
                }
                // The name is plain concatenation, so ProjectFolder must end with a path
                // separator. For example, ProjectFolder "P\\" and Title "Demo" give "P\\Demo.xml".
                string fileName = ProjectFolder + Title + ".xml";
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DTDR_Next.model.ProjectManage));
                // The false argument overwrites any existing file instead of appending. The
                // encoding is UTF-8, so non-ASCII unit names are kept.
                StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8);
                serializer.Serialize(sw, ProjectManagement);
                sw.Close();
                // The flag is cleared only after Close has run, so a failure anywhere above leaves
                // the project marked as changed.
                ChangeProjFlg = false;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers of SaveXml get no signal that the
                // save failed.
                JkpiLog.OutputLog(LogLevel.Error, e.Message);
                JkpiLog.OutputLog(LogLevel.Fatal, e.StackTrace);
            }
        }
        // システム関連ファイル保存
        public int SaveSystemSetting(string path = null)
        {
            try
            {

                // Any Priority value other than FIRST or LAST is stored as "memory".
                // LoadSystemSetting maps "memory", and any other unknown token, back to MEMORY.
                if (SystemData.Priority == (int)model.SystemData.PRIO_TYPE.FIRST)
                {
                    ProjectFileSystem.ctrl.input.priority = "first";
                }
                else if (SystemData.Priority == (int)model.SystemData.PRIO_TYPE.LAST)
                {
                    ProjectFileSystem.ctrl.input.priority = "last";
                }
                else
                {
                    ProjectFileSystem.ctrl.input.priority = "memory";
                }
                // Any trigger value other than PULSE is written as "level".
                if (SystemData.Trigger == (int)model.SystemData.TRIGGER_TYPE.PULSE)
                {
                    ProjectFileSystem.ctrl.input.trigger = "pulse";
                }
                else
                {
                    ProjectFileSystem.ctrl.input.trigger = "level";
                }
                // AmpWait is written as decimal text, and LoadSystemSetting reads it back with
                // int.Parse.
                ProjectFileSystem.ctrl.ampOutput.waitAudioTime = SystemData.AmpWait.ToString();
                // Only zero means "off". Any nonzero BlankInterval is written as "on" and loads
                // back as 1, so values such as 2 do not survive a save and load.
                if (SystemData.BlankInterval == 0)
                {
                    ProjectFileSystem.ctrl.ampOutput.intervalOutput = "off";
                }
                else
                {
                    ProjectFileSystem.ctrl.ampOutput.intervalOutput = "on";
                }
                // The eight control output names of the three units are copied straight across.
                // The name and @default arrays of unit[0] to unit[2] must already exist with at
                // least eight slots.
                for (int i = 0; i < 8; i++)
                {
                    ProjectFileSystem.ctrl.output.unit[0].name[i] = SystemData.CtrlName[i];
                    ProjectFileSystem.ctrl.output.unit[1].name[i] = SystemData.CtrlNameSub1[i];
                    ProjectFileSystem.ctrl.output.unit[2].name[i] = SystemData.CtrlNameSub2[i];
                }
                // Writes the same control output states that SaveXml writes, this time as the
                // system file's default output states.
                for (int i = 0; i < 8; i++)
                {
                    if (!SystemData.CtrlState[i])
                    {
                        ProjectFileSystem.ctrl.output.unit[0].@default[i] = "off";
                    }
                    else
                    {
                        ProjectFileSystem.ctrl.output.unit[0].@default[i] = "on";
                    }
                    if (!SystemData.CtrlStateSub1[i])
                    {
                        ProjectFileSystem.ctrl.output.unit[1].@default[i] = "off";
                    }
                    else
                    {
                        ProjectFileSystem.ctrl.output.unit[1].@default[i] = "on";
                    }
                    if (!SystemData.CtrlStateSub2[i])
                    {
                        ProjectFileSystem.ctrl.output.unit[2].@default[i] = "off";
                    }
                    else
                    {
                        ProjectFileSystem.ctrl.output.unit[2].@default[i] = "on";
                    }
                }
                // The time after audio is kept as separate minute and second strings, which
                // LoadSystemSetting parses back one at a time.
                ProjectFileSystem.ctrl.output.afterAudioTime.minute = SystemData.AfterSyncMin.ToString();
                ProjectFileSystem.ctrl.output.afterAudioTime.second = SystemData.AfterSyncSec.ToString();
                ProjectFileSystem.audio.input.vol = SystemData.AudioLv.ToString();
                // The external input output array may be missing, for example after reading a file
                // without it, so two slots are created before indexing [0] and [1].
                if (ProjectFileSystem.audio.input.output == null)
                {
                    ProjectFileSystem.audio.input.output = new string[2];
                }
                if (SystemData.ExtAudioOutCh1)
                {
                    ProjectFileSystem.audio.input.output[0] = "on";
                }
                else
                {
                    ProjectFileSystem.audio.input.output[0] = "off";
                }
                if (SystemData.ExtAudioOutCh2)
                {
                    ProjectFileSystem.audio.input.output[1] = "on";
                }
                else
                {
                    ProjectFileSystem.audio.input.output[1] = "off";
                }
                // Only AudioPriorty 1 selects "extAudio". Every other value is stored as "file"
                // and loads back as 0.
                if (SystemData.AudioPriorty == 1)
                {
                    ProjectFileSystem.audio.output.priority = "extAudio";
                }
                else
                {
                    ProjectFileSystem.audio.output.priority = "file";
                }
                ProjectFileSystem.audio.output.fadeTime = SystemData.FadeTime.ToString();
                // MixLv is stored times ten, and LoadSystemSetting divides by ten with integer
                // division. For example, MixLv 5 is written as "50", and a file value of "55"
                // loads as 5.
                ProjectFileSystem.audio.output.mixLevel = (SystemData.MixLv * 10).ToString();
                if (SystemData.AudioOut1ch)
                {
                    ProjectFileSystem.audio.output.@default[0] = "on";
                }
                else
                {
                    ProjectFileSystem.audio.output.@default[0] = "off";
                }
                if (SystemData.AudioOut2ch)
                {
                    ProjectFileSystem.audio.output.@default[1] = "on";
                }
                else
                {
                    ProjectFileSystem.audio.output.@default[1] = "off";
                }
                // The code order here is not the numeric order: 2 is "off", 1 is "on", and every
                // other value, including 0, is "continue". Loading reverses this as off=2, on=1,
                // anything else=0.
                if (SystemData.AutoStart == 2)
                {
                    ProjectFileSystem.basic.autoScheduleStart = "off";
                }
                else if (SystemData.AutoStart == 1)
                {
                    ProjectFileSystem.basic.autoScheduleStart = "on";
                }
                else
                {
                    ProjectFileSystem.basic.autoScheduleStart = "continue";
                }
                ProjectFileSystem.basic.display.brightness = SystemData.Bright.ToString();
                // Lighting mode 0 is "event". Any other value is "on" and loads back as 1.
                if (SystemData.LightMode == 0)
                {
                    ProjectFileSystem.basic.display.lighting.mode = "event";
                }
                else
                {
                    ProjectFileSystem.basic.display.lighting.mode = "on";
                }
                ProjectFileSystem.basic.display.lighting.time = SystemData.LightOutTime.ToString();
                // Zero means backup "off". Any nonzero value becomes "on" and loads back as 1.
                if (SystemData.Backup == 0)
                {
                    ProjectFileSystem.basic.autoBackup = "off";
                }
                else
                {
                    ProjectFileSystem.basic.autoBackup = "on";
                }
                // Time sync codes are 1=master, 2=ctrlin and 3=ntp. Every other value, including
                // 0, is "off". The NTP server and interval below are written whichever mode is
                // chosen.
                if (SystemData.CorrectType == 1)
                {
                    ProjectFileSystem.basic.timeSync = "master";
                }
                else if(SystemData.CorrectType == 2)
                {
                    ProjectFileSystem.basic.timeSync = "ctrlin";
                }
                else if (SystemData.CorrectType == 3)
                {
                    ProjectFileSystem.basic.timeSync = "ntp";
                }
                else
                {
                    ProjectFileSystem.basic.timeSync = "off";
                }
                ProjectFileSystem.basic.ntp.serverIp = SystemData.NtpAddr;
                ProjectFileSystem.basic.ntp.syncInterval = SystemData.NtpSyncTime.ToString();

                // The save time is local time in a fixed 24-hour format, for example "2000-01-31
                // 13:05:09".
                DateTime dt = DateTime.Now;
                ProjectFileSystem.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(
                    System.Text.Unicode.UnicodeRanges.All)
                };
                string json = JsonSerializer.Serialize(ProjectFileSystem, options);
                string localFilePath = "";
                // With no path given, the file goes under the project's public folder. If
                // ProjectFolder is also null, the path stays empty, and the plain write below
                // fails because StreamWriter rejects an empty path. That error is logged and
                // rethrown. A given path gets "\\system.json" appended to it.
                if (path == null)
                {
                    if (ProjectFolder != null)
                    {
                        localFilePath = ProjectFolder + Title + "\\public\\" + "system.json";
                    }

                }
                else
                {
                    localFilePath = path + "\\system.json";
                }

                // When encryption is on, the JSON text is handed to OpenSsl.Encrypt instead of
                // being written. The target path has its extension stripped, for example
                // "...\\public\\system.json" becomes "...\\public\\system".
                if (EncryptState.IsEncrypted)
                {
                    OpenSsl.Encrypt(json, Path.ChangeExtension(localFilePath, null));
                }
                else
                {
                    // This StreamWriter constructor overwrites the file and uses UTF-8 without a
                    // byte order mark. WriteLine adds a trailing newline after the JSON.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(localFilePath);
                    sw.WriteLine(json);
                    sw.Close();
                }

                // The change flags are cleared only when saving to the project's own location. An
                // export to a caller-chosen folder leaves the project still marked as changed.
                if (path == null)
                {
                    ChangeProjFlg = false;
                    ChangeSysFlg = false;
                }
            }
            catch (Exception e)
            {
                JkpiLog.OutputLog(LogLevel.Error, e.Message);
                JkpiLog.OutputLog(LogLevel.Fatal, e.StackTrace);
                // Unlike SaveXml, this method rethrows after logging, so callers see the failure.
                // The return value is 0 whenever the method returns at all.
                throw;
            }

            return 0;
        }
        // プレイリスト関連ファイル保存 BGM
        public int SavePlaylistBgm(string path = null)
        {
            try
            {
                // The output array is sized by counting down from 999. Each pattern that has an
                // empty name and no steps (null or empty list) is left out, because only those are
                // skipped when writing.
                int tmpCount = 999;

                int playListCount;
                // The BGM file model is initialised here before the count and the copy below fill
                // it.
                InitPlaylistSettingBgm();
                foreach (model.PlaylistPattern playlistPattern in _PlaylistPatternListBgm)
                {
                    if (playlistPattern.Name == "")
                    {
                        if(playlistPattern.StepList == null)
                        {
                            tmpCount--;
                        }
                        else if (playlistPattern.StepList.Count == 0)
                        {
                            tmpCount--;
                        }
                    }
                }
                // The written count is the number of patterns minus the skipped ones, so the array
                // fits exactly when the collection holds 999 patterns. With fewer, the trailing
                // slots stay null and are serialised as null entries, which LoadPlaylist skips.
                model.PlaylistDetailSetting[] playlistWrite = new model.PlaylistDetailSetting[tmpCount];
                playListCount = 0;
                // A pattern with no steps is written only if it has a name, and then only its id,
                // name and volume. A pattern with steps is always written, even when its name is
                // empty.
                foreach (model.PlaylistPattern playlistPattern in _PlaylistPatternListBgm)
                {
                    if(playlistPattern.StepList == null)
                    {
                        if (playlistPattern.Name != "")
                        {
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            playListCount++;
                        }
                    }
                    else if (playlistPattern.StepList.Count == 0)
                    {
                        if (playlistPattern.Name != "")
                        {
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            playListCount++;
                        }
                    }
                    else
                    {
                        {
                            // プレイリスト詳細
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            int cnt = playlistPattern.StepList.Count;
                            if (0 < cnt)
                            {
                                // Steps are written in collection order. Their own ids are the
                                // sound source ids, not step numbers, and LoadPlaylist renumbers
                                // the steps from 1 on read.
                                model.PlaylistStepSetting[] step = new model.PlaylistStepSetting[cnt];
                                for (int j = 0; j < cnt; j++)
                                {
                                    step[j] = new model.PlaylistStepSetting();
                                    // Every BGM step is tagged "bgm". LoadPlaylist ignores this
                                    // tag for BGM and always uses type 0.
                                    step[j].type = "bgm";
                                    // Only FileFolderType.INTERNAL maps to "internal". Every other
                                    // folder value is written as "sd".
                                    if (playlistPattern.StepList[j].SrcFolder == (int)FileFolderType.INTERNAL)
                                    {
                                        step[j].media = "internal";
                                    }
                                    else
                                    {
                                        step[j].media = "sd";
                                    }
                                    // Only PresetType.PRESET maps to "preset". Every other value
                                    // is written as "user".
                                    if (playlistPattern.StepList[j].Preset == (int)PresetType.PRESET)
                                    {
                                        step[j].src = "preset";
                                    }
                                    else
                                    {
                                        step[j].src = "user";
                                    }
                                    step[j].id = playlistPattern.StepList[j].Id.ToString();
                                    step[j].volume = playlistPattern.StepList[j].Volume.ToString();
                                    // The blank time after each step is kept as minute, second and
                                    // millisecond strings, each parsed back with int.Parse on
                                    // load.
                                    step[j].blank = new model.BlankSetting();
                                    step[j].blank.minute = playlistPattern.StepList[j].BlankMin.ToString();
                                    step[j].blank.second = playlistPattern.StepList[j].BlankSec.ToString();
                                    step[j].blank.milisec = playlistPattern.StepList[j].BlankMS.ToString();
                                }
                                playlistWrite[playListCount].step = step;
                                playListCount++;
                            }
                        }
                    }
                }
                // If no pattern qualified, the playlist array already in the file model is left as
                // it was instead of being replaced by an all-null array.
                if (playListCount != 0)
                {
                    ProjectFilePlaylistBgm.playlist = playlistWrite;
                }
                DateTime dt = DateTime.Now;
                ProjectFilePlaylistBgm.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(
                    System.Text.Unicode.UnicodeRanges.All)
                };
                // The same Unicode-preserving encoder as the system file is used, so playlist
                // names keep their characters.
                string json = JsonSerializer.Serialize(ProjectFilePlaylistBgm, options);
                string localFilePath = "";
                // The path rules match SaveSystemSetting: the project public folder when no path
                // is given, otherwise the given folder, with the file name playlist_bgm.json.
                if (path == null)
                {
                    if (ProjectFolder != null)
                    {
                        localFilePath = ProjectFolder + Title + "\\public\\" + "playlist_bgm.json";
                    }

                }
                else
                {
                    localFilePath = path + "\\playlist_bgm.json";
                }

                if (EncryptState.IsEncrypted)
                {
                    OpenSsl.Encrypt(json, Path.ChangeExtension(localFilePath, null));
                }
                else
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(localFilePath);
                    sw.WriteLine(json);
                    sw.Close();
                }

                // The playlist change flag is cleared only for a save to the project's own
                // location.
                if (path == null)
                {
                    ChangePlistFlg = false;
                }
            }
            catch (Exception e)
            {
                JkpiLog.OutputLog(LogLevel.Error, e.Message);
                JkpiLog.OutputLog(LogLevel.Fatal, e.StackTrace);
                throw;
            }

            return 0;
        }

        // プレイリスト関連ファイル保存 chime
        public int SavePlaylistChime(string path = null)
        {
            try
            {
                // The sizing works the same way as in SavePlaylistBgm: start at 999 and subtract
                // each unnamed pattern that has no steps.
                int tmpCount = 999;

                int playListCount;
                InitPlaylistSettingChime();
                foreach (model.PlaylistPattern playlistPattern in _PlaylistPatternListChime)
                {
                    if (playlistPattern.Name == "")
                    {
                        if(playlistPattern.StepList == null)
                        {
                            tmpCount--;
                        }
                        else if (playlistPattern.StepList.Count == 0)
                        {
                            tmpCount--;
                        }
                    }
                }
                // The write pass below uses the same rules as the BGM save, so the array fits
                // exactly when the chime collection holds 999 patterns.
                model.PlaylistDetailSetting[] playlistWrite = new model.PlaylistDetailSetting[tmpCount];
                playListCount = 0;
                foreach (model.PlaylistPattern playlistPattern in _PlaylistPatternListChime)
                {
                    if(playlistPattern.StepList == null)
                    {
                        if (playlistPattern.Name != "")
                        {
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            playListCount++;
                        }
                    }
                    else if (playlistPattern.StepList.Count == 0)
                    {
                        if (playlistPattern.Name != "")
                        {
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            playListCount++;
                        }
                    }
                    else
                    {
                        {
                            // プレイリスト詳細
                            playlistWrite[playListCount] = new model.PlaylistDetailSetting();
                            playlistWrite[playListCount].id = playlistPattern.Id.ToString();
                            playlistWrite[playListCount].name = playlistPattern.Name;
                            playlistWrite[playListCount].volume = playlistPattern.Volume.ToString();
                            int cnt = playlistPattern.StepList.Count;
                            if (0 < cnt)
                            {
                                model.PlaylistStepSetting[] step = new model.PlaylistStepSetting[cnt];
                                for (int j = 0; j < cnt; j++)
                                {
                                    step[j] = new model.PlaylistStepSetting();
                                    // Step type 1 is written as "chime". Any other type is written
                                    // as "announce", which LoadPlaylist reads back as 2.
                                    if (playlistPattern.StepList[j].Type == 1)
                                    {
                                        step[j].type = "chime";
                                    }
                                    else
                                    {
                                        step[j].type = "announce";
                                    }
                                    if (playlistPattern.StepList[j].SrcFolder == (int)FileFolderType.INTERNAL)
                                    {
                                        step[j].media = "internal";
                                    }
                                    else
                                    {
                                        step[j].media = "sd";
                                    }
                                    if (playlistPattern.StepList[j].Preset == (int)PresetType.PRESET)
                                    {
                                        step[j].src = "preset";
                                    }
                                    else
                                    {
                                        step[j].src = "user";
                                    }
                                    step[j].id = playlistPattern.StepList[j].Id.ToString();
                                    step[j].volume = playlistPattern.StepList[j].Volume.ToString();
                                    step[j].blank = new model.BlankSetting();
                                    step[j].blank.minute = playlistPattern.StepList[j].BlankMin.ToString();
                                    step[j].blank.second = playlistPattern.StepList[j].BlankSec.ToString();
                                    step[j].blank.milisec = playlistPattern.StepList[j].BlankMS.ToString();
                                }
                                playlistWrite[playListCount].step = step;
                                playListCount++;
                            }
                        }
                    }
                }
                // As in the BGM save, an empty result leaves the previous playlist array in the
                // file model.
                if (playListCount != 0)
                {
                    ProjectFilePlaylistChime.playlist = playlistWrite;
                }
                DateTime dt = DateTime.Now;
                ProjectFilePlaylistChime.saveDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(
                    System.Text.Unicode.UnicodeRanges.All)
                };
                string json = JsonSerializer.Serialize(ProjectFilePlaylistChime, options);
                string localFilePath = "";
                if (path == null)
                {
                    if (ProjectFolder != null)
                    {
                        // The chime playlist is stored as playlist_cma.json, in the same folder as
                        // the other JSON files.
                        localFilePath = ProjectFolder + Title + "\\public\\" + "playlist_cma.json";
                    }

                }
                else
                {
                    localFilePath = path + "\\playlist_cma.json";
                }
                // Encryption and writing follow the same path as the other saves. Unlike the BGM
                // save, no change flag is cleared after this write.
                if (EncryptState.IsEncrypted)
                {
                    OpenSsl.Encrypt(json, Path.ChangeExtension(localFilePath, null));
                }
                else
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(localFilePath);
                    sw.WriteLine(json);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                JkpiLog.OutputLog(LogLevel.Error, e.Message);
                JkpiLog.OutputLog(LogLevel.Fatal, e.StackTrace);
                throw;
            }

            return 0;
        }
        // システム関連ファイル読出し
        public int LoadSystemSetting()
        {
            // Reads ProjectFileSystem, which must already be filled, and has no try/catch. A
            // missing section raises NullReferenceException, and a non-numeric string raises
            // FormatException from int.Parse, both passed to the caller. Unknown priority tokens
            // fall back to MEMORY.
            if (ProjectFileSystem.ctrl.input.priority == "first")
            {
                SystemData.Priority = (int)model.SystemData.PRIO_TYPE.FIRST;
            }
            else if (ProjectFileSystem.ctrl.input.priority == "last")
            {
                SystemData.Priority = (int)model.SystemData.PRIO_TYPE.LAST;
            }
            else
            {
                SystemData.Priority = (int)model.SystemData.PRIO_TYPE.MEMORY;
            }
            if (ProjectFileSystem.ctrl.input.trigger == "pulse")
            {
                SystemData.Trigger = (int)model.SystemData.TRIGGER_TYPE.PULSE;
            }
            else
            {
                SystemData.Trigger = (int)model.SystemData.TRIGGER_TYPE.LEVEL;
            }
            // Any trigger other than "pulse" loads as LEVEL. AmpWait must be a decimal integer
            // string.
            SystemData.AmpWait = int.Parse(ProjectFileSystem.ctrl.ampOutput.waitAudioTime);
            // Only "off" gives 0, so a missing or unknown token turns the blank interval on.
            if (ProjectFileSystem.ctrl.ampOutput.intervalOutput == "off")
            {
                SystemData.BlankInterval = 0;
            }
            else
            {
                SystemData.BlankInterval = 1;
            }
            // The three units' eight names each overwrite the existing SystemData name arrays in
            // place.
            for (int i = 0; i < 8; i++)
            {
                SystemData.CtrlName[i] = ProjectFileSystem.ctrl.output.unit[0].name[i];
                SystemData.CtrlNameSub1[i] = ProjectFileSystem.ctrl.output.unit[1].name[i];
                SystemData.CtrlNameSub2[i] = ProjectFileSystem.ctrl.output.unit[2].name[i];
            }
            SystemData.AfterSyncMin = int.Parse(ProjectFileSystem.ctrl.output.afterAudioTime.minute);
            SystemData.AfterSyncSec = int.Parse(ProjectFileSystem.ctrl.output.afterAudioTime.second);
            SystemData.AudioLv = int.Parse(ProjectFileSystem.audio.input.vol);
            // The audio input output array must have at least two entries. Only the exact token
            // "on" enables a channel, and anything else disables it.
            if (ProjectFileSystem.audio.input.output[0] == "on")
            {
                SystemData.ExtAudioOutCh1 = true;
            }
            else
            {
                SystemData.ExtAudioOutCh1 = false;
            }
            if (ProjectFileSystem.audio.input.output[1] == "on")
            {
                SystemData.ExtAudioOutCh2 = true;
            }
            else
            {
                SystemData.ExtAudioOutCh2 = false;
            }
            // "off" maps to 2 and "on" to 1. Any other token, such as "continue", maps to 0, which
            // reverses the save mapping.
            if (ProjectFileSystem.basic.autoScheduleStart == "off")
            {
                SystemData.AutoStart = 2;
            }
            else if (ProjectFileSystem.basic.autoScheduleStart == "on")
            {
                SystemData.AutoStart = 1;
            }
            else
            {
                SystemData.AutoStart = 0;
            }
            SystemData.Bright = int.Parse(ProjectFileSystem.basic.display.brightness);
            // Only "on" gives lighting mode 1. "event" and unknown tokens give 0.
            if (ProjectFileSystem.basic.display.lighting.mode == "on")
            {
                SystemData.LightMode = 1;
            }
            else
            {
                SystemData.LightMode = 0;
            }
            SystemData.LightOutTime = int.Parse(ProjectFileSystem.basic.display.lighting.time);
            if (ProjectFileSystem.basic.autoBackup == "off")
            {
                SystemData.Backup = 0;
            }
            else
            {
                SystemData.Backup = 1;
            }
            // NtpStatus is set only for "ntp" (1) and the fallback "off" (0). For "master" and
            // "ctrlin" it keeps its previous value.
            if (ProjectFileSystem.basic.timeSync == "master")
            {
                SystemData.CorrectType = 1;
            }
            else if (ProjectFileSystem.basic.timeSync == "ctrlin")
            {
                SystemData.CorrectType = 2;
            }
            else if (ProjectFileSystem.basic.timeSync == "ntp")
            {
                SystemData.CorrectType = 3;
                SystemData.NtpStatus = 1;
            }
            else
            {
                SystemData.CorrectType = 0;
                SystemData.NtpStatus = 0;
            }
            SystemData.NtpAddr = ProjectFileSystem.basic.ntp.serverIp;
            SystemData.NtpSyncTime = int.Parse(ProjectFileSystem.basic.ntp.syncInterval);
            // Integer division undoes the tenfold scaling used on save. For example, "50" loads as
            // 5 and "59" also loads as 5.
            SystemData.MixLv = int.Parse(ProjectFileSystem.audio.output.mixLevel) / 10;
            if (ProjectFileSystem.audio.output.priority == "extAudio")
            {
                SystemData.AudioPriorty = 1;
            }
            else
            {
                SystemData.AudioPriorty = 0;
            }
            SystemData.FadeTime = int.Parse(ProjectFileSystem.audio.output.fadeTime);
            // The unit data is reloaded after the audio settings and before the output defaults
            // are read.
            UnitContViewModel.Instance.LoadUnitData();
            // Only "on" enables a default audio output. Unknown tokens give false.
            if (ProjectFileSystem.audio.output.@default[0] == "on")
            {
                SystemData.AudioOut1ch = true;
            }
            else
            {
                SystemData.AudioOut1ch = false;
            }
            if (ProjectFileSystem.audio.output.@default[1] == "on")
            {
                SystemData.AudioOut2ch = true;
            }
            else
            {
                SystemData.AudioOut2ch = false;
            }
            // Control output defaults use the opposite rule from the audio outputs: only "off"
            // gives false, and any other token, including an unexpected one, gives true.
            for (int i = 0; i < 8; i++)
            {
                if (ProjectFileSystem.ctrl.output.unit[0].@default[i] == "off")
                {
                    SystemData.CtrlState[i] = false;
                }
                else
                {
                    SystemData.CtrlState[i] = true;
                }
                if (ProjectFileSystem.ctrl.output.unit[1].@default[i] == "off")
                {
                    SystemData.CtrlStateSub1[i] = false;
                }
                else
                {
                    SystemData.CtrlStateSub1[i] = true;
                }
                if (ProjectFileSystem.ctrl.output.unit[2].@default[i] == "off")
                {
                    SystemData.CtrlStateSub2[i] = false;
                }
                else
                {
                    SystemData.CtrlStateSub2[i] = true;
                }
            }
            // After a load, the in-memory state matches the file, so both the system and project
            // change flags are cleared.
            ChangeSysFlg = false;
            ChangeProjFlg = false;

            return 0;
        }
        // プレイリスト関連ファイル読出し
        public int LoadPlaylist()
        {
            // One flag per playlist id from 1 to 999. An entry set to 1 means that id already has
            // a pattern in the collection being built, and the padding loop later creates blanks
            // only for ids still at 0. The array is shared by the chime pass and the BGM pass.
            int[] rewriteFlag = new int[999];
            for (int i = 0; i < 999; i++)
            {
                rewriteFlag[i] = 0;
            }
            // The chime collection is replaced, not merged, so patterns loaded before are dropped.
            _PlaylistPatternListChime = new ObservableCollection<model.PlaylistPattern>();
            int listId = 0;
            if (ProjectFilePlaylistChime.playlist != null)
            {
                foreach (model.PlaylistDetailSetting p in ProjectFilePlaylistChime.playlist)
                {
                    // Null entries, such as the unused trailing slots written by the save methods,
                    // are skipped.
                    if (p != null)
                    {
                        // The id must be a decimal integer from 1 to 999, because it indexes
                        // rewriteFlag as tmpId - 1.
                        int tmpId = int.Parse(p.id); // id採番
                        // Only ids greater than the last one added are taken. Duplicates and ids
                        // that arrive out of order are skipped silently, so the collection stays
                        // in ascending id order.
                        if (tmpId >= listId + 1)
                        {
                            listId++;
                            // Fills gaps with blank patterns. For example, with listId 1 and the
                            // next file id 4, listId becomes 2, blanks 2 and 3 are added and
                            // flagged, the loop breaks at 4, and listId ends at 4, the id just
                            // loaded.
                            while (true)
                            {
                                // 歯抜け対策
                                if (tmpId == listId)
                                {
                                    break;
                                }
                                else
                                {
                                    model.PlaylistPattern newPattern = new model.PlaylistPattern(listId, "");
                                    newPattern.CheckPlayTime(true);
                                    _PlaylistPatternListChime.Add(newPattern);
                                    rewriteFlag[listId - 1] = 1;
                                    listId++;
                                }
                            }
                            string name = p.name;
                            model.PlaylistPattern tmpPat = new model.PlaylistPattern(tmpId, name);
                            // The file volume is parsed as an integer and set on the new pattern
                            // before any steps are added.
                            tmpPat.Volume = int.Parse(p.volume);

                            // A pattern with no step array loads as a named pattern with no steps.
                            if (p.step != null)
                            {
                                int cnt = p.step.Count();
                                for (int i = 0; i < cnt; i++)
                                {
                                    // 媒体制御
                                    int media;
                                    if (p.step[i].media == "internal")
                                    {
                                        media = (int)FileFolderType.INTERNAL;
                                    }
                                    else
                                    {
                                        media = (int)FileFolderType.SD;
                                    }
                                    // プレイリスト種別
                                    int type;
                                    // Step type 1 is chime and 2 is announce. Any other type
                                    // string, such as a missing one, reads as announce.
                                    if (p.step[i].type == "chime")
                                    {
                                        type = 1;
                                    }
                                    else
                                    {
                                        type = 2;
                                    }
                                    // 音源種別(プリセット/ユーザ)
                                    int preset;
                                    if (p.step[i].src == "preset")
                                    {
                                        preset = (int)PresetType.PRESET;
                                    }
                                    else
                                    {
                                        preset = (int)PresetType.USER;
                                    }
                                    // Steps are renumbered from 1 in file order. The file's id
                                    // field becomes the sound source id, and volume and blank
                                    // times are parsed as integers.
                                    model.PlaylistStep step = new model.PlaylistStep(i + 1,
                                        type,
                                        media,
                                        preset, // 音源種別(プリセット/ユーザ)
                                        int.Parse(p.step[i].id),
                                        int.Parse(p.step[i].volume),
                                        int.Parse(p.step[i].blank.minute),
                                        int.Parse(p.step[i].blank.second),
                                        int.Parse(p.step[i].blank.milisec)
                                        );
                                    tmpPat.AddStep(step);
                                }
                            }
                            tmpPat.CheckPlayTime(true);
                            _PlaylistPatternListChime.Add(tmpPat);
                            // The loaded id is marked so the padding loop below does not add a
                            // second pattern for it.
                            rewriteFlag[tmpId - 1] = 1;
                        }
                    }
                }
            }
            // Appends a blank pattern for every id not yet marked. Because loaded ids ascend and
            // gaps were already filled, these are the ids after the highest loaded one, so with
            // valid input the collection ends up holding ids 1 to 999 in order.
            for (int i = 0; i < 999; i++)
            {
                if (rewriteFlag[i] == 0)
                {
                    model.PlaylistPattern newPattern = new model.PlaylistPattern(i + 1, "");
                    newPattern.CheckPlayTime(true);
                    _PlaylistPatternListChime.Add(newPattern);
                }
                // The flags are reset here so the same array can be reused for the BGM playlist
                // below.
                rewriteFlag[i] = 0;
            }

            // listId starts again from 0 because the BGM ids are counted independently of the
            // chime ids.
            listId = 0;
            _PlaylistPatternListBgm = new ObservableCollection<model.PlaylistPattern>();
            if (ProjectFilePlaylistBgm.playlist != null)
            {
                foreach (model.PlaylistDetailSetting p in ProjectFilePlaylistBgm.playlist)
                {
                    if (p != null)
                    {
                        int tmpId = int.Parse(p.id); // id採番
                        if (tmpId >= listId + 1)
                        {
                            listId++;
                            while (true)
                            {
                                // 歯抜け対策
                                if (tmpId == listId)
                                {
                                    break;
                                }
                                else
                                {
                                    model.PlaylistPattern newPattern = new model.PlaylistPattern(listId, "");
                                    newPattern.CheckPlayTime(true);
                                    _PlaylistPatternListBgm.Add(newPattern);
                                    rewriteFlag[listId - 1] = 1;
                                    listId++;
                                }
                            }
                            string name = p.name;
                            model.PlaylistPattern tmpPat = new model.PlaylistPattern(tmpId, name);
                            tmpPat.Volume = int.Parse(p.volume);

                            if (p.step != null)
                            {
                                int cnt = p.step.Count();
                                for (int i = 0; i < cnt; i++)
                                {
                                    // 媒体制御
                                    int media;
                                    if (p.step[i].media == "internal")
                                    {
                                        media = (int)FileFolderType.INTERNAL;
                                    }
                                    else
                                    {
                                        media = (int)FileFolderType.SD;
                                    }
                                    // 音源種別(プリセット/ユーザ)
                                    int preset;
                                    if (p.step[i].src == "preset")
                                    {
                                        preset = (int)PresetType.PRESET;
                                    }
                                    else
                                    {
                                        preset = (int)PresetType.USER;
                                    }
                                    // Every BGM step gets type 0 no matter what the file's type
                                    // tag says. The other fields are converted in the same way as
                                    // for chime steps.
                                    model.PlaylistStep step = new model.PlaylistStep(i + 1,
                                        0,
                                        media,
                                        preset, // 音源種別(プリセット/ユーザ)
                                        int.Parse(p.step[i].id),
                                        int.Parse(p.step[i].volume),
                                        int.Parse(p.step[i].blank.minute),
                                        int.Parse(p.step[i].blank.second),
                                        int.Parse(p.step[i].blank.milisec)
                                        );
                                    tmpPat.AddStep(step);
                                }
                            }
                            tmpPat.CheckPlayTime(true);
                            _PlaylistPatternListBgm.Add(tmpPat);
                            rewriteFlag[tmpId - 1] = 1;
                        }
                    }
                }
            }
            // Blank patterns complete the BGM collection in the same way as the chime padding. The
            // flags are not reset afterwards because nothing reads them after this loop.
            for (int i = 0; i < 999; i++)
            {
                if (rewriteFlag[i] == 0)
                {
                    model.PlaylistPattern newPattern = new model.PlaylistPattern(i + 1, "");
                    newPattern.CheckPlayTime(true);
                    _PlaylistPatternListBgm.Add(newPattern);
                }
            }
            // Only the playlist change flag is cleared. The system and project flags belong to
            // LoadSystemSetting.
            ChangePlistFlg = false;
            return 0;
        }

        // ファンクションキー制御データ
        public model.FunctionData GetFunction(int num)
        {
            // Returns the stored FunctionData object itself by index, with no range check here, so
            // an index outside the list raises the collection's exception.
            return (_FunctionKeyList[num]);
        }
    }
}
