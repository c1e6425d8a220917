/*
 * Describes a cover-glass-chamber sample container built on PreparedSlide. It reports a fixed
 * container kind and display name, derives its Z offset from the observation origin, and makes
 * shallow copies. It also reports that a second autofocus peak can be detected, and XmlIgnore
 * keeps that flag out of XmlSerializer output.
 */
using System;

using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Model.Models {
    /// <summary>
    /// カバーガラスチャンバーです。
    /// [R104]
    /// 1.1.0.12(2013/10/15)
    /// </summary>
    public class CoverGlassChamber_R104 : PreparedSlide, ICloneable {


        #region プロパティ

        /// <summary>
        /// サンプル容器の種類
        /// </summary>
        public override ESampleContainerType ContainerType {
            get {
                return ESampleContainerType.CoverGlassChamber; //カバーガラスチャンバーです。
            }
        }
        /// <summary>
        /// サンプル容器の種類名
        /// </summary>
        public override string ContainerTypeName {
            get {
                return "Cover Glass Chamber";
            }
        }

        //プレパラートの深さplus補正値。観察原点からのオフセット距離になるので、ばらつくとAFの最適点がスライド毎に異なる。
        /// <summary>
        /// プレパラートの深さplus補正値。
        /// 観察原点からのオフセット距離になるので、ばらつくとAFの最適点がスライド毎に異なる。
        /// </summary>
        public override decimal OffsetFromObservOrigin_mm {
            // Example: a general dish bottom offset of 1.2 and a sample thickness of 0.17 give
            // -1.2 + 0.17 = -1.03 mm, so a thicker sample raises the offset by the same amount.
            get {
                //観察原点からのオフセット値を次の計算式により求める。
                return -Dish.GeneralDishesBottomOffset_mm + SampleThickness_mm;
            }
        }
        public object Clone() {
            // MemberwiseClone keeps the runtime type, so the cast also holds for
            // SlideChamber_R104; reference-type members are shared with the copy.
            return (CoverGlassChamber_R104)MemberwiseClone();
        }
        #endregion

        public override string ToString() {

            // The prefix comes from the overridable ContainerTypeName, so a slide chamber prints
            // as "Slide Chamber#...".
            return ContainerTypeName + "#" + this.ID_Number + ", " + Manufacturer + ", " + ProductID
                + " Slide W:" + Width_mm.ToString() + ", D:" + Depth_mm.ToString();
        }
        //AF2回目がピークが判定可能
        [XmlIgnoreAttribute]
        public override Boolean IsAF2ndPeekDetectable { get { return true; } }
    }
}
