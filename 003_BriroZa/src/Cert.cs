/*
 * Models a XAdES Cert element as two optional children: a certificate digest and an issuer-serial.
 * GetXML writes the digest and then the issuer-serial between the element's opening and closing
 * keyword calls, and it skips either one if it is null. Parse rebuilds both from the node's XAdES
 * children through their own Parse methods. The two setters only replace references and do no
 * checking.
 */
namespace BriroZa
{
    using System.Text;
    using System.Xml;

    public class Cert : XObject
    {
        private const string Keyword = "Cert";
        public CertDigest cDig;
        public IssuerSerial isSer;

        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "Cert", true));
            if (this.cDig != null)
            {
                builder.Append(this.cDig.GetXML());
            }
            if (this.isSer != null)
            {
                builder.Append(this.isSer.GetXML());
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "Cert", false));
            return builder.ToString();
        }

        /// <summary>
        /// Both fields are cleared before reading, so a null node or a missing child leaves them
        /// null. A child that fails to parse raises NGCException instead of making this method
        /// return false.
        /// </summary>
        public bool Parse(XmlNode CertNode, XmlNamespaceManager xMLNs)
        {
            this.cDig = null;
            this.isSer = null;
            if (CertNode != null)
            {
                XmlNode node = CertNode.SelectSingleNode("./xades:CertDigest", xMLNs);
                if (node != null)
                {
                    this.cDig = new CertDigest();
                    if (!this.cDig.Parse(node, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CertDigest).");
                    }
                }
                XmlNode node2 = CertNode.SelectSingleNode("./xades:IssuerSerial", xMLNs);
                if (node2 != null)
                {
                    this.isSer = new IssuerSerial();
                    if (!this.isSer.Parse(node2, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole IssuerSerial).");
                    }
                }
            }
            return true;
        }

        public void SetCertDigest(CertDigest dg)
        {
            this.cDig = dg;
        }

        public void SetIssuerSerial(IssuerSerial iser)
        {
            this.isSer = iser;
        }
    }
}
