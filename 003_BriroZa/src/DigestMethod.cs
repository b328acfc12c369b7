using System.Xml;

namespace BriroZa
{
	/// <summary>
	///  Klasa obsługująca typ [DigestMethod]
	/// </summary>
	public class DigestMethod:XObject
	{
		/// <summary>
		/// Nagłówek dla typu DigestMethod
		/// </summary>
		private const string Keyword = "DigestMethod";

		/// <summary>
		/// Właściwość Algorithm zawierająca rodzaj algorytmu kodowania
		/// </summary>
		public string Algorithm = DigestAlorithms.SHA1;

		/// <summary>
		/// Konstruktor domyślny klasy
		/// </summary>
		public DigestMethod()
		{

		}

		/// <summary>
		/// Konstruktor klasy ustawiający wybrany algorytm (w formie URN)
		/// </summary>
		/// <param name="algo">Algorytm do ustawienia (w formie URN)</param>
		public DigestMethod(string algo)
		{
			// An unrecognised URI is ignored, so Algorithm keeps its SHA-1 default.
			this.SetMethod(algo);
		}

		/// <summary>
		/// Konstruktor klasy ustawiający wybrany algorytm (w formie enumeracji)
		/// </summary>
		/// <param name="alg">Algorytm do ustawienia (w formie enumeracji)</param>
		public DigestMethod(DigestAlorithms.DigestAlgorithm alg)
		{
			this.SetMethod(alg);
		}

		/// <summary>
		/// Metoda ustawiająca metodę skrótu
		/// </summary>
		public void SetMethod(DigestAlorithms.DigestAlgorithm alg)
		{
			this.Algorithm = DigestAlorithms.GetDigestAlgorithmName(alg);
		}

		/// <summary>
		/// Metoda ustawiająca Algorytm skrótu w formie URN
		/// </summary>
		/// <param name="algo">Algorytm w formie URN</param>
		public void SetMethod(string algo)
		{
			// Only the five known URIs are accepted; any other value leaves the previous algorithm
			// in place with no error.
			if (algo == DigestAlorithms.SHA1 || algo == DigestAlorithms.SHA224 || algo == DigestAlorithms.SHA256 || algo == DigestAlorithms.SHA384 || algo == DigestAlorithms.SHA512)
			{
				this.Algorithm = algo;
			}
		}

		/// <summary>
		/// Metoda obliczająca kod XML dla klasy DigestMethod
		/// </summary>
		/// <returns></returns>
		public string GetXML()
		{
			return Utils.GetXMLForKeyWordSolo(this.Prefix, DigestMethod.Keyword, Utils.GetXMLForStringAttribute("Algorithm", Algorithm));
		}

		/// <summary>
		/// Metoda parsująca w kodzie XML klasy typu [DigestMethod]
		/// </summary>
		/// <param name="digestMethodNode">Odpowiada znacznikowi [DigestMethod]</param>
		/// <param name="XMLNs">Obsługuje prefiksy XML</param>
		/// <returns>True jeśli metoda zakończy się poprawnie</returns>
		public bool Parse(XmlNode digestMethodNode, XmlNamespaceManager XMLNs)
		{
			// Parsing clears the default, so a missing node or missing attribute leaves Algorithm
			// null rather than SHA-1, and the method still returns true.
			this.Algorithm = null;
			if (digestMethodNode != null)
			{
				foreach (XmlAttribute item in digestMethodNode.Attributes)
				{
					if (item.Name == "Algorithm")
						this.Algorithm = item.InnerText;
				}
				return true;
			}
			else
				return true;
		}
	}
}
