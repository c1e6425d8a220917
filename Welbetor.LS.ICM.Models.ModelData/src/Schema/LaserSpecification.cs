/*
 * Describes one light source by index, name and two optional tolerance thresholds, and converts it
 * to and from a LaserSpecification element in the schema namespace. Null tolerances are left out
 * when writing and come back as null when reading, so GetInstance and GetElement round-trip them.
 * Two factories return a four-entry default list, one for each camera type named in their
 * summaries.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>レーザー仕様情報</summary>
    [System.Serializable]
    public class LaserSpecification
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "LaserSpecification";
        /// <summary>光源インデックス</summary>
        public int LightSourceIndex { get; set; } = 0;
        /// <summary>購入時に指定する文言</summary>
        public string Name { get; set; }
        /// <summary>ビームセンター判定閾値</summary>
        public double? ToleranceBeamCenter { get; set; } = 10.0;
        /// <summary>シェーディング値判定閾値</summary>
        public double? ToleranceShading { get; set; } = 50.0;

        /// <summary>XElementインスタンスを取得</summary>
        public static LaserSpecification GetInstance(XElement element)
        {
            // The 10.0 and 50.0 initializers are replaced on reading: an element without a
            // tolerance attribute yields null, not the initial value.
            LaserSpecification retobj = new LaserSpecification();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + LaserSpecification.Element_Name);
            retelem.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
            // A null Name leaves the Name attribute out, and reading it back gives null.
            retelem.SetAttributeValue(ns + "Name", this.Name);
            // Writing the unwrapped Value stores the plain number, so a tolerance of 15.0 becomes
            // the attribute text 15.
            if (this.ToleranceBeamCenter != null) { retelem.SetAttributeValue(ns + "ToleranceBeamCenter", this.ToleranceBeamCenter.Value); }
            if (this.ToleranceShading != null) { retelem.SetAttributeValue(ns + "ToleranceShading", this.ToleranceShading.Value); }
            return retelem;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // LightSourceIndex is required, because the int cast throws ArgumentNullException when
            // the attribute is missing; the nullable double casts return null instead.
            this.LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
            this.Name = (string)element.Attribute(ns + "Name");
            this.ToleranceBeamCenter = (double?)element.Attribute(ns + "ToleranceBeamCenter");
            this.ToleranceShading = (double?)element.Attribute(ns + "ToleranceShading");
        }

        /// <summary>デフォルトリスト生成 Zylaカメラ</summary>
        public static List<LaserSpecification> GenDefault_Zyla()
        {
            // Indices run from 1 to 4. Entry 4 has both tolerances null, so its element carries
            // only LightSourceIndex and Name.
            return new List<LaserSpecification>(){
                new LaserSpecification(){
                    LightSourceIndex = 1,
                    Name = "405nm",
                    ToleranceBeamCenter =15.0 , ToleranceShading =50.0},
                new LaserSpecification(){
                    LightSourceIndex = 2,
                    Name = "488nm",
                    ToleranceBeamCenter =10.0 , ToleranceShading =50.0},
                new LaserSpecification(){
                    LightSourceIndex = 3,
                    Name = "561nm",
                    ToleranceBeamCenter =15.0 , ToleranceShading =50.0},
                new LaserSpecification(){
                    LightSourceIndex = 4, 
                    Name = "640nm",
                    ToleranceBeamCenter =null , ToleranceShading =null}
            };
        }

        /// <summary>デフォルトリスト生成 Orcaカメラ</summary>
        public static List<LaserSpecification> GenDefault_Orca()
        {
            // Matches GenDefault_Zyla except that ToleranceShading is 60.0 instead of 50.0 for
            // indices 1 to 3; ToleranceBeamCenter stays 15.0, 10.0 and 15.0.
            return new List<LaserSpecification>(){
                new LaserSpecification(){
                    LightSourceIndex = 1,
                    Name = "405nm",
                    ToleranceBeamCenter =15.0 , ToleranceShading =60.0},
                new LaserSpecification(){
                    LightSourceIndex = 2,
                    Name = "488nm",
                    ToleranceBeamCenter =10.0 , ToleranceShading =60.0},
                new LaserSpecification(){
                    LightSourceIndex = 3,
                    Name = "561nm",
                    ToleranceBeamCenter =15.0 , ToleranceShading =60.0},
                new LaserSpecification(){
                    LightSourceIndex = 4,
                    Name = "640nm",
                    ToleranceBeamCenter =null , ToleranceShading =null}
            };
        }
    }
}
