/*
 * Builds the signed attributes of a CMS signature at the CAdES basic level: content type, signing
 * time, message digest and a signing-certificate-v2 reference to the signer's certificate. The
 * base class calls GetSignedProperties with the content hash and gets back both the tagged
 * attribute block and the byte array that is actually signed. When verifying, the base class
 * routes signed attributes through CheckLevelB. The signing time and the certificate digest
 * algorithm are instance fields that are read only when the attributes are built, so a setter
 * takes effect only if it is called before that.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;

using Org.BouncyCastle.Asn1.X509;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;


namespace BriroZa
{
	public class CAdES_B:CMSBase
	{
		/// <summary>
		/// Used for both the certificate hash and the algorithm identifier in the certificate
		/// reference. It holds the enum's default value unless SetCertificateDigestAlgorithm is
		/// called.
		/// </summary>
		DigestAlorithms.DigestAlgorithm CertDigAlg;

        DerUtcTime SignTime;
        public CAdES_B()
            : base()
        {
            // Defaults to the local clock at construction, so a signature built later still
            // carries this earlier time unless SetSigningTime is called.
            SignTime = new DerUtcTime(DateTime.Now);
        }
        public CAdES_B(bool bDet)
            : base(bDet)
        {
            SignTime = new DerUtcTime(DateTime.Now);
        }

        public void SetSigningTime(DateTime dt)
        {
            SignTime = new DerUtcTime(dt);
        }

        public void SetSigningTime(string sdt)
        {
            // The string goes unchanged to DerUtcTime, which parses it as an ASN.1 UTCTime.
            SignTime = new DerUtcTime(sdt);
        }

        public void SetCertificateDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
        {
            CertDigAlg = alg;
        }

		#region LEVEL B
		/// <summary>
		/// Returns SEQUENCE { content-type OID, SET { id-data OID } }, so the signed content is
		/// always declared as plain data.
		/// </summary>
		private DerSequence GetContentType()
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();
			DerObjectIdentifier pko = new DerObjectIdentifier("1.2.840.113549.1.9.3");

			Asn1EncodableVector pkv2 = new Asn1EncodableVector();
			DerObjectIdentifier pko2 = new DerObjectIdentifier("1.2.840.113549.1.7.1");

			pkv2.Add(pko2);
			DerSet aset = new DerSet(pkv2);

			pkv.Add(pko);
			pkv.Add(aset);

			return new DerSequence(pkv);
		}

		private DerSequence GetSigningTime()
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();
			DerObjectIdentifier pko = new DerObjectIdentifier("1.2.840.113549.1.9.5");

			Asn1EncodableVector pkv2 = new Asn1EncodableVector();
			pkv2.Add(SignTime);
			DerSet aset = new DerSet(pkv2);

			pkv.Add(pko);
			pkv.Add(aset);

			return new DerSequence(pkv);
		}

		/// <summary>
		/// The hash is only read, never changed. Its bytes become the single OCTET STRING value
		/// unchanged, so they must already be the content digest.
		/// </summary>
		private DerSequence GetMessageDigest(ref byte[] hash)
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();
			DerObjectIdentifier pko = new DerObjectIdentifier("1.2.840.113549.1.9.4");

			Asn1EncodableVector pkv2 = new Asn1EncodableVector();
			DerOctetString oct = new DerOctetString(hash);
			pkv2.Add(oct);
			DerSet aset = new DerSet(pkv2);

			pkv.Add(pko);
			pkv.Add(aset);

			return new DerSequence(pkv);
		}

		/// <summary>
		/// Builds IssuerSerial: a GeneralNames sequence that holds the issuer name as directoryName
		/// (tag 4, explicit by this constructor's default), followed by the certificate serial
		/// number.
		/// </summary>
		private DerSequence GetV2CertInfo()
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();
			Asn1EncodableVector pkv2 = new Asn1EncodableVector();

			Org.BouncyCastle.X509.X509Certificate sigCert = SignCertificate.BCSignCertificate;
			Asn1Object seq = Asn1Object.FromByteArray(sigCert.IssuerDN.GetDerEncoded());
			DerTaggedObject to = new DerTaggedObject(4,seq);
			pkv2.Add(to);
			
			
			DerSequence ds = new DerSequence(pkv2);
			pkv.Add(ds);
			pkv.Add(new DerInteger(sigCert.SerialNumber));

			return new DerSequence(pkv);
		}

		/// <summary>
		/// Produces SEQUENCE { OID, SET { SigningCertificateV2 } }. The ESSCertIDv2 inside holds an
		/// AlgorithmIdentifier with NULL parameters, the hash of the raw certificate bytes, and
		/// IssuerSerial.
		/// </summary>
		private DerSequence GetSigningCertV2()
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();

			DerObjectIdentifier pko = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.47");
			pkv.Add(pko);

            Asn1EncodableVector pkv3 = new Asn1EncodableVector();
            DerObjectIdentifier pko2 = new DerObjectIdentifier(DigestAlorithms.GetOID(CertDigAlg));
            pkv3.Add(pko2);
            pkv3.Add(DerNull.Instance);
            DerSequence ds = new DerSequence(pkv3);
			
            Asn1EncodableVector pkv2 = new Asn1EncodableVector(new Asn1Encodable[] { ds });

            pkv2.Add(new DerOctetString(DigestAlorithms.ComputeHash(CertDigAlg, SignCertificate.SignCertificate.GetRawCertData())));
			pkv2.Add(GetV2CertInfo());

			// From the inside out, the three wrappers are ESSCertIDv2, a certificate list with one
			// entry, and SigningCertificateV2.
			DerSet pset = new DerSet(new DerSequence(new DerSequence(new DerSequence(pkv2))));

			pkv.Add(pset);
			return new DerSequence(pkv);
		}

		protected override Asn1Object GetSignedProperties(ref byte[] hash, ref byte[] set)
		{
            Asn1EncodableVector signedAttrsV = new Asn1EncodableVector();
            signedAttrsV.Add(GetContentType());
            signedAttrsV.Add(GetSigningTime());
            signedAttrsV.Add(GetMessageDigest(ref hash));
            signedAttrsV.Add(GetSigningCertV2());

            // The attributes stay in a DerSequence, so they are encoded in insertion order. The
            // [0] implicit form is the one embedded in SignerInfo.
            DerSequence ss = new DerSequence(signedAttrsV);
            DerTaggedObject signedAttrs = new DerTaggedObject(false, 0, ss);
            set = signedAttrs.GetDerEncoded();
            if (set.Length > 0)
            {
                // The signature must cover the attributes encoded as SET OF rather than as [0].
                // Only the first identifier byte differs: A0 becomes 0x11 | 0x20 = 0x31, and the
                // length and contents bytes stay identical.
                set[0] = (byte)((int)Asn1Tags.Set | 0x20);
            }

            return signedAttrs;
		}

		/// <summary>
		/// Signed attributes match level B, so the level-B check is reused.
		/// </summary>
		protected override bool VerifySignedAttributes(IDictionary attr,byte[] digest, out string msg)
		{
			return CheckLevelB(attr, digest, out msg);
		}
		#endregion
	}
}
