/*
 * Writes and reads a XAdES 1.4.1 ArchiveTimeStamp element that holds an optional canonicalization
 * method and an optional encapsulated time stamp. GetXML emits the element with a "TS-"-prefixed
 * Id and appends whichever children are set. Parse resets every field and rebuilds each child
 * through that child's own Parse. SetEncapsulatedTimeStamp copies the current Id into the time
 * stamp, so the Id should be settled before that call.
 */
namespace BriroZa
{
    using System;
    using System.Text;
    using System.Xml;

    public class ArchiveTimeStamp : XObject
    {
        private const string Keyword = "ArchiveTimeStamp";
        /// <summary>
        /// A new object gets a GUID here. Parse resets the Id to null, so a node without an Id
        /// attribute is later written as just "TS-".
        /// </summary>
        public string Id;
        public CanonicalizationMethod CNMethod;
        public EncapsulatedTimeStamp EncTSP;

        public ArchiveTimeStamp()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public string GetXML()
        {
            return this.GetXML(false);
        }

        /// <summary>
        /// With bIncludeNS false, only the XAdES 1.4.1 prefix is declared on the element; with
        /// true, the XAdES 1.3.2 and XML-DSig prefix declarations are added as well.
        /// </summary>
        public string GetXML(bool bIncludeNS)
        {
            StringBuilder builder = new StringBuilder();
            string Attribute = Utils.GetXMLForStringAttribute("Id", "TS-" + this.Id);
            string str2 = Utils.GetXMLForStringAttribute("xmlns:" + XAdES141_Prefix, XObject.NS_Xades141);
            string str3 = Attribute + " " + str2;
            if (bIncludeNS)
            {
                str3 = str3 + " " + Utils.GetXMLForStringAttribute("xmlns:" + XAdES_Prefix, XObject.NS_Xades132);
                str3 = str3 + " " + Utils.GetXMLForStringAttribute("xmlns:" + Prefix, XObject.NS_XmlDSig);
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES141_Prefix, "ArchiveTimeStamp", true, str3));
            // Children follow a fixed order, canonicalization method before time stamp, and a null
            // child is left out rather than written empty.
            if (this.CNMethod != null)
            {
                builder.Append(this.CNMethod.GetXML());
            }
            if (this.EncTSP != null)
            {
                builder.Append(this.EncTSP.GetXML());
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES141_Prefix, "ArchiveTimeStamp", false));
            return builder.ToString();
        }

        /// <summary>
        /// Fields are cleared first, so nothing from an earlier state survives. A null node leaves
        /// all three fields null and still returns true. A child that is present but fails its own
        /// Parse raises NGCException instead of making this method return false.
        /// </summary>
        public bool Parse(XmlNode ArchiveTimeStampNode, XmlNamespaceManager xMLNs)
        {
            this.Id = null;
            this.CNMethod = null;
            this.EncTSP = null;
            if (ArchiveTimeStampNode != null)
            {
                foreach (XmlAttribute attribute in ArchiveTimeStampNode.Attributes)
                {
                    if (attribute.Name == "Id")
                    {
                        // The Id is stored without the "TS-" prefix that GetXML adds, so writing
                        // a parsed object back out keeps the same identifier.
                        this.Id = attribute.Value.StartsWith("TS-", StringComparison.Ordinal) ? attribute.Value.Substring(3) : attribute.Value;
                    }
                }
                XmlNode node = ArchiveTimeStampNode.SelectSingleNode("./ds:CanonicalizationMethod", xMLNs);
                if (node != null)
                {
                    this.CNMethod = new CanonicalizationMethod();
                    if (!this.CNMethod.Parse(node, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CanonicalizationMethod).");
                    }
                }
                XmlNode node2 = ArchiveTimeStampNode.SelectSingleNode("./xades:EncapsulatedTimeStamp", xMLNs);
                if (node2 != null)
                {
                    this.EncTSP = new EncapsulatedTimeStamp();
                    if (!this.EncTSP.Parse(node2, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole EncapsulatedTimeStamp).");
                    }
                }
            }
            return true;
        }

        public void SetCanonicalizationMethod(CanonicalizationMethod met)
        {
            this.CNMethod = met;
        }

        /// <summary>
        /// The Id held at this moment is passed to the time stamp, and a later change to Id is not
        /// carried over by this class. A null argument clears the child without that call.
        /// </summary>
        public void SetEncapsulatedTimeStamp(EncapsulatedTimeStamp enc)
        {
            this.EncTSP = enc;
            if (this.EncTSP != null)
            {
                this.EncTSP.SetId(this.Id);
            }
        }
    }
}
