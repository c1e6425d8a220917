/*
 * Builds and serializes lists of per-method acquisition parameters. The abstract
 * AcquisitionMethodParameterList finds a channel's parameter by imaging method, snaps a requested
 * binning to a value from a given array, and offers lazy default generators for ICM, SS2000 and
 * CV1000. ZSearchParameter is the concrete list: GenDefault fills it from one generator,
 * GetElement and GetInstance move it to and from XML, and Clone copies it item by item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema {
    [Serializable]
    public abstract class AcquisitionMethodParameterList : List<AcquisitionMethodParameter>, ICloneable {
        public abstract XElement GetElement();

        /// <summary>
        /// Single throws when no channel, or more than one, has chNumber; SingleOrDefault returns
        /// null when no parameter matches the channel's Method and throws on duplicates.
        /// </summary>
        public AcquisitionMethodParameter GetAcquisitionMethodParameter(int chNumber, ChannelList chSetting, out Channel targetCh) {
            var ch = chSetting.Single(item => item.Number == chNumber);
            var para = this.SingleOrDefault(item => item.Method == ch.Method);
            targetCh = ch;
            return para;
        }

        /// <summary>
        /// Returns target when availableBinnings is null or contains it; otherwise walks the array
        /// and keeps the last entry before the first later entry not below target. For {1,2,4,16}
        /// and target 8 the result is 4, for {16,32} it is 16, and an empty array gives 0.
        /// </summary>
        public static int GetBinning(int target, int[] availableBinnings) {
            if(availableBinnings == null || availableBinnings.Contains(target)) {
                return target;
            }
            var result = availableBinnings.FirstOrDefault();
            for(int i = 1; i < availableBinnings.Length; ++i) {
                if(target <= availableBinnings[i]) {
                    break;
                }
                else {
                    result = availableBinnings[i];
                }
            }
            return result;
        }

        //ICM
        public static IEnumerable<AcquisitionMethodParameter> GenDefaultMethodParameter_ICM(int[] availableBinnings = null) {
            // Every enumeration creates new objects; binning asks for 8, or 2 for BrightField,
            // snapped through GetBinning.
            yield return new AcquisitionMethodParameter(MethodType.ConfocalFluorescence, 50, 50,
                new GainSelectParameter { Index = 0 },
                GetBinning(8, availableBinnings));//デフォルトBINNING／8は2^3で管理
            yield return new AcquisitionMethodParameter(MethodType.EpiFluorescence, 50, 50,
                new GainSelectParameter { Index = 0 },
                GetBinning(8, availableBinnings));
            yield return new AcquisitionMethodParameter(MethodType.PhaseContrast, 50, 30,
                new GainSelectParameter { Index = 0 },
                GetBinning(8, availableBinnings));
            yield return new AcquisitionMethodParameter(MethodType.BrightField, 50, 10,
                new GainSelectParameter { Index = 0 },
                GetBinning(2, availableBinnings));
        }

        //SS2000
        public static IEnumerable<AcquisitionMethodParameter> GenDefaultMethodParameter_SS2000(int[] availableBinnings = null) {
            // BrightField's Power is raised to 100 on the fresh objects of this enumeration only.
            foreach(var item in GenDefaultMethodParameter_ICM(availableBinnings)) {
                if(item.Method == MethodType.BrightField) {
                    item.Power = 100;
                }
                yield return item;
            }
        }

        //CV1000
        public static IEnumerable<AcquisitionMethodParameter> GenDefaultMethodParameter_CV1000() {
            yield return AcquisitionMethodParameter.GenDefault_Confocal();
            yield return AcquisitionMethodParameter.GenDefault_Epi();
            yield return AcquisitionMethodParameter.GenDefault_PH();
            yield return AcquisitionMethodParameter.GenDefault_BrightField();
        }
        public abstract object Clone();
    }

    [Serializable]
    public class ZSearchParameter : AcquisitionMethodParameterList {
        public const string Element_Name = "ZSearchParameter";
        public const string Method_Element_Name = "ZSearchMethodParameter";

        public ZSearchParameter() { }

        /// <summary>
        /// Each item is cloned, so the new list shares no parameter object with baseParam.
        /// </summary>
        public ZSearchParameter(AcquisitionMethodParameterList baseParam) {
            foreach(var item in baseParam) {
                this.Add((item.Clone() as AcquisitionMethodParameter));
            }
        }

        public static ZSearchParameter GetInstance(XElement element) {
            var inst = new ZSearchParameter();
            inst.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return inst;
        }

        public override XElement GetElement() {
            var e = new XElement(ICMSchemaUtil.NS + Element_Name);
            foreach(var item in this) {
                e.Add(item.GetElement(Method_Element_Name));
            }
            return e;
        }

        /// <summary>
        /// Every child element is parsed as a parameter regardless of its name, in document order.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns) {
            foreach(var item in element.Elements()) {
                var param = AcquisitionMethodParameter.GetInstance(item);
                this.Add(param);
            }
        }
        public static ZSearchParameter GenDefault_ICM(int[] availableBinnings = null) {
            return GenDefault(GenDefaultMethodParameter_ICM, availableBinnings);
        }

        public static ZSearchParameter GenDefault_SS2000(int[] availableBinnings = null)
        {
            return GenDefault(GenDefaultMethodParameter_SS2000,availableBinnings);
        }

        public static ZSearchParameter GenDefault_CV1000() {
            // The CV1000 generator takes no binnings, so the lambda discards the array GenDefault
            // passes in.
            return GenDefault(availableBinnings => GenDefaultMethodParameter_CV1000());
        }

            /// <summary>
            /// The generator is enumerated once and its items are added in the order yielded.
            /// </summary>
            public static ZSearchParameter GenDefault(Func<int[], IEnumerable<AcquisitionMethodParameter>> genDefaultMethodFunc, int[] availableBinnings = null) {
            ZSearchParameter inst = new ZSearchParameter();
            foreach(var item in genDefaultMethodFunc(availableBinnings)) {
                inst.Add(item);
            }
            return inst;
        }


        public override object Clone() {
            return new ZSearchParameter(this);
        }
    }
}
