namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ネットワーク構造タイプ
    /// </summary>
    public enum DeepLearningStructureType
    {
        /// <summary>
        /// FCNタイプ
        /// </summary>
        FCN,
        //YSD,SLC,VGG,VGGWはLayerTypeに変更になりました。コンバートのために残しています。
        YSD,
        /// <summary>
        /// These values are kept so that older stored values still convert. A new structure type
        /// must go after VGGW so that existing numbers stay the same.
        /// </summary>
        SLC,
        VGG,
        VGGW,

    }
}
