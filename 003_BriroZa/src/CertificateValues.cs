/*
 * Keeps an ordered list of encapsulated X.509 certificates under a XAdES CertificateValues
 * element. The list is created by the first add or by Parse. GetXML writes the certificates in
 * list order, so insertion order becomes document order. The namespace-declaring form of GetXML
 * adds the XAdES 1.3.2 prefix declaration to the opening element.
 */
namespace BriroZa
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    public class CertificateValues : XObject
    {
        private const string Keyword = "CertificateValues";
        /// <summary>
        /// Stays null until the first add or a Parse of a non-null node. GetXML treats null like an
        /// empty list and still writes the enclosing element.
        /// </summary>
        public List<EncapsulatedX509Certificate> lstCertificateValues;

        /// <summary>
        /// Entries must be non-null, because GetXML calls GetXML on each one.
        /// </summary>
        public void AddEncapsulatedX509Certificate(EncapsulatedX509Certificate enc)
        {
            if (this.lstCertificateValues == null)
            {
                this.lstCertificateValues = new List<EncapsulatedX509Certificate>();
            }
            this.lstCertificateValues.Add(enc);
        }

        public string GetXML()
        {
            return this.GetXML(false);
        }

        public string GetXML(bool bIncludeNS)
        {
            StringBuilder builder = new StringBuilder();
            if (!bIncludeNS)
            {
                builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertificateValues", true));
            }
            else
            {
                builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertificateValues", true, Utils.GetXMLForStringAttribute("xmlns:" + XAdES_Prefix, XObject.NS_Xades132)));
            }
            if (this.lstCertificateValues != null)
            {
                foreach (EncapsulatedX509Certificate certificate in this.lstCertificateValues)
                {
                    builder.Append(certificate.GetXML());
                }
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertificateValues", false));
            return builder.ToString();
        }

        /// <summary>
        /// Any earlier list is dropped. For a non-null node, every XAdES
        /// EncapsulatedX509Certificate child is parsed in document order. The first child that
        /// fails stops the parse with NGCException and leaves the partly filled list in place.
        /// </summary>
        public bool Parse(XmlNode CertificateValuesNode, XmlNamespaceManager xMLNs)
        {
            this.lstCertificateValues = null;
            if (CertificateValuesNode != null)
            {
                XmlNodeList list = CertificateValuesNode.SelectNodes("./xades:EncapsulatedX509Certificate", xMLNs);
                if (list != null)
                {
                    this.lstCertificateValues = new List<EncapsulatedX509Certificate>();
                    foreach (XmlNode node in list)
                    {
                        EncapsulatedX509Certificate item = new EncapsulatedX509Certificate();
                        if (!item.Parse(node, xMLNs))
                        {
                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole EncapsulatedX509Certificate).");
                        }
                        this.lstCertificateValues.Add(item);
                    }
                }
            }
            return true;
        }
    }
}
