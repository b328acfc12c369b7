// Stand-in: the web servers of the trusted-list publishers and of the CAs, on 127.0.0.1 (plain HTTP):
// GET gives a file of the served folder (trusted lists, CRLs, certificates), POST to /ocsp is the OCSP
// responder (BouncyCastle), answering from the serials it is told are revoked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace SerwerTSL
{
    public class SerwerHttp : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_Folder;

        public int Port { get; }
        public string Adres { get { return "http://127.0.0.1:" + Port + "/"; } }

        // odpowiadający OCSP: jego certyfikat i klucz, numery seryjne odwołanych certyfikatów
        public BcCert OcspCert;
        public AsymmetricKeyParameter OcspKlucz;
        public readonly HashSet<BigInteger> Odwolane = new HashSet<BigInteger>();

        public SerwerHttp(string sFolder)
        {
            m_Folder = sFolder;
            var wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            Port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            m_Listener.Prefixes.Add(Adres);
            m_Listener.Start();
            new Thread(Obsluga) { IsBackground = true }.Start();
        }

        private void Obsluga()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); }
                catch { return; }
                try
                {
                    byte[] odp;
                    if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath == "/ocsp")
                    {
                        var ms = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(ms);
                        odp = OdpowiedzOcsp(new OcspReq(ms.ToArray()));
                        ctx.Response.ContentType = "application/ocsp-response";
                    }
                    else
                    {
                        string plik = Path.Combine(m_Folder, Path.GetFileName(ctx.Request.Url.AbsolutePath));
                        if (!File.Exists(plik))
                        {
                            ctx.Response.StatusCode = 404;
                            ctx.Response.Close();
                            continue;
                        }
                        odp = File.ReadAllBytes(plik);
                    }
                    ctx.Response.ContentLength64 = odp.Length;
                    ctx.Response.OutputStream.Write(odp, 0, odp.Length);
                    ctx.Response.Close();
                }
                catch
                {
                    try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
                }
            }
        }

        private byte[] OdpowiedzOcsp(OcspReq zadanie)
        {
            var gen = new BasicOcspRespGenerator(OcspCert.GetPublicKey());
            foreach (Req r in zadanie.GetRequestList())
            {
                CertificateID id = r.GetCertID();
                // A listed serial is answered as revoked for keyCompromise, with a revocation time
                // always one day before the request, unlike a real OCSP responder, which reports
                // the time at which the certificate was actually revoked.
                if (Odwolane.Contains(id.SerialNumber))
                    gen.AddResponse(id, new RevokedStatus(DateTime.UtcNow.AddDays(-1), 1));
                else
                    gen.AddResponse(id, CertificateStatus.Good);
            }
            BasicOcspResp basic = gen.Generate("SHA256WithRSA", OcspKlucz, new[] { OcspCert }, DateTime.UtcNow);
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic).GetEncoded();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
