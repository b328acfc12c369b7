using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;


namespace BriroZa
{
	/// <summary>
	/// Klasa obsługująca element EncapsulatedX509Certificate
	/// </summary>
	public class EncapsulatedX509Certificate:XObject
	{
		/// <summary>
		/// Nagłówek dla EncapsulatedX509Certificate
		/// </summary>
		private const string Keyword = "EncapsulatedX509Certificate";

		/// <summary>
		/// Właściwość przechowująca wartość X509Certificate w postaci zakodowanej [Base64]
		/// </summary>
		public string X509CertificateValue;

		/// <summary>
		/// Konstruktor domyślny klasy
		/// </summary>
		public EncapsulatedX509Certificate()
		{

		}
		
		/// <summary>
		/// Konstruktor z danymi certyfikatu
		/// </summary>
		/// <param name="cer">Obiekt reprezentujący certyfikat</param>
		public EncapsulatedX509Certificate(X509Certificate2 cer)
		{
			this.SetEncapsulatedX509CertificateVal(cer);
		}

		/// <summary>
		/// Metoda ustawiająca wartość elementu EncapsulatedX509Certificate
		/// </summary>
		/// <param name="cer">Obiekt reprezentujący certyfikat</param>
		public void SetEncapsulatedX509CertificateVal(X509Certificate2 cer)
		{
			// A null certificate leaves any earlier value in place.
			if (cer != null)
				this.X509CertificateValue = Convert.ToBase64String(cer.GetRawCertData());
		}

		/// <summary>
		///  Metoda ustawiająca wartość elementu EncapsulatedX509Certificate
		/// </summary>
		/// <param name="sHashVal">Wartość skrótu certyfikatu</param>
		public void SetEncapsulatedX509CertificateVal(string sHashVal)
		{
			// The string is stored as given, with no Base64 check.
			this.X509CertificateValue = sHashVal;
		}

		/// <summary>
		/// Metoda generująca definicje XML elementu EncapsulatedX509Certificate
		/// </summary>
		/// <returns></returns>
		public string GetXML()
		{
			StringBuilder strb = new StringBuilder();
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, EncapsulatedX509Certificate.Keyword, true));
			if (!String.IsNullOrEmpty(this.X509CertificateValue))
			{
				// AppendFormat treats the value as a format string; Base64 has no braces, so it is
				// copied unchanged.
				strb.AppendFormat(this.X509CertificateValue);
			}
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, EncapsulatedX509Certificate.Keyword, false));
			return strb.ToString();
		}

		/// <summary>
		/// Zwraca parametry z dokumentu XML odpowiadające elementowi EncapsulatedX509Certificate
		/// </summary>
		/// <param name="EncapsulatedX509CertificateNode">Wskaźnik w kodzie XML dla elementy EncapsulatedX509Certificate</param>
		/// <param name="xMLNs">Obsługa przestrzeni nazw kodu XML</param>
		/// <returns>True jeśli metoda przebiegnie poprawnie</returns>
		public bool Parse(XmlNode EncapsulatedX509CertificateNode, XmlNamespaceManager xMLNs)
		{
			// A missing node leaves the value null, and GetXML then writes an empty element.
			this.X509CertificateValue = null;
			if (EncapsulatedX509CertificateNode != null)
			{
				this.X509CertificateValue = EncapsulatedX509CertificateNode.InnerText;
			}
			return true;
		}
	}
}
