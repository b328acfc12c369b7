/*
 * Models XAdES UnsignedSignatureProperties: any number of signature time stamps, an optional
 * CertificateValues block and any number of archive time stamps. The time-stamp setters append to
 * lists they create on first use, while SetCertificateValues replaces the single value. GetXML
 * writes the children in a fixed order: signature time stamps, then certificate values, then
 * archive time stamps, skipping any part that is null. Parse rebuilds all three parts from a node
 * using the "xades" and "xades141" prefixes. It throws NGCException when any child fails to parse.
 */
using System.Text;
using System.Collections.Generic;
using System.Xml;



namespace BriroZa
{
    public class UnsignedSignatureProperties : XObject
    {
        private const string Keyword = "UnsignedSignatureProperties";

        
        /// <summary>
        /// Stays null until the first SetSignatureTimeStamp call or a Parse with a non-null node.
        /// </summary>
        public List<SignatureTimeStamp> sigTSP;

        public CertificateValues certVals;
        public List<ArchiveTimeStamp> archsigTSP;


        public UnsignedSignatureProperties() 
        {





        }

        /// <summary>
        /// Appends rather than replaces: calling it twice leaves two time stamps, and each is
        /// written as its own element.
        /// </summary>
        public void SetSignatureTimeStamp(SignatureTimeStamp tsp)
        {

            if (sigTSP == null)
            {
                sigTSP = new List<SignatureTimeStamp>();
            }

            sigTSP.Add(tsp);

           

        }

     

        public void SetCertificateValues(CertificateValues cev)
        {
            certVals = cev;
        }

        /// <summary>
        /// Appends in the same way as SetSignatureTimeStamp, creating the list on first use.
        /// </summary>
        public void  SetArchiveTimeStamp(ArchiveTimeStamp arch)
        {

            if (archsigTSP == null)
            {
                archsigTSP = new List<ArchiveTimeStamp>();
            }

            archsigTSP.Add(arch);
        }






        public string GetXML()
        {
            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, true));

            //Timestamping
            if (sigTSP != null)
            {
                foreach (SignatureTimeStamp sig in sigTSP)
                {
                    sbData.Append(sig.GetXML());
                }
            }


            // Written between the two time-stamp groups; moving this block changes the element
            // order in the output.
            if (certVals != null)
            {
                sbData.Append(certVals.GetXML());
            }

            //Timestamping
            if (archsigTSP != null)
            {

                foreach (ArchiveTimeStamp arc in archsigTSP)
                {
                    sbData.Append(arc.GetXML());

                }
            }

 

            sbData.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, false));


            return sbData.ToString();
        }






        public bool Parse(XmlNode unsignedSignaturePropertiesNode, XmlNamespaceManager xMLNs)
        {

           // All three parts are reset so that a null node leaves each of them null and nothing
           // stale survives.
           sigTSP = null;
              certVals = null;
          archsigTSP = null;





            if (unsignedSignaturePropertiesNode != null)
            {


                XmlNodeList NodesNod = unsignedSignaturePropertiesNode.SelectNodes("./xades:SignatureTimeStamp", xMLNs);
                if (NodesNod != null)
                {

                    sigTSP = new List<SignatureTimeStamp>();
                    // Matches are parsed in document order, and each becomes one list entry.
                    foreach (XmlNode nod in NodesNod)
                    {
                        SignatureTimeStamp sd = new SignatureTimeStamp();
                        if (!sd.Parse(nod, xMLNs))
                        {

                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignatureTimeStamp).");

                        }
                        sigTSP.Add(sd);

                    }

                }


                // Only the first xades:CertificateValues child is used.
                XmlNode CertValuesNod = unsignedSignaturePropertiesNode.SelectSingleNode("./xades:CertificateValues", xMLNs);
                if (CertValuesNod != null)
                {

                     certVals = new CertificateValues();
                    if (!certVals.Parse(CertValuesNod, xMLNs))
                    {

                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CertificateValues).");

                    }


                   

                }


                // Archive time stamps are looked up under the xades141 prefix, which the namespace
                // manager must define, or SelectNodes throws XPathException.
                XmlNodeList ArchiveTimeStampNod = unsignedSignaturePropertiesNode.SelectNodes("./xades141:ArchiveTimeStamp", xMLNs);
                if (ArchiveTimeStampNod != null)
                {
                    archsigTSP = new List<ArchiveTimeStamp>();
                    foreach (XmlNode nod in ArchiveTimeStampNod)
                    {
                        ArchiveTimeStamp sd = new ArchiveTimeStamp();
                        if (!sd.Parse(nod, xMLNs))
                        {

                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole ArchiveTimeStamp).");

                        }
                        archsigTSP.Add(sd);

                    }


                }

            }
            return true;
        }




    }
}
