/*
 * Holds a certificate serial number as text and writes it as the X509SerialNumber element under
 * Prefix. The value is stored and written unchanged, with no check that it is numeric. Parse
 * copies the element's inner text.
 */
using System;

using System.Text;

using System.Xml;



namespace BriroZa
{
   public class X509SerialNumber: XObject
    {
        private const string Keyword = "X509SerialNumber";

        public String Serial;  

       


        public X509SerialNumber() 
        { 
        
        }

        public X509SerialNumber(String serial)
        {

            SetIssuer(serial);

        }

        /// <summary>
        /// Sets Serial, not an issuer; the constructor also goes through this method.
        /// </summary>
        public void SetIssuer(String serial)
        {
            Serial = serial;

        }


        //Return XAdES format string
        public string GetXML()
        {


            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));


            // Appended without escaping, and a null Serial leaves the element empty.
            sbData.Append(Serial);



            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));


            return sbData.ToString();
        }




        public bool Parse(XmlNode SerialNode, XmlNamespaceManager XMLNs)
        {
            // Reset so that a null node leaves Serial null.
            Serial = null;

            if (SerialNode != null)
            {

                Serial = SerialNode.InnerText;

            }


            return true;


        }
    }
}
