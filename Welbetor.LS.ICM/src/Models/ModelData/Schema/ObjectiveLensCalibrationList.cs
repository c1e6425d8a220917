/*
 * Keeps a magnification correction coefficient for each objective lens, keyed by lens ID and name,
 * in a list that loads from and saves to an XML file along with a structure version and file
 * information. GetMagnificationRatio returns a copy of the matching entry, or a 1.0 entry when
 * none matches. UpdateMagnificationRatio changes the matching entry's coefficient or appends a new
 * entry. Entry equality uses only ID and Name, which lets Contains and IndexOf find an entry
 * regardless of its coefficient.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.IO;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class LensMagnificationCoefficient : IEquatable<LensMagnificationCoefficient>, ICloneable
    {
        #region "XML Element Name"
        public const string Element_Name = "LensMagnificationCoefficient";
        #endregion

        #region "Fields"
        private string id;
        private string name;
        private decimal coefficient;
        #endregion

        #region "Properties"
        /// <summary>
        /// レンズID
        /// ディレクトリ名などで使用しているIDです.
        /// DBやプレート情報で使うことはありません.
        /// </summary>
        public string ID
        {
            get { return this.id; }
            set { id = value; }
        }

        /// <summary>
        /// 対物レンズ名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { name = value; }
        }

        /// <summary>
        /// 倍率補正
        /// </summary>
        public decimal Coefficient
        {
            get { return this.coefficient; }
            set { coefficient = value; }
        }
        #endregion

        #region "Get XML Element From Instance"
        public static LensMagnificationCoefficient GetInstance( XElement element )
        {
            LensMagnificationCoefficient instance = new LensMagnificationCoefficient( );
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        public XElement GetElement( )
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + Element_Name );
            element.SetAttributeValue( ns + "ID", ID );
            element.SetAttributeValue( ns + "Name", Name );
            element.SetAttributeValue( ns + "Coefficient", Coefficient );

            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            ID = ( string )element.Attribute( ns + "ID" );
            Name = ( string )element.Attribute( ns + "Name" );
            Coefficient = ( decimal )element.Attribute( ns + "Coefficient" );
        }
        #endregion

        /// <summary>
        /// Combines the ID and name hashes to match Equals; both must be non-null, and reading an
        /// entry with no ID or Name attribute leaves them null.
        /// </summary>
        public override int GetHashCode( )
        {
            return id.GetHashCode( ) ^ name.GetHashCode( );
        }

        public override bool Equals( object obj )
        {
            // A null or other-typed object fails the type test and returns false before the typed
            // overload runs.
            return obj is LensMagnificationCoefficient && Equals( obj as LensMagnificationCoefficient );
        }

        /// <summary>
        /// Compares ID and Name with ordinal, case-sensitive string equality and ignores
        /// Coefficient; other must not be null.
        /// </summary>
        public bool Equals( LensMagnificationCoefficient other )
        {
            return ( this.id == other.id ) && ( this.name == other.name );
        }

        /// <summary>
        /// A shallow copy is enough here because the fields are strings and a decimal; setting
        /// Coefficient on the copy does not touch the list entry.
        /// </summary>
        public object Clone( )
        {
            return this.MemberwiseClone( );
        }

        /// <summary>
        /// Template entry with the neutral coefficient 1.0.
        /// </summary>
        public static LensMagnificationCoefficient GenDefault()
        {
            return new LensMagnificationCoefficient()
            {
                ID = "Template",
                Name = "DefaultCoefficient",
                Coefficient = 1.0M,
            };
        }
    }

    [Serializable]
    public class ObjectiveLensCalibrationList : List<LensMagnificationCoefficient>
    {
        #region "XML Element Name"

        private const string Struct_Version = "1.0";
        private const string Current_Version = "1.0";

        public const string Element_Name = "ObjectiveLensCalibrationList";
        public const string File_Name = "ObjectiveLensCalibrationList.xml";

        #endregion

        #region "Fields"
        private string structVersion;
        private FileInformation fileInformation;
        #endregion

        /// <summary>
        /// Only StructVersion is set here; FileInformation stays null until GenDefault or
        /// SetValuesFromXElement assigns it, and both Save and GetElement depend on it.
        /// </summary>
        public ObjectiveLensCalibrationList()
        {
            this.StructVersion = "1.0";
        }

        #region "Properties"
        public string StructVersion
        {
            get { return this.structVersion; }
            set { structVersion = value; }
        }
        
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { fileInformation = value; }
        }

        #endregion

        #region "Public Methods"
        /// <summary>
        /// Linear search returning the first entry that matches both ID and name. The result is
        /// always a clone, so edits to it are not stored; use UpdateMagnificationRatio for that.
        /// For example, an unknown ID "A" with name "X" yields {A, X, 1.0}, and nothing is added to
        /// the list.
        /// </summary>
        public LensMagnificationCoefficient GetMagnificationRatio(string lensID, string lensProductName)
        {
            LensMagnificationCoefficient obj = null;
            foreach( LensMagnificationCoefficient iter in this )
            {
                if( iter.ID == lensID && iter.Name == lensProductName )
                {
                    obj = iter;
                    break;
                }
            }

            if( obj == null )
            {
                obj = new LensMagnificationCoefficient()
                {
                    ID = lensID,
                    Name = lensProductName,
                    Coefficient = 1.0M,
                };
            }
            return (LensMagnificationCoefficient)obj.Clone();
        }

        /// <summary>
        /// The new object acts as a probe for Contains and IndexOf, which match on ID and Name
        /// only. An existing {A, X, 1.0} updated with ratio 1.02 becomes {A, X, 1.02} in place,
        /// while a pair not yet in the list is appended.
        /// </summary>
        public void UpdateMagnificationRatio( string lensID, string lensProductName, decimal ratio )
        {
            LensMagnificationCoefficient ratioData = new LensMagnificationCoefficient( )
            {
                ID = lensID,
                Name = lensProductName,
                Coefficient = ratio,
            };

            if( Contains( ratioData ) )
            {
                this[this.IndexOf( ratioData )].Coefficient = ratio;
                return;
            }
            Add( ratioData );
        }
        #endregion

        #region "Load/Save"
        /// <summary>
        /// 指定したパスからXMLファイルを読み込んでインスタンスを作成する
        /// </summary>
        public static ObjectiveLensCalibrationList Load(string path)
        {
            var element = ICMSchemaUtil.Load(path);
            return GetInstance(element);
        }

        /// <summary>
        /// 指定したパスにインスタンスの情報をXMLファイルとして保存する
        /// </summary>
        public void Save(string path)
        {
            // Creation stamps are set only for a new file; otherwise the CreateTime and CreateUser
            // read from the existing file are kept. The update stamps are refreshed on every save.
            if( !File.Exists( path ) )
            {
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;
            var element = GetElement();
            ICMSchemaUtil.Save( path, element, null );
        }
        #endregion

        #region "Get XML Element From Instance"
        public static ObjectiveLensCalibrationList GetInstance( XElement element )
        {
            ObjectiveLensCalibrationList instance = new ObjectiveLensCalibrationList();
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        /// <summary>
        /// Writes the version attribute, then the file information, then one child per entry in
        /// list order.
        /// </summary>
        public XElement GetElement( )
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + Element_Name );
            element.SetAttributeValue( ns + "StructVersion", StructVersion );
            element.Add( FileInformation.GetElement( "FileInformation" ) );
            for( int i = 0 ; i < Count ; i++ )
            {
                element.Add( this[ i ].GetElement( ) );
            }
            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        /// <summary>
        /// Entries are appended to the list, which is empty when reached through GetInstance. A
        /// missing StructVersion attribute gives null here, replacing the constructor's "1.0".
        /// </summary>
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            StructVersion = ( string )element.Attribute( ns + "StructVersion" );
            FileInformation = FileInformation.GetInstance( element.Element( ns + "FileInformation" ) );
            IEnumerable<XElement> elements = element.Elements(ns + LensMagnificationCoefficient.Element_Name);
            foreach( XElement item in elements )
            {
                this.Add( LensMagnificationCoefficient.GetInstance( item ) );
            }
        }
        #endregion

        #region "Default values method"
        /// <summary>
        /// Starts with no coefficient entries and stamps the creation time at the moment of the
        /// call.
        /// </summary>
        public static ObjectiveLensCalibrationList GenDefault( )
        {
            ObjectiveLensCalibrationList instance = new ObjectiveLensCalibrationList();

            instance.StructVersion = Struct_Version;
            instance.FileInformation = new FileInformation
            {
                Name = Element_Name,
                Version = Current_Version,
                CreateTime = DateTimeOffset.Now,
                CreateUser = "Welbetor",
            };

            return instance;
        }
        #endregion
    }
}
