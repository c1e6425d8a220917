/*
 * Decides whether CV8000 metadata may be written for a measurement and, if it may not, which alarm
 * to report. The private CheckOutputCVFormat runs the checks in a fixed order and returns the
 * alarm of the first one that fires: projection folder, per-well areas, variable timelapse, folder
 * dividing, then the overlap warning. Only the first four set hasError. The overlap check yields
 * an alarm without an error. Each error check returns false at once when the system condition
 * marks its feature as supported. Of the public entry points, one exposes only the alarm and the
 * other only the error flag, passing zero overlaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
	// ****************************************************************************
	/// <summary>
	/// CV8kのMetadata出力可否チェッククラス
	/// </summary>
	// ****************************************************************************
	internal class CV8kMetadataOutputChecker
	{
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
			// The flag is dropped. The result is null when output is off or when nothing fires,
			// and otherwise any alarm, including the overlap warning.
			bool hasError;
			return CheckOutputCVFormat(system, user, protocol, fieldOverlapX, fieldOverlapY, out hasError);
		}
		
		/// <summary>
		/// エラー有無チェック
		/// </summary>
		/// <param name="system">SystemSettingオブジェクト</param>
		/// <param name="user">UserSettingオブジェクト</param>
		/// <param name="protocol">Microscopeインスタンス</param>
		/// <param name="errorDefine">エラー時、エラー発生時、エラー定義取得</param>
		/// <returns>エラー有無</returns>
		public static bool HasErrorOutputCVFormat(SystemSetting system, UserSetting user, MeasurementProtocol protocol, out AlarmDefines? errorDefine)
		{
			bool hasError;
			// With both overlaps 0 the overlap warning cannot fire, so errorDefine is either null
			// or one of the four error alarms.
			errorDefine = CheckOutputCVFormat(system, user, protocol, 0, 0, out hasError);
			return hasError;
		}
		
		/// <summary>
		/// メタデータ出力可能かチェックする
		/// </summary>
		/// <param name="system">SystemSettingオブジェクト</param>
		/// <param name="user">UserSettingオブジェクト</param>
		/// <param name="protocol">Microscopeインスタンス</param>
		/// <param name="fieldOverlapX">X方向のフィールドオーバーラップ(ピクセル)</param>
		/// <param name="fieldOverlapY">Y方向のフィールドオーバーラップ(ピクセル)</param>
		/// <param name="hasError">エラー有無</param>
		/// <returns>メタデータの出力可能か？</returns>
		private static AlarmDefines? CheckOutputCVFormat(SystemSetting system, UserSetting user, MeasurementProtocol protocol, int fieldOverlapX, int fieldOverlapY, out bool hasError)
		{
			CV8kMetadataSystemParameter param = system.CVMetadataSystemParameter;
			hasError = false;
			// When output is off, all checks are skipped and the result is null with no error.
			if (user.CV8kMetadataParameter.IsOutput == false)
			{
				return null;
			}
			AlarmDefines? ret = null;
			// Only the first matching check is reported. A protocol that fails both the each-area
			// check and the timelapse check gets only the each-area alarm.
			if (CV8kMetadataOutputChecker.HasErrorProjectionFolder(param, protocol))
			{
				ret = AlarmDefines.CV8k_METADATA_OUTPUT_PROJECTION_CAUTION;
				hasError = true;
			}
			else if (CV8kMetadataOutputChecker.HasErrorEachArea(param, protocol))
			{
				ret = AlarmDefines.CV8k_METADATA_EACHAREA_CAUTION;
				hasError = true;
			}
			else if (CV8kMetadataOutputChecker.HasErrorVariableTimelapse(param, protocol))
			{
				ret = AlarmDefines.CV8k_METADATA_VARIABLETIMELAPSE_CAUTION;
				hasError = true;
			}
			else if (CV8kMetadataOutputChecker.HasErrorDivideFolderMode(param, user))
			{
				ret = AlarmDefines.CV8k_METADATA_DIVIDEFOLDER_CAUTION;
				hasError = true;
			}
			else if (CV8kMetadataOutputChecker.HasWarningEachOverlapPixel(protocol, fieldOverlapX, fieldOverlapY))
			{
				// This warning leaves hasError false, so HasErrorOutputCVFormat does not treat it
				// as an error.
				ret = AlarmDefines.CV8k_METADATA_EACHOVERLAPXY_ALARM;
			}
			return ret;
		}
		
		/// <summary>
		/// Projection保存のメタデータ出力・未出力の判定
		/// </summary>
		/// <param name="param">CV8kMetadataSystemParameter</param>
		/// <param name="protocol">MeasurementProtocol</param>
		/// <returns>エラー時：true</returns>
		private static bool HasErrorProjectionFolder(CV8kMetadataSystemParameter param, MeasurementProtocol protocol)
		{
			// The check is an error only when the target is Image alone, the protocol is a Z stack
			// and slice images are not saved, which leaves nothing to describe. The
			// ImageAndProjection target never hits this error.
			bool check1 = param.OutputTarget == CVMetadataOutputTarget.Image;
			bool check2 = protocol.ImagingProtocol.ZSetting.Slices > 1;
			bool check3 = !protocol.ImagingProtocol.ImageFileInfo.ExistsSlice;
			return check1 && check2 && check3;
		}
		
		/// <summary>
		/// Each出力のメタデータ出力・未出力の判定
		/// </summary>
		/// <param name="param">CV8kMetadataSystemParameter</param>
		/// <param name="protocol">MeasurementProtocol</param>
		/// <returns>エラー時：true</returns>
		private static bool HasErrorEachArea(CV8kMetadataSystemParameter param, MeasurementProtocol protocol)
		{
			// 対応しているので出力する場合
			if (param.Condition.IsEnableEachArea)
			{
				return false;
			}
			
			// 1 Wellのみの場合
			if (protocol.ImagingProtocol.Wells.Count == 1)
			{
				// A single well cannot differ from other wells.
				return false;
			}
			
			// 全WellのArea、Fieldが同じならまだ出力
			bool ret = protocol.ImagingProtocol.Wells.UsesSameSettingParWell;
			// With several wells, the check is an error only when the wells do not all share the
			// same area and field setting.
			return ret == false;
		}
		
		/// <summary>
		/// VariableTimelapseのメタデータ出力・未出力の判定
		/// </summary>
		/// <param name="param">CV8kMetadataSystemParameter</param>
		/// <param name="protocol">MeasurementProtocol</param>
		/// <returns>エラー時：true</returns>
		private static bool HasErrorVariableTimelapse(CV8kMetadataSystemParameter param, MeasurementProtocol protocol)
		{
			// 対応しているので出力する場合
			if (param.Condition.IsEnableVariableTimelapse)
			{
				return false;
			}
			
			bool ret = false;
			TimelapsSetting timelapse = protocol.ImagingProtocol.TimelapsSetting;
			// Only a Normal timelapse with at least one event can trigger this error.
			if (timelapse.TimelapseSelectType == ETimelapseSelectType.Normal && timelapse.TimelapsEventList.Count() > 0)
			{
				// Laborlogに合わせて 「0回のイベントは無視する」
				IEnumerable<TimelapsEvent> triggeredEvents = timelapse.TimelapsEventList.Where(item => item.NumberTrigger > 0);
				// If every event has NumberTrigger 0, the list is treated as empty and there is no
				// error.
				if (triggeredEvents.Any())
				{
					int minTrigger = triggeredEvents.Min(item => item.NumberTrigger);
					// Example: triggers {0, 4, 7} give a minimum of 4. Iteration 10 is an error
					// because 10 > 4, and Iteration 3 is not.
					ret = timelapse.Iteration > minTrigger;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// フォルダ分割のメタデータ出力・未出力の判定
		/// </summary>
		/// <param name="param">CV8kMetadataSystemParameter</param>
		/// <param name="setting">UserSettingオブジェクト</param>
		/// <returns>エラー時：true</returns>
		private static bool HasErrorDivideFolderMode(CV8kMetadataSystemParameter param, UserSetting setting)
		{
			// 対応しているので出力する場合
			if (param.Condition.IsEnableDivideFolderMode)
			{
				return false;
			}
			
			// Any dividing method other than None is an error.
			return setting.OtherUserParameters.FolderDividingMethod != EFolderDividingMethod.None;
		}
		
		/// <summary>
		/// Overlapサイズのメタデータ出力・未出力の判定
		/// </summary>
		/// <param name="protocol">MeasurementProtocol</param>
		/// <param name="fieldOverlapX">X方向のフィールドオーバーラップ(ピクセル)</param>
		/// <param name="fieldOverlapY">Y方向のフィールドオーバーラップ(ピクセル)</param>
		/// <returns>Warning時：true</returns>
		private static bool HasWarningEachOverlapPixel(MeasurementProtocol protocol, int fieldOverlapX, int fieldOverlapY)
		{
			bool warning =  false;
			// Stops at the first area in Wells.SameSetting that has more than one field. Other
			// wells' settings are not read.
			foreach (Area area in protocol.ImagingProtocol.Wells.SameSetting.Areas)
			{
				warning = area.Fields.Count > 1;
				if (warning)
				{
					break;
				}
			}
			// The warning fires only when some area has several fields and the overlaps differ,
			// for example X 10 and Y 12 pixels. Equal overlaps or single-field areas give no
			// warning.
			return warning && fieldOverlapX != fieldOverlapY;
		}
	}
}
