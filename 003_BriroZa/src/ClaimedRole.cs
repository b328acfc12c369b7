/*
 * Holds one claimed role as plain text inside a XAdES ClaimedRole element. The text comes from the
 * string constructor or from Parse, which takes the node's inner text. GetXML writes the text back
 * escaped, so the role "A & B" appears as "A &amp; B" in the XML and reads back as "A & B".
 */
namespace BriroZa
{
    using System.Text;
    using System.Xml;

    public class ClaimedRole : XObject
    {
        private const string Keyword = "ClaimedRole";
        private string Role;

        public ClaimedRole()
        {
        }

        public ClaimedRole(string role)
        {
            this.SetClaimedRole(role);
        }

        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "ClaimedRole", true));
            // The role text is written with XML escaping. A null or empty role produces an empty
            // element.
            if (!string.IsNullOrEmpty(this.Role))
            {
                builder.Append(System.Security.SecurityElement.Escape(this.Role));
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "ClaimedRole", false));
            return builder.ToString();
        }

        /// <summary>
        /// A null node leaves Role null. InnerText joins the text of all descendants, so any nested
        /// markup is flattened into one string.
        /// </summary>
        public bool Parse(XmlNode ClaimedRoleNode, XmlNamespaceManager XMLNs)
        {
            this.Role = null;
            if (ClaimedRoleNode != null)
            {
                this.Role = ClaimedRoleNode.InnerText;
            }
            return true;
        }

        private void SetClaimedRole(string role)
        {
            this.Role = role;
        }
    }
}
