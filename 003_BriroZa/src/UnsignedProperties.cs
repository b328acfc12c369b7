/*
 * Wraps an optional UnsignedSignatureProperties in the XAdES UnsignedProperties element. GetXML
 * always writes the wrapper and inserts the inner element's XML only when it is set. Parse looks
 * for the first xades:UnsignedSignatureProperties child and parses it into a new object, throwing
 * NGCException if that fails.
 */
using System.Text;

using System.Xml;




namespace BriroZa
{
    public class UnsignedProperties : XObject
    {
        private const string Keyword ="UnsignedProperties";

        public UnsignedSignatureProperties UnsProp;

        public UnsignedProperties() 
        { 
        
        }

        public UnsignedProperties(UnsignedSignatureProperties prop)
        {

            SetUnsignedSignatureProperties(prop);
        }


        public void SetUnsignedSignatureProperties(UnsignedSignatureProperties prop)
        {
            UnsProp = prop;
        }





        public string GetXML()
        {
            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, true));


            // A null UnsProp gives an empty UnsignedProperties element rather than no output at
            // all.
            if (UnsProp != null)
            {
                sbData.Append(UnsProp.GetXML());
            }

            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, false));


            return sbData.ToString();
        }

        public bool Parse(XmlNode unsignedPropertiesNode, XmlNamespaceManager xMLNs)
        {

            // Reset so that a null node, or a node lacking the child, leaves UnsProp null.
            UnsProp = null;




            if (unsignedPropertiesNode != null)
            {

                // Only the first matching child is read; any other children are ignored.
                XmlNode unsignedSignaturePropertiesNode = unsignedPropertiesNode.SelectSingleNode("./xades:UnsignedSignatureProperties", xMLNs);

                            if (unsignedSignaturePropertiesNode != null)
                            {
                                UnsProp = new UnsignedSignatureProperties();
                                if (!UnsProp.Parse(unsignedSignaturePropertiesNode, xMLNs))
                                {

                                    throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole UnsignedSignatureProperties).");

                                }
                            }

                    }



            return true;
        }



    }
}
