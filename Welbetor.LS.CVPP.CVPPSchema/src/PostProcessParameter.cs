/*
 * Models a post-processing profile saved as a .ppp XML file: a version, name, update time and
 * description, flags choosing which steps run, and one setting object per step. Load starts from
 * GetDefaultValue and overwrites it from the file's root element. Save stamps UpdateTime and
 * builds a document whose root declares the default namespace and prefix. GetElement and Save
 * share SetValuesToXElement, which nests each step's element under the root, and
 * SetValuesFromXElement rebuilds every step object from those children. Validate checks a step's
 * settings only when that step is switched on, and checks the data-registration settings whenever
 * they exist.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// 後処理の情報を格納します。
	/// </summary>
	[Serializable]
	public class PostProcessParameter
	{
		/// <summary>
		/// スキーマバージョンの初期値を取得します。
		/// </summary>
		public static readonly decimal Setting_Version = 1.1m;
		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "PostProcessParameter";
		/// <summary>
		/// 拡張子名を取得します。
		/// </summary>
		public static readonly string File_Extension = ".ppp";

		private decimal settingVersion;
		private string name;
		private DateTime updateTime;
		private bool doMoveMeasurementData;
		private bool doCorrectImage;
		private bool toAnalysisSoft;
		private string description;
		private MoveSetting moveSetting;
		private CorrectSetting correctSetting;
		private AnalysisSoftActionSetting analysisSoftActionSetting;
		private DataRegistrationActionSetting dataRegistrationActionSetting;

		/// <summary>
		/// スキーマバージョンを取得または設定します。
		/// </summary>
		public decimal SettingVersion
		{
			get
			{
				return settingVersion;
			}
			set
			{
				settingVersion = value;
			}
		}

		/// <summary>
		/// 後処理プロファイル名を取得または設定します。
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// 後処理プロファイルの最終更新時間を取得または設定します。
		/// </summary>
		public DateTime UpdateTime
		{
			get
			{
				return updateTime;
			}
			set
			{
				updateTime = value;
			}
		}

		/// <summary>
		/// 計測データの移動/コピーをおこなうか否かを取得または設定します。
		/// </summary>
		public bool DoMoveMeasurementData
		{
			get
			{
				return doMoveMeasurementData;
			}
			set
			{
				doMoveMeasurementData = value;
			}
		}

		/// <summary>
		/// 補正処理をおこなうか否かを取得または設定します。
		/// </summary>
		public bool DoCorrectImage
		{
			get
			{
				return doCorrectImage;
			}
			set
			{
				doCorrectImage = value;
			}
		}

		/// <summary>
		/// アナリシスへ解析依頼をおこなうか否かを取得または設定します。
		/// </summary>
		public bool ToAnalysisSoft
		{
			get
			{
				return toAnalysisSoft;
			}
			set
			{
				toAnalysisSoft = value;
			}
		}

		/// <summary>
		/// 後処理プロファイルの説明を取得または設定します。
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		/// <summary>
		/// 移動アクションの情報を取得または設定します。
		/// </summary>
		public MoveSetting MoveSetting
		{
			get
			{
				return moveSetting;
			}
			set
			{
				moveSetting = value;
			}
		}

		/// <summary>
		/// 補正アクションの情報を取得または設定します。
		/// </summary>
		public CorrectSetting CorrectSetting
		{
			get
			{
				return correctSetting;
			}
			set
			{
				correctSetting = value;
			}
		}

		/// <summary>
		/// アナリシスへの解析依頼の設定を取得または設定します。
		/// </summary>
		public AnalysisSoftActionSetting AnalysisSoftActionSetting
		{
			get
			{
				return analysisSoftActionSetting;
			}
			set
			{
				analysisSoftActionSetting = value;
			}
		}

		/// <summary>
		/// ｺﾝﾃﾝﾂﾌｧｲﾙ登録の設定を取得または設定します。
		/// </summary>
		public DataRegistrationActionSetting DataRegistrationActionSetting
		{
			get
			{
				return dataRegistrationActionSetting;
			}
			set
			{
				dataRegistrationActionSetting = value;
			}
		}

		/// <summary>
		/// 指定されたパスのファイルからオブジェクトを作成して返します。
		/// </summary>
		/// <param name="path">対象ファイルパス</param>
		/// <returns>作成したオブジェクト</returns>
		public static PostProcessParameter Load(string path)
		{
			// Defaults fill the object first; SetValuesFromXElement then replaces every stored
			// value, including the step objects.
			PostProcessParameter postProcessParameter = GetDefaultValue();

			try
			{
				// A missing file is reported as a FileNotFoundException carrying the path.
				if (!File.Exists(path))
				{
					throw new FileNotFoundException(path);
				}
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader sr = new StreamReader(fs))
					{
						XDocument loadDoc = XDocument.Load(sr);
						// The namespace comes from the root element, so attributes and child
						// elements are looked up in whichever namespace the file's root uses.
						XNamespace ns = loadDoc.Root.Name.Namespace;
						postProcessParameter.SetValuesFromXElement(loadDoc.Root, ns);
						sr.Close();
						sr.Dispose();
					}
					fs.Close();
					fs.Dispose();
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return postProcessParameter;
		}

		/// <summary>
		/// 指定された名前のファイルにオブジェクトを保存します。
		/// </summary>
		/// <param name="fileName">対象ファイル名</param>
		public void Save(string fileName)
		{
			// Saving always refreshes the timestamp to the current local time before writing.
			UpdateTime = DateTime.Now;
			XNamespace ns = CVPPSchemaBase.Default_Namespace;
			XDocument saveDoc = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(ns + Schema_Name));
			XElement pppElement = saveDoc.Root;
			// Declares the default namespace under its prefix on the root, so the namespaced
			// attributes and children below are written with that prefix.
			pppElement.SetAttributeValue(XNamespace.Xmlns + CVPPSchemaBase.Default_Namespace_Prefix, CVPPSchemaBase.Default_Namespace);
			SetValuesToXElement(pppElement, ns);
			// The target folder is created when it does not exist yet.
			string directoryName = Path.GetDirectoryName(fileName);
			if (!Directory.Exists(directoryName))
			{
				Directory.CreateDirectory(directoryName);
			}
			XMLUtil.SerializeXML(fileName, pppElement);
		}

		#region IWriteAndReadXML メンバ

		/// <summary>
		/// Xml要素オブジェクトを返します。
		/// </summary>
		/// <param name="ns">対象XMLネームスペース</param>
		/// <returns></returns>
		public XElement GetElement(XNamespace ns)
		{
			XElement element = new XElement(ns + Schema_Name);
			SetValuesToXElement(element, ns);
			return element;
		}

		/// <summary>
		/// プロパティの値をXml要素オブジェクトにセットする
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		private void SetValuesToXElement(XElement element, XNamespace ns)
		{
			// A null Name or Description produces no attribute and reads back as null; the
			// version, time and flags are written in XML text form that the casts in
			// SetValuesFromXElement parse.
			element.SetAttributeValue(ns + "SettingVersion", SettingVersion);
			element.SetAttributeValue(ns + "Name", Name);
			element.SetAttributeValue(ns + "UpdateTime", UpdateTime);
			element.SetAttributeValue(ns + "DoMoveMeasurementData", DoMoveMeasurementData);
			element.SetAttributeValue(ns + "DoCorrectImage", DoCorrectImage);
			element.SetAttributeValue(ns + "ToAnalysisSoft", ToAnalysisSoft);
			element.SetAttributeValue(ns + "Description", Description);
			// MoveSetting, CorrectSetting and AnalysisSoftActionSetting must be non-null here; the
			// data-registration element is written only when that setting exists.
			element.Add(MoveSetting.GetElement(ns));
			element.Add(CorrectSetting.GetElement(ns));
			element.Add(AnalysisSoftActionSetting.GetElement(ns));
			if (DataRegistrationActionSetting != null)
			{
				element.Add(DataRegistrationActionSetting.GetElement(ns));
			}
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The version attribute is required. Older files are raised to the current version:
			// 1.0 becomes 1.1, while 1.1 or a higher value such as 1.2 is kept as read.
			SettingVersion = (decimal)element.Attribute(ns + "SettingVersion");
			if (SettingVersion < Setting_Version)
			{
				SettingVersion = Setting_Version;
			}
			Name = (string)element.Attribute(ns + "Name");
			// UpdateTime and the three flags are required; the casts fail when any of these
			// attributes is missing.
			UpdateTime = (DateTime)element.Attribute(ns + "UpdateTime");
			DoMoveMeasurementData = (bool)element.Attribute(ns + "DoMoveMeasurementData");
			DoCorrectImage = (bool)element.Attribute(ns + "DoCorrectImage");
			ToAnalysisSoft = (bool)element.Attribute(ns + "ToAnalysisSoft");
			Description = (string)element.Attribute(ns + "Description");

			// Each step object is created new and filled from the child element with the matching
			// schema name; the move, correct and analysis children must exist, because a null
			// element cannot be read.
			MoveSetting = new MoveSetting();
			MoveSetting.SetValuesFromXElement(element.Element(ns + MoveSetting.Schema_Name), ns);
			CorrectSetting = new CorrectSetting();
			CorrectSetting.SetValuesFromXElement(element.Element(ns + CorrectSetting.Schema_Name), ns);
			AnalysisSoftActionSetting = new AnalysisSoftActionSetting();
			AnalysisSoftActionSetting.SetValuesFromXElement(element.Element(ns + AnalysisSoftActionSetting.Schema_Name), ns);
			// Data registration is optional: a missing child sets the property to null, which
			// later skips its serialisation and validation.
			var attr = element.Element(ns + DataRegistrationActionSetting.Schema_Name);
			if (attr != null)
			{
				DataRegistrationActionSetting = new DataRegistrationActionSetting();
				DataRegistrationActionSetting.SetValuesFromXElement(attr, ns);
			}
			else
			{
				DataRegistrationActionSetting = null;
			}
		}
		#endregion

		/// <summary>
		/// 初期値を取得します。
		/// </summary>
		/// <returns>初期値のオブジェクト</returns>
		public static PostProcessParameter GetDefaultValue()
		{
			PostProcessParameter parameter = new PostProcessParameter();
			// Name is not set, so a default profile has a null name and writes no Name attribute;
			// UpdateTime stays at its default value until Save.
			parameter.SettingVersion = Setting_Version;
			parameter.DoMoveMeasurementData = true;
			parameter.DoCorrectImage = true;
			parameter.ToAnalysisSoft = true;
			parameter.Description = "";
			parameter.MoveSetting = MoveSetting.GetDefaultValue();
			parameter.CorrectSetting = CorrectSetting.GetDefaultValue();
			parameter.AnalysisSoftActionSetting = AnalysisSoftActionSetting.GetDefaultValue();
			parameter.DataRegistrationActionSetting = DataRegistrationActionSetting.GetDefaultValue();
			return parameter;
		}

		/// <summary>
		/// 各プロパティの値をチェックします。
		/// </summary>
		/// <exception cref="System.Exception">
		/// Folder name is not specified.
		/// or
		/// File name is not specified.
		/// or
		/// Folder name is not specified.
		/// or
		/// Url is not specified.
		/// </exception>
		public void Validate()
		{
			//移動
			if (doMoveMeasurementData)
			{
				// An enabled step's Validate may throw, and the first exception stops the check;
				// disabled steps are skipped even if their settings are incomplete.
				moveSetting.Validate();
			}
			//補正
			if (doCorrectImage)
			{
				correctSetting.Validate();
			}
			//アナリシス
			if (toAnalysisSoft)
			{
				analysisSoftActionSetting.Validate();
			}
			//ｺﾝﾃﾝﾂﾌｧｲﾙ登録
			if (dataRegistrationActionSetting != null)
			{
				dataRegistrationActionSetting.Validate();
			}
		}
	}
}
