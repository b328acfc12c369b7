using System;
using System.Text;
using System.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa obsługująca typ [DigestValue]
	/// </summary>
	public class DigestValue:XObject
	{
		/// <summary>
		/// Nagłówek typu
		/// </summary>
		public const string Keyword = "DigestValue";

		/// <summary>
		/// Właściwość przechowująca wartość skrótu w formacie [Base64]
		/// </summary>
		public string Hash;

		/// <summary>
		/// Konstruktor domyślny klasy
		/// </summary>
		public DigestValue()
		{

		}

		/// <summary>
		/// Konstruktor ustawiający wartość skrótu
		/// </summary>
		/// <param name="digest">Obliczony skrót binarny</param>
		public DigestValue(byte[] digest)
		{
			// A null digest makes Convert.ToBase64String throw.
			this.Hash = Convert.ToBase64String(digest);
		}

		/// <summary>
		/// Konstruktor ustawiający wartość skrótu
		/// </summary>
		/// <param name="shash">Obliczony skrót w formacie [Base64]</param>
		public DigestValue(string shash)
		{
			this.Hash = shash;
		}

		/// <summary>
		/// Kontruktor ustawiający skrót
		/// </summary>
		/// <param name="alg">Algorytm skrótu</param>
		/// <param name="msg">Wiadomość do obliczenia skrótu</param>
		public DigestValue(DigestAlorithms.DigestAlgorithm alg, byte[] msg)
		{
			byte[] tmp = null;
			tmp = DigestAlorithms.ComputeHash(alg, msg);
			// If no hash was produced, Hash stays null and a later GetXML throws.
			if (tmp != null)
				this.Hash = Convert.ToBase64String(tmp);
		}

		/// <summary>
		/// Metoda obliczająca kod XML zawierający definicję obiektu DigestValue
		/// </summary>
		/// <returns>Kod XML zawierający reprezentację klasy DigestValue</returns>
		public string GetXML()
		{
			// An empty value is rejected rather than written as an empty element.
			if (!String.IsNullOrEmpty(this.Hash))
			{
				StringBuilder strb = new StringBuilder();
				strb.Append(Utils.GetXMLForKeyWord(this.Prefix, DigestValue.Keyword, true));
				if (!string.IsNullOrEmpty(this.Hash))
					strb.Append(this.Hash);
				strb.Append(Utils.GetXMLForKeyWord(this.Prefix, DigestValue.Keyword, false));
				return strb.ToString();
			}
			else
				throw new NGCException("Nie ustawiono wartości skrótu w DigestValue.");
		}

		/// <summary>
		/// Metoda parsująca typ [DigestValue]
		/// </summary>
		/// <param name="digestValueNode">Node w kodzie XML odpowiadający typoowi [DigestValue]</param>
		/// <param name="XMLNs">Obsługa przestrzeni nazw</param>
		/// <returns>True jeśli operacja zakończy się poprawnie</returns>
		public bool Parse(XmlNode digestValueNode, XmlNamespaceManager XMLNs)
		{
			// A null node leaves Hash null and still reports success.
			this.Hash = null;
			if (digestValueNode != null)
			{
				this.Hash = digestValueNode.InnerText;
			}
			return true;
		}
	}
}
