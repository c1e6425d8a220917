using System.Security.Cryptography;
using System.Security.Policy;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    /// <summary>
    /// Channels start at 1. Each later member takes the previous value plus one, so MiddleStageH2
    /// is 8, and 0 is no channel.
    /// </summary>
    public enum CQ1TempSenser_Ch
    {
        /// <summary>
        /// CQ-1内サンプル室温度
        /// </summary>
        InCQ1_Sample=1,

        /// <summary>
        /// CQ-1内ファン室温度
        /// </summary>
        InCQ1_Fan,

        /// <summary>
        /// レンズ切り替え機構（含むゴニオメータ室）
        /// </summary>
        LensChanger,

        /// <summary>
        /// 上段ステージ機構温度１
        /// </summary>
        TopStageH1,

        /// <summary>
        /// 上段ステージ機構温度２
        /// </summary>
        TopStageH2,

        /// <summary>
        /// 上段ステージ機構温度３
        /// </summary>
        TopStageH3,

        /// <summary>
        /// 中段ステージ機構温度１
        /// </summary>
        MiddleStageH1,

        /// <summary>
        /// 中段ステージ機構温度２
        /// </summary>
        MiddleStageH2

    }

    public enum CQ1SSR_Ch
    {
        /// <summary>
        ///上段ステージ温度調整用ヒータ1
        /// </summary>
        Top1 = 1,

        /// <summary>
        ///上段ステージ温度調整用ヒータ2
        /// </summary>
        Top2 =2,

        /// <summary>
        /// 上段ステージ温度調整用ヒータ3
        /// </summary>
        Top3 =3,

        ///<summary>
        ///レンズ切替機構（ステッピングモータ）
        /// </summary>
        LC =4,
        /// <summary>
        ///中段ステージ温度調整用ヒータ1
        ///</summary>
        MH1 =5,

        /// <summary>
        ///中段ステージ温度調整用ヒータ2
        /// </summary>
        MH2 =6
    }
}
