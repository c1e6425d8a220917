/*
 * Holds one measurement schedule (start, length, cycle and expected duration) along with its well,
 * point and action sequences and dispense timing entries, and round-trips all of these to XML. The
 * schedule expands into Segment intervals, one per cycle from InitialTime up to EndTimePoint. Each
 * segment lasts the expected time, plus DispensePostTime when some action dispenses. IsOverlapped
 * walks two such expansions side by side. MergeWith pushes InitialTime later until no segment
 * collides with a list of existing segments, then inserts its own segments into that list.
 * TimePointCount and EndTimePoint use the same rule: Period minus expected time, divided by
 * Interval.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Timeline依存データ情報
    /// </summary>
    public class Timeline : IXmlDataSerializable
    {
        /// <summary>
        /// Timeline 名
        /// </summary>
        private string _Name;
        /// <summary>
        /// Start time
        /// </summary>
        private int _InitialTime;
        /// <summary>
        /// Measurement time length
        /// </summary>
        private int _Period;
        /// <summary>
        /// Measurement cycle
        /// </summary>
        private int _Interval;
        /// <summary>
        /// 想定時間
        /// </summary>
        private int _ExpectedTime;
        /// <summary>
        /// アクション色
        /// </summary>
        private string _Color;
        /// <summary>
        /// 想定時間を自動上書きするか
        /// </summary>
        private bool _OverrideExpectedTime;
        /// <summary>
        /// Neither flag is written by SerializeToXml or read by DeserializeFromXml, so both are
        /// lost on an XML round trip.
        /// </summary>
        private bool _HasError = false;
        private bool _IsInvalidExpectedTime = false;

        /// <summary>
        /// Also left out of the XML. DispensePostTime only lengthens segments when
        /// ContainsDispenseOperation is true.
        /// </summary>
        private int _DispensePostTime;
        private int? _PreviewFOVObjectiveCode;

        /// <summary>
        /// Well情報
        /// </summary>
        private WellSequence _WellSequence = new WellSequence();
        /// <summary>
        /// polling point information
        /// </summary>
        private PointSequence _PointSequence = new PointSequence();
        /// <summary>
        /// アクション情報
        /// </summary>
        private ActionList _ActionList = new ActionList();

        /// <summary>
        /// ディスペンス想定時間
        /// </summary>
        private List<ExpectedDispenseTime> _ExpectedDispenseTime = new List<ExpectedDispenseTime>();

        public Timeline() { }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int InitialTime
        {
            get { return _InitialTime; }
            set { _InitialTime = value; }
        }

        public int Period
        {
            get { return _Period; }
            set { _Period = value; }
        }

        public int Interval
        {
            get { return _Interval; }
            set { _Interval = value; }
        }

        public int ExpectedTime
        {
            get { return _ExpectedTime; }
            set { _ExpectedTime = value; }
        }

        public string Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        public bool OverrideExpectedTime
        {
            get { return _OverrideExpectedTime; }
            set { _OverrideExpectedTime = value; }
        }

        /// <summary>
        /// Getter-only properties hand out the same instances that serialization uses, so callers
        /// edit these collections in place rather than replacing them.
        /// </summary>
        public WellSequence WellSequence { get { return _WellSequence; } }
        public PointSequence PointSequence { get { return _PointSequence; } }
        public ActionList ActionList { get { return _ActionList; } }
        public List<ExpectedDispenseTime> ExpectedDispenseTime
        {
            get { return _ExpectedDispenseTime; }
        }

        #region シリアライズ
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Timeline";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Child elements follow the attributes in a fixed order: wells, points, actions, then
            // one element per dispense time entry.
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Name", _Name),
                new XAttribute(ns + "InitialTime", _InitialTime),
                new XAttribute(ns + "Period", _Period),
                new XAttribute(ns + "Interval", _Interval),
                new XAttribute(ns + "ExpectedTime", _ExpectedTime),
                new XAttribute(ns + "Color", _Color),
                new XAttribute(ns + "OverrideExpectedTime", _OverrideExpectedTime)
            );

            element.Add(_WellSequence.SerializeToXml());
            element.Add(_PointSequence.SerializeToXml());
            element.Add(_ActionList.SerializeToXml());
            foreach (ExpectedDispenseTime expectedDispenseTime in _ExpectedDispenseTime)
            {
                element.Add(expectedDispenseTime.SerializeToXml());
            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // The dispense list is emptied first, so calling this again replaces the entries
            // instead of appending to them.
            _ExpectedDispenseTime.Clear();
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "InitialTime", out _InitialTime);
            XmlUtil.GetAttributeValue(element, ".", "Period", out _Period);
            XmlUtil.GetAttributeValue(element, ".", "Interval", out _Interval);
            XmlUtil.GetAttributeValue(element, ".", "ExpectedTime", out _ExpectedTime);
            XmlUtil.GetAttributeValue(element, ".", "Color", out _Color);
            bool overwriteExpectedTime;
            // A missing or unreadable OverrideExpectedTime attribute yields false rather than
            // keeping the current value.
            _OverrideExpectedTime = XmlUtil.GetAttributeValue(element, ".", "OverrideExpectedTime", out overwriteExpectedTime) ? overwriteExpectedTime : false;

            // The nested sequences deserialize into the existing instances, so references obtained
            // earlier through the properties stay valid.
            _WellSequence.DeserializeFromXml(element.Element(WellSequence.ELEMENT_NAME));
            _PointSequence.DeserializeFromXml(element.Element(PointSequence.ELEMENT_NAME));
            _ActionList.DeserializeFromXml(element.Element(ActionList.ELEMENT_NAME));
            foreach (XElement expectedDispenseTimeElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.ExpectedDispenseTime.ELEMENT_NAME))
            {
                ExpectedDispenseTime expectedDispenseTime = new ExpectedDispenseTime();
                expectedDispenseTime.DeserializeFromXml(expectedDispenseTimeElement);
                _ExpectedDispenseTime.Add(expectedDispenseTime);
            }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// ライブアクション(TILE同時反映),プレビュー画像無しアクション(TILE同時反映),ライブアクション(ループ内でDispense)が存在するか
        /// </summary>
        public bool HasLiveAction
        {
            get
            {
                // ライブ系のアクションが存在するかどうか
                bool result = false;
                foreach (ActionItem actionItem in _ActionList.ActionItem)
                {
                    // Stops at the first action that reports a live option; an empty action list
                    // gives false.
                    if (actionItem.HasLiveOption)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }
        # endregion

        # region HasError

        public bool HasError
        {
            get { return _HasError; }
            set { _HasError = value; }
        }
        #endregion

        #region IsInvalidExpectedTime
        public bool IsInvalidExpectedTime
        {
            get { return _IsInvalidExpectedTime; }
            set { _IsInvalidExpectedTime = value; }
        }
        #endregion

        #region 終了情報
        /// <summary>
        /// Returns the end time.
        /// </summary>
        public int EndTime
        {
            // This is the end of the whole measurement window, not the start of the last time
            // point. For example, InitialTime 0 and Period 100 give 100 here, while EndTimePoint
            // may be 90.
            get { return InitialTime + Period; }
        }

        /// <summary>
        /// 終了時間
        /// </summary>
        public int EndTimePoint
        {
            get { return GetEndTimePoint(InitialTime); }
        }

        /// <summary>
        /// リアルタイム測定回数
        /// </summary>
        public int TimePointCount
        {
            get
            {
                // An expected time of zero or less counts as 1. Example: Period 100, ExpectedTime
                // 10, Interval 30 gives (90 / 30) + 1 = 4 time points, at 0, 30, 60 and 90.
                int expectedTime = (this.ExpectedTime > 0) ? this.ExpectedTime : 1;
                int period = this.Period - expectedTime;
                if(period < 0)
                {
                    return 0;
                }
                if (Interval > 0)
                {
                    return (period/ Interval) + 1;
                }
                else
                {
                    // An Interval of zero or below counts as a single time point, provided Period
                    // is at least the expected time.
                    return 1;
                }
            }
        }
        #endregion

        /// <summary>
        /// ディスペンス後の検知待ち時間
        /// </summary>
        public int DispensePostTime
        {
            get { return _DispensePostTime; }
            set { _DispensePostTime = value; }
        }

        /// <summary>
        /// ディスペンスを伴うアクションが存在するか
        /// </summary>
        public bool ContainsDispenseOperation
        {
            get
            {
                foreach (ActionItem actionItem in this.ActionList.ActionItem)
                {
                    Type actionType = actionItem.GetType();
                    // The comparison is on the exact runtime type, so classes derived from these
                    // action types are not matched.
                    if (actionType == typeof(ActionDispense))
                    {
                        return true;
                    }
                    if (actionType == typeof(ActionAcquire))
                    {
                        ActionAcquire actionAcquire = (ActionAcquire)actionItem;
                        // Only the first live option entry is consulted; later entries do not
                        // affect the result.
                        if (actionAcquire.LiveOption.Count > 0 && actionAcquire.LiveOption[0].DispensingExists)
                        {
                            return true;
                        }
                    }
                    else if (actionType == typeof(ActionAcquireBF))
                    {
                        ActionAcquireBF actionAcquireBF = (ActionAcquireBF)actionItem;
                        if (actionAcquireBF.LiveOption.Count > 0 && actionAcquireBF.LiveOption[0].DispensingExists)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 先頭のディスペンス有りの観察のプレビュー画像をを撮影する対物レンズコード
        /// </summary>
        public int? PreviewFOVObjectiveCode
        {
            get { return _PreviewFOVObjectiveCode; }
            set { _PreviewFOVObjectiveCode = value; }
        }

        #region オーバーライド情報

        /// <summary>
        /// オブジェクトの参照比較を行います。
        /// </summary>
        /// <param name="o">比較する参照</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object o)
        {
            // Timeline defines no == operator, so this is reference equality. Two timelines with
            // identical settings are unequal, and GetHashCode keeps the base behaviour to stay
            // consistent with that.
            return (this == o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region 互換性
        /// <summary>
        /// 指定したタイムラインとの間に測定時間の重なりが存在するかをチェックします
        /// </summary>
        /// <param name="that">タイムライン</param>
        /// <returns>true:ある false:ない</returns>
        public bool IsOverlapped(Timeline that)
        {
            // Both enumerations ascend by Begin, which lets the check run as a single merge-style
            // pass without materialising either list.
            var self = EnumTimePoint().GetEnumerator();
            var other = that.EnumTimePoint().GetEnumerator();

            // A timeline that yields no segments (Period ≤ 0 or Interval < 0) overlaps nothing.
            if (!self.MoveNext() || !other.MoveNext())
            {
                return false;
            }
            // From here on, self always holds the segment that begins first. An overlap exists
            // exactly when that segment ends after the other one begins.
            if (self.Current.Begin > other.Current.Begin)
            {
                var temp = self;
                self = other;
                other = temp;
            }

            while (true)
            {
                // End is exclusive, so a segment ending exactly where the other begins is not an
                // overlap. Example: [0,10) against [12,20) is not an overlap, and [0,15) against
                // [12,20) is.
                if (self.Current.End > other.Current.Begin)
                {
                    return true;
                }

                // When the earlier-starting sequence runs out, every remaining segment of the
                // other begins after all of its segments.
                if (!self.MoveNext())
                {
                    return false;
                }
                if (self.Current.Begin > other.Current.Begin)
                {
                    var temp = self;
                    self = other;
                    other = temp;
                }
            }

        }

        /// <summary>
        /// タイムラインをタイムポイントに分解して返します。
        /// </summary>
        public List<Segment> Segmentalize()
        {
            // Returns a new list that the caller owns; it can be passed as the existing segments
            // to MergeWith of another timeline.
            var result = new List<Segment>();

            foreach (var p in EnumTimePoint())
            {
                result.Add(p);
            }

            return result;
        }

        /// <summary>
        /// 指定されたタイムポイント群とのマージ。
        /// </summary>
        /// <returns>調整による変化に対して真を返します。</returns>
        public bool MergeWith(List<Segment> timepoints)
        {
            // Uses the current InitialTime as the lower bound, so the start can only move later.
            return MergeWith(timepoints, InitialTime);
        }

        /// <summary>
        /// 指定されたタイムポイント群とのマージ。
        /// </summary>
        /// <returns>調整による変化に対して真を返します。</returns>
        public bool MergeWith(List<Segment> timepoints, int initialTime)
        {
            bool result = false;

            // 1) 初期位置を探す。
            int selfInitialTime = InitialTime;
            // The candidate start is the later of the current start and the given lower bound.
            if (selfInitialTime < initialTime)
            {
                selfInitialTime = initialTime;
            }

            // Declared before the label so that a restart does not reset it; the index only moves
            // forward because the candidate start only grows.
            int iExplicit = 0;

        loop_base:

            // とりあえずself以降でselfに重ならない場所にある配列添字を探す
            // これが自分以降の既存タイムポイントの基準位置となる
            for (; iExplicit < timepoints.Count; iExplicit++)
            {
                // Skips existing segments that end at or before the candidate start, since they
                // can never collide with this timeline.
                if (selfInitialTime < timepoints[iExplicit].End)
                {
                    break;
                }
            }

            // 1) ベース既存TPとのチェック
            {
                int j = iExplicit;
                foreach (var st in EnumTimePoint(selfInitialTime))
                {
                    // 既存TPに対して、未接触region内の添字まで進める
                    for (; j < timepoints.Count; j++)
                    {
                        // Advances to the first existing segment that ends after this segment
                        // begins; earlier ones lie entirely before it.
                        if (st.Begin < timepoints[j].End)
                        {
                            break;
                        }
                    }

                    // 現在の添字位置の既存TPに接触するなら調整する
                    for (int k = j; k < timepoints.Count; k++)
                    {

                        // Stops once an existing segment begins at or after this segment's end.
                        // This relies on the list being ordered by time.
                        if (st.End <= timepoints[k].Begin)
                        {
                            break;
                        }
                        if (st.Begin < timepoints[k].End)
                        {
                            // Shifts the start so this segment would begin exactly where the
                            // colliding one ends, then rechecks every segment from scratch.
                            // Example: own segment [10,20) against existing [0,15) moves the start
                            // by 5, giving [15,25). Each restart moves the start strictly later.
                            selfInitialTime += timepoints[k].End - st.Begin;
                            goto loop_base;
                        }
                    }

                }
            }

            // InitialTime must be updated before step 2, because EnumTimePoint() below reads it to
            // produce the shifted segments. The return value reports only this shift; the list is
            // modified either way.
            if (InitialTime != selfInitialTime)
            {
                InitialTime = selfInitialTime;
                result = true;
            }

            // 2) 基準点の直前に挿入すべき現在のTPを挿入する。(ここでは終了位置のみ一致で排他)
            {
                // Each own segment goes in front of the first existing segment that begins at or
                // after its end.
                int j = iExplicit;

                foreach (var st in EnumTimePoint())
                {
                    for (; j < timepoints.Count; j++)
                    {
                        if (st.End <= timepoints[j].Begin)
                        {
                            // The post-increment keeps j pointing at the same existing segment
                            // after the insert shifts it one place right. The goto acts as a
                            // continue to the next own segment.
                            timepoints.Insert(j++, st);
                            goto outer;
                        }
                    }

                    // No later existing segment fits, so the segment is appended. j then equals
                    // Count, so every following own segment is appended in order too.
                    timepoints.Add(st);
                    j++;

                outer:;
                }
            }

            return result;
        }

        /// <summary>
        /// タイムポイントに分解して返します。
        /// </summary>
        public IEnumerable<Segment> EnumTimePoint()
        {
            return EnumTimePoint(InitialTime);
        }

        private IEnumerable<Segment> EnumTimePoint(int initialTime)
        {
            // An expected time of zero or below counts as 1, the same rule TimePointCount and
            // GetEndTimePoint use.
            int expectedTime = (this.ExpectedTime > 0) ? this.ExpectedTime : 1;
            int endTimePoint = GetEndTimePoint(initialTime);
            // The post-dispense wait lengthens every segment, not just the ones tied to a
            // dispensing action.
            int postTime = (ContainsDispenseOperation) ? DispensePostTime : 0;

            // The check comes after the locals, but because this is an iterator nothing runs until
            // the first MoveNext.
            if (Period <= 0 || Interval < 0)
            {
                yield break;
            }

            if (Interval == 0)
            {
                // A zero Interval means a single measurement at the start, whatever the Period.
                yield return new Segment(this, initialTime, initialTime + expectedTime + postTime);
            }
            else
            {
                // When Period is shorter than the expected time, GetEndTimePoint returns the
                // start, so exactly one segment is still produced here even though TimePointCount
                // reports 0.
                for (int t = initialTime; t <= endTimePoint; t += Interval)
                {
                    yield return new Segment(this, t, t + expectedTime + postTime);
                }
            }
        }
        #endregion

        private int GetEndTimePoint(int initialTime)
        {
            if (Interval <= 0)
            {
                return initialTime;
            }

            int intervalTime = (ExpectedTime > 0) ? ExpectedTime : 1;
            int period = Period - intervalTime;

            if (period < 0)
            {
                return initialTime;
            }

            // Rounds the usable span down to a whole number of intervals. Example: Period 100,
            // ExpectedTime 10, Interval 30 gives (90 / 30) * 30 + start = start + 90.
            return (period / Interval) * Interval + initialTime;
        }

        #region 内部クラス
        /// <summary>
        /// Begin is inclusive and End is exclusive, judging by how IsOverlapped and MergeWith
        /// compare them. Each segment keeps a reference to the timeline that produced it.
        /// </summary>
        public struct Segment
        {
            private Timeline _Timeline;
            private int _Begin;
            private int _End;

            public Segment(Timeline timeline, int begin, int end)
            {
                _Timeline = timeline;
                _Begin = begin;
                _End = end;
            }

            public Timeline Timeline { get { return _Timeline; } }

            public int Begin { get { return _Begin; } }
            public int End { get { return _End; } }

            public override string ToString()
            {
                // Reads the timeline's Name, so a default-constructed Segment, whose timeline is
                // null, throws here.
                return _Timeline.Name + ":" + _Begin.ToString() + "->" + _End.ToString();
            }
        }
        #endregion
    }
}
