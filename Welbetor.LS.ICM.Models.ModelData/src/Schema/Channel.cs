/*
 * Holds one acquisition channel. It stores the method, CSU use, enabled flag and indexes, plus
 * linked light source, camera, emission filter, Z and view sub-settings and, for CEBrightField
 * only, a DPC parameter. GetInstance fills a channel from an XML element by reading its attributes
 * and handing each child element to that type's GetInstance. GetElement writes the same attributes
 * and children back, so attribute and element names must match on both sides. Clone copies the
 * channel and clones each sub-setting. The IsConfocalPathWithLampMethod overloads test the
 * CSU-with-lamp case from raw values, a given channel or this one.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測設定要素としてのチャンネルを表現するクラスです。自動コンポジット画像を
    /// 合成する際の計測単位に相当します。
    /// </summary>
    [Serializable]
    public class Channel : ICloneable
    {
        #region フィールド

        /// <summary>
        /// Backing fields for the properties below. isEnabled starts as true and methodID as 1, so
        /// a newly constructed channel carries those values until they are set or loaded.
        /// </summary>
        int number;
        string name;
        MethodType method;
        bool isEnabled = true;
        int objectiveIndex;
        int methodID = 1;

        LightSourceParameter lightSource;
        CameraSetting cameraSetting;
        EmissionFilterSetting emission;
        ZParameter zParameter;
        ViewSetting viewSetting;
        #endregion

        #region プロパティー

        /// <summary>
        /// マルチコンポジット画像のチャンネルの位置を取得または設定します。
        /// </summary>
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// チャンネル名を取得または設定します。
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// メソッドのタイプを取得または設定します。
        /// </summary>
        public MethodType Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// TimeLapseスケジュールリストなどUIを動的影響を受けない有効無効項目です。
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public int ObjectiveIndex
        {
            get { return objectiveIndex; }
            set { objectiveIndex = value; }
        }

        public int MethodID
        {
            get { return methodID; }
            set { methodID = value; }
        }

        /// <summary>
        /// 光源のパラメーターを取得または設定します。
        /// </summary>
        /// <remarks>Methodで使用するデバイスはここで決まります。FSとCSUが混在しないように考慮します。</remarks>
        public LightSourceParameter LightSource
        {
            get { return lightSource; }
            set { lightSource = value; }
        }

        /// <summary>
        /// カメラが取得する画像に関するパラメーターを取得または設定します。
        /// </summary>
        public CameraSetting CameraSetting
        {
            get { return cameraSetting; }
            set { cameraSetting = value; }
        }

        /// <summary>
        /// エミッションフィルター選択を取得または設定します。
        /// </summary>
        public EmissionFilterSetting Emission
        {
            get { return emission; }
            set { emission = value; }
        }

        /// <summary>
        /// Z計測の条件を取得または設定します。
        /// </summary>
        public ZParameter ZParameter
        {
            get { return zParameter; }
            set { zParameter = value; }
        }

        public ViewSetting ViewSetting
        {
            get { return viewSetting; }
            set { viewSetting = value; }
        }

        /// <summary>
        /// Written to or read from XML only when Method is CEBrightField; for any other method it
        /// is left out of the element and skipped on load.
        /// </summary>
        public DPCParameter DPCParameter
        {
            get;
            set;
        }

        /// <summary>
        /// ターゲットのチャンネルでのCSU使用ステータスを取得または設定します。
        /// </summary>
        /// <remarks>
        /// 共焦点系レーザーを選択した際に、その強利用にはCSU使用が強制されます。蛍光励起光源を選択した際には、CSUのon/offが変更可能となります。
        /// この場合利用者の設定ステータスが適用されます。
        /// </remarks>
        public bool UseCSU
        {
            get;
            set;
        }

        /// <summary>
        /// 光源、エミッションフィルター、カメラが設定されているかを判定します。
        /// </summary>
        public bool IsAvailable
        {
            get
            {

                // LightSourceParameter never writes its Target to XML and its loader leaves it
                // null, so a channel just built by GetInstance reports false here until Target is
                // assigned again.
                return this.LightSource != null
                    && this.LightSource.Target != null
                    && this.Emission != null
                    && this.Emission.Target != null
                    && this.CameraSetting != null
                    && this.CameraSetting.Camera != null;
            }
        }

        /// <summary>
        /// 明視野系メソッドで共焦点系ランプを利用するかを判定します。
        /// </summary>
        public static bool IsConfocalPathWithLampMethod(MethodType method, bool useCSU)
        {
            // Example: BrightField or CEBrightField with useCSU true gives true; EpiFluorescence
            // with useCSU true, or BrightField with useCSU false, gives false.
            return useCSU == true && (
                    method == MethodType.BrightField
                    || method == MethodType.CEBrightField
                );
        }

        public static bool IsConfocalPathWithLampMethod(Channel ch)
        {
            // Reads Method and UseCSU from the given channel, so ch must not be null.
            return IsConfocalPathWithLampMethod(ch.Method, ch.UseCSU);
        }

        public bool IsConfocalPathWithLampMethod()
        {
            return IsConfocalPathWithLampMethod(this);
        }

        public override string ToString()
        {
            // Builds a line such as "Ch2 EpiFluorescence NoCSU" followed by the light source,
            // emission and camera setting names and the Z slice count and mode. A null LightSource
            // or Emission leaves an empty field between spaces, but CameraSetting and ZParameter
            // are read directly, so they must be set.
            var bld = new System.Text.StringBuilder();
            bld.Append("Ch" + Number.ToString());
            bld.Append(" " + Method.ToString());
            bld.Append(" " + (UseCSU ? "CSU": "NoCSU"));
            bld.Append(" " + ((LightSource != null) ? LightSource.Name : null));
            bld.Append(" " + ((Emission != null) ? Emission.Name : null));
            bld.Append(" " + CameraSetting.Name);
            bld.Append(" Z" + ZParameter.ZSliceNumber.ToString()
                         + " " + ZParameter.ZStackMode.ToString()
                    );
            return bld.ToString();
        }
        #endregion

        /// <summary>
        /// XML上での要素名を示します。
        /// </summary>
        public const string Element_Name = "Channel";

        /// <summary>
        /// CSU利用を共焦点補のみ付加する場合の表記です。
        /// </summary>
        public const string CSUSuffix = "(Confocal Path)";
        /// <summary>
        /// CSU使用のデフォルトの値を取得します。
        /// </summary>
        private bool GetDefaultUseCSU(MethodType targetMethod)
        {
            // Called only when loaded XML has no UseCSU attribute: EpiFluorescence defaults to
            // false and every other method to true.
            return targetMethod != MethodType.EpiFluorescence;

        }


        public Channel()
        {
        }

        #region インスタンスロジック

        public static Channel GetInstance(XElement element)
        {
            // Starts from an empty channel and fills it using the shared ICMSchemaUtil namespace
            // for every attribute and child name.
            Channel result = new Channel();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            // LightSource, CameraSetting, Emission, ZParameter and ViewSetting must all be
            // non-null, since each is asked for its own element. SetAttributeValue writes Method
            // by its enum name and booleans as true or false, the forms the loader parses back.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Channel.Element_Name);

            element.SetAttributeValue(ns + "Number", this.Number);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Method", this.Method);
            element.SetAttributeValue(ns + "UseCSU", this.UseCSU);

            element.SetAttributeValue(ns + "IsEnabled", this.IsEnabled);

            element.SetAttributeValue(ns + "ObjectiveIndex", this.ObjectiveIndex);

            element.SetAttributeValue(ns + "MethodID", this.MethodID);

            element.Add(this.LightSource.GetElement());

            element.Add(this.CameraSetting.GetElement());

            element.Add(this.Emission.GetElement());

            element.Add(this.ZParameter.GetElement());

            element.Add(this.ViewSetting.GetElement());

            // Adds the DPC child only for CEBrightField with a parameter present, matching the
            // load rule below.
            if (this.Method == MethodType.CEBrightField 
                && this.DPCParameter != null)
            {
                element.Add(this.DPCParameter.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Number, ObjectiveIndex and MethodID use non-nullable casts, so a missing attribute
            // throws instead of defaulting; Name becomes null when absent. Method must match a
            // MethodType name exactly, because Enum.Parse is called case-sensitively and throws on
            // an unknown name.
            Number = (int)element.Attribute(ns + "Number");
            Name = (String)element.Attribute(ns + "Name");
            Method = (MethodType)Enum.Parse(typeof(MethodType), element.Attribute(ns + "Method").Value);

            // IsEnabled is optional: without the attribute the field keeps its initial true.
            var attr = element.Attribute(ns + "IsEnabled");
            if (attr != null)
                IsEnabled = (bool)attr;

            ObjectiveIndex = (int)element.Attribute(ns + "ObjectiveIndex");
            MethodID = (int)element.Attribute(ns + "MethodID");

            // UseCSU is optional too; its default depends on Method, which is why Method is parsed
            // first.
            var useCSUAttr = element.Attribute(ns + "UseCSU");
            if (useCSUAttr != null)
            {
                UseCSU = (bool)useCSUAttr; 
            }
            else
            {
                UseCSU = GetDefaultUseCSU(Method);            
            }
            // Children are found by name, so their order in the XML does not matter.
            LightSource = LightSourceParameter.GetInstance(element.Element(ns + "LightSourceParameter"));
            CameraSetting = CameraSetting.GetInstance(element.Element(ns + "CameraSetting"));
            Emission = EmissionFilterSetting.GetInstance(element.Element(ns + "EmissionFilterSetting"));
            ZParameter = ZParameter.GetInstance(element.Element(ns + "ZParameter"));
            ViewSetting = ViewSetting.GetInstance(element.Element(ns + "ViewSetting"));

            // A DPCParameter element under any method other than CEBrightField is ignored, leaving
            // the property null.
            var dpcElem = element.Element(ns + "DPCParameter");
            if (this.Method == MethodType.CEBrightField
                && dpcElem != null)
            {
                this.DPCParameter = DPCParameter.GetInstance(dpcElem);
            }
        }

        #endregion


        #region ICloneable メンバー

        public object Clone()
        {
            // MemberwiseClone copies values and references; the five sub-settings are then
            // replaced with their own clones, so they must be non-null. DPCParameter is cloned
            // only for CEBrightField; otherwise the copy shares the original's DPCParameter
            // reference.
            Channel newInstance = this.MemberwiseClone() as Channel;

            newInstance.LightSource = this.LightSource.Clone() as LightSourceParameter;
            newInstance.CameraSetting = this.CameraSetting.Clone() as CameraSetting;
            newInstance.Emission = this.Emission.Clone() as EmissionFilterSetting;

            newInstance.ZParameter = this.ZParameter.Clone() as ZParameter;
            newInstance.ViewSetting = this.ViewSetting.Clone() as ViewSetting;

            if (this.Method == MethodType.CEBrightField)
            {
                newInstance.DPCParameter = this.DPCParameter?.Clone() as DPCParameter;
            }

            return newInstance;
        }
        #endregion ICloneable メンバー
    }
}
