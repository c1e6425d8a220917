/*
 * A chamber built on CoverGlassChamber that overrides only the container kind and the display
 * name.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models {
    /// <summary>
    /// スライドチャンバー
    /// </summary>
    public class SlideWelledChamber : CoverGlassChamber {
        #region プロパティ
        /// <summary>
        /// サンプル容器の種類
        /// </summary>
        public override ESampleContainerType ContainerType {
            // Same kind and name as SlideChamber_R104, so these properties cannot tell the two
            // types apart.
            get {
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
