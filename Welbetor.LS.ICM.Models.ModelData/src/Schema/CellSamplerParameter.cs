/*
 * Holds the cell sampler settings and keeps them in one XML file in the SS2000 settings folder.
 * The settings are positions, verification flags, detection values, lens offset ratios,
 * per-tip-type detection parameters and dummy image folders. The constructor checks whether the
 * file exists and, if not, writes a full default document built by GenerateDefaultParam. In both
 * cases it then calls LoadParameter, so after construction the fields hold what was read from
 * disk. Each XML section has a GetDefault method with literal values and a Get method with current
 * field values, and both must use the element and attribute names that SetValueFromXElement reads.
 * SaveParamToXml stamps the update info and overwrites the whole file with GetElement's output.
 */
using System;
using System.Xml.Linq;
using System.IO;
using Welbetor.LS.ICM.Util;
using System.Xml.XPath;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CellSamplerParameter
    {
        //Name属性は固定されている
        public const string filename = "CellSamplerParameter.xml";

        /// <summary>
        /// Local names of the XML sections. Each is combined with xns, so the stored names are
        /// namespace-qualified, and GetElement, GenerateDefaultParam and SetValueFromXElement must
        /// agree on every one of them.
        /// </summary>
        private const string nsBase = "CellSamplerParameter";
        private const string nsFileInfo = "FileInformation";
        private const string nsPosition = "PositionParam";
        private const string nsVerification = "ImageVerification";
        private const string nsCommon = "CommonDetectParam";
        private const string nsLowParam = "LMDetectParam";
        private const string nsHighParam = "HMDetectParam";
        private const string nsDCheckParam = "DischargeCheckParam";
        private const string nsTip = "TipDetectionParameter";
        private const string nsDummyPath = "DummyImagePath";

        private const string nsObjectLensOffsetParam = "ObjectLensOffsetParam";

        /// <summary>
        /// Names under the dummy path section: index 0 is a child element whose text is the root
        /// folder, and indices 1 and 2 are attributes holding subfolder names, matching both
        /// writers and the loader.
        /// </summary>
        private readonly string[] nsPath = new[] { "Root", "TipFolder", "RecFolder" };

        /// <summary>
        /// Applied to every element and attribute name in this class, so attribute lookups on load
        /// only match attributes written with this same namespace.
        /// </summary>
        private readonly XNamespace xns = ICMSchemaUtil.NS;

        /// <summary>
        /// Recomputed on each access from FolderUtil; the existence check, the default save, the
        /// load and SaveParamToXml all go through it.
        /// </summary>
        public static string FilePath
        {
            // SS2000/PlatformSettingのフォルダに配置
            get { return Path.Combine(FolderUtil.GetSS2000SettingFolder(), filename); }
        }

        /// <summary>
        /// Set by the default block in the constructor or replaced on load by
        /// FileInformation.GetInstance; GetElement and GenerateDefaultParam call its GetElement, so
        /// it must be non-null before either runs.
        /// </summary>
        public FileInformation FileInfo { get; set; }

        /// <summary>
        /// バッファー領域のポジション値
        /// </summary>
        public int BufferYOffset;
        /// <summary>
        /// 排出ポジション値
        /// </summary>
        public int DischargeYOffset;
        /// <summary>
        /// tipの存在チェック
        /// </summary>
        public bool ResultCheck;
        /// <summary>
        /// NG判定(tip先端)
        /// </summary>
        public bool TipDetection1;
        /// <summary>
        /// NG判定(サンプリングtip)
        /// </summary>
        public bool TipDetection2;

        /// <summary>
        /// 判定パラメータ(共通：サンプリングTip/天面位置のTip判定)
        /// </summary>
        public double SensorRefX;
        /// <summary>
        /// SensorRefX and SensorRefY are stored as attributes SRefX and SRefY of CommonDetectParam,
        /// with default 5.0 each.
        /// </summary>
        public double SensorRefY;

        /// <summary>
        /// 天面位置移動で使われるZ注目座標
        /// </summary>
        public int DetectGlassZPulse10x;
        /// <summary>
        /// 天面位置移動で使われるZ開始座標
        /// </summary>
        public int DetectStartZPulse10x;
        /// <summary>
        /// 天面位置移動で使われる座標
        /// </summary>
        public int GlassPositionPulseX;
        /// <summary>
        /// GlassPositionPulseX and GlassPositionPulseY map to attributes Detect10xXPulse and
        /// Detect10xYPulse of LMDetectParam, and the two Z fields above map to DGZP and DSZP.
        /// </summary>
        public int GlassPositionPulseY;

        /// <summary>
        /// 判定パラメータ(高倍率用/サンプリングTip)
        /// </summary>
        public int ReticlePosX;
        /// <summary>
        /// ReticlePosX and ReticlePosY map to attributes RPX and RPY of HMDetectParam.
        /// </summary>
        public int ReticlePosY;

        /// <summary>
        /// Tip検知用パラメータ
        /// </summary>
        public TipDetectionParameters TipDetectionParams { get; private set; }

        /// <summary>
        /// Dammy色調補正用座標x
        /// </summary>
        public int StagePulseX;

        /// <summary>
        /// Dammy色調補正用座標y
        /// </summary>
        public int StagePulseY;

        /// <summary>
        /// ダミーファイルパス
        /// </summary>
        private string dummyRootPath;
        /// <summary>
        /// tipImagePath and recImagePath are subfolder names joined to dummyRootPath; all three are
        /// filled only by SetValueFromXElement.
        /// </summary>
        private string tipImagePath;
        private string recImagePath;

        /// <summary>
        /// tipになるであろうダミー画像保存のファイルパス作成
        /// </summary>
        public string DummyTipImagePath
        {
            // With the default file this yields the desktop folder followed by SC, Result and
            // SamplingImage.
            get { return Path.Combine(this.dummyRootPath, this.tipImagePath); }
        }

        /// <summary>
        /// recipeになるであろうダミー画像保存のファイルパス作成
        /// </summary>
        public string DummyRecImagePath
        {
            // Same join with the record subfolder; with the default file the path ends in Result
            // and Report.
            get { return Path.Combine(this.dummyRootPath, this.recImagePath); }
        }

        /// <summary>
        /// 拡大鏡レンズのオフセット量機能設定フラグを設定
        /// </summary>
        public bool UseObjectLensOffset;

        /// <summary>
        /// 標準(2倍)レンズのピクセル値(x)に対しての拡大鏡レンズのオフセット量比率を設定(x)
        /// </summary>
        public double ObjectLensOffsetRatioX;

        /// <summary>
        /// 標準(2倍)レンズのピクセル値(y)に対しての拡大鏡レンズのオフセット量比率を設定(y)
        /// </summary>
        public double ObjectLensOffsetRatioY;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CellSamplerParameter()
        {
            // Only a missing file triggers the defaults; an existing file is loaded as it is,
            // whatever it contains.
            if (CheckParamFile() == false)
            {
                //ファイルが存在しないとき、安全のためデフォルト値を代入して保存しとく
                FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                };

                // GenerateDefaultParam calls GenDefault on this instance and FileInfo.GetElement,
                // so both must exist first; LoadParameter later replaces both with the values read
                // back.
                TipDetectionParams = new TipDetectionParameters();

                // Writing the defaults first means the LoadParameter call below has a file to read
                // in both branches.
                ICMSchemaUtil.Save(FilePath, GenerateDefaultParam());
            }

            // Runs in both branches, so the fields always reflect the file on disk rather than the
            // objects built above.
            LoadParameter();
        }


        #region xml

        /// <summary>
        /// XElement化
        /// </summary>
        public XElement GetElement()
        {
            // Child order matches GenerateDefaultParam. Loading looks sections up by name, so the
            // order does not affect reading back.
            XElement element = new XElement(xns + nsBase);

            element.Add(FileInfo.GetElement(nsFileInfo));
            element.Add(GetPositionElement());
            element.Add(GetVerificationElement());
            element.Add(GetCommonElement());
            element.Add(GetLMElement());
            element.Add(GetHMElement());
            element.Add(GetCheckElement());
            element.Add(GetObjectLensOffsetParam());
            // Writes one element per SamplingTipType value, in the order Enum.GetValues returns
            // them, which is sorted by underlying value.
            foreach (SamplingTipType val in Enum.GetValues(typeof(SamplingTipType)))
            {
                element.Add(TipDetectionParams.GetTipDetectionElement(val));
            }
            element.Add(GetDummyPathElement());

            return element;
        }

        /// <summary>
        /// XElement をファイルに保存
        /// </summary>
        public void SaveParamToXml()
        {
            //ファイル更新情報の更新
            FileInfo.LastUpdateTime = DateTime.Now;
            FileInfo.LastUpdateUser = Environment.UserName;

            // Built after the stamps above so the written FileInformation section carries the new
            // update time and user; the file is replaced as a whole, not merged.
            XElement element = this.GetElement();
            //XElement要素をファイルへ上書き保存
            ICMSchemaUtil.Save(FilePath, element);
        }

        #endregion

        /// <summary>
        /// パラメータファイルが存在するかを確認する。
        /// </summary>
        private bool CheckParamFile()
        {
            // Checks existence only, so an empty or malformed file counts as present and is left
            // for LoadParameter to read.
            return File.Exists(FilePath);
        }

        #region 各部分Gettokyo

        /// <summary>
        /// ポジション部分
        /// </summary>
        private XElement GetDefaultPosition()
        {
            // Defaults -36000 and 27650 are read back into BufferYOffset and DischargeYOffset by
            // SetValueFromXElement.
            XElement element = new XElement(xns + nsPosition);

            element.SetAttributeValue(xns + "BufferYOffset", -36000);
            element.SetAttributeValue(xns + "DischargeYOffset", 27650);

            return element;
        }

        private XElement GetPositionElement()
        {
            // Mirrors GetDefaultPosition with the current fields; the attribute names must stay
            // identical to those read on load.
            XElement element = new XElement(xns + nsPosition);

            element.SetAttributeValue(xns + "BufferYOffset", BufferYOffset);
            element.SetAttributeValue(xns + "DischargeYOffset", DischargeYOffset);

            return element;
        }

       /// <summary>
       /// ベリフィケーション部分
       /// </summary>
        private XElement GetDefaultVerification()
        {
            // All three flags default to false and are parsed back by bool casts into ResultCheck,
            // TipDetection1 and TipDetection2.
            XElement element = new XElement(xns + nsVerification);

            element.SetAttributeValue(xns + "Result", false);
            element.SetAttributeValue(xns + "Detection1", false);
            element.SetAttributeValue(xns + "Detection2", false);

            return element;
        }

        private XElement GetVerificationElement()
        {
            XElement element = new XElement(xns + nsVerification);

            element.SetAttributeValue(xns + "Result", ResultCheck);
            element.SetAttributeValue(xns + "Detection1", TipDetection1);
            element.SetAttributeValue(xns + "Detection2", TipDetection2);

            return element;
        }
        

        /// <summary>
        /// 判定パラメータ(共通：サンプリングTip/天面位置のTip判定)
        /// </summary>
        private XElement GetDefaultCommon()
        {
            XElement element = new XElement(xns + nsCommon);

            element.SetAttributeValue(xns + "SRefX", 5.0);
            element.SetAttributeValue(xns + "SRefY", 5.0);

            return element;
        }

        /// <summary>
        /// Doubles are written in XML form and read back by double casts, so 5.0 round-trips
        /// unchanged.
        /// </summary>
        private XElement GetCommonElement()
        {
            XElement element = new XElement(xns + nsCommon);

            element.SetAttributeValue(xns + "SRefX", SensorRefX);
            element.SetAttributeValue(xns + "SRefY", SensorRefY);

            return element;
        }

        /// <summary>
        /// 天面距離移動パラメータ(低倍率用)
        /// </summary>
        private XElement GetDefaultLM()
        {
            // Defaults: DGZP 195600, DSZP 877000, Detect10xXPulse 0 and Detect10xYPulse 444000, in
            // that field order on load.
            XElement element = new XElement(xns + nsLowParam);

            element.SetAttributeValue(xns + "DGZP", 195600);
            element.SetAttributeValue(xns + "DSZP", 877000);
            element.SetAttributeValue(xns + "Detect10xXPulse", 0);
            element.SetAttributeValue(xns + "Detect10xYPulse", 444000);

            return element;
        }

        private XElement GetLMElement()
        {
            XElement element = new XElement(xns + nsLowParam);

            element.SetAttributeValue(xns + "DGZP", DetectGlassZPulse10x);
            element.SetAttributeValue(xns + "DSZP", DetectStartZPulse10x);
            element.SetAttributeValue(xns + "Detect10xXPulse", GlassPositionPulseX);
            element.SetAttributeValue(xns + "Detect10xYPulse", GlassPositionPulseY);

            return element;
        }

        /// <summary>
        /// 判定パラメータ(高倍率用/サンプリングTip)
        /// </summary>
        private XElement GetDefaultHM()
        {
            // Defaults for ReticlePosX and ReticlePosY are 1361720 and 518180.
            XElement element = new XElement(xns + nsHighParam);

            element.SetAttributeValue(xns + "RPX", 1361720);
            element.SetAttributeValue(xns + "RPY", 518180);

            return element;
        }

        private XElement GetHMElement()
        {
            XElement element = new XElement(xns + nsHighParam);

            element.SetAttributeValue(xns + "RPX", ReticlePosX);
            element.SetAttributeValue(xns + "RPY", ReticlePosY);

            return element;
        }

        /// <summary>
        /// 排出後のTip存在確認部分
        /// </summary>
        private XElement GetDefaultCheckElement()
        {
            // Used both in the new-file document and as the fallback in SetValueFromXElement when
            // the section is absent, giving StagePulseX and StagePulseY of 0.
            XElement element = new XElement(xns + nsDCheckParam);

            element.SetAttributeValue(xns + "X", 0);
            element.SetAttributeValue(xns + "Y", 0);

            return element;
        }

        private XElement GetCheckElement()
        {
            XElement element = new XElement(xns + nsDCheckParam);

            element.SetAttributeValue(xns + "X", StagePulseX);
            element.SetAttributeValue(xns + "Y", StagePulseY);

            return element;
        }

        /// <summary>
        /// ダミー保存のファイルパス
        /// </summary>
        private XElement GetDefaultDummyPath()
        {
            // The root folder goes in as child element text, while the two subfolder names go in
            // as attributes.
            XElement element = new XElement(xns + nsDummyPath);

            string desktopRootPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            element.SetElementValue(xns + nsPath[0], Path.Combine(desktopRootPath, "SC", "Result"));
            element.SetAttributeValue(xns + nsPath[1], "SamplingImage");
            element.SetAttributeValue(xns + nsPath[2], "Report");

            return element;
        }

        private XElement GetDummyPathElement()
        {
            XElement element = new XElement(xns + nsDummyPath);

            // SetElementValue with null removes the Root child, and SetAttributeValue with null
            // removes the attribute, so a null path field is left out of the output rather than
            // written empty.
            element.SetElementValue(xns + nsPath[0], dummyRootPath);
            element.SetAttributeValue(xns + nsPath[1], tipImagePath);
            element.SetAttributeValue(xns + nsPath[2], recImagePath);

            return element;
        }

        /// <summary>
        /// 拡大鏡オフセット量調整パラメータ
        /// </summary>
        private XElement GetDefaultObjectLensOffsetParam()
        {
            // The integer ratios 1 are read back as 1.0 by the double casts on load.
            XElement element = new XElement(xns + nsObjectLensOffsetParam);

            element.SetAttributeValue(xns + "IsEnable", true);
            element.SetAttributeValue(xns + "OffsetRatioX", 1);
            element.SetAttributeValue(xns + "OffsetRatioY", 1);

            return element;
        }

        private XElement GetObjectLensOffsetParam()
        {
            XElement element = new XElement(xns + nsObjectLensOffsetParam);

            element.SetAttributeValue(xns + "IsEnable", UseObjectLensOffset);
            element.SetAttributeValue(xns + "OffsetRatioX", ObjectLensOffsetRatioX);
            element.SetAttributeValue(xns + "OffsetRatioY", ObjectLensOffsetRatioY);

            return element;
        }

        #endregion

        #region XML to pararmeters

        /// <summary>
        /// Xmlファイルからパラメータ読み込む。
        /// </summary>
        private void LoadParameter()
        {
            // Passes the loaded element straight to SetValueFromXElement, which expects the
            // sections as its direct children.
            XElement parentElement = ICMSchemaUtil.Load(FilePath);
            SetValueFromXElement(parentElement);
        }

        /// <summary>
        ///  XElementから、メンバ変数に情報を格納する。
        /// </summary>
        private void SetValueFromXElement(XElement element)
        {
            //ファイル情報
            FileInfo = FileInformation.GetInstance(element.Element(xns + nsFileInfo));

            //ポジション部分
            XElement position = element.Element(xns + nsPosition);
            // Every section except DischargeCheckParam is read without a fallback: a missing
            // element fails at the Attribute call, and a missing attribute fails the non-nullable
            // cast.
            this.BufferYOffset = (int)position.Attribute(xns + "BufferYOffset");
            this.DischargeYOffset = (int)position.Attribute(xns + "DischargeYOffset");

            //ベリフィケーション部分
            XElement verification = element.Element(xns + nsVerification);
            this.ResultCheck = (bool)verification.Attribute(xns + "Result");
            this.TipDetection1 = (bool)verification.Attribute(xns + "Detection1");
            this.TipDetection2 = (bool)verification.Attribute(xns + "Detection2");

            //判定パラメータ(共通：サンプリングTip/天面位置のTip判定)
            XElement common = element.Element(xns + nsCommon);
            this.SensorRefX = (double)common.Attribute(xns + "SRefX");
            this.SensorRefY = (double)common.Attribute(xns + "SRefY");

            //天面位置移動パラメータ(低倍率用)
            XElement low = element.Element(xns + nsLowParam);
            this.DetectGlassZPulse10x = (int)low.Attribute(xns + "DGZP");
            this.DetectStartZPulse10x = (int)low.Attribute(xns + "DSZP");
            this.GlassPositionPulseX = (int)low.Attribute(xns + "Detect10xXPulse");
            this.GlassPositionPulseY = (int)low.Attribute(xns + "Detect10xYPulse");

            //判定パラメータ(高倍率用/サンプリングTip)
            XElement high = element.Element(xns + nsHighParam);
            this.ReticlePosX = (int)high.Attribute(xns + "RPX");
            this.ReticlePosY = (int)high.Attribute(xns + "RPY");

            //排出後のtip存在確認
            XElement check = element.Element(xns + nsDCheckParam);
            // Only this section may be absent; the zero defaults from GetDefaultCheckElement are
            // then used.
            if(check == null)
            {
                check = GetDefaultCheckElement();
            }
            this.StagePulseX = (int)check.Attribute(xns + "X");
            this.StagePulseY = (int)check.Attribute(xns + "Y");
            
            //拡大鏡レンズオフセット量調整パラメータ
            XElement objectLensOffsetParam = element.Element(xns + nsObjectLensOffsetParam);
            this.UseObjectLensOffset = (bool)objectLensOffsetParam.Attribute(xns + "IsEnable");
            this.ObjectLensOffsetRatioX = (double)objectLensOffsetParam.Attribute(xns + "OffsetRatioX");
            this.ObjectLensOffsetRatioY = (double)objectLensOffsetParam.Attribute(xns + "OffsetRatioY");

            //tip名称ごとのパラメータ
            TipDetectionParams = new TipDetectionParameters();

            // Starts from a fresh TipDetectionParameters and fills it per matching element. The
            // XPath matches by local name anywhere in the document, ignoring the namespace, so tip
            // types with no element keep the fresh instance's state.
            foreach (XElement tipElement in element.XPathSelectElements(@"//*[local-name()='TipDetectionParameter']"))
            {
                string tipName = (string)tipElement.Attribute(xns + "TipName");
                // Enum.Parse here is case-sensitive: an unknown name throws, a missing TipName
                // gives null and throws, and a numeric string is accepted even if it matches no
                // member.
                TipDetectionParams.SetValue(tipElement, ConvertFromTipNameToEnum(tipName));
            }

            //ダミー画像保存先
            XElement dummyElement = element.Element(xns + nsDummyPath);
            // Mirrors GetDummyPathElement: a missing Root child throws at its Value, while missing
            // subfolder attributes just give null.
            XElement PathElement = dummyElement.Element(xns + nsPath[0]);
            dummyRootPath = PathElement.Value;
            tipImagePath = (string)dummyElement.Attribute(xns + nsPath[1]);
            recImagePath = (string)dummyElement.Attribute(xns + nsPath[2]);
        }

        /// <summary>
        /// Tip名称を列挙型に変換する。
        /// </summary>
        private SamplingTipType ConvertFromTipNameToEnum(string tipName)
        {
            // Parse取得してきたstring型でパースすることによって列挙型に戻す
            return (SamplingTipType)Enum.Parse(typeof(SamplingTipType), tipName);
        }

        #endregion

        /// <summary>
        /// 既定値を生成する
        /// </summary>
        private XElement GenerateDefaultParam()
        {
            // Produces the same sections as GetElement, but lists the tip defaults explicitly for
            // Type01 to Type04 instead of iterating the enum.
            XElement element = new XElement(xns + nsBase);

            element.Add(FileInfo.GetElement(nsFileInfo));
            element.Add(GetDefaultPosition());
            element.Add(GetDefaultVerification());
            element.Add(GetDefaultCommon());
            element.Add(GetDefaultLM());
            element.Add(GetDefaultHM());
            element.Add(GetDefaultCheckElement());
            element.Add(GetDefaultObjectLensOffsetParam());
            element.Add(TipDetectionParams.GenDefault(SamplingTipType.Type01));
            element.Add(TipDetectionParams.GenDefault(SamplingTipType.Type02));
            element.Add(TipDetectionParams.GenDefault(SamplingTipType.Type03));
            element.Add(TipDetectionParams.GenDefault(SamplingTipType.Type04));
            element.Add(GetDefaultDummyPath());

            return element;
        }


    }
}
