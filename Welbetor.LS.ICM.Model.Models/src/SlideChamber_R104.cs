/*
 * A slide chamber that keeps all of CoverGlassChamber_R104's behaviour, including offset, clone,
 * ToString and the autofocus flag. It changes only the reported container kind and display name.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models {
    /// <summary>
    /// スライドチャンバー
    /// [R104]
    /// </summary>
    public class SlideChamber_R104 : CoverGlassChamber_R104 {
        #region プロパティ
        /// <summary>
        /// サンプル容器の種類
        /// </summary>
        public override ESampleContainerType ContainerType {
            get {
                // SlideWelledChamber reports this same kind and name.
                return ESampleContainerType.SlideChamber;
            }
        }
        //サンプル容器の種類名
        /// <summary>
        /// サンプル容器の種類名
        /// </summary>
        public override string ContainerTypeName {
            get {
                return "Slide Chamber";
            }
        }
        #endregion
    }
}
