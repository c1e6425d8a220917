/*
 * Holds time-lapse acquisition settings: FPS limiter flags and level, a GC mode, two optional
 * flags, a table of limit entries keyed by acquisition count and binning, and image-update and
 * wait sub-parameters. It serialises to one XML element whose attributes hold the scalar settings
 * and whose children are the limit table and the two sub-parameter elements. On read, the three
 * FPS attributes are required and everything else is optional; anything absent keeps the value
 * from the field initialisers. GetLimitParameter picks the table entry that matches a given count
 * and binning.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// [CRDS-16] TimeLapseの高速化 で追加する、タイムラプスの撮影パラメータ
    /// </summary>
    [Serializable]
    public class SequentialAcquisitionParameter
    {
        public const string Element_Name = "SequentialAcquisitionParameter";
        /// <summary>
        /// Name of the wrapper element that holds one child per limit entry. It is used both when
        /// writing the table and when finding it on read.
        /// </summary>
        public const string AcquisitionLimitList_Element_Name = "SequentialAcquisitionLimitParameterList";

        /// <summary>
        /// FPSの設定値を表示するオプション機能が有効か
        /// </summary>
        private bool isShowingFPSSettingEnabled = false;
        public bool IsShowingFPSSettingEnabled
        {
            get
            {
                return isShowingFPSSettingEnabled;
            }
            set
            {
                isShowingFPSSettingEnabled = value;
            }
        }

        /// <summary>
        /// 撮影速度上限機能が有効か
        /// </summary>
        private bool isFPSLimitterEnabled = false;
        public bool IsFPSLimitterEnabled
        {
            get
            {
                return isFPSLimitterEnabled;
            }
            set
            {
                isFPSLimitterEnabled = value;
            }
        }

        /// <summary>
        /// 撮影速度上限機能の段数,0～15
        /// </summary>
        private int fpsLimitterSetting;
        /// <summary>
        /// The setter does not clamp, so a value outside the documented 0-15 range passes through
        /// to the XML unchanged; GenDefault uses 15.
        /// </summary>
        public int FpsLimitterSetting
        {
            get
            {
                return fpsLimitterSetting;
            }
            set
            {
                fpsLimitterSetting = value;
            }
        }

        /// <summary>
        /// Fast Time GC Mode
        /// </summary>
        public FastTimeGCMode FastTimeGCMode
        {
            get
            {
                return fastTimeGCMode;
            }
            set
            {
                fastTimeGCMode = value;
            }
        }
        /// <summary>
        /// Starts at Default, so an element read without a FastTimeGCMode attribute keeps Default.
        /// </summary>
        private FastTimeGCMode fastTimeGCMode = FastTimeGCMode.Default;

        /// <summary>
        /// TrimmingObservableのトリミングサイズ変更時にFPS計算に影響を与えるかの設定
        /// </summary>
        private bool isFPSCalculationUseTrimmingSize = false;
        public bool IsFPSCalculationUseTrimmingSize
        {
            get
            {
                return isFPSCalculationUseTrimmingSize;
            }
            set
            {
                isFPSCalculationUseTrimmingSize = value;
            }
        }

        /// <summary>
        /// ViewerでGC機能が有効か
        /// </summary>
        private bool isEnableGCFromViewer = false;
        public bool IsEnableGCFromViewer
        {
            get
            {
                return isEnableGCFromViewer;
            }
            set
            {
                isEnableGCFromViewer = value;
            }
        }

        /// <summary>
        /// 取り込みごとのパラメータテーブル
        /// </summary>
        public List<SequentialAcquisitionLimitParameter> AcquisitionLimitList
        {
            get
            {
                return acquisitionLimitList;
            }
            set
            {
                acquisitionLimitList = value;
            }
        }
        /// <summary>
        /// The public field and the AcquisitionLimitList property expose the same list reference.
        /// The initialiser gives every new instance the default table before any XML is read.
        /// </summary>
        public List<SequentialAcquisitionLimitParameter> acquisitionLimitList = SequentialAcquisitionLimitParameter.GenDefault();

        /// <summary>
        /// 画像更新の制御設定
        /// </summary>
        public SequentialImageUpdateParameter ImageUpdateParameter
        {
            get
            {
                return imageUpdateParameter;
            }
            set
            {
                imageUpdateParameter = value;
            }
        }
        /// <summary>
        /// Public field backing ImageUpdateParameter, set to the default settings so that an
        /// element read without the child still has a value to write back.
        /// </summary>
        public SequentialImageUpdateParameter imageUpdateParameter = SequentialImageUpdateParameter.GenDefault();

        /// <summary>
        /// 撮像ウェイト制御設定
        /// </summary>
        public SequentialAcquisitionWaitParameter WaitParameter
        {
            get
            {
                return waitParameter;
            }
            set
            {
                waitParameter = value;
            }
        }
        /// <summary>
        /// Public field backing WaitParameter, set to the default settings so that an element read
        /// without the child still has a value to write back.
        /// </summary>
        public SequentialAcquisitionWaitParameter waitParameter = SequentialAcquisitionWaitParameter.GenDefault();

        /// <summary>
        /// 現像時に使用するパラメータを<see cref="acquisitionLimitList"/>から取得する
        /// </summary>
        /// <param name="acquisitionCount"></param>
        /// <param name="binning"></param>
        /// <returns></returns>
        public SequentialAcquisitionLimitParameter GetLimitParameter(int acquisitionCount, int binning)
        {
            // Linear scan that returns the first entry whose AcquisitionCount and Binning both
            // match. For example, with entries (1,1), (4,1) and (4,2), a call with (4,2) returns
            // the third entry and a call with (8,1) returns null. A null list also gives null, so
            // callers must handle null.
            SequentialAcquisitionLimitParameter limitParameter = null;
            if (acquisitionLimitList != null)
            {
                foreach (var parameter in acquisitionLimitList)
                {
                    if (parameter.AcquisitionCount == acquisitionCount
                        && parameter.Binning == binning)
                    {
                        limitParameter = parameter;
                        break;
                    }
                }
            }

            return limitParameter;
        }

        #region XML-IO
        /// <summary>
        /// XElementから構築する
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static SequentialAcquisitionParameter GetInstance(XElement element)
        {
            SequentialAcquisitionParameter instance = new SequentialAcquisitionParameter();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XMLに出力する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "IsFPSLimitterEnabled", this.IsFPSLimitterEnabled);
            element.SetAttributeValue(ns + "IsShowingFPSSettingEnabled", this.IsShowingFPSSettingEnabled);
            element.SetAttributeValue(ns + "FpsLimitterSetting", this.FpsLimitterSetting);
            element.SetAttributeValue(ns + "IsFPSCalculationUseTrimmingSize", this.IsFPSCalculationUseTrimmingSize);
            element.SetAttributeValue(ns + "IsEnableGCFromViewer", this.IsEnableGCFromViewer);
            // SetAttributeValue stores the enum as its member name, and that name is what
            // Enum.Parse reads back in SetValuesFromXElement.
            element.SetAttributeValue(ns + "FastTimeGCMode", this.FastTimeGCMode);
            // The three children are added with no null check, so AcquisitionLimitList,
            // ImageUpdateParameter and WaitParameter must all be set here or the call throws.
            element.Add(this.GetElementSequentialAcquisitionLimitParameterList());
            element.Add(this.ImageUpdateParameter.GetElement());
            element.Add(this.WaitParameter.GetElement());

            return element;
        }

        /// <summary>
        /// XElementから構築する
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The first three attributes are required, because the casts to bool and int throw
            // when the attribute is missing. The later attributes and children are optional.
            this.IsShowingFPSSettingEnabled = (bool)element.Attribute(ns + "IsShowingFPSSettingEnabled");
            this.IsFPSLimitterEnabled = (bool)element.Attribute(ns + "IsFPSLimitterEnabled");
            this.FpsLimitterSetting = (int)element.Attribute(ns + "FpsLimitterSetting");
            var attr = element.Attribute(ns + "IsFPSCalculationUseTrimmingSize");
            if(attr != null)
            {
                 this.IsFPSCalculationUseTrimmingSize = (bool)attr;
            }
            var attr2 = element.Attribute(ns + "IsEnableGCFromViewer");
            if(attr2 != null)
            {
                 this.IsEnableGCFromViewer = (bool)attr2;
            }
            var attr3 = element.Attribute(ns + "FastTimeGCMode");
            if(attr3 != null)
            {
                 // Enum.Parse is case-sensitive in this overload and throws on text that names no
                 // FastTimeGCMode member.
                 this.FastTimeGCMode = (FastTimeGCMode)Enum.Parse(typeof(FastTimeGCMode), (string)attr3);
            }

            XElement slaEle = element.Element(ns + AcquisitionLimitList_Element_Name);
            if (slaEle != null)
            {
                // The parsed list replaces the default table entirely. An empty wrapper element
                // therefore yields an empty list, and GetLimitParameter then returns null for
                // every query.
                this.acquisitionLimitList = GetInstanceSequentialAcquisitionLimitParameterList(slaEle);
            }
            
            XElement ele1 = element.Element(ns + "SequentialImageUpdateParameter");
            if(ele1 != null)
            {
                this.ImageUpdateParameter = SequentialImageUpdateParameter.GetInstance(ele1);
            }
            XElement ele2 = element.Element(ns + "SequentialAcquisitionWaitParameter");
            if (ele2 != null)
            {
                this.WaitParameter = SequentialAcquisitionWaitParameter.GetInstance(ele2);
            }
        }

        /// <summary>
        /// <see cref="acquisitionLimitList"/> テーブル生成XML
        /// </summary>
        /// <returns></returns>
        private XElement GetElementSequentialAcquisitionLimitParameterList()
        {
            XElement slaElement = new XElement(ICMSchemaUtil.NS + AcquisitionLimitList_Element_Name);
            var tempList = this.AcquisitionLimitList;
            // Entries are written in list order, which is significant because GetLimitParameter
            // returns the first match when two entries share a count and binning.
            for (int i = 0; i < tempList.Count; i++)
            {
                slaElement.Add(tempList[i].GetElement());
            }

            return slaElement;
        }

        /// <summary>
        /// <see cref="acquisitionLimitList"/> テーブルを生成
        /// </summary>
        private static List<SequentialAcquisitionLimitParameter> GetInstanceSequentialAcquisitionLimitParameterList(XElement element)
        {
            List<SequentialAcquisitionLimitParameter> list = new List<SequentialAcquisitionLimitParameter>();
            // Every child element of the wrapper is parsed as a limit entry in document order,
            // whatever its element name.
            foreach (XElement ele in element.Elements())
            {
                list.Add(SequentialAcquisitionLimitParameter.GetInstance(ele));
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 取り込み速度テーブルの初期化
        /// </summary>
        /// <returns></returns>
        public static SequentialAcquisitionParameter GenDefault()
        {
            // FpsLimitterSetting 15 is the top of the 0-15 range. The three GenDefault calls
            // repeat what the field initialisers did and replace those objects with fresh ones.
            var parameter = new SequentialAcquisitionParameter()
            {
                IsFPSLimitterEnabled = false
                ,FpsLimitterSetting = 15
                ,IsShowingFPSSettingEnabled = false
                ,IsFPSCalculationUseTrimmingSize = false // デフォルトOFF
                ,IsEnableGCFromViewer = false // デフォルトOFF
                ,FastTimeGCMode = FastTimeGCMode.Default
                ,AcquisitionLimitList = SequentialAcquisitionLimitParameter.GenDefault()
                ,ImageUpdateParameter = SequentialImageUpdateParameter.GenDefault()
                ,WaitParameter = SequentialAcquisitionWaitParameter.GenDefault()
            };

            return parameter;
        }
    }
}
