/*
 * A modal picker for one daily pattern from MainViewModel's shared DailyPatternList. Selecting a
 * row fills SelectName, SelectStep and SelectOut, which the XAML binds through the window's own
 * DataContext, and enables the OK button. The OK button or a double-click on a row copies the
 * row's Id into SelectNo, sets IsOK and closes the window. The caller reads IsOK and SelectNo
 * after the window closes, and any other way of closing leaves IsOK false. The info button opens a
 * StepWindow for the highlighted pattern without closing the picker.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace DTDR_Next.view.page
{
    /// <summary>
    /// SelectPatternWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectPatternWindow : Window,System.ComponentModel.INotifyPropertyChanged
    {
        #region プロパティ変更通知

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Each setter calls this with the default empty name, and WPF reads an empty property name
        /// as "every property changed", so all bindings on the window refresh on each change.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion



        MainViewModel _MainVM;

        /// <summary>
        /// Window_Loaded resets this to false, and it becomes true only when a row is confirmed, so
        /// the caller can tell a confirmed choice from a cancel.
        /// </summary>
        public bool IsOK = false;

        /// <summary>
        /// 選択したパターンのNO
        /// </summary>
        public int SelectNo = 0;

        private String? _SelectName = "";
        private String? _SelectStep = "";
        private String? _SelectOut = "";

        /// <summary>
        /// The number passed in becomes the initial SelectNo and is what the caller gets back if
        /// the window closes without a confirmed choice.
        /// </summary>
        public SelectPatternWindow(int no)
        {
            InitializeComponent();

            _MainVM = MainViewModel.Instance;

            this.PatternSelectList.ItemsSource = _MainVM.DailyPatternList;
            SelectNo = no;

            // The window is its own DataContext so that the XAML can bind to the Select*
            // properties below.
            this.DataContext = this;

            
        }

        public String? SelectName
        {
            get { return _SelectName; }
            set
            {
                _SelectName = value;
                NotifyPropertyChanged();
            }
        }
        public String? SelectStep
        {
            get { return _SelectStep; }
            set
            {
                _SelectStep = value;
                NotifyPropertyChanged();
            }
        }
        public String? SelectOut
        {
            get { return _SelectOut; }
            set
            {
                _SelectOut = value;
                NotifyPropertyChanged();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsOK = false;
        }

        /// <summary>
        /// 設定ボタンの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected the click does nothing and the window stays open.
            DailyPattern? item = this.PatternSelectList.SelectedItem as DailyPattern;
            if (item == null) { return; }

            SelectNo = item.Id;

            IsOK = true;
            this.Close();
        }


        private void PatternList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DailyPattern? item = this.PatternSelectList.SelectedItem as DailyPattern;
            if (item == null) { return; }

            SelectNo = item.Id;

            IsOK = true;
            this.Close();
        }

        private void PatternList_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DailyPattern? item = this.PatternSelectList.SelectedItem as DailyPattern;
            if (item == null)
            {
                return;
            }

            OkButton.IsEnabled = true;

            SelectName = item.Name;
            SelectStep = item.StepNum.ToString();
            // The output value gets a unit suffix, so an Output of 5 is shown as "5元".
            SelectOut = item.Output.ToString() + "元";
        }

        private void PtnInfoViewBtn_Click(object sender, RoutedEventArgs e)
        {
            DailyPattern? item = this.PatternSelectList.SelectedItem as DailyPattern;
            if (item == null) { return; }

            // The step window is owned by the main owner window and gets only the pattern Id to
            // look up.
            StepWindow _StepWindow = new StepWindow(item.Id);
            _StepWindow.Owner = _MainVM.MainOwner;
            DialogHelper.Show(_StepWindow);

        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing here leaves IsOK false, so the caller treats it as a cancel.
            this.Close();
        }
    }
}
