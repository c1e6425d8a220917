using System;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Imaging系 MethodType の拡張メソッド
    /// </summary>
    public static class EnumsOfImagingExtensions
    {
            /// <summary>
            /// compute settingからは 基本の型を返す。
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public static MethodType AsBase(this MethodType type)
            {
                // CEBrightField maps to BrightField; every other type, including BrightField
                // itself, comes back unchanged.
                switch(type)
                {
                    case MethodType.CEBrightField:
                        return MethodType.BrightField;
                }
                return type;
            }

            /// <summary>
            /// lamp使用のメソッドか
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public static bool UsesLamp(this MethodType type)
            {
                // Only the three bright-field and phase-contrast types count as using the lamp,
                // and any type added later returns false until it is listed here.
                switch (type)
                {
                    case MethodType.BrightField:
                    case MethodType.PhaseContrast:
                    case MethodType.CEBrightField:
                        return true;
                    default:
                        return false;
                }
            }
    }

    /// <summary>
    /// マシン種別の拡張メソッド
    /// </summary>
    public static class EnumExtendMethod
    {
        public static bool IsCQSeries(this EMachineType machineType)
        {
            // Both CQ and ICM belong to the series, so a check through this method covers either
            // machine.
            return machineType == EMachineType.CQ || machineType == EMachineType.ICM;
        }

        public static bool IsSS2000(this EHandlingMachineType handlingMachineType)
        {
            return handlingMachineType == EHandlingMachineType.SS2000;
        }

        /// <summary>
        /// Unlike IsCQSeries, this matches ICM alone.
        /// </summary>
        public static bool IsICM(this EMachineType machineType)
        {
            return machineType == EMachineType.ICM;
        }

        public static bool IsCQV(this EMachineType machineType)
        {
            // This is true for CQ only, not ICM, despite the different name.
            return machineType == EMachineType.CQ;
        }
    }

    /// <summary>
    /// 測定モード
    /// </summary>
    [Serializable]
    public enum AcquisitionMode
    {
        /// <summary>
        /// 最適化の実行
        /// </summary>
        Optimization,
        /// <summary>
        /// 手動 (self imaging setting)
        /// XMLではManual
        /// </summary>
        Manual,
        /// <summary>
        /// 順次測定
        /// </summary>
        Sequential
    }

    /// <summary>
    /// CVMetadata保存先
    /// </summary>
    public enum CVMetadataOutputTarget
    {
        /// <summary>
        /// Z情報を数値化したデータが保存される
        /// </summary>
        Measurement,
        /// <summary>
        /// イメージデータ画像（bitmap）が保存される
        /// </summary>
        Image,
        /// <summary>
        /// イメージデータ画像＆射影変換後の画像が保存される
        /// </summary>
        ImageAndProjection
    }

    /// <summary>
    /// スピン機能アタッチメントの種類
    /// </summary>
    public enum CollectionAttachmentType
    {
        /// <summary>
        /// -1 marks an unknown attachment; there is no member for 0, so a default-initialised value
        /// matches none of the named types.
        /// </summary>
        UnknownType = -1,
        /// <summary>
        /// The values are explicit, which suggests they are stored or exchanged as numbers, so they
        /// should not be renumbered.
        /// </summary>
        SS2000CollectionLoader = 1,
        SS2000CollectionOption = 2,
        SS2000CollectionBlock = 3
    }

    /// <summary>
    /// DPCの種類
    /// </summary>
    public enum DPCModeType
    {
        /// <summary>
        /// 単層判定
        /// </summary>
        Simple = 1,

        /// <summary>
        /// 複層判定
        /// </summary>
        Multi = 2
    }

    /// <summary>
    /// ハンドリングマシンの機種
    /// </summary>
    public enum EHandlingMachineType
    {
        /// <summary>
        /// ハンドリングマシンは無い
        /// </summary>
        Nothing = 0,
        /// <summary>
        /// 試作機
        /// </summary>
        Prototype = 1,
        /// <summary>
        /// SS2000
        /// </summary>
        SS2000 = 2

        //以降追加する場合は数値を被らせない。
    }

    /// <summary>
    /// 画像圧縮形式
    /// </summary>
    public enum EImageCompressType
    {
        /// <summary>
        /// LZW
        /// </summary>
        Lzw = 4,
        /// <summary>
        /// ZIP
        /// </summary>
        Zip = 6,
        /// <summary>
        /// LZW2
        /// </summary>
        Lzw2 = 7
    }

    /// <summary>
    /// マシン区分
    /// </summary>
    public enum EMachineGenre
    {
        /// <summary>
        /// イメージャ
        /// </summary>
        Imager,
        /// <summary>
        /// ハンドラー
        /// </summary>
        Handler
    }

    /// <summary>
    /// 測定の優先順序
    /// </summary>
    public enum EPriorityMode
    {
        /// <summary>
        /// Z-stacking priority
        /// </summary>
        ZStakingPriority,
        /// <summary>
        /// Channel priority
        /// </summary>
        ChannelPriority,
    }

    /// <summary>
    /// 温度制御モード
    /// </summary>
    public enum ETemperatureControlMode
    {
        /// <summary>
        /// ヒーター
        /// </summary>
        Heater,
        /// <summary>
        /// ペルチェ
        /// </summary>
        Peltier
    }

    /// <summary>
    /// GC制御モード
    /// </summary>
    public enum FastTimeGCMode
    {
        /// <summary>
        /// OS設定
        /// </summary>
        None = 0,

        /// <summary>
        /// 通常
        /// </summary>
        Default = 1,

        /// <summary>
        /// 通常収集
        /// </summary>
        NormalCollection = 2,

        /// <summary>
        /// LOHコンパクション
        /// </summary>
        LOHCompaction = 3
    }

    /// <summary>
    /// AF機能種類(型50)
    /// </summary>
    public enum ImageAFType
    {
        /// <summary>
        /// 全視野でAF
        /// </summary>
        EveryField = 0,
        /// <summary>
        /// エリア中央にAF
        /// </summary>
        CenterOfArea = 1,
        /// <summary>
        /// ウエル中央でAF
        /// </summary>
        CenterOfWell = 2
    }

    /// <summary>
    /// レーザーAF 予測モード
    /// </summary>
    public enum LaserAFPredictionType
    {
        /// <summary>
        /// 自動
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 手動
        /// </summary>
        Manual = 1
    }

    /// <summary>
    /// レーザーAF
    /// </summary>
    public enum LaserAFType
    {
        /// <summary>
        /// 全視野
        /// </summary>
        EveryField = 0,
        /// <summary>
        /// エリア中央
        /// </summary>
        CenterOfArea = 1,
        /// <summary>
        /// ウエル中央
        /// </summary>
        CenterOfWell = 2,
        /// <summary>
        /// 計算しない
        /// </summary>
        Skip = 3,
        /// <summary>
        /// 予測
        /// </summary>
        Prediction = 4
    }

    /// <summary>
    /// Zプロパー表示モード
    /// </summary>
    public enum ZProperStepMode
    {
        /// <summary>
        /// 分解能
        /// </summary>
        Resolution,
        /// <summary>
        /// 表示
        /// </summary>
        View,
    }
}
