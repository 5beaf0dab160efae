/*
 * A window that reports whether one audio file is referenced anywhere in the current settings. The
 * file is identified by the list tab it was opened from, its kind and its number. The constructor
 * runs all four checks once: playlists, daily patterns, function keys and control inputs. Each
 * check turns the tab into a preset/folder pair, scans a list held by MainViewModel.Instance and
 * stops at the first match. The results are shown as fixed labels and are not refreshed while the
 * window stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DTDR_Next.model;
using DTDR_Next.vm;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// UsageState.xaml の相互作用ロジック
    /// </summary>
    public partial class UsageState : Window
    {
        /// <summary>
        /// Tab index, mapped to a preset type and a storage folder by the Get...Param methods;
        /// values other than 1 and 2 are treated like 0.
        /// </summary>
        private readonly int _list;
        /// <summary>
        /// File kind as a TypeKind value; some of the searched lists store it offset by one, so
        /// each check adjusts it as needed.
        /// </summary>
        private readonly int _kind;
        private readonly int _no;


        /// <summary>
        /// Every label is filled here, so the view-model lists must already be loaded before the
        /// window is created.
        /// </summary>
        public UsageState(int list, int kind, int no)
        {
            InitializeComponent();
            _list = list;
            _kind = kind;
            _no = no;
            TBName.Text = GetAudioFileListName();
            UsagePlayList.Content = GetUsageText(IsUsagePlayList());
            UsagePattern.Content = GetUsageText(IsUsagePattern());
            UsageFunction.Content = GetUsageText(IsUsageFunction());
            UsageControl.Content = GetUsageText(IsUsageControl());
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The tab decides which preset/folder pair is passed to the lookup; when no file is found,
        /// the name box shows an empty string.
        /// </summary>
        private string GetAudioFileListName()
        {
            int preset;
            int internalsd;
            GetPlayListParam(out preset, out internalsd);

            var af = AudioFileViewModel.Instance.GetFileInfo(_kind, _no, preset, internalsd, false);
            if (af == null)
            {
                return "";
            }

            return af.Name;
        }

        #region プレイリスト使用チェック用

        /// <summary>
        /// Tab 0 gives PRESET/INTERNAL, tab 1 gives USER/INTERNAL and tab 2 gives USER/SD. The
        /// default label shares case 0, so any other index, such as 7, also yields PRESET/INTERNAL.
        /// </summary>
        private void GetPlayListParam(out int preset, out int internalsd)
        {
            switch (_list)
            {
                default:
                case 0:// 音声リストタブ
                    preset = (int)PresetType.PRESET;
                    internalsd = (int)FileFolderType.INTERNAL;
                    break;
                case 1:// チャイムリストタブ
                    preset = (int)PresetType.USER;
                    internalsd = (int)FileFolderType.INTERNAL;
                    break;
                case 2:// BGMリストタブ
                    preset = (int)PresetType.USER;
                    internalsd = (int)FileFolderType.SD;
                    break;
            }
        }
        /// <summary>
        /// Gives the same mapping as GetPlayListParam and is kept separate for the daily-pattern
        /// check.
        /// </summary>
        private void GetPatternParam(out int preset, out int internalsd)
        {
            switch (_list)
            {
                default:
                case 0:// 音声リストタブ
                    preset = (int)PresetType.PRESET;
                    internalsd = (int)FileFolderType.INTERNAL;
                    break;
                case 1:// チャイムリストタブ
                    preset = (int)PresetType.USER;
                    internalsd = (int)FileFolderType.INTERNAL;
                    break;
                case 2:// BGMリストタブ
                    preset = (int)PresetType.USER;
                    internalsd = (int)FileFolderType.SD;
                    break;
            }
        }
        /// <summary>
        /// Maps the result of a check to one of two fixed label texts.
        /// </summary>
        private String GetUsageText(Boolean isUsage)
        {
            if (!isUsage)
            {
                return "使用なし";
            }

            return "使用あり";
        }

        /// <summary>
        /// AUDIO and CHIME files are searched in the chime playlists with a type match. AREA files
        /// are searched in the BGM playlists without one. Any other kind returns false without
        /// scanning.
        /// </summary>
        private bool IsUsagePlayList()
        {
            int preset;
            int internalsd;
            GetPlayListParam(out preset, out internalsd);

            if (_kind == (int)TypeKind.AUDIO || _kind == (int)TypeKind.CHIME)
            {
                foreach (var p in MainViewModel.Instance.PlaylistPatternListChime)
                {
                    foreach (var s in p.StepList)
                    {
                        // typeはTypeKindの定義と異なるため、+1して補正する
                        if (s.Type != _kind + 1 || s.Id != _no || s.Preset != preset || s.SrcFolder != internalsd)
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            else if (_kind == (int)TypeKind.AREA)
            {
                // BGM playlist steps are matched on id, preset and folder only, since this list
                // holds only AREA files.
                foreach (var p in MainViewModel.Instance.PlaylistPatternListBgm)
                {
                    foreach (var s in p.StepList)
                    {
                        if (s.Id != _no || s.Preset != preset || s.SrcFolder != internalsd)
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the playlist check, StepType is compared with _kind directly, without the +1
        /// offset.
        /// </summary>
        private bool IsUsagePattern()
        {
            int preset;
            int internalsd;
            GetPatternParam(out preset, out internalsd);

            foreach (var p in MainViewModel.Instance.DailyPatternList)
            {
                foreach (var s in p.StepList)
                {
                    // Steps with UsePlayList equal to 1 are skipped, so only steps with other
                    // values are compared against this file.
                    if (s.UsePlayList == 1)
                    {
                        continue;
                    }
                    if (s.StepType != _kind || s.PlayNo != _no || s.Preset != preset || s.FileFolder != internalsd)
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion


        #region ファンクション鍵リスト使用チェック用

        /// <summary>
        /// Function-key entries store the kind unchanged. For example, tab 2 with number 5 matches
        /// an entry with Type equal to _kind, PlayNo 5, USER preset and the SD folder.
        /// </summary>
        private bool IsUsageFunction()
        {
            int type;
            int media;
            int preset;
            GetFunctionKeyListParam(out type, out media, out preset);

            foreach (var fkData in MainViewModel.Instance.FunctionKeyList)
            {
                if (fkData.Type != type || fkData.PlayNo != _no || fkData.Preset != preset || fkData.FileFolder != media)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the kind unchanged as the type, plus the same tab mapping as the other checks,
        /// in media/preset order.
        /// </summary>
        private void GetFunctionKeyListParam(out int type, out int media, out int preset)
        {
            type = _kind;
            switch (_list)
            {
                default:
                case 0:// 音声リストタブ
                    media = (int)FileFolderType.INTERNAL;
                    preset = (int)PresetType.PRESET;
                    break;
                case 1:// チャイムリストタブ
                    media = (int)FileFolderType.INTERNAL;
                    preset = (int)PresetType.USER;
                    break;
                case 2:// BGMリストタブ
                    media = (int)FileFolderType.SD;

                    preset = (int)PresetType.USER;
                    break;
            }
        }
        #endregion

        #region コントロール入力リスト使用チェック用

        /// <summary>
        /// Control-input entries are matched on input type, number, preset and folder; an empty
        /// list returns false.
        /// </summary>
        private bool IsUsageControl()
        {
            foreach (var ctData in MainViewModel.Instance.CtrlInputList)
            {
                int type;
                int media;
                int preset;
                GetControlInputListParam(out type, out media, out preset);


                if (ctData.InputType != type || ctData.PlayNo != _no || ctData.Preset != preset || ctData.FileFolder != media)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Control inputs store the kind offset by one, like chime playlist steps, so AUDIO is
        /// compared as AUDIO + 1.
        /// </summary>
        private void GetControlInputListParam(out int type, out int media, out int preset)
        {
            type = _kind + 1;
            switch (_list)
            {
                default:
                case 0:// 音声リストタブ
                    media = (int)FileFolderType.INTERNAL;
                    preset = (int)PresetType.PRESET;
                    break;
                case 1:// チャイムリストタブ
                    media = (int)FileFolderType.INTERNAL;
                    preset = (int)PresetType.USER;
                    break;
                case 2:// BGMリストタブ
                    media = (int)FileFolderType.SD;
                    preset = (int)PresetType.USER;
                    break;
            }
        }
        #endregion
    }
}
