// Test helper: a small PKI made at test time with BouncyCastle (root CA, end-entity certificates, PKCS#12 files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace Security.Tests
{
    /// <summary>
    /// Pairs a BouncyCastle certificate with its key pair, which lets it sign further certificates
    /// and be exported for .NET.
    /// </summary>
    public class TestKey
    {
        public BcCert Cert;
        public AsymmetricCipherKeyPair Keys;
        /// <summary>
        /// Builds a new X509Certificate2 from the DER bytes on every read. The result carries only
        /// the public certificate, with no private key.
        /// </summary>
        public X509Certificate2 Cert2 => new X509Certificate2(Cert.GetEncoded());

        /// Writes the certificate and its private key as a PKCS#12 file that Mono can read.
        public string SavePfx(string path, string pin)
        {
            var store = new Pkcs12StoreBuilder().Build();
            // Stores one entry under the alias key, with a chain made of this certificate alone.
            store.SetKeyEntry("key", new AsymmetricKeyEntry(Keys.Private), new[] { new X509CertificateEntry(Cert) });
            // Returns the path so that callers can pass the result straight into a constructor, as
            // the fixtures do.
            using (var fs = File.Create(path)) store.Save(fs, pin.ToCharArray(), new SecureRandom());
            return path;
        }

        /// <summary>
        /// Round-trips through a temporary PKCS#12 file so that the X509Certificate2 comes with its
        /// private key. The finally block deletes the file even if loading throws.
        /// </summary>
        public X509Certificate2 WithKey(string pin = "1234")
        {
            // GetTempFileName creates an empty file, which File.Create in SavePfx then overwrites.
            string p = Path.GetTempFileName();
            SavePfx(p, pin);
            try { return new X509Certificate2(p, pin, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet); }
            finally { File.Delete(p); }
        }
    }

    public static class TestPki
    {
        static readonly SecureRandom Rnd = new SecureRandom();
        /// <summary>
        /// Starts at the current UTC tick count so that serials differ from run to run.
        /// Interlocked.Increment gives each certificate in the process its own serial, even when
        /// calls happen in parallel.
        /// </summary>
        static long serial = DateTime.UtcNow.Ticks;

        public static AsymmetricCipherKeyPair Rsa(int bits = 2048)
        {
            var g = new RsaKeyPairGenerator();
            g.Init(new KeyGenerationParameters(Rnd, bits));
            // Mono's certificates (BoringSSL) refuse a private key with a part that starts with a zero byte
            // once padded to its length, about 1 key in 20: such a key is drawn again.
            while (true)
            {
                var k = g.GenerateKeyPair();
                var p = (Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)k.Private;
                // For 2048 bits, the private exponent must exceed 2040 bits and P, Q, DP, DQ and
                // QInv must each exceed 1016 bits. Any value of 1016 bits or fewer would start
                // with a zero byte when padded to 128 bytes.
                if (p.Exponent.BitLength > bits - 8 && new[] { p.P, p.Q, p.DP, p.DQ, p.QInv }.All(x => x.BitLength > bits / 2 - 8))
                    return k;
            }
        }

        public static AsymmetricCipherKeyPair Ec(string curve = "P-256")
        {
            var g = GeneratorUtilities.GetKeyPairGenerator("EC");
            g.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(
                Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(curve), Rnd));
            return g.GenerateKeyPair();
        }

        /// A certificate for subject, signed by issuer (self-signed when issuer is null).
        /// extra may add extensions (AIA, CRL distribution points, QcStatements, policies...).
        public static TestKey Issue(string subject, TestKey issuer = null, bool ca = false,
            DateTime? from = null, DateTime? to = null, AsymmetricCipherKeyPair keys = null,
            Action<Org.BouncyCastle.X509.X509V3CertificateGenerator> extra = null, KeyPurposeID eku = null)
        {
            // A new 2048-bit RSA key is made unless the caller supplies keys, which may be EC keys
            // from Ec.
            keys = keys ?? Rsa();
            var gen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(System.Threading.Interlocked.Increment(ref serial)));
            gen.SetSubjectDN(new X509Name(subject));
            // With no issuer, the certificate names itself as issuer and, below, is signed with
            // its own private key.
            gen.SetIssuerDN(issuer == null ? new X509Name(subject) : issuer.Cert.SubjectDN);
            // The default validity runs from one day before now to two years after, in UTC.
            gen.SetNotBefore(from ?? DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(to ?? DateTime.UtcNow.AddYears(2));
            gen.SetPublicKey(keys.Public);
            // A critical BasicConstraints extension marks the certificate as a CA only when ca is
            // set.
            gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            gen.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                new Org.BouncyCastle.X509.Extension.SubjectKeyIdentifierStructure(keys.Public));
            if (issuer != null)
                gen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                    new Org.BouncyCastle.X509.Extension.AuthorityKeyIdentifierStructure(issuer.Cert));
            // A CA may sign certificates, sign CRLs and make digital signatures; an end entity
            // gets digital signature and non-repudiation.
            gen.AddExtension(X509Extensions.KeyUsage, true, ca
                ? new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign | KeyUsage.DigitalSignature)
                : new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
            if (eku != null)
                gen.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(eku));
            // The extra callback runs after the standard extensions and before signing, so
            // anything it adds is covered by the signature.
            extra?.Invoke(gen);
            var signKey = issuer == null ? keys.Private : issuer.Keys.Private;
            // The algorithm follows the signing key, not the subject key: an EC issuer gives
            // ECDSA, and any other key gives RSA.
            string alg = signKey is Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters ? "SHA256WithECDSA" : "SHA256WithRSA";
            var cert = gen.Generate(new Asn1SignatureFactory(alg, signKey, Rnd));
            return new TestKey { Cert = cert, Keys = keys };
        }

        public static string TempDir()
        {
            // Returns a new, uniquely named folder in the system temp path; deleting it is left to
            // the caller.
            string d = Path.Combine(Path.GetTempPath(), "sec-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
