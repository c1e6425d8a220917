/*
 * Holds the database link, gate and target object names used to find the data the viewer needs,
 * each paired with a caption. Every value is an optional string. GetElement writes only the
 * non-null values as namespaced attributes, and GetInstance reads back only those present, so a
 * missing value round-trips as null. GenDefault leaves everything unset, and Clone and ReferClone
 * both make memberwise copies.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// データベースからViewer側で必要なデータを取得するために使用するデータベースのLink名やObject名の情報を定義する
    /// </summary>
    [Serializable]
    public class DBDataSourceParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "DBDataSourceParameter";

        /// <summary>
        /// データベースのLink名 (Viewer側で参照しているColumn名)
        /// </summary>
        private string linkName;
        /// <summary>
        /// データベースのLink Caption名 (Viewer側で参照しているColumn Caption名)
        /// </summary>
        private string linkCaption;
        /// <summary>
        /// データベースのGate名 (Viewer側で参照しているColumn名)
        /// </summary>
        private string gateName;
        /// <summary>
        /// データベースのGate Caption名 (Viewer側で参照しているColumn Caption名)
        /// </summary>
        private string gateCaption;
        /// <summary>
        /// データベースの解析データに対応するオブジェクト名 (Viewer側で参照しているView名)
        /// </summary>
        private string targetObjectName;
        /// <summary>
        /// データベースの解析データに対応するオブジェクト Caption名 (Viewer側で参照しているView Caption名)
        /// </summary>
        private string targetObjectCaption;

        /// <summary>
        /// Each name property is paired with a caption property, and all six are stored and
        /// serialized independently. Nothing here checks that a name and its caption belong
        /// together.
        /// </summary>
        public string LinkName
        {
            get => linkName;
            set => linkName = value;
        }

        public string LinkCaption
        {
            get => linkCaption;
            set => linkCaption = value;
        }

        public string GateName
        {
            get => gateName;
            set => gateName = value;
        }

        public string GateCaption
        {
            get => gateCaption;
            set => gateCaption = value;
        }

        public string TargetObjectName
        {
            get => targetObjectName;
            set => targetObjectName = value;
        }
        public string TargetObjectCaption
        {
            get => targetObjectCaption;
            set => targetObjectCaption = value;
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static DBDataSourceParameter GetInstance(XElement element)
        {
            // A fresh instance starts with all six values null, so attributes absent from the
            // element stay null.
            DBDataSourceParameter dbDataSourceParameter = new DBDataSourceParameter();
            dbDataSourceParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return dbDataSourceParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            // Attributes use ICMSchemaUtil.NS, so reading must use the same namespace to find
            // them.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Null values are skipped. For example, an object with only LinkName and GateName set
            // writes just those two attributes.
            if (LinkName != null)
            {
                element.SetAttributeValue(ns + "LinkName", LinkName);
            }
            if (LinkCaption != null)
            {
                element.SetAttributeValue(ns + "LinkCaption", LinkCaption);
            }
            if (GateName != null)
            {
                element.SetAttributeValue(ns + "GateName", GateName);
            }
            if (GateCaption != null)
            {
                element.SetAttributeValue(ns + "GateCaption", GateCaption);
            }
            if (TargetObjectName != null)
            {
                element.SetAttributeValue(ns + "TargetObjectName", TargetObjectName);
            }
            if (TargetObjectCaption != null)
            {
                element.SetAttributeValue(ns + "TargetObjectCaption", TargetObjectCaption);
            }

            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every attribute is optional, and a missing one leaves its property null with no
            // error, unlike the required attributes of the grid and object-center settings.
            XAttribute linkNameAttribute = element.Attribute(ns + "LinkName");
            if (linkNameAttribute != null)
            {
                LinkName = (string)linkNameAttribute;
            }
            XAttribute linkCaptionAttribute = element.Attribute(ns + "LinkCaption");
            if (linkCaptionAttribute != null)
            {
                LinkCaption = (string)linkCaptionAttribute;
            }
            XAttribute gateNameAttribute = element.Attribute(ns + "GateName");
            if (gateNameAttribute != null)
            {
                GateName = (string)gateNameAttribute;
            }
            XAttribute gateCaptionAttribute = element.Attribute(ns + "GateCaption");
            if (gateCaptionAttribute != null)
            {
                // The explicit string conversion returns the attribute text unchanged, including
                // an empty string.
                GateCaption = (string) gateCaptionAttribute;
            }
            XAttribute targetObjectNameAttribute = element.Attribute(ns + "TargetObjectName");
            if (targetObjectNameAttribute != null)
            {
                TargetObjectName = (string)targetObjectNameAttribute;
            }
            XAttribute targetObjectCaptionAttribute = element.Attribute(ns + "TargetObjectCaption");
            if (targetObjectCaptionAttribute != null)
            {
                TargetObjectCaption = (string) targetObjectCaptionAttribute;
            }
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static DBDataSourceParameter GenDefault()
        {
            // No values are assigned, so the default writes an element with no attributes and
            // reads back with every property null. AnalyzedAreaDataSourceParameter uses this when
            // its XML has no database child.
            DBDataSourceParameter dbDataSourceParameter = new DBDataSourceParameter();

            return dbDataSourceParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // All fields are strings, so the memberwise copy is already independent of the
            // original.
            return this.MemberwiseClone() as DBDataSourceParameter;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            // This gives the same result as Clone, since the class holds no mutable references to
            // share.
            return this.MemberwiseClone() as DBDataSourceParameter;
        }
    }
}
