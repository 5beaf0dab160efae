/*
 * Code-behind for a user control declared entirely in XAML markup.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintYear.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintYear : UserControl {
        public PrintYear() {
            // Builds the control's content from that markup.
            InitializeComponent();
        }
    }
}
