using System;
using System.Windows;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// 分析Provider
    /// </summary>
    public class AnalysisJobProvider_Network : IAnalysisJobProvider
    {
        #region Job 初期化関連

        #region バッチ処理思考
        /// <summary>
        /// バッチ処理の初期化処理
        ///     -> この場合はProtocolに依存しない
        ///     -> (通常用として作られた初期化メソッドを参考)
        /// </summary>
        public bool InitJob(String measurementPath, String protocolPath, bool initRangeSettting)
        {
            // Always reports failure, so any caller that checks the result treats batch init as
            // not done.
            return false;
        }
        #endregion バッチ処理思考

        /// <summary>
        /// 分析 JOB 初期化処理  
        /// </summary>
        /// <param name="measurementData">Measurement</param>
        /// <param name="protocol">分析Protocol</param>
        /// <param name="isFastAnalysisMode">高速モード</param>
        public bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode)
        {
            // Always returns false whatever the measurement or protocol, so no job is ever
            // initialized.
            return false;
        }

        #endregion Job 初期化関連

        #region Method

        /// <summary>
        /// 分析開始
        /// </summary>
        public void StartAnalysis(string analysisFolderSuffix)
        {
            // 未実装のためReturnで返す(Network対応解析Stop時にエラーが起きる為)
            return;
        }

        /// <summary>
        /// Preview 解析開始
        /// </summary>
        /// <param name="parentFolder">出力Mesurementのフォルダ</param>
        /// <param name="analysisFolderName">フォルダ名称</param>
        public void StartPreviewAnalysis(
            String parentFolder,
            String analysisFolderName)
        {

        }


        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
        }
        #endregion Method

        #region Analysis Job

        /// <summary>
        /// 分析終了処理
        /// </summary>
        private void EndAnalysis()
        {
            
        }

        #endregion Analysis Job
    }
}
