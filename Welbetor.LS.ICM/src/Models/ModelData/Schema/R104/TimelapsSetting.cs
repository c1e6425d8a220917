/*
 * Holds the time-lapse schedule and maps it to a TimelapsSetting XML element. The schedule has a
 * normal mode driven by Interval and Iteration, a fast mode whose frame count comes from
 * TotalPeriod and FPS, and an ordered list of TimelapsEvent items. GetInstance reads the core
 * attributes and the TimelapsEventList child as required data, then overrides the fast-mode fields
 * only when their attributes exist, so XML without those attributes keeps the field defaults.
 * GetElement writes every attribute and the event list back, and it needs TimelapsEventList to be
 * non-null, which GetInstance and GenDefault both ensure. SelectedIteration picks the frame count
 * for the current TimelapseSelectType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema.R104
{
    /// <summary>
    /// (CQ1 r.6.2) Name="RemoteControl"
    /// </summary>
    [Serializable]
    public class TimelapsSetting : ICloneable
    {
        public const string Element_Name = "TimelapsSetting";

        /// <summary>
        /// Name of the child element that wraps the events, used both when writing and when
        /// reading.
        /// </summary>
        public const string TimelapsEventList_Element_Name = "TimelapsEventList";

        private TimeSpan interval;

        private int iteration;

        /// <summary>
        /// 消し忘れ。
        /// 設定情報に残っていると新仕様および既存パッケージ上書き時に常にエラーとなるため
        /// 残しているが、データの設定および操作は行わない。
        /// </summary>
        private ESoftFocusFrequency softFocusFrequency;

        /// <summary>
        /// The constructor leaves this null, and GetElement reads its Count, so a plain new
        /// TimelapsSetting() needs a list before it is written.
        /// </summary>
        private List<TimelapsEvent> timelapsEventList;


        #region 早送りタイムラプスの機能追加 (@20131023)
        /// <summary>
        /// 総周期の既定値(sec)
        /// </summary>
        private const int defaltTotalPeriod = 60;

        /// <summary>
        /// 種類の既定値
        /// </summary>
        private const ETimelapseSelectType defaultTimelapseSelectType = ETimelapseSelectType.Normal;

        /// <summary>
        /// 最小ステップの周期数(フレーム数)が１の時の，タイムラプスの総周期。
        /// 0 < 1周期 < 総周期 ＝ Iteration
        /// 例. 60 (sec)
        /// </summary>
        private TimeSpan totalPeriod = TimeSpan.FromSeconds(defaltTotalPeriod);

        /// <summary>
        /// フレームレート
        /// </summary>
        private decimal fps = defaultFPS;

        /// <summary>
        /// (OnlyApplication)
        /// twice operation error => NullReference_Exception
        /// cf. TimelapseWin.SettingService.ImagingSetting3
        /// </summary>
        private ETimelapseSelectType timelapseSelectType;

        /// <summary>
        /// (OnlyApplication)
        /// 撮影アニメーションで使用するフラグ
        /// vsbQuickCapture_Click, winScheduleSetting.TimeLapse によって設定条件が異なる
        /// </summary>
        private bool useFPS;

        /// <summary>
        /// A constant may be declared after the fps field that uses it; the fps initializer and
        /// GenDefault both use it.
        /// </summary>
        private const decimal defaultFPS = 5m;

        #endregion 早送りタイムラプスの機能追加 (@20131023)



        /// <summary>
        /// タイムラプスのインターバル
        /// (CQ1 r.6.2) Name="RemoteControl"
        /// </summary>
        /// <remarks>表示で時間が目立たないことでトラブルをおさめていたので一時16分41秒を上限としていた。</remarks>
        public TimeSpan Interval
        {
            get { return this.interval; }
            set { this.interval = value; }
        }

        /// <summary>
        /// タイムラプスのインターバルの繰り返し回数
        /// (CQ1 r.6.2) Name="RemoteControl"
        /// </summary>
        public int Iteration
        {
            get { return this.iteration; }
            set { this.iteration = value; }
        }

        #region 早送りタイムラプスの機能追加 (@20131023)
        /// <summary>
        /// FPSで表すタイムラプスの総周期(フレーム数)
        /// </summary>
        public int FastIteration { get { return (int)Math.Ceiling(this.TotalPeriod.TotalSeconds * (double)this.FPS); } }

        /// <summary>
        /// タイムラプスの繰り返し回数(フレーム数)
        /// (Iteration) または (FastIteration) を返す
        /// </summary>
        public int SelectedIteration
        {
            get
            {
                var retVal = 0;
                // Only Normal and Fast are handled, and reading this with any other
                // TimelapseSelectType value throws NotImplementedException.
                switch ( this.TimelapseSelectType ) {
                    case ETimelapseSelectType.Normal: retVal = this.Iteration; break;
                    // Fast mode uses FastIteration, which is TotalPeriod in seconds times FPS,
                    // rounded up. The defaults of 60 s and 5 fps give 300 frames, and 10.5 s at 3
                    // fps gives 31.5, rounded up to 32.
                    case ETimelapseSelectType.Fast:   retVal = this.FastIteration; break;
                    default: throw new NotImplementedException();
                }
                return retVal;
            }
        }
        #endregion 早送りタイムラプスの機能追加 (@20131023)

        /// <summary>
        /// GetElement still writes this value, and GetInstance still reads it, with the attribute
        /// required.
        /// </summary>
        public ESoftFocusFrequency SoftFocusFrequency
        {
            get { return this.softFocusFrequency; }
            set { this.softFocusFrequency = value; }
        }

        public List<TimelapsEvent> TimelapsEventList
        {
            get { return this.timelapsEventList; }
            set { this.timelapsEventList = value; }
        }

        #region 早送りタイムラプスの機能追加 (@20131023)

        /// <summary>
        /// 最小ステップの周期数(フレーム数)が１の時の，タイムラプスの総周期
        /// (OnlyApplication) 初期インスタンス化の遅延のため， or 頻繁な操作のためデフォルトを設定
        /// cf. TimelapseWin.SettingService.ImagingSetting3
        /// </summary>
        public TimeSpan TotalPeriod
        {
            get { return this.totalPeriod; }
            set { this.totalPeriod = value; }
        }

        /// <summary>
        /// フレームレート
        /// (OnlyApplication) twice operation error => NullReference_Exception
        /// </summary>
        public decimal FPS
        {
            get { return this.fps; }
            set { this.fps = value; }
        }

        /// <summary>
        /// 種類
        /// </summary>
        public ETimelapseSelectType TimelapseSelectType
        {
            get { return this.timelapseSelectType; }
            set { this.timelapseSelectType = value; }
        }

        /// <summary>
        /// (OnlyApplication)
        /// 撮影アニメーションで使用するフラグ
        /// vsbQuickCapture_Click, winScheduleSetting.TimeLapse によって初期化位置が異なる
        /// 画像評価では既定値 = false
        /// </summary>
        public bool UseFPS
        {
            get { return this.useFPS; }
            set { this.useFPS = value; }
        }

        #endregion 早送りタイムラプスの機能追加 (@20131023)

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>Timelaps設定</returns>
        public static TimelapsSetting GetInstance(XElement element)
        {
            TimelapsSetting @this = new TimelapsSetting();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        /// <summary>
        /// Xデータを生成する
        /// </summary>
        /// <returns>Xデータ</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + Element_Name);

            this.SetValuesToXElement(retVal, ns);

            return retVal;
        }

        /// <summary>
        /// XElementに現在持っている値を設定する
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // LINQ to XML writes TimeSpan values in xs:duration form, for example PT1M for one
            // minute, and the TimeSpan conversion in SetValuesFromXElement reads that form back.
            element.SetAttributeValue(ns + "Interval", this.Interval);
            element.SetAttributeValue(ns + "Iteration", this.Iteration);
            // Enums are written by name, which matches the Enum.Parse used when reading.
            element.SetAttributeValue(ns + "SoftFocusFrequency", this.SoftFocusFrequency);

            element.SetAttributeValue(ns + "TotalPeriod", this.TotalPeriod);
            element.SetAttributeValue(ns + "FPS", this.FPS);
            element.SetAttributeValue(ns + "TimelapseSelectType", this.TimelapseSelectType);
            element.SetAttributeValue(ns + "UseFPS", this.UseFPS);

            // The event list is added after the attributes as a single child element.
            element.Add(this.GetElementTimelapsEventList());
        }

        /// <summary>
        /// XElementから設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Interval, Iteration, SoftFocusFrequency and the TimelapsEventList child are
            // required. A missing attribute makes the conversion or Enum.Parse throw, and a
            // missing list element fails inside GetInstanceTimelapsEventList.
            this.Interval = (TimeSpan)element.Attribute(ns + "Interval");
            this.Iteration = (int)element.Attribute(ns + "Iteration");
            this.SoftFocusFrequency =
                (ESoftFocusFrequency)Enum.Parse(typeof(ESoftFocusFrequency), element.Attribute(ns + "SoftFocusFrequency").Value);

            this.TimelapsEventList =
                GetInstanceTimelapsEventList(element.Element(ns + TimelapsEventList_Element_Name));


            #region 早送りタイムラプスの機能追加 (@20131023)

            // The four fast-mode attributes are optional, and an absent one leaves the value set
            // by the field initializer. That value is 60 seconds for TotalPeriod, 5 for FPS and
            // false for UseFPS, while TimelapseSelectType keeps the enum's zero value rather than
            // an explicit Normal.
            var total = element.Attribute(ns + "TotalPeriod");
            if (total != null) { this.TotalPeriod = (TimeSpan)total; }

            var fps = element.Attribute(ns + "FPS");
            if (fps != null) { this.FPS = (decimal)fps; }

            var tst = element.Attribute(ns + "TimelapseSelectType");
            if (tst != null) { this.TimelapseSelectType = (ETimelapseSelectType)Enum.Parse(typeof(ETimelapseSelectType), tst.Value); }

            var ufps = element.Attribute(ns + "UseFPS");
            if (ufps != null) { this.UseFPS = (bool)ufps; }

            #endregion 早送りタイムラプスの機能追加 (@20131023)


        }

        /// <summary>
        /// MMU.IUMR.RemoteControl.RemoteControlSettingにセットするためのXElementを生成する
        /// </summary>
        /// <returns>TimelapsEvents要素のXElement。各Elementの親にならない</returns>
        private XElement GetElementTimelapsEventList()
        {
            XElement retVal = new XElement(ICMSchemaUtil.NS + TimelapsEventList_Element_Name);
            // Writes one child per event, in list order.
            for (int i = 0; i < this.TimelapsEventList.Count; ++i)
            {
                retVal.Add(this.TimelapsEventList[i].GetElement());
            }

            return retVal;
        }

        /// <summary>
        /// TimelapsEventsのインスタンスを生成して、RemoteControlSettingのプロパティに設定する
        /// TimelapsEvents要素の親になるようなElementを指定してほしい
        /// </summary>
        /// <param name="element">TimelapsEventList要素を子に持っていること</param>
        /// <returns>TimelapsEventのリスト</returns>
        private static List<TimelapsEvent> GetInstanceTimelapsEventList(XElement element)
        {
            List<TimelapsEvent> retVal = new List<TimelapsEvent>();

            // Every direct child is passed to TimelapsEvent.GetInstance whatever its name, and the
            // list keeps document order; an empty list element gives an empty list.
            foreach (XElement timelapsEventElement in element.Elements())
            {
                retVal.Add(TimelapsEvent.GetInstance(timelapsEventElement));
            }

            return retVal;
        }

        #region Generator

        /// <summary>
        /// デフォルトの設定を生成する
        /// </summary>
        /// <returns>デフォルトのタイムラプス設定</returns>
        public static TimelapsSetting GenDefault()
        {
            // UseFPS is not set here and stays false.
            return new TimelapsSetting()
            {
                SoftFocusFrequency = ESoftFocusFrequency.FirstTime,
                Interval = TimeSpan.FromSeconds(60),
                Iteration = 1,
                TimelapsEventList = new List<TimelapsEvent>(),
                
                #region 早送りタイムラプスの機能追加 (@20131023)
                TotalPeriod = TimeSpan.FromSeconds( defaltTotalPeriod ),
                FPS = defaultFPS,
                TimelapseSelectType = defaultTimelapseSelectType,
                #endregion 早送りタイムラプスの機能追加 (@20131023)
            };
        }

        #endregion Generator

        public object Clone()
        {
            // MemberwiseClone copies the value fields, and the event list is rebuilt with cloned
            // events, so the copy and the original share neither the list nor its items. A null
            // list stays null.
            var retVal = this.MemberwiseClone() as TimelapsSetting;
            if (this.TimelapsEventList != null)
            {
                retVal.TimelapsEventList = new List<TimelapsEvent>();
                foreach (var item in this.TimelapsEventList)
                {
                    retVal.TimelapsEventList.Add(item.Clone() as TimelapsEvent);
                }
            }
            return retVal;
        }
    }
}
