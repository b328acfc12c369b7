/*
 * Models one signed reference: an element with optional Id, URI and Type attributes and
 * Transforms, DigestMethod and DigestValue children. Callers either build it with the
 * constructors, SetURI, AddTransform and SetDigest and then call GetXML to get markup text, or
 * fill it from an existing node with Parse. GetXML writes the children in that fixed order and
 * skips any that are null. Parse resets every field before reading, so no value from an earlier
 * use survives.
 */
using System;
using System.Text;
using System.Xml;

namespace BriroZa
{
    /****************************
     * Ref
    <Reference Id=”ReferenceId” URI="URL" Type="TypeName">
        <Transforms>
            <Transform Algorithm="Algorithm_URL" />
        </Transforms>
        <DigestMethod Algorithm="Algorithm_URL" />
        <DigestValue></DigestValue>
    </Reference>
     *************************/
    public class Reference : XObject
    {
        public const string Keyword = "Reference";
        /// <summary>
        /// GetXML skips the URI attribute only when this field is null, so an empty string still
        /// requests one. Reference(string id) sets it to empty rather than null, so that
        /// constructor still asks for a URI attribute.
        /// </summary>
        public string RefURI;
        public string RefType;
        public string Id;

        /// <summary>
        /// Created by AddTransform on first use; until then it stays null and GetXML writes no
        /// Transforms element.
        /// </summary>
        public Transforms TransformLst;
        public DigestMethod Method;
        public DigestValue DValue;

        public Reference()
        {
        }

        public Reference(string id)
        {
            Id = id;
            RefURI = "";
        }

        public Reference(string id, string uri)
        {
            Id = id;
            RefURI = uri;
        }

        public Reference(string id, string uri, string rtype)
        {
            Id = id;
            RefURI = uri;
            RefType = rtype;
        }

        public void SetDigest(DigestMethod met, DigestValue val)
        {
            Method = met;
            DValue = val;
        }

        public void SetURI(string uri)
        {
            RefURI = uri;
        }

        /// <summary>
        /// Transforms are appended in call order, which is the order GetXML later writes them.
        /// </summary>
        public void AddTransform(Transform tran)
        {
            if (TransformLst == null)
            {
                TransformLst = new Transforms();
            }
            TransformLst.Add(tran);
        }

        public String GetXML()
        {
            return this.GetXML(false);
        }

        /// <summary>
        /// Builds the attribute string piece by piece, adding a single space only when something
        /// already precedes the new part. For Id "r1", URI "#d" and no Type, the result is the Id
        /// attribute, one space, then the URI attribute, with no leading or trailing space.
        /// </summary>
        public String GetXML(bool bIncludeNS)
        {
            StringBuilder sb = new StringBuilder();

            string sId = null;
            string sRefURI = null;
            string sRefType = null;

            string xmlParams = "";

            // An Id that is null or empty gets no attribute at all, whereas URI and Type are
            // skipped only when null.
            if (!String.IsNullOrEmpty(this.Id))
            {
                sId = Utils.GetXMLForStringAttribute("Id", this.Id);
            }

            if (RefURI != null)
            {
                sRefURI = Utils.GetXMLForStringAttribute("URI", this.RefURI);
            }
            if (RefType != null)
            {
                sRefType = Utils.GetXMLForStringAttribute("Type", this.RefType);
            }


            if (!String.IsNullOrEmpty(sId))
            {
                if (!String.IsNullOrEmpty(xmlParams))
                {
                    xmlParams += " ";
                }
                xmlParams += sId;
            }
            if (!String.IsNullOrEmpty(sRefURI))
            {
                if (!String.IsNullOrEmpty(xmlParams))
                {
                    xmlParams += " ";
                }
                xmlParams += sRefURI;
            }
            if (!String.IsNullOrEmpty(sRefType))
            {
                if (!String.IsNullOrEmpty(xmlParams))
                {
                    xmlParams += " ";
                }
                xmlParams += sRefType;
            }

            // The namespace declaration is appended with a leading space even when no other
            // attribute was added.
            if (bIncludeNS)
            {
                xmlParams = xmlParams + " " + Utils.GetXMLForStringAttribute("xmlns:" + this.Prefix, NS_XmlDSig);
            }

            sb.Append(Utils.GetXMLForKeyWord(this.Prefix, Reference.Keyword, true, xmlParams));
            // The transform list is given this element's prefix, so its own tags carry the same
            // prefix as the enclosing Reference.
            if (TransformLst != null)
            {
                sb.Append(TransformLst.GetXML(this.Prefix));
            }
            if (Method != null)
            {
                sb.Append(Method.GetXML());
            }
            if (DValue != null)
            {
                sb.Append(DValue.GetXML());
            }
            sb.Append(Utils.GetXMLForKeyWord(this.Prefix, Reference.Keyword, false));

            return sb.ToString();
        }


        /// <summary>
        /// Parsowanie przesłanego pola Reference
        /// </summary>
        /// <param name="refer"></param>
        /// <returns></returns>
        public bool Parse(XmlNode refer, XmlNamespaceManager XMLNs)
        {
            // Clears everything first, so a reused instance reflects only the new node. A null
            // node therefore leaves all fields null and still returns true.
            Id = null;
            RefURI = null;
            RefType = null;
            TransformLst = null;
            DValue = null;
            Method = null;

            if (refer != null)
            {
                // Attribute names are compared exactly and case-sensitively; any other attribute
                // is ignored.
                foreach (XmlAttribute att in refer.Attributes)
                {
                    if (att.Name == "Id")
                    {
                        Id = att.InnerText;
                    }
                    else if (att.Name == "URI")
                    {
                        RefURI = att.InnerText;
                    }
                    else if (att.Name == "Type")
                    {
                        RefType = att.InnerText;
                    }
                }

                // Child lookups use the ds prefix, so the caller's namespace manager must map ds.
                // A missing child is left null, while a child that fails to parse raises
                // NGCException instead of returning false.
                XmlNode transformNode = refer.SelectSingleNode("./ds:Transforms", XMLNs);
                if (transformNode != null)
                {
                    TransformLst = new Transforms();
                    if (!TransformLst.Parse(transformNode, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole Transforms).");
                    }
                }

                XmlNode digestMeth = refer.SelectSingleNode("./ds:DigestMethod", XMLNs);
                if (digestMeth != null)
                {
                    this.Method = new DigestMethod();
                    if (!Method.Parse(digestMeth, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole DigestMethod).");
                    }
                }
                XmlNode digestValue = refer.SelectSingleNode("./ds:DigestValue", XMLNs);
                if (digestValue != null)
                {
                    this.DValue = new DigestValue();
                    if (!DValue.Parse(digestValue, XMLNs))
                    {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole DigestValue).");
                    }
                }

            }
            return true;
        }
    }
}
