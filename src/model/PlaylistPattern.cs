/*
 * Represents one playlist: its number, name, volume and up to 100 PlaylistStep entries, plus flags
 * that enable copy, paste and delete and a computed total play time. CheckPlayTime adds each
 * step's blank interval to the length of its audio file. It looks that file up by step.Id in an
 * AudioFileViewModel list chosen by step type, source folder, preset and an internal or external
 * switch. The total is stored as seconds and as a minutes-and-seconds string. The three small
 * classes at the end are string-only holders for playlist, step and blank settings with no logic
 * here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using DTDR_Next.vm;

namespace DTDR_Next.model
{
    public class PlaylistPattern : INotifyPropertyChanged
    {
        private int _Id;
        /// <summary>
        /// プレイリスト番号
        /// </summary>
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                NotifyPropertyChanged();
            }
        }
        private string _Name;
        /// <summary>
        /// プレイリスト名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                // An empty name on a playlist with no steps turns off delete and copy; any other
                // combination leaves those flags as they were. StepList must already exist, so the
                // constructor writes _Name instead of using this setter.
                if (_Name == "" && StepList.Count == 0)
                {
                    CheckDel = false;
                    CheckCopy = false;
                }
                NotifyPropertyChanged();
            }
        }
        private int _Volume;

        public int Volume
        {
            get { return _Volume; }
            set { _Volume = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Public field, so replacing it raises no notification; AddStep keeps it at 100 entries or
        /// fewer.
        /// </summary>
        public ObservableCollection<PlaylistStep> StepList;

        private long _PlayTimeSec;

        public long PlayTimeSec
        {
            get { return _PlayTimeSec; }
            set
            {
                _PlayTimeSec = value;
                // Example: 125 seconds gives "2分05秒". Minutes are not wrapped into hours, so 3725
                // gives "62分05秒".
                string tmpSec = (_PlayTimeSec % 60).ToString("00");
                string tmpMin = (_PlayTimeSec / 60).ToString("0");
                PlayTimeStr = tmpMin + "分" + tmpSec + "秒";
                NotifyPropertyChanged();
            }
        }
        private string _PlayTimeStr;
        public string PlayTimeStr
        {
            get { return _PlayTimeStr; }
            set
            {
                _PlayTimeStr = value;
                NotifyPropertyChanged();
            }
        }
        private bool _CheckCopy;
        /// <summary>
        /// プレイリストのパターンコピーが有効かどうか
        /// </summary>
        public bool CheckCopy
        {
            get
            {
                return _CheckCopy;
            }
            set
            {
                _CheckCopy = value;
                NotifyPropertyChanged();
            }
        }

        private bool _CheckPaste;
        /// <summary>
        /// プレイリストのパターン貼り付けが有効かどうか
        /// </summary>
        public bool CheckPaste
        {
            get
            {
                return _CheckPaste;
            }
            set
            {
                _CheckPaste = value;
                NotifyPropertyChanged();
            }
        }

        private bool _CheckDel;
        /// <summary>
        /// プレイリストのパターン削除が有効かどうか
        /// </summary>
        public bool CheckDel
        {
            get
            {
                return _CheckDel;
            }
            set
            {
                _CheckDel = value;
                NotifyPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public PlaylistPattern(int id, string name)
        {

            _Id = id;
            _Name = name;
            _Volume = 8;

            // Copy starts enabled only for a named playlist, and delete starts off. Paste follows
            // PlaylistViewModel.Instance.PasteFlg, which must already exist.
            if (name == "")
            {
                _CheckCopy = false;
            }
            else
            {
                _CheckCopy = true;
            }
            _CheckPaste = PlaylistViewModel.Instance.PasteFlg;
            _CheckDel = false;
            // Created after the fields above; the Name setter dereferences it.
            StepList = new ObservableCollection<PlaylistStep>();
        }

        /// <summary>
        /// プレイリスト内のステップリストを取得します
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<PlaylistStep> GetStepList()
        {
            return StepList;
        }
        /// <summary>
        /// プレイリストが持つステップ数を取得します
        /// </summary>
        /// <returns></returns>
        public Int32 GetStepNum
        {
            get
            {
                return StepList.Count;
            }
        }
        /// <summary>
        /// プレイリストにステップを追加します
        /// </summary>
        /// <param name="step"></param>
        public void AddStep(PlaylistStep step)
        {
            // Steps beyond 100 are ignored without an error. Adding enables delete and copy and
            // recomputes the total using the internal lists.
            if (StepList.Count < 100)
            {
                CheckDel = true;
                CheckCopy = true;
                StepList.Add(step);
                CheckPlayTime();

            }
        }
        /// <summary>
        /// プレイリストからステップを全て削除します
        /// </summary>
        public void DelStep()
        {
            // Only empties the list; PlayTimeSec, PlayTimeStr and the copy and delete flags keep
            // their values until something else updates them.
            StepList.Clear();
        }

        /// <summary>
        /// When internallist is true the Internal lists are used, and when false the External
        /// lists, except that internal-folder preset files always use the preset list.
        /// </summary>
        public void CheckPlayTime(bool internallist = true)
        {
            long totalSecond = 0;

            ObservableCollection<AudioFileList> filelist;
            foreach (PlaylistStep step in this.StepList)
            {
                // Blank time counts even when no matching file is found for the step.
                totalSecond += (step.BlankMin * 60) + step.BlankSec;
                // Type 1 reads chime lists, type 2 announce lists, and any other value BGM lists.
                if (step.Type == 1)
                {
                    if (step.SrcFolder == (int)FileFolderType.INTERNAL)
                    {
                        if (step.Preset == (int)PresetType.PRESET)
                        {
                            filelist = AudioFileViewModel.Instance.InternalPresetChimeList;
                        }
                        else if (internallist)
                        {
                            filelist = AudioFileViewModel.Instance.InternalMemChimeList;
                        }
                        else
                        {
                            filelist = AudioFileViewModel.Instance.ExternalMemChimeList;
                        }
                    }
                    else
                    {
                        if (internallist)
                        {
                            filelist = AudioFileViewModel.Instance.InternalSdChimeList;
                        }
                        else
                        {
                            filelist = AudioFileViewModel.Instance.ExternalSdChimeList;
                        }
                    }
                }
                else if (step.Type == 2)
                {
                    if (step.SrcFolder == (int)FileFolderType.INTERNAL)
                    {
                        if (step.Preset == (int)PresetType.PRESET)
                        {
                            filelist = AudioFileViewModel.Instance.InternalPresetAnnounceList;
                        }
                        else if (internallist)
                        {
                            filelist = AudioFileViewModel.Instance.InternalMemAnnounceList;
                        }
                        else
                        {
                            filelist = AudioFileViewModel.Instance.ExternalMemAnnounceList;
                        }
                    }
                    else
                    {
                        if (internallist)
                        {
                            filelist = AudioFileViewModel.Instance.InternalSdAnnounceList;
                        }
                        else
                        {
                            filelist = AudioFileViewModel.Instance.ExternalSdAnnounceList;
                        }
                    }
                }
                else
                {
                    if (step.SrcFolder == (int)FileFolderType.INTERNAL)
                    {
                        if (step.Preset == (int)PresetType.PRESET)
                        {
                            filelist = AudioFileViewModel.Instance.InternalPresetBgmList;
                        }
                        else if (internallist)
                        {
                            filelist = AudioFileViewModel.Instance.InternalMemBgmList;
                        }
                        else
                        {
                            filelist = AudioFileViewModel.Instance.ExternalMemBgmList;
                        }
                    }
                    else if (internallist)
                    {
                        filelist = AudioFileViewModel.Instance.InternalSdBgmList;
                    }
                    else
                    {
                        filelist = AudioFileViewModel.Instance.ExternalSdBgmList;
                    }
                }

                // A null list adds nothing beyond the blank time.
                if (filelist != null)
                {
                    foreach (AudioFileList item in filelist)
                    {
                        // The first item whose Number equals step.Id is used, and later duplicates
                        // are ignored. Example: blank 0:10 with a 1:30 file plus blank 0:05 with a
                        // 0:40 file totals 145 seconds, shown as "2分25秒".
                        if (item.Number == step.Id)
                        {
                            totalSecond += (item.minute * 60) + item.second;
                            break;
                        }
                    }
                }
            }

            // Stores the sum; its setter also builds PlayTimeStr from the same value.
            PlayTimeSec = totalSecond;

            string tmpSec = (totalSecond % 60).ToString("00");
            string tmpMin = (totalSecond / 60).ToString("0");
            PlayTimeStr = tmpMin + "分" + tmpSec + "秒";
        }
    }


    /// <summary>
    /// Blank interval parts held as strings, as are all values in these three holder classes.
    /// </summary>
    public class BlankSetting
    {
        public string minute { get; set; }
        public string second { get; set; }
        public string milisec { get; set; }
    }
    public class PlaylistStepSetting
    {
        public string type { get; set; }
        public string src { get; set; }
        public string media { get; set; }
        public string id { get; set; }
        public string volume { get; set; }
        public BlankSetting blank { get; set; }
    }
    /// <summary>
    /// Whole-playlist holder whose step array carries PlaylistStepSetting entries.
    /// </summary>
    public class PlaylistDetailSetting
    {
        public string id { get; set; }
        public string name { get; set; }
        public string volume { get; set; }
        public PlaylistStepSetting[] step { get; set; }
    }
}
