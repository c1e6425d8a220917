using System.Collections.Generic;
using Welbetor.LS.BTS.Measurement.Data;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// ドキュメント タグの付いた型 (クラスなど) に要求される機能を宣言します。
	/// </summary>
	public interface IActionAcquire
	{
		/// <summary>
		/// ステージX軸方向オフセットを取得/設定します。
		/// </summary>
		double XOffset
		{
			// Stage offsets for an acquire action. Each implementer has to provide both the getter
			// and the setter.
			get;
			set;
		}

		/// <summary>
		/// ステージY軸方向オフセットを取得/設定します。
		/// </summary>
		double YOffset
		{
			get;
			set;
		}

		/// <summary>
		/// Acquireに存在するZオフセットを取得/設定します。
		/// </summary>
		double ZOffset
		{
			get;
			set;
		}

		/// <summary>
		/// ライブオプションリスト設定情報を取得/設定します。
		/// </summary>
		List<LiveOption> LiveOption
		{
			get;
			set;
		}

		/// <summary>
		/// Channelの Getter/Setter
		/// </summary>
		List<int> Ch
		{
			// Channel numbers are read-only through this interface; callers change the returned
			// list rather than replacing it.
			get;
		}

	}

	/// <summary>
	/// ドキュメント タグの付いた型 (クラスなど) に要求される機能を宣言します。
	/// </summary>
	public interface IActionAcquire3D
	{
		/// <summary>
		/// ステージX軸方向オフセットを取得/設定します。
		/// </summary>
		double XOffset
		{
			get;
			set;
		}

		/// <summary>
		/// ステージY軸方向オフセットを取得/設定します。
		/// </summary>
		double YOffset
		{
			get;
			set;
		}

		/// <summary>
		/// Zポジションを計算するためのスタート時のオートフォーカス結果を取得/設定します。
		/// </summary>
		double AFShiftBase
		{
			// AF baseline taken at the start, used as the reference for computing Z positions.
			// Top, Bottom and SliceLength are measured from it.
			get;
			set;
		}

		/// <summary>
		/// Top値を取得/設定します。
		/// </summary>
		double TopDistance
		{
			get;
			set;
		}

		/// <summary>
		/// Bottom値を取得/設定します。
		/// </summary>
		double BottomDistance
		{
			get;
			set;
		}

		/// <summary>
		/// Sliceの長さを取得/設定します。
		/// </summary>
		double SliceLength
		{
			get;
			set;
		}

		/// <summary>
		/// Z画像合成処理方法を取得/設定します。
		/// </summary>
		string ImageProcessing
		{
			// Expected to hold one of the ImageProcessing string constants.
			get;
			set;
		}

		/// <summary>
		/// Channelの Getter/Setter
		/// </summary>
		List<int> Ch
		{
			// The same read-only channel list contract as IActionAcquire.Ch.
			get;
		}

		/// <summary>
		/// z方向のスライス数を取得します。
		/// </summary>
		int GetZSliceCount();
	}

	/// <summary>
	/// ドキュメント タグの付いた型 (クラスなど) に要求される機能を宣言します。
	/// </summary>
	public interface IHasChannelInAction
	{
		/// <summary>
		/// チャンネル番号を取得/設定します。
		/// </summary>
		List<int> Ch
		{
			get;
		}
	}
}
