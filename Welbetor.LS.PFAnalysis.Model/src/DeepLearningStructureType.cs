/*
 * Structure choices numbered implicitly from 0, so FCN is 0 and each later member takes the next
 * integer. Inserting or reordering members therefore shifts the numeric value of every member
 * after that point.
 */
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
        SLC,
        VGG,
        VGGW,
        Segmentation,
        Detection,
        GateSingleLayer,
        GateVGG,
        GateVGGWide,
        BoundingBoxSingleImage,
        BoundingBoxSequenceImage,
        DenseBox,
        ResNet50,
        DenseNet101,
        DenseNet161,
        DenseNet201,
        CNN,
        CNN_MultiOut,
        CNN_MultiOut_Regression,
        CGAN,
        PSGAN_ZStack,
        U_Net,
        SegNet,
        PSPNet,

    }
}
