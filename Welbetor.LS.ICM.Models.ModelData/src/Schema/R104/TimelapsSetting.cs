/*
 * Time-lapse settings that pick an iteration count by mode and round-trip through an XML element.
 * In Normal mode the count is the stored Iteration. In Fast mode it is derived from TotalPeriod
 * and a frame rate, and the GetCanFast100Timelaps delegate decides which rate and rounding apply.
 * Reading treats Interval, Iteration, SoftFocusFrequency and the event list as required, and the
 * later attributes as optional, keeping field defaults when they are absent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema.R104
{
    [Serializable]
    public class TimelapsSetting : ICloneable
    {
        public const string Element_Name = "TimelapsSetting";
        public const string TimelapsEventList_Element_Name = "TimelapsEventList";

        /// <summary>
        /// The field defaults of 60 seconds and 5 fps also serve as fallbacks when the XML lacks
        /// TotalPeriod or FPS.
        /// </summary>
        private TimeSpan totalPeriod = TimeSpan.FromSeconds(defaltTotalPeriod);
        /// <summary>
        /// A public field that is neither written to nor read from XML, so it keeps 0.1 after a
        /// load.
        /// </summary>
        public decimal FPSPrecise = 0.1m;
        private decimal fps = defaultFPS;

        public TimeSpan Interval { get; set; }

        public int Iteration { get; set; }

        /// <summary>
        /// Floors the value at the given decimal place, so 12.37 becomes 12.3 with the default of
        /// one place.
        /// </summary>
        private static decimal GetDecimalFloor(double val, double decimals = 1)
        {
            var pow = Math.Pow(10, decimals);
            return (decimal)(Math.Floor(val * pow) / pow);
        }
        public int FastIteration
        {
            get
            {
                // When the delegate returns true, the count is TotalPeriod in seconds times
                // FPSPrecise, rounded half to even and then floored to one place, so 60 s times
                // 0.1 gives 6.
                if (this.GetCanFast100Timelaps())
                {
                    //撮像前に計算した任意低速撮像の適応保存枚数を%5で動かして使用し、
                    //計算結果の小数点第一位までの切り捨てで適応保存枚数を決定する
                    return (int)GetDecimalFloor(Math.Round(this.TotalPeriod.TotalSeconds * (double)this.FPSPrecise, 0, MidpointRounding.ToEven));
                }
                else
                {
                    // Otherwise any fraction of a frame rounds up: 60 s at 5 fps gives 300, and
                    // 61.1 s gives 306.
                    return (int)(Math.Ceiling(this.TotalPeriod.TotalSeconds * (double)this.FPS));
                }
            }
        }
        /// <summary>
        /// Returns false by default; it is not stored in XML, and MemberwiseClone shares it with
        /// copies.
        /// </summary>
        public Func<bool> GetCanFast100Timelaps = () => { return false; };
        public int SelectedIteration
        {
            get
            {
                int Iteration = 0;
                switch (this.TimelapseSelectType)
                {
                    case ETimelapseSelectType.Normal:
                        Iteration = this.Iteration;
                        break;
                    case ETimelapseSelectType.Fast:
                        Iteration = this.FastIteration;
                        break;
                    default:
                        // Any selection type other than Normal or Fast throws.
                        throw new NotSupportedException();
                }
                return Iteration;
            }
        }

        public ESoftFocusFrequency SoftFocusFrequency { get; set; }

        public List<TimelapsEvent> TimelapsEventList { get; set; }

        /// <summary>計時間</summary>
        public TimeSpan TotalPeriod
        {
            get { return this.totalPeriod; }
            set { this.totalPeriod = value; }
        }

        private const decimal defaultFPS = 5;
        /// <summary>
        /// 任意低速撮像するFPS
        /// </summary>
        public decimal FPS
        {
            get { return this.fps; }
            set { this.fps = value; }
        }

        const int defaltTotalPeriod = 60;
        const ETimelapseSelectType defaultTimelapseSelectType = ETimelapseSelectType.Normal;
        ETimelapseSelectType timelapseSelectType = defaultTimelapseSelectType;
        public ETimelapseSelectType TimelapseSelectType
        {
            get { return this.timelapseSelectType; }
            set { this.timelapseSelectType = value; }
        }

        /// <summary>
        /// タイマー
        /// </summary>
        private bool useFPS = false;
        public bool UseFPS
        {
            get { return useFPS; }
            set { useFPS = value; }
        }

        public static TimelapsSetting GetInstance(XElement element)
        {
            TimelapsSetting instance = new TimelapsSetting();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns);
            return element;
        }
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // Writes the same attribute names that SetValuesFromXElement reads, so a written
            // element loads back.
            element.SetAttributeValue(ns + "Interval", this.Interval);
            element.SetAttributeValue(ns + "Iteration", this.Iteration);
            element.SetAttributeValue(ns + "SoftFocusFrequency", this.SoftFocusFrequency);

            element.SetAttributeValue(ns + "TotalPeriod", this.TotalPeriod);
            element.SetAttributeValue(ns + "FPS", this.FPS);
            element.SetAttributeValue(ns + "TimelapseSelectType", this.TimelapseSelectType);
            element.SetAttributeValue(ns + "UseFPS", this.UseFPS);

            element.Add(GetElementTimelapsEventList());
        }
        /// <summary>
        /// These four are required: a missing attribute makes its cast or Value read throw, and a
        /// missing TimelapsEventList child makes the list read fail.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Interval = (TimeSpan)element.Attribute(ns + "Interval");
            this.Iteration = (int)element.Attribute(ns + "Iteration");
            this.SoftFocusFrequency = (ESoftFocusFrequency)Enum.Parse(typeof(ESoftFocusFrequency), element.Attribute(ns + "SoftFocusFrequency").Value);

            this.TimelapsEventList = GetInstanceTimelapsEventList(element.Element(ns + TimelapsEventList_Element_Name));

            // The remaining attributes are optional, so files without them load with the field
            // defaults.
            XAttribute totalPeriodAttribute = element.Attribute(ns + "TotalPeriod");
            if (totalPeriodAttribute != null)
            {
                this.TotalPeriod = (TimeSpan)totalPeriodAttribute;
            }
            XAttribute fpsAttribute = element.Attribute(ns + "FPS");
            if (fpsAttribute != null)
            {
                this.FPS = (decimal)fpsAttribute;
            }
            XAttribute timelapseSelectTypeAttribute = element.Attribute(ns + "TimelapseSelectType");
            if (timelapseSelectTypeAttribute != null)
            {
                this.TimelapseSelectType = (ETimelapseSelectType)Enum.Parse(typeof(ETimelapseSelectType), timelapseSelectTypeAttribute.Value);
            }
            var useFPSAttribute = element.Attribute(ns + "UseFPS");
            if (useFPSAttribute != null)
            {
                this.UseFPS = (bool)useFPSAttribute;
            }
        }

        /// <summary>
        /// TimelapsEventList must be non-null here, which GenDefault and GetInstance both ensure
        /// but a plain constructor does not.
        /// </summary>
        private XElement GetElementTimelapsEventList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + TimelapsEventList_Element_Name);
            for (int i = 0; i < this.TimelapsEventList.Count; i++)
            {
                element.Add(TimelapsEventList[i].GetElement());
            }
            return element;
        }
        private static List<TimelapsEvent> GetInstanceTimelapsEventList(XElement element)
        {
            List<TimelapsEvent> list = new List<TimelapsEvent>();
            // Every child element is read as a TimelapsEvent whatever its name, and an empty list
            // element gives an empty list.
            var elements = element.Elements();
            foreach (var elem in elements)
            {
                list.Add(TimelapsEvent.GetInstance(elem));
            }
            return list;
        }

        public static TimelapsSetting GenDefault()
        {
            // UseFPS is not set here, so it keeps false.
            return new TimelapsSetting()
            {
                SoftFocusFrequency = ESoftFocusFrequency.FirstTime,
                Interval = TimeSpan.FromSeconds(60),
                Iteration = 1,
                TimelapsEventList = new List<TimelapsEvent>(),
                TotalPeriod = TimeSpan.FromSeconds(defaltTotalPeriod),
                FPS = defaultFPS,
                TimelapseSelectType = ETimelapseSelectType.Normal,
            };
        }
        public object Clone()
        {
            // Copies the fields shallowly, then replaces the event list with clones of each event,
            // so the copy's list can change on its own. A null list stays null.
            var ret = this.MemberwiseClone() as TimelapsSetting;
            if (this.TimelapsEventList != null)
            {
                ret.TimelapsEventList = new List<TimelapsEvent>();
                foreach (var item in this.TimelapsEventList)
                {
                    ret.TimelapsEventList.Add(item.Clone() as TimelapsEvent);
                }
            }
            return ret;
        }
    }
}
