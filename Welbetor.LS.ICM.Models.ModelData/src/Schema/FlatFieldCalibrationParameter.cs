/*
 * Holds the flat-field calibration settings file and converts it to and from XML in the
 * ICMSchemaUtil namespace. The file carries a structure version, file metadata, dark-correction
 * thresholds, flat-field correction parameters and affine calculation parameters. Load reads a
 * document through ICMSchemaUtil and builds the object with GetInstance. Save stamps creation and
 * update metadata, then writes the tree from GetElement. Update moves a loaded instance to the
 * current file version and repairs the base emission name against the available emission filters,
 * and its return value tells the caller whether anything was migrated or replaced. GenDefault
 * builds a complete instance from each part's own GenDefault.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Dynamic;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using Welbetor.LS.ICM.Util;

    [Serializable]
    public class FlatFieldCalibrationParameter
    {
        #region Vartex ICM Original Properites

        public string StructVersion { get => this.structVersion; set => this.structVersion = value; }

        public FileInformation FileInformation { get => this.fileInformation; set => this.fileInformation = value; }

        public DarkCorrectionParameter DarkCorrectionParameter { get => this.darkCorrectionParameter; set => this.darkCorrectionParameter = value; }

        public FlatFieldCorrectionParameter FlatFieldCorrectionParameter { get => this.flatFieldCorrectionParameter; set => this.flatFieldCorrectionParameter = value; }

        public AffineCalculateParameter AffineCalculateParameter
        {
            get { return this.affineCalculateParameter; }
            set { this.affineCalculateParameter = value; }
        }

        #endregion Vartex ICM Original Properites

        #region Vartex ICM Approach

        /// <summary>
        /// Returns true only when the channel's method is Epi or EpiFluorescence and its light
        /// source target is a Laser. Any other method, or a light source that is not a laser, gives
        /// false. The channel and its LightSource must be non-null.
        /// </summary>
        public static bool IsCalibrationExecutable( Channel val )
        {
            return
                (val.Method == MethodType.Epi || val.Method == MethodType.EpiFluorescence) &&
                val.LightSource.Target is Laser;
        }

        #endregion Vartex ICM Approach

        #region Vartex ICM Work

        /// <summary>
        /// GenDefault writes Struct_Version into StructVersion. Update compares the file version
        /// against the other constants: 1.0 and 2.0 count as old, and 3.0 is written back.
        /// </summary>
        const string Struct_Version = "1.0";  // 構造版数
        const string Current_Version = "3.0"; // 最新版数
        const string Current_Version_2_0 = "2.0"; // 旧版

        const string Current_Version_1_0 = "1.0"; // 旧版

        /// <summary>
        /// ファイルの最新化を実行する
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool Update( FlatFieldCalibrationParameter target, List<EmissionFilter> emmitionFilterNameList )
        {
            bool ret = false;
            // The target, its FileInformation, FlatFieldCorrectionParameter and
            // AffineCalculateParameter, and the filter list must all be non-null, because each is
            // dereferenced without a check.
            var version = target.FileInformation.Version;
            if ( version == Current_Version_1_0 || version == Current_Version_2_0 )
            {
                ret = true;
                // Only MinScaleImageSize_pixel is taken from a fresh default. Every other value
                // loaded from the old file is kept.
                var def = FlatFieldCalibrationParameter.GenDefault();
                target.FlatFieldCorrectionParameter.MinScaleImageSize_pixel = def.FlatFieldCorrectionParameter.MinScaleImageSize_pixel;
            }

            // Z-Peaks検出用発光名称が存在しない場合、波長の小さくて最も大きい発光名称を検出用発光名称に設定する

            // 存在チェック
            var _hasBaseEmissionName = true;
            var _aft = target.AffineCalculateParameter;
            // The flag starts true and is cleared only when some filter's Name equals the current
            // BaseEmissionName, so true means the name must be replaced. An empty list leaves the
            // flag true.
            foreach ( var item in emmitionFilterNameList )
            {
                if ( item.Name == _aft.BaseEmissionName )
                {
                    _hasBaseEmissionName = false;
                    break;
                }
            }
            if ( _hasBaseEmissionName )
            {
                // 488nmレーザの波長より長い最初の発光名称を探す
                var pb = Laser.GenDefault_488nm( 0 ).WaveLength;
                // Walks the filters in list order and takes the first whose WaveLength exceeds the
                // wavelength of Laser.GenDefault_488nm(0). Each filter passed over is still
                // written first, so if none is longer, the last filter's name remains. For
                // example, with filters at 450, 520 and 600 and a reference between 450 and 520,
                // the name becomes the 520 filter; with filters at 450 and 470, both below the
                // reference, it ends as the 470 filter. An empty list leaves the name untouched.
                foreach ( var item in emmitionFilterNameList )
                {
                    if ( item.WaveLength > pb )
                    {
                        _aft.BaseEmissionName = item.Name;
                        break;
                    }
                    _aft.BaseEmissionName = item.Name; // とりあえずつめて置く
                }
            }

            // The version is stamped as current even when nothing else changed, including for
            // versions other than 1.0 and 2.0.
            target.FileInformation.Version = Current_Version;
            // Returns true when the file had an old version or the base emission name was
            // replaced. False means neither change was made, although the version was still
            // overwritten.
            return ret || _hasBaseEmissionName;
        }

        /// <summary>
        /// if path is incorrect, caller takes care of exception.
        /// </summary>
        public static FlatFieldCalibrationParameter Load( string path )
        {
            // Any exception from ICMSchemaUtil.Load or from the XML conversions, such as a missing
            // required attribute, propagates to the caller.
            return GetInstance( ICMSchemaUtil.Load( path ) );
        }

        /// <summary>
        /// 保存処理を実行する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public void Save( string path )
        {
            // 初出の場合は作成時間と作成ユーザを指定する
            if ( !System.IO.File.Exists( path ) )
            {
                // Creation metadata is set only when no file exists at path yet. Overwriting an
                // existing file keeps whatever creation values this instance already holds.
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            // Update metadata is refreshed on every save, before GetElement builds the tree, so
            // the written file carries it.
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save( path, this.GetElement(), null );
            return;
        }

        #endregion Vartex ICM Work

        #region Vartex ICM Overwrite XML

        public static FlatFieldCalibrationParameter GetInstance( XElement element )
        {
            FlatFieldCalibrationParameter target = new FlatFieldCalibrationParameter( );
            target.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return target;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            // Children are written under the names SetValuesFromXElement looks up. FileInformation
            // is given its element name here, while DarkCorrectionParameter names itself with its
            // Element_Name, which must stay equal to the property name the reader uses.
            XElement element = new XElement( ns + Element_Name );
            element.SetAttributeValue( ns + "StructVersion", this.StructVersion );
            element.Add( this.FileInformation.GetElement( nameof(this.FileInformation) ) );
            element.Add( this.DarkCorrectionParameter.GetElement() );
            element.Add( this.FlatFieldCorrectionParameter.GetElement() );
            element.Add( this.AffineCalculateParameter.GetElement() );
            return element;
        }

        /// <summary>
        /// StructVersion reads as null when its attribute is absent. AffineCalculateParameter is
        /// replaced only when its element exists; otherwise the default from the field initializer
        /// is kept, so files without that element still load.
        /// </summary>
        void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            this.StructVersion = (string)element.Attribute( ns + "StructVersion" );
            this.FileInformation = FileInformation.GetInstance( element.Element( ns + nameof( FileInformation ) ) );
            this.DarkCorrectionParameter = Schema.DarkCorrectionParameter.GetInstance( element.Element( ns + nameof( this.DarkCorrectionParameter ) ) );
            this.FlatFieldCorrectionParameter = Schema.FlatFieldCorrectionParameter.GetInstance( element.Element( ns + nameof( this.FlatFieldCorrectionParameter ) ) );
            XElement affSubaru = element.Element( ns + nameof( this.AffineCalculateParameter ) );
            if ( affSubaru != null )
            {
                this.AffineCalculateParameter = Schema.AffineCalculateParameter.GetInstance( affSubaru );
            }
        }
        #endregion Vartex ICM Overwrite XML

        #region  レンズ別設定値クラスの初期化

        /// <summary>
        /// 設定値のデフォルトを返す
        /// </summary>
        /// <returns></returns>
        public static FlatFieldCalibrationParameter GenDefault()
        {
            // The file version is Current_Version, so Update on a fresh default reports a change
            // only if its base emission name is missing from the filter list. CreateTime is the
            // time of the call, and CreateUser is a fixed name.
            return new FlatFieldCalibrationParameter()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = FlatFieldCalibrationParameter.Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                DarkCorrectionParameter = Schema.DarkCorrectionParameter.GenDefault(),
                FlatFieldCorrectionParameter = Schema.FlatFieldCorrectionParameter.GenDefault(),
                AffineCalculateParameter = Schema.AffineCalculateParameter.GenDefault()
            };
        }

        #endregion  レンズ別設定値クラスの初期化

        #region Vartex ICM Const and Property

        /// <summary>
        /// Element_Name names the root element and also becomes FileInformation.Name in GenDefault.
        /// File_Name appends .xml to it.
        /// </summary>
        public const string Element_Name = "FlatFieldCalibrationParameter";
        public const string File_Name = Element_Name + ".xml";

        /// <summary>
        /// 構造要素取得用バージョン
        /// </summary>
        string structVersion;
        FileInformation fileInformation;
        DarkCorrectionParameter darkCorrectionParameter;
        FlatFieldCorrectionParameter flatFieldCorrectionParameter;
        /// <summary>
        /// Only this field has an initializer, so an instance built by GetInstance keeps a default
        /// AffineCalculateParameter when the XML has none. The other parts stay null until they are
        /// assigned.
        /// </summary>
        AffineCalculateParameter affineCalculateParameter = AffineCalculateParameter.GenDefault();

        #endregion Vartex ICM Const and Property
    }

    /// <summary>
    /// 暗補正パラメータクラス
    /// </summary>
    [Serializable]
    public class DarkCorrectionParameter
    {
        #region フィールド

        public const string Element_Name = "DarkCorrectionParameter";

        int thresholdRatio;

        int warningCameraOfBadPixelCount;

        #endregion フィールド

        #region プロパティ

        public int ThresholdRatio
        {
            get { return this.thresholdRatio; }
            set { this.thresholdRatio = value; }
        }

        public int WarningCameraOfBadPixelCount
        {
            get { return this.warningCameraOfBadPixelCount; }
            set { this.warningCameraOfBadPixelCount = value; }
        }
        #endregion プロパティ

        #region Vartex ICM Overwrite XML

        public static DarkCorrectionParameter GetInstance( XElement element )
        {
            var target = new DarkCorrectionParameter( );
            target.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return target;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement( ns + Element_Name );
            // Both values are written as attributes of this element, not as child elements.
            element.SetAttributeValue( ns + nameof( this.ThresholdRatio ), this.ThresholdRatio );
            element.SetAttributeValue( ns + nameof( this.WarningCameraOfBadPixelCount ), this.WarningCameraOfBadPixelCount );
            return element;
        }

        void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Casting a missing attribute to int throws ArgumentNullException, so both attributes
            // are required. A value that is not an integer throws FormatException.
            this.ThresholdRatio = (int)element.Attribute( ns + nameof(this.ThresholdRatio) );
            this.WarningCameraOfBadPixelCount = (int)element.Attribute( ns + nameof( this.WarningCameraOfBadPixelCount ) );
        }

        #endregion Vartex ICM Overwrite XML

        #region  レンズ別設定値クラスの初期化

        /// <summary>
        /// 設定値のデフォルトを返す
        /// </summary>
        /// <returns></returns>
        public static DarkCorrectionParameter GenDefault()
        {
            return new DarkCorrectionParameter()
            {
                ThresholdRatio = 100,
                WarningCameraOfBadPixelCount = 100
            };
        }

        #endregion  レンズ別設定値クラスの初期化
    }
}
