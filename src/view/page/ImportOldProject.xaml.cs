/*
 * Confirmation window where OK runs MainViewModel's ConvertZs600bProject and Cancel closes without
 * converting.
 */
namespace DTDR_Next.view.page;
using System.Windows;
using System.Windows.Controls;

public partial class ImportOldProject : Window
{
    public ImportOldProject()
    {
        InitializeComponent();
    }
    private async void OkBtn_Click(object sender, RoutedEventArgs e)
    {
        // Close runs only after the awaited conversion completes.
        await DTDR_Next.vm.MainViewModel.Instance.ConvertZs600bProject(); this.Close();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
