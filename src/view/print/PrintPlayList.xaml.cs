/*
 * Code-behind for a user control whose content and layout come from XAML.
 */
using System.Windows.Controls;

namespace DTDR_Next.view.print {
    /// <summary>
    /// PrintPlayList.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintPlayList : UserControl
    {
        public PrintPlayList() {
            // Creates the XAML-declared child elements.
            InitializeComponent();
        }
    }
}
