using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Animation;
using JKPILOG;
using DTDR_Next.utl;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Text;
using DTDR_Next.model;
using System.Diagnostics.CodeAnalysis;

namespace DTDR_Next.vm
{
    partial class MainViewModel : INotifyPropertyChanged
    {
        //プロジェクトファイルkey.jsonの初期設定情報	
        private void InitFunctionKeySetting()
        {
            // Builds the whole key.json tree before any values are assigned. Every nested object
            // and array is created here so the value loops below can index into them without null
            // checks.
            ProjectFileFunctionKey = new FunctionSetting();
            // There are three units, each with 8 function buttons and 16 control inputs. Buttons
            // and inputs share the FunctionKeySetting type and the same sub-structure.
            ProjectFileFunctionKey.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnitSetting()).ToArray();

            for (int unit = 0; unit < 3; unit++)
            {
                ProjectFileFunctionKey.unit[unit].funcKey = Enumerable.Range(0, 8).Select(_ => new FunctionKeySetting()).ToArray();
                for (int i = 0; i < 8; i++)
                {
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio = new FunctionAudioSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.file = new FunctionAudiofileSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.playlist = new FunctionAudioPlaylistSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.interval = new IntervalSetting();
                    // Each function has two audio channel flags, and ch[0] and ch[1] are both set
                    // to "off" below.
                    ProjectFileFunctionKey.unit[unit].funcKey[i].audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].pattern = new FunctionPatternSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout = new FunctionCtrloutSetting();
                    // Every control-output target covers 3 units with 8 outputs each, giving 24
                    // flags per function. A separate set is used for the stop action.
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop = new FunctionStopSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.audio = new FunctionStopAudioSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].funcKey[i].stop.schedule = new FunctionStopScheduleSetting();
                }
                // Control inputs use the same per-entry construction as function buttons. The only
                // difference is the count, 16 here instead of 8.
                ProjectFileFunctionKey.unit[unit].ctrlin = Enumerable.Range(0, 16).Select(_ => new FunctionKeySetting()).ToArray();
                for (int i = 0; i < 16; i++)
                {
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio = new FunctionAudioSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.file = new FunctionAudiofileSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.playlist = new FunctionAudioPlaylistSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.interval = new IntervalSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].pattern = new FunctionPatternSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop = new FunctionStopSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.audio = new FunctionStopAudioSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.audio.ch = new string[2];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout = new FunctionCtrloutSetting();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit = Enumerable.Range(0, 3).Select(_ => new FunctionUnit3No8()).ToArray();
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[0].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[1].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.ctrlout.unit[2].no = new string[8];
                    ProjectFileFunctionKey.unit[unit].ctrlin[i].stop.schedule = new FunctionStopScheduleSetting();
                }

            }

            //内容初期化
            for (int unit = 0; unit < 3; unit++)
            {
                // The default display names are numbered from 1, while the array indices start at
                // 0.
                ProjectFileFunctionKey.unit[unit].funcKey[0].name = "機能ボタン1";
                ProjectFileFunctionKey.unit[unit].funcKey[1].name = "機能ボタン2";
                ProjectFileFunctionKey.unit[unit].funcKey[2].name = "機能ボタン3";
                ProjectFileFunctionKey.unit[unit].funcKey[3].name = "機能ボタン4";
                ProjectFileFunctionKey.unit[unit].funcKey[4].name = "機能ボタン5";
                ProjectFileFunctionKey.unit[unit].funcKey[5].name = "機能ボタン6";
                ProjectFileFunctionKey.unit[unit].funcKey[6].name = "機能ボタン7";
                ProjectFileFunctionKey.unit[unit].funcKey[7].name = "機能ボタン8";

                for (int no = 0; no < 8; no++)
                {
                    // All settings are stored as strings, including numbers and booleans such as
                    // "10", "1" and "false". These literals must stay in string form to match the
                    // model's property types.
                    ProjectFileFunctionKey.unit[unit].funcKey[no].type = "none";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.type = "file";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.vol = "10";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.priority = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.repeatNum = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.ch[1] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.type = "chime";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.src = "preset";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.media = "internal";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.file.id = "1";
                    // Function buttons default their playlist type to "bgm", while control inputs
                    // default to "chime" on line 169. The two defaults are deliberately not
                    // shared.
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.type = "bgm";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.id = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.interval.minute = "0";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.interval.second = "0";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].audio.playlist.shuffle = "false";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].pattern.id = "1";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].pattern.duration = "1";

                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].ctrlout.unit[2].no[i] = "off";
                    }
                    // The stop action defaults to "audio", with both channels and all 24 outputs
                    // off. The stop duration is "1".
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.type = "audio";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.audio.ch[1] = "off";
                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].funcKey[no].stop.ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].funcKey[no].stop.schedule.duration = "1";
                }

                ProjectFileFunctionKey.unit[unit].ctrlin[0].name = "制御入力１";
                ProjectFileFunctionKey.unit[unit].ctrlin[1].name = "制御入力２";
                ProjectFileFunctionKey.unit[unit].ctrlin[2].name = "制御入力３";
                ProjectFileFunctionKey.unit[unit].ctrlin[3].name = "制御入力４";
                ProjectFileFunctionKey.unit[unit].ctrlin[4].name = "制御入力５";
                ProjectFileFunctionKey.unit[unit].ctrlin[5].name = "制御入力６";
                ProjectFileFunctionKey.unit[unit].ctrlin[6].name = "制御入力７";
                ProjectFileFunctionKey.unit[unit].ctrlin[7].name = "制御入力８";
                ProjectFileFunctionKey.unit[unit].ctrlin[8].name = "制御入力９";
                ProjectFileFunctionKey.unit[unit].ctrlin[9].name = "制御入力１０";
                ProjectFileFunctionKey.unit[unit].ctrlin[10].name = "制御入力１１";
                ProjectFileFunctionKey.unit[unit].ctrlin[11].name = "制御入力１２";
                ProjectFileFunctionKey.unit[unit].ctrlin[12].name = "制御入力１３";
                ProjectFileFunctionKey.unit[unit].ctrlin[13].name = "制御入力１４";
                ProjectFileFunctionKey.unit[unit].ctrlin[14].name = "制御入力１５";
                ProjectFileFunctionKey.unit[unit].ctrlin[15].name = "制御入力１６";

                for (int no = 0; no < 16; no++)
                {
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].type = "none";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.type = "file";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.vol = "10";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.priority = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.repeatNum = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.ch[1] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.type = "chime";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.src = "preset";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.media = "internal";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.file.id = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.type = "chime";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.id = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.interval.minute = "0";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.interval.second = "0";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].audio.playlist.shuffle = "false";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].pattern.id = "1";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].pattern.duration = "1";

                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.type = "audio";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.audio.ch[0] = "off";
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.audio.ch[1] = "off";
                    for (int i = 0; i < 8; i++)
                    {
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[0].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[1].no[i] = "off";
                        ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.ctrlout.unit[2].no[i] = "off";
                    }
                    ProjectFileFunctionKey.unit[unit].ctrlin[no].stop.schedule.duration = "1";
                }

            }
            // The flag is cleared only after the tree is fully built, so the freshly reset
            // defaults do not count as a user change.
            ChangeKeyFlg = false;
        }

        //プロジェクトファイルpatXXXX.jsonの初期設定情報	
        private void InitPatternSetting()
        {
            // Allocates 99 default patterns, one for each pattern number 1 to 99, so index =
            // number - 1. ReadPatternJson later overwrites these slots, and any that are missing
            // become null.
            ProjectFilePattern = Enumerable.Range(0, 99).Select(_ => new PatternSetting()).ToArray();
        }

        //プロジェクトファイルwesk.jsonの初期設定情報	
        private void InitWeekScheduleSetting()
        {
            // Clearing the change flag together with the rebuild marks the reset week schedule as
            // unchanged.
            ChangeWeekFlg = false;

            ProjectFileWeekSchedule = new WeekScheduleSetting();
            // Every weekday starts at "none".
            ProjectFileWeekSchedule.sunday = "none";
            ProjectFileWeekSchedule.monday = "none";
            ProjectFileWeekSchedule.tuesday = "none";
            ProjectFileWeekSchedule.wednesday = "none";
            ProjectFileWeekSchedule.thursday = "none";
            ProjectFileWeekSchedule.friday = "none";
            ProjectFileWeekSchedule.saturday = "none";
        }

        //プロジェクトファイルyeaseh.jsonの初期設定情報	
        private void InitYearSchduleSetting()
        {
            // The year schedule, holidays and playlists are reset to their types' own default
            // constructors, with no explicit values set.
            ChangeYearFlg = false;
            ProjectFileYearSchedule = new YearScheduleSetting();
        }

        //プロジェクトファイルholi.jsonの初期設定情報	
        private void InitHolidaySetting()
        {
            // Clears the holiday change flag in the same way as the week and year resets.
            ChangeHoliFlg = false;
            ProjectFileHoliday = new HolidaySetting();
        }

        //プロジェクトファイルplac.jsonの初期設定情報	
        private void InitPlaylistSettingChime()
        {
            ProjectFilePlaylistChime = new PlaylistSetting();
        }

        //プロジェクトファイルplab.jsonの初期設定情報	
        private void InitPlaylistSettingBgm()
        {
            ProjectFilePlaylistBgm = new PlaylistSetting();
        }

        //プロジェクトファイルaud_mgr.jsonの初期設定情報
        private void InitAudioFileSetting()
        {
            //INSTANCE更新
            AudioFileViewModel.Instance.InitAudioManagementFile();

            //リスト更新
            AudioFileViewModel.Instance.ClearList();
        }


        /// <summary>
        /// すべての設定ファイルを初期化
        /// </summary>
        public void InitAllSystemSetting()
        {
            // Resets every project file's in-memory state in one call, including the audio file
            // manager and its list. The pattern array starts as 99 default entries rather than
            // nulls.
            InitSystemSetting();
            InitFunctionKeySetting();
            InitPatternSetting();
            InitWeekScheduleSetting();
            InitYearSchduleSetting();
            InitPlaylistSettingChime();
            InitPlaylistSettingBgm();
            // Rebuilds the audio management data first and then clears the displayed list, which
            // is owned by the shared AudioFileViewModel instance.
            InitAudioFileSetting();
            InitHolidaySetting();
        }
   

        /// <summary>
        /// 鳴動パターンファイルpatXXX.jsonを読み込む
        /// </summary>
        private void ReadPatternJson(string srcDir)
        {
            //プロジェクトファイルpatXXXX.jsonデータ読み込み
            {
                string strFileName;
                string strFullPathFileName;
                string jsonstrtmp;
                // Pattern numbers are 1 to 99 and map to array slots 0 to 98. The ToString("000")
                // format gives names such as "pattern001.json" through "pattern099.json".
                for (int i = 1; i <= 99; i++)
                {
                    strFileName = "pattern" + i.ToString("000") + ".json";
                    // The expected layout is <srcDir>/public/pattern/, built with the platform's
                    // directory separator.
                    strFullPathFileName = srcDir + Path.DirectorySeparatorChar + "public" + Path.DirectorySeparatorChar + "pattern" + Path.DirectorySeparatorChar + strFileName;
                    // In encrypted mode the pattern file is stored without its ".json" extension,
                    // so the path is trimmed before the existence check. For example,
                    // "pattern001.json" becomes "pattern001".
                    if (EncryptState.IsEncrypted)
                    {
                        strFullPathFileName = Path.ChangeExtension(strFullPathFileName, null);
                    }
                    if (File.Exists(strFullPathFileName))
                    {
                        if (EncryptState.IsEncrypted)
                        {
                            // The decrypted text is also written back as a plain "pattern001.json"
                            // beside the encrypted file. Afterwards the extension-less file is
                            // deleted, so after a successful load only the plain copy remains on
                            // disk. Because "pattern001" has no dot, the ChangeExtension call on
                            // line 301 leaves the path unchanged, and the delete targets the
                            // encrypted file itself.
                            OpenSsl.Decrypt(out jsonstrtmp, strFullPathFileName);
                            using (var writer = new StreamWriter(strFullPathFileName + ".json", false, Encoding.UTF8))
                            {
                                writer.Write(jsonstrtmp);
                            }
                            // Runs only after the writer has been disposed, so the plain copy is
                            // complete before the encrypted source is removed.
                            File.Delete(Path.ChangeExtension(strFullPathFileName, null));
                        }
                        else
                        {
                            // Plain mode reads the file with StreamReader's default encoding,
                            // which detects UTF-8 and a byte order mark.
                            StreamReader sr2 = new StreamReader(strFullPathFileName);
                            jsonstrtmp = sr2.ReadToEnd();
                            sr2.Close();
                        }
                        // Both branches leave the JSON text in jsonstrtmp, so one deserialize
                        // handles both cases. A malformed file throws here and stops the rest of
                        // the loop.
                        PatternSetting settingFile = JsonSerializer.Deserialize<PatternSetting>(jsonstrtmp);
                        ProjectFilePattern[i - 1] = settingFile;
                    }
                    else
                    {
                        // A missing file leaves a null slot instead of a default PatternSetting.
                        // Code that reads ProjectFilePattern after a load must therefore handle
                        // null entries, even though InitPatternSetting fills every slot.
                        ProjectFilePattern[i - 1] = null;
                    }
                }
            }
        }

    }


}
