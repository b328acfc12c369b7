/*
 * Describes a signed data object as a XAdES DataObjectFormat element holding a reference and a
 * MIME type. The constructor and SetObjectReference turn a bare id into a fragment reference.
 * GetXML writes the reference as the ObjectReference attribute with the MIME type element inside,
 * and Parse reads both back from a node.
 */
namespace BriroZa
{
    using System;
    using System.Text;
    using System.Xml;

    public class DataObjectFormat : XObject
    {
        private const string Keyword = "DataObjectFormat";
        /// <summary>
        /// Holds the reference with its leading "#". SetObjectReference("obj1") stores "#obj1",
        /// while Parse stores the attribute text unchanged.
        /// </summary>
        private string sObjectReference;
        private MimeType MIMEtype;

        public DataObjectFormat(string objref, MimeType mime)
        {
            this.SetObjectReference(objref);
            this.SetMIMEType(mime);
        }

        public DataObjectFormat()
        {
        }

        /// <summary>
        /// A MIME type must be set before this call, because its GetXML is called directly. That is
        /// the case after the two-argument constructor with a non-null type, or after a Parse that
        /// found a MimeType child.
        /// </summary>
        public string GetXML()
        {
            StringBuilder sBuilder = new StringBuilder();
            string Attribute = Utils.GetXMLForStringAttribute("ObjectReference", this.sObjectReference);
            sBuilder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "DataObjectFormat", true, Attribute));
            sBuilder.Append(this.MIMEtype.GetXML());
            sBuilder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "DataObjectFormat", false));
            return sBuilder.ToString();
        }

        /// <summary>
        /// Both fields are cleared first, so a null node leaves them null. A MimeType child that
        /// fails its own Parse raises NGCException.
        /// </summary>
        public bool Parse(XmlNode signedDataObjectPropertiesNode, XmlNamespaceManager xMLNs)
        {
            this.sObjectReference = null;
            this.MIMEtype = null;
            if (signedDataObjectPropertiesNode != null)
            {
                foreach (XmlAttribute attribute in signedDataObjectPropertiesNode.Attributes)
                {
                    if (attribute.Name == "ObjectReference")
                    {
                        this.sObjectReference = attribute.Value;
                    }
                }
                XmlNode node = signedDataObjectPropertiesNode.SelectSingleNode("./" + "xades" + ":" + "MimeType", xMLNs);
                if (node != null)
                {
                    this.MIMEtype = new MimeType();
                    if (!this.MIMEtype.Parse(node, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole MimeType).");
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Prefixes "#" every time, so passing "#obj1" stores "##obj1".
        /// </summary>
        public void SetObjectReference(string objref)
        {
            this.sObjectReference = "#" + objref;
        }

        public void SetMIMEType(MimeType mtype)
        {
            this.MIMEtype = mtype;
        }
    }
}
