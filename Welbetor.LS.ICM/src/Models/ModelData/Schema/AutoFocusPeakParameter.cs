/*
 * Holds the peak-detection settings as integer fields and converts them to and from one XML
 * element whose values are all namespaced attributes. GetInstance builds an object from an
 * element. GetElement writes one under a name chosen by the caller, so the same type can appear
 * under different parent names. Eight attributes are required when reading. RECINTERVAL is
 * optional both when writing and when reading.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// AFPeakパラメータ
    /// </summary>
    [Serializable]
    public class AutoFocusPeakParameter
    {
        /// <summary>要素名</summary>
        public const string Element_Name = "AutoFocusPeakParameter";

        #region フィールドのプロパティ

        /// <summary>AFピーク検出ポイント数</summary>
        private int peakNum;
        /// <summary>AFピーク検出ポイント数</summary>
        public int PEAKNUM
        {
            get { return this.peakNum; }
            set { this.peakNum = value; }
        }

        /// <summary>AF時の解析ゲイン</summary>
        private int gain;
        /// <summary>AF時の解析ゲイン</summary>
        public int GAIN
        {
            get { return this.gain; }
            set { this.gain = value; }
        }

        /// <summary>レコード長さ（ピクセル数）</summary>
        private int reclen;
        /// <summary>レコード長さ（ピクセル数）</summary>
        public int RECLEN
        {
            get { return this.reclen; }
            set { this.reclen = value; }
        }

        /// <summary>光量じきい値（画像の輝度値の最大幅）サチレーション合計</summary>
        private int recthresh;
        /// <summary>光量じきい値（画像の輝度値の最大幅）サチレーション合計</summary>
        public int RECTHRESH
        {
            get { return this.recthresh; }
            set { this.recthresh = value; }
        }

        /// <summary>
        /// ピーク周辺平均化毎点数計算用、左右コントラスト数
        /// </summary>
        private int avrgNUM1;
        /// <summary>
        /// ピーク周辺平均化毎点数計算用、左右コントラスト数
        /// </summary>
        public int AVRGNUM1
        {
            get { return this.avrgNUM1; }
            set { this.avrgNUM1 = value; }
        }

        /// <summary>
        /// 最小自乗法用数、上下数、ピーク周辺平均化もここ
        /// </summary>
        private int avrgNUM2;
        /// <summary>
        /// 最小自乗法用数、上下数、ピーク周辺平均化もここ
        /// </summary>
        public int AVRGNUM2
        {
            get { return this.avrgNUM2; }
            set { this.avrgNUM2 = value; }
        }

        /// <summary>コントラストデータチェック範囲</summary>
        private int cgRANGE;
        /// <summary>コントラストデータチェック範囲</summary>
        public int CGRANGE
        {
            get { return this.cgRANGE; }
            set { this.cgRANGE = value; }
        }

        /// <summary>画像化データ開始までのオフセット数</summary>
        private int obsOFFSET;
        /// <summary>画像化データ開始までのオフセット数</summary>
        public int OBSOFFSET
        {
            get { return this.obsOFFSET; }
            set { this.obsOFFSET = value; }
        }

        /// <summary>AFデータ採取間隔</summary>
        private int? recInterval;
        /// <summary>AFデータ採取間隔</summary>
        public int? RECINTERVAL
        {
            get { return this.recInterval; }
            set { this.recInterval = value; }
        }

        /// <summary>
        /// 使う型番のリスト
        /// </summary>
        private List<string> productNames;
        /// <summary>
        /// 使う型番のリスト
        /// </summary>
        public List<string> ProductNames
        {
            get { return this.productNames; }
            set { this.productNames = value; }
        }
        #endregion

        /// <summary>
        /// XElement情報から、AutoFocusPeakParameter型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>AutoFocusPeakParameter型のオブジェクト</returns>
        public static AutoFocusPeakParameter GetInstance(XElement element)
        {
            var ret = new AutoFocusPeakParameter();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <param name="elementName">要素名</param>
        /// <returns>XElement</returns>
        public XElement GetElement(string elementName)
        {
            // Attribute names carry the schema namespace, so a reader must look them up with the
            // same namespace. Plain unqualified attributes would not be found.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + elementName);

            // Integer values are written as invariant XML text, which is the same form the int
            // casts in SetValuesFromXElement parse back.
            element.SetAttributeValue(ns + "PEAKNUM", this.PEAKNUM);                     // 属性:AFピーク検出ポイント数         
            element.SetAttributeValue(ns + "GAIN", this.GAIN);                           // 属性:AF時の解析ゲイン               
            element.SetAttributeValue(ns + "RECLEN", this.RECLEN);                       // 属性:レコード長さ（ピクセル数）      
            element.SetAttributeValue(ns + "RECTHRESH", this.RECTHRESH);                 // 属性:露光量しきい値（画像の輝度値の最大幅）サチレーション合計      
            element.SetAttributeValue(ns + "AVRGNUM1", this.AVRGNUM1);                   // 属性:ピーク周辺平均化毎点数計算用、左右コントラスト数
            element.SetAttributeValue(ns + "AVRGNUM2", this.AVRGNUM2);                   // 属性:最小自乗法用数、上下数、ピーク周辺平均化もここ
            element.SetAttributeValue(ns + "CGRANGE", this.CGRANGE);                     // 属性:コントラストデータチェック範囲
            element.SetAttributeValue(ns + "OBSOFFSET", this.OBSOFFSET);                 // 属性:画像化データ開始までのオフセット数 

            // A null interval writes no attribute at all, and the reader leaves RECINTERVAL null
            // when the attribute is absent, so "not set" survives a round trip.
            if (this.recInterval != null)
            {
                element.SetAttributeValue(ns + "RECINTERVAL", this.RECINTERVAL);             // 属性:AFデータ採取間隔
            }

            return element;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each required cast throws if its attribute is missing, because the explicit int
            // conversion rejects a null attribute. It also throws if the text is not a valid
            // integer, for example "12.5".
            this.PEAKNUM = (int)element.Attribute(ns + "PEAKNUM");
            this.GAIN = (int)element.Attribute(ns + "GAIN");
            this.RECLEN = (int)element.Attribute(ns + "RECLEN");
            this.RECTHRESH = (int)element.Attribute(ns + "RECTHRESH");
            this.AVRGNUM1 = (int)element.Attribute(ns + "AVRGNUM1");
            this.AVRGNUM2 = (int)element.Attribute(ns + "AVRGNUM2");
            this.CGRANGE = (int)element.Attribute(ns + "CGRANGE");
            this.OBSOFFSET = (int)element.Attribute(ns + "OBSOFFSET");

            // The attribute is fetched first so its absence can be checked. Casting a missing
            // attribute to int would throw, while skipping the assignment leaves the field at its
            // default of null.
            XAttribute recIntervalAttribute = element.Attribute(ns + "RECINTERVAL");
            if (recIntervalAttribute != null)
            {
                this.RECINTERVAL = (int)recIntervalAttribute;
            }
            
        }
    }
}
