/*
 * Pairs a digest method and a digest value under a XAdES CertDigest element. Both parts come
 * either from the two-argument constructor or from Parse. Parse looks for the XML-DSig
 * DigestMethod and DigestValue children and hands each to its own Parse. GetXML writes them back
 * with the method first and leaves out any part that is null.
 */
namespace BriroZa
{
    using System.Text;
    using System.Xml;

    public class CertDigest : XObject
    {
        private const string Keyword = "CertDigest";
        public DigestMethod Method;
        public DigestValue DValue;

        /// <summary>
        /// Stores the given references as they are. Nulls are allowed and only cause that child to
        /// be left out of GetXML.
        /// </summary>
        public CertDigest(DigestMethod met, DigestValue val)
        {
            this.Method = met;
            this.DValue = val;
        }

        public CertDigest()
        {
        }

        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertDigest", true));
            if (this.Method != null)
            {
                builder.Append(this.Method.GetXML());
            }
            if (this.DValue != null)
            {
                builder.Append(this.DValue.GetXML());
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertDigest", false));
            return builder.ToString();
        }

        /// <summary>
        /// Both fields are reset first, so parsing a node with no DigestValue leaves DValue null
        /// even if it held one before. A child that fails its own Parse raises NGCException.
        /// </summary>
        public bool Parse(XmlNode CertDigestNode, XmlNamespaceManager XMLNs)
        {
            this.Method = null;
            this.DValue = null;
            if (CertDigestNode != null)
            {
                XmlNode node = CertDigestNode.SelectSingleNode("./ds:DigestMethod", XMLNs);
                if (node != null)
                {
                    this.Method = new DigestMethod();
                    if (!this.Method.Parse(node, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole DigestMethod).");
                    }
                }
                XmlNode node2 = CertDigestNode.SelectSingleNode("./ds:DigestValue", XMLNs);
                if (node2 != null)
                {
                    this.DValue = new DigestValue();
                    if (!this.DValue.Parse(node2, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole DigestValue).");
                    }
                }
            }
            return true;
        }
    }
}
