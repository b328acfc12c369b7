/*
 * Builds and reads the SignerRole element of a XAdES signature, which holds one claimed-roles list
 * and one certified-roles list. The constructor creates both lists empty so the Add methods can
 * append to them. GetXML writes an opening tag, then each list that is non-null and non-empty,
 * then the closing tag. Parse replaces both lists and leaves null any list whose child element is
 * absent.
 */
using System.Linq;
using System.Text;
using System.Xml;

namespace BriroZa {
    public class SignerRole : XObject {
        private const string Keyword = "SignerRole";

        public ClaimedRoles clmRolesList;
        public CertifiedRoles crtRoleList;

        public SignerRole() {
            Init();
        }

        private void Init() {
            clmRolesList = new ClaimedRoles();
            crtRoleList = new CertifiedRoles();
        }

        public void AddClaimedRole(ClaimedRole role) {
            clmRolesList.AddClaimedRole(role);
        }

        public void AddClaimedRole(string role) {
            clmRolesList.AddClaimedRole(role);
        }

        public void AddCertifiedRole(CertifiedRole role) {
            crtRoleList.AddCertifiedRole(role);
        }

        public void AddCertifiedRole(string role) {
            crtRoleList.AddCertifiedRole(role);
        }

        public string GetXML() {
            StringBuilder xml = new StringBuilder();

            xml.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, true));

            // A null or empty list is skipped, so a new object with nothing added yields only the
            // empty SignerRole wrapper.
            if (clmRolesList != null && clmRolesList.GetSize() > 0) {
                xml.Append(clmRolesList.GetXML());
            }
            
            if (crtRoleList != null && crtRoleList.GetSize() > 0) {
                xml.Append(crtRoleList.GetXML());
            }

            xml.Append(Utils.GetXMLForKeyWord(XAdES_Prefix, Keyword, false));

            return xml.ToString();
        }

        public bool Parse(XmlNode signerRoleNode, XmlNamespaceManager xMLNs) {
            // Clearing first means a list whose element is missing from the node stays null rather
            // than keeping earlier contents, and GetXML's null checks cover that case.
            clmRolesList = null;
            crtRoleList = null;

            if (signerRoleNode != null) {
                // The xades prefix must be mapped in xMLNs, and only the first matching direct
                // child is used.
                XmlNode cRolesNode = signerRoleNode.SelectSingleNode("./xades:ClaimedRoles", xMLNs);
                // ClaimedRoles - opcjonalne (pojedyncze)
                if (cRolesNode != null) {

                    clmRolesList = new ClaimedRoles();

                    if (!clmRolesList.Parse(cRolesNode, xMLNs)) {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole ClaimedRoles).");
                    }
                }

                XmlNode crtRolesNode = signerRoleNode.SelectSingleNode("./xades:CertifiedRoles", xMLNs);
                // CertifiedRoles - opcjonalne (pojedyncze)
                if (crtRolesNode != null) {

                    crtRoleList = new CertifiedRoles();

                    if (!crtRoleList.Parse(crtRolesNode, xMLNs)) {
                        throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole CertifiedRoles).");
                    }
                }
            }

            // Returns true even for a null node, because a failed child parse raises NGCException
            // instead of returning false.
            return true;
        }
    }
}
