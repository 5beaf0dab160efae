/*
 * A menu control with three expanders (Open, Save, Edit) that act as an accordion, and buttons
 * that pass project work to the shared MainViewModel singleton. Expanding any one expander
 * collapses the other two. The create, import and ZS600 buttons await the view model's async
 * methods. Save-as is called directly. Print and version each open a modal dialog owned by the
 * view model's main owner.
 */
using System.Windows;
using System.Windows.Controls;
using DTDR_Next.view.page;
using DTDR_Next.vm;

namespace DTDR_Next.Control
{
    public partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            InitializeComponent();
            // Only the Edit and Save expanders get the singleton as DataContext, so bindings
            // inside those two resolve against it.
            this.Expan_Edit.DataContext = MainViewModel.Instance;
            this.Expan_Save.DataContext = MainViewModel.Instance;
        }

        /// <summary>
        /// Each Expanded handler closes the other two, so at most one expander is open after any
        /// user expansion.
        /// </summary>
        private void Expan_Open_Expanded(object sender, RoutedEventArgs e)
        {
            this.Expan_Save.IsExpanded = false;
            this.Expan_Edit.IsExpanded = false;
        }

        private void Expan_Save_Expanded(object sender, RoutedEventArgs e)
        {
            this.Expan_Open.IsExpanded = false;
            this.Expan_Edit.IsExpanded = false;
        }

        private void Expan_Edit_Expanded(object sender, RoutedEventArgs e)
        {
            this.Expan_Open.IsExpanded = false;
            this.Expan_Save.IsExpanded = false;
        }

        /// <summary>
        /// Awaited so the UI thread keeps pumping while the view model creates the project folder.
        /// </summary>
        private async void NewProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            await MainViewModel.Instance.CreateProjectFolder();
        }

        private async void ImportProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            await MainViewModel.Instance.ImportProjectFolder();
        }

        private async void ImportZs600Btn_Click(object sender, RoutedEventArgs e)
        {
            await MainViewModel.Instance.OpenZs600Project();
        }

        private void SaveAsBtn_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.SaveAsProject();
        }

        private void PrintBtn_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the print dialog closes, and Owner keeps the
            // dialog tied to the main owner.
            new PrintSetting() { Owner = MainViewModel.Instance.MainOwner }.ShowDialog();
        }

        private void VersionBtn_Click(object sender, RoutedEventArgs e)
        {
            new versionWindow() { Owner = MainViewModel.Instance.MainOwner }.ShowDialog();
        }
    }
}
