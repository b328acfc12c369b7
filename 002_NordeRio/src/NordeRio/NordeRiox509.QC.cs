/*
 * Decides whether an X.509 certificate is qualified by parsing its extensions with BouncyCastle. A
 * QcCompliance statement in QcStatements, or any one of four qualified-certificate policy
 * identifiers, sets the flag. The return value says only whether the check ran; the answer itself
 * is in bQualified.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;

namespace NordeRio
{
    public partial class NordeRioX509
    {
        // sprawdzenie czy certyfikat jest certyfikatem kwalifikowanym
        // (deklaracja QcCompliance w QcStatements lub polityka certyfikatu kwalifikowanego)
        public static bool IsQualified(X509Certificate2 Certyfikat, out bool bQualified, out string strError)
        {
            // wynik weryfikacji
            strError = null;
            bQualified = false;

            // A null certificate returns false, with bQualified false and no error text.
            if (Certyfikat == null)
                return false;

            try
            {
                foreach (X509Extension extension in Certyfikat.Extensions)
                {
                    // Every extension is parsed, not only the two inspected, so one malformed
                    // extension ends in the catch and the whole check returns false.
                    Asn1Object oVal = Asn1Object.FromByteArray(extension.RawData);

                    // deklaracje QcStatements - szukam QcCompliance
                    if (extension.Oid.Value == OID_QcStatements)
                    {
                        foreach (Asn1Encodable oStat in Asn1Sequence.GetInstance(oVal))
                        {
                            // Each statement is a sequence whose first element is its identifier;
                            // ToString gives the dotted form that is compared with the constant.
                            if (Asn1Sequence.GetInstance(oStat)[0].ToString() == OID_QcCompiliance)
                                bQualified = true;
                        }
                    }
                    // polityki certyfikatu - szukam polityk certyfikatu kwalifikowanego
                    else if (extension.Oid.Value == OID_CertificatePolicies)
                    {
                        foreach (PolicyInformation oPol in CertificatePolicies.GetInstance(oVal).GetPolicyInformation())
                        {
                            string sPol = oPol.PolicyIdentifier.Id;
                            // bQualified is only ever set and never cleared, so either source
                            // alone is enough.
                            if (sPol == OID_QcPPublicWithSSCD || sPol == OID_QcPPublic || sPol == OID_QcPNaturalQSCD || sPol == OID_QcPNatural)
                                bQualified = true;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }
    }
}
