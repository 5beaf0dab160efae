/*
 * Shows a draggable message window whose buttons depend on msgType: a single OK button, a yes/no
 * pair, or a three-way save prompt. It reports the choice through Result, SaveResult and
 * ResultNoSave. Title and message are bound from the window itself as DataContext. To shift the
 * window, callers call SetPosition before it loads, and Window_Loaded then adds the stored offsets
 * to the window's starting position.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// MessageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageWindow : Window, INotifyPropertyChanged
    {
        string _DisplayMessage;
        string _WindowTitle;


        /// <summary>
        /// Offsets added to Left and Top once the window loads; zero means no shift.
        /// </summary>
        private int moveX;
        private int moveY;

        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public MessageWindow(string title, string msg, int msgType = (int)MESSAGE_BOX_TYPE.OK)
        {
            InitializeComponent();
            DataContext = this;

            moveX = 0;
            moveY = 0;

            WindowTitle = title;
            DisplayMessage = msg;

            // Any msgType other than OK or YES_NO falls through to the save-prompt layout. That
            // layout relabels and widens OK and Cancel and makes the no-save button visible.
            if(msgType == (int)MESSAGE_BOX_TYPE.OK)
            {
                OkBtn.Content = "OK";
                CancelBtn.Visibility = Visibility.Collapsed;
            }
            else if (msgType == (int)MESSAGE_BOX_TYPE.YES_NO)
            {
                OkBtn.Content = "はい";
            }
            else
            {
                OkBtn.Content = "保存する";
                OkBtn.Width = 80;
                CancelBtn.Content = "キャンセル";
                CancelBtn.Width = 100;

                NoSaveBtn.Visibility = Visibility.Visible;

                
            }



            Result = false;
            ResultNoSave = false;

            //ウィンドウ移動
            MouseLeftButtonDown += (s, e) =>
            {
                DragMove();
            };
        }

        /// <summary>
        /// Only stores the offsets; they are applied in Window_Loaded, so this must be called
        /// before the window is shown. The values are relative: a window loading at Left 300 with
        /// SetPosition(40, -20) ends at Left 340 and 20 units higher.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            moveX = x;
            moveY = y;
        }

        public string DisplayMessage
        {
            get
            {
                return _DisplayMessage;
            }
            set
            {
                _DisplayMessage = value;
                this.NotifyPropertyChanged();
            }
        }
        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }
            set
            {
                _WindowTitle = value;
                this.NotifyPropertyChanged();
            }
        }

        public bool Result { get; set; }

        //保存結果　0 = キャンセル　1 = 保存する　2 = 保存しない
        public int SaveResult { get; set; }

        public bool ResultNoSave { get; set; }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            //保存する
            SaveResult = (int)SELECT_SAVE_RESULT.RESULT_SAVE;
            this.Close();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            //キャンセル
            SaveResult = (int)SELECT_SAVE_RESULT.RESULT_CANCEL;
            Result = false;
            ResultNoSave = true;
            this.Close();
        }
        
        /// <summary>
        /// Sets only SaveResult, so Result and ResultNoSave keep their constructor value of false.
        /// </summary>
        private void NoSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            //保存しない
            SaveResult = (int)SELECT_SAVE_RESULT.RESULT_NO_SAVE;
            this.Close();
        }
        /// <summary>
        /// Unlike CancelBtn_Click, this leaves ResultNoSave untouched, so it stays false.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            //キャンセル
            SaveResult = (int)SELECT_SAVE_RESULT.RESULT_CANCEL;
            Result = false;
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left += moveX;
            this.Top += moveY;
        }
    }
}
