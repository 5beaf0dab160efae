/*
 * Shows a draggable message window whose title and message come from the constructor and reach the
 * XAML through data binding. The window is its own DataContext, and each property setter raises
 * PropertyChanged so the bound controls refresh. The only response offered is closing the window,
 * and nothing is reported back to the caller.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// MessageLSizeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageLSizeWindow : Window, INotifyPropertyChanged
    {
        string _DisplayMessage;
        string _WindowTitle;

        
        /// <summary>
        /// Raises PropertyChanged with an empty name by default. WPF treats that as every property
        /// on the source having changed, so either setter refreshes both bindings.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public MessageLSizeWindow(string title, string msg)
        {
            InitializeComponent();
            DataContext = this;

            WindowTitle = title;
            DisplayMessage = msg;


            //ウィンドウ移動
            MouseLeftButtonDown += (s, e) =>
            {
                DragMove();
            };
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


        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
