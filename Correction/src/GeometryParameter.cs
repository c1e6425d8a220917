/*
 * Keeps a geometry correction mode plus a list of affine correction entries, and writes them to
 * and reads them from XML. Each entry is found either by method, objective and filter IDs, or by
 * method, objective name and acquisition name. Lookups take the first matching entry in list
 * order. Public getters return what Clone produces rather than the stored entry, while update
 * methods edit the stored entry in place or append a new one. Console text is parsed into six
 * coefficients and sent down the same update path, which builds a 3×3 matrix. Save, GetElement and
 * Load share one writer and one reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Globalization;

namespace Correction
{
    public class GeometryParameter
    {
        /// <summary>
        /// These element names are used both when writing and when reading. Changing one of them
        /// stops existing files from loading.
        /// </summary>
        public static readonly string Schema_Name = "GeometryParameter";
        public static readonly string AffineParameterList_Schema_Name = "AffineParameterList";
        public static readonly string File_Name = "geometry_parameter.xml";

        /// <summary>
        /// XmlIgnore only affects XmlSerializer, and this class writes its XML by hand and never
        /// stores the flag. Within this class only SetTestValue sets it; Load does not.
        /// </summary>
        [XmlIgnore]
        public bool isRead = false;
        public bool IsRead { get { return isRead; } set { isRead = value; } }

        /// <summary>
        /// Written as the enum's name and parsed back with Enum.Parse on load.
        /// </summary>
        GeometryCorrectionModeEnum mode = GeometryCorrectionModeEnum.Affine;
        public GeometryCorrectionModeEnum Mode { get { return mode; } set { mode = value; } }

        /// <summary>
        /// Saved as an attribute of the list element, and replaced on load only when that element
        /// exists.
        /// </summary>
        string affineVersion = AffineTransAnalyzer.Version;
        /// <summary>アフィン変換のバージョン</summary>
        public string AffineVersion { get { return affineVersion; } set { affineVersion = value; } }

        List<AffineParameter> affineParameterList = new List<AffineParameter>();
        public List<AffineParameter> AffineParameterList { get { return affineParameterList; } set { affineParameterList = value; } }

        /// <summary>
        /// アフィン変換のパラメータを取得
        /// </summary>
        public AffineParameter GetAffineParameter(int methodID, int objectiveID, int filterID)
        {
            // Returns null for a null or empty list or when nothing matches. Otherwise it returns
            // the result of Clone, not the list's own entry.
            if (affineParameterList == null || affineParameterList.Count == 0) 
                return null;
            AffineParameter par = GetAffineParameter_Main(methodID, objectiveID, filterID);
            if (par != null) par = (AffineParameter)par.Clone();
            return par;
        }

        /// <summary>
        /// コンソールの出力を解析し、アフィン変換のパラメータを更新
        /// </summary>
        public bool UpdateAffineParameterFromConsole(int methodID, string method, int objectiveID, string objective, decimal magnification, int filterID, string acquisition, bool use, string consoleOutput)
        {
            // When use is false, no text is parsed. The update goes ahead with no coefficients, so
            // the stored matrix becomes null.
            if (!use) 
                return UpdateAffineParameter(methodID, method, objectiveID, objective, magnification, filterID, acquisition, use);

            if (consoleOutput == null) 
                return false;
            // Splitting on both ',' and ':' lets text before a colon precede the numbers, and only
            // the last six pieces are used. Example: "Result: 1,0,0.5,0,1,-2" gives seven pieces
            // and length = 1. Pieces 1 to 6 become 1, 0, 0.5, 0, 1 and -2; NumberStyles.Float
            // accepts the leading space.
            string[] split = consoleOutput.Split(new char[] { ',', ':' });
            // At least seven pieces are required, so text made of six numbers alone returns false.
            if (split.Length < 7) 
                return false;
            int length = split.Length - 6;
            double[] par = new double[6];
            // Any piece that fails to parse returns false before the list is changed.
            for (int i = 0; i < 6; i++)
            {
                double val;
                // Parses with the invariant culture, so '.' is always the decimal mark whatever
                // the machine's culture.
                if (double.TryParse(split[length + i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                {
                    par[i] = val;
                }
                else return false;

            }
            return UpdateAffineParameter(methodID, method, objectiveID, objective, magnification, filterID, acquisition, use, par);
        }
        /// <summary>
        ///  アフィン変換のパラメータを更新
        /// </summary>
        public bool UpdateAffineParameter(int methodID, string method, int objectiveID, string objective, decimal magnification, int filterID, string acquisition, bool use, params double[] parameter)
        {
            // Finds the entry by its IDs. A null target makes the full overload append a new
            // entry.
            AffineParameter target = GetAffineParameter_Main(methodID, objectiveID, filterID);
            return UpdateAffineParameter(methodID, method, objectiveID, objective, magnification, filterID, acquisition, use, target, parameter);
        }

        /// <summary>
        ///  アフィン変換のパラメータを削除
        /// </summary>
        public bool RemoveAffineParameter(int methodID, int objectiveID, int filterID)
        {
            AffineParameter target = GetAffineParameter_Main(methodID, objectiveID, filterID);
            // A missing entry counts as success, so removing an absent key returns true.
            if (target == null) 
                return true;
            return affineParameterList.Remove(target);
        }

        private AffineParameter GetAffineParameter_Main(int methodID, int objectiveID, int filterID)
        {
            if(affineParameterList == null || affineParameterList.Count == 0) 
                return null;
            // Only the first match in list order is returned. If keys are duplicated, later
            // entries are never read, updated or removed through these methods.
            var list = from param in affineParameterList where param.MethodID == methodID && param.ObjectiveID == objectiveID && param.FilterID == filterID select param;
            var plist = list.ToList();
            if (plist.Count != 0)  
                return plist[0];
            return null;
        }

        /// <summary>
        /// アフィン変換のパラメータを取得(名称ベース)
        /// </summary>
        public AffineParameter GetAffineParameter(int methodID, string objectiveName, string filterName)
        {
            if (AffineParameterList == null || AffineParameterList.Count == 0) 
                return null;
            AffineParameter par = GetAffineParameter_Main(methodID, objectiveName, filterName);
            if (par != null) par = (AffineParameter)par.Clone();
            return par;
        }

        /// <summary>
        ///  アフィン変換のパラメータを更新(名称ベース)
        /// </summary>
        public bool UpdateAffineParameterFromName(int methodID, string method, int objectiveID, string objective, decimal magnification, int filterID, string acquisition, bool use, params double[] parameter)
        {
            // Matches on objective and acquisition names. When an entry matches, the full overload
            // keeps that entry's existing ObjectiveID and FilterID rather than the arguments.
            AffineParameter target = GetAffineParameter_Main(methodID, objective, acquisition);
            return UpdateAffineParameter(methodID, method, objectiveID, objective, magnification, filterID, acquisition, use, target, parameter);
        }

        /// <summary>
        ///  アフィン変換のパラメータを削除(名称ベース)
        /// </summary>
        public bool RemoveAffineParameter(int methodID, string objectiveName, string filterName)
        {
            AffineParameter target = GetAffineParameter_Main(methodID, objectiveName, filterName);
            if (target == null) 
                return true;
            return affineParameterList.Remove(target);
        }

        private AffineParameter GetAffineParameter_Main(int methodID, string objectiveName, string filterName)
        {
            // String == is ordinal and case-sensitive, so names must match exactly.
            var list = from param in AffineParameterList where param.MethodID == methodID && param.Objective == objectiveName && param.Acquisition == filterName select param;
            var plist = list.ToList();
            if (plist.Count != 0)
                return plist[0];
            return null;
        }

        public bool UpdateAffineParameter(int methodID, string method, int objectiveID, string objective, decimal magnification, int filterID, string acquisition, bool use, AffineParameter target, params double[] parameter)
        {
            // With use false, par stays null, so an updated entry loses any earlier matrix.
            double[,] par = null;
            if (use)
            {
                // Exactly six values are required, laid out row-major as [[A,B,C],[D,E,F],[0,0,1]].
                if (parameter == null || parameter.Length != 6) 
                    return false;
                // Example: parameters 1,0,5,0,1,-3 give the rows [1,0,5], [0,1,-3] and [0,0,1].
                par = new double[3, 3] {
                { parameter[0], parameter[1], parameter[2] },
                { parameter[3], parameter[4], parameter[5] },
                { 0, 0, 1 } };
            }
            // An existing entry keeps its MethodID, ObjectiveID and FilterID; a new entry takes
            // all key fields from the arguments. Both are stamped with the current local time and
            // offset.
            if (target != null)
            {
                target.Method = method;
                target.Objective = objective;
                target.Magnification = magnification;
                target.Acquisition = acquisition;
                target.Use = use;
                target.Parameter = par;
                target.UpdateTime = DateTimeOffset.Now;
            }
            else
            {
                AffineParameterList.Add(new AffineParameter
                {
                    MethodID = methodID,
                    Method = method,
                    ObjectiveID = objectiveID,
                    Objective = objective,
                    Magnification = magnification,
                    FilterID = filterID,
                    Acquisition = acquisition,
                    Use = use,
                    Parameter = par,
                    UpdateTime = DateTimeOffset.Now
                });
            }
            // Every path past the six-value check returns true.
            return true;
        }

        public GeometryParameter() { }

        /// <summary>
        /// ファイルから読み込む
        /// </summary>
        public GeometryParameter(string path)
        {
            // If the file is missing, Load returns early and the defaults stay in place.
            Load(path);
        }

        public void Load(string path)
        {
            // ファイルがない場合は、終了
            if (!File.Exists(path)) 
                return;

            // Children are looked up in the root's own namespace, so a file written under a
            // different namespace still reads back as long as the local names match.
            // XDocument.Load throws on malformed XML.
            XDocument doc = XDocument.Load(path);
            XNamespace ns = doc.Root.Name.Namespace;
            SetValuesFromXElement(doc.Root, ns);
        }
        public void Save(string path)
        {
            XNamespace ns = CorrectionSchemaBase.Default_Namespace;
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + Schema_Name)
                );
            XElement root = doc.Root;

            // Declares the default namespace under its prefix on the root, so the namespaced
            // attributes and children are written with that prefix.
            root.SetAttributeValue(XNamespace.Xmlns + CorrectionSchemaBase.Default_Namespace_Prefix, CorrectionSchemaBase.Default_Namespace);
            SetValuesToXElement(root, ns);

            var dirPath = Path.GetDirectoryName(path);
            // GetDirectoryName returns empty for a bare file name, and Directory.Exists("") is
            // false, so an empty path is skipped before CreateDirectory.
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
            // Writes the root element to path, replacing any existing file.
            root.Save(path);
        }

        /// <summary>
        /// Builds the same content as Save for embedding in a larger document. No namespace
        /// declaration is added here, so the caller's document decides how ns is written.
        /// </summary>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);
            SetValuesToXElement(element, ns);
            return element;
        }

        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // Attributes are created in the ns namespace, and SetValuesFromXElement looks them up
            // the same way. Reading therefore needs the same namespace that was used for writing.
            element.SetAttributeValue(ns + "Mode", Mode);

            // The list element is always written, even for a null list, but the version attribute
            // and the children are written only when a list exists. The attribute name "Verstion"
            // is also used on read, so both uses must change together.
            XElement affineList = new XElement(ns + AffineParameterList_Schema_Name);
            if (affineParameterList != null)
            {
                affineList.SetAttributeValue(ns + "Verstion", AffineVersion);
                for (int i = 0; i < affineParameterList.Count; i++)
                {
                    affineList.Add(affineParameterList[i].GetElement(ns));
                }
            }
            element.Add(affineList);
        }
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // If the Mode attribute is missing, Attribute returns null and reading Value throws.
            // An unknown name makes Enum.Parse throw.
            this.Mode = (GeometryCorrectionModeEnum)Enum.Parse(typeof(GeometryCorrectionModeEnum), element.Attribute(ns + "Mode").Value);

            XElement affineList = element.Element(ns + AffineParameterList_Schema_Name);
            // The list is replaced, not merged, so entries held before the load are dropped. With
            // no list element the list stays empty and AffineVersion keeps its previous value.
            this.affineParameterList = new List<AffineParameter>();
            
            if (affineList != null)
            {
                // A missing attribute casts to null.
                this.AffineVersion = (string)affineList.Attribute(ns + "Verstion");
                AffineParameter parameter; 

                // Every child element is read as an entry, whatever its name.
                foreach (XElement childElement in affineList.Elements())
                {
                    parameter = new AffineParameter();
                    parameter.SetValuesFromXElement(childElement, ns);
                    this.affineParameterList.Add(parameter);
                }
            }
        }

        /// <summary>
        /// 社内評価用のパラメータをセットする
        /// </summary>
        public void SetTestValue()
        {
            // Replaces all entries with a fixed set of four entries for each objective name. The
            // entries are keyed by names only, since ObjectiveID and FilterID keep their defaults,
            // so they are reached through the name-based methods. Entries with Use false carry no
            // coefficients.
            this.isRead = true;
            this.affineParameterList.Clear();
            
            // HRMAXフィルタのアフィン変換情報
            //10x
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "10x", Acquisition = "BP445/45", Use = true, A = 0.997632668711235, B = -0.00101158492504318, C = 2.92216648903334, D = 0.000618200580602268, E = 0.996383318063765, F = 2.69561368735683, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "10x", Acquisition = "BP525/50", Use = false, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 2, Objective = "10x", Acquisition = "BP620/70", Use = true, A = 1.00021456397098, B = 6.39234233598674E-05, C = -0.477652520862535, D = 6.86963806526487E-05, E = 1.00023043529783, F = -0.36701356880362, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 3, Objective = "10x", Acquisition = "BP675/30", Use = true, A = 0.999364304827041, B = 4.73067669457586E-05, C = 0.822286890879881, D = -4.0792996058225E-05, E = 1.00020954036196, F = -4.19811905078013, UpdateTime = DateTimeOffset.Now });
            //20x
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "20x", Acquisition = "BP445/45", Use = true, A = 0.999819519255435, B = -0.00091954506463716, C = -0.532853201740935, D = 0.000753042280455541, E = 0.99805335065538, F = 0.456040986551362, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "20x", Acquisition = "BP525/50", Use = false, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 2, Objective = "20x", Acquisition = "BP620/70", Use = true, A = 1.00001229963317, B = 4.97695708424788E-05, C = 0.0415093948381108, D = 2.16372184685187E-05, E = 0.999986577769662, F = 0.0760175810113341, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 3, Objective = "20x", Acquisition = "BP675/30", Use = true, A = 0.999119130161256, B = 2.14244056664192E-05, C = 1.53586035193496, D = -4.41108631406234E-05, E = 0.999936873846428, F = -3.75567477209566, UpdateTime = DateTimeOffset.Now });
            //40x
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "40x", Acquisition = "BP445/45", Use = true, A = 0.99894160189387, B = -0.000867297858497925, C = 0.913841665160985, D = 0.00115983718926721, E = 0.997732938737477, F = 0.513589124192814, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "40x", Acquisition = "BP525/50", Use = false, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 2, Objective = "40x", Acquisition = "BP620/70", Use = true, A = 1.00044300647188, B = -0.000153216504643087, C = -0.973481315867538, D = -1.54069214181374E-05, E = 1.00087951081858, F = -1.08150890038234, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 3, Objective = "40x", Acquisition = "BP675/30", Use = true, A = 1.0012660727169, B = -0.00024040199216725, C = -1.23224512004907, D = -0.00013207875034327, E = 1.00247402422365, F = -6.98697188731231, UpdateTime = DateTimeOffset.Now });
            //40x W
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "40x W", Acquisition = "BP445/45", Use = true, A = 0.997578668702397, B = -0.0012494202516971, C = 3.58004030700753, D = 0.000358263820002265, E = 0.995984314210405, F = 3.88820277805955, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "40x W", Acquisition = "BP525/50", Use = false, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 2, Objective = "40x W", Acquisition = "BP620/70", Use = true, A = 1.00129623312942, B = 0.000183366381123729, C = -2.62596329251246, D = 0.000112168277409799, E = 1.0016525451109, F = -2.60818564223557, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 3, Objective = "40x W", Acquisition = "BP675/30", Use = true, A = 1.00078961089279, B = 0.000387531917185252, C = -2.20540665122499, D = -0.000231812817099647, E = 1.00136380512509, F = -5.66362014413981, UpdateTime = DateTimeOffset.Now });
            //60x W
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "60x W", Acquisition = "BP445/45", Use = true, A = 1.00056900235565, B = -0.00122796840786944, C = -2.38084202228901, D = 0.00034828313740005, E = 0.999401923856276, F = 0.7693457553342, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 1, Objective = "60x W", Acquisition = "BP525/50", Use = false, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 2, Objective = "60x W", Acquisition = "BP620/70", Use = true, A = 0.99975775787566, B = -0.000277234459394717, C = 1.41671905666521, D = 2.40849404624759E-05, E = 0.999639547109942, F = -0.433320376923976, UpdateTime = DateTimeOffset.Now });
            AffineParameterList.Add(new AffineParameter { MethodID = 3, Objective = "60x W", Acquisition = "BP675/30", Use = true, A = 1.00009938650073, B = 0.000111825604909269, C = 0.238892835051696, D = -0.0006065850137978, E = 1.00068589772418, F = -4.36943911750868, UpdateTime = DateTimeOffset.Now });
        }
    }
}
