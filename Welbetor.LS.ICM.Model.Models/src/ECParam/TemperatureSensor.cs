/*
 * Holds one temperature sensor channel and converts it to and from an XML element named
 * "TemperatureSensor". Only the channel and the two alarm temperatures go through XML.
 * CurrentTemperature_degree and ThermoSensorStatus keep their defaults in an instance built by
 * CreateInstance, and GetXElement does not write them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Linq.Expressions;

using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    public class TemperatureSensor {
        public static string ClassName {
            get {
                return new TemperatureSensor().GetType().Name;
            }
        }
        //子供要素を集合に変換
        public static List<TemperatureSensor> CreateInstances(IEnumerable<XElement> elements, XNamespace ns) {
            // Each matching element becomes one sensor, in document order.
            var xE = elements.Select(p => { return CreateInstance(p, ns); });
            if (xE != null)
                return xE.ToList();
            else
                return null;
        }
        //要素を構造体に変換
        public static TemperatureSensor CreateInstance(XElement element, XNamespace ns) {

            // Ch, AlarmTemperature_degree and LowAlarmTemperature_degree are all required; the
            // explicit casts throw when an attribute is missing.
            TemperatureSensor obj = new TemperatureSensor();

            //2.100.28 EC-068対応
            obj.Ch = (Int32)element.Attribute(ns + XMLUtil.GetName(() => obj.Ch));
            obj.AlarmTemperature_degree = (decimal)element.Attribute(ns + XMLUtil.GetName(() => obj.AlarmTemperature_degree));
            obj.LowAlarmTemperature_degree = (decimal)element.Attribute(ns + XMLUtil.GetName(() => obj.LowAlarmTemperature_degree));
            return obj;
        }
        //構造体を要素に変換
        public XElement GetXElement(XNamespace ns) {

            XElement ret = new XElement(ns + ClassName);//空のルートノード生成
            
            //2.100.28 EC-068対応
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.Ch), this.Ch);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.AlarmTemperature_degree), this.AlarmTemperature_degree);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.LowAlarmTemperature_degree), this.LowAlarmTemperature_degree);
            return ret;//1構造体分の要素を返す
        }


        //2.100.28 EC-068対応
        public Int32 Ch { get; set; }
        public decimal AlarmTemperature_degree { get; set; }
        public decimal LowAlarmTemperature_degree { get; set; }
        /// <summary>
        /// This is a runtime reading that is not stored in XML. TemperatureSensorComparer still
        /// compares it, so two sensors with the same settings but different readings are unequal.
        /// </summary>
        public decimal CurrentTemperature_degree { get; set; }
        public EThermoSensorStatus ThermoSensorStatus { get; set; }
    }
}
