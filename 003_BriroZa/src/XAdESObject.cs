using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography.Xml;
using System.Xml;


namespace BriroZa
{
	/// <summary>
	/// Reprezentuje obiekt XAdES
	/// </summary>
	public class XadesObject : XObject
	{

		#region Stałe
		/// <summary>
		/// Słowo kluczowe XML na początek tag XO (Object)
		/// </summary>
		private const string Keyword = "Object";
		#endregion

		#region Pola

		/// <summary>
		/// Id obiektu
		/// </summary>
		private String Id;
		#endregion

		#region Właściwości

		/// <summary>
		/// QualifyingProperties wewntątrz Object
		/// </summary>
		public QualifyingProperties QProp;
		#endregion

		#region Konstruktory

		/// <summary>
		/// Konstruktor domyślny
		/// </summary>
		public XadesObject()
			: base()
		{
		}

		/// <summary>
		/// Konstruktor z ustawieniem identyfikatora
		/// </summary>
		/// <param name="id">Identyfikator</param>
		public XadesObject(String id)
			: this()
		{
			// This Id is written to the Object and used for QualifyingProperties, linking them to
			// the signature.
			this.Id = id;
		}
		#endregion

		#region Publiczne metody

		/// <summary>
		/// Ustawienie właściwości kwalifikacyjnych XAdES
		/// </summary>
		/// <param name="qp">Obiekt właściwości kwalifikacyjnych QualifyingProperties</param>
		public void SetQualifyingProperties(QualifyingProperties qp)
		{
			this.QProp = qp;	
		}

		/// <summary>
		/// Pobranie reprezentacji XML obiektu Object z XAdES
		/// </summary>
		/// <returns>Reprezentacja Object w XAdES</returns>
		public string GetXML()
		{
			StringBuilder result = new StringBuilder();

			//dodawane słowo kluczowe XO (XadesObject)
			result.Append(Utils.GetXMLForKeyWord(this.Prefix, Keyword, true));

			//obiekt obiektu :)
			if (this.QProp != null)
			{
				// With no qualifying properties the result is an empty Object element.
				result.Append(this.QProp.GetXML());
			}

			//kończenie słowa kluczowego
			result.Append(Utils.GetXMLForKeyWord(this.Prefix, Keyword, false));

			return result.ToString();
		}
		public void SetUnsignedProperties(UnsignedProperties unsi)
		{
			// Unsigned properties are silently dropped when no qualifying properties were set, so
			// SetQualifyingProperties must be called first.
			if (this.QProp != null)
			{
				this.QProp.SetUnsignedProperties(unsi);
			}
		}

		/// <summary>
		/// Parsuje plik XAdES w poszukiwaniu elementu Object
		/// </summary>
		/// <param name="objectNode">Wskaźnik na dokument</param>
		/// <param name="XMLNs">Menadżer przestrzeni nazw</param>
		/// <returns>(true) sparsowano</returns>
		public Boolean Parse(XmlNode objectNode, XmlNamespaceManager XMLNs)
		{
			if (objectNode != null)
			{
				//sprawdzanie nadpisania identyfikatora
				foreach (XmlAttribute attr in objectNode.Attributes)
				{
					// An Id attribute in the parsed document replaces any Id given to the
					// constructor; only the exact name "Id" matches.
					if (attr.Name == "Id") this.Id = attr.Value;
				}

				// Looks only at direct children in the namespace bound to the "xades" prefix, so
				// the manager must define that prefix.
				XmlNode qpNode = objectNode.SelectSingleNode("./xades:QualifyingProperties", XMLNs);
				if (qpNode != null)
				{
					this.QProp = new QualifyingProperties();
					// A malformed QualifyingProperties throws, while a missing one leaves QProp
					// null and parsing still succeeds.
					if (!this.QProp.Parse(qpNode, XMLNs))
					{
						throw new NGCException("Wystąpił błąd w czasie parsowania dokumentu (pole QualifyingProperties).");
					}
				}
			}

			// Returns true even for a null node; failures are reported only by exceptions.
			return true;
		}

		#endregion

	}
}
