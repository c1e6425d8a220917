/*
 * Extends GateSetting with two member paths and one X and one Y value, and maps the setting to and
 * from an XML element in the ICMSchemaUtil.NS namespace. Load reads a file through
 * ICMSchemaUtil.Load and passes the element to GetInstance. GetInstance creates an empty instance
 * and lets SetValuesFromXElement fill the base fields first and then the fields of this class.
 * GetElement writes the shared and own fields as attributes and each output name as an OutputName
 * child element.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

	namespace Welbetor.LS.ICM.Models.ModelData.Schema {

		[Serializable()]
		public class QuadScatterGateSetting:GateSetting {

			public const string Element_Name="QuadScatterGateSetting";
			public const string Parameter_Element_Name="QuadScatterGateParameter";

			private string xMemberPath;
			private string yMemberPath;
			private decimal xValue;
			private decimal yValue;

			public string XMemberPath {
				get { return xMemberPath; }
				set { xMemberPath=value; }
			}
			public string YMemberPath {
				get { return yMemberPath; }
				set { yMemberPath=value; }
			}
			public decimal XValue {
				get { return xValue; }
				set { xValue=value; }
			}
			public decimal YValue {
				get { return yValue; }
				set { yValue=value; }
			}

			[XmlIgnore]
			public string Explanation {
				// Decimal.ToString follows the current culture, so XValue 12.5 and YValue 3 give
				// "X=12.5,Y=3" when the culture uses a point as decimal separator.
				get { return "X="+XValue.ToString()+",Y="+YValue.ToString(); }
			}

			public static QuadScatterGateSetting GetInstance(XElement element) {
				QuadScatterGateSetting result=new QuadScatterGateSetting();
				result.SetValuesFromXElement(element,ICMSchemaUtil.NS);
				return result;
			}
			public override XElement GetElement() {
				XNamespace NS=ICMSchemaUtil.NS;
				XElement result=new XElement(NS+Element_Name
					);

				result.SetAttributeValue(NS+"Name",Name);
				result.SetAttributeValue(NS+"InputName",InputName);
				// SetAttributeValue adds no attribute for a null value, so a null path is left out
				// of the element and reads back as null.
				result.SetAttributeValue(NS+"XMemberPath",XMemberPath);
				result.SetAttributeValue(NS+"YMemberPath",YMemberPath);
				result.SetAttributeValue(NS+"XValue",XValue);
				result.SetAttributeValue(NS+"YValue",YValue);

				for(int i=0;i<OutputNames.Count;i++) {
				  XElement outputNameElement=new XElement(NS+"OutputName");
				  outputNameElement.Value=OutputNames[i];
				  result.Add(outputNameElement);
				}
				return result;
			}
			/// <summary>
			/// A missing path attribute gives null, but the decimal casts throw
			/// ArgumentNullException when XValue or YValue is absent and FormatException when the
			/// text is not a number.
			/// </summary>
			protected override void SetValuesFromXElement(XElement element,XNamespace ns) {
				base.SetValuesFromXElement(element,ns);

				XMemberPath=(string)element.Attribute(ns+"XMemberPath");
				YMemberPath=(string)element.Attribute(ns+"YMemberPath");
				XValue=(decimal)element.Attribute(ns+"XValue");
				YValue=(decimal)element.Attribute(ns+"YValue");

			}
			public static QuadScatterGateSetting Load(string path) {
				return GetInstance(ICMSchemaUtil.Load(path));
			}
			public override object Clone() {
				// MemberwiseClone copies the paths and values of this class into the new object
				// before SetCloneData works on that copy.
				QuadScatterGateSetting result=MemberwiseClone() as QuadScatterGateSetting;
				SetCloneData(result);
				return result;
			}

    }
}
