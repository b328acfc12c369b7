using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa reprezentująca element KeyInfo
	/// </summary>
	public class KeyInfo:XObject
	{
		/// <summary>
		/// Nagłówek dla typu KeyInfo
		/// </summary>
		private const string Keyword = "KeyInfo";

		/// <summary>
		/// Właściwość reprezentująca informacje o certyfikacie
		/// </summary>
		public X509Data xData;

		/// <summary>
		/// Konstruktor klasy
		/// </summary>
		public KeyInfo()
		{
		}

		/// <summary>
		/// Konstruktor z ustawieniem certyfikatu
		/// </summary>
		/// <param name="dat">Informacje o certyfikacie</param>
		public KeyInfo(X509Data dat)
		{
			this.SetX509Data(dat);
		}

		/// <summary>
		/// Metoda ustawiająca informację o certyfikacie
		/// </summary>
		/// <param name="dat">Informacja o certyfikacie</param>
		private void SetX509Data(X509Data dat)
		{
			this.xData = dat;
		}

		/// <summary>
		/// Metoda generująca kod XML z elementem KeyInfo
		/// </summary>
		/// <returns>Kod XML z elementem KeyInfo</returns>
		public string GetXML()
		{
			// Writing needs X509Data; an object built with the default constructor throws here
			// until X509Data is set.
			if (this.xData != null)
			{
				StringBuilder strb = new StringBuilder();
				strb.Append(Utils.GetXMLForKeyWord(this.Prefix, KeyInfo.Keyword, true));
				strb.Append(this.xData.GetXML());
				strb.Append(Utils.GetXMLForKeyWord(this.Prefix, KeyInfo.Keyword, false));
				return strb.ToString();
			}
			else
				throw new NGCException("Nie ustawiono wartości KeyInfo.");
		}

		/// <summary>
		/// Metoda parsująca klasę KeyInfo w podanym dokumencie XML
		/// </summary>
		/// <param name="keyInfoNode">Wskaźnik na element w dokumencie odpowiadający typowi KeyInfo</param>
		/// <param name="XMLNs">Obsługa przestrzeni nazw podanego dokumentu</param>
		/// <returns>True jeśli metoda zakończy się powodzeniem</returns>
		public bool Parse(XmlNode keyInfoNode, XmlNamespaceManager XMLNs)
		{
			this.xData = null;
			if (keyInfoNode != null)
			{
				// Only the first X509Data child is read; any further ones are ignored.
				XmlNode n = keyInfoNode.SelectSingleNode("./ds:X509Data", XMLNs);
				if (n != null)
				{
					this.xData = new X509Data();
					if (!this.xData.Parse(n, XMLNs))
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole X509Data).");
				}
			}
			return true;
		}
	}
}
