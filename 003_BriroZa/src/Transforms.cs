/*
 * Collects the ds:Transform entries of a ds:Transforms element in the order they were added or
 * parsed. GetXML emits nothing at all when the list is empty. Otherwise it writes the wrapper with
 * each Transform's XML inside. Parse rebuilds the private list from the ds:Transform children of a
 * node. Size and GetAt tolerate a null list, which is what Parse leaves behind when it receives a
 * null node.
 */
using System.Text;
using System.Collections.Generic;
using System.Xml;



namespace BriroZa
{
    public class Transforms : XObject
    {
        private const string Keyword = "Transforms";

        private List<Transform> TransformsList;

        public Transforms() 
        { 
            TransformsList = new List<Transform>();
        
        }


        public void Add(Transform tran) 
        {
            TransformsList.Add(tran);
        }

        public void Clear()
        {
            TransformsList.Clear();
        }


        /// <summary>
        /// Returns 0 for a null list; GetXML relies on this to skip output entirely.
        /// </summary>
        public int Size()
        {

            if (TransformsList == null)
                return 0;
            return TransformsList.Count;
        }

        /// <summary>
        /// Returns null when the list is null; otherwise an out-of-range idx throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public Transform GetAt(int idx)
        {
            if (TransformsList == null)
                return null;

            return TransformsList[idx];


        }




        public string GetXML()
        {

            return GetXML(Prefix);

        }

        public string GetXML(string prefix)
        {


            StringBuilder sbData = new StringBuilder();



            // An empty or null list gives an empty string, not an empty Transforms element, so
            // callers can append the result unconditionally.
            if(Size()> 0)
            {
                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));

                foreach (Transform Tran in TransformsList)
                {

                    sbData.Append(Tran.GetXML());
                }

                sbData.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));

            }



            return sbData.ToString();
        }




        public bool Parse(XmlNode TransformsNode, XmlNamespaceManager xMLNs)
        {

           // Reset first so that a null node leaves the list null instead of keeping earlier
           // entries.
           TransformsList = null;




            if (TransformsNode != null)
            {
                XmlNodeList nodes = TransformsNode.SelectNodes("./ds:Transform",xMLNs);
               

              TransformsList = new List<Transform>();

                foreach (XmlNode nod in nodes)
                {

                    Transform Tran = new Transform();

                    // A failed Transform parse stops with NGCException; entries already added
                    // before it stay in the list.
                    if (!Tran.Parse(nod, xMLNs))
                    {

                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Transform).");

                    }
                    TransformsList.Add(Tran);

                }


                


            }



            return true;
        }



    }


}
