/*
 * Builds and verifies XAdES-T signatures on top of XMLDSigBase. Before any signing path (Sign,
 * SignExternal or DaneDoZaszyfrowania), GenerateXObject builds QualifyingProperties whose
 * SignedProperties describe the signing certificate or chain, the data object format and the
 * roles. It stores them in xObject and their digest in SHash. ReferenceItems reads SHash and
 * DefineObject reads xObject, so both depend on GenerateXObject having run first. DefineObject
 * receives the signature value, obtains a timestamp token for it and attaches it as unsigned
 * properties, which turns the signature into the T level.
 */
using BriroZa;
using Org.BouncyCastle.Security;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace BriroZa
{
	/// <summary>
	/// Klasa reprezentujące podpis cyfrowy XAdES-T
	/// </summary>
	public class XAdES_T : XMLDSigBase
	{
		#region Pola i właściwości

		/// <summary>
		/// Właściwość: adres serwera TSP
		/// </summary>
		public override string TSPAdres
		{
			set
			{
				this.SetTSPAddress(value);
			}
		}

		/// <summary>
		/// Pole: skrót z obiektu
		/// </summary>
		private string SHash = null;

		/// <summary>
		/// Identyfikator obiektu
		/// </summary>
		private string IdXades = null;

		/// <summary>
		/// The identifier without the leading '#'. It becomes the Id of SignedProperties, while
		/// IdXades holds the same text with '#' and serves as the reference URI.
		/// </summary>
		private string IdXadesNH = null;

		/// <summary>
		/// Algorytm skrótu dla certyfikatu
		/// </summary>
		private DigestAlorithms.DigestAlgorithm CertDigestAlg = DigestAlorithms.DigestAlgorithm.SHA1;
		#endregion

		#region Publiczne metody

		/// <summary>
		/// Obliczenie danych do zaszyfrowania
		/// </summary>
		/// <param name="skrot">Skrót pakietu</param>
		/// <returns></returns>
		public override byte[] DaneDoZaszyfrowania(byte[] skrot)
		{
			// Rebuilds the XAdES object so that the data to be encrypted includes signed
			// properties for the current certificate and settings.
			this.GenerateXObject();

			return base.DaneDoZaszyfrowania(skrot);
		}
		#endregion

		#region Konstruktory

		public XAdES_T()
			:base()
		{
			// For example, a GenID of "abc" gives IdXadesNH "xades-idabc" and IdXades
			// "#xades-idabc".
			this.IdXadesNH = "xades-id" + this.GenID;
			this.IdXades = "#" + this.IdXadesNH;
		}

		public XAdES_T(Boolean bDet)
			: base(bDet)
		{
			this.IdXadesNH = "xades-id" + this.GenID;
			this.IdXades = "#" + this.IdXadesNH;
		}
		#endregion


                /// <summary>
                /// Takes effect only when GenerateXObject next runs. Until this is called, SHA1 is
                /// used for certificate digests.
                /// </summary>
                public void SetCertDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
                {
                        this.CertDigestAlg = alg;
                }

                /// <summary>
                /// Generuje obiekt XAdES-T przed podpisem dokumentu.
                /// </summary>
                private void GenerateXObject()
                {
                        SigningCertificate signingCertificate;

                        // With no chain, a single Cert entry describes the signing certificate.
                        // Otherwise there is one entry per chain certificate, in enumeration
                        // order.
                        if (this.CertificateChain == null)
                        {
                                // With external signing the certificate may exist only as raw
                                // bytes returned by the ExternalCertificate delegate, so it is
                                // loaded here before its data is read.
                                if (this.SignCertificate.SignCertificate == null && this.ExternalCertificate != null)
                                {
                                        this.SignCertificate.SignCertificate = new X509Certificate2(this.ExternalCertificate());
                                }

                                // The certificate digest is computed over the raw DER encoding
                                // using the configured algorithm.
                                CertDigest cd = new CertDigest(new DigestMethod(this.CertDigestAlg), new DigestValue(this.CertDigestAlg, this.SignCertificate.SignCertificate.GetRawCertData()));
                                Org.BouncyCastle.X509.X509Certificate cBC = this.SignCertificate.BCSignCertificate;
                                IssuerSerial issuer = new IssuerSerial();
                                // The issuer name is rendered with its RDNs in reversed order and
                                // separated by commas.
                                issuer.SetIssuerName(this.SignCertificate.SignCertificate.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas).ToString());
                                // The BouncyCastle BigInteger gives the serial number as a decimal
                                // string.
                                issuer.SetSerial(cBC.SerialNumber.ToString());
                                Cert c = new Cert();
                                c.SetCertDigest(cd);
                                c.SetIssuerSerial(issuer);
                                signingCertificate = new SigningCertificate(c);
                        }
                        else
                        {
                                List<Cert> certList = new List<Cert>();

                                foreach (X509Certificate2 cert in this.CertificateChain)
                                {
                                        CertDigest cd = new CertDigest(new DigestMethod(this.CertDigestAlg), new DigestValue(this.CertDigestAlg, cert.GetRawCertData()));
                                        Org.BouncyCastle.X509.X509Certificate cBC = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert);
                                        IssuerSerial issuer = new IssuerSerial();
                                        issuer.SetIssuerName(cert.IssuerName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseCommas).ToString());
                                        issuer.SetSerial(cBC.SerialNumber.ToString());
                                        Cert c = new Cert();
                                        c.SetCertDigest(cd);
                                        c.SetIssuerSerial(issuer);
                                        certList.Add(c);
                                }

                                signingCertificate = new SigningCertificate(certList);
                        }

                        // The data object format points at RefId, with a MIME type chosen by
                        // bBinary.
                        SignedDataObjectProperties rootSignedDataObjectProperties = new SignedDataObjectProperties(new DataObjectFormat(this.RefId, new MimeType(bBinary)));

                        SignedSignatureProperties signedSignatureProperties = new SignedSignatureProperties(true, signingCertificate);

                        // Roles are added in list order. An empty list adds none.
                        if (this.sltClaimedRoles.Count > 0)
                        {
                                foreach (String str in this.sltClaimedRoles) signedSignatureProperties.AddClaimedRole(str);
                        }

                        if (this.sltCertRoles.Count > 0)
                        {
                                foreach (String str in this.sltCertRoles) signedSignatureProperties.AddCertifiedRole(str);
                        }

                        SignedProperties rootSignedProperties = new SignedProperties(this.IdXadesNH, signedSignatureProperties, rootSignedDataObjectProperties);
                        // The same Id is given to QualifyingProperties and to the XadesObject
                        // created below.
                        QualifyingProperties rootQualifyingProperties = new QualifyingProperties(this.Id);

                        rootQualifyingProperties.SetSignedProperties(rootSignedProperties);

                        // A new object replaces any earlier one, so each signing call starts from
                        // freshly generated properties.
                        this.xObject = new XadesObject(this.Id);

                        // The digest is taken here, before the object is attached. ReferenceItems
                        // later uses this value, so any change to the signed properties after this
                        // point would not be reflected in the reference.
                        SHash = rootQualifyingProperties.GetSignedHash(this.Algorithm, null);

                        this.xObject.SetQualifyingProperties(rootQualifyingProperties);
                }

		/// <summary>
		/// Tworzenie pliku XAdES-T
		/// </summary>
		public void Sign()
		{
			this.GenerateXObject();

			base.Sign();
		}

		/// <summary>
		/// Podpisywanie zewnetrzne
		/// </summary>
		public void SignExternal()
		{
			this.GenerateXObject();

			base.SignExternal();
		}

		/// <summary>
		/// The three checks run only after base verification succeeds, in this order: object
		/// elements, then level B, then level T.
		/// </summary>
		public Boolean Verify()
		{
			if(base.Verify())
			{
				this.CheckObjectElements();
				this.CheckLevelB();
				this.CheckLevelT();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Definiowanie obiektu do podpisu
		/// </summary>
		/// <param name="sSignatureValue"></param>
		/// <returns></returns>
		protected override XadesObject DefineObject(string sSignatureValue, Signature sSignature)
		{	
			// pobieranie znacznika czasu
			UnsignedProperties unsignedProperties = this.GetUnsignedElement(sSignatureValue);

			// dodawanie niepodpisane właściwości do obiektu
			if (unsignedProperties != null)
			{
				// Relies on xObject already set by GenerateXObject. If QProp is null, XadesObject
				// ignores the unsigned properties.
				this.xObject.SetUnsignedProperties(unsignedProperties);
			}

			return this.xObject;
		}

		/// <summary>
		/// Dodaje referencję do elementu SignatureProperties do dodawania do SignedInfo
		/// </summary>
		/// <param name="items">Lista referencji</param>
		protected override void ReferenceItems(ref List<Reference> items)
		{
			// The reference targets the SignedProperties element by its '#' id and carries the
			// precomputed SHash instead of computing a digest here.
			Reference r = new Reference(null, this.IdXades, NS_SignedProperties);
			r.SetDigest(new DigestMethod(this.Algorithm), new DigestValue(this.SHash));
			// Exclusive canonicalization, the same URI that GetUnsignedElement uses for the
			// timestamp.
			Transform t = new Transform(@"http://www.w3.org/2001/10/xml-exc-c14n#");
			r.AddTransform(t);
			items.Add(r);
		}

		/// <summary>
		/// Pobiera niepodpisana właściwość unsignedProperties
		/// </summary>
		/// <param name="sSignatureValue">wartość podpisu, dla której tworzony jest znacznik czasu</param>
		/// <returns></returns>
		private UnsignedProperties GetUnsignedElement(string sSignatureValue)
		{
			// The fallback reason reported if GenerateTSP leaves the error text unchanged.
			string error = "nieokreślony błąd";

			// Used both to request the timestamp and in the recorded CanonicalizationMethod, so
			// the two match.
			string canOn = "http://www.w3.org/2001/10/xml-exc-c14n#";

			List<X509Certificate2> certificates = null;

			// tworzenie znacznika czasu
			string tsp = GenerateTSP(canOn, sSignatureValue, ref error, ref certificates);

			// A null or empty token stops the signing with the reason text, so a signature without
			// a timestamp is never produced here.
			if (string.IsNullOrEmpty(tsp)) throw new NGCException("Nie udało się wygenerować znacznika czasu. Powód: " + error);

			// tworzenie niepodpisanych właściwości
			CanonicalizationMethod canonicalizationMethod = new CanonicalizationMethod(canOn);
			SignatureTimeStamp signatureTimeStamp = new SignatureTimeStamp();
			EncapsulatedTimeStamp encapsulatedTimeStamp = new EncapsulatedTimeStamp();
			// The token returned by GenerateTSP is stored as-is in the encapsulated timestamp.
			encapsulatedTimeStamp.SetTSPValue(tsp);

			signatureTimeStamp.SetCanonicalizationMethod(canonicalizationMethod);
			signatureTimeStamp.SetEncapsulatedTimeStamp(encapsulatedTimeStamp);

			UnsignedSignatureProperties rootUnsignedSignatureProperties = new UnsignedSignatureProperties();
			rootUnsignedSignatureProperties.SetSignatureTimeStamp(signatureTimeStamp);

			// Nested as UnsignedProperties, then UnsignedSignatureProperties, then
			// SignatureTimeStamp, which holds the canonicalization method and the encapsulated
			// token.
			return new UnsignedProperties(rootUnsignedSignatureProperties);
		}
	}
}
