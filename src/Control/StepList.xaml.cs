/*
 * A WPF user control that lists a pattern's steps in a DataGrid and keeps its selection in step
 * with the shared Pattern page. SetDispPattern binds the grid to the default collection view of a
 * pattern's step list and filters it by output, and DispType decides whether selection changes go
 * to the page. The selection handler asks the page whether the current step may be left and, if
 * not, moves the selection back to the step being edited. The reSelect, selectNest and
 * chartSelectChanged flags are set around selections the code makes itself, so that the handler
 * skips or changes its work for them.
 */
using DTDR_Next.model;
using DTDR_Next.utl;
using DTDR_Next.vm;
using DTDR_Next.view.page;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DTDR_Next.Control
{
    /// <summary>
    /// Interaction logic for StepList.xaml
    /// </summary>
    public partial class StepList : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shared singleton; it also serves as the DataContext, so XAML bindings resolve against
        /// it.
        /// </summary>
        MainViewModel _MainVM;
        int PatternNo;
        /// <summary>
        /// Default view of the step list; WPF returns the same default view for the same
        /// collection, so the Filter set here also affects other bindings to that view.
        /// </summary>
        ICollectionView? collectionView = null;
        DailyPattern? Ptn = null;
        bool reSelect = false;
        private int _DispType = 0;
        private bool selectNest = false;
        private bool chartSelectChanged = false;

        public StepList()
        {
            InitializeComponent();
            _MainVM = MainViewModel.Instance;
            this.DataContext = _MainVM;
        }

        /// <summary>
        /// Rebuilds the grid's source on each call; if the pattern is not found, the grid is left
        /// empty.
        /// </summary>
        public void SetDispPattern(int no, int output)
        {
            PatternNo = no;
            if (output == 1)
            {
                Ptn  = _MainVM.GetPattern(no);
                if (Ptn != null)
                {
                    collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(Ptn.GetStepList());
                    // The filter keeps only steps whose Output is "1"; for example, a step with
                    // Output "2" is hidden.
                    collectionView.Filter = target =>
                    {
                        if (target is PatternStep item)
                        {
                            // Output이 "1"이면 표시
                            return (output == 1 && item.Output == "1");
                        }
                        return true; // 다른 타입은 모두 표시
                    };
                    this.StepGridData.ItemsSource = collectionView;
                }
                else
                {
                    collectionView = null;
                    this.StepGridData.ItemsSource = collectionView;
                }
            }
            else
            {
                // Every output other than 1 lands here; output 0 shows every PatternStep, and for
                // any value but 0 or 2 the filter hides every PatternStep.
                Ptn = _MainVM.GetPattern(no);
                if (Ptn != null)
                {
                    collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(Ptn.GetStepList());
                    collectionView.Filter = target =>
                    {
                        if (target is PatternStep item)
                        {
                            // Output이 "2"이면 표시
                            return (output == 0 || (output == 2 && item.Output == "2"));
                        }
                        return true; // 다른 타입은 모두 표시
                    };
                    this.StepGridData.ItemsSource = collectionView;
                }
                else
                {
                    collectionView = null;
                    this.StepGridData.ItemsSource = collectionView;
                }
            }
        }

        //출력 0: 전체 출력,  출력 1 : DD, 출력 2 : DC
        public int DispType
        {
            get { return _DispType; }
            set 
            { 
                // Only 0 changes the layout here, showing column 3 and widening column 2; the grid
                // must define at least four columns.
                _DispType = value;
                //전체 출력일 경우 DD/DC 칼럼 표시
                if(_DispType == 0)
                {
                    this.StepGridData.Columns[3].Visibility = Visibility.Visible;
                    this.StepGridData.Columns[2].Width = 270;
                }
            }
        }

        /// <summary>
        /// The guards run in order: selections made with reSelect or chartSelectChanged set, and an
        /// empty selection, are ignored before any check with the page.
        /// </summary>
        private void StepGridData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (reSelect) return;
            if (chartSelectChanged) return;
            if (StepGridData.SelectedIndex == -1) return;

            // When DispType is 0, selection changes are not passed on to the page at all.
            if (_DispType != 0)
            {
                if (!selectNest)
                {
                    // If SaveStepCheck fails, the selection returns to the row whose StepNo equals
                    // EditStepNo; selectNest sends that re-entrant event to the plain DispStepInfo
                    // call below instead of checking again.
                    if (!DTDR_Next.view.page.Pattern.Instance.SaveStepCheck())
                    {
                        for (int i = 0; i < StepGridData.Items.Count; i++)
                        {
                            var currentTem = StepGridData.Items[i] as PatternStep;
                            if (currentTem != null && currentTem.StepNo == PatternViewModel.Instance.EditStepNo)
                            {
                                selectNest = true;
                                StepGridData.SelectedIndex = i;
                                selectNest = false;
                                break;
                            }
                        }
                    }
                    else
                    {

                        // If DispStepInfo rejects the new step, the selection is put back on the
                        // edited step with chartSelectChanged set, so the handler returns at once
                        // for that change.
                        if (!DTDR_Next.view.page.Pattern.Instance.DispStepInfo(true))
                        {
                            chartSelectChanged = true;
                            for (int i = 0; i < StepGridData.Items.Count; i++)
                            {
                                var currentTem = StepGridData.Items[i] as PatternStep;
                                if (currentTem != null && currentTem.StepNo == PatternViewModel.Instance.EditStepNo)
                                {
                                    StepGridData.SelectedIndex = i;
                                    break;
                                }
                            }
                            chartSelectChanged = false;
                        }
                    }
                }
                else
                    DTDR_Next.view.page.Pattern.Instance.DispStepInfo(true);

            }
        }

        private void StepGridData_CurrentCellChanged(object sender, System.EventArgs e)
        {
            // CurrentItem이 PatternStep인지 확인
            var currentItem = this.StepGridData.CurrentItem as PatternStep;
        }

        /// <summary>
        /// Returns 0 when nothing is selected or the selected item is not a PatternStep.
        /// </summary>
        public int GetSelectStepNo()
        {
            var item = StepGridData.SelectedItem as PatternStep;
            if(item != null)
            {
                return item.StepNo;
            }
            return 0;
        }

        /// <summary>
        /// Clears selection and current cell and forgets the stored view; the grid's ItemsSource is
        /// left as it was.
        /// </summary>
        public void ClearSelect()
        {
            this.StepGridData.SelectedIndex = -1;
            this.StepGridData.SelectedItem = null;
            this.StepGridData.UnselectAll();
            this.StepGridData.UnselectAllCells();
            this.StepGridData.CurrentItem = null;
            this.StepGridData.CurrentColumn = null;
            this.collectionView = null;
        }

        /// <summary>
        /// Acts only when no PatternStep is selected; it matches by reference and sets reSelect so
        /// the handler does not run a save check for this selection.
        /// </summary>
        public void SelectStep(PatternStep step)
        {
            if (!(StepGridData.SelectedItem is PatternStep))
            {
                for (int i = 0; i < StepGridData.Items.Count; i++)
                {
                    var currentTem = StepGridData.Items[i] as PatternStep;
                    if (currentTem != null && currentTem == step)
                    {
                        reSelect = true;
                        StepGridData.SelectedIndex = i;
                        reSelect = false;
                        break;
                    }
                }
            }
        }

        // Step 추가 후 호출할
        public void ScrollAndFocusLastItem()
        {
            // DataGrid가 다시 그려진 후 호출되도록 Dispatcher 사용
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Background priority runs after layout and render work already queued, so the row
                // for a newly added step exists before scrolling.
                DataGridUtility.FocusAndScrollToLastItem(StepGridData);
            }), DispatcherPriority.Background);
        }

        // Step 번호 선택 후 이동할 때 호출할 스크롤
        public void ScrollToSelectedItem()  
        {
            // Deferred the same way, so the scroll happens after the selection change has been
            // laid out.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DataGridUtility.ScrollToSelectedCell(StepGridData);
            }), DispatcherPriority.Background);
        }
    }
}
