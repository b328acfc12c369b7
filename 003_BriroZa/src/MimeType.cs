using System.Text;
using System.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa reprezentująca element MimeType
	/// </summary>
	public class MimeType:XObject
	{
		/// <summary>
		/// Nagłówek dla elementu MimeType
		/// </summary>
		private const string Keyword = "MimeType";

		/// <summary>
		/// Właściwość odpowiadająca za typ
		/// </summary>
		private string mType;

		public const string MIME_TextXML = "text/xml";

		public const string MIME_OctetStream = "application/octet-stream";

		/// <summary>
		/// Konstruktor klasy MimeType
		/// </summary>
		public MimeType()
		{
			// When no type is given, the text/xml type is used.
			mType = MimeType.MIME_TextXML;
		}

		public MimeType(bool bBinary)
		{
			if (bBinary)
				mType = MimeType.MIME_OctetStream;
			else
				mType = MimeType.MIME_TextXML;
		}

		/// <summary>
		/// Konstruktor z parametrem mimetype
		/// </summary>
		/// <param name="mtype">Typ mime</param>
		public MimeType(string mtype)
		{
			this.SetIssuer(mtype);
		}

		/// <summary>
		/// Metoda ustawiająca typ mime
		/// </summary>
		/// <param name="mtype">Typ mime</param>
		public void SetIssuer(string mtype)
		{
			this.mType = mtype;
		}

		/// <summary>
		/// Metoda obliczająca kod XML reprezentujący typ MimeType
		/// </summary>
		/// <returns>Kod XML reprezentujący typ MimeType</returns>
		public string GetXML()
		{
			StringBuilder strb = new StringBuilder();
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, MimeType.Keyword, true));
			// The type is appended unescaped; after a Parse of a node without text, or a null
			// argument, this writes an empty element.
			strb.Append(this.mType);
			strb.Append(Utils.GetXMLForKeyWord(this.XAdES_Prefix, MimeType.Keyword, false));
			return strb.ToString();
		}

		/// <summary>
		/// Metoda parsująca w dokumencie znacznik MimeType
		/// </summary>
		/// <param name="mimeTypeNode">Wskaźnik na element MimeType w dokumecnie</param>
		/// <param name="xMLNs">Obsługa przestrzeni nazw dokumentu</param>
		/// <returns>True jeśli metoda zakończy się powodzeniem</returns>
		public bool Parse(XmlNode mimeTypeNode, XmlNamespaceManager xMLNs)
		{
			this.mType = null;
			if (mimeTypeNode != null)
			{
				this.mType = mimeTypeNode.InnerText;
			}
			return true;
		}
	}
}
