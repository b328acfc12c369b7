// Stand-in: a time-stamp authority (the TSA that BriroZa's SetTSPAddress points at; RFC 3161 over HTTP POST).
// BouncyCastle's TimeStampTokenGenerator and TimeStampResponseGenerator behind an HttpListener on 127.0.0.1,
// on a free port. The TSA's own RSA key and certificate (critical extended key usage timeStamping) are made at start.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace Zaslepki
{
    public class SerwerTSP : IDisposable
    {
        private HttpListener listener;
        private readonly TimeStampResponseGenerator generator;
        private long numer = 0;

        /// <summary>
        /// Adres serwera dla SetTSPAddress, np. http://127.0.0.1:41234/
        /// </summary>
        public string Adres { get; private set; }

        /// <summary>
        /// Certyfikat, którym serwer podpisuje znaczniki czasu.
        /// </summary>
        public X509Certificate Certyfikat { get; private set; }

        public SerwerTSP()
        {
            SecureRandom rnd = new SecureRandom();
            RsaKeyPairGenerator kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(rnd, 2048));
            AsymmetricCipherKeyPair klucze = kpg.GenerateKeyPair();

            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            X509Name nazwa = new X509Name("CN=TSA 127.0.0.1");
            gen.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            gen.SetIssuerDN(nazwa);
            gen.SetSubjectDN(nazwa);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(klucze.Public);
            // The TSA certificate is self-signed and made anew at every start, so its tokens
            // verify only against this run's Certyfikat, unlike a public time-stamp authority,
            // whose certificate is issued by a certification authority.
            gen.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            Certyfikat = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", klucze.Private, rnd));

            // polityka z żądania ma pierwszeństwo przed domyślną
            TimeStampTokenGenerator tokeny = new TimeStampTokenGenerator(klucze.Private, Certyfikat, TspAlgorithms.Sha256, "1.2.3.4.1");
            tokeny.SetCertificates(X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(new[] { Certyfikat })));
            generator = new TimeStampResponseGenerator(tokeny, TspAlgorithms.Allowed);

            // wolny port: pyta system o port, a gdy ktoś go zajmie przed nami, próbuje jeszcze raz
            for (int proba = 0; ; proba++)
            {
                TcpListener t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                int port = ((IPEndPoint)t.LocalEndpoint).Port;
                t.Stop();
                Adres = "http://127.0.0.1:" + port + "/";
                listener = new HttpListener();
                listener.Prefixes.Add(Adres);
                try
                {
                    listener.Start();
                    break;
                }
                catch (Exception) when (proba < 10)
                {
                    listener.Close();
                }
            }
            new Thread(Obsluz) { IsBackground = true }.Start();
        }

        private void Obsluz()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // serwer zatrzymany
                }
                try
                {
                    MemoryStream ms = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(ms);
                    TimeStampRequest zadanie = new TimeStampRequest(ms.ToArray());
                    TimeStampResponse odp = generator.Generate(zadanie,
                        BigInteger.ValueOf(Interlocked.Increment(ref numer)), DateTime.UtcNow);
                    byte[] buf = odp.GetEncoded();
                    ctx.Response.ContentType = "application/timestamp-reply";
                    ctx.Response.ContentLength64 = buf.Length;
                    ctx.Response.OutputStream.Write(buf, 0, buf.Length);
                }
                catch (Exception)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
