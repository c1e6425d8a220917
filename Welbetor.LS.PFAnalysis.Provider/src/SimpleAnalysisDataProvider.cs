/*
 * Opens and closes an analysis folder whose protocol has no training part. OpenAnalysis first
 * closes any active data. It then loads the analysis result, the protocol file that result points
 * to, and the feature and region databases stored in the folder, and logs success or failure. Any
 * failure goes through CloseAnalysis, so the provider is left without data. CloseAnalysis disposes
 * both databases and clears the shared state in its finally block.
 */
using System;
using System.IO;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.Provider
{
	/// <summary>
	/// 学習の扱いを含まないプロトコルを扱う解析データプロバイダ
	/// </summary>
	public class SimpleAnalysisDataProvider : AnalysisDataProvider
	{
		#region プロパティ

		/// <summary>
		/// プロトコル
		/// </summary>
		private AnalysisProtocol protocol;
		/// <summary>
		/// プロトコル
		/// </summary>
		public override AnalysisProtocol Protocol
		{
			get { return protocol; }
		}
		#endregion


		#region 解析データオープン処理

		/// <summary>
		/// 解析データオープン処理
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override bool OpenAnalysis(string path)
		{
			if (HasAnalysisData)
			{
				// アクティブな解析データを閉じる
				CloseAnalysis_Main(true);
			}

			bool result = true;
			try
			{
				// Set before loading so that the catch block's CloseAnalysis, which returns early
				// when HasAnalysisData is false, still disposes whatever was opened.
				HasAnalysisData = true;

				#region 解析結果ファイルを読み込む
				AnalysisResult analysisResult = null;
				result = result && LoadAnalysisResult(path, out analysisResult);
				// Stored even when loading failed; CloseAnalysis later resets it to null.
				this.Result = analysisResult;
				if (!result) { throw new Exception("Load error:Analysis Result"); }

				#endregion

				#region プロトコルの読み込み
				// The protocol path held in the result is relative to the analysis folder, so it
				// is joined to path here.
				this.protocol = ProtocolProvider.Load(Path.Combine(path, analysisResult.ResultInfo.ProtocolPath.Value), false);
				if (protocol == null) { throw new Exception("Load error:Protocol"); }
				#endregion


				#region DBを開く
				this.FeatureDB = FeatureDB.Open(Path.Combine(path, "Feature.fdb"));
				this.RegionDB = RegionDB.Open(Path.Combine(path, "Region.rdb"));
				#endregion

				// 解析データを開いた場合に一応ステータスは開放にしておく
				if (result)
				{
					// result is always true at this point, because every failed load above throws.
					StatusProvider.Status = SoftwareStatus.解析データ開放済み;
					var logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_ANALYSIS);
					var log = (OperationLog)logObj;
					log.Information += ":" + path;
					Logger.Write(this, logObj);
				}
			}
			catch (Exception ex)
			{
				var logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.OPEN_ANALYSIS_DATA_ERROR, ex);
				var log = (HandledException)logObj;
				log.Information += ":" + path;
				Logger.Write(this, logObj);
				result = false;
				CloseAnalysis();
			}

			return result;
		}
		#endregion


		#region 解析データクローズ処理

		/// <summary>
		/// 解析データクローズ処理
		/// </summary>
		/// <returns></returns>
		public override bool CloseAnalysis()
		{
			if (HasAnalysisData == false) { return false; }

			bool result = true;
			// Captured before the teardown so that the error log can still name the folder.
			var analysisFolder = AnalysisFolder;
			try
			{
				if (this.FeatureDB != null) { this.FeatureDB.Dispose(); }
				if (this.RegionDB != null)
				{
					this.RegionDB.Dispose();
				}
			}
			catch (Exception ex)
			{
				var logObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CLOSE_ANALYSIS_DATA_ERROR, ex);
				var log = (HandledException)logObj;
				log.Information += ":" + analysisFolder;
				Logger.Write(this, logObj);
				result = false;
			}
			finally
			{
				// Runs even when a Dispose throws, so a failed close still leaves the provider
				// empty while the method returns false.
				HasAnalysisData = false;
				Result = null;


				FeatureDB = null;
				RegionDB = null;
			}

			return result;
		}
		#endregion
	}


}
