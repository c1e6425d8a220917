/*
 * Holds the autofocus retry settings: distances, neighbor difference limits, one neighbor
 * difference per objective lens, and a plate deflection parameter. These are stored as child
 * elements of one XML element. Loading tolerates a missing SkipNeighborDistance and a missing
 * PlateDeflectionParameter, but every other value is required. UpdateAFRetryParameter fills gaps
 * in an instance loaded from an older file by copying from GenDefault. GetNeighborDifference looks
 * up the per-lens entry by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class AutoFocusRetryParameter
    {
        public const string Element_Name = "AutoFocusRetryParameter";
        public const string AutoFocusNeighborDifferenceList_Element_Name = "AutoFocusNeighborDifferenceList";

        private int retryDistance;
        private int beforeTimeAutoFocusDifference;
        private int maxAutoFocusNeighborDifference;
        private int minAutoFocusNeighborDifference;
        /// <summary>
        /// Starts empty, but SetValuesFromXElement always replaces it with the parsed list.
        /// </summary>
        private List<AutoFocusNeighborDifference> autoFocusNeighborDifferenceList = new List<AutoFocusNeighborDifference>();
        /// <summary>
        /// GetElement calls GetElement on this object, so it must be non-null; loading falls back
        /// to the default when the element is absent.
        /// </summary>
        private PlateDeflectionParameter plateDeflectionParameter;
        private decimal maxNeighborDistance;
        private decimal minNeighborDistance;
        private decimal moveInnerDistance;
        private decimal overDistance;

        /// <summary>
        /// リトライ距離
        /// </summary>
        public int RetryDistance
        {
            get { return retryDistance; }
            set { retryDistance = value; }
        }

        /// <summary>
        /// 前回合焦差分距離
        /// </summary>
        public int BeforeTimeAutoFocusDifference
        {
            get { return beforeTimeAutoFocusDifference; }
            set { beforeTimeAutoFocusDifference = value; }
        }

        /// <summary>
        /// 最大隣接先合焦差分最大値
        /// </summary>
        public int MaxAutoFocusNeighborDifference
        {
            get { return maxAutoFocusNeighborDifference; }
            set { maxAutoFocusNeighborDifference = value; }
        }

        /// <summary>
        /// 最大隣接先合焦差分最小値
        /// </summary>
        public int MinAutoFocusNeighborDifference
        {
            get { return minAutoFocusNeighborDifference; }
            set { minAutoFocusNeighborDifference = value; }
        }

        /// <summary>
        /// 対物レンズ名ごとの隣接先合焦差分距離
        /// </summary>
        public List<AutoFocusNeighborDifference> AutoFocusNeighborDifferenceList
        {
            get { return autoFocusNeighborDifferenceList; }
            set { autoFocusNeighborDifferenceList = value; }
        }

        /// <summary>
        /// プレートのたわみ補正パラメータ
        /// </summary>
        public PlateDeflectionParameter PlateDeflectionParameter
        {
            get { return plateDeflectionParameter; }
            set { plateDeflectionParameter = value; }
        }

        /// <summary>
        /// 合焦し直し距離最大値
        /// </summary>
        public decimal MaxNeighborDistance
        {
            get { return maxNeighborDistance; }
            set { maxNeighborDistance = value; }
        }

        /// <summary>
        /// 合焦し直し距離最小値
        /// </summary>
        public decimal MinNeighborDistance
        {
            get { return minNeighborDistance; }
            set { minNeighborDistance = value; }
        }

        /// <summary>
        /// 合焦やり直しスキップ距離
        /// </summary>
        public decimal? SkipNeighborDistance { get; set; }

        /// <summary>
        /// 合焦し直し状態 内側 [mm]
        /// </summary>
        public decimal MoveInnerDistance
        {
            get { return moveInnerDistance; }
            set { moveInnerDistance = value; }
        }

        /// <summary>
        /// 合焦し直し状態 外側 [mm]
        /// </summary>
        public decimal OverDistance
        {
            get { return overDistance; }
            set { overDistance = value; }
        }

        /// <summary>
        /// AF自動調整にてLoad処理を受けた場合に呼ばれる
        /// </summary>
        /// <param name="systemVer">XMLのバージョン(4.0,5.0,6.0)</param>
        /// <param name="updateTarget">ロードしたmethodsディレクトリ内のPackage_AFリトライ
        ///                             パラメータ.xml（上書きされない限りは5.0以前の状態）</param>
        public static void UpdateAFRetryParameter(string systemVer, AutoFocusRetryParameter updateTarget)
        {
            // NOTE: プロパティ追加すると設定の復元→保存で古いXMLが消失してしまうので、常に不足項目を検査して補填する

            AutoFocusRetryParameter defs = GenDefault();
            // For structure versions 1.0 and 2.0, the two distances are overwritten with the
            // defaults 0.2 and -0.2 whatever they held; for other versions they are kept.
            if (systemVer == "1.0" || systemVer == "2.0")
            {
                updateTarget.MoveInnerDistance = defs.MoveInnerDistance;
                updateTarget.OverDistance = defs.OverDistance;
            }

            // Only lens names missing from the target are added and existing entries keep their
            // values; for example, a target holding only PLAPON2X ends with PLAPON2X plus the five
            // other default lenses appended.
            foreach (var checkItem in defs.AutoFocusNeighborDifferenceList)
            {
                if (!updateTarget.AutoFocusNeighborDifferenceList.Exists(item => item.Name == checkItem.Name))
                {//ターゲットのリストに存在しない場合(対物レンズ名)
                    // The added entry comes from a freshly built default, so it is not shared with
                    // any other instance.
                    updateTarget.AutoFocusNeighborDifferenceList.Add(checkItem);
                }
            }
        }

        public AutoFocusNeighborDifference GetNeighborDifference(string objectiveLensProductName)
        {
            // Returns null when no entry has this name, and throws if two entries share it; names
            // are compared with exact, case-sensitive string equality.
            return AutoFocusNeighborDifferenceList.Where(item => item.Name == objectiveLensProductName).SingleOrDefault();
        }

        public static AutoFocusRetryParameter GetInstance(XElement element)
        {
            AutoFocusRetryParameter autoFocusRetryParameter = new AutoFocusRetryParameter();
            autoFocusRetryParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return autoFocusRetryParameter;
        }

        /// <summary>
        /// The distances are written as child elements, not attributes, followed by the per-lens
        /// list and then the plate deflection element.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + Element_Name);
            //メンバ
            owner.Add(new XElement(ns + "RetryDistance", RetryDistance));     //リトライ距離
            owner.Add(new XElement(ns + "BeforeTimeAutoFocusDifference", BeforeTimeAutoFocusDifference));     //前回合焦差分距離
            owner.Add(new XElement(ns + "MaxAutoFocusNeighborDifference", MaxAutoFocusNeighborDifference));   //最大隣接先合焦差分最大値
            owner.Add(new XElement(ns + "MinAutoFocusNeighborDifference", MinAutoFocusNeighborDifference));   //最大隣接先合焦差分最小値
            owner.Add(new XElement(ns + "MaxNeighborDistance", MaxNeighborDistance));           //合焦し直し距離最大値
            owner.Add(new XElement(ns + "MinNeighborDistance", MinNeighborDistance));           //合焦し直し距離最小値
            // An unset skip distance is omitted rather than written empty, which matches the null
            // check on read.
            if (SkipNeighborDistance != null)
            {
                owner.Add(new XElement(ns + "SkipNeighborDistance", SkipNeighborDistance));  //合焦し直しスキップ距離
            }
            owner.Add(new XElement(ns + "MoveInnerDistance", MoveInnerDistance));      //合焦し直し状態 内側
            owner.Add(new XElement(ns + "OverDistance", OverDistance));            //合焦し直し状態 外側

            owner.Add(GetElementAutoFocusNeighborDifferenceList());         //対物レンズ名ごとの隣接先合焦差分距離
            owner.Add(this.PlateDeflectionParameter.GetElement());            //プレートのたわみ補正パラメータ
            return owner;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //メンバ
            RetryDistance = (int)element.Element(ns + "RetryDistance");   //リトライ距離
            BeforeTimeAutoFocusDifference = (int)element.Element(ns + "BeforeTimeAutoFocusDifference");   //前回合焦差分距離
            MaxAutoFocusNeighborDifference = (int)element.Element(ns + "MaxAutoFocusNeighborDifference");   //最大隣接先合焦差分最大値
            MinAutoFocusNeighborDifference = (int)element.Element(ns + "MinAutoFocusNeighborDifference");   //最大隣接先合焦差分最小値
            MaxNeighborDistance = (decimal)element.Element(ns + "MaxNeighborDistance");         //合焦し直し距離最大値
            MinNeighborDistance = (decimal)element.Element(ns + "MinNeighborDistance");         //合焦し直し距離最小値
            var SkipNeighborDistanceElem = element.Element(ns + "SkipNeighborDistance");         //合焦し直しスキップ距離
            // When absent, SkipNeighborDistance stays null, so round-tripping such a file does not
            // add the element.
            if (SkipNeighborDistanceElem != null)
            {
                SkipNeighborDistance = (decimal)SkipNeighborDistanceElem;  
            }
            MoveInnerDistance = (decimal)element.Element(ns + "MoveInnerDistance");   //合焦し直し状態 内側
            OverDistance = (decimal)element.Element(ns + "OverDistance");         //合焦し直し状態 外側

            // The list element is required, because the helper enumerates its children.
            AutoFocusNeighborDifferenceList = GetInstanceAutoFocusNeighborDifferenceList(element.Element(ns + AutoFocusNeighborDifferenceList_Element_Name));
            var plateDeflectionParameterElem = element.Element(ns + "PlateDeflectionParameter"); //プレートのたわみ補正パラメータ
            // A missing PlateDeflectionParameter element falls back to the default, so GetElement
            // can always write one afterwards.
            this.PlateDeflectionParameter = plateDeflectionParameterElem != null ?
                Welbetor.LS.ICM.Models.ModelData.Schema.PlateDeflectionParameter.GetInstance(plateDeflectionParameterElem) : Welbetor.LS.ICM.Models.ModelData.Schema.PlateDeflectionParameter.GenDefault();
        }

        private XElement GetElementAutoFocusNeighborDifferenceList()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + AutoFocusNeighborDifferenceList_Element_Name);
            for (int i = 0; i < this.AutoFocusNeighborDifferenceList.Count; i++)
            {
                owner.Add(this.AutoFocusNeighborDifferenceList[i].GetElement());
            }
            return owner;
        }

        private static List<AutoFocusNeighborDifference> GetInstanceAutoFocusNeighborDifferenceList(XElement element)
        {
            List<AutoFocusNeighborDifference> AutoFocusNeighborDifferenceList = new List<AutoFocusNeighborDifference>();
            // Every child becomes an entry regardless of its element name.
            foreach (XElement item in element.Elements())
            {
                AutoFocusNeighborDifferenceList.Add(AutoFocusNeighborDifference.GetInstance(item));
            }
            return AutoFocusNeighborDifferenceList;
        }

        /// <summary>
        /// デフォルトの対物レンズごとのリトライパラメータリストを生成する
        /// </summary>
        /// <returns>対物レンズごとのリトライパラメータリスト</returns>
        public static AutoFocusRetryParameter GenDefault()
        {
            // The defaults set SkipNeighborDistance to 9, so an instance built here always writes
            // that element; UpdateAFRetryParameter takes its merge values from this method.
            return new AutoFocusRetryParameter
            {
                RetryDistance = 20,        //リトライ距離
                BeforeTimeAutoFocusDifference = 5,      //前回合焦差分距離
                MaxAutoFocusNeighborDifference = 25,    //最大隣接先合焦差分最大値
                MinAutoFocusNeighborDifference = 10,    //最大隣接先合焦差分最小値
                AutoFocusNeighborDifferenceList = new List<AutoFocusNeighborDifference>()
                {
                    new AutoFocusNeighborDifference{Name="PLAPON2X" , Difference=90},
                    new AutoFocusNeighborDifference{Name="UPLSAPO4X", Difference=20},
                    new AutoFocusNeighborDifference{Name="UPLXAPO4X", Difference=20},
                    new AutoFocusNeighborDifference{Name="UPLSAPO60XO", Difference=1},
                    new AutoFocusNeighborDifference{Name="UPLSAPO100XO", Difference=1},
                    new AutoFocusNeighborDifference{Name="UPLSAPO60XS", Difference=1},
                },
                MaxNeighborDistance = 10,   //合焦し直し距離最大値
                MinNeighborDistance = 0.5M,   //合焦し直し距離最小値
                SkipNeighborDistance = 9,   //合焦し直しスキップ距離
                MoveInnerDistance = 0.2M,    //合焦し直し状態 内側
                OverDistance = -0.2M,      //合焦し直し状態 外側
                PlateDeflectionParameter = PlateDeflectionParameter.GenDefault(),
            };
        }
    }
}
