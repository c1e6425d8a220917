/*
 * Holds the editable equipment settings for one target machine type and the per-model factories
 * that produce their default values. The protected constructor chooses machine data from the
 * series. It then binds each factory by reflection to the most specific static method found on a
 * schema type, and only after that fills the settings by calling those factories. The selectable
 * light-source, emission-filter and objective-lens lists are read lazily from XML files in the
 * administration work folder. Each falls back to generated defaults when its file is absent,
 * targets another machine type, or fails to load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;

namespace Welbetor.LS.ICM.AdministrationTool
{
	/// <summary>
	/// With the public parameterless constructor, no binding or settings step runs, so every
	/// factory keeps its initial lambda that returns an empty object.
	/// </summary>
	public class TargetEquipmentInfo
	{
		EMachineType machineType;
		EHandlingMachineType handlingMachineType;

		EquipmentConfiguration config;
		MachineDataDefine machineData;
		SerialCommunication serialCommunication;
		List<SerialCommunication> addtionalSerialCommunications;
		GasMixerParameter gasMixerParameter;
		ExternalControlSetting externalControlSetting;
		CV8kMetadataSystemParameter cvMetadataSystemParameter;

		bool isEditComPort = true;

		SelectableLightSourceList selectableLightSourceList;
		Dictionary<CameraName, LaserCalibrationList> laserCalibrationDic;
		SelectableEmissionFilterList selectableEmissionFilterList;
		SelectableObjectiveLensList selectableObjectiveLensList;
		List<CameraPortInformation> usableCameraList;
		CameraName cameraNameAtStartup;
		Dictionary<CameraName, AdjustmentParameter> adjustmentParameterDic;

		// 装置種別
		public EMachineType MachineType
		{
			get
			{
				return machineType;
			}
			set
			{
				machineType = value;
			}
		}

		public EHandlingMachineType HandlingMachineType
		{
			get
			{
				return handlingMachineType;
			}
			set
			{
				handlingMachineType = value;
			}
		}

		public bool IsEditComPort
		{
			get
			{
				return isEditComPort;
			}
			set
			{
				isEditComPort = value;
			}
		}

		//装置構成(カメラ情報を除く)
		public EquipmentConfiguration Config
		{
			get
			{
				return config;
			}
			set
			{
				config = value;
			}
		}

		/// <summary>
		/// Calls the current factory on every read instead of caching, so the result depends on
		/// whichever delegate GetDefaultConfig holds at that moment.
		/// </summary>
		public EquipmentConfiguration DefaultConfig
		{
			get
			{
				return GetDefaultConfig();
			}
		}

		/// <summary>
		/// The protected constructor replaces this lambda through InitializeFunctions; only
		/// instances built with the parameterless constructor keep it.
		/// </summary>
		Func<EquipmentConfiguration> getDefaultConfig = () => new EquipmentConfiguration();
		public Func<EquipmentConfiguration> GetDefaultConfig
		{
			get
			{
				return getDefaultConfig;
			}
			set
			{
				getDefaultConfig = value;
			}
		}

		public MachineDataDefine MachineData
		{
			get
			{
				return machineData;
			}
			set
			{
				machineData = value;
			}
		}

		//シリアル通信情報
		public SerialCommunication SerialCommunication
		{
			get
			{
				return serialCommunication;
			}
			set
			{
				serialCommunication = value;
			}
		}
		public List<SerialCommunication> AddtionalSerialCommunications
		{
			get
			{
				return addtionalSerialCommunications;
			}
			set
			{
				addtionalSerialCommunications = value;
			}
		}

		public SerialCommunication DefaultSerialCommunication
		{
			get
			{
				return GetDefaultSerialCommunication();
			}
		}

		Func<SerialCommunication> getDefaultSerialCommunication = () => new SerialCommunication();
		public Func<SerialCommunication> GetDefaultSerialCommunication
		{
			get
			{
				return getDefaultSerialCommunication;
			}
			set
			{
				getDefaultSerialCommunication = value;
			}
		}
		//ガスミキサーパラメータ
		public GasMixerParameter GasMixerParameter
		{
			get
			{
				return gasMixerParameter;
			}
			set
			{
				gasMixerParameter = value;
			}
		}

		Func<GasMixerParameter> getDefaultGasMixerParameter = () => new GasMixerParameter();
		public Func<GasMixerParameter> GetDefaultGasMixerParameter
		{
			get
			{
				return getDefaultGasMixerParameter;
			}
			set
			{
				getDefaultGasMixerParameter = value;
			}
		}

		public GasMixerParameter DefaultGasMixerParameter
		{
			get
			{
				return GetDefaultGasMixerParameter();
			}
		}

		//拡張機能
		public ExternalControlSetting ExternalControlSetting
		{
			get
			{
				return externalControlSetting;
			}
			set
			{
				externalControlSetting = value;
			}
		}

		public ExternalControlSetting DefaultExternalControlSetting
		{
			get
			{
				return GetDefaultExternalControlSetting();
			}
		}

		Func<ExternalControlSetting> getDefaultExternalControlSetting = () => new ExternalControlSetting();
		public Func<ExternalControlSetting> GetDefaultExternalControlSetting
		{
			get
			{
				return getDefaultExternalControlSetting;
			}
			set
			{
				getDefaultExternalControlSetting = value;
			}
		}

		//CVメタデータ出力設定
		public CV8kMetadataSystemParameter CVMetadataSystemParameter
		{
			get
			{
				return cvMetadataSystemParameter;
			}
			set
			{
				cvMetadataSystemParameter = value;
			}
		}

		/// <summary>
		/// Passes the live CVMetadataSystemParameter object to the factory, and the initial factory
		/// edits and returns that same instance, so reading this property also resets OutputTarget
		/// on the current setting.
		/// </summary>
		public CV8kMetadataSystemParameter DefaultCVMetadataSystemParameter
		{
			get
			{
				return GetDefaultCVMetadataSystemParameter(CVMetadataSystemParameter);
			}
		}

		/// <summary>
		/// Only OutputTarget is taken from a freshly generated default; every other field of the
		/// target keeps its value, and a null target gives null. InitializeFunctions does not
		/// rebind this factory.
		/// </summary>
		Func<CV8kMetadataSystemParameter, CV8kMetadataSystemParameter> getDefaultCVMetadataSystemParameter = (CV8kMetadataSystemParameter target) =>
		{
			if (target == null)
			{
				return null;
			}
			var defaultCvMetadataSystemParameter = CV8kMetadataSystemParameter.GenDefault();
			target.OutputTarget = defaultCvMetadataSystemParameter.OutputTarget;
			return target;
		};
		public Func<CV8kMetadataSystemParameter, CV8kMetadataSystemParameter> GetDefaultCVMetadataSystemParameter
		{
			get
			{
				return getDefaultCVMetadataSystemParameter;
			}
			set
			{
				getDefaultCVMetadataSystemParameter = value;
			}
		}

		//使用可能な励起単色光源リスト
		string SelectableLightSourceListPath { get => CreateAdministrationsFilesPath("SelectableLightSourceList.xml"); }
		/// <summary>
		/// The list is loaded on first read; assigning null makes the next read load it from the
		/// file again.
		/// </summary>
		public SelectableLightSourceList SelectableLightSourceList
		{
			get
			{
				if (selectableLightSourceList == null)
				{
					selectableLightSourceList = LoadSelectableLightSourceList();
				}
				return selectableLightSourceList;
			}
			set
			{
				selectableLightSourceList = value;
			}
		}

		Func<LightSourceList> getDeafultLightSourceList = () => new LightSourceList();
		public Func<LightSourceList> GetDeafultLightSourceList
		{
			get
			{
				return getDeafultLightSourceList;
			}
			set
			{
				getDeafultLightSourceList = value;
			}
		}

		//校正リスト
		public Dictionary<CameraName, LaserCalibrationList> LaserCalibrationDic
		{
			get
			{
				return laserCalibrationDic;
			}
			set
			{
				laserCalibrationDic = value;
			}
		}

		/// <summary>
		/// The initial factory ignores the ratio argument; the bound per-model method receives the
		/// ratio that UpdateUsableCameraList computes from the camera name.
		/// </summary>
		Func<decimal, LaserCalibrationList> genDefaultLaserCalibrationList = (ratio) => { return new LaserCalibrationList(); };
		public Func<decimal, LaserCalibrationList> GenDefaultLaserCalibrationList
		{
			get
			{
				return genDefaultLaserCalibrationList;
			}
			set
			{
				genDefaultLaserCalibrationList = value;
			}
		}

		//使用可能なフィルタリスト
		string SelectableFilterListPath { get => CreateAdministrationsFilesPath("SelectableEmissionFilterList.xml"); }
		public SelectableEmissionFilterList SelectableEmissionFilterList
		{
			get
			{
				if (selectableEmissionFilterList == null)
				{
					selectableEmissionFilterList = LoadSelectableEmissionFilterList();
				}
				return selectableEmissionFilterList;
			}
			set
			{
				selectableEmissionFilterList = value;
			}
		}

		Func<EmissionFilterList> getDeafultEmissionFiltersList = () => new EmissionFilterList();
		public Func<EmissionFilterList> GetDeafultEmissionFiltersList
		{
			get
			{
				return getDeafultEmissionFiltersList;
			}
			set
			{
				getDeafultEmissionFiltersList = value;
			}
		}

		//使用可能な対物レンズリスト
		string SelectableObjectiveListPath { get => CreateAdministrationsFilesPath("SelectableObjectiveLensList.xml"); }
		public SelectableObjectiveLensList SelectableObjectiveLensList
		{
			get
			{
				if (selectableObjectiveLensList == null)
				{
					selectableObjectiveLensList = LoadSelectableObjectiveLensList();
				}
				return selectableObjectiveLensList;
			}
			set
			{
				selectableObjectiveLensList = value;
			}
		}
		Func<List<ObjectiveLens>> getDeafultObjectiveLensList = () => new List<ObjectiveLens>();
		public Func<List<ObjectiveLens>> GetDeafultObjectiveLensList
		{
			get
			{
				return getDeafultObjectiveLensList;
			}
			set
			{
				getDeafultObjectiveLensList = value;
			}
		}

		// カメラ情報
		public List<CameraPortInformation> UsableCameraList
		{
			get
			{
				return usableCameraList;
			}
			set
			{
				usableCameraList = value;
			}
		}

		public CameraName CameraNameAtStartup
		{
			get
			{
				return cameraNameAtStartup;
			}
			set
			{
				cameraNameAtStartup = value;
			}
		}

		//調整用リスト
		public Dictionary<CameraName, AdjustmentParameter> AdjustmentParameterDic
		{
			get
			{
				return adjustmentParameterDic;
			}
			set
			{
				adjustmentParameterDic = value;
			}
		}

		/// <summary>
		/// The initial factory ignores the camera argument and returns a fresh empty parameter set.
		/// </summary>
		Func<CameraName, AdjustmentParameter> genAdjustmentParameter = (CameraName camera) => { return new AdjustmentParameter(); };
		public Func<CameraName, AdjustmentParameter> GenAdjustmentParameter
		{
			get
			{
				return genAdjustmentParameter;
			}
			set
			{
				genAdjustmentParameter = value;
			}
		}

		public TargetEquipmentInfo()
		{
		}

		/// <summary>
		/// A CQ-series machine type selects ICM machine data and any other selects CV1000.
		/// InitializeFunctions must run before InitializeSettings, because the settings step
		/// invokes the delegates bound there.
		/// </summary>
		protected TargetEquipmentInfo(EMachineType machineType, EHandlingMachineType handlingMachineType = EHandlingMachineType.Nothing)
		{
			MachineType = machineType;
			HandlingMachineType = handlingMachineType;
			MachineData = MachineType.IsCQSeries() ? MachineDataDefine.ICM : MachineDataDefine.CV1000;
			InitializeFunctions();
			InitializeSettings();
		}

		/// <summary>
		/// T must be a Func type whose last generic argument is the return type and whose other
		/// arguments are the parameter types. For Func&lt;decimal, LaserCalibrationList&gt; the
		/// search is for a public method taking one decimal. The first candidate name that resolves
		/// is bound with no target object; if none resolves, null is returned.
		/// </summary>
		protected static Delegate GetDelegate<T>(Type holder, IEnumerable<string> expectedMethodNames)
		{
			var genericTypes = typeof(T).GenericTypeArguments;
			var argumentTypes = genericTypes.Take(genericTypes.Length - 1).ToArray();

			foreach (var expectedMethodName in expectedMethodNames)
			{
				var method = holder.GetMethod(expectedMethodName, argumentTypes);
				if (method != null)
				{
					return Delegate.CreateDelegate(typeof(T), method);
				}
			}
			return null;
		}

		/// <summary>
		/// A Func&lt;T&gt; has a single generic argument, so the parameter list searched for is
		/// empty and only parameterless overloads match.
		/// </summary>
		protected Func<T> GetFunc<T>(Type holder, string templateMethodName)
		{
			return (Func<T>)GetDelegate<Func<T>>(holder, GetExpectedMethodNames(templateMethodName));
		}

		protected Func<T, U> GetFunc<T, U>(Type holder, string templateMethodName)
		{
			return (Func<T, U>)GetDelegate<Func<T, U>>(holder, GetExpectedMethodNames(templateMethodName));
		}

		/// <summary>
		/// Lookup order for per-model methods, most specific first. For "GenDefault_" on an SS2000
		/// handling type, the order is "GenDefault_" plus the handling type name, then
		/// "GenDefault_ICM" (the CQ1's), then plain "GenDefault_". For any other handling type the
		/// first name uses the machine type instead. The ICM variant is the shared fallback before
		/// the unsuffixed name.
		/// </summary>
		protected virtual IEnumerable<string> GetExpectedMethodNames(string templateMethodName)
		{
			yield return templateMethodName + (HandlingMachineType.IsSS2000() ? HandlingMachineType.ToString() : MachineType.ToString());
			// When MachineType is ICM, this name equals the first one, so the same lookup is
			// simply tried twice.
			yield return templateMethodName + EMachineType.ICM.ToString();
			yield return templateMethodName;
		}

		//関数結び付け
		protected virtual void InitializeFunctions()
		{
			// The nameof values are templates: for example, GenDefaultEquipmentConfiguration plus
			// the model suffix is tried before the plain GenDefaultEquipmentConfiguration.
			GetDefaultConfig = GetFunc<EquipmentConfiguration>(typeof(EquipmentProvider), nameof(EquipmentProvider.GenDefaultEquipmentConfiguration));
			GetDeafultLightSourceList = GetFunc<LightSourceList>(typeof(LightSourceList), nameof(LightSourceList.GetAllLightSource));
			GetDeafultEmissionFiltersList = GetFunc<EmissionFilterList>(typeof(EmissionFilterList), nameof(EmissionFilterList.GetAllFilter));
			GetDeafultObjectiveLensList = GetFunc<List<ObjectiveLens>>(typeof(EquipmentConfiguration), nameof(EquipmentConfiguration.GetAllObjectiveLenses));

			GetDefaultSerialCommunication = GetFunc<SerialCommunication>(typeof(SerialCommunication), nameof(SerialCommunication.GenDefault));
			GetDefaultGasMixerParameter = GetFunc<GasMixerParameter>(typeof(GasMixerParameter), nameof(GasMixerParameter.GenDefault));
			GetDefaultExternalControlSetting = GetFunc<ExternalControlSetting>(typeof(ExternalControlSetting), nameof(ExternalControlSetting.GenDefault));

			// Both per-camera factories share the template "GenDefault_" and are told apart by
			// holder type and parameter type (decimal versus CameraName).
			GenDefaultLaserCalibrationList = GetFunc<decimal, LaserCalibrationList>(typeof(LaserCalibrationList), "GenDefault_");
			GenAdjustmentParameter = GetFunc<CameraName, AdjustmentParameter>(typeof(AdjustmentParameter), "GenDefault_");

			// Initialize is assigned on the OrcaFlash4Parameter type, so the most recently
			// constructed instance's lambda replaces any earlier one. The lambda captures this
			// instance and reads Config when the camera code invokes it, not now.
			OrcaFlash4Parameter.Initialize = featureSettings =>
			{
				// Disconnect at power off is enabled only for the ICM and CQ1_2LDDA machine types.
				featureSettings.IsDisconnectAtPowerOff = MachineType == EMachineType.ICM || MachineType == EMachineType.CQ1_2LDDA;
				// Uses the configuration current at invocation time, so Config must already be set
				// by then; the decimal maximum is converted to double.
				featureSettings.AmbientMaxTemperature = (double)this.Config.OperatingEnvironment.Temperature.Max;
			};
		}

		//関数結び付けで指定した初期値で設定の初期化
		protected virtual void InitializeSettings()
		{
			// Cameras come first so that the calibration and adjustment dictionaries are built
			// before the other settings are filled from their bound factories.
			UpdateUsableCameraList(GetUsableCameraList());
			Config = GetDefaultConfig();
			SerialCommunication = GetDefaultSerialCommunication();
			GasMixerParameter = GetDefaultGasMixerParameter();
			ExternalControlSetting = GetDefaultExternalControlSetting();
			// Starts from a generated default and then passes it through the factory, which copies
			// OutputTarget from a second generated default into it.
			CVMetadataSystemParameter = GetDefaultCVMetadataSystemParameter(CV8kMetadataSystemParameter.GenDefault());
		}

		protected virtual List<CameraPortInformation> GetUsableCameraList()
		{
			// GetCameraList is resolved with the same per-model name order as the other factories,
			// and the resolved delegate is invoked immediately.
			var usableCameraList = GetFunc<List<CameraPortInformation>>(typeof(EquipmentProvider), nameof(EquipmentProvider.GetCameraList));
			return usableCameraList();
		}

		/// <summary>
		/// ToDictionary throws if two cameras share a name, and a null list throws too. These calls
		/// go through the per-model GenDefaultLaserCalibrationList and GenAdjustmentParameter
		/// delegates, which InitializeFunctions binds first.
		/// </summary>
		protected virtual void UpdateUsableCameraList(List<CameraPortInformation> cameras)
		{
			UsableCameraList = cameras;

			// Both dictionaries are keyed by camera name. For each camera, the calibration ratio
			// is looked up by that name and handed to the per-model calibration factory.
			LaserCalibrationDic = UsableCameraList.ToDictionary(x => x.CameraParameter.Camera.Name, x => GenDefaultLaserCalibrationList(LaserCalibrationList.GetLaserCalibrationRatio(x.CameraParameter.Camera.Name)));
			AdjustmentParameterDic = UsableCameraList.ToDictionary(x => x.CameraParameter.Camera.Name, x => GenAdjustmentParameter(x.CameraParameter.Camera.Name));
		}

		public string CreateAdministrationsFilesPath(string fileSuffix)
		{
			// Each selectable-list file sits directly in AdministrationModel.WorkFolder under its
			// fixed file name.
			return Path.Combine(AdministrationModel.WorkFolder, fileSuffix);
		}

		public SelectableLightSourceList LoadSelectableLightSourceList()
		{
			SelectableLightSourceList list = null;
			try
			{
				string path = SelectableLightSourceListPath;
				if (File.Exists(path))
				{
					var loadedList = SelectableLightSourceList.Load(path);
					// A file written for another machine type is not used, and defaults for the
					// current type are generated instead; the file itself is left as it is.
					list = loadedList.Target == MachineType ? loadedList : SelectableLightSourceList.GenDefault(MachineType, GetDeafultLightSourceList());
				}
				else
				{
					list = SelectableLightSourceList.GenDefault(MachineType, GetDeafultLightSourceList());
				}
			}
			catch
			{
				// Any exception from reading or parsing the file also yields the generated
				// defaults, so this method does not throw for a bad file.
				list = SelectableLightSourceList.GenDefault(MachineType, GetDeafultLightSourceList());
			}
			return list;
		}

		public void SaveSelectableLightSourceList()
		{
			if (selectableLightSourceList != null)
			{
				// The field check means a list that was never read or set is not written. Going
				// through the property here therefore does not trigger a load.
				SelectableLightSourceList.Save(SelectableLightSourceListPath);
			}
		}

		public SelectableEmissionFilterList LoadSelectableEmissionFilterList()
		{
			// The defaults for the machine type are always kept, and loaded filters are merged in
			// only when no filter of the same Name exists yet. Example: defaults A and B with a
			// file holding A and C give A (the default entry), B, C.
			var list = SelectableEmissionFilterList.GenDefault(MachineType, GetDeafultEmissionFiltersList());
			try
			{
				string path = SelectableFilterListPath;
				if (File.Exists(path))
				{
					var loadedList = SelectableEmissionFilterList.Load(path);
					if (loadedList.Target == MachineType)
					{
						foreach (var loadEM in loadedList.EmissionFilterList)
						{
							if (list.EmissionFilterList.Count(val => loadEM.Name == val.Name) == 0)
							{
								list.EmissionFilterList.Add(loadEM);
							}
						}
					}
				}
			}
			catch
			{
				// A failure during the merge discards any filters added so far and starts again
				// from fresh defaults.
				list = SelectableEmissionFilterList.GenDefault(MachineType, GetDeafultEmissionFiltersList());
			}
			return list;
		}

		public void SaveSelectableFilterList()
		{
			if (selectableEmissionFilterList != null)
			{
				selectableEmissionFilterList.Save(SelectableFilterListPath);
			}
		}

		public SelectableObjectiveLensList LoadSelectableObjectiveLensList()
		{
			SelectableObjectiveLensList list = null;
			try
			{
				string path = SelectableObjectiveListPath;
				if (File.Exists(path))
				{
					var loadedList = SelectableObjectiveLensList.Load(path);
					// The Target check decides the result only for version 3.0 files; any other
					// version is rebuilt by the block below.
					list = loadedList.Target == MachineType ? loadedList : SelectableObjectiveLensList.GenDefault(MachineType, GetDeafultObjectiveLensList());

					// ver2からver3への移行追加1:追加列挙しなおし
					// 下記条件の場合検出レンズリストを
					// ver2:MachineTypeから生成されたデフォルトの検出レンズリスト+ver2読み込み結果
					// で置き換える
					if (loadedList.FileVersion != "3.0")
					{
						// This branch does not look at the file's Target, so lenses from an older
						// file for another machine type are still appended. Example: defaults L1
						// and L2 with a file holding L2 and L5 give L1, L2, L5.
						var defaultList = SelectableObjectiveLensList.GenDefault(MachineType, GetDeafultObjectiveLensList());
						// SingleOrDefault throws when the default list holds two lenses with the
						// same product name, which sends control to the catch and yields plain
						// defaults.
						var missingObjectiveLenses = loadedList.ObjectiveLensList
							.Where(lens => defaultList.ObjectiveLensList.SingleOrDefault(defaultLens => defaultLens.ProductInformation.Name == lens.ProductInformation.Name) == null)
							.ToList();

						if (missingObjectiveLenses != null)
						{
							foreach (var missingLens in missingObjectiveLenses)
							{
								defaultList.ObjectiveLensList.Add(missingLens);
							}
						}
						list = defaultList;
					}
				}
				else
				{
					list = SelectableObjectiveLensList.GenDefault(MachineType, GetDeafultObjectiveLensList());
				}
			}
			catch
			{
				list = SelectableObjectiveLensList.GenDefault(MachineType, GetDeafultObjectiveLensList());
			}
			return list;
		}

		public void SaveSelectableObjectiveLensList()
		{
			// As with the other lists, nothing is written unless the list was loaded or assigned
			// during this session.
			if (selectableObjectiveLensList != null)
			{
				selectableObjectiveLensList.Save(SelectableObjectiveListPath);
			}
		}
	}
}
