/*
 * Builds the WellPlate (.wpi) record and resolves the plate name used in metadata file names.
 * Create copies the product ID and the column and row counts from an already built
 * WellPlateProduct, so that product has to be created first. Create also fixes the version, usage
 * and density unit. GetPlateName puts the NoPlateID placeholder in place of a null or empty ID.
 * IsSetPlateName treats both an empty ID and that placeholder as having no real plate ID.
 */
using System;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
	// ****************************************************************************
	/// <summary>
	/// WellPlateオブジェクトの生成クラス
	/// </summary>
	// ****************************************************************************
	internal class WellPlateCreator
	{

		/// <summary>
		/// WellPlateオブジェクトの生成
		/// </summary>
		/// <param name="plateID">PlateID</param>
		/// <param name="description">プレート説明文</param>
		/// <param name="wpp">WellPlateProduct</param>
		/// <returns>WellPlateオブジェクト</returns>
		public static WellPlate Create(string plateID, string description, WellPlateProduct wpp)
		{
			WellPlate wp = new WellPlate()
			{
				Version = 1.0M,
				Name = WellPlateCreator.GetPlateName(plateID),
				ProductID = wpp.ProductID,
				Usage = "SamplePlate",
				DensityUnit = "uM",
				Columns = wpp.Columns,
				Rows = wpp.Rows,
				Description = description
			};
			return wp;
		}
		
		/// <summary>
		/// WPINameを取得
		/// </summary> 
		/// <param name="plateID">PlateID</param>
		/// <returns>WPIの名前</returns>
		public static string GetPlateName(string plateID)
		{
			if (string.IsNullOrEmpty(plateID))
			{
				return WellPlateCreator.NoPlateIDName;
			}
			return plateID;
		}
		
		/// <summary>
		/// WPI作成保存名より、保存するかを判定
		/// </summary>
		/// <param name="plateID">PlateID or WPINameのもと</param>
		/// <returns>WPIを作成→true,作成なし→false</returns>
		public static bool IsSetPlateName(string plateID)
		{
			// An ID equal to the placeholder counts as unset, so such a plate also gets the
			// default MeasurementProtocol.mes name.
			return !string.IsNullOrEmpty(plateID) && plateID != WellPlateCreator.NoPlateIDName;
		}
		
		/// <summary>
		/// WellPlateファイルの無保存フラグ
		/// </summary>
		private static string NoPlateIDName
		{
			get { return "NoPlateID"; }
		}
	}
}
