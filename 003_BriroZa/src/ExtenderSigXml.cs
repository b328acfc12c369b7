using System.Xml;
using System.Security.Cryptography.Xml;

namespace BriroZa
{
    /// <summary>
    /// SignedXml weryfikujący podpis w obrębie całego dokumentu (XMLDSigBase.XMLDSIG_Verify).
    /// </summary>
    public class ExtenderSigXml : SignedXml
    {
        public ExtenderSigXml(XmlDocument document) : base(document)
        {
        }
    }
}
