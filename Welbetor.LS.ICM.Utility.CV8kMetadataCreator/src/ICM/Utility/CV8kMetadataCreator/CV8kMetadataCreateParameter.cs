/*
 * Builds the list of option sets for the metadata output passes, from the output target in the
 * system parameter and from the measurement protocol. CreateCV8kMetadataCreateParameter returns an
 * empty list when output is switched off in the user setting or when the output checker reports an
 * error. Otherwise it adds zero, one or two entries. Each entry comes from CreateParameter, which
 * copies the system options into a new instance. Image and projection entries are added only when
 * IsCreateImageTarget or IsCreateProjectionTarget finds the matching saved files for the Z
 * setting.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
	/// <summary>
	/// MLF作成パラメータクラス
	/// </summary>
	public class CV8kMetadataCreateParameter
	{
		/// <summary>
		/// Backing fields for the properties below; the two flags stay false until set.
		/// </summary>
		private OutputFolderType outputFolder;
		private bool isAlwaysOutputTileIndex;
		private bool isSplitChannelOfSameIndex;
		
		/// <summary>
		/// パラメータリスト取得
		/// </summary>
		/// <param name="protocol">MeasurementProtocol</param>
		/// <param name="systemSetting">SystemSettingオブジェクト</param>
		/// <param name="userSetting">UserSettingオブジェクト</param>
		/// <param name="imagingResult">ImagingResult</param>
		/// <returns>Projection有無に合わせたパラメータ</returns>
		public static List<CV8kMetadataCreateParameter> CreateCV8kMetadataCreateParameter(MeasurementProtocol protocol, SystemSetting systemSetting, UserSetting userSetting, ImagingResult imagingResult)
		{
			// Every early exit returns this list as it is, so callers get an empty list, not null,
			// when nothing is to be written.
			List<CV8kMetadataCreateParameter> parameters = new List<CV8kMetadataCreateParameter>();
			
			CV8kMetadataSystemParameter param = systemSetting.CVMetadataSystemParameter;
			if (!userSetting.CV8kMetadataParameter.IsOutput)
			{
				return parameters;
			}
			AlarmDefines? error;
			// Only the four error checks count here. The checker is called with both overlaps
			// zero, so its overlap warning cannot fire, and that warning never sets the flag
			// anyway. The alarm value in error is not read.
			if (CV8kMetadataOutputChecker.HasErrorOutputCVFormat(systemSetting, userSetting, protocol, out error))
			{
				return parameters;
			}
			// The Measurement target always gives exactly one entry, whatever the Z setting is.
			if (param.OutputTarget == CVMetadataOutputTarget.Measurement)
			{
				parameters.Add(CV8kMetadataCreateParameter.CreateParameter(param, OutputFolderType.Measurement));
			}
			else if (param.OutputTarget == CVMetadataOutputTarget.Image)
			{
				// If the image check fails, the Image target leaves the list empty.
				if (CV8kMetadataCreateParameter.IsCreateImageTarget(protocol))
				{
					parameters.Add(CV8kMetadataCreateParameter.CreateParameter(param, OutputFolderType.Image));
				}
			}
			else if (param.OutputTarget == CVMetadataOutputTarget.ImageAndProjection)
			{
				if (CV8kMetadataCreateParameter.IsCreateImageTarget(protocol))
				{
					parameters.Add(CV8kMetadataCreateParameter.CreateParameter(param, OutputFolderType.Image));
				}
				if (CV8kMetadataCreateParameter.IsCreateProjectionTarget(protocol))
				{
					// The duplicate suffix is used only when an image entry already exists, so the
					// projection output gets a plate name distinct from the image output. Example:
					// Slices 5 with both slices and MIP saved gives two entries, and only the
					// second has the suffix. A projection entry alone keeps the plain name.
					string suffix = (parameters.Count > 0) ? param.Option.WPINameSuffixWithDuplicate : "";
					parameters.Add(CV8kMetadataCreateParameter.CreateParameter(param, OutputFolderType.Projection,suffix));
				}
			}
			
			return parameters;
		}

		/// <summary>
		/// Copies the option values into a fresh instance. IsSplitChannelOfSameIndex is taken from
		/// the option IsRenameProjectionInMetadata.
		/// </summary>
		private static CV8kMetadataCreateParameter CreateParameter(CV8kMetadataSystemParameter param, OutputFolderType outputFolderType, string wpiNameSuffix = "")
		{
			CV8kMetadataCreateParameter parameter = new CV8kMetadataCreateParameter()
			{
				OutputFolderType = outputFolderType,
				IsValidateXML = param.Option.IsValidateXML,
				IsAlwaysOutputTileIndex = param.Option.IsAlwaysOutputTileIndex,
				IsSplitChannelOfSameIndex = param.Option.IsRenameProjectionInMetadata,
				DirectorySeparator = param.Option.MLFDirectorySeparator,
				WPINameSuffix = wpiNameSuffix
			};
			return parameter;
		}
		
		/// <summary>
		/// A single-slice protocol (Slices &lt;= 1) always qualifies. A Z stack qualifies only if
		/// its slice images are saved.
		/// </summary>
		private static bool IsCreateImageTarget(MeasurementProtocol protocol)
		{
			bool ret = true;
			if (protocol.ImagingProtocol.ZSetting.Slices > 1)
			{
				ret = protocol.ImagingProtocol.ImageFileInfo.ExistsSlice;
			}
			return ret;
		}

		/// <summary>
		/// Projections exist only for Z stacks, so Slices &lt;= 1 gives false. Otherwise a saved
		/// MIP or a saved SUM is enough.
		/// </summary>
		private static bool IsCreateProjectionTarget(MeasurementProtocol protocol)
		{
			bool ret = false;
			if (protocol.ImagingProtocol.ZSetting.Slices > 1)
			{
				ret = protocol.ImagingProtocol.ImageFileInfo.ExistsMIP || protocol.ImagingProtocol.ImageFileInfo.ExistsSUM;
			}
			return ret;
		}
		
		/// <summary>
		/// 出力フォルダ取得
		/// </summary>
		public OutputFolderType OutputFolderType
		{
			get { return this.outputFolder; }
			set { this.outputFolder = value; }
		}
		
		/// <summary>
		/// タイルインデックス出力有無を取得
		/// </summary>
		/// <returns>タイルインデックス出力有無</returns>
		public bool IsAlwaysOutputTileIndex
		{
			get { return this.isAlwaysOutputTileIndex; }
			set { this.isAlwaysOutputTileIndex = value; }
		}
		
		/// <summary>
		/// チャネル分割出力前提か取得
		/// </summary>
		/// <returns>チャネル分割出力か</returns>
		public bool IsSplitChannelOfSameIndex
		{
			get { return this.isSplitChannelOfSameIndex; }
			set { this.isSplitChannelOfSameIndex = value; }
		}
		
		/// <summary>
		/// WellPlateファイルネームのPostfix
		/// </summary>
		public string WPINameSuffix
		{
			get { return this.wpiNameSuffix; }
			set { this.wpiNameSuffix = value; }
		}
		/// <summary>
		/// These defaults (empty suffix, backslash separator, validation on) hold only for
		/// instances made with new directly, because CreateParameter overwrites all of them.
		/// </summary>
		private string wpiNameSuffix = "";

		/// <summary>
		/// 区切り記号を取得する
		/// </summary>
		/// <returns>区切り記号</returns>
		public char DirectorySeparator
		{
			get { return this.directorySeparator; }
			set { this.directorySeparator = value; }
		}
		private char directorySeparator = '\\';

		/// <summary>
		/// 出力XMLを検証するか
		/// </summary>
		public bool IsValidateXML
		{
			get { return this.isValidateXML; }
			set { this.isValidateXML = value; }
		}
		private bool isValidateXML = true;
	}
}
