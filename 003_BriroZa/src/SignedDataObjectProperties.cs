/*
 * Wraps a single DataObjectFormat in the XAdES SignedDataObjectProperties element. GetXML writes
 * the opening tag, with the XAdES namespace declaration when asked, then the format's own markup
 * and the closing tag. Parse rebuilds the format from the matching xades child.
 */
using System;
using System.Text;
using System.Xml;

namespace BriroZa
{
    /****************************************************
     * Signed Data Object Properties
     * ****************************/
    #region XADESSIGNEDDATAOBJECTSPROPERTIES
    /// <summary>
    /// Właściwości obiektu cyfrowego w dokumencie
    /// </summary>
    public class SignedDataObjectProperties : XObject
    {
        private const string Keyword = "SignedDataObjectProperties";
        public DataObjectFormat dataObjFormat;

        public SignedDataObjectProperties(DataObjectFormat dobj)
        {
            this.SetDataObjectFormat(dobj);
        }

        public SignedDataObjectProperties()
        {
        }

        public void SetDataObjectFormat(DataObjectFormat dobj)
        {
            this.dataObjFormat = dobj;
        }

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

            // Built on every call but used only when bIncludeNS is true.
            string Xmls = Utils.GetXMLForStringAttribute("xmlns:" + this.XAdES_Prefix, NS_Xades132);

            if (!bIncludeNS)
            {
                sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedDataObjectProperties.Keyword, true));
            }
            else
            {
                sb.Append(
                        Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedDataObjectProperties.Keyword, true, Xmls));
            }

            // dataObjFormat is not checked for null here. It must be set through the constructor,
            // SetDataObjectFormat or a Parse that found the child before GetXML is called.
            sb.Append(dataObjFormat.GetXML());
            sb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, SignedDataObjectProperties.Keyword, false));

            return sb.ToString();
        }

        /// <summary>
        /// Parsowanie
        /// </summary>
        /// <param name="signedDataObjectPropertiesNode"></param>
        /// <returns></returns>
        public bool Parse(XmlNode signedDataObjectPropertiesNode, XmlNamespaceManager xMLNs)
        {
            // Reset first. A missing DataObjectFormat child leaves it null and still returns true,
            // while one that fails to parse raises NGCException.
            dataObjFormat = null;
            if (signedDataObjectPropertiesNode != null)
            {
                XmlNode format = signedDataObjectPropertiesNode.SelectSingleNode(@"./xades:DataObjectFormat", xMLNs);
                if (format != null)
                {
                    dataObjFormat = new DataObjectFormat();
                    if (!dataObjFormat.Parse(format, xMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole DataObjectFormat).");
                    }
                }
            }
            return true;
        }
    }
    #endregion XADESSIGNEDDATAOBJECTSPROPERTIES
}
