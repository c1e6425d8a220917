/*
 * Extends the metadata Channel with view-side fields for the base method, the DPC parameter and
 * the method caption, and lets callers assign the objective lens, camera and emission filter
 * through hiding properties. The setters write to the matching Channel property through reflection
 * handles that the static constructor finds once, while the getters read the base values. Static
 * helpers map optical method types to method types, and an instance method fills the channel with
 * placeholder filter and light-source entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFData.MetaData;
using Camera = Welbetor.LS.PFData.MetaData.Camera;
using Channel = Welbetor.LS.PFData.MetaData.Channel;
using EmissionFilter = Welbetor.LS.PFData.MetaData.EmissionFilter;
using LightSource = Welbetor.LS.PFData.MetaData.LightSource;
using ObjectiveLens = Welbetor.LS.PFData.MetaData.ObjectiveLens;

namespace Welbetor.LS.ICM.CellPathfinderView
{
    public class MetaChannelWrapper : Channel
    {
        private static readonly Type baseType = typeof(Channel);
        private static PropertyInfo objectiveLensPropertyInfo;
        private static PropertyInfo cameraPropertyInfo;
        private static PropertyInfo emissionFilterPropertyInfo;

        /// <summary>
        /// ConvertMethodType sends any OpticalMethodType missing from this table to BF, the same
        /// result that None is mapped to here.
        /// </summary>
        private static Dictionary<OpticalMethodType, MethodType> methodConvertDic = new Dictionary<OpticalMethodType, MethodType>
        {
            { OpticalMethodType.BF, MethodType.BF },
            { OpticalMethodType.FL, MethodType.FL },
            { OpticalMethodType.DF, MethodType.DF },
            { OpticalMethodType.DIC, MethodType.DIC },
            { OpticalMethodType.None, MethodType.BF }
        };

        /// <summary>
        /// The getter returns the Channel value. The setter goes through SetInternalValue, so the
        /// value lands on the Channel property itself and not on this hiding property.
        /// </summary>
        public new ObjectiveLens ObjectiveLens
        {
            get { return base.ObjectiveLens; }
            set { this.SetInternalValue(objectiveLensPropertyInfo, value); }
        }

        public new Camera Camera
        {
            get { return base.Camera; }
            set { this.SetInternalValue(cameraPropertyInfo, value); }
        }

        public new EmissionFilter EmissionFilter
        {
            get { return base.EmissionFilter; }
            set { this.SetInternalValue(emissionFilterPropertyInfo, value); }
        }
        public MethodType BaseMethod { get; set; }
        public DPCParameter DPCParameter { get; set; }
        public string MethodCaption { get; set; }
        /// <summary>
        /// If the property was not found, the handle is null and the assignment is silently
        /// dropped.
        /// </summary>
        private void SetInternalValue(PropertyInfo info, object val)
        {
            info?.SetValue(this, val);
        }

        private static PropertyInfo GetPropertyInfo(string propertyName)
        {
            return baseType.GetProperty(propertyName,
                                        BindingFlags.Public | BindingFlags.Instance);
        }
        /// <summary>
        /// Static field initializers run before this body, so baseType is already set. GetProperty
        /// searches Channel, so these handles point to the base properties and not to the new ones
        /// declared in this class.
        /// </summary>
        static MetaChannelWrapper()
        {
            objectiveLensPropertyInfo = GetPropertyInfo("ObjectiveLens");
            cameraPropertyInfo = GetPropertyInfo("Camera");
            emissionFilterPropertyInfo = GetPropertyInfo("EmissionFilter");
        }

        /// <summary>
        /// For example, DIC gives DIC and None gives BF, and any value missing from the table also
        /// gives BF.
        /// </summary>
        public static MethodType ConvertMethodType(OpticalMethodType type)
        {
            if(!methodConvertDic.ContainsKey(type))
            {
                return MethodType.BF;
            }
            return methodConvertDic[type];
        }
        
        /// <summary>
        /// Marks the channel with placeholders: an emission filter and a single light source, each
        /// with ID -1 and name "----", plus EmissionFilterID and the parameter's LightSourceID set
        /// to -1. The EmissionFilter assignment uses the reflective setter, and clearing
        /// LightSourceList first leaves exactly one entry.
        /// </summary>
        public void SetDummyParameter()
        {
            this.EmissionFilter = new EmissionFilter
            {
                ID = -1,
                Name = "----"
            };
            this.EmissionFilterID = -1;
            this.LightSourceList.Clear();
            this.LightSourceList.Add(new Tuple<LightSource, LightSourceParameter>(new LightSource
            {
                ID = -1,
                Name = "----"
            }, new LightSourceParameter
            {
                LightSourceID = -1,
            }));
        }
    }
}
