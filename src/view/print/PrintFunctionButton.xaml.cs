/*
 * User control code-behind that holds no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintFunctionButton.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintFunctionButton : UserControl {
        public PrintFunctionButton() {
            // Without this call the control would show nothing.
            InitializeComponent();
        }
    }
}
