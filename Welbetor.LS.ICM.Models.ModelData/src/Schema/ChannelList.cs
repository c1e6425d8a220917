/*
 * Holds an ordered list of Channel objects with two flags, one for shutter management and one for
 * laser enhancement, and converts the list to and from an XML element in the ICMSchemaUtil.NS
 * namespace. GetInstance creates an empty list and fills it through SetValuesFromXElement.
 * GetElement writes the two flags as attributes, then adds one child element per channel in list
 * order. Clone builds a new list with the same flags and a cloned copy of each channel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

	namespace Welbetor.LS.ICM.Models.ModelData.Schema {

		[Serializable()]
		public class ChannelList:List<Channel>,ICloneable {

			public const string Element_Name="ChannelList";

			private bool doShutterManagement;
			private bool doLaserEnhancement;

			public bool DoShutterManagement {
				get { return doShutterManagement; }
				set { doShutterManagement=value; }
			}
			public bool DoLaserEnhancement {
				get { return doLaserEnhancement; }
				set { doLaserEnhancement=value; }
			}

			public static ChannelList GetInstance(XElement element) {
				ChannelList result=new ChannelList();
				result.SetValuesFromXElement(element,ICMSchemaUtil.NS);
				return result;
			}
			public XElement GetElement() {
				XNamespace NS=ICMSchemaUtil.NS;
				XElement result=new XElement(NS+Element_Name
					);

				result.SetAttributeValue(NS+"DoShutterManagement",DoShutterManagement);
				result.SetAttributeValue(NS+"DoLaserEnhancement",DoLaserEnhancement);

				for(int i=0;i<Count;i++) {
					result.Add(this[i].GetElement());
				}

				return result;
			}
			/// <summary>
			/// A missing flag attribute reads as false, and a flag whose text is not a boolean
			/// makes the cast throw FormatException. Only children named Channel in the namespace
			/// are read. They are appended to whatever the list already holds, and GetInstance
			/// calls this method on a new, empty list.
			/// </summary>
			private void SetValuesFromXElement(XElement element,XNamespace ns) {

				XAttribute shutterManAtt=element.Attribute(ns+"DoShutterManagement");
				if(shutterManAtt!=null) {
				   DoShutterManagement=(bool)shutterManAtt;
				}
				else {
				   DoShutterManagement=false;
				}
				XAttribute laserEnhAtt=element.Attribute(ns+"DoLaserEnhancement");
				if(laserEnhAtt!=null) {
				   DoLaserEnhancement=(bool)laserEnhAtt;
				}
				else {
				   DoLaserEnhancement=false;
				}
				foreach(XElement child in element.Elements(ns+"Channel")) {
				  Add(Channel.GetInstance(child));
				}
			}

			#region ICloneable メンバー

			public object Clone() {
				ChannelList clone=new ChannelList() { 
				DoShutterManagement=DoShutterManagement,
				DoLaserEnhancement=DoLaserEnhancement
				};
				// Each channel comes from its own Clone and is cast back to Channel, so a Clone
				// that returns another type throws InvalidCastException here.
				foreach(Channel c in this) {
				  clone.Add((Channel)c.Clone());
				}
				return clone;
			}

			#endregion
    }
}
