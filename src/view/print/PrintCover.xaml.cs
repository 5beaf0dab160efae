using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;

namespace DTDR_Next.view.print
{
    /// <summary>
    /// PrintCover.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintCover : UserControl
    {

        public string ProjName { get; private set; }
        public string PrintDate { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrintCover()
        {
            InitializeComponent();

            ProjName = vm.MainViewModel.Instance.Title;
            DateTime dt = DateTime.Now;
            // Parts are not zero-padded, so month 3, day 5 prints as year/3/5 rather than
            // year/03/05.
            PrintDate = dt.Year.ToString()+"/"+dt.Month.ToString()+"/"+dt.Day.ToString();

            // The labels bind to these properties, which raise no change notification, so both
            // are assigned above, before setting the context makes the bindings read them.
            ProjectLabel.DataContext = this;
            DateLabel.DataContext = this;

        }
    }
}
