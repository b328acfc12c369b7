/*
 * Holds the base64 signature value and computes it by signing a canonical form of a SignedInfo.
 * ComputeHash serializes the SignedInfo, canonicalizes it with exclusive C14N, hashes the bytes
 * with the chosen digest, has the KeyAccess sign the hash and stores the base64 result. GetXML
 * throws when no value is present, so ComputeHash, SetValue or Parse must run first.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

namespace BriroZa
{
    /******************************
     * SignatureValue
     * **************************/
    public class SignatureValue : XObject
    {
        private const string Keyword = "SignatureValue";

        public string Id;
        public string SValue;
        public SignedInfo sInfo;

        public SignatureValue()
        {
        }

        /// <summary>
        /// Puts a fixed text in front of the given id, so "S1" becomes "sigValueId-idS1".
        /// Signature.SetSignatureValue calls this with the signature's Id.
        /// </summary>
        public void SetId(string id)
        {
            Id = "sigValueId-id" + id;
        }

        public void SetValue(string sval)
        {
            SValue = sval;
        }

        /// <summary>
        /// Wyliczenie wartości pola SignatureValue wliczając postać kanoniczną
        /// </summary>
        /// <param name="sinfo"></param>
        /// <param name="alg"></param>
        /// <param name="calg"></param>
        /// <param name="kac"></param>
        public void ComputeHash(SignedInfo sinfo, DigestAlorithms.DigestAlgorithm alg, 
                                CryptAlgorithm calg, KeyAccess kac)
        {
            // SignedInfo.GetXML() writes no namespace declaration. It is therefore wrapped in a
            // Signature element that declares this.Prefix, so that it can be loaded, and CRLF
            // pairs are turned into LF first. An empty SignedInfo string skips everything and
            // leaves SValue unchanged.
            string SignedInfoStr = sinfo.GetXML();
            if (!string.IsNullOrEmpty(SignedInfoStr))
            {
                string SignatureXML = @"<" + this.Prefix + ":Signature xmlns:" + this.Prefix + "=\"http://www.w3.org/2000/09/xmldsig#\">";
                string REST = SignedInfoStr.Replace("\r\n", "\n");
                string SIGNATURE = @"</" + this.Prefix + ":Signature>";

                
                XmlDocument xDoc = new XmlDocument();
                // Whitespace is preserved, so text between elements is kept and becomes part of
                // the canonical bytes.
                xDoc.PreserveWhitespace = true;
                xDoc.LoadXml(SignatureXML + REST + SIGNATURE);
                XmlNamespaceManager xmlnspace = new XmlNamespaceManager(xDoc.NameTable);
                xmlnspace.AddNamespace("ds", NS_XmlDSig);

                // sProd to jest postać niekanoniczna !!!!!!!!!!!
                XmlNode sProd;
                // The XPath matches by the namespace URI bound to ds in the manager, not by
                // this.Prefix. If nothing matches, SValue is left unchanged.
                sProd = xDoc.SelectSingleNode("//ds:SignedInfo", xmlnspace);

                if (sProd != null)
                {
                    string sArg = sProd.OuterXml.Replace("\r\n", "\n");

                    string sCanonic = sArg;

                    // The selected node's markup is loaded again as its own document, so the
                    // transform canonicalizes SignedInfo alone rather than the wrapping Signature.
                    XmlDocument doc = new XmlDocument();
                    doc.PreserveWhitespace = true;
                    doc.LoadXml(sCanonic);

                    // Exclusive canonicalization without comments, which is what the false
                    // argument selects. Its output stream is read as a MemoryStream to get the
                    // bytes.
                    XmlDsigExcC14NTransform c14T = new XmlDsigExcC14NTransform(false);
                    c14T.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
                    c14T.LoadInput(doc);
                    Stream strmSignedInfo = (Stream)(c14T.GetOutput(typeof(Stream)));

                    byte[] arg = ((MemoryStream)strmSignedInfo).ToArray();

                    byte[] hash = null;
                    hash = DigestAlorithms.ComputeHash(alg, arg);

                    // The key access signs the already computed hash. A null result leaves any
                    // earlier SValue in place.
                    byte[] sign = kac.Sign(hash, alg, calg);

                    if (sign != null)
                    {
                        SValue = Convert.ToBase64String(sign);
                    }
                }
            }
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
            // The element is written only when a value exists; Id comes from SetId or Parse.
            if (!string.IsNullOrEmpty(SValue))
            {
                StringBuilder sb = new StringBuilder();
                string sId = Utils.GetXMLForStringAttribute("Id", Id);
                if (bIncludeNS)
                {
                    sId = sId + " " + Utils.GetXMLForStringAttribute("xmlns:" + Prefix, NS_XmlDSig);
                }

                sb.Append(Utils.GetXMLForKeyWord(Prefix, SignatureValue.Keyword, true, sId));
                if (!string.IsNullOrEmpty(SValue))
                {
                    sb.Append(SValue);
                }
                sb.Append(Utils.GetXMLForKeyWord(Prefix, SignatureValue.Keyword, false));
                return sb.ToString();
            }
            throw new NGCException("Brak danych do wyliczenia wartości pola SignatureValue.");
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signatureValueNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signatureValueNode, XmlNamespaceManager CMLNs)
        {
            // Reads the Id attribute and takes the node's whole inner text as the value. A null
            // node leaves both null.
            Id = null;
            SValue = null;

            if (signatureValueNode != null)
            {
                foreach (XmlAttribute att in signatureValueNode.Attributes)
                {
                    if (att.Name == "Id")
                    {
                        Id = att.Value;
                    }
                }

                SValue = signatureValueNode.InnerText;
            }
            return true;
        }
    }
}
