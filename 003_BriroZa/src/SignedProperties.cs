/*
 * Represents the XAdES SignedProperties element, which groups SignedSignatureProperties and
 * SignedDataObjectProperties under an Id. GetXML writes them in that order, skipping nulls, each
 * through its own parameterless GetXML. Parse reads both back from xades children after clearing
 * the fields.
 */
using System.Text;
using System.Xml;

namespace BriroZa
{
    #region XADESSIGNEDPROPERTIES
    /// <summary>
    /// Zestaw właściwości dot istniejącego podpisu
    /// </summary>
    public class SignedProperties : XObject
    {
        private const string Keyword = "SignedProperties";

        public SignedSignatureProperties sigProp;
        public SignedDataObjectProperties sigObj;
        /// <summary>
        /// Private, and set only through the three-argument constructor or Parse. The parameterless
        /// constructor leaves it null, yet GetXML still passes it to the attribute builder.
        /// </summary>
        private string Id;

        public SignedProperties()
        {

        }

        public SignedProperties(string id, SignedSignatureProperties sig, SignedDataObjectProperties dobj)
        {
            Id = id;
            sigProp = sig;
            sigObj = dobj;
        }

        public string GetXML()
        {
            return GetXML(false);
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML(bool bDSNS)
        {
            StringBuilder sb = new StringBuilder();
            string sId = Utils.GetXMLForStringAttribute("Id", Id);
            // With bDSNS a declaration of the signature prefix is added after the Id, using the
            // literal signature namespace URI rather than NS_XmlDSig. The XAdES prefix is not
            // declared here, so it must come from an enclosing element.
            if (bDSNS)
            {
                sId = sId + " xmlns:" + Prefix + "=\"http://www.w3.org/2000/09/xmldsig#\"";
            }

            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedProperties.Keyword, true, sId));
            if (sigProp != null)
            {
                sb.Append(sigProp.GetXML());
            }
            if (sigObj != null)
            {
                sb.Append(sigObj.GetXML());
            }
            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedProperties.Keyword, false));

            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signedPropertiesNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signedPropertiesNode, XmlNamespaceManager xMLNs)
        {
            // Fields are cleared first. A null node returns true with all three null, a missing
            // child stays null, and a child that fails to parse raises NGCException.
            Id = null;
            sigProp = null;
            sigObj = null;

            if (signedPropertiesNode != null)
            {
                foreach (XmlAttribute att in signedPropertiesNode.Attributes)
                {
                    if (att.Name == "Id")
                    {
                        Id = att.Value;
                    }
                }

                XmlNode prop = signedPropertiesNode.SelectSingleNode(@"./xades:SignedSignatureProperties", xMLNs);
                if (prop != null)
                {
                    sigProp = new SignedSignatureProperties();
                    if (!sigProp.Parse(prop, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignedSignatureProperties).");
                    }
                }

                XmlNode obj = signedPropertiesNode.SelectSingleNode(@"./xades:SignedDataObjectProperties", xMLNs);
                if (obj != null)
                {
                    sigObj = new SignedDataObjectProperties();
                    if (!sigObj.Parse(obj, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignedDataObjectProperties).");
                    }
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNEDPROPERTIES
}
