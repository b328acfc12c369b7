/*
 * Carries one certificate as Base64 text and writes it as the X509Certificate element under
 * Prefix. The value can come from an X509Certificate2's raw bytes, from a ready string, or from
 * Parse, which copies an element's inner text. GetXML refuses an empty value and throws
 * NGCException instead of writing an empty element.
 */
using System;

using System.Text;

using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;



namespace BriroZa
{
   public class X509Certificate : XObject
    {
        //<X509Certificate>
        private const string Keyword = "X509Certificate";

        public String CertificateValue;

        public X509Certificate()
        { 
        
        
        }

        public X509Certificate(System.Security.Cryptography.X509Certificates.X509Certificate2 cer)
        {

            // GetRawCertData returns the DER bytes, so the stored text is Base64 of DER with no
            // line breaks.
            CertificateValue = Convert.ToBase64String(cer.GetRawCertData());
        }

        public X509Certificate(string cerHash)
        {
            // Stored unchanged, so the string must already be the Base64 text that belongs inside
            // the element.
            CertificateValue = cerHash;

        }



        //Return XAdES format string
        public string GetXML()
        {

            // A null or empty value skips to the throw below rather than producing an empty
            // element.
            if (! string.IsNullOrEmpty(CertificateValue))
            {

                StringBuilder sbData = new StringBuilder();
                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));


                if(! string.IsNullOrEmpty(CertificateValue))
                {
                    sbData.Append(CertificateValue);


                }


                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));



                return sbData.ToString();
                




            }
           
                throw new NGCException("Nie ustawiono wartości X509Certificate.");

            
        }

        public bool Parse(XmlNode CertificateNod, XmlNamespaceManager XMLNs)
        {

            // Reset so that a null node leaves the value null, which makes a later GetXML throw.
            CertificateValue = null;

            if (CertificateNod != null)
            {

               
                    CertificateValue = CertificateNod.InnerText;

                

            }


            return true;

        }



    }
}
