/*
 * WPF user control; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintPattern.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintPattern : UserControl {
        public PrintPattern() {
            // Generated from the paired XAML during the build.
            InitializeComponent();
        }
    }
}
