/*
 * Represents the SignedInfo element: a canonicalization method, a signature method and a list of
 * references, which SignatureValue.ComputeHash canonicalizes and signs. The constructors pick a
 * digest and key algorithm pair, and SetAlgorithm turns it into the matching SignatureMethod.
 * AddReference collects references in the order they will be written. GetXML writes the children
 * in the order CanonicalizationMethod, SignatureMethod, references, skipping nulls. Parse rebuilds
 * the same structure from a node, requires at least one Reference and a SignatureMethod, and keeps
 * the source node.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

namespace BriroZa
{
    /************************************************************
     * Signed Info
     * **********************/
    #region XADESSIGNEDINFO
    /// <summary>
    /// Typ zawierajacy informacje o wyliczonych skrótach z odpowiednich sekcji dokumentu
    /// </summary>
    public class SignedInfo : XObject
    {
        private const string Keyword = "SignedInfo";

        public CanonicalizationMethod cMethod;
        public SignatureMethod sigMethod;
        /// <summary>
        /// Set only by the constructors and SetAlgorithm; Parse does not change it. After parsing
        /// it still holds the constructor's value, for example SHA1 for the parameterless
        /// constructor, whatever the parsed SignatureMethod says.
        /// </summary>
        public DigestAlorithms.DigestAlgorithm Algorithm;
        public List<Reference> References;

        /// <summary>
        /// Parse sets this to the node it was given, so the parsed element stays reachable. It is
        /// null for instances built in code.
        /// </summary>
        public XmlNode SignedInfoNode;

        /// <summary>
        /// Defaults to SHA-1 with RSA, which gives SignatureMethod's RSA_SHA1 URI, plus a new
        /// canonicalization method.
        /// </summary>
        public SignedInfo()
        {
            cMethod = new CanonicalizationMethod();
            this.SetAlgorithm(DigestAlorithms.DigestAlgorithm.SHA1, CryptAlgorithm.RSA);
        }

        public SignedInfo(DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm calg)
        {
            cMethod = new CanonicalizationMethod();
            this.SetAlgorithm(alg, calg);
        }

        public void SetCanonicalizationMethod(CanonicalizationMethod met)
        {
            this.cMethod = met;
        }

        public void SetSignatureMethod(SignatureMethod met)
        {
            this.sigMethod = met;
        }

        public SignatureMethod GetSignatureMethod()
        {
            return sigMethod;
        }

        public CanonicalizationMethod GetCanonicalizationMethod()
        {
            return cMethod;
        }

        /// <summary>
        /// Maps the pair to a SignatureMethod URI; for example, SHA256 with ECDSA gives
        /// ECDSA_SHA256. RSA with SHA1 uses the parameterless SignatureMethod constructor, whose
        /// default is RSA_SHA1. A digest value outside the switch, or a key algorithm other than
        /// RSA and ECDSA, leaves sigMethod as it was, while Algorithm is still updated.
        /// </summary>
        public void SetAlgorithm(DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm calg)
        {
            this.Algorithm = alg;
            if (calg == CryptAlgorithm.RSA)
            {
                switch (alg)
                {
                    case DigestAlorithms.DigestAlgorithm.SHA1:
                        this.sigMethod = new SignatureMethod();
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA224:
                        this.sigMethod = new SignatureMethod(SignatureMethod.RSA_SHA224);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA256:
                        this.sigMethod = new SignatureMethod(SignatureMethod.RSA_SHA256);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA384:
                        this.sigMethod = new SignatureMethod(SignatureMethod.RSA_SHA384);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA512:
                        this.sigMethod = new SignatureMethod(SignatureMethod.RSA_SHA512);
                        break;
                }
            }
            else if (calg == CryptAlgorithm.ECDSA)
            {
                switch (alg)
                {
                    case DigestAlorithms.DigestAlgorithm.SHA1:
                        this.sigMethod = new SignatureMethod(SignatureMethod.ECDSA_SHA1);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA224:
                        this.sigMethod = new SignatureMethod(SignatureMethod.ECDSA_SHA224);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA256:
                        this.sigMethod = new SignatureMethod(SignatureMethod.ECDSA_SHA256);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA384:
                        this.sigMethod = new SignatureMethod(SignatureMethod.ECDSA_SHA384);
                        break;
                    case DigestAlorithms.DigestAlgorithm.SHA512:
                        this.sigMethod = new SignatureMethod(SignatureMethod.ECDSA_SHA512);
                        break;
                }
            }
        }

        /// <summary>
        /// Dodanie odwołania do elementu w pliku
        /// </summary>
        /// <param name="refer"></param>
        public void AddReference(Reference refer)
        {
            // The list is created on first use, so an instance with no references keeps References
            // null and GetInnerXML writes none.
            if (References == null)
            {
                References = new List<Reference>();
            }
            References.Add(refer);
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML()
        {
            return GetXML(false);
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML(bool bIncludeNS)
        {
            StringBuilder sb = new StringBuilder();

            // Without bIncludeNS the prefix needs an enclosing element that declares it.
            // SignatureValue.ComputeHash provides one by wrapping this output in a Signature
            // element.
            if (!bIncludeNS)
            {
                sb.Append(Utils.GetXMLForKeyWord(this.Prefix, SignedInfo.Keyword, true));
            }
            else
            {
                string sNS = Utils.GetXMLForStringAttribute("xmlns:" + this.Prefix, NS_XmlDSig);
                sb.Append(Utils.GetXMLForKeyWord(this.Prefix, 
                                SignedInfo.Keyword, true, sNS));
            }

            // GetInnerXML is public and returns the same content without the surrounding tags.
            string KwInnerXML = GetInnerXML();
            if (!string.IsNullOrEmpty(KwInnerXML))
            {
                sb.Append(KwInnerXML);
            }
            sb.Append(Utils.GetXMLForKeyWord(this.Prefix, SignedInfo.Keyword, false));

            return sb.ToString();
        }

        public string GetInnerXML()
        {
            StringBuilder sb = new StringBuilder();

            if (cMethod != null)
            {
                sb.Append(cMethod.GetXML());
            }

            if (sigMethod != null)
            {
                sb.Append(sigMethod.GetXML());
            }

            if (References != null)
            {
                foreach (Reference refer in References)
                {
                    // Null entries in the list are skipped rather than written.
                    if (refer != null)
                    {
                        sb.Append(refer.GetXML());
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie przesłanego elementu SignedInfo
        /// </summary>
        /// <param name="signedInfoNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signedInfoNode, XmlNamespaceManager XMLNs)
        {
            // The node is stored before the null check, so a null argument sets SignedInfoNode to
            // null and returns true with every part cleared.
            SignedInfoNode = signedInfoNode;
            cMethod = null;
            References = null;
            sigMethod = null;

            if (signedInfoNode != null)
            {
                XmlNode canonNode = signedInfoNode.SelectSingleNode(@"./ds:CanonicalizationMethod", XMLNs);
                if (canonNode != null)
                {
                    cMethod = new CanonicalizationMethod();
                    // Unlike the other children, the result of this Parse is not checked, so it
                    // never raises an exception here.
                    cMethod.Parse(canonNode, XMLNs);
                }

                // Every direct ds:Reference child is parsed in document order. Zero matches raises
                // NGCException, so a parsed SignedInfo always has at least one reference.
                XmlNodeList referList = signedInfoNode.SelectNodes(@"./ds:Reference", XMLNs);
                if (referList != null)
                {
                    References = new List<Reference>();
                    if (referList.Count > 0)
                    {
                        foreach (XmlNode refer in referList)
                        {
                            Reference refn = new Reference();
                            if (!refn.Parse(refer, XMLNs))
                            {
                                throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Reference).");
                            }
                            References.Add(refn);
                        }
                    }
                    else
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (brak pola Reference).");
                    }
                }
                else
                {
                    throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (brak pola Reference).");
                }

                // SignatureMethod is required: a missing child raises NGCException, and so does
                // one that fails to parse. References are read first, so a node lacking both
                // reports the missing Reference.
                XmlNode signMethodNode = signedInfoNode.SelectSingleNode(@"./ds:SignatureMethod", XMLNs);
                if (signMethodNode != null)
                {
                    this.sigMethod = new SignatureMethod();
                    if (!this.sigMethod.Parse(signMethodNode, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignatureMethod).");
                    }
                }
                else
                {
                    throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (brak pola SignatureMethod).");
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNEDINFO
}
