/*
 * Builds and reads the XAdES SigningCertificate element, which wraps a list of Cert children.
 * GetXML writes the opening tag under XAdES_Prefix, appends each Cert's own XML in list order, and
 * then closes the tag. Parse rebuilds the list from the xades:Cert children of a node, so the
 * supplied namespace manager must map the "xades" prefix. The public list is shared state: both
 * setters replace it, and the list-taking setter stores the caller's own list instance.
 */
using System.Text;
using System.Collections.Generic;
using System.Xml;





namespace BriroZa
{
    public class SigningCertificate : XObject
    {
        private const string Keyword = "SigningCertificate";



        public List<Cert> xCert = new List<Cert>();



        public SigningCertificate(Cert cer)
        {

            SetSigningCertificate(cer);
        }

        public SigningCertificate(List<Cert> cer)
        {

            SetSigningCertificateList(cer);
        }

        public SigningCertificate() 
        { 
        
        }

 

        public void SetSigningCertificate(Cert cer)
        {
            // A fresh list is made so that setting one certificate drops any earlier ones instead
            // of appending to them.
            xCert = new List<Cert>();

            xCert.Add(cer);
        }

        public void SetSigningCertificateList(List<Cert> cer)
        {
            xCert = cer;

        }


        public string GetXML()
        {
            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, true));

            // The list is null after Parse gets a null node or after
            // SetSigningCertificateList(null); only the empty open/close pair is written then.
            if(xCert!=null)
            {

                foreach(Cert cerine in xCert)
                {

                    sbData.Append(cerine.GetXML());
                }
                
            }



            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, false));


            return sbData.ToString();
        }


        public bool Parse(XmlNode signingCertificateNode, XmlNamespaceManager xMLNs)
        {

            // Cleared first so that a null node leaves xCert null rather than holding stale
            // certificates.
            xCert = null;
          
            if (signingCertificateNode != null)
            {
                XmlNodeList CertNod = signingCertificateNode.SelectNodes("./xades:Cert", xMLNs);


                if (CertNod != null)
                {
                    xCert = new List<Cert>();
                    foreach (XmlNode qupy in CertNod)
                    {

                        Cert Czert = new Cert();

                        // A Cert that fails to parse aborts the whole parse with NGCException
                        // instead of returning false.
                        if (!Czert.Parse(qupy, xMLNs))
                        {

                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Cert).");

                        }

                        xCert.Add(Czert);


                    }


                }
            }
            return true;
        }


    }
}
