using System.Collections.Generic;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// ドキュメント タグの付いた型 (クラスなど) に要求される機能を宣言します。
	/// </summary>
	public interface IMeasurementRecordAction
	{
		/// <summary>
		/// Action名
		/// </summary>
		string ActionName
		{
			get;
		}
		
		/// <summary>
		/// Z画像合成処理方法を取得/設定します。
		/// </summary>
		string ZImageProcessing
		{
			get;
		}

		/// <summary>
		/// MIPが設定されているか
		/// </summary>
		bool IsMIP
		{
			// IsMIP and IsSum report the projection kinds; IsProjection says whether any Z
			// projection is produced.
			get;
		}

		/// <summary>
		/// SUMが設定されているか
		/// </summary>
		bool IsSum
		{
			get;
		}

		/// <summary>
		/// Projection画像合成されるか
		/// </summary>
		bool IsProjection
		{
			get;
		}

		/// <summary>
		/// Channelの Getter/Setter
		/// </summary>
		List<int> Ch
		{
			get;
		}
	}
}
