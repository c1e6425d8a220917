/*
 * Folder-mode list of analyses. SearchFolder clears the list and hands getAnalysisListCommand a
 * callback, SetItem, which turns each reported folder into an item and adds it through
 * ExecInSTAThread, marking one item as current. DeleteData collects the selected items and asks
 * for confirmation; DeleteData_Main then runs DeleteAnalysisCommand behind a modal progress
 * window, drops each row as progress advances and reports completion, cancellation or per-path
 * errors at the end. The fields isSetDefaultItem and currentPath are written by SearchFolder and
 * read by every later SetItem call, so they describe the latest search only. SoftwareStatus is
 * switched to Runing during confirmation and deletion and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisListViewModel_FolderMode : AnalysisListViewModel
    {
        #region メンバ変数


        /// <summary>
        /// One command instance is reused by every SearchFolder call and is released in Dispose.
        /// </summary>
        private GetAnalysisListCommand getAnalysisListCommand = new GetAnalysisListCommand();
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 指定フォルダを検索し結果を画面表示する
        /// </summary>
        /// <param name="path">指定パス</param>
        /// <param name="isSetDefaultItem">true: 全てのデータを表示する（アプリ起動時の初回検索で使用） false: 前回選択したデータと同じデータを表示する（アプリ起動時の２回目以降の検索、ユーザー手動時に使用）</param>
        /// <param name="beforeData">前回選択データ</param>
        public void SearchFolder(string path, bool isSetDefaultItem, AnalysisListItemViewModel beforeData)
        {
            // The base Clear also resets OpendData before any item from the new search arrives.
            ExecInSTAThread(new Action(Clear), null, false);
            this.isSetDefaultItem = isSetDefaultItem;
            // Only a non-default search with a previous selection keeps a path. Otherwise
            // currentPath is null, and in SetItem no item with a non-null path matches it.
            currentPath = (isSetDefaultItem == false && beforeData != null) ? beforeData.Path : null;
            Action doCheckAction = () =>
            {
            };
            getAnalysisListCommand.Exec(path, SetItem, doCheckAction);
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// Called by getAnalysisListCommand once for each folder it finds. In default mode the item
        /// reported with count 1 becomes current, for example the first of three folders. Otherwise
        /// the item whose path equals currentPath becomes current, so a previously selected folder
        /// stays selected when it is found again.
        /// </summary>
        private void SetItem(string path, int count, string resultFileName)
        {
            bool isCurrent = false;
            if (isSetDefaultItem)
            {
                isCurrent = (count == 1) ? true : false;
            }
            else
            {
                isCurrent = (currentPath == path) ? true : false;
            }
            var newItem = new AnalysisListItemViewModel
            {
                Path = path,
                AnalysisResultName = resultFileName,
                IsCurrent = isCurrent,
                IsSelected = isCurrent
            };
            // Assigning CurrentData clears IsCurrent on the previous current item and raises
            // ChangeCurrentData for the new one. AddData also marks the item as opened when its
            // path is the folder of the open analysis.
            ExecInSTAThread(new Action<AnalysisListItemViewModel>(
                item =>
                {
                    AddData(item);
                    if (item.IsCurrent)
                    {
                        CurrentData = item;
                    }
                }), new object[] { newItem }, false);
        }

        /// <summary>
        /// Status is set to Runing only while the confirmation box is shown. It is restored before
        /// any deletion starts, whatever the answer.
        /// </summary>
        public void DeleteData()
        {
            var tempStatus = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Runing;

            var pathList = new List<string>();
            bool doCloseMeasurement = false;
            foreach (var item in DataList)
            {
                if (item.IsSelected)
                {
                    pathList.Add(item.Path);
                    // The flag becomes true if any selected item is the folder currently open in
                    // the measurement view. It is ORed, so later items that do not match cannot
                    // reset it.
                    doCloseMeasurement |= (WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData && item.Path == WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder);
                }
            }

            var confirmMessage = new StringBuilder();

            if (doCloseMeasurement)
            {
                confirmMessage.AppendLine("Opening analysis data is included.");
            }
            confirmMessage.Append("Would you like to delete ");
            // For example, two selected items give "Would you like to delete these 2 analyses ?",
            // while one or none gives "this analysis ?".
            confirmMessage.Append((pathList.Count > 1) ? "these " + pathList.Count + " analyses ?" : "this analysis ?");

            var result = MessageBox.Show(GetTargetWindow(this), confirmMessage.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.Question);

            StatusProvider.Status = tempStatus;
            if (result == MessageBoxResult.Yes)
            {
                DeleteData_Main(pathList, doCloseMeasurement);
            }
        }

        private void DeleteData_Main(List<string> pathList, bool doCloseMeasurement)
        {
            if (doCloseMeasurement)
            {
                // When the open measurement is among the targets, it is closed before its folder
                // is deleted.
                WindowItemProvider.ViewMeasurement.CloseMeasurement();
            }

            GC.Collect();

            UIThreadUtil.ProcessedAlreadyOccurredEvent(() => { System.Threading.Thread.Sleep(100); });

            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            // Captured here, after DeleteData restored its own saved status. It is restored in
            // endWork once the result box is dismissed.
            var tempStatus = StatusProvider.Status;

            var command = new DeleteAnalysisCommand();

            var progressWindow = new ProgressWindow
            {
                Owner = GetTargetWindow(this),
                Topmost = true,
                Title = "Delete Analysis",
                Work = ProgressWindow.WorkType.FolderDeleting,
                Message = "Delete analysis start.",
                CancelCallBack = () => { command.Stop(); }
            };

            // Holds the last completed count seen. It is captured by the progress closure and
            // changed only inside its ExecInSTAThread action.
            int preProgressCount = 0;
            Action<string, string, int, int, Exception> progress = (target, message, count, maxCount, ex) =>
            {
                ExecInSTAThread(new Action(() =>
                {
                    progressWindow.CompletedCount = count;
                    progressWindow.MaxCount = maxCount;
                    // An exception's message is appended directly after the progress message, with
                    // no separator.
                    progressWindow.Message = (ex == null) ? message : message + ex.Message;
                    //進捗が変わったら完了リストから該当データを削除
                    if (preProgressCount < count)
                    {
                        // A row is removed only when the count grows, so reports with counts 1, 2,
                        // 2 remove at most two rows. SingleOrDefault throws if two rows share the
                        // target path.
                        preProgressCount = count;
                        var removeItem = DataList.SingleOrDefault(item => item.Path == target);
                        if (removeItem != null)
                        {
                            RemoveData(removeItem);
                        }
                    }
                }), null, true);
            };

            Action<bool, List<Tuple<string, Exception>>> endWork = (resultAct, errorList) =>
            {
                Action f = () =>
                {
                    Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                    progressWindow.Close();

                    var errorMessage = new StringBuilder();
                    foreach (var item in errorList)
                    {
                        errorMessage.Append("\"" + item.Item1 + "\"  " + item.Item2.Message + System.Environment.NewLine);
                    }
                    // With no errors the text is "Delete Completed" or "Delete Cancelled",
                    // depending on resultAct. With any error, a fixed header is followed by one
                    // line per failed path and its exception message.
                    var info = (errorList.Count() == 0) ? "Delete " + ((resultAct) ? "Completed" : "Cancelled") :
                                "Some error has occurred on the delete process:" + System.Environment.NewLine;

                    var message = info + System.Environment.NewLine + errorMessage.ToString();

                    MessageBox.Show(GetTargetWindow(this), message, "Delete Analysis", MessageBoxButton.OK, MessageBoxImage.Information);
                    StatusProvider.Status = tempStatus;
                };

                // The command is disposed before the UI action is queued, so the window closes and
                // the report appears after disposal.
                command.Dispose();

                ExecInSTAThread(f, null, false);
            };

            StatusProvider.Status = SoftwareStatus.Runing;            
            // Exec is started before ShowDialog. The modal window blocks this method until endWork
            // closes it.
            command.Exec(pathList, progress, endWork);
            progressWindow.ShowDialog();
        }

        #endregion

        #region publicメソッド

        /// <summary>
        /// The base Dispose unsubscribes and clears the list before the search command is released.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            getAnalysisListCommand.Dispose();
        }

        #endregion

        #region メンバ変数

        /// <summary>
        /// Written by SearchFolder and read by SetItem for every reported folder.
        /// </summary>
        bool isSetDefaultItem;
        string currentPath;

        #endregion

    }
}
