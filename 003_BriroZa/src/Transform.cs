/*
 * Represents one ds:Transform entry, identified by its Algorithm attribute and optionally carrying
 * an XPath child. GetXML writes a self-closing element when no XPath is set, and a full element
 * wrapping the XPath's XML otherwise. Parse reads the Algorithm attribute and the first ds:XPath
 * child, so the namespace manager must map the "ds" prefix.
 */
using System.Text;

using System.Xml;




namespace BriroZa
{
    public class Transform : XObject
    {
        private const string Keyword = "Transform";

        /// <summary>
        /// The default is the enveloped-signature transform URI, which the parameterless
        /// constructor keeps.
        /// </summary>
        public string Algorithm = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";

        public XPath sTransformXPath;

        public Transform() 
        {

        }

        public Transform(string algo)
        {
            Algorithm = algo;

        }



        public string GetXML()
        {
            // Built once and used by both the self-closing form and the open-tag form.
            string sAttr = Utils.GetXMLForStringAttribute("Algorithm", Algorithm);
            if (sTransformXPath == null)
            {
                return Utils.GetXMLForKeyWordSolo(Prefix, Keyword, sAttr);

            }

            StringBuilder sbData = new StringBuilder();
            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true, sAttr));
            {
                if (sTransformXPath != null)
                {

                    sbData.Append(sTransformXPath.GetXML());

                    
                }
           

            }


            sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));


            return sbData.ToString();
        }




        public bool Parse(XmlNode tnod, XmlNamespaceManager XMLNs)
        {
            // Cleared so that a node without an Algorithm attribute leaves it null rather than
            // keeping the default URI.
            Algorithm = null;
            if (tnod != null)
            {
                foreach (XmlAttribute Atr in tnod.Attributes)
                {

                    // Only an attribute named exactly "Algorithm" is taken; other attributes are
                    // ignored.
                    if (Atr.Name == "Algorithm")
                    {
                        Algorithm = Atr.InnerText;
                    }


                }



                // Only the first ds:XPath child is read.
                XmlNode xTransformXPath = tnod.SelectSingleNode("./ds:XPath", XMLNs);
                if (xTransformXPath != null)
                {
                    sTransformXPath = new XPath();
                    // The XPath parse result becomes this method's result; without an XPath child
                    // the method returns true.
                    return sTransformXPath.Parse(xTransformXPath, XMLNs);
                }


            }
            return true;
        }




    }
}
