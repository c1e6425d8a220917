/*
 * Groups imaging channels into acquisition items and converts that grouping to and from XML in the
 * ICMSchemaUtil.NS namespace. Each item holds a list of channel numbers taken together and a
 * CurrentNumber that names one of them. The constructor builds the list from a channel list
 * according to the mode. Optimization mode greedily packs channels that AvailableSimultaneous
 * allows, up to CameraCount per item. Sequential and Manual modes make one item per channel. Sort,
 * IsValid and RegenerateSetting all look up items' channel numbers in a caller-supplied channel
 * list, so that list must contain every number the items use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 撮影方法詳細
    /// </summary>
	[Serializable()]
    public class AcquisitionSetting : ElementsConvertible,ICloneable
    {

        /// <summary>
        /// タグ名称
        /// </summary>
        public const string Element_Name = "AcquisitionSetting";

        /// <summary>
        /// 撮影モード
        /// </summary>
        public AcquisitionMode AcquisitionMode
        {
            get;set;
        }

        /// <summary>
        /// Ordered groups of channel numbers. GetElement, IsValid's later loops, Sort, Clone and
        /// RegenerateSetting iterate it directly, so it must be set before they run; the
        /// parameterless constructor leaves it null.
        /// </summary>
        public AcquisitionList AcquisitionList 
        {
            get;set;
        }
        /// <summary>
        /// XMLの要素からインスタンスを生成する
        /// </summary>
        /// <param name="element">設定値が入ったXML要素</param>
        static public AcquisitionSetting GetInstance(XElement element)
        {
            // A null element gives a null setting, not an empty one, so callers must handle null.
            if (element == null) return null;
            AcquisitionSetting instance = new AcquisitionSetting();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// このインスタンスからXMLの要素を生成する
        /// </summary>
        /// <returns>インスタンスのXML要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The enum is written by its name, which Enum.Parse in SetValuesFromXElement reads
            // back.
            element.SetAttributeValue(ns + "AcquisitionMode", this.AcquisitionMode);
            var listElm = new XElement(ns + "AcquisitionList");
            // Items keep their list order. For example, an item {1,3} with current 1 becomes an
            // AcquisitionItem with CurrentNumber="1" and a ChannelNumberList holding Value
            // elements 1 and 3 in that order.
            foreach (var unit in this.AcquisitionList)
            {
                var elemUnit = new XElement(ns + "AcquisitionItem");
                elemUnit.SetAttributeValue(ns + "CurrentNumber", unit.CurrentNumber);
                var elemNumberList = new XElement(ns + "ChannelNumberList");
                unit.ChannelNumberList.ForEach(ch => elemNumberList.Add(new XElement(ns + "Value", ch)));
                elemUnit.Add(elemNumberList);
                listElm.Add(elemUnit);
            }
            element.Add(listElm);
            return element;


        }

        /// <summary>
        /// XML属性からプロパティにセットする
        /// </summary>
        /// <param name="element">設定値が入ったXML要素</param>
        /// <param name="ns">Namespaceオブジェクト</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The AcquisitionMode attribute is required. If it is missing, reading .Value throws
            // NullReferenceException; an unknown name makes Enum.Parse throw ArgumentException.
            this.AcquisitionMode = (AcquisitionMode)Enum.Parse(typeof(AcquisitionMode), element.Attribute(ns + "AcquisitionMode").Value);
            AcquisitionList = new AcquisitionList();
            // Items from every AcquisitionList child are appended in document order. If no such
            // child exists, the result is an empty list, not null.
            foreach (var listElement in element.Elements(ns + "AcquisitionList").Elements(ns + "AcquisitionItem"))
            {
                var unit = new AcquisitionItem();
                unit.ChannelNumberList = new List<int>();
                foreach (var numberElem in listElement.Elements(ns + "ChannelNumberList").Elements(ns + "Value"))
                {
                    unit.ChannelNumberList.Add(int.Parse(numberElem.Value));
                }
                // If the CurrentNumber attribute is absent, the first channel number of the item
                // is used instead. An item with neither that attribute nor any Value element makes
                // First throw.
                var curAttr = listElement.Attribute(ns + "CurrentNumber")?.Value;
                unit.CurrentNumber = curAttr != null ? unit.CurrentNumber = int.Parse(curAttr) : unit.ChannelNumberList.First();
                AcquisitionList.Add(unit);
            }


        }

        public object Clone()
        {
            // Mode, list and camera count are carried over; the list is taken from
            // AcquisitionList.Clone.
            return new AcquisitionSetting()
            {
                AcquisitionMode = this.AcquisitionMode,
                AcquisitionList = this.AcquisitionList.Clone() as AcquisitionList,
                CameraCount = this.CameraCount
            };
        }

        public override string ToString()
        {
            // Gives the mode name followed by the list's own ToString in angle brackets.
            return $"{AcquisitionMode}<{AcquisitionList}>";
        }

        /// <summary>
        /// Returns true only if the items cover the given channels exactly, every partner channel
        /// can be taken together with its item's current channel, and Sequential mode uses
        /// single-channel items. The channels argument must not be null.
        /// </summary>
        public bool IsValid(List<Channel> channels)
        {
            //Checking empty

            if (AcquisitionList == null || AcquisitionList.Any(item => item == null) || AcquisitionList.Any(item => item.ChannelNumberList == null) || AcquisitionList.Any(item => item.ChannelNumberList.Count() == 0))
            {
                // A null list, a null item, or an item with a null or empty channel list fails. An
                // empty AcquisitionList passes this check and is then valid only against an empty
                // channel list.
                return false;
            }

            List<int> numberList = channels.Select(x => x.Number).ToList();
            numberList.Sort();
            List<int> numbersFromAcqSetting = new List<int>();
            foreach (var item in AcquisitionList)
            {
                item.ChannelNumberList.ForEach(number => { numbersFromAcqSetting.Add(number); });
            }
            numbersFromAcqSetting.Sort();
            // Both lists are sorted, so this compares them as multisets. Channels {1,2,3} with
            // items {3},{1,2} give [1,2,3] on both sides and pass. Items {1},{1,2,3} give
            // [1,1,2,3] and fail, so no channel may be repeated or left out.
            if (!numbersFromAcqSetting.SequenceEqual(numberList))
            {
                return false;
            }
            foreach (var acqItem in AcquisitionList)
            {
                int currentChIndex = acqItem.CurrentNumber;
                // CurrentNumber must name one of the channels, or First throws
                // InvalidOperationException instead of the method returning false.
                var currentCh = channels.First(ch => ch.Number == currentChIndex);
                foreach (var chIndexInItem in acqItem.ChannelNumberList)
                {
                    // Only pairs made with the current channel are checked; two non-current
                    // channels in the same item are never compared with each other.
                    if (currentChIndex != chIndexInItem)
                    {
                        var chInItem = channels.First(ch => ch.Number == chIndexInItem);
                        if (!AvailableSimultaneous(currentCh, chInItem))
                        {
                            return false;
                        }
                    }
                }
            }



            // If Sequential, all item has single number.
            if (AcquisitionMode == AcquisitionMode.Sequential)
            {
                if (AcquisitionList.Any(item => item.ChannelNumberList.Count() != 1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Defaults to 1. The mode constructor rejects values of zero or less, and in Optimization
        /// mode it caps how many channels one item can hold.
        /// </summary>
        public int CameraCount { get; set; } = 1;

        /// <summary>
        /// True only for the same method, the same CSU use and the same Z offset, with different
        /// emission filter wheel indices. Because the filter index must differ, a channel is never
        /// simultaneous with itself.
        /// </summary>
        public static bool AvailableSimultaneous(Channel ch1, Channel ch2)
        {
            return ch1.Method == ch2.Method && ch1.UseCSU == ch2.UseCSU && ch1.Emission.FilterWheelIndex != ch2.Emission.FilterWheelIndex && ch1.ZParameter.ZOffset == ch2.ZParameter.ZOffset;
        }

        /// <summary>
        /// 必要に応じて再作成
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        public static AcquisitionSetting RegenerateSetting(AcquisitionSetting setting, List<Channel> channels, int cameraCount)
        {
            // Only the old setting's mode is reused; its items are discarded and rebuilt from
            // channels. A null setting gives Optimization and Manual becomes Sequential, so a
            // regenerated setting never has Manual mode.
            AcquisitionMode mode;
            if (setting == null)
            {
                mode = AcquisitionMode.Optimization;
            }
            else if (setting.AcquisitionMode == AcquisitionMode.Manual)
            {
                mode = AcquisitionMode.Sequential;
            }
            else
            {
                mode = setting.AcquisitionMode;
            }
            AcquisitionSetting newSetting = new AcquisitionSetting(mode, channels, cameraCount);
            return newSetting;
        }

        public void RegenerateSetting(List<Channel> channels)
        {
            // This instance's AcquisitionMode is left unchanged, so a Manual instance keeps Manual
            // mode but gets a Sequential-style list of single-channel items.
            var setting = RegenerateSetting(this, channels, CameraCount);
            // Clearing empties the old list object for anyone else holding it, before this
            // instance switches to the cloned list.
            AcquisitionList.Clear();
            AcquisitionList = setting.AcquisitionList.Clone() as AcquisitionList;

        }

        public void Sort(List<Channel> channels)
        {
            // Items are ordered by their current channel: CSU channels first, then by method enum
            // order, then by ascending Z offset, then by current number. Each CurrentNumber must
            // exist in channels, or Find returns null and reading the property throws.
            var list = AcquisitionList.OrderByDescending(item =>
            {
                var ch = channels.Find(x => x.Number == item.CurrentNumber);
                return ch.UseCSU;
            })
                .ThenBy(item =>
                {
                    Channel ch = channels.Find(x => x.Number == item.CurrentNumber);
                    return ch.Method;
                })
                .ThenBy(item =>
                {
                    Channel ch = channels.Find(x => x.Number == item.CurrentNumber);
                    return ch.ZParameter.ZOffset;
                })
                .ThenBy(item => item.CurrentNumber).ToList();
            // The list is refilled in place, so the same AcquisitionList object is kept and anyone
            // holding it sees the new order.
            AcquisitionList.Clear();
            list.ForEach(item => AcquisitionList.Add(item));
        }

        /// <summary>
        /// Used by GetInstance and by Clone, which fill the properties afterwards.
        /// </summary>
        public AcquisitionSetting()
        {

        }

        /// <summary>
        /// 必要に応じてセッティングを再作成
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="channels"></param>
        public AcquisitionSetting(AcquisitionMode mode, List<Channel> channels, int cameraCount)
        {

            this.AcquisitionMode = mode;
            AcquisitionList = new AcquisitionList();
            CameraCount = cameraCount;
            // The mode and an empty list are already set when this throws, but the exception means
            // the object never reaches the caller.
            if (CameraCount <= 0)
            {
                throw new InvalidOperationException("Invalid Camera Count");
            }
            switch (this.AcquisitionMode)
            {
                case AcquisitionMode.Optimization:
                    {
                        List<int> linkedCh = new List<int>();
                        // Only these eight (CSU, method) pairs are visited, in this order. That
                        // order decides which channels seed items and which are pulled in as
                        // partners.
                        foreach (var (useCSU, method) in new[]{
                        (true, MethodType.ConfocalFluorescence), 
                        (true, MethodType.BrightField),
                        (true, MethodType.CEBrightField),
                        (true, MethodType.PhaseContrast),
                        (false, MethodType.EpiFluorescence),
                        (false, MethodType.BrightField),
                        (false, MethodType.CEBrightField),
                        (false, MethodType.PhaseContrast),
                        })
                        {

                            // Within one pair, the longest exposure comes first. A channel with no
                            // LightSource counts as int.MaxValue and so comes before all the
                            // others.
                            var sortedList = channels.Where(ch => ch.Method == method && ch.UseCSU == useCSU).OrderByDescending(ch => ch.LightSource != null ? ch.LightSource.Exposure : int.MaxValue).ToList();
                            foreach (var currentCh in sortedList)
                            {
                                // Channels already taken as a partner of an earlier item do not
                                // start an item of their own.
                                if (!linkedCh.Contains(currentCh.Number))
                                {
                                    AcquisitionItem newItem = new AcquisitionItem();
                                    newItem.ChannelNumberList = new List<int>();
                                    newItem.ChannelNumberList.Add(currentCh.Number);
                                    newItem.CurrentNumber = currentCh.Number;
                                    linkedCh.Add(currentCh.Number);
                                    // Bright field, CE bright field and phase contrast channels
                                    // always get a single-channel item, whatever CameraCount is;
                                    // only the fluorescence methods are grouped.
                                    if (method == MethodType.BrightField || method == MethodType.CEBrightField || method == MethodType.PhaseContrast)
                                    {
                                        AcquisitionList.Add(newItem);
                                        continue;
                                    }
                                    // The loop greedily adds the longest-exposure unlinked partner
                                    // that is compatible with the seed. For example, with
                                    // CameraCount 2 and confocal channels 1 (exposure 100, filter
                                    // 0), 3 (80, filter 0) and 2 (50, filter 1) at the same Z,
                                    // seed 1 takes 2 and gives {1,2}. Channel 3 finds no partner
                                    // and gives {3}, and channel 2 is skipped.
                                    while (newItem.ChannelNumberList.Count < CameraCount)
                                    {
                                        // Compatibility is checked only against the seed channel,
                                        // which matches the pair check in IsValid.
                                        var tempList = channels.Where(ch => AvailableSimultaneous(currentCh, ch) && !linkedCh.Contains(ch.Number)).OrderByDescending(ch => ch.LightSource.Exposure);
                                        if (tempList.Count() == 0)
                                        {
                                            break;
                                        }
                                        var nextCh = tempList.First();
                                        newItem.ChannelNumberList.Add(nextCh.Number);
                                        linkedCh.Add(nextCh.Number);
                                    }
                                    AcquisitionList.Add(newItem);
                                }
                            }
                        }
                        // The greedy order is replaced by the order Sort uses.
                        Sort(channels);
                        break;
                    }
                case AcquisitionMode.Sequential:
                    {
                        // One item per channel, in input order; this mode then sorts them.
                        foreach (var ch in channels)
                        {
                            AcquisitionItem item = new AcquisitionItem { ChannelNumberList = new List<int> { ch.Number }, CurrentNumber = ch.Number };
                            AcquisitionList.Add(item);
                        }
                        Sort(channels);
                        break;
                    }
                case AcquisitionMode.Manual:
                // Manual and any other value keep the input channel order, because Sort is not
                // called.
                default:
                    {
                        foreach (var ch in channels)
                        {
                            AcquisitionItem item = new AcquisitionItem { ChannelNumberList = new List<int> { ch.Number }, CurrentNumber = ch.Number };
                            AcquisitionList.Add(item);
                        }
                        break;
                    }
            }
        }
    }
}
