/*
 * Represents the top-level Signature element and ties together its SignedInfo, SignatureValue,
 * KeyInfo and object parts. The four-argument constructor sets the Id before the signature value,
 * because SetSignatureValue builds the value's Id from this object's Id at that moment. GetXML
 * always writes the namespace declaration and the Id, then each non-null part in the order
 * SignedInfo, SignatureValue, KeyInfo, object. Parse rebuilds the same parts from a node after
 * clearing every field.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace BriroZa
{
    #region XADESSIGNATURE
    /**********************************************************************************************
     * Podpis
     * <Signature Id=”SignatureIdentifier”>
          […] (* ds:SignedInfo *)
          […] (* ds:SignatureValue *)
          […] (* ds:KeyInfo *)
          […] (ds:Object or xades:QualifyingProperties)
       </Signature>
     * ********************************************************************************************/

    /// <summary>
    /// Sygnatura
    /// </summary>
    public class Signature : XObject
    {
        private const string Keyword = "Signature";

        public SignedInfo sigInfo;
        public SignatureValue sigVal;
        public KeyInfo kInfo;
        /// <summary>
        /// Private, so it can only be set through SetId or Parse; SetSignatureValue and GetXML read
        /// it.
        /// </summary>
        private string Id;
        public XadesObject ReferencedObject;

        public Signature()
        {
        }

        public Signature(string id)
        {
            SetId(id);
        }

        public Signature(string id, SignedInfo si, SignatureValue sv, KeyInfo ki)
        {
            this.SetId(id);
            this.SetSignedIno(si);
            this.SetSignatureValue(sv);
            this.SetKeyInfo(ki);
        }

        public void SetSignedIno(SignedInfo si)
        {
            this.sigInfo = si;
        }

        /// <summary>
        /// Copies the current Id into the value through SignatureValue.SetId, which prefixes it: Id
        /// "S1" makes the value's Id "sigValueId-idS1". A later SetId does not update the value, so
        /// SetId has to come first.
        /// </summary>
        public void SetSignatureValue(SignatureValue sv)
        {
            this.sigVal = sv;
            sigVal.SetId(this.Id);
        }

        public void SetKeyInfo(KeyInfo ki)
        {
            this.kInfo = ki;
        }

        public void SetId(string id)
        {
            Id = id;
        }

        public void SetDefineObject(XadesObject obj)
        {
            ReferencedObject = obj;
        }

        /// <summary>
        /// Dane XML
        /// </summary>
        /// <returns></returns>
        public string GetXML()
        {
            StringBuilder sb = new StringBuilder();
            // The namespace declaration and Id attribute are always written, joined by one space.
            // Parts whose GetXML omits its own declaration rely on this one for their prefix.
            string sNS = Utils.GetXMLForStringAttribute("xmlns:" + Prefix, NS_XmlDSig);
            string sId = Utils.GetXMLForStringAttribute("Id", Id);

            sb.Append(Utils.GetXMLForKeyWord(Prefix, Signature.Keyword, true, sNS + " " + sId));
            if (sigInfo != null)
            {
                sb.Append(sigInfo.GetXML());
            }
            if (sigVal != null)
            {
                sb.Append(sigVal.GetXML());
            }
            if (kInfo != null)
            {
                sb.Append(kInfo.GetXML());
            }
            if (ReferencedObject != null)
            {
                sb.Append(ReferencedObject.GetXML());
            }
            sb.Append(Utils.GetXMLForKeyWord(Prefix, Signature.Keyword, false));
            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signatureNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signatureNode, XmlNamespaceManager XMLNs)
        {
            // All parts are cleared before reading, so a reused instance keeps nothing from an
            // earlier document. A null node leaves them null and still returns true.
            kInfo = null;
            sigVal = null;
            sigInfo = null;
            ReferencedObject = null;
            Id = null;
            if (signatureNode != null)
            {
                // Attributes is null for nodes other than elements, and the indexer yields null
                // when there is no Id attribute. Both cases leave Id null.
                if (signatureNode.Attributes != null && signatureNode.Attributes["Id"] != null)
                {
                    Id = signatureNode.Attributes["Id"].Value;
                }
                XmlNode keyinfo = signatureNode.SelectSingleNode(@"./ds:KeyInfo", XMLNs);
                if (keyinfo != null)
                {
                    kInfo = new KeyInfo();
                    if (!kInfo.Parse(keyinfo, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole KeyInfo).");
                    }
                }
                XmlNode sigvalue = signatureNode.SelectSingleNode(@"./ds:SignatureValue", XMLNs);
                if (sigvalue != null)
                {
                    sigVal = new SignatureValue();
                    if (!sigVal.Parse(sigvalue, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignatureValue).");
                    }
                }

                // This local variable shadows the field of the same name, so the field is reached
                // through this.sigInfo.
                XmlNode sigInfo = signatureNode.SelectSingleNode(@"./ds:SignedInfo", XMLNs);
                if (sigInfo != null)
                {
                    this.sigInfo = new SignedInfo();
                    if (!this.sigInfo.Parse(sigInfo, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignedInfo).");
                    }
                }

                // Each child is located on its own, so the reading order has no effect on the
                // result. A missing child stays null, and one that fails to parse raises
                // NGCException.
                XmlNode objectB64 = signatureNode.SelectSingleNode(@"./ds:Object", XMLNs);
                if (objectB64 != null)
                {
                    ReferencedObject = new XadesObject();
                    if (!ReferencedObject.Parse(objectB64, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Object).");
                    }
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNATURE
}
