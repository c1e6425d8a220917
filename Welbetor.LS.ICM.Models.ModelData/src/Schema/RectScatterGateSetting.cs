/*
 * Extends GateSetting with two member paths and two X/Y corner pairs, and maps the setting to and
 * from an XML element in the ICMSchemaUtil.NS namespace. Load reads a file through
 * ICMSchemaUtil.Load and gives the element to GetInstance. GetInstance creates an empty instance
 * and lets SetValuesFromXElement fill the base fields first and then the paths and corners.
 * GetElement writes every field as an attribute and each output name as an OutputName child
 * element. Clone starts from a member-wise copy and passes it to the base SetCloneData.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

	namespace Welbetor.LS.ICM.Models.ModelData.Schema {

		[Serializable()]
		public class RectScatterGateSetting:GateSetting {

			public const string Element_Name="RectScatterGateSetting";
			public const string Parameter_Element_Name="RectScatterGateParameter";

			private string xMemberPath;
			private string yMemberPath;
			private decimal x1Value;
			private decimal x2Value;
			private decimal y1Value;
			private decimal y2Value;

			public string XMemberPath {
				get { return xMemberPath; }
				set { xMemberPath=value; }
			}
			public string YMemberPath {
				get { return yMemberPath; }
				set { yMemberPath=value; }
			}
			public decimal X1Value {
				get { return x1Value; }
				set { x1Value=value; }
			}
			public decimal X2Value {
				get { return x2Value; }
				set { x2Value=value; }
			}
			public decimal Y1Value {
				get { return y1Value; }
				set { y1Value=value; }
			}
			public decimal Y2Value {
				get { return y2Value; }
				set { y2Value=value; }
			}

			[XmlIgnore]
			public string Explanation {
				get { return "(X1="+X1Value.ToString()+",Y1="+Y1Value.ToString()+") (X2="+X2Value.ToString()+",Y2="+Y2Value.ToString(); }
			}

			public static RectScatterGateSetting GetInstance(XElement element) {
				RectScatterGateSetting result=new RectScatterGateSetting();
				result.SetValuesFromXElement(element,ICMSchemaUtil.NS);
				return result;
			}
			public override XElement GetElement() {
				XNamespace NS=ICMSchemaUtil.NS;
				XElement result=new XElement(NS+Element_Name
					);

				result.SetAttributeValue(NS+"Name",Name);
				result.SetAttributeValue(NS+"InputName",InputName);
				// SetAttributeValue skips null values, so a null path is missing from the output
				// and comes back as null when the element is read again.
				result.SetAttributeValue(NS+"XMemberPath",XMemberPath);
				result.SetAttributeValue(NS+"YMemberPath",YMemberPath);
				// The corners are written in the order X1, Y1, X2, Y2. Reading looks them up by
				// name, so this order does not matter for loading.
				result.SetAttributeValue(NS+"X1Value",X1Value);
				result.SetAttributeValue(NS+"Y1Value",Y1Value);
				result.SetAttributeValue(NS+"X2Value",X2Value);
				result.SetAttributeValue(NS+"Y2Value",Y2Value);

				for(int i=0;i<OutputNames.Count;i++) {
				  XElement outputNameElement=new XElement(NS+"OutputName");
				  outputNameElement.Value=OutputNames[i];
				  result.Add(outputNameElement);
				}
				return result;
			}
			/// <summary>
			/// All four corner attributes are required. A missing one makes its decimal cast throw
			/// ArgumentNullException, and non-numeric text throws FormatException. The paths may be
			/// absent and then become null.
			/// </summary>
			protected override void SetValuesFromXElement(XElement element,XNamespace ns) {
				base.SetValuesFromXElement(element,ns);

				XMemberPath=(string)element.Attribute(ns+"XMemberPath");
				YMemberPath=(string)element.Attribute(ns+"YMemberPath");
				X1Value=(decimal)element.Attribute(ns+"X1Value");
				Y1Value=(decimal)element.Attribute(ns+"Y1Value");
				X2Value=(decimal)element.Attribute(ns+"X2Value");
				Y2Value=(decimal)element.Attribute(ns+"Y2Value");

			}
			/// <summary>
			/// Parses the file first and builds the setting from its element, so errors from
			/// loading the file come before any attribute check.
			/// </summary>
			public static RectScatterGateSetting Load(string path) {
				return GetInstance(ICMSchemaUtil.Load(path));
			}
			public override object Clone() {
				// MemberwiseClone copies the paths and corner values as they are, and SetCloneData
				// then works on the copy.
				RectScatterGateSetting result=MemberwiseClone() as RectScatterGateSetting;
				SetCloneData(result);
				return result;
			}

    }
}
