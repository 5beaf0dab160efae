using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DTDR_Next.vm;

namespace DTDR_Next.utl
{
    /// <summary>
    /// ZS600B の音源フォルダの取り込み。フォルダ直下の .jav / .wav を名前順に、開いているプロジェクトの
    /// SDカードのリストへ登録する。ファイル名に "bgm" を含むものはBGM、それ以外はチャイム。
    /// </summary>
    public class Import600b
    {
        public static Import600b Instance { get; private set; }

        public Import600b()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns true when at least one file was registered. Files that hashCheck refuses or
        /// that can't be read are skipped; an error ends the import.
        /// </summary>
        public async Task<bool> JavFolderImport(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return false;
            }
            AudioFileViewModel audioVM = AudioFileViewModel.Instance;
            EditAudioViewModel editVM = EditAudioViewModel.Instance;
            bool imported = false;

            try
            {
                var files = Directory.GetFiles(folder)
                    .Where(f => Path.GetExtension(f).ToLower() == ".jav" || Path.GetExtension(f).ToLower() == ".wav")
                    .OrderBy(f => f, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    // type 0: chime (SD chime list 7), 1: bgm (SD bgm list 9), as ImportAudioWithoutGui
                    int type = Path.GetFileName(file).ToLower().Contains("bgm") ? 1 : 0;
                    int listType = (type == 0) ? (int)AudioFileViewModel.LIST_TYPE.SD_CHIME : (int)AudioFileViewModel.LIST_TYPE.SD_BGM;
                    int no = audioVM.GetFreeNumber(listType);

                    // The conversion runs off the UI thread; the list is changed back on it.
                    string saved = await Task.Run(() => editVM.ImportAudioWithoutGui(file, type, no));
                    if (saved == null)
                    {
                        continue;
                    }
                    string name = CharacterCode.CheckMojiRemoveFobid(Path.GetFileNameWithoutExtension(file));
                    name = CharacterCode.CheckMojiLength(name, 24);
                    audioVM.RegistFile(listType, no, name, editVM.FileChannel, editVM.FileMin, editVM.FileSec, saved);
                    imported = true;
                }
            }
            catch (Exception e)
            {
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.ERROR, e.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(JKPILOG.LogLevel.DEBUG, e.StackTrace);
            }
            return imported;
        }
    }
}
