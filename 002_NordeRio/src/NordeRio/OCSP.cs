/*
 * Checks whether an X.509 certificate is revoked by asking OCSP responders over HTTP, using Bouncy
 * Castle to build the request and parse the answer. A caller sets the certificate to check, and
 * optionally the proxy, hash algorithm and clock skew, then calls Query with the issuer
 * certificate. Query builds a request for the certificate's serial number, posts it to each
 * responder URL through PostData, and hands the reply bytes to ProcessOcspResponse.
 * ProcessOcspResponse verifies the signature, matches the certificate ID, checks freshness and
 * maps the answer to CertificateStatus. The result is stored in the public Status field, and
 * responder errors and failed checks surface as exceptions.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace NordeRio
{
    public partial class OCSP
    {
        public enum CertificateStatus
        {
            Good,
            Revoked,
            Unknown
        }

        public enum OCSStatus
        {
            OK,
            NO_OCSP,
            ERROR
        }
        /// <summary>
        /// Certificate whose serial number is queried; the parameterless constructor leaves it
        /// null, so SetX509Certificate must be called before Query.
        /// </summary>
        private X509Certificate Certificate;
        /// <summary>
        /// Tolerance in milliseconds for response time checks; Init sets 36,000,000, which
        /// TimeSpan.FromMilliseconds turns into 10 hours.
        /// </summary>
        private int MaxClockSkew;
        /// <summary>
        /// When true, a ThisUpdate time in the future is not rejected; the single-argument
        /// certificate constructor never sets it, so it keeps the field default false there.
        /// </summary>
        private bool bQIgnoreSkew;
        private readonly int BufferSize = 32768;
        /// <summary>
        /// Result of the most recent processed response; reset to Unknown whenever the certificate
        /// changes.
        /// </summary>
        public CertificateStatus Status;
        /// <summary>
        /// Proxy settings read by PostData; an empty address means the request goes without a
        /// proxy.
        /// </summary>
        private string m_sProxyAdr;
        private string m_sProxyUser;
        private string m_sProxyPass;
        /// <summary>
        /// Responder addresses tried in order by Query; a non-empty address passed to the
        /// two-argument Query replaces the whole list, and it stays replaced for later calls.
        /// </summary>
        public List<string> OCSP_Urls = new List<string>();
        /// <summary>
        /// Hash algorithm OID used for the CertificateID; the default is the same value SetHashOID
        /// assigns for SHA1.
        /// </summary>
        private string sHashOID = "1.3.14.3.2.26";

        public OCSP()
        {
            Certificate = null;
            Init();
            SetIgnoreSkew(true);
        }

        private void Init()
        {
            Status = CertificateStatus.Unknown;
            MaxClockSkew = 36000000;
        }

        private void SetIgnoreSkew(bool bVal)
        {
            bQIgnoreSkew = bVal;
        }

        public OCSP(X509Certificate xCertificate)
        {
            SetX509Certificate(xCertificate);
            Init();
        }

        public OCSP(X509Certificate xCertificate, bool bIgnoreSkew)
        {
            SetX509Certificate(xCertificate);
            SetIgnoreSkew(bIgnoreSkew);
            Init();
        }

        public void SetMaxSkew(int skew)
        {
            MaxClockSkew = skew;
        }

        public void SetProxy(string sProxyAdr, string sProxyUser, string sProxyPass)
        {
            m_sProxyAdr = sProxyAdr;
            m_sProxyUser = sProxyUser;
            m_sProxyPass = sProxyPass;
        }

        public void SetX509Certificate(X509Certificate xCertificate)
        {
            Certificate = xCertificate;
            Status = CertificateStatus.Unknown;
        }

        /// <summary>
        /// Names are matched case-insensitively through ToUpper; an unrecognised name leaves the
        /// current OID unchanged, and a null argument throws NullReferenceException.
        /// </summary>
        public void SetHashOID(String sAlg)
        {
            switch (sAlg.ToUpper())
            {
                case "SHA1": sHashOID = "1.3.14.3.2.26"; break;
                case "SHA224": sHashOID = "2.16.840.1.101.3.4.2.4"; break;
                case "SHA256": sHashOID = "2.16.840.1.101.3.4.2.1"; break;
                case "SHA384": sHashOID = "2.16.840.1.101.3.4.2.2"; break;
                case "SHA512": sHashOID = "2.16.840.1.101.3.4.2.3"; break;
            }
        }

        /// <summary>
        /// Builds an unsigned request holding one certificate ID and one non-critical request
        /// extension keyed by the PkixOcsp OID.
        /// </summary>
        private OcspReq GenerateOcspRequest(CertificateID id)
        {
            var ocspReqGenerator = new OcspReqGenerator();
            ocspReqGenerator.AddRequest(id);

            var oids = new List<DerObjectIdentifier>();
            var values = new Hashtable();

            DerObjectIdentifier derObjectIdentifier = OcspObjectIdentifiers.PkixOcsp;
            oids.Add(derObjectIdentifier);
            var derOctetString = new DerOctetString(new DerOctetString(new byte[] { 1, 3, 6, 1, 5, 5, 7, 48, 1, 1 }));
            values.Add(derObjectIdentifier, new X509Extension(false, derOctetString));

            ocspReqGenerator.SetRequestExtensions(new X509Extensions(oids, values));

            return ocspReqGenerator.Generate();
        }

        /// <summary>
        /// Rebuilds the ID locally with the hash algorithm the responder used, so the issuer-name
        /// hashes are comparable even when it differs from sHashOID; throws if the serial number or
        /// the issuer-name hash disagrees.
        /// </summary>
        private void ValidateCertificateId(X509Certificate issuerCert, X509Certificate eeCert, CertificateID certificateId, string hashalg)
        {
            var certId = new CertificateID(hashalg, issuerCert, eeCert.SerialNumber);
            if (!certId.SerialNumber.Equals(certificateId.SerialNumber))
            {
                throw new Exception("Błędny numer certyfikatu w odpowiedzi.");
            }

            if (!Arrays.AreEqual(certId.GetIssuerNameHash(), certificateId.GetIssuerNameHash()))
            {
                throw new Exception("Błędny certyfikat wystawcy w odpowiedzi.");
            }
        }

        /// <summary>
        /// Parses the raw response bytes; only a Successful response yields a status, and every
        /// other response status throws with a message naming it.
        /// </summary>
        private CertificateStatus ProcessOcspResponse(X509Certificate eeCert, X509Certificate issuerCert, byte[] binaryResp)
        {
            var ocspResp = new OcspResp(binaryResp);
            CertificateStatus status = CertificateStatus.Unknown;

            switch (ocspResp.Status)
            {
                case OCSPRespGenerator.Successful:
                    {
                        var basicOcspResp = (BasicOcspResp)ocspResp.GetResponseObject();
                        VerifyResponseSignature(basicOcspResp, issuerCert);
                        // A response with zero or several single responses falls through, leaving
                        // the result Unknown.
                        if (basicOcspResp.Responses.Length == 1)
                        {
                            var singleResp = basicOcspResp.Responses[0];
                            ValidateCertificateId(issuerCert, eeCert, singleResp.GetCertID(), singleResp.GetCertID().HashAlgOid);
                            DateTime now = DateTime.UtcNow;
                            TimeSpan skew = TimeSpan.FromMilliseconds(MaxClockSkew);
                            // With the 10-hour default, a response whose NextUpdate lies 12 hours
                            // in the past is rejected and one 9 hours past is accepted; a
                            // ThisUpdate later than now plus skew is rejected only when
                            // bQIgnoreSkew is false, and a missing NextUpdate skips that half of
                            // the test.
                            if ((!bQIgnoreSkew && singleResp.ThisUpdate > now + skew)
                                || (singleResp.NextUpdate != null && singleResp.NextUpdate.Value < now - skew))
                            {
                                throw new Exception("Nieaktualna odpowiedź OCSP.");
                            }
                            // Bouncy Castle reports Good as a null reference, so the equality test
                            // comes first; a status of any other type keeps Unknown.
                            object certStatus = singleResp.GetCertStatus();
                            if (certStatus == Org.BouncyCastle.Ocsp.CertificateStatus.Good)
                            {
                                status = CertificateStatus.Good;
                            }
                            else if (certStatus is RevokedStatus)
                            {
                                status = CertificateStatus.Revoked;
                            }
                            else if (certStatus is UnknownStatus)
                            {
                                status = CertificateStatus.Unknown;
                            }
                        }

                        break;
                    }
                case OCSPRespGenerator.InternalError:
                    throw new Exception("Status odpowiedzi - błąd wewnętrzny.");
                case OCSPRespGenerator.MalformedRequest:
                    throw new Exception("Status odpowiedzi - błędne żądanie.");
                case OCSPRespGenerator.SigRequired:
                    throw new Exception("Status odpowiedzi - wymagany podpis.");
                case OCSPRespGenerator.TryLater:
                    throw new Exception("Status odpowiedzi - spróbuj później.");
                case OcspRespStatus.Unauthorized:
                    throw new Exception("Status odpowiedzi - nieautoryzowany dostęp.");
                default:
                    throw new Exception("Status odpowiedzi - nieokreślony.");
            }

            return status;
        }

        /// <summary>
        /// Accepts a response signed directly by the issuer key; otherwise it looks for an embedded
        /// responder certificate that the issuer signed, that was valid at ProducedAt, that carries
        /// the OCSP signing extended key usage and whose key verifies the response. An exception in
        /// any check moves on to the next candidate, and if none passes it throws.
        /// </summary>
        private void VerifyResponseSignature(BasicOcspResp basicOcspResp, X509Certificate issuerCert)
        {
            try
            {
                if (basicOcspResp.Verify(issuerCert.GetPublicKey()))
                    return;
            }
            catch (Exception)
            {
            }

            X509Certificate[] responderCerts = basicOcspResp.GetCerts();
            if (responderCerts != null)
            {
                foreach (X509Certificate responderCert in responderCerts)
                {
                    try
                    {
                        responderCert.Verify(issuerCert.GetPublicKey());
                        responderCert.CheckValidity(basicOcspResp.ProducedAt);
                        IList eku = responderCert.GetExtendedKeyUsage();
                        if (eku != null && eku.Contains(KeyPurposeID.IdKPOcspSigning.Id)
                            && basicOcspResp.Verify(responderCert.GetPublicKey()))
                            return;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            throw new Exception("Błędny podpis odpowiedzi.");
        }

        /// <summary>
        /// Copies the stream to its end in BufferSize chunks into a MemoryStream; it does not close
        /// the input stream.
        /// </summary>
        public byte[] ToByteArray(Stream stream)
        {
            var buffer = new byte[BufferSize];
            var ms = new MemoryStream();
            int read = 0;

            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Sends data as the POST body and returns the full response body.
        /// </summary>
        public byte[] PostData(string url, byte[] data, string contentType, string accept)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            WebProxy xProxy = null;
            // With a proxy address, a proxy user switches to explicit credentials with the given
            // password; without a user the process's default credentials are sent to the proxy.
            if (!string.IsNullOrEmpty(m_sProxyAdr))
            {
                xProxy = new WebProxy(m_sProxyAdr);
                xProxy.UseDefaultCredentials = false;
                if (!string.IsNullOrEmpty(m_sProxyUser))
                {
                    xProxy.Credentials = new NetworkCredential(m_sProxyUser, m_sProxyPass);
                }
                else
                {
                    xProxy.UseDefaultCredentials = true;
                }
            }
            // A null Proxy makes HttpWebRequest connect directly, skipping any system proxy.
            httpWebRequest.Proxy = xProxy;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = contentType;
            // ContentLength must be set before GetRequestStream, and the request stream closed
            // before GetResponse, or the body is not sent complete.
            httpWebRequest.ContentLength = data.Length;
            httpWebRequest.Accept = accept;

            Stream requestStream = httpWebRequest.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();
            // A non-success HTTP status makes GetResponse throw WebException, which propagates out
            // of Query.
            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            Stream responseStream = httpResponse.GetResponseStream();
            var ms = ToByteArray(responseStream);
            responseStream.Close();
            return ms;
        }

        /// <summary>
        /// Uses the algorithm held in sHashOID, so SetHashOID must be called before Query to change
        /// it.
        /// </summary>
        private OcspReq GenerateOcspRequest(X509Certificate issuerCert, BigInteger serialNumber)
        {
            var id = new CertificateID(sHashOID, issuerCert, serialNumber);
            return GenerateOcspRequest(id);
        }

        /// <summary>
        /// Calls GetOCSPList and returns NO_OCSP if the list is then empty. Every URL is queried in
        /// turn and each result overwrites Status, so the last responder's answer wins; any
        /// exception stops the loop and propagates rather than becoming a status code.
        /// </summary>
        public OCSStatus Query(X509Certificate issuerCert)
        {
            GetOCSPList();
            if (OCSP_Urls.Count == 0)
                return OCSStatus.NO_OCSP;
            foreach (string sAddr in OCSP_Urls)
            {
                OcspReq request = GenerateOcspRequest(issuerCert, Certificate.SerialNumber);
                var binaryResp = PostData(sAddr, request.GetEncoded(), "application/ocsp-request", "application/ocsp-response");
                Status = ProcessOcspResponse(Certificate, issuerCert, binaryResp);
            }
            return OCSStatus.OK;
        }

        /// <summary>
        /// Behaves like the one-argument Query, except that a non-empty sAddr is used alone.
        /// </summary>
        public OCSStatus Query(X509Certificate issuerCert, string sAddr)
        {
            if (string.IsNullOrEmpty(sAddr))
            {
                GetOCSPList();
                if (OCSP_Urls.Count == 0)
                    return OCSStatus.NO_OCSP;
            }
            else
            {
                OCSP_Urls.Clear();
                OCSP_Urls.Add(sAddr);
            }

            foreach (string xAddr in OCSP_Urls)
            {
                OcspReq request = GenerateOcspRequest(issuerCert, Certificate.SerialNumber);
                var binaryResp = PostData(xAddr, request.GetEncoded(), "application/ocsp-request", "application/ocsp-response");
                Status = ProcessOcspResponse(Certificate, issuerCert, binaryResp);
            }
            return OCSStatus.OK;
        }

        /// <summary>
        /// Returns the decoded ASN.1 value of the extension with the given OID, or null when the
        /// certificate, the extension or its octets are absent; the octets are parsed as one ASN.1
        /// object.
        /// </summary>
        private Asn1Object GetExtensionValue(X509Certificate cert, string oid)
        {
            if (null == cert)
            {
                return null;
            }
            Asn1OctetString bytes = cert.GetExtensionValue(new DerObjectIdentifier(oid));
            if (null == bytes)
            {
                return null;
            }
            byte[] octets = bytes.GetOctets();
            if (null == octets)
            {
                return null;
            }
            Asn1InputStream input = new Asn1InputStream(octets);
            return input.ReadObject();
        }
    } 
}
