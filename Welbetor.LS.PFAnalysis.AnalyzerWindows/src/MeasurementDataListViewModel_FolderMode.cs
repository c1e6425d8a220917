/*
 * Fills the measurement list from a folder search and deletes or exports the selected folders.
 * SearchData runs GetMeasurementListCommand, which clears the list at its start and reports each
 * folder found to SetItem. SetItem builds an item and adds it through ExecInSTAThread. Delete and
 * export each follow two steps. First, a check runs under Busy status: a confirmation for delete,
 * or a destination and free-space test for export. Then a command runs with a modal
 * ProgressWindow. Its progress callback updates the window, and its result callback closes the
 * window, reports errors and restores the saved status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Text;


using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using static Welbetor.LS.PF.ControlLibrary.SoftwareKeyResource;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementDataListViewModel_FolderMode : MeasurementDataListViewModel
    {
        #region property


        /// <summary>
        /// Created once and reused by every SearchData call. Dispose releases it.
        /// </summary>
        GetMeasurementListCommand getMeasurementListCommand = new GetMeasurementListCommand();
        #endregion

        public void SearchData(string path, int maxDepth, Action compelteSearchData)
        {
            // Clear is queued through ExecInSTAThread because it changes the bound collections.
            // The command invokes this at the start of a search.
            var initAct = new Action(() =>
            {
                ExecInSTAThread(new Action(() =>
                {
                    Clear();
                }));
            });

            // Each folder found goes to SetItem, and compelteSearchData is passed on as the
            // completion callback.
            getMeasurementListCommand.Exec(
                path, maxDepth,
                SetItem,
                initAct,
                compelteSearchData,
                true
                );
        }

        private void SetItem(string path, int depth, IMetaDataConvertor conv, string metaData)
        {
            var item = CreateListItemViewModel(path, depth, conv, metaData);
            // AddData runs through ExecInSTAThread because this callback may come from the search
            // command rather than the UI thread.
            ExecInSTAThread(new Action<MeasurementDataListItemViewModel>(AddData), new object[] { item });
        }

        /// <summary>
        /// Create MeasurementDataListItemViewModel by path
        /// </summary>
        /// <param name="path"> path is 2 layer or more. </param>
        private MeasurementDataListItemViewModel CreateListItemViewModel(string path, int depth, IMetaDataConvertor conv, string metaDataName)
        {
            // The ex-metadata name is looked up here from the path, while the metadata name comes
            // from the search result.
            return new MeasurementDataListItemViewModel()
            {
                Path = path,
                Depth = depth,
                Convertor = conv,
                MetaDataFileName = metaDataName,
                ExMetaDataFileName = MeasurementDataProvider.GetExMetaDataName(path),
            };
        }

        public void DeleteData()
        {
            var tempStatus = StatusProvider.Status;
            // Busy covers only the collection and the confirmation prompt. The saved status is
            // restored right after the dialog closes, whatever the answer.
            StatusProvider.Status = SoftwareStatus.Busy;
            var pathList = new List<string>();
            bool doCloseMeasurement = false;
            foreach (var item in DataList)
            {
                if (item.IsSelected)
                {
                    pathList.Add(item.Path);
                    // Becomes true if any selected folder is the one currently open in the
                    // measurement viewer.
                    doCloseMeasurement = doCloseMeasurement || item.Path == WindowItemProvider.ViewMeasurement.OpenFolder;
                }
            }

            var text = new StringBuilder();
            if (doCloseMeasurement)
            {
                text.AppendLine("Opening measurement data is included.");
            }
            text.Append("Would you like to delete ");
            // The count decides the wording. For example, three selected items give "Would you
            // like to delete these 3 measurements ?".
            text.Append(pathList.Count > 1 ? "these " + pathList.Count +" measurements ?" : "this measurement ?");

            var ret = MessageBox.Show(GetTargetWindow(this), text.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            StatusProvider.Status = tempStatus;
            if (ret == MessageBoxResult.Yes)
            {
                DeleteData_Main(pathList, doCloseMeasurement);
            }
        }

        /// <summary>
        /// this method doesn't necessarily run in UI Thread.(but DataList's operations run in UI Thread)
        /// </summary>
        private void DeleteData_Main(List<string> pathList, bool doCloseMeasurement)
        {
            if (doCloseMeasurement)
            {
                // The open measurement is closed before any folder is deleted.
                WindowItemProvider.ViewMeasurement.CloseMeasurement();
            }
            GC.Collect();
            // After the garbage collection, a 100 ms sleep is passed to
            // UIThreadUtil.ProcessedAlreadyOccurredEvent before the delete command is created.
            UIThreadUtil.ProcessedAlreadyOccurredEvent(new Action(() =>
            {
                Thread.Sleep(100);
            }));

            Application.Current.MainWindow.Cursor = Cursors.Wait;
            // Saved here and restored by the result callback after the command finishes.
            var tempStatus = StatusProvider.Status;

            var command = new DeleteMeasurementCommand();
            var window = new ProgressWindow()
            {
                Owner = GetTargetWindow(this),
                Topmost = true,
                Title = "Delete Measurement",
                Work = ProgressWindow.WorkType.FolderDeleting,
                Message = "Delete measurement start.",
                CancelCallBack = new System.Action(() => command.Stop())
            };

            // Holds the highest progress count already handled, so each advance removes its item
            // only once.
            int preProgressCount = 0;

            Action<string, string, int, int, Exception> progressAct = (target, message, count, maxCount, ex) =>
            {
                ExecInSTAThread(new Action(() =>
                {
                    window.CompletedCount = count;
                    window.MaxCount = maxCount;
                    window.Message = (ex == null) ? message : message + ex.Message;

                    if (preProgressCount < count)
                    {
                        preProgressCount = count;
                        // SingleOrDefault throws if two items share the target path.
                        var listItem = DataList.SingleOrDefault(item => (item.Path == target));
                        if (listItem != null)
                        {
                            // With no error, the item is removed. With an error, it is removed
                            // only if its convertor still accepts the path, which is checked by
                            // blocking on CanConvert's task.
                            if ((ex == null) || listItem.Convertor.CanConvert(listItem.Path).Result)
                            {
                                RemoveData(listItem);
                            }
                        }
                    }
                }));
            };

            Action<bool, List<Tuple<string, Exception>>> resultAct = (resultAct_, errorList) =>
            {
                Action act = new Action(() =>
                {
                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    window.Close();

                    var errorSb = new StringBuilder();
                    foreach (var errorItem in errorList)
                    {
                        errorSb.Append("\"" + errorItem.Item1 + "\"  " + errorItem.Item2.Message + Environment.NewLine);
                    }
                    // With no errors, the text reads "Delete Completed" or "Delete Cancelled".
                    // Otherwise it lists each failing path in quotes, followed by its exception
                    // message.
                    string message = ((errorList.Count() == 0) ? "Delete " + (resultAct_ ? "Completed" : "Cancelled")
                                                               : "Some error has occurred on the delete process:" + Environment.NewLine) + Environment.NewLine + errorSb.ToString();

                    MessageBox.Show(GetTargetWindow(this), message, "Delete Measurement", MessageBoxButton.OK, MessageBoxImage.Information);
                    StatusProvider.Status = tempStatus;
                }
                );

                // The command is disposed before the UI work is queued.
                command.Dispose();
                ExecInSTAThread(act);
            };

            StatusProvider.Status = SoftwareStatus.Busy;
            command.Exec(
                pathList,
                progressAct,
                resultAct
                );

            // Exec is called before ShowDialog, and ShowDialog blocks until the result callback
            // closes the window.
            window.ShowDialog();
        }

        public void ExportData()
        {
            var tempStatus = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Busy;
            List<Tuple<string, string>> pathList;
            Tuple<string, string> totalSize_si;

            // Busy covers only the folder dialog, the checks and the size scan. Status is restored
            // before the copy starts.
            var check = CheckExportData(out pathList, out totalSize_si);
            StatusProvider.Status = tempStatus;

            if (check)
            {
                ExportData_Main(pathList, totalSize_si);
            }
        }

        private bool CheckExportData(out List<Tuple<string, string>> pathList, out Tuple<string, string> totalSize_si)
        {
            // Both outputs are null whenever the method returns false.
            pathList = null;
            totalSize_si = null;
            var destPath = WindowUtil.OpenFolderDialog("Export to");
            if (destPath == null)
            {
                return false;
            }

            // Check same folder.
            var selectedItem = DataList.FirstOrDefault(item => (item.IsSelected == true));
            var folderPath = selectedItem?.Path.Replace(Path.DirectorySeparatorChar + selectedItem.ViewDirectoryName, "");
            if (folderPath != null && destPath.StartsWith(folderPath))
            {
                MessageBox.Show(GetTargetWindow(this), "It can not copy to the same folder or the sub folder.", "Export Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            // Check free space in destination.
            long? returnCode;
            string driveLetter;
            try
            {
                returnCode = DriveUtil.GetDriveFreeBytes(destPath);
                driveLetter = Path.GetPathRoot(destPath);
                // Strips backslashes from the root, so "C:\" shows as "C:" in the space message.
                driveLetter = driveLetter.Replace("\\", "");
            }
            catch (IOException ex)
            {
                MessageBox.Show(GetTargetWindow(this), ex.Message, "Export Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            pathList = new List<Tuple<string, string>>();
            long totalSize = 0;
            foreach (var item in DataList)
            {
                if (item.IsSelected)
                {
                    // Each copy lands under the destination with the same relative name. For
                    // example, "a\b" exported to "E:\out" becomes "E:\out\a\b".
                    var path = Path.Combine(destPath, item.ViewDirectoryName);
                    pathList.Add(new Tuple<string, string>(item.Path, path));
                    var size = DirectoryInfoEnhancer.GetDirectorySize(new DirectoryInfo(item.Path));
                    totalSize += size;
                }
            }

            totalSize_si = SIValue.GetFormedText(totalSize);
            // Null free bytes count as 0, so in that case the export goes ahead only when the
            // selected size is 0.
            if ((returnCode ?? 0L) < totalSize)
            {
                MessageBox.Show("Not enough space on drive (" + driveLetter + ") to copy files." + Environment.NewLine
                                + "Please free up " + totalSize_si.Item1 + "[" + totalSize_si.Item2 + "B]", "Not Enough Free Space", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            return true;
        }

        private void ExportData_Main(List<Tuple<string, string>> pathList, Tuple<string, string> totalSize_si)
        {
            // Like deletion, but progress only updates the window and leaves the list items in
            // place.
            Application.Current.MainWindow.Cursor = Cursors.Wait;
            var tempStatus = StatusProvider.Status;

            var command = new ExportMeasurementCommand();
            var window = new ProgressWindow()
            {
                Owner = GetTargetWindow(this),
                Topmost = true,
                Title = "Export Measurement - " + totalSize_si.Item1 + "[" + totalSize_si.Item2 + "B]",
                Width = 600,
                Work = ProgressWindow.WorkType.FileCopy,
                Message = "Export measurement start.",
                CancelCallBack = new System.Action(() => command.Stop())
            };

            Action<string, string, int, int, Exception> progressAct = (target, message, count, maxCount, ex) =>
            {
                ExecInSTAThread(new Action(() =>
                {
                    window.CompletedCount = count;
                    window.MaxCount = maxCount;
                    window.Message = (ex == null) ? message : message + ex.Message;
                }));
            };

            Action<bool, List<Tuple<string, Exception>>> resultAct = (resultAct_, errorList) =>
            {
                Action act = new Action(() =>
                {
                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    window.Close();

                    var errorSb = new StringBuilder();
                    foreach (var errorItem in errorList)
                    {
                        errorSb.Append("\"" + errorItem.Item1 + "\"  " + errorItem.Item2.Message + Environment.NewLine);
                    }
                    string message = ((errorList.Count() == 0) ? "Export " + (resultAct_ ? "Completed" : "Cancelled")
                                                               : "Some error has occurred on the export process:" + Environment.NewLine) + Environment.NewLine + errorSb.ToString();

                    MessageBox.Show(GetTargetWindow(this), message, "Export Measurement", MessageBoxButton.OK, MessageBoxImage.Information);
                    StatusProvider.Status = tempStatus;
                }
                );

                command.Dispose();
                // Unlike the delete path, extra arguments null and false are passed to
                // ExecInSTAThread here.
                ExecInSTAThread(act, null, false);
            };

            StatusProvider.Status = SoftwareStatus.Busy;
            command.Exec(
                pathList,
                progressAct,
                resultAct
                );
            // ShowDialog blocks until the result callback closes the window.
            window.ShowDialog();
        }


        #region IDisposable
        public override void Dispose()
        {
            // The base call unsubscribes and empties the lists before the search command is
            // disposed.
            base.Dispose();
            getMeasurementListCommand.Dispose();
        }
        #endregion
    }
}
