/*
 * Places the main window at the screen's top-left corner, binds it to the shared main view model,
 * and minimizes it when its button is clicked.
 */
using DTDR_Next.vm;
using System.Windows;

namespace DTDR_Next.view
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow {
        public MainWindow()
        {
            InitializeComponent();
            // Manual placement makes WPF use the Top and Left values set below.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Top = 0;
            this.Left = 0;
            DataContext = MainViewModel.Instance;
        }

        private void MinimizeBtn_Click(object sender, RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }
    }
}
