/*
 * Groups X509Certificate entries into the X509Data element. Add creates the list on first use, and
 * Size reports 0 while the list is null. GetXML uses Size to choose between writing the element
 * and throwing NGCException, so at least one certificate must be added or parsed first. Parse
 * replaces the list with one entry per ds:X509Certificate child. Each child's GetXML throws in
 * turn if its value is empty.
 */
using System.Text;
using System.Collections.Generic;
using System.Xml;



namespace BriroZa
{
    public class X509Data : XObject
    {
        private const string Keyword = "X509Data";

        public List<X509Certificate> Certificates;




        public X509Data() 
        { 
        
        
        }


        public void Add(X509Certificate cert)
        {

            if (Certificates == null)
            { 
                Certificates = new List<X509Certificate>();


            }
            
            Certificates.Add(cert);

        
        }

        public int Size()
        {
            if (Certificates == null)
            {

                return 0;
            }


            return Certificates.Count;
        
        
        }



        //Return XAdES format string
        public string GetXML()
        {

           // An empty or null list goes to the throw below, so an empty X509Data element is never
           // written.
           if(Size()> 0)
            {


                StringBuilder sbData = new StringBuilder();

                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));


                foreach (X509Certificate cert in Certificates)
                {
                    sbData.Append(cert.GetXML());
                }



                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));

                return sbData.ToString();
            }
            
                throw new NGCException("Nie ustawiono wartości X509Data.");

            

            
        }

        public bool Parse(XmlNode x509DataNode, XmlNamespaceManager XMLNs)
        {

           
           // A null node leaves Certificates null, so Size returns 0 afterwards.
           Certificates = null;

            if (x509DataNode != null)
            {
                // Created before the search, so a node with no certificate children gives an empty
                // list, and GetXML then throws.
                Certificates = new List<X509Certificate>();

                XmlNodeList CertMNod = x509DataNode.SelectNodes("./ds:X509Certificate", XMLNs);
                if (CertMNod != null)
                {

                    // Entries keep the document order of the matching children.
                    foreach (XmlNode nod in CertMNod)
                    {

                        X509Certificate cert = new X509Certificate();

                        if (!cert.Parse(nod, XMLNs))
                        {

                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole X509Certificate).");

                        }

                        Certificates.Add(cert);

                    }

                }



            }


            return true;

         }



    }
}
