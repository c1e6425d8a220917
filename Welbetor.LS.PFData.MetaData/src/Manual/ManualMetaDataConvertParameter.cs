/*
 * Settings for a manual conversion, extending MetaDataConvertParameter with optical defaults, the
 * ImageInfoParameter and TileInfoParameter that describe the image layout, a sample container
 * description, and per-int-key method types and colours plus lists of emission filters, light
 * sources and their parameters. Every value is a plain field behind a get/set property with no
 * checks. Collections and nested parameter objects are exposed by reference, so callers fill them
 * in place. The container tuple is immutable, so changing it means assigning a new tuple.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    public class ManualMetaDataConvertParameter : MetaDataConvertParameter
    {
        /// <summary>
        /// Defaults used when the caller sets nothing: magnification 10, refractive index 1.33,
        /// pixel size 6.5, binning 1 and a Z step of 1.
        /// </summary>
        int magnification = 10;
        /// <summary>
        /// Left at the enum's default value unless set.
        /// </summary>
        ImmersionType immersion;
        double mediumRefractiveIndex = 1.33;
        double cameraPixelSize = 6.5;
        int binning = 1;
        decimal zStepRange = 1;

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        int imageOffsetValue;

        /// <summary>
        /// One second: hours 0, minutes 0, seconds 1.
        /// </summary>
        TimeSpan tStepRange = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Each instance owns its own nested parameter objects, and the ImageInfoParameter starts
        /// with every axis count at 1.
        /// </summary>
        ImageInfoParameter imageInfoParameter = new ImageInfoParameter();
        TileInfoParameter tileInfoParameter = new TileInfoParameter();

        /// <summary>
        /// MicroPlate(0), Microwell Plateの7項目をtupleへ格納
        /// </summary>
        Tuple<String, String, int, int, int, double?, double?> sampleContainerInfo = new Tuple<string, string, int, int, int, double?, double?>("Microplate", "24Wells", 0, 0, 0, null, null);
        /// <summary>
        /// Name and manufacturer start as empty strings, not null.
        /// </summary>
        String sampleContainerName = "";
        String sampleContainerManufacturer = "";
        /// <summary>
        /// Starts empty; the keys are chosen by the caller and nothing here checks them against the
        /// colour or light-source entries.
        /// </summary>
        Dictionary<int, OpticalMethodType> methodTypeParameter = new Dictionary<int, OpticalMethodType>();

        /// <summary>
        /// Lightsourceの色の定義
        /// </summary>
        Dictionary<int, System.Windows.Media.Color> colorParameter = new Dictionary<int, System.Windows.Media.Color>();

        /// <summary>
        /// Starts empty and is filled in place through EmissionFilterParameter.
        /// </summary>
        List<EmissionFilter> emissionFilterParameter = new List<EmissionFilter>();

        /// <summary>
        /// Lightsourceセクション
        /// </summary>
        List<LightSource> lightSourceParameter = new List<LightSource>();

        /// <summary>
        /// The property LightSourceParameter returns the List&lt;LightSource&gt; above, while this
        /// list of LightSourceParameter objects is exposed as LightSourceParameterInfo.
        /// </summary>
        List<LightSourceParameter> lightSourceParameterInfo = new List<LightSourceParameter>();
        
        public int Magnification
        {
            get { return magnification; }
            set { magnification = value; }
        }

        public ImmersionType Immersion
        {
            get { return immersion; }
            set { immersion = value; }
        }

        public double MediumRefractiveIndex
        {
            get { return mediumRefractiveIndex; }
            set { mediumRefractiveIndex = value; }
        }

        public double CameraPixelSize
        {
            get { return cameraPixelSize; }
            set { cameraPixelSize = value; }
        }

        public int Binning
        {
            get { return binning; }
            set { binning = value; }
        }

        public decimal ZStepRange
        {
            get { return zStepRange; }
            set { zStepRange = value; }
        }

        public int ImageOffsetValue
        {
            get { return imageOffsetValue; }
            set { imageOffsetValue = value; }
        }

        public TimeSpan TStepRange
        {
            get { return tStepRange; }
            set { tStepRange = value; }
        }

        public ImageInfoParameter ImageInfoParameter
        {
            get { return imageInfoParameter; }
            set { imageInfoParameter = value; }
        }

        public TileInfoParameter TileInfoParameter
        {
            get { return tileInfoParameter; }
            set { tileInfoParameter = value; }
        }

        public Tuple<String, String, int, int, int, double?, double?> SampleContainerInfo
        {
            get { return sampleContainerInfo; }
            set { sampleContainerInfo = value; }
        }

        public String SampleContainerName
        {
            get { return sampleContainerName; }
            set { sampleContainerName = value; }
        }

        public String SampleContainerManufacturer
        {
            get { return sampleContainerManufacturer; }
            set { sampleContainerManufacturer = value; }
        }

        public Dictionary<int, OpticalMethodType> MethodTypeParameter
        {
            get { return methodTypeParameter; }
            set { methodTypeParameter = value; }
        }

        public Dictionary<int, System.Windows.Media.Color> ColorParameter
        {
            get { return colorParameter; }
            set { colorParameter = value; }
        }

        public List<EmissionFilter> EmissionFilterParameter
        {
            get { return emissionFilterParameter; }
            set { emissionFilterParameter = value; }
        }

        public List<LightSource> LightSourceParameter
        {
            get { return lightSourceParameter; }
            set { lightSourceParameter = value; }
        }

        public List<LightSourceParameter> LightSourceParameterInfo
        {
            get { return lightSourceParameterInfo; }
            set { lightSourceParameterInfo = value; }
        }

    }
}
