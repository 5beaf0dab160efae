/*
 * Keeps a paste flag for the chime and BGM playlist pattern lists and passes a changed song ID to
 * a view callback. The Set methods mark every pattern in one of MainViewModel's two lists with
 * CheckPaste and raise PasteFlg, and the Clear methods undo both. ChangeType stores the number in
 * changeNo before it invokes ViewsideAction, so the callback reads the new value.
 */
using System;
using System.Windows;

namespace DTDR_Next.vm
{
    internal class PlaylistViewModel
    {
        private MainViewModel _MainVM;
        public static PlaylistViewModel Instance { get; private set; }
        public PlaylistViewModel()
        {
            // Instance points at the most recently built object; MainViewModel must already exist,
            // since its Instance is read only here.
            Instance = this;
            _MainVM = MainViewModel.Instance;
        }

        private bool _PasteFlg = false;
        public bool PasteFlg { get => _PasteFlg; set => _PasteFlg = value; }

        /// <summary>
        /// チャイムコピーの表示設定
        /// </summary>
        public void ChimeCopyFlgSet()
        {
            foreach (var item in _MainVM.PlaylistPatternListChime)
            {
                item.CheckPaste = true;
            }
            // PasteFlg is shared by both lists, so clearing either list lowers it.
            PasteFlg = true;
        }
        
        /// <summary>
        /// チャイムコピーの表示クリア
        /// </summary>
        public void ChimeCopyFlgClear()
        {
            foreach (var item in _MainVM.PlaylistPatternListChime)
            {
                item.CheckPaste = false;
            }
            PasteFlg = false;
        }

        /// <summary>
        /// BGMコピーの表示設定
        /// </summary>
        public void BgmCopyFlgSet()
        {
            foreach (var item in _MainVM.PlaylistPatternListBgm)
            {
                item.CheckPaste = true;
            }
            PasteFlg = true;
        }

        /// <summary>
        /// BGMコピーの表示クリア
        /// </summary>
        public void BgmCopyFlgClear()
        {
            foreach (var item in _MainVM.PlaylistPatternListBgm)
            {
                item.CheckPaste = false;
            }
            PasteFlg = false;
        }

        /// <summary>
        /// 楽曲ID変更後の通知対応関連
        /// </summary>
        /// <param name="no">楽曲ID</param>
        public void ChangeType(int no)
        {
            changeNo = no;
            // With no callback set, only changeNo changes.
            ViewsideAction?.Invoke();
        }

        public int changeNo { get; private set; }
        public Action ViewsideAction { get; set; }
    }

}
