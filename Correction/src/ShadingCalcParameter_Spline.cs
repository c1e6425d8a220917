/*
 * Holds the settings for a spline-based shading calculation and reads and writes them as XML. Five
 * top-level values are stored as attributes of one element, and each of the four stages gets its
 * own child element whose attributes drop the stage suffix. Save, GetElement, Load and
 * SetValuesFromXElement all go through the same private builders and readers, so a name changed on
 * the writing side must also change on the reading side. Magnification, CameraPixel_um,
 * ShadingMargin and the four path and prefix properties are never written to the XML;
 * Magnification and CameraPixel_um appear only in the comma-separated line from ToString and
 * GetWriteStr.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;

namespace Correction
{
    /// <summary>
    /// スプライン法による、シェーディング算出で使用するクラス
    /// </summary>
    [Serializable]
    public class ShadingCalcParameter_Spline
    {
        /// <summary>
        /// Local name of the element written by Save and GetElement.
        /// </summary>
        public static readonly string Schema_Name = "ShadingCalcParameter_Spline" ;
        /// <summary>
        /// Local names of the per-stage child elements. SetValuesFromXElement finds them by these
        /// names, so a file using other names does not load.
        /// </summary>
        public static readonly string Stage0_Schema_Name = "ShadingCalcParameter_Spline_Stage0" ;
        public static readonly string Stage1_Schema_Name = "ShadingCalcParameter_Spline_Stage1" ;
        public static readonly string Stage2_Schema_Name = "ShadingCalcParameter_Spline_Stage2" ;
        public static readonly string Stage3_Schema_Name = "ShadingCalcParameter_Spline_Stage3" ;

        #region メンバ変数

        //二値化閾値を算出するかどうか
        bool doBinarize = true ;
        
        //元になる蛍光ビーズの直径(um)
        decimal beadsDiameter_um = 4.0M ;

        //倍率
        decimal magnification = 1.0M ;

        //カメラの受光素子のサイズ
        decimal cameraPixel_um =  6.5M ;

        //Spline補間格子の頻度
        float splineRatio = 0.02f ;

        //一回目のシェーディング算出の時のマスク半径（比）
        float maskRatio_Stage0 = 0.1f ;

        //充填画像が無い充填率を計算するか
        bool calcFillingRate_Stage0 = true ;

        //面積比でどれくらい生きていたらスキップするか
        double fillingRateMinAreaRatio_Stage0 ;

        //充填率の算出をする時の、デフォルト値（全体にかける）
        double defaultFillingRate_Stage0 = 1.0 ;

        //一回目のシェーディング算出の時のマスク半径（比）
        float maskRatio_Stage1 = 0.1f ;

        //軸スキップ(MinValue-MaxValue)
        double skipMinValue_Stage1 ;

        //ループ一回ごとのマスク処理の半径拡大率
        double loopMaskMag_Stage1 = 1.1 ;

        //２回目のシェーディング算出の時のマスク半径（比）
        float maskRatio_Stage2 = 0.1f ;

        //軸スキップ(MinValue-MaxOther)
        double skipMinValue_Stage2 ;

        //ループ一回ごとのマスク処理の半径拡大率
        double loopMaskMag_Stage2 = 1.1 ;

        //画像の上下側から、指定比のところより外側で軸スキップの周辺だったら軸スキップを行う
        double nearyTopRatio_Stage2 = 0.9;

        //３回目のシェーディング算出の時のマスク半径（比）
        float maskRatio_Stage3 = 0.02f ;

        //軸スキップ(MinValue-MaxValue)
        double skipMinValue_Stage3 ;

        //ループ一回ごとのマスク処理の半径拡大率
        double loopMaskMag_Stage3 = 1.1 ;

        //最後にYSplineで平坦化した後、0-1で正規化する
        bool autoYSplineNormalize_Stage3 ;

        //5.モルフォロジーの半径
        int morphologyPixel = 1 ;

        //6.ローパスフィルタのカットオフ
        float lpfFrequency = 2.0f ;

        //足切り補正値
        double shadingMargin = 0.05 ;

        #endregion

        #region プロパティ
        /// <summary>
        /// 7インセットシェーディングを算出した時の、Lightファイルのパス
        /// </summary>
        [XmlIgnore]
        public string LightFilePath { get ; set ; }

        /// <summary>
        /// 　7インセットシェーディングを算出した時の、Darkファイルのパス
        /// </summary>
        [XmlIgnore]
        public string DarkFilePath { get ; set ; }

        /// <summary>
        /// ７インセットシェーディングを算出した時の、出力フォルダ
        /// </summary>
        [XmlIgnore]
        public string OutputFolder { get ; set ; }

        /// <summary>
        /// ７インセットシェーディングを算出した時の、出力ファイルの接頭語
        /// </summary>
        [XmlIgnore]
        public string FilePrefix { get ; set ; }

        public bool DoBinarize
        {
            get { return doBinarize ; }
            set { doBinarize = value ; }
        }

        /// <summary>
        /// １。元になる蛍光ビーズの直径(um)
        /// </summary>
        public decimal BeadsDiameter_um
        {
            // Persisted as a decimal attribute. XAttribute formats and parses it with XmlConvert,
            // so the file does not depend on the current culture.
            get { return beadsDiameter_um; }
            set { beadsDiameter_um = value; }
        }

        /// <summary>
        /// 倍率(7インセットシェーディング算出時の値を取得)
        /// </summary>
        [XmlIgnore]
        public decimal Magnification
        {
            // Kept in memory only: Save never writes it and Load never restores it, so it keeps
            // its default of 1.0 or the last value set.
            get { return magnification; }
            set { magnification = value; }
        }

        /// <summary>
        /// 　２。カメラピクセルサイズ(シェーディング算出後に、顕微鏡チャンネルごとの設定により決定）
        /// </summary>
        [XmlIgnore]
        public decimal CameraPixel_um
        {
            // Like Magnification, never persisted; it keeps its default of 6.5 or the last value
            // set.
            get { return cameraPixel_um ; }
            set { cameraPixel_um = value ; }
        }

        /// <summary>
        /// ３。Spline補間格子の頻度
        /// </summary>
        public float SplineRatio
        {
            get { return splineRatio ; }
            set { splineRatio = value ; }
        }

        public float MaskRatio_Stage0
        {
            get { return maskRatio_Stage0 ; }
            set { maskRatio_Stage0 = value ; }
        }
        
        public bool CalcFillingRate_Stage0
        {
            // Written as CalcFillingRate in the stage 0 element; its default is true.
            get { return calcFillingRate_Stage0 ; }
            set { calcFillingRate_Stage0 = value ; }
        }

        public double FillingRateMinAreaRatio_Stage0
        {
            // The backing field has no initializer, so this is 0 until it is set or loaded.
            get { return fillingRateMinAreaRatio_Stage0 ; }
            set { fillingRateMinAreaRatio_Stage0 = value ; }
        }

        public double DefaultFillingRate_Stage0
        {
            get { return defaultFillingRate_Stage0 ; }
            set { defaultFillingRate_Stage0 = value ; }
        } 

        public float MaskRatio_Stage1
        {
            get { return maskRatio_Stage1 ; }
            set { maskRatio_Stage1 = value ; }
        }

        public double SkipMinValue_Stage1
        {
            // Also 0 until set or loaded; the same holds for SkipMinValue_Stage2 and
            // SkipMinValue_Stage3.
            get { return skipMinValue_Stage1 ; }
            set { skipMinValue_Stage1 = value ; }
        }

        public double LoopMaskMag_Stage1
        {
            get { return loopMaskMag_Stage1 ; }
            set { loopMaskMag_Stage1 = value ; }
        }

        public float MaskRatio_Stage2
        {
            get { return maskRatio_Stage2 ; }
            set { maskRatio_Stage2 = value ; }
        }

        public double SkipMinValue_Stage2
        {
            get { return skipMinValue_Stage2 ; }
            set { skipMinValue_Stage2 = value ; }
        }

        public double LoopMaskMag_Stage2
        {
            get { return loopMaskMag_Stage2 ; }
            set { loopMaskMag_Stage2 = value ; }
        }

        public double NearyTopRatio_Stage2
        {
            // Default 0.9; persisted as NearyTopRatio, which only the stage 2 element carries.
            get { return nearyTopRatio_Stage2 ; }
            set { nearyTopRatio_Stage2 = value ; }
        }

        public float MaskRatio_Stage3
        {
            get { return maskRatio_Stage3 ; }
            set { maskRatio_Stage3 = value ; }
        }

        public double SkipMinValue_Stage3
        {
            get { return skipMinValue_Stage3 ; }
            set { skipMinValue_Stage3 = value ; }
        }

        public double LoopMaskMag_Stage3
        {
            get { return loopMaskMag_Stage3 ; }
            set { loopMaskMag_Stage3 = value ; }
        }

        public bool AutoYSplineNormalize_Stage3
        {
            // The backing field starts false.
            get { return autoYSplineNormalize_Stage3 ; }
            set { autoYSplineNormalize_Stage3 = value ; }
        }

        /// <summary>
        /// ５。モルフォロジー膨張半径(生物観察用の値)
        /// </summary>
        public int MorphologyPixel
        {
            // Stored as an int attribute, so a non-integer value in the file makes the conversion
            // throw and Load return false.
            get { return morphologyPixel ; }
            set { morphologyPixel = value ; }
        }

        /// <summary>
        /// ６。ローパスフィルタの周波数カットオフ
        /// </summary>
        public float LPFFrequency
        {
            get { return lpfFrequency ; }
            set { lpfFrequency = value ; }
        }

        /// <summary>
        /// 　足切り補正値
        /// </summary>
        public double ShadingMargin
        {
            // Neither written to the XML nor part of the comma-separated line; it keeps 0.05
            // unless set.
            get { return shadingMargin ; }
            set { shadingMargin = value ; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// シェーディング算出条件を定義するのに使用する
        /// </summary>
        public ShadingCalcParameter_Spline()
        {

        }

        /// <summary>
        /// 読込みを行う
        /// </summary>
        /// <param name="path"></param>
        public ShadingCalcParameter_Spline( string path )
        {
            // A missing or unreadable file is replaced by one holding the current defaults, so a
            // file that failed to parse is overwritten.
            if( !Load( path ) )
            {
                Save( path ) ;
            }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// XMLを読み込む
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Load( string path )
        {
            // Returns false rather than throwing, both for a missing file and for any failure
            // while parsing or reading values.
            if( !File.Exists( path ) )
            {
                return false ;
            }
            try
            {
                XDocument doc = XDocument.Load( path ) ;
                // Reads using the namespace of the file's own root element, so the attributes must
                // be qualified with that same namespace.
                XNamespace ns = doc.Root.Name.Namespace ;
                // Values are assigned one at a time. If a later attribute or stage element is
                // missing, Load returns false, but the values read before it stay changed.
                SetValuesFromXElement( doc.Root, ns ) ;
                return true ;
            }
            catch
            {
                return false ;
            }
        }
        /// <summary>
        /// XMLへ書き込む
        /// </summary>
        /// <param name="fileName"></param>
        public void Save( string fileName )
        {
            // The saved file always uses CorrectionSchemaBase.Default_Namespace and declares its
            // prefix on the root, so the namespace-qualified attributes are written with that
            // prefix.
            XNamespace ns_root = (XNamespace)( CorrectionSchemaBase.Default_Namespace ) ;
            XDocument doc = new XDocument( new XDeclaration( "1.0", "utf-8", null ),
                    new object[] { new XElement( ns_root + Schema_Name ) } ) ;
            XElement rootElem = doc.Root ;
            rootElem.SetAttributeValue( XNamespace.Xmlns + CorrectionSchemaBase.Default_Namespace_Prefix, CorrectionSchemaBase.Default_Namespace ) ;

            SetValuesToXElement( rootElem, ns_root ) ;

            // A bare file name has no folder part and is written relative to the current
            // directory; otherwise any missing folders are created first.
            string folder = System.IO.Path.GetDirectoryName( fileName ) ;
            if( !string.IsNullOrEmpty( folder ) && !System.IO.Directory.Exists( folder ) )
            {
                System.IO.Directory.CreateDirectory( folder ) ;
            }
            rootElem.Save( fileName ) ;
        }

        /// <summary>
        /// Builds the same content under a namespace the caller chooses, for embedding in a larger
        /// document; SetValuesFromXElement with the same namespace reads it back.
        /// </summary>
        public XElement GetElement( XNamespace ns )
        {
            XElement element = new XElement( ns + Schema_Name ) ;
            SetValuesToXElement( element, ns ) ;
            return element ;
        }

        /// <summary>
        /// Attribute names here must match those read in SetValuesFromXElement and the SetStage
        /// methods. The order of the stage elements does not matter for reading, because they are
        /// looked up by name.
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns )
        {
            element.SetAttributeValue( ns + "DoBinarize", DoBinarize ) ;
            element.SetAttributeValue( ns + "BeadsDiameter_um", BeadsDiameter_um ) ;
            element.SetAttributeValue( ns + "SplineRatio", SplineRatio ) ;
            element.SetAttributeValue( ns + "MorphologyPixel", MorphologyPixel ) ;
            element.SetAttributeValue( ns + "LPFFrequency", LPFFrequency ) ;

            element.Add( GetStage0Element( ns ) ) ;
            element.Add( GetStage1Element( ns ) ) ;
            element.Add( GetStage2Element( ns ) ) ;
            element.Add( GetStage3Element( ns ) ) ;
        }

        private XElement GetStage0Element(XNamespace ns)
        {
            XElement element = new XElement( ns + Stage0_Schema_Name ) ;
            // Stage attributes carry no stage suffix; the name of the enclosing element tells the
            // stages apart.
            element.SetAttributeValue( ns + "MaskRatio", MaskRatio_Stage0 ) ;
            element.SetAttributeValue( ns + "DefaultFillingRate", DefaultFillingRate_Stage0 ) ;
            element.SetAttributeValue( ns + "CalcFillingRate", CalcFillingRate_Stage0 ) ;
            element.SetAttributeValue( ns + "FillingRateMinAreaRatio", FillingRateMinAreaRatio_Stage0 ) ;
            return element ;
        }

        private XElement GetStage1Element( XNamespace ns )
        {
            XElement element = new XElement( ns + Stage1_Schema_Name ) ;
            element.SetAttributeValue( ns + "MaskRatio", MaskRatio_Stage1 ) ;
            element.SetAttributeValue( ns + "SkipMinValue", SkipMinValue_Stage1 ) ;
            element.SetAttributeValue( ns + "LoopMaskMag", LoopMaskMag_Stage1 ) ;
            return element ;
        }

        private XElement GetStage2Element( XNamespace ns )
        {
            XElement element = new XElement( ns + Stage2_Schema_Name ) ;
            element.SetAttributeValue( ns + "MaskRatio", MaskRatio_Stage2 ) ;
            element.SetAttributeValue( ns + "SkipMinValue", SkipMinValue_Stage2 ) ;
            element.SetAttributeValue( ns + "LoopMaskMag", LoopMaskMag_Stage2 ) ;
            element.SetAttributeValue( ns + "NearyTopRatio", NearyTopRatio_Stage2 ) ;
            return element ;
        }

        private XElement GetStage3Element( XNamespace ns )
        {
            XElement element = new XElement( ns + Stage3_Schema_Name ) ;
            element.SetAttributeValue( ns + "MaskRatio", MaskRatio_Stage3 ) ;
            element.SetAttributeValue( ns + "SkipMinValue", SkipMinValue_Stage3 ) ;
            element.SetAttributeValue( ns + "LoopMaskMag", LoopMaskMag_Stage3 ) ;
            element.SetAttributeValue( ns + "AutoYSplineNormalize", AutoYSplineNormalize_Stage3 ) ;
            return element ;
        }

        public void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Each explicit conversion from XAttribute throws when the attribute is absent, and
            // Element returns null for a missing stage child, so the matching SetStage method
            // fails. No default survives for a missing value.
            DoBinarize = (bool)element.Attribute( ns + "DoBinarize" ) ;
            BeadsDiameter_um = (decimal)element.Attribute( ns + "BeadsDiameter_um" ) ;
            SplineRatio = (float)element.Attribute( ns + "SplineRatio" ) ;
            MorphologyPixel = (int)element.Attribute( ns + "MorphologyPixel" ) ;
            LPFFrequency = (float)element.Attribute( ns + "LPFFrequency" ) ;

            SetStage0Element(ns, element.Element(ns + Stage0_Schema_Name ) ) ;
            SetStage1Element(ns, element.Element(ns + Stage1_Schema_Name ) ) ;
            SetStage2Element(ns, element.Element(ns + Stage2_Schema_Name ) ) ;
            SetStage3Element(ns, element.Element(ns + Stage3_Schema_Name ) ) ;
        }

        private void SetStage0Element(XNamespace ns, XElement element)
        {
            MaskRatio_Stage0 = (float)element.Attribute(ns + "MaskRatio") ;
            DefaultFillingRate_Stage0 = (double)element.Attribute( ns + "DefaultFillingRate" ) ;
            CalcFillingRate_Stage0 = (bool)element.Attribute( ns + "CalcFillingRate" ) ;
            FillingRateMinAreaRatio_Stage0 = (double)element.Attribute( ns + "FillingRateMinAreaRatio" ) ;
        }

        private void SetStage1Element( XNamespace ns, XElement element )
        {
            MaskRatio_Stage1 = (float)element.Attribute( ns + "MaskRatio" ) ;
            SkipMinValue_Stage1 = (double)element.Attribute( ns + "SkipMinValue" ) ;
            LoopMaskMag_Stage1 = (double)element.Attribute( ns + "LoopMaskMag" ) ;
        }

        private void SetStage2Element( XNamespace ns, XElement element )
        {
            MaskRatio_Stage2 = (float)element.Attribute( ns + "MaskRatio" ) ;
            SkipMinValue_Stage2 = (double)element.Attribute( ns + "SkipMinValue" ) ;
            LoopMaskMag_Stage2 = (double)element.Attribute( ns + "LoopMaskMag" ) ;
            // NearyTopRatio exists only on stage 2 and AutoYSplineNormalize only on stage 3, so
            // the stage readers are not interchangeable.
            NearyTopRatio_Stage2 = (double)element.Attribute( ns + "NearyTopRatio" ) ;
        }

        private void SetStage3Element( XNamespace ns, XElement element )
        {
            MaskRatio_Stage3 = (float)element.Attribute( ns + "MaskRatio" ) ;
            SkipMinValue_Stage3 = (double)element.Attribute( ns + "SkipMinValue" ) ;
            LoopMaskMag_Stage3 = (double)element.Attribute( ns + "LoopMaskMag" ) ;
            AutoYSplineNormalize_Stage3 = (bool)element.Attribute( ns + "AutoYSplineNormalize" ) ;
        }

        public override string ToString()
        {
            // Returns the same text as GetWriteStr. The field order matches GetColumnStr, so the
            // line fits under that header.
            return Magnification + "," + CameraPixel_um + "," + BeadsDiameter_um + "," + MorphologyPixel + "," + SplineRatio + "," + LPFFrequency ;

        }

        public string GetWriteStr()
        {
            return Magnification + "," + CameraPixel_um + "," + BeadsDiameter_um + "," + MorphologyPixel + "," + SplineRatio + "," + LPFFrequency ;
        }

        public static string GetColumnStr()
        {
            // Header row in the same value order as GetWriteStr and ToString.
            return "Magnification,CameraPixel_um,BeadsDiameter_um,MorphologyPixel,SplineRatio,LPFFrequency" ;
        }

        #endregion

    }
}
