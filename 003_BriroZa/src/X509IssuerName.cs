/*
 * Holds the issuer distinguished name as text and writes it as the X509IssuerName element under
 * Prefix. SetIssuer and the constructor store the name unchanged. Parse copies the element's
 * decoded inner text, so a name read from XML is escaped again only when GetXML writes it.
 */
using System;

using System.Security;

using System.Text;

using System.Xml;



namespace BriroZa
{
   public class X509IssuerName: XObject
    {
        private const string Keyword = "X509IssuerName";

        public String  Issuer;

                            

       



        public X509IssuerName() 
        { 
        
        }

        public X509IssuerName(String issuer)
        {

            SetIssuer(issuer);

        }

        public void SetIssuer(String issuer)
        {
            Issuer = issuer;

        }


        //Return XAdES format string
        public string GetXML()
        {


            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));



            // A null Issuer gives an empty element; the name is written XML-escaped.
            sbData.Append(SecurityElement.Escape(Issuer));



            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));


            return sbData.ToString();
        }

        public bool Parse(XmlNode IssuerNode, XmlNamespaceManager XMLNs)
        {

            // Reset so that a null node leaves Issuer null.
            Issuer = null;

            if (IssuerNode != null)
            {

                // InnerText returns decoded text; for example, "&amp;" in the document becomes
                // "&".
                Issuer = IssuerNode.InnerText;

            }
        
        
            return true;            

        }





    }
}
