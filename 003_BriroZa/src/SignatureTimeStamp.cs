/*
 * Represents a signature time stamp element with an optional CanonicalizationMethod and
 * EncapsulatedTimeStamp, written under the XAdES prefix. A new instance gets a random GUID as its
 * Id, and SetEncapsulatedTimeStamp passes that Id to the encapsulated time stamp. GetXML and Parse
 * work on the same two children.
 */
using System;
using System.Text;

using System.Xml;

namespace BriroZa
{
    /*******************************
     * Ds:SignatureTimeStamp
     * ********************/

    #region XADESSIGNATURETIMESTAMP
    /// <summary>
    /// Znacznik czasu dla sygnatury
    /// </summary>
    public class SignatureTimeStamp : XObject
    {
        private const string Keyword = "SignatureTimeStamp";

        /// <summary>
        /// Generated in the constructor and replaced by Parse. GetXML writes it with a "TS-" prefix
        /// unless bNoPrefix is set.
        /// </summary>
        private string Id;
       
        public CanonicalizationMethod CNMethod;
        public EncapsulatedTimeStamp EncTSP;

        public SignatureTimeStamp()
        {
            Id = Guid.NewGuid().ToString();
        }

        public void SetCanonicalizationMethod(CanonicalizationMethod met)
        {
            this.CNMethod = met;
        }

        /// <summary>
        /// A null argument clears the field without touching any Id. Otherwise the raw, unprefixed
        /// Id is handed to the time stamp.
        /// </summary>
        public void SetEncapsulatedTimeStamp(EncapsulatedTimeStamp enc)
        {
            this.EncTSP = enc;
            if (this.EncTSP != null)
            {
                this.EncTSP.SetId(this.Id);
            }
        }

        public string GetXML()
        {
            return this.GetXML(false, false);
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML(bool bIncludeNS, bool bNoPrefix)
        {
            // For a GUID g, the Id attribute is "TS-g", or just g when bNoPrefix is true. The same
            // flag is passed to EncTSP.GetXML, so both elements follow the same choice.
            StringBuilder sb = new StringBuilder();

            string prefix = "TS-";
            if (bNoPrefix)
            {
                prefix = "";
            }
            
            string sId = Utils.GetXMLForStringAttribute("Id", prefix + this.Id);
            // With bIncludeNS the element declares both the signature and XAdES prefixes, so the
            // fragment's prefixes resolve without an enclosing element that declares them.
            if (bIncludeNS)
            {
                sId = sId + " " + Utils.GetXMLForStringAttribute("xmlns:" + this.Prefix, NS_XmlDSig) + " ";
                sId = sId + Utils.GetXMLForStringAttribute("xmlns:" + this.XAdES_Prefix, NS_Xades132);
            }
            
            
            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, Keyword, true, sId));
            if (CNMethod != null)
            {
                sb.Append(CNMethod.GetXML());
            }
            if (EncTSP != null)
            {
                sb.Append(EncTSP.GetXML(bNoPrefix));
            }
            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, Keyword, false));

            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="SignatureTimeStampNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode SignatureTimeStampNode, XmlNamespaceManager xMLNs)
        {
            // Id is stored exactly as the attribute text, or stays null if there is no Id
            // attribute. GetXML later puts "TS-" in front of whatever is stored unless bNoPrefix
            // is set.
            Id = null;
            CNMethod = null;
            EncTSP = null;

            if (SignatureTimeStampNode != null)
            {
                foreach (XmlAttribute att in SignatureTimeStampNode.Attributes)
                {
                    if (att.Name == "Id")
                    {
                        Id = att.Value;
                    }
                }

                // The canonicalization child is looked up under ds and the time stamp under xades,
                // so the namespace manager must map both prefixes. A child that fails to parse
                // raises NGCException.
                XmlNode canMet = SignatureTimeStampNode.SelectSingleNode(@"./ds:CanonicalizationMethod", xMLNs);
                if (canMet != null)
                {
                    this.CNMethod = new CanonicalizationMethod();
                    if (!CNMethod.Parse(canMet, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CanonicalizationMethod).");
                    }
                }

                XmlNode sTime = SignatureTimeStampNode.SelectSingleNode(@"./xades:EncapsulatedTimeStamp", xMLNs);
                if (sTime != null)
                {
                    EncTSP = new EncapsulatedTimeStamp();
                    if (!EncTSP.Parse(sTime, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole EncapsulatedTimeStamp).");
                    }
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNATURETIMESTAMP
}
