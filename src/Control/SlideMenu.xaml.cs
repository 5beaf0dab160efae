/*
 * Shows one page at a time from a list of UserControls and moves between them with margin
 * animations on the content presenter. Pages are registered with AddPage, and on load the control
 * builds its storyboards and shows page 0. A page change first starts a slide-out of the current
 * content. When that finishes, the completion handler clears the presenter and calls ShowPage
 * again; this time the presenter is empty, so the new page is set and its Loaded event starts the
 * slide-in. FCurrentPage is the state that ShowPage and the completion handler share.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;

namespace DTDR_Next.Control
{
    /// <summary>
    /// スライドメニュー
    /// </summary>
    public partial class SlideMenu : UserControl
    {
        //ページリスト
        List<UserControl> FPageList = new();
        //カレントページNo
        int FCurrentPage;
        //スライドアニメーション前へ
        Storyboard FSlideInAnimation;
        //スライドアニメーション戻る
        Storyboard FSlideInAnimation2;
        //スライドアニメーション前へ終了
        Storyboard FSlideOutAnimation;
        //スライドアニメーション戻る終了
        Storyboard FSlideOutAnimation2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SlideMenu()
        {
            InitializeComponent();
        }

        //UserControl初期化
        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            // スライドアニメーション
            FSlideInAnimation = new Storyboard();
            // The content starts shifted 500 px to the right (left +500, right -500) and eases
            // back to 0 over 400 ms, decelerating through the last 80% of that time.
            ThicknessAnimation an1 = new ThicknessAnimation();
            an1.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 400));
            an1.From = new Thickness(500, 0, -500, 0);
            an1.To = new Thickness(0, 0, 0, 0);
            an1.DecelerationRatio = 0.8;
            Storyboard.SetTargetProperty(an1, new PropertyPath(MarginProperty));
            FSlideInAnimation.Children.Add(an1);

            // スライドアニメーション2（戻る）
            FSlideInAnimation2 = new Storyboard();
            ThicknessAnimation an2 = new ThicknessAnimation();
            an2.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 400));
            an2.From = new Thickness(-100, 0, 100, 0);
            an2.To = new Thickness(0, 0, 0, 0);
            an2.DecelerationRatio = 0.8;
            Storyboard.SetTargetProperty(an2, new PropertyPath(MarginProperty));
            FSlideInAnimation2.Children.Add(an2);

            // スライドアウトアニメーション
            FSlideOutAnimation = new Storyboard();
            ThicknessAnimation an3 = new ThicknessAnimation();
            an3.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 400));
            an3.From = new Thickness(0, 0, 0, 0);
            // The content moves 500 px to the left. Under the default HoldEnd fill the margin
            // stays at -500 until the next slide-in restarts it from +500.
            an3.To = new Thickness(-500, 0, 500, 0);
            an3.DecelerationRatio = 1;
            Storyboard.SetTargetProperty(an3, new PropertyPath(MarginProperty));
            FSlideOutAnimation.Children.Add(an3);

            // スライドアニメーション2（戻る）終了
            FSlideOutAnimation2 = new Storyboard();
            ThicknessAnimation an4 = new ThicknessAnimation();
            an4.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 400));
            an4.From = new Thickness(0, 0, 0, 0);
            an4.To = new Thickness(100, 0, -100, 0);
            an4.DecelerationRatio = 1;
            Storyboard.SetTargetProperty(an4, new PropertyPath(MarginProperty));
            FSlideOutAnimation2.Children.Add(an4);

            // This call runs last because the first page's Loaded handler begins
            // FSlideInAnimation, which must already exist. If no page has been added yet, ShowPage
            // returns early and nothing is shown.
            ShowPage(0, 0);
        }

        /// <summary>
        /// 新しいページを追加
        /// </summary>
        /// <param name="page">ページ</param>
        public void AddPage(UserControl page)
        {
            FPageList.Add(page);
        }

        /// <summary>
        /// メニューを表示する
        /// </summary>
        /// <param name="page">ページ番号</param>
        /// <param name="direction">0:表示 1:戻る</param>
        public void ShowPage(int page, int direction)
        {
            //ページが無ければ終了
            if (FPageList.Count < 1 )
            {
                return;
            }

            // page must be a valid index into FPageList, or the indexer throws
            // ArgumentOutOfRangeException.
            UserControl page2 = FPageList[page];
            UserControl control = FPageList[FCurrentPage];

            //最初のページを作る
            if (PART_ContentPresenter.Content == null)
            {
                // The slide-in is tied to the page's Loaded event, so it starts once the page has
                // entered the visual tree.
                page2.Loaded += new RoutedEventHandler(slideIn_Loaded);
                //ページをセットしアニメーション
                PART_ContentPresenter.Content = page2;
            } else {
                //2ページ目以降でスライドアニメーション
                UserControl control2 = PART_ContentPresenter.Content as UserControl;
                // If the content is not a UserControl, nothing happens and FCurrentPage stays
                // unchanged.
                if (control2 != null)
                {
                    // A new delegate instance still removes the earlier handler, because delegates
                    // compare by target and method.
                    control2.Loaded -= new RoutedEventHandler(slideIn_Loaded);
                    //古いページをアンローダする
                    UnloadPage(control2, page);
                    // This is set before the slide-out finishes, because slideOut_Completed reads
                    // it to decide which page to load next.
                    FCurrentPage = page;
                }
            }
        }

        //古いページをアンローダする
        void UnloadPage(UserControl page, int num)
        {
            if (FPageList.Count < 1)
            {
                return;
            }
            //スライドアウトのアニメーション終了
            FSlideOutAnimation.Completed -= new System.EventHandler(slideOut_Completed);
            FSlideOutAnimation.Completed += new System.EventHandler(slideOut_Completed);
            //ページアウトアニメーション
            FSlideOutAnimation.Begin(PART_ContentPresenter);
        }

        //前へ
        void slideIn_Loaded(object sender, RoutedEventArgs e)
        {
            FSlideInAnimation.Begin(PART_ContentPresenter);
        }
        void slideIn2_Loaded(object sender, RoutedEventArgs e)
        {
            FSlideInAnimation2.Begin(PART_ContentPresenter);
        }

        //スライドアウト完了
        void slideOut_Completed(object sender, System.EventArgs e)
        {
            //ページをアンロード
            PART_ContentPresenter.Content = null;
            //次のページをロードする
            ShowPage(FCurrentPage, 1);
        }
    }
}
