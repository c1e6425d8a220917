namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	using GalaSoft.MvvmLight.CommandWpf;
	using Microsoft.Win32;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using Welbetor.LS.PF.ControlLibrary;
	using Welbetor.LS.PF.ModelCommon;
	using Welbetor.LS.PF.Utility;
	using Welbetor.LS.PFAnalysis.Model;
	using Welbetor.LS.PFAnalysis.Provider;
	using Welbetor.LS.PFData.MetaData;

	/// <summary>
	/// Class to edit train setting
	/// </summary>
	public class TrainSettingImportParameterViewModel : ViewModelBase
	{
		private DeepLearningTrainModeType deepLearningTrainMode;

		private IEditMLCommonDeepClassViewModel editMLClassViewModel;

		private DeepParameter deepParameter;

		private DeepImageParameter deepImageParameter;

		private Tuple<int, int> inputAndOutputLockCount;

		private DeepParameterBinary.HeaderInformation headerInformation;

		private AnalysisMethodName methodName;

		private string basicMode;

		private DeepParameterHeaderInformationViewModel headerInformationViewModel;

		private RelayCommand importParameterCommand;

		private RelayCommand importDefaultParameterCommand;

		private RelayCommand openEditPrameterWindowCommand;

		private List<int> deepParameterInputChannelList = new List<int>();

		private Visibility headerInformationVisibility = Visibility.Collapsed;

		/// <summary>
		/// Initializes a new instance of the class
		/// </summary>
		public TrainSettingImportParameterViewModel()
		{
		}

		/// <summary>
		/// Gets the window item provider
		/// </summary>
		public Welbetor.LS.PFAnalysis.Provider.WindowItemProvider WindowItemProvider
		{
			get
			{
				return AppProvider.Current.WindowItem;
			}
		}

		/// <summary>
		/// Gets or sets train mode
		/// </summary>
		public DeepLearningTrainModeType DeepLearningTrainMode
		{
			get
			{
				return this.deepLearningTrainMode;
			}

			set
			{
				this.deepLearningTrainMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the class edit view model
		/// </summary>
		public IEditMLCommonDeepClassViewModel EditClassVM
		{
			get
			{
				return this.editMLClassViewModel;
			}

			set
			{
				this.editMLClassViewModel = value;
			}
		}

		/// <summary>
		/// Gets or sets the deep parameter
		/// </summary>
		public DeepParameter DeepParameter
		{
			get
			{
				return this.deepParameter;
			}

			set
			{
				this.deepParameter = value;
			}
		}

		/// <summary>
		/// Gets or sets the deep image parameter
		/// </summary>
		public DeepImageParameter DeepImageParameter
		{
			get
			{
				return this.deepImageParameter;
			}

			set
			{
				this.deepImageParameter = value;
			}
		}

		/// <summary>
		/// Gets or sets the deep parameter binary
		/// </summary>
		public DeepParameterBinary DeepImageParameterBinary
		{
			get
			{
				// The mode selects which parameter object is read. In Image mode
				// DeepImageParameter must be set, and otherwise DeepParameter must be set.
				if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
				{
					return this.DeepImageParameter.DeepImageParameterBinary;
				}

				return this.DeepParameter.DeepParameterBinary;
			}

			set
			{
				if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
				{
					this.DeepImageParameter.DeepImageParameterBinary = value;
				}
				else
				{
					this.DeepParameter.DeepParameterBinary = value;
				}

				// A binary change can alter whether gate captions are editable, so bindings to
				// CanEditGateCaption are refreshed.
				this.RaisePropertyChanged("CanEditGateCaption");
			}
		}

		/// <summary>
		/// Gets a value indicating whether has a param binary.
		/// </summary>
		public bool HasParameterBinary
		{
			get
			{
				if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
				{
					return this.DeepImageParameter.DeepImageParameterBinary != null;
				}

				return this.DeepParameter.DeepParameterBinary != null;
			}
		}

		/// <summary>
		/// Gets or sets list of input channel
		/// </summary>
		public List<int> InputChannelList
		{
			get
			{
				if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
				{
					return this.DeepImageParameter.InputChannelList;
				}

				return this.DeepParameterInputChannelList;
			}

			set
			{
				if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
				{
					this.DeepImageParameter.InputChannelList = value;
				}
				else
				{
					this.DeepParameterInputChannelList = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the locked input and output channel counts
		/// </summary>
		public Tuple<int, int> InputAndOutputLockCount
		{
			get
			{
				return this.inputAndOutputLockCount;
			}

			set
			{
				this.inputAndOutputLockCount = value;
			}
		}

		/// <summary>
		/// Gets or sets a header information
		/// </summary>
		public DeepParameterBinary.HeaderInformation HeaderInformation
		{
			get
			{
				return this.headerInformation;
			}

			set
			{
				this.headerInformation = value;
				this.RaisePropertyChanged(() => this.HeaderInformation);

				// SegmentationLevel3 passes Collapsed to the header view model, and every other
				// mode passes Visible.
				var headerCollapsed = this.deepLearningTrainMode == DeepLearningTrainModeType.Segmentation ?
													Visibility.Collapsed : Visibility.Visible;
				// A null header also clears the header view model, which in turn collapses the
				// header area.
				this.HeaderInformationViewModel = value == null ? null :
					new DeepParameterHeaderInformationViewModel(
						this.HeaderInformation, headerCollapsed);
			}
		}
		public List<int> DeepParameterInputChannelList
		{
			get
			{
				return this.deepParameterInputChannelList;
			}

			set
			{
				this.deepParameterInputChannelList = value;
			}
		}
		public AnalysisMethodName MethodName
		{
			get
			{
				return this.methodName;
			}

			set
			{
				this.methodName = value;
			}
		}
		public string BasicMode
		{
			get
			{
				return this.basicMode;
			}

			set
			{
				this.basicMode = value;
			}
		}

		public DeepParameterHeaderInformationViewModel HeaderInformationViewModel
		{
			get
			{
				return headerInformationViewModel;
			}
			set
			{
				headerInformationViewModel = value;
				this.RaisePropertyChanged(() => this.HeaderInformationViewModel);
				// Header visibility follows whether a header view model exists. Listeners are
				// notified through HeaderInformationVisibilityChanged.
				this.HeaderInformationVisibility = value == null ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		/// <summary>
		/// Gets or sets a header information visibility
		/// </summary>
		public Visibility HeaderInformationVisibility
		{
			get
			{
				return this.headerInformationVisibility;
			}

			set
			{
				this.headerInformationVisibility = value;
				this.RaisePropertyChanged(() => this.HeaderInformationVisibility);
				this.HeaderInformationVisibilityChanged(value);
			}
		}

		/// <summary>
		/// Gets parameter information about deep learning algorhthm
		/// </summary>
		public void Initialize(
			DeepLearningTrainModeType trainModeType,
			IEditMLCommonDeepClassViewModel editMLClassViewModel,
			Action<TrainSetting, string, string> InitializeTrainSettingProvider,
			Func<bool> GetIsAlreadyMapped,
			Action<float> SetObjectSizeum)
		{
			this.deepLearningTrainMode = trainModeType;
			this.editMLClassViewModel = editMLClassViewModel;
			this.InitializeTrainSettingProvider = InitializeTrainSettingProvider;
			this.GetIsAlreadyMapped = GetIsAlreadyMapped;
			this.SetObjectSizeum = SetObjectSizeum;
		}

		/// <summary>
		/// Initialize deep learning parameter for segmentation
		/// </summary>
		public void InitializeDeepParameterForSegmentation(
			DeepParameter paramter,
			AnalysisMethodName methodName,
			string basicMode,
			List<int> defaultInputChannelList,
			Tuple<int, int> inputAndOutputLockCount)
		{
			this.InitializeDeepParameterCommon(paramter, methodName, basicMode, defaultInputChannelList);
			this.InputAndOutputLockCount = inputAndOutputLockCount;
		}

		/// <summary>
		/// Initialize deep learning parameter for SSD
		/// </summary>
		public void InitializeDeepParameterForSSD(
			DeepParameter paramter,
			AnalysisMethodName methodName,
			string basicMode,
			List<int> defaultInputChannelList)
		{
			this.InitializeDeepParameterCommon(paramter, methodName, basicMode, defaultInputChannelList);
		}

		/// <summary>
		/// Initialize deep learning parameter
		/// </summary>
		private void InitializeDeepParameterCommon(
			DeepParameter paramter,
			AnalysisMethodName methodName,
			string basicMode,
			List<int> defaultInputChannelList)
		{
			this.DeepParameter = paramter;
			this.MethodName = methodName;
			this.BasicMode = basicMode;
			this.InputChannelList = defaultInputChannelList;

			// The header is restored only when a binary already exists, so a parameter with no
			// binary keeps the previous header.
			if (this.HasParameterBinary)
			{
				this.HeaderInformation = this.DeepImageParameterBinary.RestoreBinaryHeaderBase();
			}
		}

		/// <summary>
		/// Initialize deep learning image parameter
		/// </summary>
		public void InitializeDeepImageParameterForGate(
			DeepImageParameter paramter)
		{
			this.DeepImageParameter = paramter;

			if (this.HasParameterBinary)
			{
				this.HeaderInformation = this.DeepImageParameterBinary.RestoreBinaryHeaderBase();
			}
		}

		/// <summary>
		/// Set a null param
		/// </summary>
		public void SetNullParameter()
		{
			// Both parameter objects are cleared when present, whatever the current mode is.
			if (this.DeepParameter != null)
			{
				this.DeepParameter.DeepParameterBinary = null;
			}

			if (this.DeepImageParameter != null)
			{
				this.DeepImageParameter.DeepImageParameterBinary = null;
			}
		}

		/// <summary>
		/// Gets the lock channel count
		/// </summary>
		/// <returns>
		/// It returns the Nullable. The Value of Nullable have input channel count in the parameter.
		/// When DeepImageParameter hasn't parameter, The Nullable is an empty Nullable.
		/// </returns>
		public int? GetLockChannelCount()
		{
			// There is no value when no lock was given, which is always the case for SSD and gate
			// initialisation.
			if (this.InputAndOutputLockCount != null)
			{
				return this.InputAndOutputLockCount.Item1;
			}

			return new Nullable<int>();
		}

		/// <summary>
		/// Import param from file select dialog
		/// </summary>
		public void ImportParameterFromDialog(Window owner, bool isDefault)
		{
			string initialFolder;
			if (isDefault)
			{
				initialFolder = FolderUtil.DeepLearningParameter;
			}
			else
			{
				initialFolder = GetInitialImportParameterFolder(
				this.deepLearningTrainMode,
				this.WindowItemProvider.ViewMeasurement.Folders.PFTrain);
			}

			var selectedFolder = WindowUtil.OpenFileSelectDialog("Select deep learning parameter file", "Deep Learning Parameter|*.dlp", initialFolder, null);
			// A null result means the dialog was cancelled, and then nothing is imported.
			if (selectedFolder == null)
			{
				return;
			}

			var isSelectFileDialog = true;
			this.ImportParameterCommon(owner, selectedFolder, isSelectFileDialog);
		}

		/// <summary>
		/// Import param after train
		/// </summary>
		/// <param name="owner">The owner window that created this window</param>
		public void ImportParameterAfterTrain(Window owner, string filePath)
		{
			var isSelectFileDialog = false;
			this.ImportParameterCommon(owner, filePath, isSelectFileDialog);
		}

		/// <summary>
		/// Import param common method
		/// </summary>
		/// <param name="owner">The owner window that created this window</param>
		/// <param name="filePath">Param file path selected by user</param>
		/// <param name="isSelectFileDialog">Indicates opened param with select file dialog</param>
		private void ImportParameterCommon(Window owner, string filePath, bool isSelectFileDialog)
		{
			HashSet<DeepLearningStructureType> structureTypeParameter = null;
			if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
			{
				structureTypeParameter = DeepImageParameter.StructureTypeParameter;
			}
			else
			{
				structureTypeParameter = DeepParameter.GetStructureNameBasicDeepParameter(this.MethodName, this.BasicMode);
			}

			// The file is checked against the structure types allowed for the current mode before
			// anything on this model changes. Image mode uses the fixed image set. Other modes
			// derive the set from MethodName and BasicMode, so those two must already be set. On
			// failure the user is told and nothing else changes.
			if (DeepParameterBinary.ValidationParameter(filePath, structureTypeParameter, out DeepParameterBinary.HeaderInformation info) == false)
			{
				MessageBox.Show(
				   GetTargetWindow(this),
				   "It is a parameter file of an invalid format.",
				   AppProvider.Current.SoftwareName,
				   MessageBoxButton.OK,
				   MessageBoxImage.Hand);

				return;
			}

			// A lock exists only when segmentation was initialised with one. The new file must
			// then match both counts exactly: Item1 is inputs and Item2 is outputs. A file with 3
			// inputs and 2 outputs is refused against a lock of (3, 4).
			if (this.InputAndOutputLockCount != null)
			{
				if (info.InputChannelCount != this.InputAndOutputLockCount.Item1 ||
				info.OutputChannel != this.InputAndOutputLockCount.Item2)
				{
					MessageBox.Show(
				   GetTargetWindow(this),
				   "The number of inputs or number of outputs is different from the other parameter.",
				   AppProvider.Current.SoftwareName,
				   MessageBoxButton.OK,
				   MessageBoxImage.Hand);
					return;
				}
			}

			bool setParameter = true;

			// From the dialog, the user must confirm or change the proposed channels, and
			// cancelling aborts the import. After training, the channels stored in the file's
			// train setting are taken as they are, with no window.
			var inputChanelList = CreateInputChanelListAfterImportingParameter(isSelectFileDialog, info);
			if (isSelectFileDialog)
			{
				setParameter = this.SetInputChannelList(inputChanelList, info, owner, true);
			}
			else
			{
				this.InputChannelList = inputChanelList;
			}

			// Displayed dialog and error in parameter
			if (setParameter)
			{
				this.SetDeepParameterAfterImportingParameter(info, filePath, isSelectFileDialog);
				this.InitializeTrainSettingProvider(null, null, null);
				this.CreateClassAfterImportingParameter(info);

				// Only header version 5 or later carries an object size, so older files leave the
				// current object size unchanged.
				if (info.FileVersion >= 5)
				{
					this.SetObjectSizeum(info.ObjectSize_um);
				}
			}
		}

		/// <summary>
		/// Set deep learning parameter after importing parameter
		/// </summary>
		private void SetDeepParameterAfterImportingParameter(DeepParameterBinary.HeaderInformation info, string filePath, bool isSelectFileDialog)
		{
			// This setter also builds the header view model and updates its visibility. It must
			// run before the binary is replaced so the header shown matches the file.
			this.HeaderInformation = info;
			// In Image mode DeepImageParameter must be set, and otherwise DeepParameter must be
			// set. The binary setter writes into whichever one the mode selects.
			this.DeepImageParameterBinary = DeepParameterBinary.GetDeepParameterBinary(filePath);

			if (this.deepLearningTrainMode == DeepLearningTrainModeType.Gate)
			{
				this.DeepImageParameter.StructVersion = info.StructureVersion.ToString();
				this.DeepImageParameter.StructureType = info.StructureType;
			}
			else
			{
				this.DeepParameter.StructVersion = info.StructureVersion.ToString();
				this.DeepParameter.StructureType = info.StructureType;
				// Only non-image parameters record the output count here. Image parameters keep
				// structure version and type only.
				this.DeepParameter.OutputChannel = info.OutputChannel;
			}
		}

		/// <summary>
		/// Create input channel list after imporing parameter
		/// </summary>
		public static List<int> CreateInputChanelListAfterImportingParameter(bool isSelectFileDialog, DeepParameterBinary.HeaderInformation info)
		{
			var result = new List<int>();

			if (isSelectFileDialog)
			{
				// Channels proposed for a newly picked file are numbered from 1. For example,
				// InputChannelCount 3 gives [1, 2, 3], and a count of 0 gives an empty list.
				var inputChanelNumber = 1;
				for (int i = 0; i < info.InputChannelCount; i++)
				{
					result.Add(inputChanelNumber);
					inputChanelNumber++;
				}
			}
			else
			{
				// After training, the order and numbers come from the file's train setting channel
				// list, not from its input count.
				foreach (var item in info.TrainSetting.TrainChannelList)
				{
					result.Add(item.Channel.Number);
				}
			}

			return result;
		}

		/// <summary>
		/// Create class after imporing parameter
		/// </summary>
		private void CreateClassAfterImportingParameter(DeepParameterBinary.HeaderInformation info)
		{
			// Existing classes are discarded, so hand-made classes are lost on import. One class
			// is added per output channel.
			this.EditClassVM.RemoveAllClass();
			for (int i = 0; i < info.OutputChannel; i++)
			{
				this.EditClassVM.AddClass();
				// The list is fetched again after each AddClass so that index i refers to the
				// class just added.
				var maLList = this.EditClassVM.GetMLClassList();
				if (info.OutputChannelDescriptions.Count > i)
				{
					// A caption comes from the file when it has a description for this output.
					// Otherwise the caption is numbered from 1, so the third output without a
					// description becomes "Unknown3".
					maLList[i].Caption = info.OutputChannelDescriptions[i];
				}
				else
				{
					maLList[i].Caption = "Unknown" + (i + 1).ToString();
				}
			}
		}

		/// <summary>
		/// Show a parameter edit window
		/// </summary>
		/// <returns>Returns input channel list specified edit window. When dialog canceled, then returns null.</returns>
		private List<int> ShowEditParameterWindow(List<int> inputChannelListParam, DeepParameterBinary.HeaderInformation info, Window owner, bool isAutoSelect = false)
		{
			// The channels offered in the edit window come from the measurement currently open,
			// not from the parameter file.
			var readerWriterBase = this.WindowItemProvider.ViewMeasurement;
			var measurementBlock = readerWriterBase.MeasurementBlock;
			var protocol = readerWriterBase.Protocol.Source;
			var trainChannels = TrainSettingViewModel.MakeTrainChannelsFromViewMeasurement(protocol.ChannelSetting, measurementBlock.ChannelList);

			var editParameterVM = new EditDeepInputChannelParameterViewModel();
			editParameterVM.Initialize(inputChannelListParam, info, protocol, measurementBlock, isAutoSelect, trainChannels);
			EditDeepInputChannelParameterWindow editParameterWindow = new EditDeepInputChannelParameterWindow()
			{
				DataContext = editParameterVM,
				Owner = owner,
			};

			// ShowDialog returns a nullable bool, so a window closed without a result counts as
			// cancelled, just like false.
			if (editParameterWindow.ShowDialog() != true)
			{
				return null;
			}

			return editParameterVM.InputChannelList;
		}

		/// <summary>
		/// Show a parameter edit window
		/// </summary>
		/// <returns>it is return a param input channel list specified edit. it is if closing setting a result true, and change inputChannelListProperty</returns>
		private bool SetInputChannelList(List<int> inputChannelListParam, DeepParameterBinary.HeaderInformation info, Window owner, bool isAutoSelect = false)
		{
			// InputChannelList is replaced only when the window is accepted. On cancel the
			// previous list stays.
			var inputChannelList = this.ShowEditParameterWindow(inputChannelListParam, info, owner, isAutoSelect);
			if (inputChannelList != null)
			{
				this.InputChannelList = inputChannelList;
			}

			// True means accepted. The import path uses this to decide whether to apply the
			// parameter at all.
			return inputChannelList != null;
		}

		/// <summary>
		/// Get target parameter folder from trgained folder which opening window name
		/// </summary>
		/// <param name="mName"></param>
		/// <param name="currentMethodName"></param>
		/// <param name="trainFolder"></param>
		/// <returns></returns>
		public static string GetInitialImportParameterFolderFromAlgorithmWindow(AnalysisMethodName mName, string currentMethodName, string trainFolder)
		{
			// SSD is the default when neither the method name nor the current method matches any
			// case below.
			var type = DeepLearningTrainModeType.Detection;
			if (mName == AnalysisMethodName.DeepAreaFinder)
			{
				// segmentation
				type = DeepLearningTrainModeType.Segmentation;
			}
			else if (mName == AnalysisMethodName.DeepCellDetector)
			{
				// ssd
				type = DeepLearningTrainModeType.Detection;
			}
			else if (currentMethodName == BasicBaseMethod.GateBasedImprovedSegmentation.ToString() ||
				currentMethodName == BasicBaseMethod.GateBasedSegmentation.ToString())
			{
				// gate
				type = DeepLearningTrainModeType.Segmentation;
			}
			else if (currentMethodName == BasicBaseMethod.SemanticGateSegmentation.ToString())
			{
				// semanticgate
				type = DeepLearningTrainModeType.Detection;
			}

			return GetInitialImportParameterFolder(type, trainFolder);
		}

		/// <summary>
		/// Get the folder of the newest parameter file trained with the given mode
		/// </summary>
		public static string GetInitialImportParameterFolder(DeepLearningTrainModeType prefix, string trainFolder)
		{
			// A missing train folder falls back to the default parameter folder, just like finding
			// no matching file.
			if (Directory.Exists(trainFolder) == false)
			{
				return FolderUtil.DeepLearningParameter;
			}

			List<DirectoryInfo> targetDirInfos = new List<DirectoryInfo>();
			var trainedDirs = Directory.GetDirectories(trainFolder);
			for (int i = 0; i < trainedDirs.Count(); i++)
			{
				DirectoryInfo dirInfo = new DirectoryInfo(trainedDirs[i]);
				var trainsetting = Path.Combine(dirInfo.FullName, "TrainSetting.xml");
				// Run folders without TrainSetting.xml are skipped. The file is loaded only to
				// compare its train mode with the requested one.
				if (File.Exists(trainsetting) == false)
				{
					continue;
				}

				var setting = TrainSetting.Load(trainsetting);
				if (setting.DeepLearningTrainMode == prefix)
				{
					targetDirInfos.Add(dirInfo);
				}
			}

			List<FileInfo> paramFiles = new List<FileInfo>();
			foreach (var dirInfo in targetDirInfos)
			{
				TrainSettingImportParameterViewModel.GetFilesWithExtension(dirInfo, ".dlp", paramFiles);
			}

			if (paramFiles.Count == 0)
			{
				return FolderUtil.DeepLearningParameter;
			}

			// The newest file by creation time wins, searched across all matching runs and their
			// subfolders. Its containing folder is returned, not the file itself.
			return paramFiles.OrderByDescending(file => file.CreationTime).First().DirectoryName;
		}

		/// <summary>
		/// Get files with extension from FileInfo
		/// </summary>
		private static List<FileInfo> GetFilesWithExtension(DirectoryInfo info, string extension, List<FileInfo> dst)
		{
			// The search recurses through every subfolder. The extension test is an exact,
			// case-sensitive string match against ".dlp".
			var dirInfos = info.GetDirectories();
			foreach (var fileInfo in info.GetFiles())
			{
				if (fileInfo.Extension == extension)
				{
					dst.Add(fileInfo);
				}
			}

			foreach (var dirInfo in dirInfos)
			{
				TrainSettingImportParameterViewModel.GetFilesWithExtension(dirInfo, extension, dst);
			}

			return dst;
		}

		/// <summary>
		/// These members default to no-ops, and GetIsAlreadyMapped defaults to true. They can
		/// therefore be invoked before Initialize without null checks.
		/// </summary>
		public event Action<Visibility> HeaderInformationVisibilityChanged = visibility => { };

		public Action<TrainSetting, string, string> InitializeTrainSettingProvider = (setting, pastDataPath, folderSufix) => { };

		public Func<bool> GetIsAlreadyMapped = () => true;

		public Action<float> SetObjectSizeum = objectSize_um => { };

		#region Command

		/// <summary>
		/// Gets a open parameter window command
		/// </summary>
		public ICommand ImportParameterCommand
		{
			get
			{
				if (this.importParameterCommand == null)
				{
					this.importParameterCommand = new RelayCommand(
						() =>
						{
							this.ImportParameterFromDialog(GetTargetWindow(this), false);
						},
						() =>
						{
							return true;
						});
				}

				return this.importParameterCommand;
			}
		}

		/// <summary>
		/// Gets a import default parameter command
		/// </summary>
		public ICommand ImportDefaultParameterCommand
		{
			get
			{
				if (this.importDefaultParameterCommand == null)
				{
					this.importDefaultParameterCommand
						= new RelayCommand(
						() =>
						{
							this.ImportParameterFromDialog(GetTargetWindow(this), true);
						},
						() =>
						{
							return true;
						});
				}

				return this.importDefaultParameterCommand;
			}
		}

		/// <summary>
		/// Gets a open edit parameter window command
		/// </summary>
		public ICommand OpenEditPrameterWindowCommand
		{
			get
			{
				if (this.openEditPrameterWindowCommand == null)
				{
					this.openEditPrameterWindowCommand = new RelayCommand(
						() =>
						{
							// The window reopens with the current list and header and does not
							// auto-select channels.
							this.SetInputChannelList(this.InputChannelList, this.HeaderInformation, GetTargetWindow(this));
						},
						() =>
						{
							// The command is enabled only once a parameter binary exists, because
							// the window needs its header.
							return this.HasParameterBinary;
						});
				}

				return this.openEditPrameterWindowCommand;
			}
		}

		#endregion
	}
	/// <summary>
	/// 操作クラス、色設定クラスのModelViewの共通操作メソッドの定義
	/// </summary>
	public abstract class EditMLCommonClassViewModel : ViewModelBase
	{
		private IMLClass selectedClassVM;

		private BitmapSource lastView;

		private RelayCommand addClassCommand;

		private RelayCommand deleteClassCommand;

		private RelayCommand deleteImageCommand;

		private List<Color> defalutColors = new List<Color>()
		{
			Colors.Red,
			Colors.Blue,
			Colors.Green,
			Colors.Cyan,
			Colors.Magenta,
			Colors.Yellow,
			Colors.Pink,
			Colors.Brown,
			Colors.YellowGreen,
			Colors.Violet,
		};

		private ObservableCollection<IMLClass> classesVM = new ObservableCollection<IMLClass>();

		private int sampleImageWidth = 75;

		/// <summary>
		/// Initializes a new instance of the class
		/// </summary>
		protected EditMLCommonClassViewModel()
		{
		}

		/// <summary>
		/// Add class view
		/// </summary>
		public abstract void AddClass();

		/// <summary>
		/// Delete class view for background worker
		/// </summary>
		public abstract void DeleteClass();

		/// <summary>
		/// Delete images matching the condition
		/// </summary>
		public abstract void DeleteImages(Func<MLCommonSampleImage, bool> func);

		/// <summary>
		/// "Determine CanExcutePreviewCommand method.
		/// </summary>
		/// <returns>Define in the sub class if false is returned, PreviewCommand does not run.</returns>
		public abstract bool CanExcutePreviewCommad();

		/// <summary>
		/// "Determine CanExcutePreviewCommand method.
		/// </summary>
		/// <returns>Define in the sub class if false is returned, OKCommand does not run.</returns>
		public abstract bool CanExcuteOKCommad();

		/// <summary>
		/// Gets or sets train IMLClass view colors
		/// </summary>
		public List<Color> DefalutColors
		{
			get
			{
				return this.defalutColors;
			}

			set
			{
				this.defalutColors = value;
			}
		}

		/// <summary>
		/// Gets or sets selected train IMLClass
		/// </summary>
		public IMLClass SelectedClassVM
		{
			get
			{
				return this.selectedClassVM;
			}

			set
			{
				this.selectedClassVM = value;
				this.RaisePropertyChanged(() => this.SelectedClassVM);
				this.SelectedClassVMChanged(value);
			}
		}

		/// <summary>
		/// Gets or sets train IMLClass view
		/// </summary>
		public ObservableCollection<IMLClass> ClassesVM
		{
			get
			{
				return this.classesVM;
			}

			set
			{
				this.classesVM = value;
			}
		}

		/// <summary>
		/// Gets or sets the preview result image,
		/// gets or sets the train result image
		/// </summary>
		public BitmapSource LastView
		{
			get
			{
				return this.lastView;
			}

			set
			{
				this.lastView = value;
				this.RaisePropertyChanged(() => this.LastView);
			}
		}

		/// <summary>
		/// Gets or sets SampleViewImageWidth
		/// </summary>
		public int SampleImageWidth
		{
			get
			{
				return this.sampleImageWidth;
			}

			set
			{
				this.sampleImageWidth = value;
				// A new width is applied at once to every existing sample view, as both width and
				// height.
				foreach (var mlCommonClass in this.ClassesVM)
				{
					foreach (var smpImage in mlCommonClass.SampleViews)
					{
						smpImage.Width = value;
						smpImage.Height = value;
					}
				}
			}
		}

		/// <summary>
		/// Determine CanExcuteCancelCommand method.
		/// </summary>
		/// <returns>Define in the sub class if false is returned, CancelCommand does not run.</returns>
		public virtual bool CanExcuteCancelCommad()
		{
			return true;
		}

		/// <summary>
		/// Determine CanExcuteCancelCommand method.
		/// </summary>
		/// <returns>Define in the sub class if false is returned, DeleteClassCommand does not run.</returns>
		public virtual bool CanDeleteClassExcute()
		{
			return true;
		}

		/// <summary>
		/// Get sample Image Header DeepMachine Binary
		/// </summary>
		/// <returns></returns>
		public virtual byte[] GetDeepBinaryHeaderThumbnailImage()
		{
			var classExport = new MemoryStream();
			var writer = new BinaryWriter(classExport);

			var classCount = this.ClassesVM.Count();
			// The layout is: an Int32 class count, then for each class an Int32 image count, then
			// for each image an Int32 JPEG length followed by its bytes. BitConverter uses the
			// machine's byte order.
			writer.Write(BitConverter.GetBytes(classCount));

			foreach (var imlClass in this.ClassesVM)
			{
				// At most 3 sample images per class are written. A class with 5 samples writes 3,
				// and a class with 2 writes 2.
				var exportImageCount = imlClass.SampleViews.Count < 3 ? imlClass.SampleViews.Count : 3;
				writer.Write(BitConverter.GetBytes(exportImageCount));

				for (int i = 0; i < exportImageCount; i++)
				{
					using (var jpgImgStrem = new MemoryStream())
					{
						var sampleImage = imlClass.SampleViews[i];
						var bitmapSource = sampleImage.BitmapSource;
						var image = new JpegBitmapEncoder();
						image.Frames.Add(BitmapFrame.Create(bitmapSource));
						image.Save(jpgImgStrem);
						var img = jpgImgStrem.ToArray();

						writer.Write(BitConverter.GetBytes(img.Length));
						writer.Write(img);
					}
				}
			}

			// Closing the writer also closes the underlying stream. MemoryStream.ToArray still
			// returns the data after it is closed.
			writer.Close();
			var result = classExport.ToArray();
			classExport.Close();

			return result;
		}

		/// <summary>
		/// "Remove all class.
		/// </summary>
		public virtual void RemoveAllClass()
		{
			this.ClassesVM.Clear();
		}

		public Action<IMLClass> SelectedClassVMChanged = item => { };

		public Action SelectedClassDeleted = () => { };

		/// <summary>
		/// When a class is added in TrainControl, a request is sent to TrainControl
		/// requesting a change in the maximum number of classes in the Image Analysis in progress
		/// </summary>
		public event Action AddClassEvent = () => { };

		public List<IMLClass> GetMLClassList()
		{
			var mlCommonClasses = new List<IMLClass>();
			foreach (var classVm in this.ClassesVM)
			{
				mlCommonClasses.Add(classVm);
			}

			return mlCommonClasses;
		}

		public void DownObjectNameSetting()
		{
			// IndexOf returns -1 when nothing is selected, so this method does nothing in that
			// case.
			var selectedItem = this.ClassesVM.IndexOf(this.SelectedClassVM);

			if (selectedItem - 1 >= 0)
			{
				this.SelectedClassVM = this.ClassesVM[selectedItem - 1];
			}
		}

		public void UpObjectNameSetting()
		{
			// When nothing is selected, IndexOf returns -1, so this method selects the first
			// class.
			var selectedItem = this.ClassesVM.IndexOf(this.SelectedClassVM);

			if (selectedItem + 1 <= this.ClassesVM.Count - 1)
			{
				this.SelectedClassVM = this.ClassesVM[selectedItem + 1];
			}
		}

		public void CheckCaption()
		{
			for (int i = 0; i < this.ClassesVM.Count; i++)
			{
				// This pass sets every flag fresh, which clears stale errors. It must run before
				// the duplicate pass, or it would wipe the duplicate flags.
				this.ClassesVM[i].IsCaptionError = !FileUtil.CheckInvalidCharInFileName(this.ClassesVM[i].Caption);
			}

			for (int i = 0; i < this.ClassesVM.Count; i++)
			{
				for (int ii = i + 1; ii < this.ClassesVM.Count; ii++)
				{
					// Both members of each duplicate pair are flagged. Three equal captions flag
					// all three.
					if (this.ClassesVM[ii].Caption == this.ClassesVM[i].Caption)
					{
						this.ClassesVM[ii].IsCaptionError = true;
						this.ClassesVM[i].IsCaptionError = true;
					}
				}
			}
		}

		#region Command

		/// <summary>
		/// Gets a Add train IMLClass RelayCommand.
		/// </summary>
		public ICommand AddClassCommand
		{
			get
			{
				if (this.addClassCommand == null)
				{
					this.addClassCommand = new RelayCommand(
						() =>
						{
							this.AddClass();
							// AddClassEvent fires only for adds made through this command, not for
							// AddClass calls made elsewhere, such as during import.
							this.AddClassEvent();
						},
						() =>
						{
							// The number of classes is capped at the number of default colors,
							// which is 10 in the list above, so each class can get its own color.
							return this.ClassesVM.Count < this.DefalutColors.Count;
						});
				}

				return this.addClassCommand;
			}
		}

		/// <summary>
		/// Gets a Remove train IMLClass RelayCommand.
		/// </summary>
		public ICommand DeleteClassCommand
		{
			get
			{
				if (this.deleteClassCommand == null)
				{
					this.deleteClassCommand = new RelayCommand(
						() =>
						{
							this.DeleteClass();
						},
						() =>
						{
							return this.SelectedClassVM != null && this.CanDeleteClassExcute();
						});
				}

				return this.deleteClassCommand;
			}
		}

		/// <summary>
		/// Gets a Delete Image RelayCommand.
		/// </summary>
		public ICommand DeleteImageCommand
		{
			get
			{
				if (this.deleteImageCommand == null)
				{
					this.deleteImageCommand = new RelayCommand(
						() =>
						{
							Func<MLCommonSampleImage, bool> func = para =>
							{
								// The predicate is true for images that are not selected.
								return !para.IsSelected;
							};
							this.DeleteImages(func);
						},
						() =>
						{
							return true;
						});
				}

				return this.deleteImageCommand;
			}
		}

		#endregion
	}
}
