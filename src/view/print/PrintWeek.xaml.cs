/*
 * Builds a printable weekly schedule page. The constructor binds the project title label. It then
 * asks the main view model which pattern number is assigned to each weekday and looks up that
 * pattern's name. Each day becomes one WeekPrintData row, and the rows are shown in the grid,
 * ordered Monday through Saturday, then Sunday.
 */
using DTDR_Next.vm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Collections.ObjectModel;

namespace DTDR_Next.view.print
{
    //------------------
    //  WeekPrintData
    //------------------
    class WeekPrintData
    {
        public WeekPrintData(int day,int no,string name) 
        {
            // Day numbers run 0 = Sunday through 6 = Saturday; any other value gives an empty
            // weekday label.
            switch (day)
            {
                case 1: this.WeekDay = "月曜日"; break;
                case 2: this.WeekDay = "火曜日"; break;
                case 3: this.WeekDay = "水曜日"; break;
                case 4: this.WeekDay = "木曜日"; break;
                case 5: this.WeekDay = "金曜日"; break;
                case 6: this.WeekDay = "土曜日"; break;
                case 0: this.WeekDay = "日曜日"; break;
                default: this.WeekDay = ""; break;
            }

            // Zero means no pattern is assigned, so the row carries null instead of the number 0.
            if (no == 0)
                this.PatNo = null;
            else
                this.PatNo = no;

            this.PatName = name;
        }
        public string WeekDay { get; private set; }
        public int? PatNo { get; private set; }
        public string PatName { get; private set; }

    }

    /// <summary>
    /// PrintWeek.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintWeek : UserControl
    {
        public string ProjName { get; private set; }
        private ObservableCollection<WeekPrintData> _WeekList = new ObservableCollection<WeekPrintData>();

        public PrintWeek()
        {
            InitializeComponent();

            //　プロジェクト名を取得
            ProjName = MainViewModel.Instance.Title;

            // データバインド
            ProjectLabel.DataContext = this;

            //　週間テーブル情報を取得
            string name = "";
            int patno = 0;

            // 月〜土
            for (int i = 1; i < 7; i++)
            {
                // The name is reset on each pass so that a day without a pattern does not keep the
                // previous day's name.
                name = "";
                patno = MainViewModel.Instance.GetWeekSchedule(i);
                if(0 < patno)
                    name = MainViewModel.Instance.GetPatternName(patno);

                WeekPrintData wd = new WeekPrintData(i,patno, name);
                _WeekList.Add(wd);
            }

            // 日曜日
            patno = MainViewModel.Instance.GetWeekSchedule(0);
            if (0 < patno)
                name = MainViewModel.Instance.GetPatternName(patno);
            else
                name = "";

            // Sunday is day 0 but is added after Saturday, so the list reads Monday to Sunday.
            WeekPrintData wdsun = new WeekPrintData(0, patno, name);
            _WeekList.Add(wdsun);

            GridWeek.ItemsSource = _WeekList;

        }
    }
}
