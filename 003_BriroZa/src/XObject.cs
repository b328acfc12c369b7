/*
 * Holds the XML signature and XAdES namespace URIs and changeable prefixes for derived element
 * classes. The XPath subclass writes its query between an opening and a closing tag that use the
 * signature prefix, and reads the query back from a node's text.
 */
using System;
using System.Xml;
using System.Text;
using System.Security.Cryptography.Xml;
using System.Xml.Xsl;
namespace BriroZa
{	
	/// <summary>
	/// Base class for XML signature objects with configurable namespace prefixes.
	/// </summary>
	public class XObject
	{
		protected const String NS_SignedProperties = "http://uri.etsi.org/01903#SignedProperties";
		protected const String NS_XmlDSig = "http://www.w3.org/2000/09/xmldsig#";
		protected const String NS_Xades141 = "http://uri.etsi.org/01903/v1.4.1#";
		protected const String NS_Xades132 = "http://uri.etsi.org/01903/v1.3.2#";

		protected string Prefix = "ds";
		protected string XAdES_Prefix = "xades";
		protected string XAdES141_Prefix = "xades141";

		public XObject()
		{
		}
		
		public void SetPrefix(String prefix)
		{
			Prefix = prefix;
		}
		public void SetXadesPrefix(String prefix)
		{
			XAdES_Prefix = prefix;
		}
	
	}
	
	/// <summary>
	/// XPath transform element.
	/// </summary>
	public class XPath : XObject
	{
		private const String Keyword = "XPath";
		/// <summary>
		/// The query names the ds prefix literally, so SetPrefix changes the tags but not this
		/// text.
		/// </summary>
		public String XPathQuery="not(ancestor-or-self::ds:Signature)";
		public XPath()
		{
		}
		public string GetXML()
		{
			StringBuilder sb = new StringBuilder();
			
				// Utils is called with true here and with false after the query, so the two calls
				// bracket the query text.
				sb.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, true));
			
			// A null or empty query gives only the two tags.
			if (!String.IsNullOrEmpty(XPathQuery))
				sb.Append(XPathQuery);
			sb.Append(Utils.GetXMLForKeyWord(Prefix, Keyword, false));
			return sb.ToString();
		}
		public bool Parse(XmlNode tnod, XmlNamespaceManager XMLNs)
		{
			// Resetting first means a null node leaves the query null rather than keeping the
			// earlier value. The method returns true in every case.
			XPathQuery = null;
			if (tnod != null)
				XPathQuery = tnod.InnerText;
			return true;
		}
	}
}
