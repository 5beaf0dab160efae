/*
 * User control code-behind; everything visible is defined in the XAML file.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintUnitInf2.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintUnitInf2 : UserControl {
        public PrintUnitInf2() {
            // Loads that markup so its elements exist.
            InitializeComponent();
        }
    }
}
