/*
 * Corrects camera frames in three steps: it subtracts a dark frame, divides by a per-pixel shading
 * ratio, and can warp the result with per-camera affine matrices. Calibration file paths are built
 * from the channel, the camera key and the lens, and point into a work directory. Loaded data is
 * kept in dictionaries: dark and shading images are keyed by file path, binning, width and height,
 * and affine matrices by method, lens, filter wheel slot and binning. CalcFlatField only reads
 * these caches, so they must be filled first, as UpdateFrame does, or it throws. Static helpers
 * also mask bright pixels, average intensities and copy or reshape image data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using System.IO;
using System.Reflection;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Text;
using Correction;
using ML = Welbetor.LS.ICM.LocalizeResource.Properties.Resources;
using System.Threading.Tasks;
using Welbetor.LS.ICM.FrameWorkService;
using System.Windows.Media.Imaging;
using DarkOffsetType = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems.DarkOffsetType;
using ECameraGainType = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraParameter.ECameraGainType;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// シェーディング補正、歪曲収差補正を行うクラスです。
    /// </summary>
    public class FlatFieldCorrection
    {
        /// <summary>
        /// Every Create*FileInfo method except the camera calibration one joins its file name to
        /// this folder. UpdateFrame resets it to the default on each call.
        /// </summary>
        private DirectoryInfo workDir;                      // 各ファイルを探すディレクトリ
        /// <summary>
        /// Stays null when AppModel.CurrentInstance or its SettingProvider is null.
        /// ImageCorrectionSetting then falls back to generated defaults and IsAddingDarkValue only
        /// sees the default flag.
        /// </summary>
        private SettingProvider settingProvider;

        // <カメラポジション, 切り替え画像のシフト量>
        private Dictionary<int, Tuple<int,int>> imageShift = new Dictionary<int, Tuple<int,int>>();

        /// <summary>
        /// One converter shared by every CalcFlatField call. It warps the dark- and
        /// shading-corrected pixels into the caller's image buffer.
        /// </summary>
        private ImageAffineConvertor affineConvertor = new ImageAffineConvertor();

        private object _lockDarkImage = new object();
        private object _lockLightImage = new object();
        private object _lockLoadGeometryFileMatrix = new object();
        private object _lockAffineMatrix = new object();

        /// <summary>
        /// Key is (full dark file path, binning, width, height). SetDarkImage takes width and
        /// height from the loaded image, while GetDarkImage and CalcFlatField look up with a
        /// computed or source size, so a hit needs both sizes to agree.
        /// </summary>
        private Dictionary<Tuple<string, int, int, int>, YCVImage> _darkImageCache = new Dictionary<Tuple<string, int, int, int>, YCVImage>();
        /// <summary>
        /// Same key shape as the dark cache, but the value is a CorrectionModel, which holds the
        /// per-pixel shading ratios built from the SC_ image.
        /// </summary>
        private Dictionary<Tuple<string, int, int, int>, CorrectionModel> _lightImageCache = new Dictionary<Tuple<string, int, int, int>, CorrectionModel>();
        /// <summary>
        /// Key is (method, lens product name, filter wheel index, filter wheel position, binning).
        /// A null wheel index or position is stored as 0, so a missing value and slot 0 share one
        /// entry.
        /// </summary>
        private Dictionary<Tuple<MethodType, string, int, int, int>, AffineMatrixParameter> affineMatrixParameterCache = new Dictionary<Tuple<MethodType, string, int, int, int>, AffineMatrixParameter>();

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public FlatFieldCorrection()
        {
            // Goes through the property setter, so the calibration folder is created here if it
            // does not exist yet; defaultWorkDir is already set because field initializers run
            // before the constructor body.
            WorkDirectory = defaultWorkDir;
            // With no running AppModel or equipment list, the argument is null and every real
            // camera gets a zero shift.
            InitializeImageShift(AppModel.CurrentInstance?.EquipmentProvider?.CameraCalibrationList);
            settingProvider = AppModel.CurrentInstance?.SettingProvider;
        }
        
        /// <summary>
        /// 各ファイルを探すディレクトリを指定します。
        /// </summary>
        public DirectoryInfo WorkDirectory 
        { 
            get 
            {
                return workDir;
            } 
            set
            {
                // A null value throws NullReferenceException on the Exists check below.
                workDir = value;
                if (!workDir.Exists)
                {
                    workDir.Create();
                }
            }
        }

        /// <summary>
        /// Resolved once per instance at construction; later changes to the calibration folder
        /// location are not picked up by this field.
        /// </summary>
        private DirectoryInfo defaultWorkDir = new DirectoryInfo(FolderUtil.GetCalibrationFolder());

        /// <summary>
        /// 各ファイルを探すディレクトリをDefault設定(\Calibration)を取得します。
        /// </summary>
        public DirectoryInfo DefaultWorkDirectory 
        { 
            get 
            {
                return defaultWorkDir;
            }
        }

        internal static string CameraCalibrationParameterPath
        {
            get
            {
                // Built from the calibration folder directly, so it ignores any WorkDirectory
                // assigned to the instance.
                return Path.Combine(FolderUtil.GetCalibrationFolder(), "CameraCalibrationList.xml");
            }
        }

        private SettingProvider SettingProvider
        {
            get
            {
                return settingProvider;
            }
        }

        /// <summary>
        /// 画像補正設定項目を取得します。
        /// </summary>
        public ImageCorrectionSetting ImageCorrectionSetting
        {
            get
            {
                // Each call without a provider returns a newly generated default, so edits to the
                // returned object are not kept.
                if (settingProvider == null)
                {
                    return ImageCorrectionSetting.GenDefault();
                }
                else
                {
                    return SettingProvider.System.AcquisitionParameter.ImageCorrectionSetting;
                }
            }
        }

        /// <summary>
        /// キャリブレーション状態を取得します。
        /// </summary>
        public bool IsAddingDarkValue
        {
            get
            {
                // When true, CalcFlatField adds the dark image mean back after subtraction, so
                // corrected pixels keep the dark offset instead of dropping toward zero.
                return SettingProvider?.StitchParameter?.IsRunCalibration == true ||
                       ImageCorrectionSetting.IsAddingDarkValue == true;
            }
        }

        /// <summary>
        /// Holds the parsed geometry file once GetAffineMatrixParameter has loaded it. ResetCache
        /// sets it back to null, which makes the next affine request read the file again.
        /// </summary>
        public GeometryParameter GeometryParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// 補正機能が有効かを取得します。
        /// </summary>
        /// <param name="fSetting">複数枚ステッチ取込の補正設定。</param>
        /// <param name="iSetting">方法毎の補正設定。</param>
        /// <returns>補正機能が有効なら、true。</returns>
        public static bool CorrctionCanExecute(FlatFieldCorrectSetting fSetting, ImageCorrectionMethodSetting iSetting)
        {
            // True when shading or geometric correction would run for this pair of settings.
            return FlatFieldCorrctionCanExecute(fSetting, iSetting) ||
                   GeometricCorrctionCanExecute(fSetting, iSetting);
        }

        /// <summary>
        /// シェーディング補正の機能が有効かを取得します。
        /// </summary>
        /// <param name="fSetting">複数枚ステッチ取込の補正設定。</param>
        /// <param name="iSetting">方法毎の補正設定。</param>
        /// <returns>補正機能が有効なら、true。</returns>
        public static bool FlatFieldCorrctionCanExecute(FlatFieldCorrectSetting fSetting, ImageCorrectionMethodSetting iSetting)
        {
            // Shading needs both the global correction switch and the per-method shading flag.
            return fSetting.DoCorrection &&
                   iSetting.IsEnableShading;
        }

        /// <summary>
        /// 歪曲収差補正の機能が有効かを取得します。
        /// </summary>
        /// <param name="fSetting">複数枚ステッチ取込の補正設定。</param>
        /// <param name="iSetting">方法毎の補正設定。</param>
        /// <returns>補正機能が有効なら、true。</returns>
        public static bool GeometricCorrctionCanExecute(FlatFieldCorrectSetting fSetting, ImageCorrectionMethodSetting iSetting)
        {
            // Geometric correction needs three switches: global correction, the geometric option
            // and the per-method chromatic aberration flag.
            return fSetting.DoCorrection &&
                   fSetting.DoGeometricCorrection &&
                   iSetting.IsEnableChromaticAberration;
        }

        #region ファイル情報の生成

        /// <summary>
        /// MIP画像ファイルパスを生成します。
        /// </summary>
        /// <param name="ch">画像ファイル生成対象のチャンネル。</param>
        /// <param name="lens">画像ファイル生成対象の対物レンズ。</param>
        /// <returns>画像ファイルパス。</returns>
        public FileInfo CreateMipImageFileInfo(Channel ch, ObjectiveLens lens)
        {
            // Example: light source "LED1", camera key "p,x,ModelA,123" and lens "10x" give
            // "MIP_LED1 ModelA_10x.tif". Only the camera model is used, so every unit of one model
            // shares the file.
            string filename = "MIP_" + GetLightSourceName(ch) + " " +
                                       GetCameraNameWithoutSerialNum(ch.CameraSetting.Key) + "_" +
                                       GetLensName(lens) + ".tif";
            // ValidFileName turns path separators and other invalid characters into spaces, so a
            // name such as "a/b" cannot escape the work directory.
            return new FileInfo(Path.Combine(workDir.FullName, ValidFileName(filename)));
        }

        /// <summary>
        /// シェーディング補正画像ファイルパスを生成します。
        /// </summary>
        /// <param name="ch">画像ファイル生成対象のチャンネル。</param>
        /// <param name="lens">画像ファイル生成対象の対物レンズ。</param>
        /// <returns>画像ファイルパス。</returns>
        public FileInfo CreateLightImageFileInfo(Channel ch, ObjectiveLens lens)
        {
            // Same pattern as the MIP name with an SC_ prefix. GetLightImage loads this file and
            // CalcFlatField rebuilds the path to form its cache key, so both must keep producing
            // the same string.
            string filename = "SC_" + GetLightSourceName(ch) + " " +
                                       GetCameraNameWithoutSerialNum(ch.CameraSetting.Key) + "_" +
                                       GetLensName(lens) + ".tif";
            return new FileInfo(Path.Combine(workDir.FullName, ValidFileName(filename)));
        }

        /// <summary>
        /// ダーク画像ファイルパスを生成します。
        /// </summary>
        /// <param name="ch">画像ファイル生成対象のチャンネル。</param>
        /// <returns>画像ファイルパス。</returns>
        public FileInfo CreateDarkImageFileInfo(Channel ch)
        {
            // The binning suffix is added only for software pixel summation. For that type the
            // stored dark frame is loaded at scale 1 and must already be at binned size, so each
            // binning needs its own file.
            string bin = "";
            if (ch.CameraSetting.Camera.DarkOffsetType == DarkOffsetType.SoftwarePixelSummation) { bin = "_Bin" + ch.CameraSetting.Binning.ToString(); };
            // Unlike the SC_ and MIP_ names, this one uses the full camera name including the
            // serial field, so dark frames belong to one physical camera, exposure and gain.
            string filename = "DC_" + GetCameraName(ch.CameraSetting.Key) + bin + "_Exp " + ch.LightSource.Exposure.ToString() + "ms_Gain " + ch.CameraSetting.Gain.ToString() + ".tif";
            return new FileInfo(Path.Combine(workDir.FullName, ValidFileName(filename)));
        }

        /// <summary>
        /// ダーク画像ファイル名を取得します。
        /// </summary>
        /// <param name="ch">画像ファイル生成対象のチャンネル。</param>
        /// <returns>ダーク画像ファイル名。</returns>
        public string GetDarkImageFileName(Channel ch)
        {
            // Works on a clone so the caller's channel keeps its own exposure and gain. The
            // adjustments copy those in GetDarkImage exactly, so the returned path matches the
            // dark cache keys.
            Channel dch = (Channel)ch.Clone();
            // Dark frames are named by the camera's fixed dark acquisition exposure, not by the
            // channel's imaging exposure.
            dch.LightSource.Exposure = dch.CameraSetting.Camera.IProperty.ExposureTimeForDarkFrameAcquisition_ms;
            if (dch.CameraSetting.Gain.Type == ECameraGainType.Percent)
            {
                // A percent gain is snapped onto the camera's list of dark gains, so nearby
                // imaging gains share one dark file.
                dch.CameraSetting.Gain.Value = GetHalfAdjustedGain(dch);
            }
            return CreateDarkImageFileInfo(dch).FullName;
        }

        /// <summary>
        /// シェーディング補正画像ファイル名を取得します。
        /// </summary>
        /// <param name="ch">画像ファイル生成対象のチャンネル。</param>
        /// <param name="lens">画像ファイル生成対象の対物レンズ。</param>
        /// <returns>シェーディング補正画像ファイル名。</returns>
        public string GetLightImageFileName(Channel ch, ObjectiveLens lens)
        {
            return CreateLightImageFileInfo(ch, lens).FullName;
        }

        /// <summary>
        /// 輝度段差パラメータファイルパスを生成します。
        /// </summary>
        /// <returns>ファイルパス。</returns>
        public FileInfo CreateCameraCalibrationFileInfo()
        {
            // Returns the same fixed path whatever WorkDirectory currently points to.
            return new FileInfo(CameraCalibrationParameterPath);
        }

        /// <summary>
        /// 歪曲収差パラメータファイルパスを生成します。
        /// </summary>
        /// <returns>ファイルパス。</returns>
        public FileInfo CreateGeometryParameterFileInfo()
        {
            // Unlike the other paths, this name comes straight from GeometryParameter.File_Name
            // and is not passed through ValidFileName.
            string fileName = GeometryParameter.File_Name;
            return new FileInfo(Path.Combine(workDir.FullName, fileName));
        }

        #endregion

        /// <summary>
        /// 補正データのキャッシュを削除します。
        /// </summary>
        public void ResetCache()
        {
            // Clears every cache, so the next UpdateFrame reloads all files from disk. The
            // per-camera image shifts are not rebuilt here.
            _darkImageCache.Clear();
            _lightImageCache.Clear();
            GeometryParameter = null;
            affineMatrixParameterCache.Clear();
        }

        /// <summary>
        /// ダーク画像の変換スケールを取得します。
        /// </summary>
        /// <param name="ch">変換スケールの計算対象のチャンネル。</param>
        /// <returns>スケール値。</returns>
        public static double GetDarkImageScale(Channel ch)
        {
            // Only an AcquiredType dark frame is downscaled: with binning 2 the scale is 0.5, so a
            // full-sensor dark image shrinks to the binned frame size. Every other type loads at
            // scale 1.
            double scale = 1;
            if (ch.CameraSetting.Camera.DarkOffsetType == DarkOffsetType.AcquiredType)
            {
                scale = 1d / ch.CameraSetting.Binning;
            }
            return scale;
        }

        #region 名称関係

        /// <summary>
        /// Throws NullReferenceException if the lens has no product information.
        /// </summary>
        internal static string GetLensName(ObjectiveLens lens)
        {
            return lens.ProductInformation.Name;
        }

        internal static string GetLightSourceName(Channel ch)
        {
            return ch.LightSource.Name;
        }

        internal static string GetEmissionName(Channel ch)
        {
            return ch.Emission.Name;
        }

        /// <summary>
        /// Reads the fifth character of the first comma field as the port digit, but only when that
        /// field is exactly five characters long. For example "Port3,..." gives 3; a field of
        /// another length or a non-digit gives 0.
        /// </summary>
        internal static int GetCameraPortNum(string key)
        {
            var tmp = key.Split(',');
            if (tmp.Length >= 1)
            {
                string firstField = tmp[0];
                string portDigit = "";
                if (firstField.Length == 5)
                {
                    portDigit = firstField.Substring(4, 1);
                }
                int ret;
                int.TryParse(portDigit, out ret);
                return ret;
            }
            return 0;
        }

        internal static string GetCameraName(string key)
        {
            // Needs at least four comma fields and joins the third and fourth with a space. For
            // example "a,b,ModelA,123" gives "ModelA 123". Fewer fields give an empty string,
            // which leaves a bare prefix in the file names.
            var tmp = key.Split(',');
            if (tmp.Length > 3)
            {
                return ValidFileName(tmp[2]) + " " + ValidFileName(tmp[3]);
            }
            return "";
        }

        internal static string GetCameraNameWithoutSerialNum(string key)
        {
            // Keeps the text before the first space. A model name that contains a space, or an
            // invalid character turned into one, is cut to its first word. An empty camera name
            // splits to a single element and returns "".
            var tmp = GetCameraName(key).Split(' ');
            if (tmp.Length > 1)
            {
                return tmp[0];
            }
            return "";
        }

        /// <summary>
        /// Swaps each invalid file name character for a space one by one, so the length never
        /// changes and only the characters themselves are replaced.
        /// </summary>
        public static string ValidFileName(string s)
        {
            var tmp = s;
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                tmp = tmp.Replace(c, ' ');
            }
            return tmp;
        }

        #endregion

        /// <summary>
        /// 画像補正パラメータの読み込み
        /// </summary>
        /// <param name="cameraCalibration">輝度段差パラメータ情報。</param>
        private void InitializeImageShift(CameraCalibrationList cameraCalibration)
        {
            // Clearing first lets this method run again without duplicate-key errors. Two
            // calibration entries with the same Position still make Add throw ArgumentException.
            imageShift.Clear();
            if (cameraCalibration == null || cameraCalibration.Count == 0)
            {
                // Fallback positions are numbered from 1 to the real camera count, each with a
                // shift of (0, 0).
                int numCam = CameraAssignManager.Current.GetRealCameraList().Count;
                for (int i = 0; i < numCam; i++)
                {
                    imageShift.Add(i + 1, new Tuple<int, int>(0, 0));
                }
            }
            else
            {
                foreach (var cc in cameraCalibration)
                {
                    // Each calibration entry's Position becomes the key that GetImageShiftX and
                    // GetImageShiftY look up.
                    imageShift.Add(cc.Position, new Tuple<int, int>(cc.ImageShiftX, cc.ImageShiftY));
                }
            }
        }

        /// <summary>
        /// キャリブレーションで取得した輝度段差パラメータのX方向シフト量を取得する。
        /// </summary>
        /// <param name="position">カメラポジション。</param>
        /// <returns>取得できなかった場合は０</returns>
        public int GetImageShiftX(int position)
        {
            // An unknown position yields 0. This method and GetImageShiftY are passed as delegates
            // to GetAffineMatrix, so they supply each camera's offset while the matrices are
            // built.
            int x = 0;
            Tuple<int, int> tmp;
            if (imageShift.TryGetValue(position, out tmp))
            {
                x = tmp.Item1;
            }
            return x;
        }

        /// <summary>
        /// キャリブレーションで取得した輝度段差パラメータのY方向シフト量を取得する。
        /// </summary>
        /// <param name="position">カメラポジション。</param>
        /// <returns>取得できなかった場合は０</returns>
        public int GetImageShiftY(int position)
        {
            int y = 0;
            Tuple<int, int> tmp;
            if (imageShift.TryGetValue(position, out tmp))
            {
                y = tmp.Item2;
            }
            return y;
        }

        /// <summary>
        /// 補正に使うデータの再取得
        /// 画像の補正はGetFlatFieldCorrentionImage, GetDarkCorrentionImageで行う。
        /// </summary>
        /// <param name="ch">チャンネル情報。</param>
        /// <param name="lens">対物レンズ情報。</param>
        /// <param name="flatFieldSetting">フレームを補正するパラメータＩ３．２検査仕様整理対応。</param>
        /// <param name="useCrop">CropCentering使うならtrue。</param>
        public void UpdateFrame(Channel ch, ObjectiveLens lens, FlatFieldCorrectSetting flatFieldSetting, bool useCrop = false)
        {
            // Sets the field directly, which skips the setter's directory creation and overrides
            // any WorkDirectory the caller assigned earlier.
            workDir = DefaultWorkDirectory;
            var iSetting = ImageCorrectionSetting.GetImageCorrectionMethodSetting(ch.Method);
            // Runs whatever the correction flags say. A missing dark file does not throw here and
            // leaves nothing cached, so CalcFlatField's later dark lookup throws
            // KeyNotFoundException.
            UpdateDarkFrame(ch, useCrop);

            if (FlatFieldCorrctionCanExecute(flatFieldSetting, iSetting))
            {
                // Called only to fill the shading cache; the returned model is not used here.
                GetLightImage(ch, lens, useCrop);
            }

            if (GeometricCorrctionCanExecute(flatFieldSetting, iSetting))
            {
                // Called only to fill the affine cache. A null result caches nothing, and
                // CalcFlatField then throws its geometry message.
                GetAffineMatrixParameter(ch, lens, flatFieldSetting);
            }
        }

        /// <summary>
        /// ダークフレームの更新
        /// </summary>
        /// <param name="ch">チャンネル情報</param>
        /// <param name="useCrop">CropCentering使うならtrue。</param>
        public void UpdateDarkFrame(Channel ch, bool useCrop)
        {
            GetDarkImage(ch, false, useCrop);
        }

        /// <summary>
        /// チャンネル情報を文字列の連結で作成する。
        /// </summary>
        /// <param name="ch">情報を得たいチャンネル情報</param>
        /// <returns>"番号　光源名 蛍光フィルター名"</returns>
        private string GetChannelInfo(Channel ch)
        {
            // Builds, for example, the label text followed by "3 LED1 GFP" for channel 3. It is
            // used only in CalcFlatField's missing-geometry message.
            StringBuilder sb = new StringBuilder();

            string str = ML.FlatFieldCorrection_Number + ch.Number.ToString();
            sb.Append(str);
            sb.Append(" ");
            sb.Append(ch.LightSource.Name);

            sb.Append(" ");
            sb.Append(ch.Emission.Name);

            return sb.ToString();
        }

        /// <summary>
        /// シェーディング補正の補正データを取得する。
        /// </summary>
        /// <param name="ch">「画像を取得するチャンネル」のため、補正対象のチャンネルではない事に注意。</param>
        /// <param name="lens">レンズ情報。</param>
        /// <param name="useCrop">CropCentering使うならtrue。</param>
        /// <returns>シェーディング補正の補正データ。</returns>
        public CorrectionModel GetLightImage(Channel ch, ObjectiveLens lens, bool useCrop = false)
        {
            FileInfo fInfo = CreateLightImageFileInfo(ch, lens);
            ImageDescription desc = new ImageDescription();
            // Merge fills desc from the channel, which tells whether an ROI is enabled and gives
            // its size.
            StitchHelper sth = new StitchHelper { Stitcher = new Stitcher() };
            sth.Merge(desc, ch, false);
            string lightImageName = fInfo.FullName;
            int binningNumber = ch.CameraSetting.Binning;
            int width;
            int height;
            Func<YCVImage, Channel, bool, bool, YCVImage> postReloadFunc;

            // With an ROI and useCrop, the expected size is the ROI and the loaded image is
            // cropped by CreateStitchedImage. Otherwise the size is sensor size over binning, for
            // example 2048 x 2048 at binning 2 gives 1024 x 1024, and the image is passed through
            // unchanged.
            if (desc.IsRoiEnabled && useCrop)
            {
                width = desc.RoiRectWidth;
                height = desc.RoiRectHeight;
                postReloadFunc = sth.CreateStitchedImage;
            }
            else
            {
                width = ch.CameraSetting.Camera.SensorHorizontalPixels / binningNumber;
                height = ch.CameraSetting.Camera.SensorVerticalPixels / binningNumber;
                postReloadFunc = (image, _discard1, _discard2, _discard3) => image;
            }
            // SetLightImage builds its key from the loaded image's real width and height, so this
            // lookup hits only when the image has the size computed above.
            var key = new Tuple<string, int, int, int>(lightImageName, binningNumber, width, height);
            if (HasLightImageCache(key))
            {
                return GetLightImageCache(key);
            }

            if (fInfo.Exists == false)
            {
                // Raises FlatFieldCalibrationFileNotFound with the full path, which the caller can
                // show.
                ThrowFileNotFoundError(fInfo);
            }
            // Loads at scale 1/binning, crops if needed, and builds a CorrectionModel, which
            // computes the per-pixel shading ratios straight away.
            CorrectionModel lightImageModel = new CorrectionModel(postReloadFunc.Invoke(LoadFromTiffFileScaled(fInfo, ch), ch, false, false));
            SetLightImage(lightImageName, binningNumber, lightImageModel);
            return lightImageModel;
        }

        private static void ThrowFileNotFoundError(FileInfo fInfo)
        {
            // GetCurrentMethod here names ThrowFileNotFoundError itself, so the message shows that
            // name, not the caller's.
            var methodName = MethodBase.GetCurrentMethod().Name;
            var clientEx = new FileNotFoundException(string.Format(ML.COMMON_ERR_DoesNotExist, methodName, fInfo.FullName));
            var ex = new RiseErrorException(AlarmDefines.FlatFieldCalibrationFileNotFound, "", clientEx);
            ex.MsgArgs = new[] { fInfo.FullName };
            throw ex;
        }

        private void SetLightImage(string fileName, int binningNumber, CorrectionModel lightImageModel)
        {
            if (lightImageModel.Data == null) return;
            // The lock and ContainsKey check mean that when two threads load the same file, the
            // first model stored is the one kept.
            lock (_lockLightImage)
            {
                var key = new Tuple<string, int, int, int>(fileName, binningNumber, lightImageModel.Data.Width, lightImageModel.Data.Height);
                if (_lightImageCache.ContainsKey(key) == false)
                {
                    _lightImageCache.Add(key, lightImageModel);
                }
            }
        }

        /// <summary>
        /// シェーディング補正する為の補正データのキャッシュから、シェーディング補正の補正データを取得する。
        /// </summary>
        /// <param name="key">std::tuple {シェーディング補正の補正データのファイル名、ビニング倍数、幅、高さ}。 </param>
        /// <returns>シェーディング補正の補正データのキャッシュ。</returns>
        public CorrectionModel GetLightImageCache(Tuple<string, int, int, int> key)
        {
            // Uses the dictionary indexer, so a missing key throws KeyNotFoundException; callers
            // check HasLightImageCache first.
            return _lightImageCache[key];
        }

        /// <summary>
        /// shading 補正する為の補正データのキャッシュの有無。
        /// </summary>
        /// <param name="key">std::tuple {shadingデータのファイル名、ビニング倍数、幅、高さ}。 </param>
        public bool HasLightImageCache(Tuple<string, int, int, int> key)
        {
            return _lightImageCache.ContainsKey(key);
        }

        /// <summary>
        /// 取込時取得ダーク画像データを取得する。
        /// </summary>
        /// <param name="ch">チャンネル情報。</param>
        /// <param name="isThrowingFileNotFoundException">未取得時に例外スローするならtrue。</param>
        /// <param name="useCrop">CropCentering使うならtrue。</param>
        /// <returns>取込時取得ダーク画像データ</returns>
        public YCVImage GetDarkImage(Channel ch, bool isThrowingFileNotFoundException = true, bool useCrop = false)
        {
            // Clones the channel and applies the dark exposure and snapped gain, matching
            // GetDarkImageFileName, so the file path and cache key agree with what CalcFlatField
            // looks up.
            Channel darkCh = (Channel)ch.Clone();
            darkCh.LightSource.Exposure = darkCh.CameraSetting.Camera.IProperty.ExposureTimeForDarkFrameAcquisition_ms;

            if (darkCh.CameraSetting.Gain.Type == ECameraGainType.Percent)
            {
                darkCh.CameraSetting.Gain.Value = GetHalfAdjustedGain(darkCh);
            }
            FileInfo fInfo = CreateDarkImageFileInfo(darkCh);
            ImageDescription desc = new ImageDescription();
            StitchHelper sth = new StitchHelper { Stitcher = new Stitcher() };
            sth.Merge(desc, darkCh, false);

            string darkImageName = fInfo.FullName;
            // Binning is read from the original channel; the clone only differs in exposure and
            // gain, so the value is the same.
            int binningNumber = ch.CameraSetting.Binning;
            int width;
            int height;
            // The same flag sets the expected cache size and tells LoadDarkImage whether to crop.
            bool doCrop = desc.IsRoiEnabled && useCrop;

            if (doCrop)
            {
                width = desc.RoiRectWidth;
                height = desc.RoiRectHeight;
            }
            else
            {
                width = ch.CameraSetting.Camera.SensorHorizontalPixels / binningNumber;
                height = ch.CameraSetting.Camera.SensorVerticalPixels / binningNumber;
            }
            var key = new Tuple<string, int, int, int>(darkImageName, binningNumber, width, height);
            if (HasDarkImageCache(key))
            {
                return GetDarkImageCache(key);
            }

            // Can return null when the file is missing and throwing is off. SetDarkImage ignores
            // null, so a later call checks the disk again.
            var darkImage = LoadDarkImage(darkCh, fInfo, doCrop, sth, isThrowingFileNotFoundException);
            SetDarkImage(darkImageName, binningNumber, darkImage);
            return darkImage;
        }

        private void SetDarkImage(string darkImageName, int binningNumber, YCVImage darkImage)
        {
            // Nothing is cached for a missing dark frame.
            if (darkImage == null) return;
            var key = new Tuple<string, int, int, int>(darkImageName, binningNumber, darkImage.Width, darkImage.Height);
            lock (_lockDarkImage)
            {
                if (HasDarkImageCache(key) == false)
                {
                    _darkImageCache.Add(key, darkImage);
                }
            }
        }

        /// <summary>
        /// ダーク画像のキャッシュからダーク画像データを取得する。
        /// </summary>
        /// <param name="key">std::tuple {ダーク画像ファイル名、ビニング倍数、幅、高さ}。 </param>
        /// <returns>ダーク画像データ。</returns>
        public YCVImage GetDarkImageCache(Tuple<string, int, int, int> key)
        {
            // Indexer lookup; an absent key throws KeyNotFoundException.
            return _darkImageCache[key];
        }

        /// <summary>
        /// ダーク画像のキャッシュの有無。
        /// </summary>
        /// <param name="key">std::tuple {ダーク画像ファイル名、ビニング倍数、幅、高さ}。 </param>
        /// <returns>ダーク画像キャッシュのヒット結果。</returns>
        public bool HasDarkImageCache(Tuple<string, int, int, int> key)
        {
            return _darkImageCache.ContainsKey(key);
        }

        /// <summary>
        /// ダークフレームを取得して適用するための処理
        /// </summary>
        /// <param name="fileInfo">ダークフレームが保存されている場所</param>
        /// <param name="doCropOK">クロップ作業をするならtrue</param>
        /// <param name="sth">クロップ作業に使用するクラス</param>
        private YCVImage LoadDarkImage(Channel srcCh, FileInfo fileInfo, bool doCropOK, StitchHelper sth, bool isThrowingFileNotFoundException)
        {
            // A missing file either throws DarkFrameImageFileNotFound or returns null, depending
            // on the caller's flag; UpdateDarkFrame picks null.
            if (fileInfo.Exists == false)
            {
                if (isThrowingFileNotFoundException)
                {
                    var methodName = MethodBase.GetCurrentMethod().Name;
                    var clientEx = new FileNotFoundException(string.Format(ML.COMMON_ERR_DoesNotExist, methodName, fileInfo.FullName));
                    var ex = new RiseErrorException(AlarmDefines.DarkFrameImageFileNotFound, "", clientEx);
                    ex.MsgArgs = new[] { fileInfo.FullName };
                    throw ex;
                }
                else
                {
                    return null;
                }
            }

            // Dark frames use GetDarkImageScale rather than 1/binning. The size check in the
            // loader still expects sensor pixels / binning², so an unscaled file must already hold
            // binned data.
            double scale = GetDarkImageScale(srcCh);
            var image = LoadFromTiffFileScaled(fileInfo, srcCh, scale);

            if (doCropOK)
            {
                // Crops to the ROI the same way GetLightImage does, so dark and shading data line
                // up pixel for pixel.
                image = sth.CreateStitchedImage(image, srcCh, false, false);
            }

            return image;
        }

        private YCVImage LoadFromTiffFileScaled(FileInfo fInfo, Channel ch)
        {
            // Shading images are always downscaled by the binning, for example by 0.25 at binning
            // 4.
            int binningNumber = ch.CameraSetting.Binning;
            return LoadFromTiffFileScaled(fInfo, ch, 1d / binningNumber);
        }

        private YCVImage LoadFromTiffFileScaled(FileInfo fInfo, Channel ch, double scale)
        {
            // The retry loads the file once more, and a file that still fails then raises an
            // error.
            return LoadFromTiffFileScaled(fInfo, ch, scale, (f, c, s) => LoadFromTiffFileScaled(f, c, s, ThrowReloadFailed));
        }

        /// <summary>
        /// Ends the retry chain. Once the fallback has run once, a second format or XML failure
        /// arrives here and surfaces as FileFormatException with the file path.
        /// </summary>
        private static YCVImage ThrowReloadFailed(FileInfo fInfo, Channel ch, double scale)
        {
            throw new FileFormatException(fInfo.FullName);
        }

        private YCVImage LoadFromTiffFileScaled(FileInfo fInfo, Channel ch, double scale, Func<FileInfo, Channel, double, YCVImage> reloadFuncAtError)
        {
            // Runs only after a parse failure. It re-reads the file with the standard TIFF loader,
            // tags it with the channel, saves it through ImageDatabase with the detected
            // compression, forces a garbage collection, and then calls the fallback to try the
            // scaled load again.
            Func<YCVImage> reloadTryRules = () =>
            {
                TiffCompressOption comp;
                var img = YCVImageLoader.LoadFromStandardTiffFile(fInfo, out comp);
                img.Description.Channel = ch;
                ImageDatabase.SaveTiffImage(img, comp);
                GC.Collect();
                return reloadFuncAtError(fInfo, ch, scale);
            };

            try
            {
                // Loads the TIFF scaled by the given factor, averaging pixels when shrinking.
                YCVImage img = new YCVImageLoader().LoadFromTiffFileScaled(fInfo.FullName, scale, null, YCVImageLoader.BinningMethod.Average);
                int binningNumber = ch.CameraSetting.Binning;
                // 画像のサイズ確認。綺麗に割り切れるか。
                CameraAccessor cam = ch.CameraSetting.Camera;
                // Checks the result holds sensor width × height / binning² values, for example
                // 2048 × 2048 / 4 = 1,048,576 at binning 2. A mismatch throws
                // ArgumentOutOfRangeException, which the catches below do not handle, so there is
                // no retry.
                if (img.data.Length != (cam.SensorHorizontalPixels * cam.SensorVerticalPixels
                                                                   / Math.Pow(binningNumber, 2)))
                {
                    throw new ArgumentOutOfRangeException(GetType() + Environment.NewLine +
                                                          fInfo.FullName + Environment.NewLine +
                                                          ML.EXEC_FlatFieldCorrection_YCVLoader_size + Environment.NewLine +
                                                          ML.EXEC_FlatFieldCorrection_YCVLoader_assign);
                }

                // Records where the image came from and its binning in its description, for later
                // use.
                img.Description.FileNameRelativePath = fInfo.Name;
                img.Description.FileNameFullPath = fInfo.FullName;
                img.Description.BinningNumber = binningNumber;
                return img;
            }
            catch (System.Xml.XmlException)
            {
                return reloadTryRules();
            }
            catch (FileFormatException)
            {
                return reloadTryRules();
            }
        }

        /// <summary>
        /// ダーク用ゲインは撮像ゲインから0.5幅で近い値を検索してその値を採用する。
        /// </summary>
        /// <param name="ch">チャンネル情報</param>
        /// <returns>ゲイン</returns>
        private int GetHalfAdjustedGain(Channel ch)
        {
            // Rounds the imaging gain to the nearest multiple of ten and looks for that exact
            // value in the camera's dark gain list. With a list of {0, 50, 100}, a gain of 47
            // becomes 50 and picks 50, while 73 becomes 70, is not found and falls back to the
            // first entry, 0.
            int[] darkGainList = ch.CameraSetting.Camera.IProperty.GainForDarkFrameAcquisition_percent;
            int adjustedGain = (int)ToHalfAdjust((ch.CameraSetting.Gain as GainValueParameter).Value, -1);
            int index = Array.IndexOf(darkGainList, adjustedGain);
            if (index < 0)
            {
                index = 0;
            }
            // An empty dark gain list makes this index throw IndexOutOfRangeException.
            return darkGainList[index];
        }
        /// <summary>
        /// Rounds half away from zero at the decimal place 10^-iDigits: with iDigits -1 the
        /// coefficient is 0.1, so 45 becomes 50 and -45 becomes -50.
        /// </summary>
        private static double ToHalfAdjust(double dValue, int iDigits)
        {
            double dCoef = System.Math.Pow(10, iDigits);
            if (dValue > 0)
                return System.Math.Floor(dValue * dCoef + 0.5) / dCoef;
            else
                return System.Math.Ceiling(dValue * dCoef - 0.5) / dCoef;
        }

        #region 歪曲収差

        private GeometryParameter LoadGeometryParameter()
        {
            // Returns the already loaded geometry without taking the lock. The method does not
            // store its result; GetAffineMatrixParameter assigns it to the property.
            if (GeometryParameter != null) return GeometryParameter;
            lock (_lockLoadGeometryFileMatrix)
            {
                var filePath = CreateGeometryParameterFileInfo().FullName;
                // A missing geometry file raises the same alarm as a missing shading file.
                if (!File.Exists(filePath))
                {
                    var methodName = MethodBase.GetCurrentMethod().Name;
                    var clientEx = new FileNotFoundException(string.Format(ML.COMMON_ERR_DoesNotExist, methodName, filePath));
                    var ex = new RiseErrorException(AlarmDefines.FlatFieldCalibrationFileNotFound, "", clientEx);
                    ex.MsgArgs = new[] { filePath };
                    throw ex;
                }

                try
                {
                    return new GeometryParameter(filePath);
                }
                catch
                {
                    var methodName = MethodBase.GetCurrentMethod().Name;
                    var clientEx = new Exception(string.Format(ML.COMMON_ERR_LoadError, methodName, filePath));
                    var ex = new RiseErrorException(AlarmDefines.FlatFieldCorrection_Aborted, "", clientEx);
                    ex.MsgArgs = new string[] { filePath };
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Indexer lookup; a missing key throws KeyNotFoundException.
        /// </summary>
        public AffineMatrixParameter GetAffineMatrixParameterCache(Tuple<MethodType, string, int, int, int> key)
        {
            return affineMatrixParameterCache[key];
        }

        public bool HasAffineMatrixParameterCache(Tuple<MethodType, string, int, int, int> key)
        {
            return affineMatrixParameterCache.ContainsKey(key);
        }

        /// <summary>
        /// Holds the affine settings for one cache key, the list of matrices built from them, and
        /// the pixel interpolation mode that CalcFlatField passes to the converter.
        /// </summary>
        public class AffineMatrixParameter
        {
            public AffineParameter AffineParameter { get; set; }
            public List<double[,]> AffineMatrix { get; set; }
            public ImageAffineConvertor.PixelInterpolationEnum PixelInterpolation { get; set; }
        }

        public AffineMatrixParameter GetAffineMatrixParameter(Channel ch, ObjectiveLens lens, FlatFieldCorrectSetting flatFieldSetting)
        {
            // CalcFlatField builds this same key from the same channel fields, so the two must
            // change together.
            var key = new Tuple<MethodType, string, int, int, int>(ch.Method,
                                                                   lens.ProductInformation.Name,
                                                                   ch.Emission.FilterWheelIndex ?? 0,
                                                                   ch.Emission.FilterWheelPosition ?? 0,
                                                                   ch.CameraSetting.Binning);
            if (HasAffineMatrixParameterCache(key)) return GetAffineMatrixParameterCache(key);

            // The first miss loads the geometry file into the property, and later misses reuse it
            // until ResetCache.
            GeometryParameter = LoadGeometryParameter();
            // A null result means no affine entry for this channel and lens. Null is then returned
            // and nothing is cached.
            var affineParam = GeometryParameterUtil.GetAffineParameter(GeometryParameter, ch, lens);
            AffineMatrixParameter parameter = null;
            if (affineParam != null)
            {
                // The matrices depend on the geometry data, the binning and the per-position image
                // shifts. Only NearestNeighbor maps to nearest-neighbour interpolation; every
                // other setting uses bilinear.
                parameter = new AffineMatrixParameter()
                {
                    AffineParameter = affineParam,
                    AffineMatrix = GeometryParameterUtil.GetAffineMatrix(GeometryParameter,
                                                                         affineParam,
                                                                         ch.CameraSetting.Binning,
                                                                         GetImageShiftX,
                                                                         GetImageShiftY),
                    PixelInterpolation = (flatFieldSetting.PixelInterpolation == PixelInterpolationType.NearestNeighbor) ? ImageAffineConvertor.PixelInterpolationEnum.NearestNeighbor : ImageAffineConvertor.PixelInterpolationEnum.Bilinear
                };
                SetAffineParameter(key, parameter);
            }
            return parameter;
        }

        private void SetAffineParameter(Tuple<MethodType, string, int, int, int> key,
                                        AffineMatrixParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }

            // First writer wins when two threads build the same key.
            lock (_lockAffineMatrix)
            {
                if (HasAffineMatrixParameterCache(key) == false)
                {
                    affineMatrixParameterCache.Add(key, parameter);
                }
            }

        }
        #endregion

        /// <summary>
        /// 画像の補正を行います。
        /// </summary>
        /// <param name="ch">チャンネル情報。</param>
        /// <param name="lens">対物レンズ情報。</param>
        /// <param name="flatFieldSetting">フレームを補正するパラメータ</param>
        /// <param name="rowData">補正する画像データ。</param>
        /// <returns>補正後の画像データ。</returns>
        public YCVImage GetFlatFieldCorrentionImage(Channel ch, ObjectiveLens lens, FlatFieldCorrectSetting flatFieldSetting, YCVImage rowData)
        {
            // Works out both correction flags from the method settings, runs the correction on
            // rowData in place, and marks on the image which corrections were applied.
            var methodSetting = ImageCorrectionSetting.GetImageCorrectionMethodSetting(ch.Method);
            var flatFieldCorrect = FlatFieldCorrctionCanExecute(flatFieldSetting, methodSetting);
            var geometricCorrection = GeometricCorrctionCanExecute(flatFieldSetting, methodSetting);

            YCVImage img = CalcFlatField(ch, lens, rowData, flatFieldCorrect, geometricCorrection);
            img.Description.IsFlatFieldCorrectedImage = flatFieldCorrect;
            img.Description.IsGeometricCorrectedImage = geometricCorrection;
            return img;
        }

        private YCVImage CalcFlatField(Channel ch, ObjectiveLens lens, YCVImage srcImg, bool doFlatFieldCorrction, bool doGeometricCorrection)
        {
            // The shading key uses the real size of the source image, so a cached shading image
            // only matches frames of its own size.
            var lightImageKey = new Tuple<string, int, int, int>(GetLightImageFileName(ch, lens), ch.CameraSetting.Binning, srcImg.Width, srcImg.Height);
            // A missing shading entry is reported as NullReferenceException carrying a localized
            // message, not as a file error.
            if (doFlatFieldCorrction && (!HasLightImageCache(lightImageKey)))
            {
                throw new NullReferenceException(ML.EXEC_FlatFieldCorrection_GetFlatFieldImage);
            }

            var emissinFilterWheelIndex = ch.Emission.FilterWheelIndex ?? 0;
            var emissinFilterWheelPosition = ch.Emission.FilterWheelPosition ?? 0;
            var affineParamKey = new Tuple<MethodType, string, int, int, int>(ch.Method,
                                                                              lens.ProductInformation.Name,
                                                                              emissinFilterWheelIndex,
                                                                              emissinFilterWheelPosition,
                                                                              ch.CameraSetting.Binning);

            // Geometric correction without a cached affine entry fails the same way, naming the
            // channel in the message.
            if (doGeometricCorrection && (!HasAffineMatrixParameterCache(affineParamKey)))
            {
                var _msg = new StringBuilder();
                _msg.AppendLine(ML.FlatFieldCorrection_CalcFlatFieldMSG1 +
                                @"""" + GetChannelInfo(ch) + @"""");
                _msg.AppendLine(ML.FlatFieldCorrection_CalcFlatFieldMSG2);
                _msg.AppendLine(ML.FlatFieldCorrection_CalcFlatFieldMSG3);
                throw new NullReferenceException(_msg.ToString());
            }

            // Pins the source pixel array so its address stays fixed while raw pointers write into
            // it; the handle is freed only after the warp.
            var handle = GCHandle.Alloc(srcImg.Data, GCHandleType.Pinned);
            IntPtr nativePointer = handle.AddrOfPinnedObject();

            AffineMatrixParameter affineParam = doGeometricCorrection ? GetAffineMatrixParameterCache(affineParamKey) : null;
            // A second buffer is needed only when a warp will really run. Without one, corrected
            // pixels are written straight back over the source pixels, which is safe because each
            // index is read before it is written.
            bool needsTemporaryNativePointer = (doGeometricCorrection && affineParam.AffineParameter.Use);

            // The buffer is two bytes per pixel, one ushort each, and it is freed right after the
            // warp.
            var cachePointerForAffine = needsTemporaryNativePointer ? Marshal.AllocHGlobal(srcImg.data.Length * 2) : nativePointer;
            unsafe
            {
                ushort* cachePointer = (ushort*)cachePointerForAffine.ToPointer();

                // ダーク補正
                var darkImageKey = new Tuple<string, int, int, int>(GetDarkImageFileName(ch), ch.CameraSetting.Binning, srcImg.Width, srcImg.Height);
                // Indexer access: if no dark frame of this name and size is cached,
                // KeyNotFoundException is thrown and the temporary buffer and pin are left in
                // place.
                var darkImage = GetDarkImageCache(darkImageKey);
                double darkCharge_Mean = IsAddingDarkValue ? darkImage.Mean : 0.0;

                CorrectionModel lightImage = null;
                Func<int, double> getShadingRatio;
                if (doFlatFieldCorrction)
                {
                    lightImage = GetLightImageCache(lightImageKey);
                    // The ratio is pixel value over mean for the shading image. Dividing by it
                    // raises dim areas, for example doubling a pixel where the ratio is 0.5, and
                    // lowers bright ones.
                    getShadingRatio = (index) => lightImage.Ratio[index];
                }
                else
                {
                    getShadingRatio = (index) => 1.0;
                }

                ushort ushortMax = ushort.MaxValue;
                ushort ushortMin = ushort.MinValue;

                // Splits the pixels into chunks of 512² = 262,144 for parallel processing.
                Parallel.ForEach(Partitioner.Create(0, srcImg.data.Length, (int)Math.Pow(512, 2)),
                                             (range) =>
                     {
                         for (int index = range.Item1; index < range.Item2; index++)
                         {

                             // Example: source 1200, dark 200, ratio 1.25 gives 800; with a dark
                             // mean of 100 the stored value is 900. Results below zero are raised
                             // to zero before the mean is added, and a zero ratio with a positive
                             // difference gives infinity, which is stored as 65535.
                             double val = (srcImg.data[index] - darkImage.data[index]) / getShadingRatio(index);
                             if (val < ushortMin) val = ushortMin;
                             double valDarkAdded = val + darkCharge_Mean;
                             cachePointer[index] = valDarkAdded > ushortMax ? ushortMax : (ushort)valDarkAdded;
                         }
                     });

                // Warps the corrected temporary buffer into the source image's own memory, so the
                // returned image holds the geometrically corrected pixels.
                if (needsTemporaryNativePointer)
                {
                    ushort* pointer = (ushort*)nativePointer.ToPointer();
                    affineConvertor.Convert(cachePointer, srcImg.Width, srcImg.Height, affineParam.AffineMatrix,
                                            0, pointer, affineParam.PixelInterpolation);
                    Marshal.FreeHGlobal(cachePointerForAffine);
                }
            }
            handle.Free();
            // Returns the same instance that was passed in, now modified.
            return srcImg;
        }

        /// <summary>
        /// ダーク補正を行います。
        /// </summary>
        /// <param name="ch">チャンネル情報。</param>
        /// <param name="srcImg">ダーク補正する画像データ。</param>
        /// <param name="defaultValue">ダーク画像が取得されていない場合に使用するdefault値。</param>
        /// <returns>ダーク補正された画像データ。</returns>
        public YCVImage GetDarkCorrentionImage(Channel ch, YCVImage srcImg, int defaultValue)
        {
            // The dark frame path and key are built the same way as in CalcFlatField.
            var darkImageKey = new Tuple<string, int, int, int>(GetDarkImageFileName(ch), ch.CameraSetting.Binning, srcImg.Width, srcImg.Height);
            YCVImage darkImage = null;
            Func<int, int> getDarkVal;
            // When no dark frame is cached, a constant defaultValue is subtracted from every pixel
            // instead.
            if (HasDarkImageCache(darkImageKey))
            {
                darkImage = GetDarkImageCache(darkImageKey);
                getDarkVal = (index) => darkImage.Data[index];
            }
            else
            {
                getDarkVal = (index) => defaultValue;
            }

            Parallel.ForEach(Partitioner.Create(0, srcImg.data.Length, (int)Math.Pow(512, 2)),
                             (range) =>
            {
                for (int index = range.Item1; index < range.Item2; index++)
                {
                    // Example: 500 minus dark 520 is clamped to 0. Unlike CalcFlatField, the dark
                    // mean is never added back. The upper clamp matters only when a negative
                    // defaultValue raises values.
                    int val = srcImg.data[index] - getDarkVal(index);
                    if (val < 0) val = 0;
                    else if (val > ushort.MaxValue) val = ushort.MaxValue;
                    srcImg.data[index] = (ushort)val;
                }
            });
            return srcImg;
        }

        public static void CopyTo(DirectoryInfo srcDir, DirectoryInfo dstDir, string pattern)
        {
            // Copies every file matching the pattern and overwrites files of the same name;
            // subfolders are not copied.
            foreach (var fi in srcDir.GetFiles(pattern))
            {
                fi.CopyTo(Path.Combine(dstDir.FullName, fi.Name), true);
            }
        }

        public double[,] ConvertToDoubleImgData(YCVImage img)
        {
            // The result is indexed [x, y] and flipped vertically. With width 4 and height 3,
            // output row 0 comes from data index 8 onward, the last stored row.
            var smtImg = new double[img.Width, img.Height];

            for (int j = 0; j < img.Height; j++)
            {
                int startIdx = (img.Width * (img.Height - j - 1));
                for (int i = 0; i < img.Width; i++)
                {
                    smtImg[i, j] = img.data[startIdx + i];
                }
            }
            return smtImg;
        }

        /// <param name="averageHigher">閾値よりHigherな要素の平均値。なければ0</param>
        /// <param name="averageLower">閾値よりLowerな要素の平均値。なければ0</param>
        public static void GetAverageIntensity(double threshold, double[,] img, ref double averageHigher, ref double averageLower)
        {
            // Dimension 0 of the array is x and dimension 1 is y, the same layout
            // ConvertToDoubleImgData produces.
            int height = img.GetLength(1);
            int width = img.GetLength(0);
            double sumH = 0;
            double sumL = 0;
            int countH = 0;
            int countL = 0;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    double val = img[i, j];
                    // A value equal to the threshold counts as lower, since only a strictly
                    // greater value goes into the higher average.
                    if (threshold < val)
                    {
                        sumH += val;
                        countH++;
                    }
                    else
                    {
                        sumL += val;
                        countL++;

                    }
                }
            }

            averageHigher = (countH > 0) ? (sumH / countH) : 0;
            averageLower = (countL > 0) ? (sumL / countL) : 0;
        }

        /// <summary>
        /// 閾値を超える高輝度の画素をマスクした画像を取得します。
        /// </summary>
        /// <param name="ch">チャンネル情報</param>
        /// <param name="lens">レンズ情報</param>
        /// <param name="srcPath">シェーディング補正の対象画像パス</param>
        /// <param name="binalizedImagePath">2値化処理対象画像パス</param>
        /// <param name="correctionImagePath">シェーディング補正を行うシェーディングデータ</param>
        /// <param name="darkImagePath">シェーディング補正を行う暗時際の画像データ</param>
        /// <param name="filterVal">除外値</param>
        /// <param name="ignoreThreshold">除外する値のしきい値</param>
        /// <param name="sigmaLevel">平均値シグマ値</param>
        /// <param name="darkMean">暗時時への値を補正する暗時の画像の平均</param>
        /// <returns>2値化処理された画像</returns>
        public static YCVImage MaskByHighCutOffThreshold(Channel ch, ObjectiveLens lens, string srcPath, string binalizedImagePath,
            string correctionImagePath, string darkImagePath, ushort filterVal, int ignoreThreshold, double sigmaLevel, ushort darkMean)
        {

            // The original source image is the one that gets masked, so its pixel values stay
            // uncorrected except where they are replaced.
            YCVImage appliedImage = YCVImageLoader.LoadFromStandardTiffFile(new FileInfo(srcPath));
            // This corrected copy of the source, with dark subtraction, is what each pixel is
            // compared with.
            YCVImage flatFieldImage = GetFlatFieldCorrectedImage(ch,
                                                                 lens,
                                                                 srcPath,
                                                                 correctionImagePath,
                                                                 darkImagePath);

            // Corrects the binarization image without a real dark frame. Pixels at or below
            // ignoreThreshold become null and drop out of the statistics; the rest are offset by
            // darkMean.
            double?[] data = Array.ConvertAll(GetFlatFieldCorrectedImage(ch,
                                                                         lens,
                                                                         binalizedImagePath,
                                                                         correctionImagePath).data,
                              (val) => ((val > ignoreThreshold) ? Convert.ToDouble(val + darkMean) : (double?)null));

            double sd = MathNet.Numerics.Statistics.Statistics.StandardDeviation(data);
            // Example: mean 1000, standard deviation 200 and sigmaLevel 3 give a cut-off of 1600.
            int threshold = Convert.ToInt32(MathNet.Numerics.Statistics.Statistics.Mean(data) + (sd * sigmaLevel));

            // Assumes the corrected image and the loaded source have the same pixel count. Each
            // pixel above the cut-off in the corrected copy is replaced by filterVal in the
            // original.
            for (int pixel = 0; pixel < flatFieldImage.data.Length; pixel++)
            {
                if (threshold < flatFieldImage.data[pixel])
                {
                    appliedImage.data[pixel] = filterVal;
                }
            }

            return appliedImage;
        }

        private static YCVImage GetFlatFieldCorrectedImage(Channel ch, ObjectiveLens lens, string srcImagePath, string correctionDataPath, string darkImagePath = null)
        {
            // All three images are read as standard TIFFs at full size, without the binning scale
            // used by the cached loaders.
            var srcImage = YCVImageLoader.LoadFromStandardTiffFile(new FileInfo(srcImagePath));
            var data = YCVImageLoader.LoadFromStandardTiffFile(new FileInfo(correctionDataPath));
            YCVImage darkImage;
            if (darkImagePath == null)
            {
                // Without a dark path, an empty image the size of the shading data is used as the
                // dark frame.
                darkImage = new YCVImage(data.Width, data.Height);
            }
            else
            {
                darkImage = YCVImageLoader.LoadFromStandardTiffFile(new FileInfo(darkImagePath));
            }

            // A throwaway instance, so the caches are private to this call; its constructor still
            // reads AppModel and makes sure the calibration folder exists.
            FlatFieldCorrection flatFieldCorrection = new FlatFieldCorrection();
            // Seeds the caches under the names CalcFlatField will rebuild from the channel and
            // lens. The given paths only supply the pixels, and the image sizes must equal the
            // source size for the lookups to hit.
            flatFieldCorrection.SetLightImage(flatFieldCorrection.GetLightImageFileName(ch, lens),
                                              ch.CameraSetting.Binning,
                                              new CorrectionModel(data));

            flatFieldCorrection.SetDarkImage(flatFieldCorrection.GetDarkImageFileName(ch),
                                             ch.CameraSetting.Binning,
                                             darkImage);
            // Runs shading correction only, with no warp; whether the dark mean is added back
            // depends on this instance's IsAddingDarkValue.
            return flatFieldCorrection.CalcFlatField(ch, lens, srcImage, true, false);
        }

        #region ModelClasss
        /// <summary>
        /// Wraps a shading image and turns it into per-pixel ratios that CalcFlatField divides by.
        /// </summary>
        public class CorrectionModel
        {
            YCVImage data;
            /// <summary>
            /// Rebuilt every time Data is set, with one entry per pixel.
            /// </summary>
            public double[] Ratio;

            public CorrectionModel(YCVImage srcImg)
            {
                // Setting the data through the property means the ratios are always computed when
                // a model is built.
                Data = srcImg;
            }

            public YCVImage Data
            {
                get
                {
                    return data;
                }
                set
                {
                    data = value;
                    ushort max = ushort.MaxValue;
                    ushort min = ushort.MinValue;
                    // Fills max and min from the pixel data in parallel; the value left in min
                    // becomes the divisor dmax below.
                    ImageHistogramMaker.CalcMinMaxAsParallel(data.data, ref max, ref min);
                    double dmax = min;

                    int length = data.data.Length;
                    var nativePointer = Marshal.AllocHGlobal(length * sizeof(double));

                    unsafe
                    {
                        double* normalizedDataPointer = (double*)nativePointer.ToPointer();

                        var sums = new ConcurrentBag<double>();
                        Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(length),
                                         (range) =>
                        {
                            var sum = 0.0;
                            for (int i = range.Item1; i < range.Item2; i++)
                            {
                                // Each pixel is divided by dmax and the partial sums are collected
                                // per chunk. Because the normalized values are then divided by
                                // their own mean, dmax cancels whenever it is nonzero.
                                var val = data.data[i] / dmax;
                                normalizedDataPointer[i] = val;
                                sum += val;
                            }
                            sums.Add(sum);
                        });
                        // Mean of the normalized pixels over the whole image.
                        var average = sums.Sum() / length;

                        Ratio = new double[length];
                        Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(length),
                                         (range) =>
                        {
                            for (int i = range.Item1; i < range.Item2; i++)
                            {
                                // Ratio is pixel over image mean: pixels 100, 200 and 300 have
                                // mean 200 and give ratios 0.5, 1.0 and 1.5.
                                Ratio[i] = normalizedDataPointer[i] / average;
                            }
                        });
                        // Frees the unmanaged normalized buffer once the ratios have been copied
                        // out.
                        Marshal.FreeHGlobal(nativePointer);
                    }
                }
            }
        }
        #endregion
    }
}
