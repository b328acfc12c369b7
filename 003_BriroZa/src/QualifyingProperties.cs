using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace BriroZa
{
	/// <summary>
	/// Klasa reprezentująca element QualifyingProperties
	/// </summary>
	public class QualifyingProperties:XObject
	{
		/// <summary>
		/// Nagłówek dla elementu QualifyingProperties
		/// </summary>
		private const string Keyword = "QualifyingProperties";

		/// <summary>
		/// Właściwość przechowująca adres
		/// </summary>
		private string Target;
		
		/// <summary>
		/// Właściwość zawierająca dane podpisane typu SignedProperties
		/// </summary>
		public SignedProperties sigProp;

		/// <summary>
		/// Właściwość zawierająca dane niepodpisane typu UnsignedProperties
		/// </summary>
		public UnsignedProperties unsigProp;
		
		/// <summary>
		/// Konstruktor klasy
		/// </summary>
		public QualifyingProperties()
		{
		}

		/// <summary>
		/// Konstruktor parametryczny klasy
		/// </summary>
		/// <param name="id">Atrybut target</param>
		public QualifyingProperties(string id)
		{
			// The Target attribute is a same-document reference, so "#" is prepended; an id of
			// "S1" gives "#S1".
			this.Target = "#"+id;
		}

		/// <summary>
		/// Metoda ustawiająca wartość właściwości sigProp
		/// </summary>
		/// <param name="spr">Właściwość SignedProperties</param>
		public void SetSignedProperties(SignedProperties spr)
		{
			this.sigProp = spr;
		}

		/// <summary>
		/// Oblicza skrót dla właściwości SignedProperties
		/// </summary>
		/// <param name="alg">Algorytm użyty do obliczenia skrótu</param>
		/// <param name="cert">Certyfikat kwalifikowany zawierający dane</param>
		/// <returns></returns>
		public string GetSignedHash(DigestAlorithms.DigestAlgorithm alg, X509Certificate2 cert)
		{
			string hash = null;
			// The declaration of the ds namespace is included so the fragment can be loaded and
			// queried on its own.
			string sXML = this.GetXML(true);
			if (!string.IsNullOrEmpty(sXML))
			{
				XmlDocument doc = new XmlDocument();
				// Whitespace must be kept, or the canonical bytes and so the digest would differ
				// from what a verifier computes.
				doc.PreserveWhitespace = true;
				doc.LoadXml(sXML);
				XmlNamespaceManager namespaceMng = new XmlNamespaceManager(doc.NameTable);
				namespaceMng.AddNamespace(this.Prefix, XObject.NS_XmlDSig);
				namespaceMng.AddNamespace(this.XAdES_Prefix, XObject.NS_Xades132);
				XmlNode NodeQu = doc.SelectSingleNode("//" + this.XAdES_Prefix + ":QualifyingProperties", namespaceMng);
				if (NodeQu != null)
				{
					// The path starts with "//", so this searches the whole document rather than
					// only below NodeQu; the first SignedProperties found is used.
					XmlNode Node = NodeQu.SelectSingleNode("//" + this.XAdES_Prefix + ":SignedProperties", namespaceMng);
					if (Node != null)
					{
						// Line endings are normalised to LF before canonicalising, as an XML
						// parser would, so the digest does not depend on the platform's newline.
						string dat = Node.OuterXml.Replace("\r\n", "\n");
						XmlDocument doc2 = new XmlDocument();
						doc2.PreserveWhitespace = true;
						doc2.LoadXml(dat);
						// Exclusive canonicalisation without comments; the hash is taken over
						// these canonical bytes, not over the text as written.
						System.Security.Cryptography.Xml.XmlDsigExcC14NTransform c14 = new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform(false);
						c14.Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
						c14.LoadInput(doc2);
						byte[] btmp = ((System.IO.MemoryStream)c14.GetOutput(typeof(System.IO.Stream))).ToArray();
						hash = Convert.ToBase64String(DigestAlorithms.ComputeHash(alg, btmp));
					}
				}
			}
			// This is null when the XML has no SignedProperties, so callers must check for it.
			return hash;
		}

		/// <summary>
		/// Parsuje znacznik QualifyingProperties
		/// </summary>
		/// <param name="qualifyingPropertiesNode">Wskaźnik dla znacznika QualifyingProperties</param>
		/// <param name="xMLNs">Obsługa przestrzeni nazw XML</param>
		/// <returns>True jeśli operacja przebiegnie poprawnie</returns>
		public bool Parse(XmlNode qualifyingPropertiesNode, XmlNamespaceManager xMLNs)
		{

			this.Target = null;
			this.sigProp = null;
			this.unsigProp = null;
			if (qualifyingPropertiesNode != null)
			{
				foreach (XmlAttribute item in qualifyingPropertiesNode.Attributes)
				{
					if (item.Name == "Target")
						this.Target = item.Value;
				}


				// The "xades" prefix is hard-coded, so the caller's namespace manager must map it,
				// whatever XAdES_Prefix holds.
				XmlNode n = qualifyingPropertiesNode.SelectSingleNode("./xades:SignedProperties", xMLNs);
				if (n != null)
				{
					this.sigProp = new SignedProperties();
					if (!this.sigProp.Parse(n, xMLNs))
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole SignedProperties).");
				}
				XmlNode n2 = qualifyingPropertiesNode.SelectSingleNode("./xades:UnsignedProperties", xMLNs);
				if (n2 != null)
				{
					this.unsigProp = new UnsignedProperties();
					if (!this.unsigProp.Parse(n2, xMLNs))
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole UnsignedProperties).");
				}
			}
			return true;
		}

		/// <summary>
		/// Metoda ustawiająca właściwość UnsignedProperties
		/// </summary>
		/// <param name="unsi">Właściwość typu UnsignedProperties</param>
		public void SetUnsignedProperties(UnsignedProperties unsi)
		{
			this.unsigProp = unsi;
		}

		/// <summary>
		/// Metoda obliczająca kod XML reprezentujący typ QualifyingProperties
		/// </summary>
		/// <returns>Kod XML reprezentujący typ QualifyingProperties</returns>
		public string GetXML()
		{
			return this.GetXML(false);
		}

		/// <summary>
		/// Metoda obliczająca kod XML reprezentujący typ QualifyingProperties
		/// </summary>
		/// <param name="bIncludeNS">Określa czy ma być dołączona przestrzeń nazw podpisu XML</param>
		/// <returns>Kod XML reprezentujący typ QualifyingProperties</returns>
		public string GetXML(bool bIncludeNS)
		{
			StringBuilder strb = new StringBuilder();
			// The XAdES namespace is always declared on this element, so the fragment can be
			// parsed on its own.
			string sNS = Utils.GetXMLForStringAttribute("xmlns:"+this.XAdES_Prefix, XObject.NS_Xades132);
			// A Target that was never set is passed here as null; what the attribute then looks
			// like depends on GetXMLForStringAttribute.
			string sTarget = Utils.GetXMLForStringAttribute("Target", Target);
			string sAttr = sNS + " " + sTarget;
			if(bIncludeNS)
				sAttr+= " " + Utils.GetXMLForStringAttribute("xmlns:" + this.Prefix, XObject.NS_XmlDSig);
			string head = Utils.GetXMLForKeyWord(this.XAdES_Prefix, QualifyingProperties.Keyword, true, sAttr);
			strb.Append(head);
			// Signed properties are written before unsigned ones; this order matches the order in
			// which Parse reads them.
			if (sigProp != null)
				strb.Append(sigProp.GetXML(bIncludeNS));
			if (unsigProp != null)
				strb.Append(unsigProp.GetXML());
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, QualifyingProperties.Keyword, false));
			return strb.ToString();
		}
	}
}
