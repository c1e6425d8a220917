/*
 * Defines the settings behind gates and object-region tracking, and converts them to and from LINQ
 * to XML trees in the PFSchemaUtil.NS namespace. Each type has a static GetInstance that builds a
 * default instance and fills it through SetValuesFromXElement, a GetElement that writes it back,
 * and a Clone that deep-copies its owned lists. Nested objects serialize recursively: a parent
 * adds each child's GetElement output and, on load, hands child elements to that child type's
 * GetInstance. A lightDataMode flag passed down from the ML parameters to MLClassList and MLClass
 * skips stored images on both write and read. Gate parameters implement
 * IEquatable<IGateParameter>, but each type chooses its own fields, or plain reference identity,
 * to compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using PFImage;
namespace Welbetor.LS.PFAnalysis.Model
{
    //parameter of graph's image node
    [Serializable]
    public class FeatureSetting : ICloneable
    {
        /// <summary>
        /// MLFeatureParameter writes and finds this setting under this name; GetElement itself
        /// takes the element name from its caller.
        /// </summary>
        public const string Element_Name = "FeatureSetting";

        public string TargetNode { get; set; } = "";

        public NodeType TargetNodeType { get; set; } = NodeType.Link;

        public List<FeatureInfo> FeatureInfoList { get; set; } = new List<FeatureInfo>();

        public List<ExpressionFeatureInfo> ExpressionFeatureInfoList { get; set; } = new List<ExpressionFeatureInfo>();

        #region for ML

        /// <summary>
        /// Prefers the first plain FeatureInfo and uses the expression list only when the plain
        /// list is empty. When both lists are empty, First throws InvalidOperationException.
        /// </summary>
        public IFeatureInfo GateFeatureInfo()
        {
            if (FeatureInfoList.Count != 0) return FeatureInfoList.First();
            return ExpressionFeatureInfoList.First();
        }

        /// <summary>
        /// Returns an entry only when one list holds exactly one item, checking the plain list
        /// first. For example, with 2 plain infos and 1 expression info it returns the expression
        /// info; with 2 and 2 it returns null.
        /// </summary>
        public IFeatureInfo GetIFeatureInfoForGate()
        {

            if (FeatureInfoList.Count == 1) return FeatureInfoList.First();
            if (ExpressionFeatureInfoList.Count == 1) return ExpressionFeatureInfoList.First();
            return null;
        }

        /// <summary>
        /// Builds a setting that keeps this instance's TargetNode and TargetNodeType but holds only
        /// the given info. The info object is added as is, not cloned, so the new setting and the
        /// caller share it. Anything that is not a FeatureInfo goes to the expression list.
        /// </summary>
        public object CreateFeatureSettingForGate(IFeatureInfo featureInfo)
        {
            FeatureSetting result = this.MemberwiseClone() as FeatureSetting;
            // New lists are needed because MemberwiseClone leaves the result pointing at this
            // instance's lists, and adding to them would change the source setting.
            result.FeatureInfoList = new List<FeatureInfo>();
            result.ExpressionFeatureInfoList = new List<ExpressionFeatureInfo>();
            if(featureInfo is FeatureInfo)
            {
                result.FeatureInfoList.Add(featureInfo as FeatureInfo);
            }
            else
            {
                result.ExpressionFeatureInfoList.Add(featureInfo as ExpressionFeatureInfo);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The new instance starts with empty lists, so parsing only appends the entries found in
        /// the element.
        /// </summary>
        public static FeatureSetting GetInstance(XElement element)
        {
            FeatureSetting featureSetting = new FeatureSetting();
            featureSetting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return featureSetting;
        }

        #region XML
        /// <summary>
        /// Plain infos are written before expression infos. On load, each kind is picked out by its
        /// own element name, so their relative order in the XML does not affect the result.
        /// </summary>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "TargetNode", TargetNode);
            // The enum is written as its name, which is the form Enum.Parse accepts when the
            // setting is read back.
            element.SetAttributeValue(ns + "TargetNodeType", this.TargetNodeType);

            foreach (var featureInfo in FeatureInfoList)
            {
                element.Add(featureInfo.GetElement());
            }

            foreach (var feature in ExpressionFeatureInfoList)
            {
                element.Add(feature.GetElement());
            }

            return element;
        }

        /// <summary>
        /// The string cast turns a missing TargetNode attribute into null. A missing TargetNodeType
        /// makes .Value throw NullReferenceException, and an unknown enum name makes Enum.Parse
        /// throw ArgumentException.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetNode = (string)element.Attribute(ns + "TargetNode");
            this.TargetNodeType = (NodeType)Enum.Parse(typeof(NodeType), element.Attribute(ns + "TargetNodeType").Value);

            foreach (XElement featureInfoElement in element.Elements(ns + "FeatureInfo"))
            {
                this.FeatureInfoList.Add(FeatureInfo.GetInstance(featureInfoElement));
            }

            foreach (XElement featureElement in element.Elements(ns + "ExpressionFeatureInfo"))
            {
                this.ExpressionFeatureInfoList.Add(ExpressionFeatureInfo.GetInstance(featureElement));
            }
        }
        #endregion

        #region ICloneable methods
        /// <summary>
        /// Both lists are rebuilt from clones of each entry, so editing an info in the copy never
        /// changes the original.
        /// </summary>
        public object Clone()
        {
            FeatureSetting result = this.MemberwiseClone() as FeatureSetting;
            result.FeatureInfoList = new List<FeatureInfo>();
            foreach (FeatureInfo featureInfo in FeatureInfoList)
            {
                result.FeatureInfoList.Add(featureInfo.Clone() as FeatureInfo);
            }

            result.ExpressionFeatureInfoList = new List<ExpressionFeatureInfo>();
            foreach (ExpressionFeatureInfo expressionFeatureInfo in ExpressionFeatureInfoList)
            {
                result.ExpressionFeatureInfoList.Add(expressionFeatureInfo.Clone() as ExpressionFeatureInfo);
            }

            return result;
        }
        #endregion

    }

    [Serializable]
    public class MLClass : ICloneable
    {
        public const string Element_Name = "MLClass";
        public const string Image_Element_Name = "Image";

        public int Label { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// The image entries are written and read only when lightDataMode is false, so a light
        /// round trip returns an empty list.
        /// </summary>
        public List<YImageInfo> ImageList { get; set; } = new List<YImageInfo>();

        #region XML
        /// <summary>
        /// In light mode only the four attributes are read, and ImageList stays empty.
        /// </summary>
        public static MLClass GetInstance(XElement element, bool lightDataMode = false)
        {
            MLClass mlclass = new MLClass();
            mlclass.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return mlclass;
        }
        /// <summary>
        /// The attributes are always written. The per-image child elements are added only in full
        /// mode, which is what keeps light output small.
        /// </summary>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns +Element_Name);
            element.SetAttributeValue(ns + "Label", Label);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Caption", Caption);
            element.SetAttributeValue(ns + "IsValid", IsValid);

            if (!lightDataMode)
            {
                foreach (var dataItem in ImageList)
                {
                    element.Add(dataItem.GetElement());
                }
            }

            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // The int and bool casts throw if Label or IsValid is missing, while Name and Caption
            // just become null.
            this.Label = (int)element.Attribute(ns + "Label");
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.IsValid = (bool)element.Attribute(ns + "IsValid");

            if (!lightDataMode)
            {
                // Only direct children named YImageInfo are read, in document order, each through
                // YImageInfo.GetInstance.
                foreach (XElement imageElement in element.Elements(ns + "YImageInfo"))
                {
                    this.ImageList.Add(YImageInfo.GetInstance(imageElement));
                }
            }
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            // The image list is replaced with clones of each image so that the copy owns its
            // images.
            MLClass result = this.MemberwiseClone() as MLClass;
            result.ImageList = new List<YImageInfo>();
            foreach (YImageInfo image in ImageList)
            {
                result.ImageList.Add(image.Clone() as YImageInfo);
            }
            return result;
        }

        #endregion
    }
    /// <summary>
    /// A list of classes that is itself the serialized unit. lightDataMode is passed to every
    /// MLClass on both write and read.
    /// </summary>
    [Serializable]
    public class MLClassList : List<MLClass>, ICloneable
    {
        public const string Element_Name = "MLClassList";

        #region XML
        public static MLClassList GetInstance(XElement element, bool lightDataMode = false)
        {
            MLClassList mLClassList = new MLClassList();
            mLClassList.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return mLClassList;
        }
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            foreach (var dataItem in this)
            {
                element.Add(dataItem.GetElement(lightDataMode));
            }
            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // Appends each direct MLClass child in document order. GetInstance always starts from
            // a new empty list, so appending amounts to a fresh fill.
            foreach (XElement gateArea in element.Elements(ns + "MLClass"))
            {
                Add(MLClass.GetInstance(gateArea, lightDataMode));
            }
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            // A new list of cloned classes is built here because MemberwiseClone would leave the
            // copy sharing its MLClass objects.
            MLClassList result = new MLClassList();
            foreach (MLClass mlClass in this)
            {
                result.Add((MLClass)mlClass.Clone());
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Writes and reads FeatureVector entries in list order. Clone copies every vector so the two
    /// lists stay independent.
    /// </summary>
    [Serializable]
    public class FeatureVectorList : List<FeatureVector>, ICloneable
    {
        public const string Element_Name = "FeatureVectorList";

        #region XML
        public static FeatureVectorList GetInstance(XElement element)
        {
            FeatureVectorList featureVectorList = new FeatureVectorList();
            featureVectorList.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return featureVectorList;
        }
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            foreach (var dataItem in this)
            {
                element.Add(dataItem.GetElement());
            }

            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only direct FeatureVector children are taken; any other child elements are ignored.
            foreach (XElement gateArea in element.Elements(ns + "FeatureVector"))
            {
                Add(FeatureVector.GetInstance(gateArea));
            }
        }
        #endregion


        #region ICloneable
        public object Clone()
        {
            // Each vector is cloned so that later edits to one list's vectors do not reach the
            // other.
            FeatureVectorList result = new FeatureVectorList();
            foreach (FeatureVector featureVector in this)
            {
                result.Add((FeatureVector)featureVector.Clone());
            }
            return result;
        }
        #endregion

    }



    /// <summary>
    /// A logical-operator gate over a calculation node. Only LogicalFormula and CalcNode take part
    /// in XML and equality; GraphParameter is neither written nor read, so it is null after a load.
    /// </summary>
    [Serializable]
    public class LogicGateParameter : IGateParameter, ICloneable, IEquatable<IGateParameter>
    {

        public const string Element_Name = "LogicGateParameter";
        private LogicOperator logicalFormula;
        public LogicOperator LogicalFormula { get => logicalFormula; set => logicalFormula = value; }

        private string calcNode;
        public string CalcNode { get => calcNode; set => calcNode = value; }

        private GraphParameter graphParameter; 
        public GraphParameter GraphParameter { get => graphParameter; set => graphParameter = value; }

        #region XML


        public static LogicGateParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            LogicGateParameter logicGateParameter = new LogicGateParameter();
            logicGateParameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return logicGateParameter;
        }
        /// <summary>
        /// lightDataMode has no effect here, because this parameter has no image data to drop.
        /// </summary>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "LogicalFormula", LogicalFormula);
            element.SetAttributeValue(ns + "CalcNode", CalcNode);

            return element;
        }

        public  void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            // Both attributes are required: a missing one makes .Value throw
            // NullReferenceException, and an unknown operator name makes Enum.Parse throw
            // ArgumentException.
            LogicalFormula = (LogicOperator)Enum.Parse(typeof(LogicOperator), element.Attribute(ns + "LogicalFormula").Value);
            CalcNode = element.Attribute(ns + "CalcNode").Value;
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            // A shallow copy, so the clone shares its GraphParameter object with the source.
            return this.MemberwiseClone() as LogicGateParameter;
        }
        #endregion

        #region IEquatable
        /// <summary>
        /// Hashes the same two fields that the typed Equals compares, so equal parameters produce
        /// equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return LogicalFormula.GetHashCode() ^ CalcNode.GetHashCode() ;
        }

        // Returns true if the objects are equal.
        public override bool Equals(object obj)
        {
            // Only another LogicGateParameter can be equal; any other gate parameter type returns
            // false before the field comparison runs.
            if (obj == null) return false;
            if (!(obj is IGateParameter)) return false;
            if (!(obj is LogicGateParameter)) return false;
            return Equals(obj as IGateParameter);
        }

        // Returns true if the current object is equal to the other parameter.
        public bool Equals(IGateParameter other)
        {
            // Compares the operator and node name with ==, which for strings compares contents,
            // not references.
            return other is LogicGateParameter &&
            this.LogicalFormula == (other as LogicGateParameter).LogicalFormula &&
            this.CalcNode == (other as LogicGateParameter).CalcNode;
        }
        #endregion
    }

    /// <summary>
    /// An elliptical gate given by two coefficients, a rotation angle and a center point.
    /// GraphParameter is serialized and cloned but left out of equality.
    /// </summary>
    [Serializable]
    public class EllipseParameter : IGateParameter, ICloneable, IEquatable<IGateParameter>
    {
        public const string Element_Name = "EllipseParameter";
        public const string Center_Element_Name = "Center";

        private decimal coefficientX;
        public decimal CoefficientX { get => coefficientX; set => coefficientX = value; }

        private decimal coefficientY;
        public decimal CoefficientY { get => coefficientY; set => coefficientY = value; }

        private decimal angle;
        public decimal Angle { get => angle; set => angle = value; }

        private GraphParameter graphParameter = new GraphParameter();
        public GraphParameter GraphParameter { get => graphParameter; set => graphParameter = value; }
     
        /// <summary>
        /// Starts as a new Coord so that GetElement, GetHashCode and Equals can read Center.X and
        /// Center.Y on an instance that was never loaded.
        /// </summary>
        private Coord center = new Coord();
        public Coord Center { get => center; set => center = value; }

        #region XML
        public static EllipseParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            EllipseParameter ellipseParameter = new EllipseParameter();
            ellipseParameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return ellipseParameter;
        }

        /// <summary>
        /// Writes the three decimals as attributes, then GraphParameter's element, then the center
        /// under the name Center.
        /// </summary>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "CoefficientX", CoefficientX);
            element.SetAttributeValue(ns + "CoefficientY", CoefficientY);
            element.SetAttributeValue(ns + "Angle", Angle);

            element.Add(this.GraphParameter.GetElement());
            element.Add(this.Center.GetElement(Center_Element_Name));
         
            return element;
        }

        /// <summary>
        /// The decimal casts throw if an attribute is missing. The child elements are looked up by
        /// the names GraphParameter and Center, the names GetElement uses.
        /// </summary>
        public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            CoefficientX = (decimal)element.Attribute(ns + "CoefficientX");
            CoefficientY = (decimal)element.Attribute(ns + "CoefficientY");
            Angle = (decimal)element.Attribute(ns + "Angle");

            this.GraphParameter = GraphParameter.GetInstance(element.Element(ns + "GraphParameter"));
            this.Center = Coord.GetInstance(element.Element(ns + Center_Element_Name));
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            // Rebuilds the two reference-type members from their clones, or leaves them null when
            // the source has none, so the copy shares no objects with the source.
            EllipseParameter result = this.MemberwiseClone() as EllipseParameter;
            result.GraphParameter = (GraphParameter == null) ? null : this.GraphParameter.Clone() as GraphParameter;
            result.Center = (Center == null) ? null : this.Center.Clone() as Coord;
            return result;
        }
        #endregion

        #region IEquatable
        public override int GetHashCode()
        {
            // XORs the five values that Equals compares. Two ellipses that differ only in
            // GraphParameter therefore hash alike and also compare equal.
            return CoefficientX.GetHashCode() ^ CoefficientY.GetHashCode() ^ Angle.GetHashCode() ^ Center.X.GetHashCode() ^ Center.Y.GetHashCode();
        }

        // Returns true if the objects are equal.
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is IGateParameter)) return false;
            if (!(obj is EllipseParameter)) return false;
            return Equals(obj as IGateParameter);
        }

        // Returns true if the current object is equal to the other parameter.
        public bool Equals(IGateParameter other)
        {
            // Equality is by geometry alone: coefficients, angle and center coordinates must all
            // match exactly as decimal values.
            return other is EllipseParameter &&
            this.CoefficientX == (other as EllipseParameter).CoefficientX &&
            this.CoefficientY == (other as EllipseParameter).CoefficientY &&
            this.Angle == (other as EllipseParameter).Angle &&
            this.Center.X == (other as EllipseParameter).Center.X &&
            this.Center.Y == (other as EllipseParameter).Center.Y;
        }
        #endregion
    }

    /// <summary>
    /// A gate defined by feature vectors and classes. GetElement writes FeatureSetting,
    /// FeatureVectorList and MLFeatureClassList, while GraphParameter and Gamma are not written.
    /// </summary>
    [Serializable]
    public class MLFeatureParameter : IGateParameter, ICloneable, IEquatable<IGateParameter>
    {
        public const string Element_Name = "MLFeatureParameter";

        private GraphParameter graphParameter;
        public GraphParameter GraphParameter { get => graphParameter; set => graphParameter = value; }

        private FeatureSetting featureSetting = new FeatureSetting();
        public FeatureSetting FeatureSetting
        {
            get
            {
                return featureSetting;
            }
            set
            {
                featureSetting = value;
            }
        }

        private FeatureVectorList featureVectorList = new FeatureVectorList();
        public FeatureVectorList FeatureVectorList
        {
            get
            {
                return featureVectorList;
            }
            set
            {
                featureVectorList = value;
            }
        }

        private MLFeatureClassList mlFeatureClassList = new MLFeatureClassList();
        public MLFeatureClassList MLFeatureClassList
        {
            get
            {
                return mlFeatureClassList;
            }
            set
            {
                mlFeatureClassList = value;
            }
        }

        /// <summary>
        /// Gamma is not serialized, so an instance built by GetInstance always starts at 0.7
        /// whatever value was saved.
        /// </summary>
        private double gamma = 0.7;
        public double Gamma { get => gamma; set => gamma = value; }


        #region XML
        public static MLFeatureParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            MLFeatureParameter mLFeatureParameter = new MLFeatureParameter();
            mLFeatureParameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return mLFeatureParameter;
        }

        /// <summary>
        /// Only the class list receives lightDataMode; the feature setting and vectors are always
        /// written in full.
        /// </summary>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.Add(this.FeatureSetting.GetElement(FeatureSetting.Element_Name));
            element.Add(this.FeatureVectorList.GetElement());
            element.Add(this.MLFeatureClassList.GetElement(lightDataMode));
            return element;
        }
        public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            // Each child is found by its element name and rebuilt through its own GetInstance,
            // replacing the default objects created by the field initializers.
            this.FeatureSetting = FeatureSetting.GetInstance(element.Element(ns + FeatureSetting.Element_Name));
            this.FeatureVectorList = FeatureVectorList.GetInstance(element.Element(ns + "FeatureVectorList")); 
            this.MLFeatureClassList = MLFeatureClassList.GetInstance(element.Element(ns + "MLFeatureClassList"));
        }
        #endregion

        #region ICloneable
        /// <summary>
        /// Deep-copies the three owned objects. GraphParameter stays shared with the source through
        /// MemberwiseClone, and Gamma is copied as a value.
        /// </summary>
        public object Clone()
        {
            MLFeatureParameter result = this.MemberwiseClone() as MLFeatureParameter;
            result.FeatureSetting = this.FeatureSetting.Clone() as FeatureSetting;
            result.FeatureVectorList = this.FeatureVectorList.Clone() as FeatureVectorList;
            result.MLFeatureClassList = this.MLFeatureClassList.Clone() as MLFeatureClassList;
            return result;
        }

        /// <summary>
        /// Gives a copy with the same Gamma and an independent FeatureSetting but empty vector and
        /// class lists. It can start a new gate from the same settings without carrying over the
        /// stored data.
        /// </summary>
        public MLFeatureParameter ParameterClone()
        {
            MLFeatureParameter result = this.MemberwiseClone() as MLFeatureParameter;
            result.FeatureSetting = this.FeatureSetting.Clone() as FeatureSetting; //feature info is coppied

            result.FeatureVectorList = new FeatureVectorList(); //is empty

            result.MLFeatureClassList = new MLFeatureClassList(); //is empty
            return result;
        }

        #endregion

        #region IEquatable
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Returns true if the objects are equal.
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is IGateParameter)) return false;
            if (!(obj is MLFeatureParameter)) return false;
            return Equals(obj as IGateParameter);
        }

        // Returns true if the current object is equal to the other parameter.
        public bool Equals(IGateParameter other)
        {
            // Compares Gamma and then every feature vector position by position. FeatureSetting
            // and MLFeatureClassList are not compared.
            if (!(other is MLFeatureParameter)) return false;
            MLFeatureParameter o = other as MLFeatureParameter;
            if (o.Gamma != this.Gamma) return false;
            //FeatureSetting is compared in RuntimeGateSettingForm and ML and not needed here.

            if (o.FeatureVectorList.Count != this.FeatureVectorList.Count) return false;
            // For example, vectors [1,2] and [1,2,3] at the same index fail on the count check,
            // and [1,2] against [1,3] fails at j = 1.
            for (int i = 0; i < o.FeatureVectorList.Count; i++)
            {
                if (o.FeatureVectorList[i].DataList.Count != this.FeatureVectorList[i].DataList.Count) return false;
                for (int j = 0; j < o.FeatureVectorList[i].DataList.Count; j++)
                {
                    if (o.FeatureVectorList[i].DataList[j] != this.FeatureVectorList[i].DataList[j]) return false;
                }
            }
            return true;
        }
        #endregion

    }

    /// <summary>
    /// An image-based ML gate. Binning, the size, intensity and morphology options,
    /// FeatureVectorList and MLClassList are members inherited from MLParameter, while image names
    /// and the region name are stored here.
    /// </summary>
    [Serializable]
    public class MLImageParameter : MLParameter, IGateParameter, ICloneable, IEquatable<IGateParameter>
    {
        public const string Element_Name = "MLImageParameter";
        public const string Image_Element_Name = "Image";
        public const string Region_Element_Name = "Region";
        
        private GraphParameter graphParameter;
        public GraphParameter GraphParameter { get => graphParameter; set => graphParameter = value; }

        private List<string> imageNameList = new List<string>();
        public List<string> ImageNameList { get => imageNameList; set => imageNameList = value; }

        private string regionName = "";//the region Image to use for classification evaluation.
        public string RegionName { get => regionName; set => regionName = value; }

        
        #region XML
        public static MLImageParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            MLImageParameter mLImageParameter = new MLImageParameter();
            mLImageParameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);

            return mLImageParameter;
        }

        /// <summary>
        /// Writes the inherited attributes and lists, then one Image element per name, then a
        /// single Region element. SetValuesFromXElement reads them back in that split: inherited
        /// members through the base class, then the names and region here.
        /// </summary>
        public override XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Binning", Binning);
            element.SetAttributeValue(ns + "AverageSizeOut", AverageSizeOut);
            element.SetAttributeValue(ns + "AverageSizeIn", AverageSizeIn);
            element.SetAttributeValue(ns + "CalculateSize", CalculateSize);
            element.SetAttributeValue(ns + "IsIntensity", IsIntensity);
            element.SetAttributeValue(ns + "IntensityArea", IntensityArea);
            element.SetAttributeValue(ns + "IsMorophology", IsMorophology);
            element.SetAttributeValue(ns + "MorophologyArea", MorophologyArea);

            element.Add(this.FeatureVectorList.GetElement());
            element.Add(this.MLClassList.GetElement(lightDataMode));
            SetElementImageNameList(element);
            SetElementRegionName(element);
            return element;
        }
        public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            // The base call restores the inherited fields before the names and region that this
            // class adds on top.
            base.SetValuesFromXElement(element, ns, lightDataMode);

            ImageNameList = GetInstanceImageNameList(element);
            RegionName = GetInstanceRegionName(element);
        }

        #region for list of String (ImageNameList)

        /// <summary>
        /// Writes one element per name in list order. Duplicates are kept, and an empty list writes
        /// no Image elements.
        /// </summary>
        private void SetElementImageNameList(XElement element)
        {
            for (int i = 0; i < ImageNameList.Count; i++)
            {
                XElement elementImageName = new XElement(PFSchemaUtil.NS + Image_Element_Name);
                elementImageName.Value = ImageNameList[i];
                element.Add(elementImageName);
            }
        }

        private static List<string> GetInstanceImageNameList(XElement element)
        {
            List<string> result = new List<string>();

            // Elements only looks at direct children, so nothing nested inside the MLClassList
            // subtree is mistaken for an image name.
            foreach (XElement str in element.Elements(PFSchemaUtil.NS + Image_Element_Name))
            {
                result.Add(str.Value);
            }
            return result;
        }
        #endregion

        #region for string (Name)

        /// <summary>
        /// The Region element is always written, even when RegionName is empty, which lets
        /// GetInstanceRegionName find it on load.
        /// </summary>
        private void SetElementRegionName(XElement element)
        {
            XElement elementImageName = new XElement(PFSchemaUtil.NS + Region_Element_Name);
            elementImageName.Value = RegionName;
            element.Add(elementImageName);
        }

        private static string GetInstanceRegionName(XElement element)
        {
            // Throws NullReferenceException when the element has no Region child, so XML without
            // one cannot be loaded.
            return element.Element(PFSchemaUtil.NS + Region_Element_Name).Value;
        }
        #endregion

        #endregion

        #region ICloneable
        public override object Clone()
        {
            // The inherited lists are deep-copied. Copying the name strings into a new list is
            // enough because strings are immutable.
            MLImageParameter result = this.MemberwiseClone() as MLImageParameter;
            result.FeatureVectorList = this.FeatureVectorList.Clone() as FeatureVectorList;
            result.MLClassList = this.MLClassList.Clone() as MLClassList;

            result.ImageNameList = new List<string>();
            foreach (string name in ImageNameList)
            {
                result.ImageNameList.Add(name);
            }
            result.RegionName = RegionName;

            return result;
        }
        #endregion

        #region IEquatable
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Returns true if the objects are equal.
        public override bool Equals(object obj)
        {
            // Equality here is reference identity: two parameters loaded separately from identical
            // XML are not equal.
            return (object)obj == (object)this;
        }

        // Returns true if the current object is equal to the other parameter.
        public bool Equals(IGateParameter other)
        {
            return (object)other == (object)this;
            
        }
        #endregion
    }

    /// <summary>
    /// Settings for tracking regions of a target object. All fields are strings or value types, so
    /// the memberwise Clone already gives a fully independent copy.
    /// </summary>
    [Serializable]
    public class ObjectRegionTrackingParameter : ICloneable
    {
        public const string Element_Name = "ObjectRegionTrackingParameter";

        private string targetObjectName;
        public string TargetObjectName { get => targetObjectName; set => targetObjectName = value; }

        private bool newRegionAddition;
        public bool NewRegionAddition { get => newRegionAddition; set => newRegionAddition = value; }

        private bool division;
        public bool Division { get => division; set => division = value; }

        private decimal maximumSearchRange;
        public decimal MaximumSearchRange { get => maximumSearchRange; set => maximumSearchRange = value; }

        private decimal minimumMatchingRatioOfScore;
        public decimal MinimumMatchingRatioOfScore { get => minimumMatchingRatioOfScore; set => minimumMatchingRatioOfScore = value; }

        private decimal maximumMatchingRatioOfSize;
        public decimal MaximumMatchingRatioOfSize { get => maximumMatchingRatioOfSize; set => maximumMatchingRatioOfSize = value; }

        private int timeOfTheFilledTracking;
        public int TimeOfTheFilledTracking { get => timeOfTheFilledTracking; set => timeOfTheFilledTracking = value; }

        private decimal matchingRatioOfDividedSize;
        public decimal MatchingRatioOfDividedSize { get => matchingRatioOfDividedSize; set => matchingRatioOfDividedSize = value; }

        private bool isEstimateNextPosition;
        public bool IsEstimateNextPosition { get => isEstimateNextPosition; set => isEstimateNextPosition = value; }

        /// <summary>
        /// Defaults to 65 when the instance is created, and GetInstance uses the same value when
        /// the saved XML has no such attribute.
        /// </summary>
        private decimal weightOfDistanceScore = 65;
        public decimal WeightOfDistanceScore { get => weightOfDistanceScore; set => weightOfDistanceScore = value; }

        #region XML
        public static ObjectRegionTrackingParameter GetInstance(XElement element)
        {
            ObjectRegionTrackingParameter objectTrackingParameter = new ObjectRegionTrackingParameter();
            objectTrackingParameter.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return objectTrackingParameter;
        }
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "TargetObjectName", TargetObjectName); 
            element.SetAttributeValue(ns + "NewRegionAddition", NewRegionAddition); 
            element.SetAttributeValue(ns + "Division", Division); 
            element.SetAttributeValue(ns + "MaximumSearchRange", MaximumSearchRange); 
            element.SetAttributeValue(ns + "MinimumMatchingRatioOfScore", MinimumMatchingRatioOfScore); 
            element.SetAttributeValue(ns + "MaximumMatchingRatioOfSize", maximumMatchingRatioOfSize); 
            element.SetAttributeValue(ns + "TimeOfTheFilledTracking", TimeOfTheFilledTracking); 
            element.SetAttributeValue(ns + "MatchingRatioOfDividedSize", MatchingRatioOfDividedSize); 
            element.SetAttributeValue(ns + "IsEstimateNextPosition", IsEstimateNextPosition); 
            element.SetAttributeValue(ns + "WeightOfDistanceScore", WeightOfDistanceScore);

            return element;
        }
        /// <summary>
        /// The string cast gives null for a missing TargetObjectName, while the bool, decimal and
        /// int casts throw if their attribute is missing. WeightOfDistanceScore is the only
        /// optional attribute.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            TargetObjectName = (string)element.Attribute(ns + "TargetObjectName");
            NewRegionAddition = (bool)element.Attribute(ns + "NewRegionAddition");
            Division = (bool)element.Attribute(ns + "Division");
            MaximumSearchRange = (decimal)element.Attribute(ns + "MaximumSearchRange");
            MinimumMatchingRatioOfScore = (decimal)element.Attribute(ns + "MinimumMatchingRatioOfScore");
            maximumMatchingRatioOfSize = (decimal)element.Attribute(ns + "MaximumMatchingRatioOfSize");
            TimeOfTheFilledTracking = (int)element.Attribute(ns + "TimeOfTheFilledTracking");
            MatchingRatioOfDividedSize = (decimal)element.Attribute(ns + "MatchingRatioOfDividedSize");
            IsEstimateNextPosition = (bool)element.Attribute(ns + "IsEstimateNextPosition");

            // XML without this attribute still loads and gets the default weight of 65 instead of
            // failing on a missing value.
            XAttribute attr = element.Attribute(ns + "WeightOfDistanceScore");
            if (attr != null)
            {
                WeightOfDistanceScore = (decimal)attr;
            }
            else
            {
                //to accommodate to the old file
                WeightOfDistanceScore = 65;
            }
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            return this.MemberwiseClone() as ObjectRegionTrackingParameter;
        }
       
        #endregion

    }
}
