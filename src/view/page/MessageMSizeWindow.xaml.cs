/*
 * Presents a title and message in a confirmation window and records in Result which of two buttons
 * closed it. Title and message are bound from the window itself as DataContext, and each setter
 * raises a change notification. Callers read Result after the window closes. It starts false, so
 * any way of closing other than the OK button reports false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// MessageMSizeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageMSizeWindow : Window, INotifyPropertyChanged
    {
        string _DisplayMessage;
        string _WindowTitle;

        

        /// <summary>
        /// An empty property name tells WPF that all properties changed, so the parameterless calls
        /// in both setters refresh every binding.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public MessageMSizeWindow(string title, string msg)
        {
            InitializeComponent();
            DataContext = this;

            WindowTitle = title;
            DisplayMessage = msg;

            Result = false;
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


        /// <summary>
        /// True only after OkBtn_Click.
        /// </summary>
        public bool Result { get; set; }


        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            this.Close();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            this.Close();
        }
    }
}
