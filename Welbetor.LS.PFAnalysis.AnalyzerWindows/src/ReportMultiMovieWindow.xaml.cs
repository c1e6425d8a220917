/*
 * Code-behind for a dialog that chooses well, field, time and Z ranges plus an output folder for a
 * ReportMultiMovieViewModel. Events from the well containers and the range setting controls mostly
 * update the view model's counts and modes, such as WellCount and the F_, T_ and Z_ values, to
 * match the current selection. The output folder comes from a folder dialog or a drop, and every
 * text change reruns ChangeIsOK. Output first asks the view model to build the ranges. If that
 * succeeds, the window closes and output starts; otherwise a range error is shown.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Welbetor.LS.PF.ControlLibrary;

  /// <summary>
  /// ReportMultiMovieWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class ReportMultiMovieWindow : Window {
    public ReportMultiMovieWindow() {
      InitializeComponent();

      // Runs after InitializeComponent so the XAML Height is already set. A window taller than the
      // height reported by GetMinDisplaySize is shrunk to it, and a null height leaves the window
      // unchanged.
      int? screenWidth;
      int? screenHeight;
      WindowUtil.GetMinDisplaySize(out screenWidth, out screenHeight);
      if (screenHeight != null && screenHeight.Value < this.Height) {
        this.Height = screenHeight.Value;
      }
    }

    public ReportMultiMovieViewModel ViewModel {
      get { return DataContext as ReportMultiMovieViewModel; }
      set { DataContext = value; }
    }

    private void InitializedWell(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata) {
      // The selection captured before SetMeasurementWell is written back only when that call
      // returns true. WellCount then takes the selected count in either case.
      var viewModel = ViewModel.RangeWellsViewModel.ContainerViewModel;
      if (viewModel != null) {
        var selectedWellList = viewModel.SelectedWellList;
        if (viewModel.SetMeasurementWell(welldata)) {
          viewModel.SelectedWellList = selectedWellList;
        }
        ViewModel.WellCount = viewModel.SelectedWellList.Count;
      }
    }

    private void MeasurementContainerControl_SelectionChanged(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2) {
      // Counts every well flagged Selected in the sender, not only the well that just changed.
      var selectWellDataList = arg1.WellDataList.Where(item => item.Selected).ToList();
      ViewModel.WellCount = selectWellDataList.Count;
    }

    private void RadioButtonAll_Checked(object sender, RoutedEventArgs e) {
      // All mode counts every measurement well, whereas Wells mode below counts only the selected
      // wells.
      ReportMultiMovieViewModel vm = (sender as FrameworkElement).DataContext as ReportMultiMovieViewModel;
      ViewModel.WellCount = vm.RangeWellsViewModel.ContainerViewModel.MeasurementWellList.Count;
    }

    private void RadioButtonWells_Checked(object sender, RoutedEventArgs e) {
      ReportMultiMovieViewModel vm = (sender as FrameworkElement).DataContext as ReportMultiMovieViewModel;
      ViewModel.WellCount = vm.RangeWellsViewModel.ContainerViewModel.SelectedWellList.Count;
    }

    private void RangeSettingControlField_ChangeSelectedList(int selectedCount, int unselectedCount) {
      ViewModel.F_Count = selectedCount;

      ViewModel.RangeFieldsViewModel.SameWellViewModel.SyncFieldMap();
    }

    private void RangeSettingControlField_ChangeSelectedMode(RangeSettingControl.ModeType obj) {
      ViewModel.F_Mode = obj;
    }

    private void InitializedWell_Field(MeasurementContainerControl sender, MeasurementContainerControl.WellData[,] welldata) {
      // Does nothing while no view model is assigned.
      if (ViewModel != null) {
        ViewModel.ContainerViewModel.SetMeasurementWell(welldata);
      }
    }

    private void MeasurementContainerControl_SelectionChanged_Field(MeasurementContainerControl arg1, MeasurementContainerControl.WellData arg2) {
      if (ViewModel != null) {
        ViewModel.RangeFieldsViewModel.ChangeWell(arg2);
        toggleButtonFW.IsChecked = false;
      }
    }
    private void RangeSettingControlTime_ChangeSelectedList(int selectedCount, int unselectedCount) {
      ViewModel.T_Count = selectedCount;
    }

    private void RangeSettingControlTime_ChangeSelectedMode(RangeSettingControl.ModeType obj) {
      ViewModel.T_Mode = obj;
    }

    private void RangeSettingControlZ_ChangeSelectedList(int selectedCount, int unselectedCount) {
      ViewModel.Z_Count = selectedCount;
      ViewModel.RangeZViewModel.SyncZindex();
    }

    private void RangeSettingControlZ_ChangeSelectedMode(RangeSettingControl.ModeType obj) {
      ViewModel.Z_Mode = obj;
    }

    private void SelectFolderButton_Click(object sender, RoutedEventArgs e) {
      // A null result leaves the current output path unchanged.
      string folderPath = WindowUtil.OpenFolderDialog("Select Folder", ViewModel.OutputFolderPath, true);
      if (folderPath != null) {
        ViewModel.OutputFolderPath = folderPath;
      }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
      // Reruns ChangeIsOK on every edit, so a typed path is checked as soon as it changes.
      ViewModel.ChangeIsOK();
    }

    private void TextBox_DragEnter(object sender, DragEventArgs e) {
      // Offers a copy effect so that folders can be dropped onto the box.
      e.Effects = DragDropEffects.Copy;
    }

    private void TextBox_PreviewDragOver(object sender, DragEventArgs e) {
      // Marking PreviewDragOver as handled keeps the TextBox's built-in text drag handling from
      // replacing the copy effect.
      e.Handled = true;
    }

    private void TextBox_Drop(object sender, DragEventArgs e) {
      e.Handled = true;
      // Only the first folder in the dropped data is used, and a null result leaves the path
      // unchanged.
      string folderPath = WindowUtil.GetFirstFolderString(e);
      if (folderPath != null) {
        ViewModel.OutputFolderPath = folderPath;
      }
    }

    private void OutputButton_Click(object sender, RoutedEventArgs e) {
      // The ranges have to build successfully first. On success the window closes before Output
      // runs; on failure it stays open and shows ReportMultiSnapWindow's range error message.
      if (ViewModel.UpdateOuputRange(ViewModel.IsProjection)) {
        this.Close();
        ViewModel.Output();
      } else {
        ReportMultiSnapWindow.ShowRangeErrorMessage();
      }
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      this.Close();
    }

    private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e) {
      //本ウィンドウ以外のトグルボタン(ウィンドウ以外では使用しないが)Checkedを起動しないようにする
      e.Handled = true;
    }
  }
}
