/*
 * Hosts four CellInfoBaseControl instances, each bound to the matching entry of the view model's
 * CellInfoVMs, and moves them between named grids to show one cell, one of two two-cell
 * arrangements, or all four. When the DataContext becomes a CellImformationViewModel, the control
 * gives the view model two callbacks: one that returns the grid framing the current layout, and
 * one that rebuilds the layout when the tab selection changes. A rebuild clears the grids, calls
 * InitializeIsCurrent, then places controls according to SelectedIndex and the IsCheck flags and
 * marks one cell as current.
 */
using System.Collections.Generic;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellImformationControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellImformationControl
    {
        public CellImformationControl()
        {
            InitializeComponent();

            // Exactly four controls are created to match the fixed indices 0 to 3 used by
            // ChangeLayout and the binding loop, so CellInfoVMs must hold at least four entries.
            for (var i = 0; i < 4; i++)
            {
                CellInfoBaseControl temp = new CellInfoBaseControl();
                CellInfoBaseControlList.Add(temp);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared context, or one of another type, has nothing to bind.
            if (ViewModel == null) return;

            // The callbacks are wired before ChangeLayout runs, so from this point on the view
            // model can ask for the current grid and trigger relayouts itself.
            ViewModel.GetFrameworkElement = GetFrameworkElemnt;
            ViewModel.TabSelectionChanged = ChangeLayout;

            ChangeLayout();

            for (var i = 0; i < 4; i++)
            {
                // Each control stays paired with CellInfoVMs[i], so moving a control from grid to
                // grid carries its data with it.
                CellInfoBaseControlList[i].DataContext = (this.DataContext as CellImformationViewModel).CellInfoVMs[i];
            }
        }

        public CellImformationViewModel ViewModel
        {
            get { return this.DataContext as CellImformationViewModel; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this list exists when the
        /// constructor fills it; index i always pairs with CellInfoVMs[i].
        /// </summary>
        private List<CellInfoBaseControl> CellInfoBaseControlList = new List<CellInfoBaseControl>();

        /// <summary>
        /// Maps SelectedIndex to the grid framing the current layout: 0 to 3 return the single-cell
        /// grids, 4 returns Grid201 and 5 returns Grid202, and any other value, including 6, falls
        /// through to Grid301.
        /// </summary>
        public FrameworkElement GetFrameworkElemnt()
        {
            switch (ViewModel.SelectedIndex)
            {
                case 0:
                    return Grid1;
                case 1:
                    return Grid2;
                case 2:
                    return Grid3;
                case 3:
                    return Grid4;
                case 4:
                    return Grid201;
                case 5:
                    return Grid202;
                default:
                    return Grid301;
            }
        }


        private void toggleButtonOption_Unchecked(object sender, RoutedEventArgs e)
        {
            ChangeLayout();
        }

        private void ChangeLayout()
        {
            // 全てのGridをクリアする。
            Grid1.Children.Clear();
            // Every grid is emptied first because a WPF element can have only one parent; adding a
            // control that another grid still holds would throw.
            Grid2.Children.Clear();
            Grid3.Children.Clear();
            Grid4.Children.Clear();
            Grid21.Children.Clear();
            Grid22.Children.Clear();
            Grid23.Children.Clear();
            Grid24.Children.Clear();
            Grid31.Children.Clear();
            Grid32.Children.Clear();
            Grid33.Children.Clear();
            Grid34.Children.Clear();

            // Called before the switch, so the IsCurrent flags set below are the ones left in
            // place once this method finishes.
            ViewModel.InitializeIsCurrent();

            // A SelectedIndex outside 0 to 6 leaves every grid empty and sets no IsCurrent flag
            // here.
            switch (ViewModel.SelectedIndex)
            {
                case 0:
                    Grid1.Children.Add(CellInfoBaseControlList[0]);
                    ViewModel.CellInfoVMs[0].IsCurrent = true;
                    break;
                case 1:
                    Grid2.Children.Add(CellInfoBaseControlList[1]);
                    ViewModel.CellInfoVMs[1].IsCurrent = true;
                    break;
                case 2:
                    Grid3.Children.Add(CellInfoBaseControlList[2]);
                    ViewModel.CellInfoVMs[2].IsCurrent = true;
                    break;
                case 3:
                    Grid4.Children.Add(CellInfoBaseControlList[3]);
                    ViewModel.CellInfoVMs[3].IsCurrent = true;
                    break;
                case 4:
                    ChangeLayoutLeftRight();
                    break;
                case 5:
                    ChangeLayoutTopBottom();
                    break;
                // The four-cell layout shows every control but marks only the first cell as
                // current.
                case 6:
                    Grid31.Children.Add(CellInfoBaseControlList[0]);
                    Grid32.Children.Add(CellInfoBaseControlList[1]);
                    Grid33.Children.Add(CellInfoBaseControlList[2]);
                    Grid34.Children.Add(CellInfoBaseControlList[3]);
                    ViewModel.CellInfoVMs[0].IsCurrent = true;
                    break;
            }
        }

        /// <summary>
        /// The first grid takes the control chosen by the first true flag among IsCheck11 to
        /// IsCheck13, or the fourth control if none is set, and that cell becomes current. The
        /// second grid is filled the same way from IsCheck21 to IsCheck23. The two groups must pick
        /// different indices, since one control cannot sit in two grids; for example, IsCheck12
        /// with IsCheck23 places the second and third controls.
        /// </summary>
        private void ChangeLayoutLeftRight()
        {
            if (ViewModel.IsCheck11)
            {
                Grid21.Children.Add(CellInfoBaseControlList[0]);
                ViewModel.CellInfoVMs[0].IsCurrent = true;
            }
            else if (ViewModel.IsCheck12)
            {
                Grid21.Children.Add(CellInfoBaseControlList[1]);
                ViewModel.CellInfoVMs[1].IsCurrent = true;
            }
            else if (ViewModel.IsCheck13)
            {
                Grid21.Children.Add(CellInfoBaseControlList[2]);
                ViewModel.CellInfoVMs[2].IsCurrent = true;
            }
            else
            {
                Grid21.Children.Add(CellInfoBaseControlList[3]);
                ViewModel.CellInfoVMs[3].IsCurrent = true;
            }

            if (ViewModel.IsCheck21)
            {
                Grid22.Children.Add(CellInfoBaseControlList[0]);
            }
            else if (ViewModel.IsCheck22)
            {
                Grid22.Children.Add(CellInfoBaseControlList[1]);
            }
            else if (ViewModel.IsCheck23)
            {
                Grid22.Children.Add(CellInfoBaseControlList[2]);
            }
            else
            {
                Grid22.Children.Add(CellInfoBaseControlList[3]);
            }
        }

        /// <summary>
        /// Uses the same flag rules as ChangeLayoutLeftRight but fills Grid23 and Grid24 instead,
        /// again marking only the first grid's cell as current.
        /// </summary>
        private void ChangeLayoutTopBottom()
        {
            if (ViewModel.IsCheck11)
            {
                Grid23.Children.Add(CellInfoBaseControlList[0]);
                ViewModel.CellInfoVMs[0].IsCurrent = true;
            }
            else if (ViewModel.IsCheck12)
            {
                Grid23.Children.Add(CellInfoBaseControlList[1]);
                ViewModel.CellInfoVMs[1].IsCurrent = true;
            }
            else if (ViewModel.IsCheck13)
            {
                Grid23.Children.Add(CellInfoBaseControlList[2]);
                ViewModel.CellInfoVMs[2].IsCurrent = true;
            }
            else
            {
                Grid23.Children.Add(CellInfoBaseControlList[3]);
                ViewModel.CellInfoVMs[3].IsCurrent = true;
            }

            if (ViewModel.IsCheck21)
            {
                Grid24.Children.Add(CellInfoBaseControlList[0]);
            }
            else if (ViewModel.IsCheck22)
            {
                Grid24.Children.Add(CellInfoBaseControlList[1]);
            }
            else if (ViewModel.IsCheck23)
            {
                Grid24.Children.Add(CellInfoBaseControlList[2]);
            }
            else
            {
                Grid24.Children.Add(CellInfoBaseControlList[3]);
            }
        }
    }
}
