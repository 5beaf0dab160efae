/*
 * Keeps the audio material lists that the editor shows and saves: preset sounds read from
 * resources into lists 1-3, the project's registered sounds for internal memory (4-6) and SD card
 * (7-9), and the connected unit's own lists. Callers pass ListType numbers throughout; GetList
 * maps a number to its collection and GetSubFolder maps it to the folder of a user list.
 * RegistFile and DeleteFile change only the lists and the temp folder and set
 * MainViewModel.ChangeProjFlg. SaveAudioManagementFile then writes the registry json, and
 * AudioFilePrjWrite moves the files, using the _DeletedFiles record that DeleteFile fills.
 * InitAudioManagementFile and RcvJsonFile read the same json format through ReadListFile, into the
 * project lists and the unit lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using DTDR_Next.model;
using DTDR_Next.utl;
using JKPILOG;
using NAudio.Wave;

namespace DTDR_Next.vm
{
    /// <summary>
    /// 音素材の一覧。プリセット音(リソース)、登録音(本体内蔵メモリ/SD)、接続中の機器が持つ音(External)を
    /// チャイム・アナウンス・BGMごとに持つ。登録音は audio_user_internal.json / audio_user_sd.json に保存する。
    /// 登録直後の音声ファイルは prjPath\temp\audio\user\... にあり、AudioFilePrjWrite で prjPath\audio\user\... に移す。
    /// </summary>
    class AudioFileViewModel
    {
        /// <summary>
        /// Same numbers as ListType (EditAudioViewModel.FileSave): 1-3 preset, 4-6 internal, 7-9 SD,
        /// each chime, announce, bgm.
        /// </summary>
        public enum LIST_TYPE
        {
            /// <summary>
            /// The later members take 5 to 9 in order, so (n - 4) % 3 gives the category and n &lt;
            /// 7 gives the medium, as GetSubFolder and the loops over 4..9 expect.
            /// </summary>
            INTERNAL_CHIME = 4,
            INTERNAL_ANNOUNCE,
            INTERNAL_BGM,
            SD_CHIME,
            SD_ANNOUNCE,
            SD_BGM
        }

        /// <summary>
        /// プリセット音: リソース名(=ファイル名から拡張子を除いたもの)と表示名。チャイム、アナウンス、BGMの順。
        /// </summary>
        private static readonly string[][,] PresetFiles = {
            new string[,] { { "preset_chm001.wav", "チャイム1" }, { "preset_chm002.wav", "チャイム2" } },
            new string[,] { { "preset_anc001.wav", "アナウンス1" }, { "preset_anc002.wav", "アナウンス2" } },
            new string[,] { { "preset_bgm001.wav", "BGM1" }, { "preset_bgm002.wav", "BGM2" } },
        };

        /// <summary>
        /// Folder names under audio\user, by category.
        /// </summary>
        private static readonly string[] KindFolder = { "chime", "announce", "bgm" };

        /// <summary>
        /// Taken from MainViewModel.Instance when this object is constructed, so the main view
        /// model has to be created first or every later use of _MainVM fails.
        /// </summary>
        private MainViewModel _MainVM;

        /// <summary>
        /// Files removed from a list since the last AudioFilePrjWrite (path under the project).
        /// </summary>
        private List<string> _DeletedFiles = new List<string>();

        /// <summary>
        /// Set by the constructor, so it refers to the most recently created instance.
        /// </summary>
        public static AudioFileViewModel Instance { get; private set; }

        public AudioFileViewModel()
        {
            Instance = this;
            _MainVM = MainViewModel.Instance;
        }

        /// <summary>
        /// The Internal* lists belong to the project being edited (preset, registered internal,
        /// registered SD) and are the lists GetList returns.
        /// </summary>
        public ObservableCollection<AudioFileList> InternalPresetChimeList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalPresetAnnounceList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalPresetBgmList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalMemChimeList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalMemAnnounceList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalMemBgmList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalSdChimeList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalSdAnnounceList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> InternalSdBgmList { get; } = new ObservableCollection<AudioFileList>();
        /// <summary>
        /// The External* lists hold what the connected unit reported; GetList never returns them,
        /// only ExternalLists does.
        /// </summary>
        public ObservableCollection<AudioFileList> ExternalMemChimeList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> ExternalMemAnnounceList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> ExternalMemBgmList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> ExternalSdChimeList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> ExternalSdAnnounceList { get; } = new ObservableCollection<AudioFileList>();
        public ObservableCollection<AudioFileList> ExternalSdBgmList { get; } = new ObservableCollection<AudioFileList>();

        /// <summary>
        /// 編集・保存対象のリスト (LIST_TYPE の番号、1-3 はプリセット)
        /// </summary>
        public int ListType { get; set; }

        /// <summary>
        /// The list of a ListType number, or null for any other number.
        /// </summary>
        public ObservableCollection<AudioFileList> GetList(int listType)
        {
            // Numbers outside 1-9 give null, so callers such as GetFreeNumber, RegistFile and
            // SumSize must pass a valid number.
            switch (listType)
            {
                case 1: return InternalPresetChimeList;
                case 2: return InternalPresetAnnounceList;
                case 3: return InternalPresetBgmList;
                case (int)LIST_TYPE.INTERNAL_CHIME: return InternalMemChimeList;
                case (int)LIST_TYPE.INTERNAL_ANNOUNCE: return InternalMemAnnounceList;
                case (int)LIST_TYPE.INTERNAL_BGM: return InternalMemBgmList;
                case (int)LIST_TYPE.SD_CHIME: return InternalSdChimeList;
                case (int)LIST_TYPE.SD_ANNOUNCE: return InternalSdAnnounceList;
                case (int)LIST_TYPE.SD_BGM: return InternalSdBgmList;
                default: return null;
            }
        }

        /// <summary>
        /// Folder of a user list (4-9) under the project: \audio\user\{internal|sd}\{chime|announce|bgm}
        /// </summary>
        public static string GetSubFolder(int listType)
        {
            return "\\audio\\user\\" + (listType < 7 ? "internal" : "sd") + "\\" + KindFolder[(listType - 4) % 3];
        }

        /// <summary>
        /// A new array on each call, ordered chime, announce, bgm so that index = kind; folder 0 is
        /// internal memory and any other value is SD.
        /// </summary>
        private ObservableCollection<AudioFileList>[] ExternalLists(int folder)
        {
            if (folder == (int)FileFolderType.INTERNAL)
            {
                return new[] { ExternalMemChimeList, ExternalMemAnnounceList, ExternalMemBgmList };
            }
            return new[] { ExternalSdChimeList, ExternalSdAnnounceList, ExternalSdBgmList };
        }

        //--------------------------------------
        //  プリセット音の読込
        //--------------------------------------
        public void LoadPreset()
        {
            // Preset lists are numbers 1-3, so kind 0..2 selects list 1 + kind; each call clears
            // and rebuilds them.
            for (int kind = 0; kind < 3; kind++)
            {
                ObservableCollection<AudioFileList> list = GetList(1 + kind);
                list.Clear();
                for (int i = 0; i < PresetFiles[kind].GetLength(0); i++)
                {
                    AudioFileList item = new AudioFileList();
                    // Preset numbers start at 1 in table order.
                    item.Number = i + 1;
                    item.FileName = PresetFiles[kind][i, 0];
                    item.Name = PresetFiles[kind][i, 1];
                    try
                    {
                        // Channel, time and size come from the sound itself.
                        using (Stream s = Properties.Resources.ResourceManager.GetStream(Path.GetFileNameWithoutExtension(item.FileName), Properties.Resources.Culture))
                        using (WaveFileReader reader = new WaveFileReader(s))
                        {
                            // When the resource is missing or not a readable wave, the item is
                            // still added below, keeping the name and number from the table and
                            // the default channel, time and size.
                            SetWaveInfo(item, reader.WaveFormat.Channels, reader.TotalTime);
                            // The size is the resource stream's full length in bytes, the same
                            // unit that SumSize expects.
                            item.size = s.Length.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, e.Message);
                    }
                    list.Add(item);
                }
            }
        }

        private static void SetWaveInfo(AudioFileList item, int channels, TimeSpan length)
        {
            // Any channel count other than 1 is shown as stereo.
            item.Channel = (channels == 1) ? "モノラル" : "ステレオ";
            // Minutes are truncated and seconds are the remainder, so a 90.5 second sound gives 1
            // minute 30 seconds.
            item.minute = (int)length.TotalMinutes;
            item.second = length.Seconds;
        }

        //--------------------------------------
        //  ファイル情報の取得
        //--------------------------------------
        /// <summary>
        /// type: 0 chime, 1 announce, any other value bgm. folder 0 is the internal memory (preset 1
        /// reads the preset list there), any other value the SD card. external reads the unit's lists.
        /// Returns null when no file has that number.
        /// </summary>
        public AudioFileList GetFileInfo(int type, int no, int preset, int folder, bool external = false)
        {
            // Types 0 and 1 keep their value as the list index; anything else is treated as bgm
            // (index 2).
            int kind = (type == 0 || type == 1) ? type : 2;
            ObservableCollection<AudioFileList> list;
            // This check comes first, so an internal preset request reads the preset list even
            // when external is true.
            if (folder == (int)FileFolderType.INTERNAL && preset == (int)PresetType.PRESET)
            {
                list = GetList(1 + kind);
            }
            else if (external)
            {
                list = ExternalLists(folder)[kind];
            }
            else
            {
                // User lists start at 4 for internal and 7 for SD; for example, type 2 with folder
                // 1 reads list 9 (SD bgm).
                list = GetList((folder == 0 ? 4 : 7) + kind);
            }
            // Looks up the entry by its Number, not by its position in the list.
            return list.FirstOrDefault(x => x.Number == no);
        }

        public int GetFileNum(LIST_TYPE type)
        {
            // Counts the entries in that list; the numbers in it may have gaps.
            return GetList((int)type).Count;
        }

        /// <summary>
        /// 登録音の合計サイズ(MB)
        /// </summary>
        public long UserFileSize()
        {
            // Covers every user list from 4 to 9, internal and SD together.
            return SumSize((int)LIST_TYPE.INTERNAL_CHIME, (int)LIST_TYPE.SD_BGM);
        }

        /// <summary>
        /// 本体内蔵メモリの登録音の合計サイズ(MB)
        /// </summary>
        public long UserInternalFileSize()
        {
            return SumSize((int)LIST_TYPE.INTERNAL_CHIME, (int)LIST_TYPE.INTERNAL_BGM);
        }

        private long SumSize(int from, int to)
        {
            long total = 0;
            // Both ends are included, so (4, 6) adds up the three internal lists.
            for (int i = from; i <= to; i++)
            {
                foreach (AudioFileList item in GetList(i))
                {
                    // Entries without a size add nothing; a size that is not a number makes
                    // long.Parse throw.
                    if (item.size != null)
                    {
                        total += long.Parse(item.size);
                    }
                }
            }
            // Bytes are divided by 1,000,000 with integer division, so 2,500,000 bytes in total
            // gives 2 and anything under 1,000,000 gives 0.
            return total / 1000000;
        }

        //--------------------------------------
        //  登録・削除
        //--------------------------------------
        /// <summary>
        /// 空いている一番小さい番号(1から)
        /// </summary>
        public int GetFreeNumber(int listType)
        {
            ObservableCollection<AudioFileList> list = GetList(listType);
            int no = 1;
            // Counts up from 1 until a number is unused: with entries 1, 2 and 4 this returns 3,
            // and an empty list returns 1.
            while (list.Any(x => x.Number == no))
            {
                no++;
            }
            return no;
        }

        /// <summary>
        /// Enters the file that EditAudioViewModel saved (savedPath) as number no of the list, in
        /// number order. An entry with the same number is replaced.
        /// </summary>
        public AudioFileList RegistFile(int listType, int no, string name, string channel, int minute, int second, string savedPath)
        {
            ObservableCollection<AudioFileList> list = GetList(listType);
            AudioFileList item = new AudioFileList();
            item.Number = no;
            item.Name = name;
            item.Channel = channel;
            item.minute = minute;
            item.second = second;
            // FileSave builds the path with "\" before the file name.
            item.FileName = savedPath.Substring(savedPath.LastIndexOf('\\') + 1);
            // Reads the saved file's length in bytes, so savedPath must already exist on disk.
            item.size = new FileInfo(savedPath).Length.ToString();

            // Registering a number that is already used replaces that entry instead of adding a
            // second one.
            AudioFileList old = list.FirstOrDefault(x => x.Number == no);
            if (old != null)
            {
                list.Remove(old);
            }
            int index = 0;
            // Walks past the smaller numbers: with 1, 2 and 5 in the list and no = 3, index stops
            // at 2, so the new entry goes between 2 and 5 and the list stays sorted.
            while (index < list.Count && list[index].Number < no)
            {
                index++;
            }
            list.Insert(index, item);
            // Marks the project as changed so that a save writes the registry and moves the file.
            _MainVM.ChangeProjFlg = true;
            return item;
        }

        /// <summary>
        /// Removes the entry. A copy in the temp folder goes at once, the project's copy when the
        /// project is saved (AudioFilePrjWrite).
        /// </summary>
        public void DeleteFile(int listType, AudioFileList item)
        {
            GetList(listType).Remove(item);
            string file = GetSubFolder(listType) + "\\" + item.FileName;
            // Removes the copy still waiting in the temp folder.
            File.Delete(_MainVM.prjPath + "\\temp" + file);
            // The project's own copy is removed later by AudioFilePrjWrite, so an unsaved project
            // keeps its files.
            _DeletedFiles.Add(file);
            _MainVM.ChangeProjFlg = true;
        }

        //--------------------------------------
        //  登録音データファイル
        //--------------------------------------
        /// <summary>
        /// Reads the open project's registry (public\audio_user_internal.json, audio_user_sd.json)
        /// into the internal and SD lists; a project without them has empty lists.
        /// </summary>
        public void InitAudioManagementFile()
        {
            // A newly opened project starts with no pending deletions from the previous one.
            _DeletedFiles.Clear();
            string folder = _MainVM.prjPath + "\\public\\";
            // The registry files are in the project's public folder; the internal file fills lists
            // 4-6 and the SD file fills lists 7-9.
            ReadListFile(folder + MainViewModel.AudioFileNameInternal, new[] { InternalMemChimeList, InternalMemAnnounceList, InternalMemBgmList });
            ReadListFile(folder + MainViewModel.AudioFileNameSd, new[] { InternalSdChimeList, InternalSdAnnounceList, InternalSdBgmList });
        }

        /// <summary>
        /// Fills the three lists (chime, announce, bgm) from a registry file. An encrypted file
        /// (same name without ".json", as imported from an SD export) is decrypted and kept as plain
        /// json by MainViewModel.ReadJsonText.
        /// </summary>
        private void ReadListFile(string file, ObservableCollection<AudioFileList>[] lists)
        {
            // The lists are cleared before reading, so a missing or failing file leaves them empty
            // rather than stale.
            foreach (var list in lists)
            {
                list.Clear();
            }
            try
            {
                string? json = _MainVM.ReadJsonText(file);
                // A null result means no registry file, and the lists stay empty.
                if (json == null)
                {
                    return;
                }
                AudioUserSetting setting = JsonSerializer.Deserialize<AudioUserSetting>(json);
                // The categories are taken in the same chime, announce, bgm order as the lists
                // array; a category missing from the json is skipped.
                AudioUserFileSetting[][] kinds = { setting.chime, setting.announce, setting.bgm };
                for (int kind = 0; kind < 3; kind++)
                {
                    if (kinds[kind] == null)
                    {
                        continue;
                    }
                    foreach (AudioUserFileSetting f in kinds[kind])
                    {
                        AudioFileList item = new AudioFileList();
                        // id, minute and second must be integers; a bad value throws, and the
                        // catch below keeps only the entries added before it.
                        item.Number = int.Parse(f.id);
                        item.Name = f.name;
                        item.FileName = f.filename;
                        // "1" is shown as mono and any other value as stereo, the reverse of the
                        // mapping in WriteListFile.
                        item.Channel = (f.ch == "1") ? "モノラル" : "ステレオ";
                        item.minute = int.Parse(f.minute);
                        item.second = int.Parse(f.second);
                        item.size = f.size;
                        lists[kind].Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, e.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, e.StackTrace);
            }
        }

        /// <summary>
        /// Writes the registry into the project's public folder, or into path (an export). Encrypted
        /// without ".json" while EncryptState.IsEncrypted, as the other project files.
        /// </summary>
        public async Task SaveAudioManagementFile(string? path = null)
        {
            // With no path, writes to the project's public folder; otherwise writes into the
            // export folder given.
            string folder = (path ?? _MainVM.prjPath + "\\public") + "\\";
            try
            {
                // The internal file is written first; if it fails, the SD file is not written.
                await WriteListFile(folder + MainViewModel.AudioFileNameInternal, new[] { InternalMemChimeList, InternalMemAnnounceList, InternalMemBgmList });
                await WriteListFile(folder + MainViewModel.AudioFileNameSd, new[] { InternalSdChimeList, InternalSdAnnounceList, InternalSdBgmList });
            }
            catch (Exception e)
            {
                _MainVM.JkpiLog.OutputLog(LogLevel.ERROR, e.Message);
                _MainVM.JkpiLog.OutputLog(LogLevel.DEBUG, e.StackTrace);
                // The error is logged and then rethrown, so the caller learns that the save
                // failed.
                throw;
            }
        }

        private async Task WriteListFile(string file, ObservableCollection<AudioFileList>[] lists)
        {
            AudioUserFileSetting[][] kinds = new AudioUserFileSetting[3][];
            for (int kind = 0; kind < 3; kind++)
            {
                // Each entry's fields become strings as the registry format requires; the channel
                // text turns back into "1" for mono and "2" otherwise.
                kinds[kind] = lists[kind].Select(item => new AudioUserFileSetting
                {
                    id = item.Number.ToString(),
                    name = item.Name,
                    filename = item.FileName,
                    ch = (item.Channel == "モノラル") ? "1" : "2",
                    minute = item.minute.ToString(),
                    second = item.second.ToString(),
                    size = item.size,
                }).ToArray();
            }
            AudioUserSetting setting = new AudioUserSetting();
            setting.chime = kinds[0];
            setting.announce = kinds[1];
            setting.bgm = kinds[2];
            // saveDate records the local time of this write.
            setting.saveDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            JsonSerializerOptions options = new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            string json = JsonSerializer.Serialize(setting, options);
            if (EncryptState.IsEncrypted)
            {
                // When encrypting, the file name loses its ".json" extension, matching the
                // encrypted name that ReadListFile looks for.
                OpenSsl.Encrypt(json, Path.ChangeExtension(file, null));
            }
            else
            {
                await File.WriteAllTextAsync(file, json);
            }
        }

        /// <summary>
        /// プロジェクトへの音声ファイル書き込み: the registered files waiting in the temp folder move
        /// into the project's audio folder, and the files of deleted entries leave it.
        /// </summary>
        public void AudioFilePrjWrite()
        {
            string prj = _MainVM.prjPath;
            List<string> registered = new List<string>();
            // Goes through every user list, 4 to 9, internal and SD.
            for (int listType = (int)LIST_TYPE.INTERNAL_CHIME; listType <= (int)LIST_TYPE.SD_BGM; listType++)
            {
                string sub = GetSubFolder(listType);
                // Makes sure the destination folder exists before any copy into it.
                Directory.CreateDirectory(prj + sub);
                foreach (AudioFileList item in GetList(listType))
                {
                    string file = sub + "\\" + item.FileName;
                    // Every file still listed is recorded, whether or not it had to be moved.
                    registered.Add(file);
                    // Only files registered since the last save are in temp; older ones are
                    // already in the project.
                    if (File.Exists(prj + "\\temp" + file))
                    {
                        // Copies with overwrite so that a replaced entry with the same file name
                        // updates the project copy, then removes the temp copy.
                        File.Copy(prj + "\\temp" + file, prj + file, true);
                        File.Delete(prj + "\\temp" + file);
                    }
                }
            }
            foreach (string file in _DeletedFiles)
            {
                // A deleted file whose name is used again by a current entry is kept; for example,
                // deleting chime a.wav and registering a new a.wav in the same list must not
                // remove the new copy.
                if (!registered.Contains(file))
                {
                    File.Delete(prj + file);
                }
            }
            // Clearing after the pass keeps deletions from being repeated at the next save.
            _DeletedFiles.Clear();
        }

        //--------------------------------------
        //  接続中の機器の音リスト
        //--------------------------------------
        /// <summary>
        /// 機器から受信した internal.json / sd.json (prjPath\temp\download) を External の各リストへ読む。
        /// They have the registry's format.
        /// </summary>
        public Task RcvJsonFile()
        {
            // The unit's lists are downloaded into the project's temp\download folder and have the
            // registry format.
            string folder = _MainVM.prjPath + "\\temp\\download\\";
            // Folder 0 gives the external internal-memory lists and folder 1 the external SD
            // lists.
            ReadListFile(folder + "internal.json", ExternalLists(0));
            ReadListFile(folder + "sd.json", ExternalLists(1));
            // The reading is done synchronously above; the returned task has already completed.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The unit has no SD card: its SD lists are empty.
        /// </summary>
        public void CreateSdList()
        {
            // Removes the downloaded SD list so it cannot be read later; the external SD lists are
            // then emptied directly.
            File.Delete(_MainVM.prjPath + "\\temp\\download\\sd.json");
            foreach (var list in ExternalLists(1))
            {
                list.Clear();
            }
        }

        /// <summary>
        /// 機器の切断通知: the unit's lists are no longer valid.
        /// </summary>
        public void NotifyDisconnect(string ipAddr)
        {
            // Empties every external list for both media through ClearList.
            ClearList();
        }

        /// <summary>
        /// 機器の音リストをクリア
        /// </summary>
        public void ClearList()
        {
            // Goes through the internal-memory lists and then the SD lists, six collections in
            // all.
            foreach (var list in ExternalLists(0).Concat(ExternalLists(1)))
            {
                list.Clear();
            }
        }
    }
}
