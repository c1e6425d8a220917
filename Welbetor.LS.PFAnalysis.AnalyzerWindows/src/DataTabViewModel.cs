/*
 * Backs the data tab of the analyzer window. It exposes ribbon commands that open, delete, export,
 * convert and tile measurement data, and several of them only forward to the folder-mode view
 * model. Opening goes through OpenMeasurement_Main: a measurement without metadata is converted
 * first, then opened in the viewer with either analysis data or a protocol, and finally a
 * measurement block is chosen and the protocol is copied to the editor. Batch conversion and tile
 * calculation run a command in the background while a modal progress window blocks the caller. The
 * shared software status is switched to Convert or Batch for the length of this work and restored
 * afterwards. Initialize must be called before use so that the provider events and folder-mode
 * callbacks are wired; Dispose undoes that wiring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaDataConvertor;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	public class DataTabViewModel : ViewModelBase, IDisposable
	{
		/// <summary>
		/// Chooses what the sub-data path means when a measurement is opened. For AnalysisData it
		/// is an analysis file; for the two protocol modes it is a protocol file, and the last of
		/// these also asks the protocol loader to reset its range setting. The int values 0, 1 and
		/// 2 are stored in LastOpenMeasurementInfo and read back by the int overload of
		/// OpenMeasurement.
		/// </summary>
		internal enum OpenMode
		{
			AnalysisData,
			Protocol,
			ProtocolResetRangeSetting
		}

		private DataTabViewModel_FolderMode folderModeViewModel = new DataTabViewModel_FolderMode();

		/// <summary>
		/// Write-only path set from outside, read only by the parameterless OpenMeasurement that
		/// runs when a folder search completes.
		/// </summary>
		private string measurementDataPath;

		private bool isEnable;

		private bool canManualConvert;

		/// <summary>
		/// Both ribbon callbacks start as no-op delegates, so the open methods can call them even
		/// when no window has set them.
		/// </summary>
		private Action<bool> changeRiboonTransitionFlag = delegate
		{
		};

		private Action<int> selectRibbonIndex = delegate
		{
		};

		private RelayCommand openDataCommand;

		private RelayCommand openDataMeasurementOnlyCommand;

		private RelayCommand openDataFromCacheCommand;

		private RelayCommand deleteMeasurementCommand;

		private RelayCommand exportCommand;

		private RelayCommand deleteAnalysisCommand;

		private RelayCommand batchConvertCommand;

		private RelayCommand calculateTileCommand;

		private RelayCommand showConvertOptionWindowCommand;

		private RelayCommand manualConvertCommand;

		public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

		public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

		public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

		public LogProvider Logger => AppProvider.Current.Logger;

		public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

		/// <summary>
		/// True only while a user is logged in and the software is idle; the login, logout and
		/// status handlers recompute it.
		/// </summary>
		public bool IsEnable
		{
			get
			{
				return isEnable;
			}
			set
			{
				isEnable = value;
				RaisePropertyChanged("IsEnable");
			}
		}

		public bool CanManualConvert
		{
			get
			{
				return canManualConvert;
			}
			set
			{
				canManualConvert = value;
				RaisePropertyChanged("CanManualConvert");
			}
		}

		public DataTabViewModel_FolderMode FolderModeViewModel
		{
			get
			{
				return folderModeViewModel;
			}
			set
			{
				folderModeViewModel = value;
				RaisePropertyChanged("FolderModeViewModel");
			}
		}

		public string MeasurementDataPath
		{
			set
			{
				measurementDataPath = value;
			}
		}

		public Action<bool> ChangeRiboonTransitionFlag
		{
			set
			{
				changeRiboonTransitionFlag = value;
			}
		}

		public Action<int> SelectRibbonIndex
		{
			set
			{
				selectRibbonIndex = value;
			}
		}

		/// <summary>
		/// Lazily built once and forwarded to the folder-mode command of the same name, so both
		/// execution and enablement follow that command.
		/// </summary>
		public ICommand OpenDataCommand
		{
			get
			{
				if (openDataCommand == null)
				{
					openDataCommand = new RelayCommand(delegate
					{
						FolderModeViewModel.OpenDataCommand.Execute(null);
					}, () => FolderModeViewModel.OpenDataCommand.CanExecute(null));
				}
				return openDataCommand;
			}
		}

		public ICommand OpenDataMeasurementOnlyCommand
		{
			get
			{
				if (openDataMeasurementOnlyCommand == null)
				{
					openDataMeasurementOnlyCommand = new RelayCommand(delegate
					{
						FolderModeViewModel.OpenDataMeasurementOnlyCommand.Execute(null);
					}, () => FolderModeViewModel.OpenDataMeasurementOnlyCommand.CanExecute(null));
				}
				return openDataMeasurementOnlyCommand;
			}
		}

		/// <summary>
		/// Reopens the last successfully opened measurement with its stored block index, sub-data
		/// path and mode. It is enabled only when logged in, idle and a measurement path has been
		/// recorded.
		/// </summary>
		public ICommand OpenDataFromCacheCommand
		{
			get
			{
				if (openDataFromCacheCommand == null)
				{
					openDataFromCacheCommand = new RelayCommand(delegate
					{
						OpenMeasurementCommandInfo lastOpenMeasurementInfo = WindowItemProvider.LastOpenMeasurementInfo;
						OpenMeasurement(lastOpenMeasurementInfo.MeasurementPath, lastOpenMeasurementInfo.MeasurementBlockIndex, lastOpenMeasurementInfo.SubDataPath, lastOpenMeasurementInfo.Mode);
					}, () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.LastOpenMeasurementInfo.MeasurementPath != null);
				}
				return openDataFromCacheCommand;
			}
		}

		public ICommand DeleteMeasurementCommand
		{
			get
			{
				if (deleteMeasurementCommand == null)
				{
					deleteMeasurementCommand = new RelayCommand(delegate
					{
						FolderModeViewModel.DeleteMeasurementCommand.Execute(null);
					}, () => FolderModeViewModel.DeleteMeasurementCommand.CanExecute(null));
				}
				return deleteMeasurementCommand;
			}
		}

		public ICommand ExportCommand
		{
			get
			{
				if (exportCommand == null)
				{
					exportCommand = new RelayCommand(delegate
					{
						FolderModeViewModel.ExportCommand.Execute(null);
					}, () => FolderModeViewModel.ExportCommand.CanExecute(null));
				}
				return exportCommand;
			}
		}

		public ICommand DeleteAnalysisCommand
		{
			get
			{
				if (deleteAnalysisCommand == null)
				{
					deleteAnalysisCommand = new RelayCommand(delegate
					{
						FolderModeViewModel.DeleteAnalysisCommand.Execute(null);
					}, () => FolderModeViewModel.DeleteAnalysisCommand.CanExecute(null));
				}
				return deleteAnalysisCommand;
			}
		}

		/// <summary>
		/// Enabled only when logged in, idle and the folder list has a current item, although the
		/// work itself uses every selected item.
		/// </summary>
		public ICommand BatchConvertCommand
		{
			get
			{
				if (batchConvertCommand == null)
				{
					batchConvertCommand = new RelayCommand(delegate
					{
						ShowBatchConvertWindow();
					}, () => AccountProvider.IsLogin && StatusProvider.IsIdle && FolderModeViewModel.FolderModeDataList.CurrentData != null);
				}
				return batchConvertCommand;
			}
		}

		public ICommand CalculateTileCommand
		{
			get
			{
				if (calculateTileCommand == null)
				{
					calculateTileCommand = new RelayCommand(delegate
					{
						ShowCalculateTileWindow();
					}, () => AccountProvider.IsLogin && StatusProvider.IsIdle && FolderModeViewModel.FolderModeDataList.CurrentData != null);
				}
				return calculateTileCommand;
			}
		}

		public ICommand ShowConvertOptionWindowCommand
		{
			get
			{
				if (showConvertOptionWindowCommand == null)
				{
					showConvertOptionWindowCommand = new RelayCommand(delegate
					{
						ShowConvertOptionWindow();
					}, () => AccountProvider.IsLogin && StatusProvider.IsIdle);
				}
				return showConvertOptionWindowCommand;
			}
		}

		/// <summary>
		/// Unlike the other local commands, this one needs only an idle status and no login.
		/// </summary>
		public ICommand ManualConvertCommand
		{
			get
			{
				if (manualConvertCommand == null)
				{
					manualConvertCommand = new RelayCommand(delegate
					{
						ShowManualConvertWindow();
					}, () => StatusProvider.IsIdle);
				}
				return manualConvertCommand;
			}
		}

		/// <summary>
		/// Subscribes to login, logout and status changes, then hands the folder-mode view model
		/// the callbacks it uses to convert and open data. The callbacks are set before
		/// FolderModeViewModel.Initialize, so anything that view model does during its own setup
		/// can already reach them.
		/// </summary>
		public void Initialize()
		{
			AccountProvider.LoginEvent += AccountProvider_LoginEvent;
			AccountProvider.LogoutEvent += AccountProvider_LogoutEvent;
			StatusProvider.SoftwareSatusChanged += StatusProvider_SoftwareSatusChanged;
			FolderModeViewModel.ConvertMeasurementAction = ConvertMeasurement_Main;
			FolderModeViewModel.OpenMeasurementDataAction = OpenMeasurement;
			folderModeViewModel.CompleteSearchData = OpenMeasurement;
			FolderModeViewModel.Initialize();
		}

		/// <summary>
		/// Returns null without any dialog when MetaDataManager has no convertor for the path;
		/// otherwise it converts and returns the metadata name.
		/// </summary>
		public string ConvertMeasurement(string path)
		{
			IMetaDataConvertor convertor = MetaDataManager.GetConvertor(path);
			if (convertor == null)
			{
				return null;
			}
			return ConvertMeasurement(path, convertor);
		}

		/// <summary>
		/// A successful conversion, shown by a non-null name, also refreshes the folder-list entry
		/// for this path; a failed one leaves the list untouched.
		/// </summary>
		public string ConvertMeasurement(string path, IMetaDataConvertor convertor)
		{
			string metaDataName = ConvertMeasurement_Main(path, convertor, null);
			if (metaDataName != null)
			{
				FolderModeViewModel.CheckAndUpdateViewModel(path, metaDataName);
			}
			return metaDataName;
		}

		/// <summary>
		/// Runs the conversion inside a modal WaitProgressWindow and returns the metadata name, or
		/// null on failure or cancel. convParam is passed to ConvertMetaData as is; the public
		/// overloads pass null, while folder mode supplies its own values through
		/// ConvertMeasurementAction.
		/// </summary>
		private string ConvertMeasurement_Main(string path, IMetaDataConvertor convertor, object[] convParam)
		{
			WaitProgressWindow waitProgressWindow = new WaitProgressWindow(true, false)
			{
				Owner = GetTargetWindow(this),
				Title = "Convert measurement data",
				SizeToContent = SizeToContent.Manual,
				ViewBoxMode = true,
				Width = 400.0,
				Height = 125.0
			};
			// Records that the user pressed cancel, so the result can be reported as a stop rather
			// than as an error.
			bool isStop = false;
			Func<object> doProcess = delegate
			{
				return WindowItemProvider.ViewMeasurement.ConvertMetaData(path, convertor, convParam);
			};
			Action<WaitProgressWindow> canceldClick = delegate
			{
				if (convertor != null)
				{
					isStop = true;
					convertor.Stop();
				}
			};
			// The convertor reports progress from a worker thread, so the window is updated
			// through the dispatcher. For example, count 3 of maxCount 8 gives 3/8*100 = 37.5,
			// which is truncated to 37. A maxCount of 0 shows 0 instead of dividing by zero.
			Action<int, int, string> onPorgressChanged = delegate(int count, int maxCount, string message)
			{
				Action method = delegate
				{
					waitProgressWindow.Percentage = ((maxCount == 0) ? 0 : ((int)((double)count / (double)maxCount * 100.0)));
					waitProgressWindow.Message = message;
				};
				Application.Current.Dispatcher.Invoke(method);
			};
			if (convertor != null)
			{
				convertor.ProgressChanged += onPorgressChanged;
			}
			waitProgressWindow.CanceldClick += canceldClick;
			ResultObj resultObj = (ResultObj)waitProgressWindow.ShowDialog(doProcess);
			// Handlers are detached after the dialog closes, so a convertor used again does not
			// keep calling into this closed window.
			if (convertor != null)
			{
				convertor.ProgressChanged -= onPorgressChanged;
			}
			waitProgressWindow.CanceldClick -= canceldClick;
			string metaDataName = null;
			if (resultObj.Result)
			{
				metaDataName = MeasurementDataProvider.GetMetaDataName(path);
			}
			else
			{
				// On cancel the message uses the information icon and leaves out the error header.
				// Any exception text is still appended in both cases.
				MessageBoxImage icon = ((!isStop) ? MessageBoxImage.Hand : MessageBoxImage.Asterisk);
				StringBuilder stringBuilder = new StringBuilder();
				if (!isStop)
				{
					stringBuilder.AppendLine("Convert Metadata Error");
				}
				if (resultObj.Exception != null)
				{
					stringBuilder.AppendLine("  " + resultObj.Exception.Message);
				}
				MessageBox.Show(GetTargetWindow(this), stringBuilder.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, icon);
			}
			return metaDataName;
		}

		/// <summary>
		/// Opens with a protocol file instead of analysis data. When initRangeSettting is true the
		/// protocol's range setting is reset while it loads.
		/// </summary>
		public void OpenMeasurement(string measurementPath, string protocolPath, bool initRangeSettting)
		{
			OpenMode mode = (initRangeSettting ? OpenMode.ProtocolResetRangeSetting : OpenMode.Protocol);
			OpenMeasurement_Main(measurementPath, null, protocolPath, mode);
		}

		/// <summary>
		/// The only overload that returns whether the open succeeded; a null analysisPath opens the
		/// measurement alone.
		/// </summary>
		public bool OpenMeasurement(string measurementPath, string analysisPath)
		{
			return OpenMeasurement_Main(measurementPath, null, analysisPath, OpenMode.AnalysisData);
		}

		/// <summary>
		/// Skips the metadata lookup and conversion because the caller already supplies the
		/// metadata name.
		/// </summary>
		public void OpenMeasurement(string measurementPath, string metaDataName, string analysisPath)
		{
			OpenMeasurement_Main(measurementPath, metaDataName, null, analysisPath, OpenMode.AnalysisData);
		}

		/// <summary>
		/// Used to replay LastOpenMeasurementInfo. Ribbon transitions are turned off for the whole
		/// open and turned back on afterwards. modeVal is cast to OpenMode without a check, and any
		/// value other than 0 follows the protocol branch.
		/// </summary>
		public void OpenMeasurement(string measurementPath, int defaultBlockIndex, string subDataPath, int modeVal)
		{
			changeRiboonTransitionFlag(obj: false);
			OpenMode openMode = (OpenMode)Enum.ToObject(typeof(OpenMode), modeVal);
			OpenMeasurement_Main(measurementPath, defaultBlockIndex, subDataPath, openMode);
			changeRiboonTransitionFlag(obj: true);
		}

		/// <summary>
		/// Resolves the metadata name first and converts the measurement when none exists. A null
		/// measurementPath returns false without showing any message, because the name stays null
		/// and the inner open is never reached.
		/// </summary>
		private bool OpenMeasurement_Main(string measurementPath, int? defaultBlockIndex, string subDataPath, OpenMode mode)
		{
			bool result = false;
			string metaDataName = null;
			if (measurementPath != null)
			{
				metaDataName = MeasurementDataProvider.GetMetaDataName(measurementPath);
				if (metaDataName == null)
				{
					// The status reads ConvertMetaData only while converting. It is put back
					// before the nested open, which returns early unless the status is idle, and
					// also when the conversion throws.
					SoftwareStatus status = StatusProvider.Status;
					StatusProvider.Status = SoftwareStatus.Convert;
					try
					{
						metaDataName = ConvertMeasurement(measurementPath);
					}
					finally
					{
						StatusProvider.Status = status;
					}
				}
			}
			if (metaDataName != null)
			{
				result = OpenMeasurement_Main(measurementPath, metaDataName, defaultBlockIndex, subDataPath, mode);
			}
			return result;
		}

		/// <summary>
		/// Does nothing and returns false unless the status is idle. The viewer's current
		/// measurement and the editor's protocol are cleared before the new open, so a failure
		/// leaves nothing from the earlier session loaded.
		/// </summary>
		private bool OpenMeasurement_Main(string measurementPath, string metaDataName, int? defaultBlockIndex, string subDataPath, OpenMode mode)
		{
			if (!StatusProvider.IsIdle)
			{
				return false;
			}
			if (measurementPath == null || metaDataName == null)
			{
				MessageBox.Show(GetTargetWindow(this), "Measurement data not found", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}
			WindowItemProvider.ViewMeasurement.CloseMeasurement();
			WindowItemProvider.EditProtocol.SetProtocol(null);
			string analysisPath = ((mode == OpenMode.AnalysisData) ? subDataPath : null);
			// Item1 tells whether the measurement itself opened. Item2 is the outcome of loading
			// the analysis, and the code reads null as "no analysis result to report".
			Tuple<bool, bool?> tuple = WindowItemProvider.ViewMeasurement.OpenMeasurement(measurementPath, metaDataName, analysisPath);
			bool opened = tuple.Item1;
			if (tuple.Item1)
			{
				try
				{
					if (mode == OpenMode.AnalysisData)
					{
						Opened_MeasurementData_AnalysisData(tuple, subDataPath, defaultBlockIndex);
					}
					else
					{
						Opened_MeasurementData_Protocol(subDataPath, mode == OpenMode.ProtocolResetRangeSetting, defaultBlockIndex);
					}
					// The measurement is remembered for OpenDataFromCacheCommand only after a
					// successful open. The mode is stored as an int and turned back into OpenMode
					// by the int overload, which takes the block's index in the block list (block IDs
					// start at 1).
					WindowItemProvider.LastOpenMeasurementInfo.Update(measurementPath, WindowItemProvider.ViewMeasurement.GetMeasurementBlockIndex(WindowItemProvider.ViewMeasurement.MeasurementBlock), subDataPath, (int)mode);
				}
				catch (Exception ex)
				{
					opened = false;
					Logger.Write(this, new TraceLog("Open measurement error:" + ex.ToString()));
				}
			}
			// On every failure the measurement is closed, an error is shown and the status is
			// forced to Idle, whatever it was before.
			if (!opened)
			{
				WindowItemProvider.ViewMeasurement.CloseMeasurement();
				MessageBox.Show(GetTargetWindow(this), "Open measurement error", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
				StatusProvider.Status = SoftwareStatus.Idle;
			}
			return opened;
		}

		private void Opened_MeasurementData_AnalysisData(Tuple<bool, bool?> result, string analysisDataPath, int? defaultBlockIndex)
		{
			// Only an explicit false from the analysis load counts as an error. The user picks a
			// block when that load failed or when no analysis file was given; otherwise the block
			// stored with the analysis stays.
			bool showError = result.Item2.HasValue && !result.Item2.Value;
			bool doSelectMeasurementBlock = showError || analysisDataPath == null;
			Opened_MeasurementData(doSelectMeasurementBlock, defaultBlockIndex, showError, "Analysis Error" + Environment.NewLine + "It has opened the measurement only.");
		}

		private void Opened_MeasurementData_Protocol(string protocolPath, bool initRangeSettting, int? defaultBlockIndex)
		{
			// A null protocol in Item1 marks a failed load. On success the viewer moves to the
			// block named in the protocol's range setting before the protocol is applied.
			Tuple<AnalysisProtocol, Exception, string> tuple = ProtocolProvider.Load(protocolPath, WindowItemProvider.ViewMeasurement.Source, WindowItemProvider.ViewMeasurement.ExSource, AccountProvider.Account.UserName, initRangeSettting);
			bool loadFailed = tuple.Item1 == null;
			if (!loadFailed)
			{
				WindowItemProvider.ViewMeasurement.SetMeasurementBlock(tuple.Item1.AnalysisRangeSetting.MeasurementBlockIndex, false);
				WindowItemProvider.ViewMeasurement.Protocol.SetProtocol(tuple.Item1, false);
			}
			// A block must be chosen when the protocol failed to load or no protocol path was
			// given, because then nothing has set one yet.
			bool doSelectMeasurementBlock = loadFailed || protocolPath == null;
			Opened_MeasurementData(doSelectMeasurementBlock, defaultBlockIndex, loadFailed, "Protocol Load Error" + Environment.NewLine + "It has opened the measurement only.");
		}

		/// <summary>
		/// Shows the error if asked, picks a block if needed, then gives the editor a clone of the
		/// viewer's protocol, so the editor does not work on the viewer's own instance.
		/// </summary>
		private void Opened_MeasurementData(bool doSelectMeasurementBlock, int? defaultBlockIndex, bool showError, string errorMessage)
		{
			if (showError)
			{
				MessageBox.Show(GetTargetWindow(this), errorMessage, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			if (doSelectMeasurementBlock)
			{
				// Falls back to the first block when no index is given or it is past the end. For
				// example, with 3 blocks an index of 5 picks the first block and an index of 2
				// picks the third.
				MeasurementBlock measurementBlock = ((!defaultBlockIndex.HasValue || defaultBlockIndex.Value >= WindowItemProvider.ViewMeasurement.MeasurementBlockList.Count) ? WindowItemProvider.ViewMeasurement.MeasurementBlockList.First() : WindowItemProvider.ViewMeasurement.MeasurementBlockList[defaultBlockIndex.Value]);
				// The selector dialog appears only when there is a choice to make and the caller
				// passed no index. Closing it without OK keeps the first block and tells the user
				// so.
				if (WindowItemProvider.ViewMeasurement.MeasurementBlockList.Count > 1 && !defaultBlockIndex.HasValue)
				{
					MeasurementBlockSelectorViewModel measurementBlockSelectorViewModel = new MeasurementBlockSelectorViewModel();
					measurementBlockSelectorViewModel.Initialize(WindowItemProvider.ViewMeasurement.MeasurementBlockList, WindowItemProvider.ViewMeasurement.Source.SampleContainer);
					bool? dialogResult = new MeasurementBlockSelectorWindow
					{
						Owner = GetTargetWindow(this),
						DataContext = measurementBlockSelectorViewModel
					}.ShowDialog();
					if (dialogResult.HasValue && dialogResult.Value)
					{
						measurementBlock = measurementBlockSelectorViewModel.SelectBlock.Block;
					}
					else
					{
						MessageBox.Show(GetTargetWindow(this), "It will open the first measurement block.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
				}
				int measurementBlockIndex = WindowItemProvider.ViewMeasurement.GetMeasurementBlockIndex(measurementBlock);
				WindowItemProvider.ViewMeasurement.SetMeasurementBlock(measurementBlockIndex, true);
			}
			AnalysisProtocol analysisProtocol = WindowItemProvider.ViewMeasurement.Protocol.Source.Clone() as AnalysisProtocol;
			WindowItemProvider.EditProtocol.SetProtocol(analysisProtocol);
		}

		/// <summary>
		/// Called when a folder search completes; it opens measurementDataPath without analysis
		/// data on the UI thread. On success it moves the ribbon to index 1 and makes the opened
		/// item the current list item. IsArgsStart is cleared either way.
		/// </summary>
		private void OpenMeasurement()
		{
			Application.Current.Dispatcher.Invoke(delegate
			{
				changeRiboonTransitionFlag(obj: false);
				bool isOpened = OpenMeasurement(measurementDataPath, null);
				changeRiboonTransitionFlag(obj: true);
				if (isOpened)
				{
					selectRibbonIndex(obj: 1);
					MeasurementDataListItemViewModel opendData = FolderModeViewModel.FolderModeDataList.OpendData;
					FolderModeViewModel.FolderModeDataList.CurrentData = opendData;
				}
				FolderModeViewModel.IsArgsStart = false;
			});
		}

		/// <summary>
		/// Recomputes IsEnable from the providers rather than trusting the event argument, so
		/// logging in while busy still leaves the tab disabled.
		/// </summary>
		private void AccountProvider_LoginEvent(AccountInfo obj)
		{
			IsEnable = AccountProvider.IsLogin && StatusProvider.IsIdle;
		}

		private void AccountProvider_LogoutEvent()
		{
			IsEnable = false;
		}

		private void StatusProvider_SoftwareSatusChanged(SoftwareStatus arg1, SoftwareStatus arg2, AnalysisMode mode)
		{
			IsEnable = AccountProvider.IsLogin && StatusProvider.IsIdle;
		}

		/// <summary>
		/// Collects every selected list item with its own convertor. If any of them is the
		/// measurement now open in the viewer, that measurement is closed before conversion starts.
		/// </summary>
		public void ShowBatchConvertWindow()
		{
			bool? dialogResult = true;
			if (!dialogResult.HasValue || !dialogResult.Value)
			{
				return;
			}
			bool doCloseMeasurement = false;
			List<ConvertDataParameter> list = new List<ConvertDataParameter>();
			foreach (MeasurementDataListItemViewModel datum in FolderModeViewModel.FolderModeDataList.DataList)
			{
				if (datum.IsSelected)
				{
					list.Add(new ConvertDataParameter
					{
						Path = datum.Path,
						Convertor = datum.Convertor
					});
					doCloseMeasurement = doCloseMeasurement || datum.IsOpend;
				}
			}
			BatchConvert_Main(list, doCloseMeasurement);
		}

		/// <summary>
		/// Saves the current status, sets it to Batch and starts the command, then blocks in the
		/// modal progress window. That window closes only from the completion callback, which also
		/// restores the saved status on the UI thread.
		/// </summary>
		private void BatchConvert_Main(List<ConvertDataParameter> paramList, bool doCloseMeasurement)
		{
			Application.Current.MainWindow.Cursor = Cursors.Wait;
			SoftwareStatus tempStatus = StatusProvider.Status;
			if (doCloseMeasurement)
			{
				WindowItemProvider.ViewMeasurement.CloseMeasurement();
			}
			ConvertDataCommand command = new ConvertDataCommand();
			ProgressWindow window = new ProgressWindow
			{
				Owner = GetTargetWindow(this),
				Topmost = true,
				Title = "Convert",
				SizeToContent = SizeToContent.Height,
				Width = 550.0,
				Work = ProgressWindow.WorkType.Other,
				SubProgressVisibility = Visibility.Visible,
				Message = "Convert start.",
				CancelCallBack = delegate
				{
					command.Stop();
				}
			};
			// Progress is applied synchronously on the UI thread, so the worker waits until the
			// window shows each step. An exception's message is appended to the step message.
			Action<string, int, int, int, int, Exception> reportProgress = delegate(string message, int count, int maxCount, int subCount, int subMaxCount, Exception ex)
			{
				ExecInSTAThread(new Action(delegate
				{
					window.CompletedCount = count;
					window.MaxCount = maxCount;
					window.SubCompletedCount = subCount;
					window.SubMaxCount = subMaxCount;
					window.Message = ((ex == null) ? message : (message + ex.Message));
				}), null, sync: true);
			};
			// The command is disposed before the UI work is queued. The UI work is asynchronous so
			// that the worker is not blocked while the result box is open.
			Action<bool, Dictionary<string, List<Exception>>> completeAct = delegate(bool resultAct, Dictionary<string, List<Exception>> errorList)
			{
				Action method = delegate
				{
					Application.Current.MainWindow.Cursor = Cursors.Arrow;
					window.Close();
					FolderModeViewModel.UpdateViewModel(selectedOnly: true);
					StringBuilder stringBuilder = CreateErrorMessage(errorList);
					// An empty error list shows "Completed" or "Cancelled" depending on resultAct;
					// otherwise a header is shown followed by the listed errors.
					string messageBoxText = ((errorList.Count() == 0) ? (resultAct ? "Completed" : "Cancelled") : ("Some message has occurred on the calculate process:" + Environment.NewLine)) + Environment.NewLine + stringBuilder;
					MessageBox.Show(GetTargetWindow(this), messageBoxText, "Convert Measurement Data", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					StatusProvider.Status = tempStatus;
				};
				command.Dispose();
				ExecInSTAThread(method, null, sync: false);
			};
			StatusProvider.Status = SoftwareStatus.Batch;
			command.Exec(AccountProvider.Account.UserName, paramList, reportProgress, completeAct);
			window.ShowDialog();
		}

		/// <summary>
		/// Works like ShowBatchConvertWindow, but every selected item gets a new TileParameter with
		/// the same ParameterID.
		/// </summary>
		public void ShowCalculateTileWindow()
		{
			bool? dialogResult = true;
			if (!dialogResult.HasValue || !dialogResult.Value)
			{
				return;
			}
			bool doCloseMeasurement = false;
			List<CalculateTileParameter> list = new List<CalculateTileParameter>();
			foreach (MeasurementDataListItemViewModel datum in FolderModeViewModel.FolderModeDataList.DataList)
			{
				if (datum.IsSelected)
				{
					list.Add(new CalculateTileParameter
					{
						Path = datum.Path,
						Param = new TileParameter
						{
							ParameterID = 1
						},
						Convertor = datum.Convertor
					});
					doCloseMeasurement = doCloseMeasurement || datum.IsOpend;
				}
			}
			CalculateTile_Main(list, doCloseMeasurement);
		}

		/// <summary>
		/// Follows the same sequence as BatchConvert_Main: save the status, set Batch, run the
		/// command, block in the progress window, then close it and restore the status from the
		/// completion callback.
		/// </summary>
		private void CalculateTile_Main(List<CalculateTileParameter> paramList, bool doCloseMeasurement)
		{
			Application.Current.MainWindow.Cursor = Cursors.Wait;
			SoftwareStatus tempStatus = StatusProvider.Status;
			if (doCloseMeasurement)
			{
				WindowItemProvider.ViewMeasurement.CloseMeasurement();
			}
			CalculateTileCommand command = new CalculateTileCommand();
			ProgressWindow window = new ProgressWindow
			{
				Owner = GetTargetWindow(this),
				Topmost = true,
				Title = "Image Alignment",
				SizeToContent = SizeToContent.Height,
				Width = 550.0,
				Work = ProgressWindow.WorkType.Other,
				SubProgressVisibility = Visibility.Visible,
				Message = "Calculate tile start.",
				CancelCallBack = delegate
				{
					command.Stop();
				}
			};
			Action<string, int, int, int, int, Exception> reportProgress = delegate(string message, int count, int maxCount, int subCount, int subMaxCount, Exception ex)
			{
				ExecInSTAThread(new Action(delegate
				{
					window.CompletedCount = count;
					window.MaxCount = maxCount;
					window.SubCompletedCount = subCount;
					window.SubMaxCount = subMaxCount;
					window.Message = ((ex == null) ? message : (message + ex.Message));
				}), null, sync: true);
			};
			Action<bool, Dictionary<string, List<Exception>>> completeAct = delegate(bool resultAct, Dictionary<string, List<Exception>> errorList)
			{
				Action method = delegate
				{
					Application.Current.MainWindow.Cursor = Cursors.Arrow;
					window.Close();
					FolderModeViewModel.UpdateViewModel(selectedOnly: true);
					StringBuilder stringBuilder = CreateErrorMessage(errorList);
					string messageBoxText = ((errorList.Count() == 0) ? (resultAct ? "Completed" : "Cancelled") : ("Some message has occurred on the calculate process:" + Environment.NewLine)) + Environment.NewLine + stringBuilder;
					MessageBox.Show(GetTargetWindow(this), messageBoxText, "Image Alignment", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					StatusProvider.Status = tempStatus;
				};
				command.Dispose();
				ExecInSTAThread(method, null, sync: false);
			};
			StatusProvider.Status = SoftwareStatus.Batch;
			command.Exec(AccountProvider.Account.UserName, paramList, reportProgress, completeAct);
			window.ShowDialog();
		}

		/// <summary>
		/// Lists at most maxCount jobs that have errors and skips jobs with an empty list. With the
		/// default of 10, reaching an eleventh job with errors adds "..." and stops. A job is named
		/// by the list item with the same path, or by the path itself when no item matches.
		/// SingleOrDefault throws if two list items share that path.
		/// </summary>
		private StringBuilder CreateErrorMessage(Dictionary<string, List<Exception>> errorList, int maxCount = 10)
		{
			int listedCount = 0;
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, List<Exception>> errorJob in errorList)
			{
				if (errorJob.Value.Count == 0)
				{
					continue;
				}
				if (listedCount < maxCount)
				{
					MeasurementDataListItemViewModel measurementDataListItemViewModel = FolderModeViewModel.FolderModeDataList.DataList.SingleOrDefault((MeasurementDataListItemViewModel item) => item.Path == errorJob.Key);
					string displayName = ((measurementDataListItemViewModel != null) ? measurementDataListItemViewModel.ViewDirectoryName : errorJob.Key);
					stringBuilder.AppendLine(" - " + displayName);
					foreach (Exception item in errorJob.Value)
					{
						stringBuilder.AppendLine("   " + item.Message);
					}
				}
				else
				{
					stringBuilder.AppendLine("   ...");
					break;
				}
				listedCount++;
			}
			return stringBuilder;
		}

		/// <summary>
		/// Holds the status at Batch while the dialog is open and restores it afterwards. Only an
		/// OK result triggers a new folder search, with an empty callback.
		/// </summary>
		public void ShowManualConvertWindow()
		{
			SoftwareStatus status = StatusProvider.Status;
			StatusProvider.Status = SoftwareStatus.Batch;
			bool? dialogResult = new ManualConvertWindow
			{
				Owner = Application.Current.MainWindow,
				ViewModel = 
				{
					StartFolderPath = FolderModeViewModel.SelectedFolder
				}
			}.ShowDialog();
			StatusProvider.Status = status;
			if (dialogResult.HasValue && dialogResult.Value)
			{
				FolderModeViewModel.SearchData(delegate
				{
				});
			}
		}

		/// <summary>
		/// The dialog edits a clone of the saved convert parameters, so cancelling leaves the user
		/// setting untouched. OK stores the result and passes its default imaging time mode to the
		/// detail view. The status is restored in both cases.
		/// </summary>
		public void ShowConvertOptionWindow()
		{
			SoftwareStatus status = StatusProvider.Status;
			StatusProvider.Status = SoftwareStatus.Batch;
			ConvertOptionViewModel convertOptionViewModel = new ConvertOptionViewModel
			{
				ConvertParameter = SettingProvider.UserSetting.ConvertParameter.Clone() as ConvertParameter
			};
			bool? dialogResult = new ConvertOptionWindow
			{
				Owner = Application.Current.MainWindow,
				DataContext = convertOptionViewModel
			}.ShowDialog();
			if (dialogResult.HasValue && dialogResult.Value)
			{
				SettingProvider.UpdateConvertParameter(convertOptionViewModel.ConvertParameter);
				FolderModeViewModel.DetailDataViewModel.SelectedTimeMode = convertOptionViewModel.ConvertParameter.CQ1ConvertParameter.DefaultImagingTimeMode;
			}
			StatusProvider.Status = status;
		}

		/// <summary>
		/// Removes the three subscriptions made in Initialize and clears the convert and open
		/// callbacks before disposing the folder-mode view model.
		/// </summary>
		public void Dispose()
		{
			AccountProvider.LoginEvent -= AccountProvider_LoginEvent;
			AccountProvider.LogoutEvent -= AccountProvider_LogoutEvent;
			StatusProvider.SoftwareSatusChanged -= StatusProvider_SoftwareSatusChanged;
			FolderModeViewModel.ConvertMeasurementAction = null;
			FolderModeViewModel.OpenMeasurementDataAction = null;
			FolderModeViewModel.Dispose();
		}
	}
}
