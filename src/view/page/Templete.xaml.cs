/*
 * User control that implements IOverlayDark explicitly: Show makes its overlay element visible and
 * Hide collapses it, so callers reach both only through the interface.
 */
using DTDR_Next.utl;
using System.Windows;
using System.Windows.Controls;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// templete.xaml の相互作用ロジック
    /// </summary>
    public partial class Templete : UserControl, IOverlayDark
    {
        public Templete()
        {
            InitializeComponent();
        }

        void IOverlayDark.Show()
        {
            overlay.Visibility = Visibility.Visible;
        }
        void IOverlayDark.Hide()
        {
            overlay.Visibility = Visibility.Collapsed;
        }
    }
}
