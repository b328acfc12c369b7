namespace BriroZa
{
    using System.Text;
    using System.Xml;

    /// <summary>
    /// xades:CertifiedRole, which carries a role string as its element text.
    /// </summary>
    public class CertifiedRole : XObject
    {
        private const string Keyword = "CertifiedRole";
        private string Role;

        public CertifiedRole()
        {
        }

        public CertifiedRole(string role)
        {
            this.SetCertifiedRole(role);
        }

        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertifiedRole", true));
            // The role text is escaped before it is appended, so characters such as '<'
            // or '&' in it stay text. A null or empty role gives an empty element.
            if (!string.IsNullOrEmpty(this.Role))
            {
                builder.Append(System.Security.SecurityElement.Escape(this.Role));
            }
            builder.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, "CertifiedRole", false));
            return builder.ToString();
        }

        public bool Parse(XmlNode CertifiedRoleNode, XmlNamespaceManager XMLNs)
        {
            this.Role = null;
            if (CertifiedRoleNode != null)
            {
                // InnerText collects all descendant text, so any nested markup is flattened into
                // the role.
                this.Role = CertifiedRoleNode.InnerText;
            }
            return true;
        }

        private void SetCertifiedRole(string role)
        {
            this.Role = role;
        }
    }
}
