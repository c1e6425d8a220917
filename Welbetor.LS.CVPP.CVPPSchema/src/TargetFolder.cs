/*
 * One work-list entry, made of a key, a timestamp, a status and a folder path, stored as an XML
 * element. Its attributes carry the first three and its text carries the path. Equality and
 * hashing use only the key, and only when the key is positive.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class TargetFolder : ICloneable, IEquatable<TargetFolder>
    {
        public static readonly string Schema_Name = "TargetFolder";
        public int Key
        {
            get { return key; }
            set { key = value; }
        }
        private int key;

        public DateTime DateTime
        {
            get { return dateTime; }
            set { dateTime = value; }
        }
        private DateTime dateTime;

        public StatusEnum Status
        {
            get { return status; }
            set { status = value; }
        }
        private StatusEnum status;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        private string path;

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            element.SetAttributeValue(ns + "Key", Key);
            // DateTime is written in XML round-trip form, and the DateTime conversion on read
            // restores it together with its Kind.
            element.SetAttributeValue(ns + "DateTime", DateTime);
            element.SetAttributeValue(ns + "Status", Status);
            // The path becomes the element's text. The Value setter rejects null, so Path must be
            // set before GetElement is called.
            element.Value = Path;

            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Key, DateTime and Status are required, and a missing one throws. element.Value joins
            // all descendant text, so an empty element gives a Path of "".
            Key = (int)element.Attribute(ns + "Key");
            DateTime = (DateTime)element.Attribute(ns + "DateTime");
            Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), element.Attribute(ns + "Status").Value);
            Path = element.Value;
        }

        public static TargetFolder GetDefaultValue()
        {
            return null;
        }

        /// <summary>
        /// All four members are copied. They are strings or value types, so the clone shares
        /// nothing mutable with the original.
        /// </summary>
        public object Clone()
        {
            return new TargetFolder()
            {
                Key = this.key,
                Path = this.path,
                DateTime = this.dateTime,
                Status = this.Status,
            };
        }

        public override int GetHashCode()
        {
            // Keys of 0 or below fall back to reference-based hashing, consistent with Equals
            // never matching such instances. Changing Key while the instance sits in a hashed
            // collection makes it unfindable there.
            return (Key <= 0) ? base.GetHashCode() : Key.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return ((obj is TargetFolder) && Equals(obj as TargetFolder));
        }

        public bool Equals(TargetFolder other)
        {
            // Two instances with the same positive key are equal even if Path, DateTime or Status
            // differ, for example two entries with Key 5 and different paths. An instance whose
            // key is 0 or below is never equal to any instance.
            return (other != null && key > 0 && key == other.key);
        }
    }
}
