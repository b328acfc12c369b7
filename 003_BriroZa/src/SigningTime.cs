/*
 * Holds the signing time of a XAdES signature as text and writes it as the SigningTime element.
 * SigDate is kept already formatted. The constructor stamps the current time and SetDateTime
 * overwrites it. Parse replaces it with the element's raw inner text without checking its format.
 */
using System;

using System.Text;

using System.Xml;




namespace BriroZa
{
    public class SigningTime : XObject
    {
        private const string Keyword = "SigningTime";

        /// <summary>
        /// Second precision with a literal T and Z, so fractions of a second are dropped.
        /// </summary>
        const string dtFormat = "yyyy-MM-ddTHH:mm:ssZ";


        public string SigDate; 



        public SigningTime()
        {
            
            // Uses UTC time, matching the Z stamp regardless of the machine's time zone.
            SigDate = DateTime.UtcNow.ToString(dtFormat);
        }

        public void SetDateTime(DateTime dt)
        {

            SigDate = dt.ToString(dtFormat);

        }


        public string GetXML()
        {
            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, true));


            // A null or empty SigDate still yields the open/close pair with no text inside.
            if(!string.IsNullOrEmpty(SigDate))
            {
                sbData.Append(SigDate);
                
            }


            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, false));


            return sbData.ToString();
        }


        public bool Parse(XmlNode SigningTimeNode, XmlNamespaceManager XMLNs)
        {

            // Reset so that a null node leaves SigDate null, which GetXML then writes as an empty
            // element.
            SigDate = null;
          
            if (SigningTimeNode != null)
            {

                SigDate = SigningTimeNode.InnerText;

            }
            return true;
        }


    }
}
