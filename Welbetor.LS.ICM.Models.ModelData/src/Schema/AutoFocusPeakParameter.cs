/*
 * Holds the integer settings for one autofocus peak search and maps them to attributes of one XML
 * element, whose name the caller chooses. Eight attributes are always written and always required
 * when reading. RECINTERVAL and MINIMUMOFFSET are optional, and they are handled differently when
 * absent: the interval stays null, while the minimum offset falls back to MinimumOffsetDefault.
 * ProductNames is kept only in memory and is not part of the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class AutoFocusPeakParameter : ICloneable
    {
        public const string Element_Name = "AutoFocusPeakParameter";

        /// <summary>
        /// Applied on read when the MINIMUMOFFSET attribute is absent, so every loaded instance
        /// carries a minimum offset.
        /// </summary>
        public static int MinimumOffsetDefault { get; } = 3000;

        private int peakNum;
        private int gain;
        private int reclen;
        private int recthresh;
        private int avrgNUM1;
        private int avrgNUM2;
        private int cgRANGE;
        private int obsOFFSET;
        /// <summary>
        /// A null value means the attribute is omitted on write and remains null after reading such
        /// an element back.
        /// </summary>
        private int? recInterval;
        /// <summary>
        /// Neither GetElement nor SetValuesFromXElement touches this list, so it is lost in an XML
        /// round trip; Clone gives the copy its own list.
        /// </summary>
        private List<string> productNames;
        private int? minimumOffset;

        public int PEAKNUM
        {
            get { return peakNum; }
            set { peakNum = value; }
        }
        public int GAIN
        {
            get { return gain; }
            set { gain = value; }
        }
        public int RECLEN
        {
            get { return reclen; }
            set { reclen = value; }
        }
        public int RECTHRESH
        {
            get { return recthresh; }
            set { recthresh = value; }
        }
        public int AVRGNUM1
        {
            get { return avrgNUM1; }
            set { avrgNUM1 = value; }
        }
        public int AVRGNUM2
        {
            get { return avrgNUM2; }
            set { avrgNUM2 = value; }
        }
        public int CGRANGE
        {
            get { return cgRANGE; }
            set { cgRANGE = value; }
        }
        public int OBSOFFSET
        {
            get { return obsOFFSET; }
            set { obsOFFSET = value; }
        }
        public int? RECINTERVAL
        {
            get { return recInterval; }
            set { recInterval = value; }
        }
        public List<string> ProductNames
        {
            get { return productNames; }
            set { productNames = value; }
        }
        public int? MINIMUMOFFSET
        {
            get { return minimumOffset; }
            set { minimumOffset = value; }
        }

        /// <summary>
        /// XELementからインスタンスを取得する
        /// </summary>
        /// <param name="element">ユーザー情報を格納したXElement</param>
        /// <returns>ユーザー情報</returns>
        public static AutoFocusPeakParameter GetInstance(XElement element)
        {
            AutoFocusPeakParameter autoFocusPeakParameter = new AutoFocusPeakParameter();
            autoFocusPeakParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return autoFocusPeakParameter;
        }

        /// <summary>
        /// インスタンスからXElementを取得する
        /// </summary>
        /// <returns>機能情報を格納したXElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement owner = new XElement(ns + elementName);
            //メンバ
            owner.SetAttributeValue(ns + "PEAKNUM", PEAKNUM);     //PEAKNUM
            owner.SetAttributeValue(ns + "GAIN", GAIN);           //GAIN
            owner.SetAttributeValue(ns + "RECLEN", RECLEN);       //RECLEN
            owner.SetAttributeValue(ns + "RECTHRESH", RECTHRESH);   //RECTHRESH
            owner.SetAttributeValue(ns + "AVRGNUM1", AVRGNUM1);     //AVRGNUM1
            owner.SetAttributeValue(ns + "AVRGNUM2", AVRGNUM2);     //AVRGNUM2
            owner.SetAttributeValue(ns + "CGRANGE", CGRANGE);      //CGRANGE
            owner.SetAttributeValue(ns + "OBSOFFSET", OBSOFFSET);    //OBSOFFSET
            if (this.recInterval != null)
            {
                owner.SetAttributeValue(ns + "RECINTERVAL", RECINTERVAL);    //記録間隔
            }
            // After loading, this value is never null because of the fallback below, so only
            // instances built in code can omit the attribute.
            if (this.minimumOffset != null)
            {
                owner.SetAttributeValue(ns + "MINIMUMOFFSET", MINIMUMOFFSET);    //最低オフセット
            }

            return owner;
        }

        /// <summary>
        /// ユーザー情報格納XElementからインスタンスの各プロパティに値を設定する
        /// </summary>
        /// <param name="element">ユーザー情報を格納したXElement</param>
        /// <param name="ns">XMLのネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each of these eight attributes is required: the explicit int conversion throws when
            // one is missing.
            PEAKNUM = (int)element.Attribute(ns + "PEAKNUM");     //PEAKNUM
            GAIN = (int)element.Attribute(ns + "GAIN");           //GAIN
            RECLEN = (int)element.Attribute(ns + "RECLEN");       //RECLEN
            RECTHRESH = (int)element.Attribute(ns + "RECTHRESH");   //RECTHRESH
            AVRGNUM1 = (int)element.Attribute(ns + "AVRGNUM1");     //AVRGNUM1
            AVRGNUM2 = (int)element.Attribute(ns + "AVRGNUM2");     //AVRGNUM2
            CGRANGE = (int)element.Attribute(ns + "CGRANGE");      //CGRANGE
            OBSOFFSET = (int)element.Attribute(ns + "OBSOFFSET");    //OBSOFFSET
            var recIntervalAttr = element.Attribute(ns + "RECINTERVAL");    //記録間隔
            if (recIntervalAttr != null)
            {
                RECINTERVAL = (int)recIntervalAttr;
            }

            //26.0新規追加,null避難用
            var offsetAttr = element.Attribute(ns + "MINIMUMOFFSET");    
            if(offsetAttr != null)
            {
                MINIMUMOFFSET = (int)offsetAttr;
            }
            else
            {
                // For example, an element written without MINIMUMOFFSET loads with 3000, and the
                // next GetElement then writes MINIMUMOFFSET="3000".
                MINIMUMOFFSET = MinimumOffsetDefault; //デフォルト値
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies the int and nullable fields. Only ProductNames is a reference
            // worth duplicating, so a null list stays null and a non-null list gets a new list
            // holding the same strings.
            AutoFocusPeakParameter newObj = this.MemberwiseClone() as AutoFocusPeakParameter;

            if (this.ProductNames != null)
            {
                newObj.ProductNames = new List<string>();
                foreach (var item in this.ProductNames)
                {
                    newObj.ProductNames.Add(item);
                }
            }
            return newObj;
        }
    }
}
