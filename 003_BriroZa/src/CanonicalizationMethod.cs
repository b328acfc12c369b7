/*
 * Holds one canonicalization algorithm URI, which defaults to exclusive XML canonicalization, and
 * converts it to and from a self-closing XML-DSig element.
 */
namespace BriroZa
{
    using System.Xml;

    public class CanonicalizationMethod : XObject
    {
        private const string Keyword = "CanonicalizationMethod";
        public string Algorithm;

        public CanonicalizationMethod()
        {
            this.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
        }

        public CanonicalizationMethod(string alg)
        {
            this.Algorithm = alg;
        }

        public string GetXML()
        {
            return Utils.GetXMLForKeyWordSolo(Prefix, "CanonicalizationMethod", Utils.GetXMLForStringAttribute("Algorithm", this.Algorithm));
        }

        /// <summary>
        /// The node must be non-null, because its attributes are read directly. Without an
        /// Algorithm attribute the field stays null and does not return to the default.
        /// </summary>
        public bool Parse(XmlNode canonicNode, XmlNamespaceManager xMLNs)
        {
            this.Algorithm = null;
            foreach (XmlAttribute attribute in canonicNode.Attributes)
            {
                if (attribute.Name == "Algorithm")
                {
                    this.Algorithm = attribute.InnerText;
                }
            }
            return true;
        }
    }
}
