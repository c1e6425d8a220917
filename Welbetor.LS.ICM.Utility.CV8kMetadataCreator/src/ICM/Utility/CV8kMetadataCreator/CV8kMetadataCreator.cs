using System.Collections.Generic;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
	/// <summary>
	/// CV8000のメタデータ作成
	/// </summary>
	public class CV8kMetadataCreator
	{
		/// <summary>
		/// CV8000の使用する拡張子
		/// </summary>
		public static List<string> CV8000FileExtensionList
		{
			get { return CV8kMetadataCreator.cv8000FileExtensionList; }
		}

		/// <summary>
		/// This list is returned by reference, so callers can modify the shared list.
		/// </summary>
		private static readonly List<string> cv8000FileExtensionList = new List<string>()
		{
			".mes",
			".mrf",
			".mlf",
			".wpp",
			".wpi"
		};

		/// <summary>
		/// メタデータ出力可能かチェックする
		/// </summary>
		/// <param name="system">SystemSettingオブジェクト</param>
		/// <param name="user">UserSettingオブジェクト</param>
		/// <param name="protocol">Microscopeインスタンス</param>
		/// <param name="fieldOverlapX">X方向のフィールドオーバーラップ(ピクセル)</param>
		/// <param name="fieldOverlapY">Y方向のフィールドオーバーラップ(ピクセル)</param>
		/// <returns>メタデータの出力要</returns>
		public static AlarmDefines? CheckOutputCVFormat(SystemSetting system, UserSetting user, MeasurementProtocol protocol, int fieldOverlapX, int fieldOverlapY)
		{
			return CV8kMetadataOutputChecker.CheckOutputCVFormat(system, user, protocol, fieldOverlapX, fieldOverlapY);
		}
		
		/// <summary>
		/// MeasurementSettingの生成
		/// </summary>
		/// <param name="parameter">MLF作成パラメータ</param>
		/// <param name="protocol">プロトコル</param>
		/// <param name="result">ImagingResult</param>
		/// <param name="equip">EquipmentConfiguration</param>
		/// <param name="wpp">WellPlateProduct</param>
		/// <returns>Measurementオブジェクト</returns>
		public static MeasurementSetting CreateMeasurementSetting(CV8kMetadataCreateParameter parameter, MeasurementProtocol protocol, ImagingResult result, EquipmentConfiguration equip, WellPlateProduct wpp)
		{
			// These static methods are thin pass-throughs to the internal creators, so the
			// internal classes stay hidden from outside callers.
			return MeasurementSettingCreator.Create(parameter, protocol, result, equip, wpp);
		}
		
		/// <summary>
		/// MeasurementDetailオブジェクトの生成
		/// </summary>
		/// <param name="measurementFolderName">TimeWindowsなどのMeasurementIDのフォルダ名</param>
		/// <param name="releaseNumber">リリース番号</param>
		/// <param name="protocol">プロトコル</param>
		/// <param name="result">masurement結果オブジェクト</param>
		/// <param name="mesFileName">MeasurementSettingオブジェクトから作成した.mesファイルネーム</param>
		/// <param name="mes">Measuremntオブジェクト</param>
		/// <param name="wpiFileName">WellPlateオブジェクトから作成した.wpiファイルネーム</param>
		/// <param name="wpi">WellPlateオブジェクト</param>
		/// <param name="wppFileName">WellPlateProductオブジェクトから作成した.wppファイルネーム</param>
		/// <param name="wpp">WellPlateProductオブジェクト</param>
		/// <returns>MeasurementDetailオブジェクト</returns>
		public static MeasurementDetail CreateMeasurementDetail(string measurementFolderName, string releaseNumber, MeasurementProtocol protocol, ImagingResult result, string mesFileName, MeasurementSetting mes, string wpiFileName, WellPlate wpi, string wppFileName, WellPlateProduct wpp)
		{
			return MeasurementDetailCreator.Create(measurementFolderName, releaseNumber, protocol, result, mesFileName, mes, wpiFileName, wpi, wppFileName, wpp);
		}
		
		/// <summary>
		/// WellPlateProductオブジェクトの生成
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="attachment">Attachmentオブジェクト</param>
		/// <param name="sampleHolder">AdditionalAttachmentオブジェクト</param>
		/// <returns>WellPlateProductオブジェクト</returns>
		public static WellPlateProduct CreateWellPlateProduct(SampleContainer container, Attachment attachment, AdditionalAttachment sampleHolder)
		{
			return WellPlateProductCreator.Create(container, attachment, sampleHolder);
		}
		
		/// <summary>
		/// WellPlateオブジェクトの生成
		/// </summary>
		/// <param name="plateID">PlateID</param>
		/// <param name="description">プレート説明文</param>
		/// <param name="wpp">WellPlateProduct</param>
		/// <returns>WellPlateオブジェクト</returns>
		public static WellPlate CreateWellPlate(string plateID, string description, WellPlateProduct wpp)
		{
			return WellPlateCreator.Create(plateID, description, wpp);
		}
		
		/// <summary>
		/// メタデータ出力クラス取得
		/// </summary>
		/// <param name="outputFolder">出力先</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="protocol">プロコトル</param>
		/// <param name="mes">MeasurementSetting</param>
		/// <returns>メタデータ出力クラスインスタンス</returns>
		public static MeasurementLogCreator GetMeasurementLogCreator(string outputFolder, CV8kMetadataCreateParameter parameter, MeasurementProtocol protocol, MeasurementSetting mes)
		{
			MeasurementLogCreator logCreator = new MeasurementLogCreator();
			// Initialize runs before the creator is returned, so callers always receive it already
			// set up.
			logCreator.Initialize(outputFolder, parameter, protocol, mes);
			return logCreator;
		}
		
		/// <summary>
		/// MeasurementSettingFileNameを取得
		/// </summary>
		/// <param name="plateID">プレートID</param>
		/// <returns>plateIDがない場合は「MeasurementProtocol.mes」</returns>
		public static string GetMeasurementSettingFileName(string plateID)
		{
			string ret;
			// When there is no plate ID, or the ID equals the placeholder, the fixed name is used
			// instead of "NoPlateID.mes".
			if (WellPlateCreator.IsSetPlateName(plateID))
			{
				ret = plateID + ".mes";
			}
			else
			{
				ret = "MeasurementProtocol.mes";
			}
			return ret;
		}
		
		/// <summary>
		/// MeasurementDetailFileNameを取得
		/// </summary>
		/// <returns>MeasurementDetailファイル名</returns>
		public static string GetMeasurementDetailFileName()
		{
			return "MeasurementDetail.mrf";
		}
		
		/// <summary>
		/// WellPlateProductFileName取得
		/// </summary>
		/// <param name="container">sampleContainer</param>
		/// <returns>「ID_Number_Manufacturer_ProductID.wpp」</returns>
		public static string GetWellPlateProductFileName(SampleContainer container)
		{
			string ret;
			// The name is joined from ID, manufacturer and product ID without sanitising; a null
			// part becomes empty, giving for example "_Maker_X.wpp".
			ret = container.ID_Number + "_" + container.Manufacturer + "_" + container.ProductID + ".wpp";
			return ret;
		}
		
		/// <summary>
		/// WellPlateFileName取得
		/// </summary>
		/// <param name="plateID">プレートID</param>
		/// <returns>plateIDがない場合は「NoPlateID.wpi」</returns>
		public static string GetWellPlateFileName(string plateID)
		{
			// Unlike the .mes name, this keeps "NoPlateID" as the file name when the ID is
			// missing.
			return WellPlateCreator.GetPlateName(plateID) + ".wpi";
		}
		
		/// <summary>
		/// PlateName(メタデータファイル名基底)取得
		/// </summary>
		/// <param name="plateID">プレートID</param>
		/// <param name="suffix">基本的には機能ごとのsuffix(projacitonsの「P」</param>
		/// <returns>plateIDがない場合は「NoPlateID」</returns>
		public static string GetPlateName(string plateID, string suffix = "")
		{
			// The suffix is appended after the placeholder fallback, so a missing ID with suffix
			// "P" gives "NoPlateIDP".
			return WellPlateCreator.GetPlateName(plateID) + suffix;
		}
	}
}
