/*
 * Collects certified roles under a XAdES CertifiedRoles element, in the order they were added or
 * found. Roles can be added as objects or as strings, and each string is wrapped in a new
 * CertifiedRole. GetXML writes each role's own element inside the container, and Parse rebuilds
 * the list from a node.
 */
namespace BriroZa
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    public class CertifiedRoles : XObject
    {
        private const string Keyword = "CertifiedRoles";
        /// <summary>
        /// Starts null. GetSize reports 0 for null, so callers can test for no roles without a null
        /// check, and GetXML still writes an empty container.
        /// </summary>
        public List<CertifiedRole> clmRoleList;

        public void AddCertifiedRole(CertifiedRole role)
        {
            if (this.clmRoleList == null)
            {
                this.clmRoleList = new List<CertifiedRole>();
            }
            this.clmRoleList.Add(role);
        }

        /// <summary>
        /// AddCertifiedRole("x") wraps the text in a CertifiedRole and appends it, with the same
        /// result as passing that object to the other overload.
        /// </summary>
        public void AddCertifiedRole(string role)
        {
            this.AddCertifiedRole(new CertifiedRole(role));
        }

        public int GetSize()
        {
            if (this.clmRoleList == null)
            {
                return 0;
            }
            return this.clmRoleList.Count;
        }

        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertifiedRoles", true));
            if (this.clmRoleList != null)
            {
                foreach (CertifiedRole role in this.clmRoleList)
                {
                    builder.Append(role.GetXML());
                }
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertifiedRoles", false));
            return builder.ToString();
        }

        /// <summary>
        /// Any earlier list is discarded first. A null node leaves the list null, so GetSize then
        /// returns 0. A child whose Parse fails raises NGCException and leaves the roles read so
        /// far in the list.
        /// </summary>
        public bool Parse(XmlNode CertifiedRolesNode, XmlNamespaceManager xMLNs)
        {
            this.clmRoleList = null;
            if (CertifiedRolesNode != null)
            {
                // The XPath carries the xades prefix, so it matches CertifiedRole children in the XAdES
                // namespace.
                XmlNodeList list = CertifiedRolesNode.SelectNodes("./xades:CertifiedRole", xMLNs);
                if (list != null)
                {
                    this.clmRoleList = new List<CertifiedRole>();
                    foreach (XmlNode node in list)
                    {
                        CertifiedRole item = new CertifiedRole();
                        if (!item.Parse(node, xMLNs))
                        {
                            throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CertifiedRoles).");
                        }
                        this.clmRoleList.Add(item);
                    }
                }
            }
            return true;
        }
    }
}
