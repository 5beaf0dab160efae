/*
 * WPF user control with no behavior of its own beyond its markup.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintUnitInf1.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintUnitInf1 : UserControl {
        public PrintUnitInf1() {
            // Instantiates the elements described in the paired XAML file.
            InitializeComponent();
        }
    }
}
