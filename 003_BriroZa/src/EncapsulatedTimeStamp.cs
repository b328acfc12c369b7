using System;
using System.Text;
using System.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa reprezentująca element [EncapsulatedTimeStamp]
	/// </summary>
	public class EncapsulatedTimeStamp:XObject
	{
		/// <summary>
		/// Nagłówek dla elementu [EncapsulatedTimeStamp]
		/// </summary>
		private const string Keyword = "EncapsulatedTimeStamp";

		/// <summary>
		/// Właściwość obsługująca atrybut atrubut [Id]
		/// </summary>
		public string Id;

		/// <summary>
		/// Właściwość przechowująca znacznik czasu w formacie [Base64]
		/// </summary>
		public string EncodedTSP;

		/// <summary>
		/// Konstruktor domyślny klasy
		/// </summary>
		public EncapsulatedTimeStamp()
		{

		}
		
		/// <summary>
		/// Konstruktor parametryczny klasy
		/// </summary>
		/// <param name="id">Id dla znacznika czasu</param>
		/// <param name="etsp">Znacznik czasu w formacie [Base64]</param>
		public EncapsulatedTimeStamp(string id, string etsp)
		{
			this.SetId(id);
			this.SetTSPValue(etsp);
		}

		/// <summary>
		/// Ustawia znacznik czasu w formacie [Base64]
		/// </summary>
		/// <param name="etsp">Znacznik czasu w kdożu [Base64]</param>
		public void SetTSPValue(string etsp)
		{
			this.EncodedTSP = etsp;
		}

		/// <summary>
		/// Ustawia identyfikator znacznika czasu
		/// </summary>
		/// <param name="id">Identyfkator do ustawienia</param>
		public void SetId(string id)
		{
			this.Id = id;
		}

		/// <summary>
		/// Konstruuje kod XML z elementem [EncapsulatedTimeStamp]
		/// </summary>
		/// <returns>Kod XML</returns>
		public string GetXML()
		{
			return this.GetXML(false);
		}

		/// <summary>
		/// Konstruuje kod XML z elementem [EncapsulatedTimeStamp]
		/// </summary>
		/// <param name="bNoPrefix">Jeśli true kodu bez dodatku ETS-</param>
		/// <returns>Kod XML</returns>
		public string GetXML(bool bNoPrefix)
		{
			StringBuilder strb = new StringBuilder();
			// The "ETS-" prefix is added on output, so an Id read back by Parse already carries
			// it; such an Id is written as it is, without a second prefix.
			string pr = "ETS-";
			if (bNoPrefix)
				pr = "";
			if (this.Id != null && this.Id.StartsWith(pr, StringComparison.Ordinal))
				pr = "";

			string sId = Utils.GetXMLForStringAttribute("Id", pr+this.Id);
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, EncapsulatedTimeStamp.Keyword, true, sId));
			// A null or empty value still yields an element, just an empty one.
			if (!String.IsNullOrEmpty(this.EncodedTSP))
			{
				strb.Append(this.EncodedTSP);
			}
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, EncapsulatedTimeStamp.Keyword, false));
			return strb.ToString();
		}

		/// <summary>
		/// Parsuje znacznik EncapsulatedTimeStamp
		/// </summary>
		/// <param name="encapsulatedTimeStampNode">Wskaźnik na element EncapsulatedTimeStamp</param>
		/// <param name="xMLNs">Obsługa przestrzeni nazw XML</param>
		/// <returns>True jeśli operacja zaakonczy się poprawnie</returns>
		public bool Parse(XmlNode encapsulatedTimeStampNode, XmlNamespaceManager xMLNs)
		{
			// Both fields are cleared first, so a null node gives an object with no Id and no
			// value.
			this.Id = null;
			this.EncodedTSP = null;

			if (encapsulatedTimeStampNode != null)
			{
				foreach (XmlAttribute item in encapsulatedTimeStampNode.Attributes)
				{
					if (item.Name == "Id")
						this.Id = item.Value;
				}
				this.EncodedTSP = encapsulatedTimeStampNode.InnerText;
			}

			return true;
		}
	}
}
