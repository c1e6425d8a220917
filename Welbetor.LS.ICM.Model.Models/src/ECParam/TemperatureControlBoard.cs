/*
 * Models a temperature control board: two cycle times plus lists of PID controllers, temperature
 * sensors and lens heater switches, with XML conversion and a factory for default settings.
 * CreateInstance reads the cycle-time attributes and hands the matching direct child elements to
 * each item type's CreateInstances. GetXElement does the reverse, writing the attributes first and
 * then the children grouped by type. The list getters create an empty list whenever their field is
 * null, so callers never get a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;

using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    public class TemperatureControlBoard {
        /// <summary>
        /// Number of lens heater switches GenDefault creates, one per channel from 1 to 6.
        /// </summary>
        public const int LENS_CH = 6;

        public static string ClassName {
            get {
                // Gives "TemperatureControlBoard", the tag used when reading and writing a board
                // element.
                return new TemperatureControlBoard().GetType().Name;
            }
        }
        //子供要素を集合に変換
        public static List<TemperatureControlBoard> CreateInstances(IEnumerable<XElement> elements, XNamespace ns) {
            var xE = elements.Select(p => { return CreateInstance(p, ns); });
            if (xE != null)
                return xE.ToList();
            else
                return null;
        }
        //要素を構造体に変換
        public static TemperatureControlBoard CreateInstance(XElement element, XNamespace ns) {

            TemperatureControlBoard obj = new TemperatureControlBoard();
            // Both cycle times are required attributes; a missing one makes the explicit Int32
            // cast throw.
            obj.DA_CycleTime_ms = (Int32)element.Attribute(ns + XMLUtil.GetName(() => obj.DA_CycleTime_ms));       //DA制御時間間隔の変換
            obj.SSR_CycleTime_ms = (Int32)element.Attribute(ns + XMLUtil.GetName(() => obj.SSR_CycleTime_ms));     //SSR制御時間間隔の変換

            // Only direct children with the exact class-name tag are picked up. Other child
            // elements are ignored, and a board element with no children yields empty lists.
            IEnumerable<XElement> xPIDController = element.Elements(ns + PIDController.ClassName);                 //PIDControllerのパラメータコレクションの取得
            obj.PIDControllers = PIDController.CreateInstances(xPIDController, ns);                               //PIDControllerのパラメータコレクション要素作成

            IEnumerable<XElement> xTemperatureSensor = element.Elements(ns + TemperatureSensor.ClassName);          //TemperatureSensorのパラメータコレクションの取得
            obj.TemperatureSensors = TemperatureSensor.CreateInstances(xTemperatureSensor, ns);                     //TemperatureSensorのパラメータコレクション要素作成

            IEnumerable<XElement> xLensHeaterSwitch = element.Elements(ns + LensHeaterSwitch.ClassName);            //LensHeaterSwitchのパラメータコレクションの取得
            obj.LensHeaterSwitches = LensHeaterSwitch.CreateInstances(xLensHeaterSwitch, ns);                       //LensHeaterSwitchのパラメータコレクション要素作成

            return obj;
        }
        //構造体を要素に変換
        public XElement GetXElement(XNamespace ns) {
            XElement ret = new XElement(ns + ClassName);//空のルートノード生成               
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.DA_CycleTime_ms), this.DA_CycleTime_ms);  //DA制御時間間隔生成            
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.SSR_CycleTime_ms), this.SSR_CycleTime_ms);  //SSR制御時間間隔生成

            // Children are written in type order: all PID controllers, then all sensors, then all
            // switches, each group in list order.
            foreach (var upper in PIDControllers)//PIDControllerコレクションの対象のParameterの子供要素作成
                ret.Add(upper.GetXElement(ns));
            foreach (var upper in TemperatureSensors)//TemperatureSensorコレクションの対象のParameterの子供要素作成
                ret.Add(upper.GetXElement(ns));
            foreach (var upper in LensHeaterSwitches)//LensHeaterSwitchのコレクションの対象のParameterの子供要素作成
                ret.Add(upper.GetXElement(ns));
            return ret;//1構造体分の要素を返す
        }
        // 設定初期値の生成
        public static TemperatureControlBoard GenDefault() {

            // Default switches cover channels 1 to 6, each with SubControlOn set to 1.
            List<LensHeaterSwitch> lensHeaterSwitches = new List<LensHeaterSwitch>();
            for (int ch = 1; ch <= LENS_CH; ch++) {
                LensHeaterSwitch w = new LensHeaterSwitch() {
                    Ch = ch,
                    SubControlOn = 1
                };
                lensHeaterSwitches.Add(w);
            }

            List<PIDController> pidControlers = new List<PIDController>();


            // Index of the controller just added; it equals the list count minus one, so indexing
            // with it updates the object added in the same pass.
            int pidControlerOdr = 0; //Lv.6準拠

            for (int da = 1; da <= 5; da++) {  //Lv.6準拠
                // Every default controller starts with ControlOn 0, zero gains and a target of 23;
                // PIDController.GetXElement does not write the target.
                PIDController w = new PIDController() {
                    DeviceType = EPIDControlDeviceType.DA,
                    Ch = da, ControlOn = 0, P = 0, I = 0, D = 0,
                    TargetTemperature_degree = 23,
                };
                pidControlers.Add(w);
                int referenceThermometerCh = 0;//Lv.6準拠
                // DA channel 1 uses thermometer 1, and channels 2 to 5 use da + 6, giving 8, 9, 10
                // and 11.
                if(1==da) {
                    referenceThermometerCh = da;
                }else{
                    referenceThermometerCh = da + 6;
                }
                pidControlers[pidControlerOdr].ReferenceThermometerCh = referenceThermometerCh; //Lv.6準拠
                pidControlerOdr++; //Lv.6準拠
            }

            for (int ssr = 1; ssr <= 2; ssr++) {
                PIDController w = new PIDController() {
                    DeviceType = EPIDControlDeviceType.SSR,
                    Ch = ssr, ControlOn = 0, P = 0, I = 0, D = 0,
                    TargetTemperature_degree = 23,
                };
                pidControlers.Add(w);
                // SSR channels 1 and 2 get thermometers 12 + ssr, that is 13 and 14.
                pidControlers[pidControlerOdr].ReferenceThermometerCh = 12 + ssr;  //Lv.6準拠
                pidControlerOdr++; //Lv.6準拠
            }

            List<TemperatureSensor> temperatureSensors = new List<TemperatureSensor>();
            // Fourteen default sensors, channels 1 to 14, each with an alarm temperature of 50 and
            // a low alarm of -99.
            for (int d = 1; d <= 14; d++) {
                TemperatureSensor w = new TemperatureSensor() {
                    Ch = d,
                    AlarmTemperature_degree = 50,
                    LowAlarmTemperature_degree = -99,
                };
                temperatureSensors.Add(w);
            }

            // Cycle times default to 100 for DA and 5000 for SSR.
            return new TemperatureControlBoard() {
                DA_CycleTime_ms = 100,
                SSR_CycleTime_ms = 5000,
                LensHeaterSwitches = lensHeaterSwitches,
                PIDControllers = pidControlers,
                TemperatureSensors = temperatureSensors,
            };
        }
        #region プロパティ
        private List<PIDController> pidControllers = null;
        private List<TemperatureSensor> temperatureSensors = null;
        private List<LensHeaterSwitch> lensHeaterSwitches = null;

        //2.100.28 EC-068対応*****
        public List<PIDController> PIDControllers {
            get {
                // A null assigned through the setter is replaced by a new empty list on the next
                // read. GetXElement's loops and the comparer's Except calls therefore work on
                // empty lists rather than null; the other two list getters follow the same rule.
                if (pidControllers == null)
                    pidControllers = new List<PIDController>();
                return pidControllers;
            }
            set {
                pidControllers = value;
            }
        }
        public List<TemperatureSensor> TemperatureSensors {
            get {
                if (temperatureSensors == null)
                    temperatureSensors = new List<TemperatureSensor>();
                return temperatureSensors;
            }
            set {
                temperatureSensors = value;
            }
        }
        public List<LensHeaterSwitch> LensHeaterSwitches {
            get {
                if (lensHeaterSwitches == null)
                    lensHeaterSwitches = new List<LensHeaterSwitch>();
                return lensHeaterSwitches;
            }
            set {
                lensHeaterSwitches = value;
            }
        }

        public Int32 DA_CycleTime_ms { get; set; }
        public Int32 SSR_CycleTime_ms { get; set; }

        #endregion
    }
}
