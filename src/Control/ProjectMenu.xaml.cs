/*
 * A project list with a delete button. Changing the selection saves the current project. When an
 * item is selected, the control shows a wait cursor, disconnects, opens the project by title,
 * clears the selection and logs the open. Mouse movement records the index of the item under the
 * pointer in listNo. The delete button acts on that index: it refuses the project that is
 * currently open and asks for confirmation first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DTDR_Next.model;
using DTDR_Next.view.page;
using DTDR_Next.vm;

namespace DTDR_Next.Control
{
    /// <summary>
    /// ProjectMenu.xaml の相互作用ロジック
    /// プロジェクトリストを保持するリストボックスのイベント定義
    /// </summary>
    public partial class ProjectMenu : UserControl
    {
        private readonly MainViewModel _MainVM; // ViewModel
        /// <summary>
        /// Index of the item last under the pointer. It starts at 0, which points at the first item
        /// until the mouse moves. It becomes -1 when the hovered item's DataContext is not found in
        /// Items.
        /// </summary>
        private int listNo;

        public ProjectMenu()
        {
            InitializeComponent();
            _MainVM = MainViewModel.Instance;
        }

        /// <summary>
        /// プロジェクトの違いがあったらプロジェクトを切り替える
        /// 切り替えと同時にラベルと画像を作り直して保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 保存
            await _MainVM.ShutDownSave().ConfigureAwait(true);

            // 選択なら選択項目を開く
            string? titleName = null;
            // The save above runs on every selection change, including the one caused by resetting
            // SelectedIndex below. That second call sees a null SelectedItem, so after saving it
            // does nothing more.
            ProjectDataModel? model = listProject.SelectedItem as ProjectDataModel;
            if (model != null)
            {
                // タイトルのマウスカーソルを砂時計にする
                utl.AutoResetWaitCursor.Start();

                // 切断
                await _MainVM.ShutDownDisconnect();

                // プロジェクトオープン
                _MainVM.OpenProject(model.Title);
                // Clearing the selection lets a later click on the same project raise
                // SelectionChanged again.
                listProject.SelectedIndex = -1;
                titleName = $"プロジェクトOPEN[{model.Title}]";
                _MainVM.JkpiLog.OutputLog(global::JKPILOG.LogLevel.Infomation, titleName);
            }
        }
        private void ProjDelBtn_Click(object sender, RoutedEventArgs e)
        {
            // A negative listNo means the pointer's item was not in Items, so nothing is deleted.
            if (0 <= listNo)
            {
                ProjectDataModel? project = listProject.Items[listNo] as ProjectDataModel;
                if (project != null)
                {
                    // The hovered project is compared with the open one by title only.
                    if (project.Title == _MainVM.Title)
                    {
                        MessageWindow msg1 = new("エラー", "現在開いているプロジェクトです。") { Owner = _MainVM.MainOwner };
                        _ = msg1.ShowDialog();
                        return;
                    }
                    MessageWindow msg = new("確認", $"{project.Title} プロジェクトを削除しますか？", (int)MESSAGE_BOX_TYPE.YES_NO) { Owner = _MainVM.MainOwner };
                    msg.ShowDialog();
                    // Result is true only when the user confirms in the yes/no dialog.
                    if (msg.Result == true)
                    {
                        string title;
                        //プロジェクト削除
                        title = $"プロジェクト削除[{project.Title}]";
                        _MainVM.DeleteProject(project);
                        _MainVM.JkpiLog.OutputLog(global::JKPILOG.LogLevel.Infomation, title);
                    }
                }
            }
        }
        private void listProject_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The hit test returns the innermost visual under the pointer, such as a text
                // element, so the loop walks up to the enclosing ListBoxItem.
                HitTestResult hitTest = VisualTreeHelper.HitTest(listProject, Mouse.GetPosition(listProject));

                if (hitTest != null)
                {
                    var visualHit = hitTest.VisualHit;

                    // マウス位置の項目の検索
                    while ((visualHit != null) && ((visualHit is ListBoxItem) == false))
                    {
                        visualHit = VisualTreeHelper.GetParent(visualHit);
                    }


                    if (visualHit != null)
                    {
                        // If the pointer is over empty list area, no ListBoxItem is found and
                        // listNo keeps its previous value.
                        listNo = listProject.Items.IndexOf(((ListBoxItem?)visualHit)?.DataContext);
                    }

                }
            }
            catch (Exception erorr)
            {
                // Exceptions are logged, the message as Critical and the stack trace as Debug, and
                // are not rethrown.
                _MainVM.JkpiLog.OutputLog(global::JKPILOG.LogLevel.Critical, erorr.Message);
                _MainVM.JkpiLog.OutputLog(global::JKPILOG.LogLevel.Debug, erorr.StackTrace);
            }
        }
    }
}
