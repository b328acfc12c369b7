/*
 * Holds the signature algorithm URI written inside SignedInfo. Through the constructor it is
 * limited to ten RSA and ECDSA combinations with SHA-1 to SHA-512. GetXML writes a single
 * self-closing element with an Algorithm attribute, and Parse reads that attribute back without
 * checking it against the set.
 */
using System.Xml;

namespace BriroZa
{
    #region XADESSIGNATUREMETHOD
    /// <summary>
    /// Zawiera informację o użytym algorytmie szyfrującym oraz algorytmie funkcji skrótu
    /// </summary>
    public class SignatureMethod : XObject
    {
        private const string Keyword = "SignatureMethod";

        public const string RSA_SHA1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        public const string RSA_SHA224 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224";
        public const string RSA_SHA256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public const string RSA_SHA384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
        public const string RSA_SHA512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";

        public const string ECDSA_SHA1 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
        public const string ECDSA_SHA224 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
        public const string ECDSA_SHA256 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
        public const string ECDSA_SHA384 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
        public const string ECDSA_SHA512 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
        public string Algorithm;

        /// <summary>
        /// Defaults to RSA with SHA-1. SignedInfo.SetAlgorithm uses this constructor for the RSA
        /// and SHA1 pair.
        /// </summary>
        public SignatureMethod()
        {
            Algorithm = SignatureMethod.RSA_SHA1;
        }

        public SignatureMethod(string alg)
        {
            // Only exact matches of the listed URIs are accepted. Any other string, including
            // null, leaves Algorithm null; it does not fall back to RSA_SHA1.
            if ((alg == SignatureMethod.RSA_SHA1) ||
                (alg == SignatureMethod.RSA_SHA224) ||
                (alg == SignatureMethod.RSA_SHA256) ||
                (alg == SignatureMethod.RSA_SHA384) ||
                (alg == SignatureMethod.RSA_SHA512) ||
                (alg == SignatureMethod.ECDSA_SHA1) ||
                (alg == SignatureMethod.ECDSA_SHA224) ||
                (alg == SignatureMethod.ECDSA_SHA256) ||
                (alg == SignatureMethod.ECDSA_SHA384) ||
                (alg == SignatureMethod.ECDSA_SHA512))
            {
                Algorithm = alg;
            }
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML()
        {
            string sAlgorithm = Utils.GetXMLForStringAttribute("Algorithm", Algorithm);
            return Utils.GetXMLForKeyWordSolo(Prefix, SignatureMethod.Keyword, sAlgorithm);
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signatureMethodNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signatureMethodNode, XmlNamespaceManager xMLNs)
        {
            // The node is used without a null check, so callers must pass an existing element. If
            // the element has no Algorithm attribute the field stays null, and any URI found is
            // accepted as it is.
            Algorithm = null;

            foreach (XmlAttribute att in signatureMethodNode.Attributes)
            {
                if (att.Name == "Algorithm")
                {
                    Algorithm = att.InnerText;
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNATUREMETHOD
}
