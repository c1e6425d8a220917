/*
 * Builds a Modulo XML element by writing its markup as text and parsing it, so callers receive an
 * XmlElement. The Namespace and Type values pass through SecurityElement.Escape, so quotes,
 * ampersands and angle brackets cannot break the attribute markup.
 */
namespace OME {
    using System.Xml.Serialization;
    using System;
    using System.Xml;

    public class Modulo {

        [XmlAttribute(AttributeName = "namespace", DataType = "anyURI")]
        public string Namespace { get; set; }
        public ModuloAlongT ModuloAlongT { get; set; }

        public XmlElement ToXmlNode() {
            var container = new System.Text.StringBuilder();
            container.Append($"<Modulo namespace=\"{ System.Security.SecurityElement.Escape(Namespace) }\">");
            // Without ModuloAlongT, the result is a Modulo element holding only its namespace
            // attribute.
            if (this.ModuloAlongT != null) {
                container.Append("  " + this.ModuloAlongT.ToString());
            }
            container.Append("</Modulo>");
            string v = container.ToString();
            XmlDocument doc = new XmlDocument();
            // LoadXml throws if the assembled text is not well-formed XML.
            doc.LoadXml(v);
            return doc.DocumentElement;
        }
    }

    public class ModuloAlongT {
        public string Type { get; set; }
        public int Start { get; set; }
        public int Step { get; set; }
        public int End { get; set; }
        public override string ToString() {
            return $"<ModuloAlongT Type=\"{System.Security.SecurityElement.Escape(Type)}\" Start=\"{Start}\" Step=\"{Step}\" End=\"{End}\" />";
        }
    }

}
