/*
 * Keeps claimed roles as an ordered list under a XAdES ClaimedRoles element. Strings passed to
 * AddClaimedRole are wrapped in ClaimedRole objects. GetXML writes every role element inside the
 * container in list order, and Parse replaces the list with the roles found under a node.
 */
namespace BriroZa
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    public class ClaimedRoles : XObject
    {
        private const string Keyword = "ClaimedRoles";
        /// <summary>
        /// Stays null until the first add or a Parse of a non-null node. GetSize and GetXML both
        /// treat null as no roles, and GetXML still writes the empty container.
        /// </summary>
        public List<ClaimedRole> clmRoleList;

        public void AddClaimedRole(ClaimedRole role)
        {
            if (this.clmRoleList == null)
            {
                this.clmRoleList = new List<ClaimedRole>();
            }
            this.clmRoleList.Add(role);
        }

        public void AddClaimedRole(string role)
        {
            this.AddClaimedRole(new ClaimedRole(role));
        }

        /// <summary>
        /// A null list counts as 0, so a fresh object reports 0, and after two adds it reports 2.
        /// </summary>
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
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "ClaimedRoles", true));
            if (this.clmRoleList != null)
            {
                foreach (ClaimedRole role in this.clmRoleList)
                {
                    builder.Append(role.GetXML());
                }
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "ClaimedRoles", false));
            return builder.ToString();
        }

        /// <summary>
        /// The earlier list is dropped before reading. A failing child raises NGCException and
        /// stops the loop, which leaves the roles parsed so far in the list.
        /// </summary>
        public bool Parse(XmlNode ClaimedRolesNode, XmlNamespaceManager xMLNs)
        {
            this.clmRoleList = null;
            if (ClaimedRolesNode != null)
            {
                // The name carries the xades prefix, so ClaimedRole children in the XAdES
                // namespace are selected.
                XmlNodeList list = ClaimedRolesNode.SelectNodes("./xades:ClaimedRole", xMLNs);
                if (list != null)
                {
                    this.clmRoleList = new List<ClaimedRole>();
                    foreach (XmlNode node in list)
                    {
                        ClaimedRole item = new ClaimedRole();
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
