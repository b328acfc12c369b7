using System.Text;
using System.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa odpowiadająca elementowi IssuerSerial
	/// </summary>
	public class IssuerSerial:XObject
	{
		/// <summary>
		/// Nagłówek dla elementu IssuerSerial
		/// </summary>
		private const string Keyword = "IssuerSerial";

		/// <summary>
		/// Właściwość przechowująca informację o wystawcy
		/// </summary>
		public X509IssuerName x509issuername;

		/// <summary>
		/// Właściwość przechowująca informacje o numerze seryjnym
		/// </summary>
		public X509SerialNumber x509serial;

		/// <summary>
		/// Kontruktor domyślny klasy
		/// </summary>
		public IssuerSerial()
		{
		}

		/// <summary>
		/// Metoda ustawiająca informację o wystawcy
		/// </summary>
		/// <param name="issuer">Informacja o wystawcy</param>
		public void SetIssuerName(string issuer)
		{
			this.x509issuername = new X509IssuerName(issuer);
		}

		/// <summary>
		/// Metoda ustawiająca informację o numerze seryjnym
		/// </summary>
		/// <param name="serial">Informacja o numerze seryjnym</param>
		public void SetSerial(string serial)
		{
			this.x509serial = new X509SerialNumber(serial);
		}

		/// <summary>
		/// Metoda obliczająca kod XML reprezentujący typ IssuerSerial
		/// </summary>
		/// <returns>Kod XML reprezentujący typ IssuerSerial</returns>
		public string GetXML()
		{
			// Each child is written only if it is set; the issuer name always comes before the
			// serial number.
			StringBuilder strb = new StringBuilder();
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, IssuerSerial.Keyword, true));
			if (this.x509issuername != null)
				strb.Append(this.x509issuername.GetXML());
			if (this.x509serial != null)
				strb.Append(this.x509serial.GetXML());
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, IssuerSerial.Keyword, false));
			return strb.ToString();
		}

		/// <summary>
		/// Metoda parsująca w dokumencie znacznik IssuerSerial
		/// </summary>
		/// <param name="IssuerSerialNode">Wskaźnik na element IssuerSerial w dokumencie</param>
		/// <param name="xMLNs">Obsługa przestrzeni nazw dokumentu</param>
		/// <returns>True jeśli metoda zakończy się powodzeniem</returns>
		public bool Parse(XmlNode IssuerSerialNode, XmlNamespaceManager xMLNs)
		{
			// Both children are cleared first, so any child missing from the node stays null after
			// parsing.
			this.x509issuername = null;
			this.x509serial = null;
			if (IssuerSerialNode != null)
			{
				// The query relies on the caller's namespace manager defining the "ds" prefix;
				// without it, SelectSingleNode throws.
				XmlNode ssub = IssuerSerialNode.SelectSingleNode("./ds:X509IssuerName", xMLNs);
				if (ssub != null)
				{
					this.x509issuername = new X509IssuerName();
					if (!this.x509issuername.Parse(ssub, xMLNs))
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole X509IssuerName).");
				}
				XmlNode ssub2 = IssuerSerialNode.SelectSingleNode("./ds:X509SerialNumber", xMLNs);
				if (ssub2 != null)
				{
					this.x509serial = new X509SerialNumber();
					if (!this.x509serial.Parse(ssub2, xMLNs))
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole X509SerialNumber).");
				}
			}
			return true;
		}
	}
}
