/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintUnitInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintUnitInfo : UserControl {
        public PrintUnitInfo() {
            // Generated method that parses and applies the paired markup.
            InitializeComponent();
        }
    }
}
