using System;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>
    /// Plain holder for protocol metadata. Date defaults to DateTime.MinValue when it is never set.
    /// </summary>
    public class AnalysisProtocolInfo
    {
        #region "▼プロパティ"
        /// <summary>
        /// 解析プロトコルの名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 解析プロトコルの作成者
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 解析プロトコルの作成日
        /// </summary>
        public DateTime Date { get; set; }
        #endregion
    }
}
