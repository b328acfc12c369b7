/*
 * Produces a CAdES signature at the timestamped level. The signed attributes are built the same
 * way as at the basic level, and after signing, a timestamp over the signature value is added as
 * an unsigned attribute. The base class passes the signature bytes to GetUnsignedProperties, which
 * gets a response from GenerateTSP and throws if none arrives. Verification sends signed
 * attributes to CheckLevelB and unsigned ones to CheckLevelT. The signing time and the certificate
 * digest algorithm are instance state that is read only when the signed attributes are built.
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
	public class CAdES_T:CMSBase
	{
		DigestAlorithms.DigestAlgorithm CertDigAlg;

        DerUtcTime SignTime;

        /// <summary>
        /// Only a setter is overridden here; the value is forwarded to SetTSPAddress.
        /// </summary>
        public override string TSPAdres
        {
            set { SetTSPAddress(value); }
        }

        public CAdES_T()
            : base()
        {
            // The signing time defaults to the local clock at construction unless SetSigningTime
            // replaces it.
            SignTime = new DerUtcTime(DateTime.Now);
        }
        public CAdES_T(bool bDet)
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
            SignTime = new DerUtcTime(sdt);
        }

        public void SetCertificateDigestAlgorithm(DigestAlorithms.DigestAlgorithm alg)
        {
            CertDigAlg = alg;
        }	

		#region LEVEL T

        /// <summary>
        /// The timestamp is requested over the signature bytes, so this can only run after signing.
        /// When GenerateTSP returns null, it reports the reason in msg, and the signature is
        /// aborted with NGCException instead of being produced without a timestamp.
        /// </summary>
        protected override Asn1Object GetUnsignedProperties(byte[] signature)
        {
            string msg=null;
            //staramy się wygenerować znacznik czasu
            byte[] tspresp = GenerateTSP(signature,ref msg);
            if (tspresp == null)
            {
                throw new NGCException("Nie udało się wygenerować znacznika czasu. Powód: "+msg);
            }

            Asn1EncodableVector pkv = new Asn1EncodableVector();

            // This is the signature-timestamp-token attribute identifier.
            DerObjectIdentifier pko = new DerObjectIdentifier("1.2.840.113549.1.9.16.2.14");
            pkv.Add(pko);

            // The response bytes are parsed as one ASN.1 object and stored unchanged as the
            // attribute's only value.
            DerSet pset = new DerSet(Asn1Object.FromByteArray(tspresp));

            pkv.Add(pset);

            // The inner sequence is the attribute, and the outer one is a list with a single
            // attribute. The [1] implicit tag below turns that list into SignerInfo's
            // unsignedAttrs field.
            DerSequence ds = new DerSequence(new DerSequence(pkv));


            return new DerTaggedObject(false, 1, ds);
        }

        /// <summary>
        /// Declares the content as plain data, the same as at the basic level.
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
		/// The hash is only read; its bytes become the single OCTET STRING value.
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
		/// Builds IssuerSerial: the issuer name as directoryName (tag 4) inside GeneralNames,
		/// followed by the serial number.
		/// </summary>
		private DerSequence GetV2CertInfo()
		{
			Asn1EncodableVector pkv = new Asn1EncodableVector();
			Asn1EncodableVector pkv2 = new Asn1EncodableVector();

			Org.BouncyCastle.X509.X509Certificate sigCert = SignCertificate.BCSignCertificate;
			Asn1Object seq = Asn1Object.FromByteArray(sigCert.IssuerDN.GetDerEncoded());
			DerTaggedObject to = new DerTaggedObject(4, seq);
			pkv2.Add(to);


			DerSequence ds = new DerSequence(pkv2);
			pkv.Add(ds);
			pkv.Add(new DerInteger(sigCert.SerialNumber));

			return new DerSequence(pkv);
		}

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

			// From the inside out, the wrappers are ESSCertIDv2, a one-entry certificate list, and
			// SigningCertificateV2.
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

            DerSequence ss = new DerSequence(signedAttrsV);
            DerTaggedObject signedAttrs = new DerTaggedObject(false, 0, ss);
            set = signedAttrs.GetDerEncoded();
            if (set.Length > 0)
            {
                // The signed bytes must start with the SET OF tag: A0 becomes 0x31 and the
                // remaining bytes stay equal to the [0] encoding.
                set[0] = (byte)((int)Asn1Tags.Set | 0x20);
            }

            return signedAttrs;
		}

		protected override bool VerifySignedAttributes(IDictionary attr,byte[] digest, out string msg)
		{
			return CheckLevelB(attr, digest, out msg);
		}
		/// <summary>
		/// Unsigned attributes, namely the timestamp over the signature, are checked against the
		/// signature bytes.
		/// </summary>
		protected override bool VerifyUnsignedAttributes(IDictionary attr,byte[] signature, out string msg)
		{
			return CheckLevelT(attr, signature, out msg);
		}
		#endregion
	}
}
