/*
 * Stores one affine correction, a 3 x 3 matrix whose first two rows hold the coefficients A to F,
 * together with the method, objective, magnification, filter and acquisition values it belongs to.
 * GetElement writes these as attributes of one XML element, and SetValuesFromXElement reads the
 * same attribute names back, so the names, the time pattern and the culture must stay matched
 * between the two. The Use flag decides whether the coefficients are written and read at all.
 * GetBinningMatrix places the stored matrix between a scale by 1/binning and a scale by binning.
 * Clone returns a copy whose matrix array is independent of the source.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Globalization;

namespace Correction
{
    /// <summary>
    /// アフィン変換パラメータ
    /// </summary>
    public class AffineParameter:ICloneable
    {
        /// <summary>
        /// Local name of the element that GetElement creates; the caller supplies the namespace.
        /// </summary>
        public static readonly string Schema_Name = "AffineParameter";

        int methodID, objectiveID, filterID;
        string method, objective, acquisition;
        decimal magnification;
        DateTimeOffset updateTime;
        bool use;
        /// <summary>
        /// Row-major 3 x 3 matrix: A, B and C are row 0, and D, E and F are row 1. The Parameter
        /// setter accepts any array, so A to F need at least 2 rows and 3 columns, and they throw
        /// NullReferenceException if the array is null.
        /// </summary>
        double[,] parameter;

        public int MethodID
        {
            get { return methodID; }
            set { methodID = value; }
        }

        public string Method
        {
            get { return method; }
            set { method = value; }
        }

        public int ObjectiveID
        {
            get { return objectiveID; }
            set { objectiveID = value; }
        }

        public string Objective
        {
            get { return objective; }
            set { objective = value; }
        }

        public decimal Magnification
        {
            get { return magnification; }
            set { magnification = value; }
        }

        public int FilterID
        {
            get { return filterID; }
            set { filterID = value; }
        }

        public string Acquisition
        {
            get { return acquisition; }
            set { acquisition = value; }
        }

        public DateTimeOffset UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; }
        }

        public bool Use
        {
            get { return use; }
            set { use = value; }
        }

        /// <summary>
        /// Returns the live array, not a copy, so writes through it change this object; Clone gives
        /// an independent matrix.
        /// </summary>
        public double[,] Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }
        
        [XmlIgnore]
        public double A
        {
            get { return parameter[0, 0]; }
            set { parameter[0, 0] = value; }
        }

        [XmlIgnore]
        public double B
        {
            get { return parameter[0, 1]; }
            set { parameter[0, 1] = value; }
        }

        [XmlIgnore]
        public double C
        {
            get { return parameter[0, 2]; }
            set { parameter[0, 2] = value; }
        }

        [XmlIgnore]
        public double D
        {
            get { return parameter[1, 0]; }
            set { parameter[1, 0] = value; }
        }

        [XmlIgnore]
        public double E
        {
            get { return parameter[1, 1]; }
            set { parameter[1, 1] = value; }
        }

        [XmlIgnore]
        public double F
        {
            get { return parameter[1, 2]; }
            set { parameter[1, 2] = value; }
        }


        public AffineParameter()
        {
            // The default is the 3 x 3 identity affine transform: x' = x and y' = y.
            parameter = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        }

        /// <summary>
        /// ビニングタイプごとのアフィン変換行列を生成する。
        /// </summary>
        /// <param name="binning">測定モードのビニングタイプ(Bin1, Bin2, Bin4)</param>
        /// <returns></returns>
        public List<double[,]> GetBinningMatrix(int binning)
        {
            // The list always holds three matrices in this order: scale by 1/binning, the stored
            // matrix, then scale by binning. For binning 2 the first has 0.5 on the diagonal and
            // the last has 2. Because 1.0 / binning is double division, binning 0 gives infinite
            // entries rather than an exception.
            var l = new List<double[,]>();
            l.Add(new double[,] { { 1.0 / binning, 0, 0 }, 
                { 0, 1.0 / binning, 0 }, 
                { 0, 0, 1 } });
            
            // The stored array itself is added, so changing the list's middle entry changes this
            // object.
            l.Add(parameter);

            l.Add(new double[,] { { binning, 0, 0 }, 
                { 0, binning, 0 }, 
                { 0, 0, 1 } });

            return l;
        }

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);
            element.SetAttributeValue(ns + "MethodID", MethodID);
            element.SetAttributeValue(ns + "Method", Method);
            element.SetAttributeValue(ns + "ObjectiveID", ObjectiveID);
            element.SetAttributeValue(ns + "Objective", Objective);
            element.SetAttributeValue(ns + "Magnification", Magnification);
            element.SetAttributeValue(ns + "FilterID", FilterID);
            element.SetAttributeValue(ns + "Acquisition", Acquisition);
            element.SetAttributeValue(ns + "Use", Use);
            // The time is written with a fixed pattern and an explicit culture instead of the
            // thread culture; SetValuesFromXElement parses with the same pattern and culture, so
            // both places must change together.
            element.SetAttributeValue(ns + "UpdateTime",
                UpdateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz", new CultureInfo("es-ES")));
            // Coefficients are written only when use is true, so an element saved with Use false
            // carries no A to F, and loading it leaves the existing matrix in place.
            if (use)
            {
                element.SetAttributeValue(ns + "A", A);
                element.SetAttributeValue(ns + "B", B);
                element.SetAttributeValue(ns + "C", C);
                element.SetAttributeValue(ns + "D", D);
                element.SetAttributeValue(ns + "E", E);
                element.SetAttributeValue(ns + "F", F);
            }
            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit casts on XAttribute throw when an int, decimal or bool attribute is
            // missing, while the string casts yield null for a missing attribute.
            MethodID = (int)element.Attribute(ns + "MethodID");
            Method = (string)element.Attribute(ns + "Method");
            ObjectiveID = (int)element.Attribute(ns + "ObjectiveID");
            Objective = (string)element.Attribute(ns + "Objective");
            Magnification = (decimal)element.Attribute(ns + "Magnification");
            FilterID = (int)element.Attribute(ns + "FilterID");
            Acquisition = (string)element.Attribute(ns + "Acquisition");
            Use = (bool)element.Attribute(ns + "Use");
            // Reading Value on a missing UpdateTime attribute throws NullReferenceException, and
            // text that does not match the pattern throws FormatException.
            UpdateTime = DateTimeOffset.ParseExact(element.Attribute(ns + "UpdateTime").Value,
                "yyyy-MM-dd HH:mm:ss.fffffffzzz", new CultureInfo("es-ES"));
            // use was set by the Use assignment above, so this tests the flag just loaded, not the
            // earlier one.
            if (use)
            {
                // The loaded matrix is 3 x 3 with a bottom row of 0, 0, 1, the same shape the
                // constructor creates; A to F read only the first two rows.
                double[,] p = new double[3, 3];
                p[0, 0] = (double)(double)element.Attribute(ns + "A");
                p[0, 1] = (double)(double)element.Attribute(ns + "B");
                p[0, 2] = (double)(double)element.Attribute(ns + "C");
                p[1, 0] = (double)(double)element.Attribute(ns + "D");
                p[1, 1] = (double)(double)element.Attribute(ns + "E");
                p[1, 2] = (double)(double)element.Attribute(ns + "F");
                p[2, 2] = 1;
                Parameter = p;
            }
        }

        public object Clone()
        {
            // Value fields and string references are assigned as they are; the constructor first
            // gives r an identity matrix, which r keeps if this.parameter is null.
            AffineParameter r = new AffineParameter()
            {
                MethodID = this.methodID,
                Method = this.method,
                ObjectiveID = this.objectiveID,
                Objective = this.objective,
                Magnification = this.magnification,
                FilterID = this.filterID,
                Acquisition = this.acquisition,
                Use = this.use,
                UpdateTime = this.updateTime
            };
            if (this.parameter != null)
            {
                // Array.Clone on a double[,] copies every element, so the copy's coefficients can
                // change without affecting this object.
                r.Parameter = (double[,])this.parameter.Clone();
            }
            return r;
        }
    }
}
