/*
 * Code-behind for the CustomTextBox control; the constructor only loads its XAML-defined content.
 */
namespace DTDR_Next.Control
{
    /// <summary>
    /// CustomTextBox.xaml 的互動邏輯
    /// </summary>
    public partial class CustomTextBox
    {
        public CustomTextBox()
        {
            InitializeComponent();
        }
    }
}
