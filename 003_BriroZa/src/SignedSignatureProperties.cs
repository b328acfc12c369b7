/*
 * Represents the XAdES SignedSignatureProperties element with an optional signing time, signing
 * certificate and signer role. The constructors can create the signing time and set the
 * certificate. The AddClaimedRole and AddCertifiedRole overloads create the SignerRole on first
 * use and then pass the role to it, so all roles collect in one SignerRole. GetXML writes the
 * children in the order SigningTime, SigningCertificate, SignerRole, skipping nulls, and Parse
 * reads the same three from xades children.
 */
using System.Text;
using System.Xml;

namespace BriroZa
{
    /*****************************************************
     * Signed Signature Properties
     * ***************************/
    #region XADESSIGNEDSIGNATUREPROPERTIES
    /// <summary>
    /// Właściwości akualnej sygnatury
    /// </summary>
    public class SignedSignatureProperties : XObject
    {
        private const string Keyword = "SignedSignatureProperties";

        public SigningTime sigTime;
        public SigningCertificate sigCert;
        public SignerRole sigRole;

        public SignedSignatureProperties()
        {

        }
        /// <summary>
        /// Leaves sigTime null, so no SigningTime element is written unless one is parsed later.
        /// </summary>
        public SignedSignatureProperties(SigningCertificate scer)
        {
            SetSigningCertificate(scer);
        }

        public SignedSignatureProperties(bool bSigTime, SigningCertificate scer)
        {
            // A new SigningTime is created only when bSigTime is true. False gives the same result
            // as the one-argument constructor.
            if (bSigTime)
            {
                this.sigTime = new SigningTime();
            }
            SetSigningCertificate(scer);
        }

        public void SetSigningCertificate(SigningCertificate scer)
        {
            sigCert = scer;
        }

        public string GetXML()
        {
            return GetXML(false);
        }

        /// <summary>
        /// All four role methods create the SignerRole on first use, so the first call of any of
        /// them creates it and later calls add to the same instance. Until one is called, sigRole
        /// stays null and no SignerRole element is written.
        /// </summary>
        public void AddClaimedRole(ClaimedRole role)
        {
            if (sigRole == null)
            {
                sigRole = new SignerRole();
            }
            sigRole.AddClaimedRole(role);
        }

        public void AddClaimedRole(string role)
        {
            if (sigRole == null)
            {
                sigRole = new SignerRole();
            }
            sigRole.AddClaimedRole(role);
        }

        public void AddCertifiedRole(CertifiedRole role)
        {
            if (sigRole == null)
            {
                sigRole = new SignerRole();
            }
            sigRole.AddCertifiedRole(role);
        }

        public void AddCertifiedRole(string role)
        {
            if (sigRole == null)
            {
                sigRole = new SignerRole();
            }
            sigRole.AddCertifiedRole(role);
        }


        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML(bool bIncludeNS)
        {
            StringBuilder sb = new StringBuilder();
            string NSxades = Utils.GetXMLForStringAttribute("xmlns:" + this.XAdES_Prefix, NS_Xades132);
            string NSds = Utils.GetXMLForStringAttribute("xmlns:" + this.Prefix, NS_XmlDSig);
            // With bIncludeNS both the signature and XAdES prefixes are declared on this element,
            // in that order. Otherwise neither is, and both must be declared by an enclosing
            // element. The two declarations are built on every call, even when unused.
            if (!bIncludeNS)
            {
                sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedSignatureProperties.Keyword, true));
            }
            else
            {
                sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, 
                            SignedSignatureProperties.Keyword, true, NSds + " " + NSxades));
            }
            if (sigTime != null)
            {
                sb.Append(sigTime.GetXML());
            }
            if (sigCert != null)
            {
                sb.Append(sigCert.GetXML());
            }

            if (sigRole != null)
            {
                sb.Append(sigRole.GetXML());
            }
            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedSignatureProperties.Keyword, false));

            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signedSignaturePropertiesNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signedSignaturePropertiesNode, XmlNamespaceManager xMLNs)
        {
            // All three parts are cleared first; a null node returns true with nothing set.
            sigCert = null;
            sigTime = null;
            sigRole = null;
            if (signedSignaturePropertiesNode != null)
            {
                // Each child is looked up under the xades prefix, which the namespace manager must
                // map. A missing child stays null, and one that fails to parse raises
                // NGCException.
                XmlNode time = signedSignaturePropertiesNode.SelectSingleNode(@"./xades:SigningTime", xMLNs);
                if (time != null)
                {
                    sigTime = new SigningTime();
                    if (!sigTime.Parse(time, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SigningTime).");
                    }
                }

                XmlNode cert = signedSignaturePropertiesNode.SelectSingleNode(@"./xades:SigningCertificate", xMLNs);
                if (cert != null)
                {
                    sigCert = new SigningCertificate();
                    if (!sigCert.Parse(cert, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SigningCertificate).");
                    }
                }

                XmlNode roleNode = signedSignaturePropertiesNode.SelectSingleNode(@"./xades:SignerRole", xMLNs);
                if (roleNode != null)
                {
                    this.sigRole = new SignerRole();
                    if (!sigRole.Parse(roleNode, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignerRole).");
                    }
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNEDSIGNATUREPROPERTIES
}
