/*
 * WPF user control whose entire visual content is declared in its XAML.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintCtrlIn.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintCtrlIn : UserControl {
        public PrintCtrlIn() {
            // Builds the element tree from that markup.
            InitializeComponent();
        }
    }
}
