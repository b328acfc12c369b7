/*
 * Wraps one X509Certificate2 and answers questions about it: whether it is a CA or root, whether
 * it is qualified, what its subject and issuer attributes and CRL distribution points are, and
 * whether it is currently valid. The instance is set up by Init or the Certificate setter, which
 * set m_bInit. The CRL, OCSP, OCSP address and date settings are changed through properties before
 * VerifyCertificate is called, and the last error text stays in m_strError for GetErrorMessage.
 * Validation first builds a Windows X509Chain in VerifyCertificateChain. A clean chain is then
 * checked against OCSP through ValidateByOCSP and against a stored CRL through FindCRLInStore. A
 * chain with status errors is classified, and in some cases rebuilt with BouncyCastle in
 * VerifyBCCertCrl, using the chain's certificates and CRLs found in Windows stores.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using CAPI;
using System.Runtime.InteropServices;
using System.Collections;

using System.Security.Cryptography;
using Org.BouncyCastle.Pkix;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities.Date;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using System.Security.Cryptography.X509Certificates;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;
namespace NordeRio
{
    public partial class NordeRioX509
    {
        // OID dla rozszerzenia BasicConstraints certyfikatu informujący czy jest to certyfikat CA
        const string OID_BASIC_CONSTRAINTS2 = "2.5.29.19";
        // OID dla rozszerzenia określającego punkty dystrybucji CRL
        const string OID_CRL_DISTRIBUTIONPOINTS = "2.5.29.31";
        // OID dla rozszerzenia Qualified Certificate Statements
        const string OID_QcStatements = "1.3.6.1.5.5.7.1.3";
        // OID statusu kwalifikowanego
        const string OID_QcCompiliance = "0.4.0.1862.1.1";
        // OID rozszerzenia certificate policies
        const string OID_CertificatePolicies = "2.5.29.32";
        // OID dla Public key w Support Signing Device
        const string OID_QcPPublicWithSSCD = "0.4.0.1456.1.1";
        // OID dla Public key in SSCD
        const string OID_QcPPublic = "0.4.0.1456.1.2";
        // OID dla QSCD
        const string OID_QcPNaturalQSCD = "0.4.0.194112.1.2";
        // OID dla Natural
        const string OID_QcPNatural = "0.4.0.194112.1.0";
        // OID certificate policies - polityki ED
        const string OID_CertificateEdPolicies = "1.2.616.1.101.5.2.1.1.1.2";
        // OID rozszerzenia szablonu certyfikatu
        const string OID_CERTIFICATE_TEMPLATE = "1.3.6.1.4.1.311.21.7";
        // OID dla rozszerzenia access info
        const string OID_authorityInfoAccess = "1.3.6.1.5.5.7.1.1";

        // obiekt .Net .509
        private X509Certificate2 m_Certificate;

        // czy inicjalizacja zakończona pomyślnie?
        private bool m_bInit;
        // czy dodać sprawdzanie CRL
        private bool m_bIncludeCRL;
        // czy dodać sprawdzanie OCSP
        private bool m_bIncludeOCSP;
        // data walidacji ręczna
        private DateTime m_dValidateDateTime;

        // komunikat błędu
        private string m_strError;

        // wyłączny adres OCSP
        private string m_sOCSPAddress;


		/// <summary>
		/// Leaves the object uninitialised: with m_bInit false, CA, ROOT and Qualified return false
		/// and VerifyCertificate returns false until Init or the Certificate setter supplies a
		/// certificate. Unlike Init, this leaves CRL checking off.
		/// </summary>
		public NordeRioX509()
		{
            m_bInit = false;
            m_Certificate = null;
            m_bIncludeCRL = false;
            m_bIncludeOCSP = false;
            m_strError = "";
            m_sOCSPAddress = "";
            // MinValue means no manual date: VerifyCertificateChain sets the chain's
            // VerificationTime only for values later than MinValue, so the chain engine uses its
            // own default time.
            m_dValidateDateTime = DateTime.MinValue;

		}
        // przeciążony konstruktor - inicjalizacja certyfikatem X509
        public NordeRioX509(X509Certificate2 cert)
        {
            // All fields start at their defaults, and a default DateTime equals DateTime.MinValue,
            // so the validation date here also means no manual date.
            Init(cert);
        }

        // przeciążony konstruktor - inicjalizacja certyfikatem w postaci tablicy bajtów
        public NordeRioX509(byte[] rawData)
        {
            // Parse failures do not throw out of the constructor. They end up in m_strError, so
            // callers should check IsCertificatePresent afterwards.
            Init(rawData);
        }

        // inicjalizacja obiektu certyfikatem X509
        public void Init(X509Certificate2 cert)
        {
            // The error text and init flag are reset first, so calling Init again with null leaves
            // the object uninitialised even if it held a certificate before.
            m_strError = "";
            m_bInit = false;

            m_Certificate = cert;
            // Init turns CRL checking on and OCSP off and clears the manual OCSP address,
            // overriding earlier property values. Set IncludeCRL, IncludeOCSP and OCSP_Url after
            // Init, not before. The validation date is not touched.
            m_bIncludeCRL = true;
            m_bIncludeOCSP = false;
            m_sOCSPAddress = "";
            
            if (m_Certificate != null)
            {
                m_bInit = true;
            }
            else
            {
                m_strError = "Przekazano pusty obiekt certyfikatu.";
            }
        }

        // inicjalizacja obiektu tablica bajtów
        public void Init(byte[] rawData)
        { 
            try
            {
                if (rawData != null)
                {
                    // The X509Certificate2 constructor throws on bytes it cannot parse; that
                    // exception is caught below and its message becomes the error text.
                    m_Certificate = new X509Certificate2(rawData);
                    m_bIncludeCRL = true;
                    m_bIncludeOCSP = false;
                    m_sOCSPAddress = "";
                    m_strError = "";

                    if (m_Certificate != null)
                    {
                        m_bInit = true;
                    }
                    else
                    {
                        m_strError = "Przekazano pusty obiekt certyfikatu.";
                    }
                }
                else
                {
                    m_strError = "Przekazano pusty bufor danych.";
                }
            }
            catch (System.Exception e)
            {
                // Only the exception message is kept; the object's init flag is not changed here.
                m_strError = e.Message;
            }
        }

        // właściwość określająca czy certyfikat jest certyfikatem urzędu CA
        public bool CA
        {
            // Each read runs IsCA again and overwrites m_strError, which IsCA sets to null when
            // the inspection succeeds. GetErrorMessage can therefore return null after this
            // property is read.
            get
            {
                bool bVal = false;
                bool bROOT;
                if (m_bInit)
                {
                    // The root flag from IsCA is discarded here; only the CA flag is returned.
                    IsCA(m_Certificate, out bVal, out bROOT, out m_strError);
                }
                return bVal;
            }
        }

        // właściwość określająca czy certyfikat jest certyfikatem urzędu ROOT CA
        public bool ROOT
        {
            // ROOT can be true only when IsCA has also found the CA flag, because IsCA sets the
            // root flag only inside that branch. Like CA, reading it overwrites m_strError.
            get
            {
                bool bCA;
                bool bVal = false;
                if (m_bInit)
                {
                    IsCA(m_Certificate, out bCA, out bVal, out m_strError);
                }
                return bVal;
            }
        }

        // właściwość określająca czy certyfikat jest kwalifikowany
        public bool Qualified
        {
            // Delegates to IsQualified and, like CA and ROOT, overwrites m_strError on every read.
            get
            {
                bool bVal = false;
                if (m_bInit)
                {
                    IsQualified(m_Certificate, out bVal, out m_strError);
                }
                return bVal;
            }
        }

        // właściwość określająca czy certyfikat jest zainicjalizowany
        public bool IsCertificatePresent
        {
            // True only after a non-null certificate was supplied through a constructor, Init or
            // the Certificate setter.
            get { return m_bInit; }
        }
        // właściwość określająca czy weryfikować listę CRL
        public bool IncludeCRL
        {
            // Read by the parameterless VerifyCertificate; VerifyCertificate(bool) takes its own
            // CRL flag instead.
            get { return m_bIncludeCRL; }
            set { m_bIncludeCRL = value; }
        }

        // właściwość określająca czy weryfikować status przez OCSP
        public bool IncludeOCSP
        {
            // Only the parameterless VerifyCertificate uses this flag; the overload with a bool
            // argument always passes false for OCSP.
            get { return m_bIncludeOCSP; }
            set { m_bIncludeOCSP = value; }
        }

        // właściwość zwracająca informację o adresie OCSP
        public string OCSP_Url
        {
            // Passed to ValidateByOCSP as a manual responder address. It is logged there only when
            // non-empty, and always forwarded to the OCSP query.
            get { return m_sOCSPAddress; }
            set { m_sOCSPAddress = value; }
        }

        // właściwość dostępu do certyfikatu X509
        public X509Certificate2 Certificate
        {
            get { return m_Certificate; }
            // Unlike Init, the setter leaves the CRL and OCSP flags, the OCSP address and the
            // error text unchanged and only updates the certificate and the init flag.
            set 
            { 
                m_Certificate = value;
                if(m_Certificate != null)
                    m_bInit = true;
                else
                    m_bInit = false;
            }
        }

        /// <summary>
        /// Applied only to the Windows chain build; the BouncyCastle path build in VerifyBCCertCrl
        /// always validates at the current UTC time.
        /// </summary>
        public DateTime ValidateDateTime
        {
            get { return m_dValidateDateTime; }
            set { m_dValidateDateTime = value; }
        }

        // metoda pobrania certyfikatu z magazynu
        public static X509Certificate2 GetCertFromStore(string sStore)
        {
            // Opens the named CurrentUser store, which must already exist. It keeps only
            // certificates valid at the current time and shows the Windows selection dialog. Any
            // exception is shown in a message box and null is returned.
            try
            {
                // wskazanie magazynu
                X509Store my = new X509Store(sStore,
                    StoreLocation.CurrentUser);
                // otwarcie do odczytu
                my.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection = X509Certificate2UI.SelectFromCollection(my.Certificates.Find(X509FindType.FindByTimeValid,DateTime.Now,false),
                                        "Certificate Select",
                                        "Select a certificate from the following list to get information on that certificate",
                                         X509SelectionFlag.SingleSelection);

                // Cancelling the dialog or choosing nothing gives an empty collection, reported as
                // null.
                if (collection.Count == 0)
                {
                    return null;
                }
                else
                {
                    return collection[0];
                }
                
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }

        // dostęp do atrybutu C podmiotu
        public static string GetCertCountry(X509Certificate2 cer)
        {
            // Returns an empty string when the certificate is null or has no C attribute in its
            // subject.
            return GetFromSubjectDN(cer, "C");
        }
        // dostęp do atrybutu CN podmiotu
        public static string GetCertCN(X509Certificate2 cer)
        {
            return GetFromSubjectDN(cer, "CN");
        }
        // dostęp do atrybutu C wystawcy
        public static string GetIssuerCertCountry(X509Certificate2 cer)
        {
            return GetFromIssuerDN(cer, "C");
        }
        // dostęp do atrybutu CN wystawcy
        public static string GetIssuerCN(X509Certificate2 cer)
        {            
            // Same lookup as GetCertCN, but on the issuer name, so a self-signed certificate gives
            // the same value from both.
            return GetFromIssuerDN(cer, "CN");
        }

        // pobranie wartości atrybutu z nazwy wystawcy certyfikatu
        public static string GetFromIssuerDN(X509Certificate2 cer, string sKey)
        {
            // Decodes the issuer name as a comma-separated string and returns the trimmed value of
            // the first part whose trimmed key equals sKey. The key match is case-sensitive. For
            // "CN=Test CA, O=Org, C=PL" and key "C", the part " C=PL" splits into " C" and "PL",
            // giving "PL".
            string sRet = "";

            if(cer == null)
                return sRet;

            string[] parts = cer.IssuerName.Decode(X500DistinguishedNameFlags.UseCommas).Split(','); 
            foreach(string part in parts) 
            { 
	            // Parts that do not split into exactly two pieces on '=' are skipped, so a value
	            // that itself contains '=' is never returned.
	            string[] keyValue = part.Split('='); 
	            if(keyValue.Length == 2) 
		            if (keyValue[0].Trim() == sKey)
                    {
                        sRet = keyValue[1].Trim();
                        break;
                    }
            } 

            return sRet;
        }

        // pobranie wartości atrybutu z nazwy podmiotu certyfikatu
        public static string GetFromSubjectDN(X509Certificate2 cer, string sKey)
        {
            // Same parsing as GetFromIssuerDN, applied to the subject name; an empty string means
            // a null certificate or no matching key.
            string sRet = "";

            if (cer == null)
                return sRet;
            string[] parts = cer.SubjectName.Decode(X500DistinguishedNameFlags.UseCommas).Split(',');
            foreach (string part in parts)
            {
                string[] keyValue = part.Split('=');
                if (keyValue.Length == 2)
                    if (keyValue[0].Trim() == sKey)
                    {
                        sRet = keyValue[1].Trim();
                        break;
                    }
            }

            return sRet;
        }


        // sprawdzenie czy certyfikat jest certyfikatem urzędu CA
        public static bool IsCA(X509Certificate2 Certyfikat, out bool bCA, out bool bROOT, out string strError)
        {
            // wynik weryfikacji
            strError = null;
            // The return value only reports whether the inspection completed; the answer is in bCA
            // and bROOT. False comes back for a null certificate, a null extension collection or
            // an exception, with the message in strError.
            bCA = false;
            bROOT = false;

            // tablica atrybutów
            X509ExtensionCollection oExtCollect; 
            X509ExtensionEnumerator oExtEnum;      

            if (Certyfikat != null)
            {
                
                try
                {
                    oExtCollect = Certyfikat.Extensions;                

                    if (oExtCollect == null)
                        return false;

                    // przechodzę przez wszystkie atrybuty w poszukiwaniu atrybutu basic constraints
                    // jeżeli CertificateAuthority na true - ustawiam odpowiednią flagę

                    // inicjalizacja enumeratora
                    oExtEnum = oExtCollect.GetEnumerator();
                    while (oExtEnum.MoveNext())
                    {
                        X509Extension extension = oExtEnum.Current;

                        if (extension.Oid.Value == OID_BASIC_CONSTRAINTS2)
                        {
                            // The extension is decoded again from its raw bytes into the typed
                            // basic constraints class so that its CertificateAuthority flag can be
                            // read.
                            X509BasicConstraintsExtension basicConstraints = new X509BasicConstraintsExtension(new AsnEncodedData(extension.RawData), extension.Critical);

                            if (basicConstraints.CertificateAuthority)
                            {
                                bCA = true;
                                // Root is decided by comparing the issuer and subject strings, so
                                // any self-issued CA counts as root. The signature is not checked
                                // here.
                                if (Certyfikat.Issuer == Certyfikat.Subject)
                                {
                                    bROOT = true;
                                }

                                // Scanning stops at the first basic constraints extension marked
                                // as CA. One without the CA flag lets the loop continue and ends
                                // with true and both flags false.
                                return true;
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

            return false;
        }

        // pobranie punktów dystrybucji list CRL z certyfikatu
        public static bool GetCDP(X509Certificate2 Certyfikat, out List<string> CDPs, out string strError, string sSrc = "CA")
        {
            // wynik weryfikacji
            strError = null;

            // CDPs stays null when the certificate has no CRL distribution points extension, so
            // callers must check for null even when the method returns true.
            CDPs = null;

            // tablica atrybutów
            X509ExtensionCollection oExtCollect;
            X509ExtensionEnumerator oExtEnum;

            if (Certyfikat != null)
            {

                try
                {
                    oExtCollect = Certyfikat.Extensions;

                    if (oExtCollect == null)
                        return false;

                    // przechodzę przez wszystkie atrybuty w poszukiwaniu punktów dystrybucji CRL

                    // inicjalizacja enumeratora
                    oExtEnum = oExtCollect.GetEnumerator();
                    while (oExtEnum.MoveNext())
                    {
                        X509Extension extension = oExtEnum.Current;
                        if (extension.Oid.Value == OID_CRL_DISTRIBUTIONPOINTS)
                        {
                            // Parsed with BouncyCastle from the extension's DER bytes. Malformed
                            // data throws and ends in the catch, which returns false.
                            CrlDistPoint cdp = CrlDistPoint.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(extension.RawData));
                            if(cdp != null)
                            {
                                DistributionPoint[] distributionPoints = cdp.GetDistributionPoints();

                                // A new list is made for each CRL distribution points extension.
                                // Each entry is the URL, then TSL.Separator, then a source tag:
                                // sSrc, or "ROOT" when the CRL is expected from a root.
                                CDPs = new List<string>();

                                foreach (DistributionPoint distributionPoint in distributionPoints)
                                { 
                                    // The point name is cast to GeneralNames, and only URI-type
                                    // names are taken. Other name types, such as directory names,
                                    // are skipped.
                                    foreach (GeneralName generalName in ((GeneralNames)distributionPoint.DistributionPointName.Name).GetNames())
                                    {
                                        if (generalName.TagNo == GeneralName.UniformResourceIdentifier)
                                        {
                                            DerIA5String derurl = DerIA5String.GetInstance(generalName.Name);
                                            string src = sSrc;

                                            // A chain is built for each URI to find where this
                                            // certificate sits. With iCount elements, index
                                            // iCount-2 is the certificate right under the top
                                            // element. For a chain [end, intermediate, root],
                                            // iCount is 3, index 1 is the intermediate, and its
                                            // CRL is tagged "ROOT".
                                            X509Chain chainVer = new X509Chain();
                                            chainVer.Build(Certyfikat);

                                            if (chainVer.ChainElements != null)
                                            {
                                                int iCount = chainVer.ChainElements.Count;
                                                if (iCount > 1)
                                                {
                                                    if (chainVer.ChainElements[iCount - 2].Certificate.Thumbprint == Certyfikat.Thumbprint)
                                                    {
                                                        src = "ROOT";
                                                    }
                                                }
                                            }

                                            // A self-issued certificate is always tagged "ROOT",
                                            // whatever the chain result.
                                            if (Certyfikat.Issuer == Certyfikat.Subject)
                                            {
                                                src = "ROOT";
                                            }

                                            // The IA5 string's text is the URL itself; empty
                                            // strings are not added.
                                            string sCDP = derurl.ToString();

                                            if (!string.IsNullOrEmpty(sCDP))
                                            {
                                                CDPs.Add(sCDP + TSL.Separator + src);
                                            }
                                        }
                                    }
                                }

                                
                            }

                        }
                    }

                    // True also when no extension matched; in that case CDPs is still null.
                    return true;
                }
                catch (Exception ex)
                {
                    strError = ex.Message;
                    return false;
                }
            }

            return false;
        }

        // sprawdzenie czy certyfikat jest certyfikatem e-ZLA
        public static bool IsEZLA(X509Certificate2 Certyfikat, out bool bEZLA, out string strError)
        {
            // wynik weryfikacji
            strError = null;
            // bEZLA is set only when a certificate template extension is present and the issuer
            // string equals the fixed name below exactly, including the order of attributes and
            // the spacing. The return value again only means that the scan completed.
            bEZLA = false;
            // tablica atrybutów
            X509ExtensionCollection oExtCollect;
            X509ExtensionEnumerator oExtEnum;

            if (Certyfikat != null)
            {

                try
                {
                    oExtCollect = Certyfikat.Extensions;

                    if (oExtCollect == null)
                        return false;

                    // przechodzę przez wszystkie atrybuty w poszukiwaniu atrybutu szablonu certyfikatu
                    // jeżeli wystawcą jest urząd e-ZLA - ustawiam odpowiednią flagę

                    // inicjalizacja enumeratora
                    oExtEnum = oExtCollect.GetEnumerator();
                    while (oExtEnum.MoveNext())
                    {
                        X509Extension extension = oExtEnum.Current;

                        if (extension.Oid.Value == OID_CERTIFICATE_TEMPLATE)
                        {
                            // The comparison is against the .NET issuer string form, so the same
                            // name written in another order or with other spacing does not match.
                            if(Certyfikat.Issuer == "CN=ZUSeZLAIssuingCA, O=ZUS, C=PL")
                            {
                                bEZLA = true;
                                return true;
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

            return false;
        }


        // metoda wyszukiwania listy CRL w magazynach windows
        public static byte[] FindCRLInStore(Org.BouncyCastle.X509.X509Certificate BCer, string StoreName)
        {
            // otwieram magazyn o nazwie podanej w argumentach
            X509Store m_Store = new X509Store(StoreName, StoreLocation.CurrentUser);
            // Enumerates the store's CRLs through CryptoAPI, passing the previous context to get
            // the next one. It returns the encoded bytes of the first CRL whose issuer equals the
            // certificate's issuer DN, or null when none matches. Freshness is not checked; the
            // first match in store order wins.
            IntPtr hCrlContext = IntPtr.Zero;
            m_Store.Open(OpenFlags.OpenExistingOnly);
            do
            {
                // A zero handle means the enumeration has ended, which ends the loop with a null
                // result.
                hCrlContext = WinCrypt32.CertEnumCRLsInStore(m_Store.StoreHandle, hCrlContext);
                if (hCrlContext == IntPtr.Zero)
                    break;

                // The context and its info are copied from unmanaged memory; pCrlInfo points into
                // the same CryptoAPI context.
                WinCrypt32.CRL_CONTEXT oCrlContext = (WinCrypt32.CRL_CONTEXT)Marshal.PtrToStructure(hCrlContext, typeof(WinCrypt32.CRL_CONTEXT));
                WinCrypt32.CRL_INFO oCRLInfo = (WinCrypt32.CRL_INFO)Marshal.PtrToStructure(oCrlContext.pCrlInfo, typeof(WinCrypt32.CRL_INFO));

                // CRLs with an empty issuer blob are skipped, because there is no name to compare.
                if (oCRLInfo.Issuer.pbData != IntPtr.Zero && oCRLInfo.Issuer.cbData > 0)
                { 
                    byte[] rbRawIssu = new byte[(int)oCRLInfo.Issuer.cbData];
                    Marshal.Copy(oCRLInfo.Issuer.pbData, rbRawIssu, 0, (int)oCRLInfo.Issuer.cbData);

                    // The raw issuer bytes are parsed as a BouncyCastle X509Name so that they can
                    // be compared with the certificate's IssuerDN as names, not as strings.
                    Org.BouncyCastle.Asn1.X509.X509Name nin = X509Name.GetInstance(rbRawIssu);
                    if (nin.Equals(BCer.IssuerDN))
                    {
                        if (oCrlContext.cbCrlEncoded > 0 && oCrlContext.pbCrlEncoded != IntPtr.Zero)
                        {
                            // The encoded CRL is copied into a managed array before it is
                            // returned, so the caller does not depend on the native context.
                            byte[] rbCRL = new byte[oCrlContext.cbCrlEncoded];
                            int iSize = oCrlContext.cbCrlEncoded;
                            Marshal.Copy(oCrlContext.pbCrlEncoded, rbCRL, 0, iSize);
                            return rbCRL;
                        }
                        // A matching CRL without encoded bytes ends the search and returns null
                        // instead of trying later CRLs.
                        break;
                    }
                }
            }
            while (hCrlContext != IntPtr.Zero);

            m_Store.Close();
            return null;
        }

        // metoda wyszukiwania listy CRL w magazynach windows komputera
        public static byte[] FindCRLInStoreMachine(Org.BouncyCastle.X509.X509Certificate BCer, string StoreName)
        {
            // otwieram magazyn o nazwie podanej w argumentach
            X509Store m_Store = new X509Store(StoreName, StoreLocation.LocalMachine);
            // Same search as FindCRLInStore, but in the LocalMachine store of that name.
            // VerifyCertificateChain uses it as a fallback when the user store has no match.
            IntPtr hCrlContext = IntPtr.Zero;
            m_Store.Open(OpenFlags.OpenExistingOnly);
            do
            {
                hCrlContext = WinCrypt32.CertEnumCRLsInStore(m_Store.StoreHandle, hCrlContext);
                if (hCrlContext == IntPtr.Zero)
                    break;

                WinCrypt32.CRL_CONTEXT oCrlContext = (WinCrypt32.CRL_CONTEXT)Marshal.PtrToStructure(hCrlContext, typeof(WinCrypt32.CRL_CONTEXT));
                WinCrypt32.CRL_INFO oCRLInfo = (WinCrypt32.CRL_INFO)Marshal.PtrToStructure(oCrlContext.pCrlInfo, typeof(WinCrypt32.CRL_INFO));

                if (oCRLInfo.Issuer.pbData != IntPtr.Zero && oCRLInfo.Issuer.cbData > 0)
                {
                    byte[] rbRawIssu = new byte[(int)oCRLInfo.Issuer.cbData];
                    Marshal.Copy(oCRLInfo.Issuer.pbData, rbRawIssu, 0, (int)oCRLInfo.Issuer.cbData);

                    Org.BouncyCastle.Asn1.X509.X509Name nin = X509Name.GetInstance(rbRawIssu);
                    if (nin.Equals(BCer.IssuerDN))
                    {
                        if (oCrlContext.cbCrlEncoded > 0 && oCrlContext.pbCrlEncoded != IntPtr.Zero)
                        {
                            byte[] rbCRL = new byte[oCrlContext.cbCrlEncoded];
                            int iSize = oCrlContext.cbCrlEncoded;
                            Marshal.Copy(oCrlContext.pbCrlEncoded, rbCRL, 0, iSize);
                            return rbCRL;
                        }
                        // As in the user-store version, a matching entry without encoded data
                        // stops the search with null.
                        break;
                    }
                }
            }
            while (hCrlContext != IntPtr.Zero);

            m_Store.Close();
            return null;
        }

        // weryfikacja łańcucha certyfkatów X509 z listami CRL
        public static bool VerifyBCCertCrl(IList CertCol, IList CrlCol, Org.BouncyCastle.X509.X509Certificate rootCert, Org.BouncyCastle.X509.X509Certificate endCert, bool bUseCRL, out string sError)
        {
            // Builds a PKIX path with BouncyCastle from rootCert, used as the only trust anchor,
            // to endCert, searching CertCol for certificates and CrlCol for CRLs. Returns true
            // only when the builder returns a path with at least one certificate. All failures go
            // to sError.
            sError = "";

            try
            {
                // tworzę kolekcję certyfikatów
                IX509Store x509Certs =null;
                IX509Store x509CRLs =null;

                // Create CertStore containing end certificate
                if (CertCol != null)
                { 
                    // Either collection may be null; only the ones given are added as stores for
                    // path building.
                    x509Certs = X509StoreFactory.Create(
                                                       "Certificate/Collection",
                                                       new X509CollectionStoreParameters(CertCol));
                }
                // tworzę kolekcję list CRL
                if (CrlCol != null)
                {
                     x509CRLs = X509StoreFactory.Create(
                                                      "CRL/Collection",
                                                      new X509CollectionStoreParameters(CrlCol));
                }


                // określam czas walidacji

                DateTime validDate = DateTime.Now.ToUniversalTime();

                // Create TrustAnchor (root certificate)
                ISet rootAnchor = new HashSet();
                // Without a root certificate the anchor set stays empty and no path is built; the
                // method then reports that there are no certificates to verify.
                if (rootCert != null)
                {
                    rootAnchor.Add(new TrustAnchor(rootCert, null));
                }

                // Build certification path
                PkixCertPathBuilder pathBuilder = new PkixCertPathBuilder();
                X509CertStoreSelector holderConstraints = new X509CertStoreSelector();
                if (endCert != null)
                {
                    // The target is selected by subject and issuer DN only. Another certificate
                    // with the same names in CertCol could also satisfy the selector.
                    holderConstraints.Subject = endCert.SubjectDN;
                    holderConstraints.Issuer = endCert.IssuerDN;
                }
                

                if (rootAnchor.Count > 0 && endCert != null)
                {
                    // Create build parameters
                    PkixBuilderParameters buildParams = new PkixBuilderParameters(rootAnchor, holderConstraints);
                    // dodaj kolekcję certyfikatów jeżeli istnieje
                    if (x509Certs != null)
                        buildParams.AddStore(x509Certs);
                    // dodaj kolekcję list CRL jeżeli istnieje
                    if (x509CRLs != null)
                        buildParams.AddStore(x509CRLs);

                    // jeżeli nie sprawdzam CRL wyłączam tą opcję
                    if (!bUseCRL)
                    {
                        // Revocation checking stays at the builder's default unless bUseCRL is
                        // false. With it on, revocation problems surface as a builder exception
                        // caught below.
                        buildParams.IsRevocationEnabled = false;
                    }

                    // Set the time (to check validity with CRL, for example)
                    buildParams.Date = new DateTimeObject(validDate);

                    // Build path
                    PkixCertPathBuilderResult result = pathBuilder.Build(buildParams);
                    if (result == null)
                    {
                        // A null result is treated as an undetermined verification and reported as
                        // a failure.
                        sError = "Nie można zbudować ścieżki dla certyfikatu. Wynik weryfikacji nieokreślony.";
                        return false;
                    }

                    if(result.CertPath.Certificates.Count==0)
                    {
                        // An empty path counts as a failure, with the message that the store does
                        // not hold the full set of certificates.
                        sError = "Nie można zbudować ścieżki dla certyfikatu. Brak kompletu certyfikatów w magazynie.";
                        return false;
                    }

                    return true;

                }
                else
                {
                    sError = "Brak certyfikatów do weryfikacji.";
                }

                return false;
            }
            catch (PkixCertPathBuilderException pe)
            {
                // Builder failures are reported with the exception's message and, when present,
                // its inner message on separate lines.
                sError = "Nie udało się zbudować ścieżki certyfikatów.";
                if (!string.IsNullOrEmpty(pe.Message))
                {
                    sError += "\nSzczegóły: " + pe.Message;
                }
                if (pe.InnerException != null)
                {
                    sError += "\nBłąd wewnętrzny: " + pe.InnerException.Message;
                }
            }
            catch (Exception e)
            {
                // Any other exception, for example from creating the stores, is reported the same
                // way under a general message.
                sError = "Wystąpił błąd w czasie składania ścieżki certyfikatów.";
                if (!string.IsNullOrEmpty(e.Message))
                {
                    sError +="\nSzczegóły: "+e.Message;
                }
                if (e.InnerException != null)
                {
                    sError +="\nBłąd wewnętrzny: "+e.InnerException.Message;
                }
            }

            // Reached after either catch, so every exception path returns false.
            return false;

        }

        // weryfikacja łańcucha certyfkatów X509
        public static bool VerifyCertificateChain(X509Certificate2 cer, bool bIncludeCrl, bool bIncludeOCSP, string OcspUrl, DateTime dValidateDateTimed, out string err)
        {
            // flaga sukcesu weryfikacji
            bool ret = false;

            // błąd pusty
            err = "";

            // budowa łańcucha walidacji
            X509Chain chainVer = new X509Chain();

            // BouncyCastle copies of the end certificate, of the top of the chain and of the whole
            // chain, filled only when the Windows result needs a second check with
            // VerifyBCCertCrl.
            Org.BouncyCastle.X509.X509Certificate BCer = null;
            Org.BouncyCastle.X509.X509Certificate issuerBCer = null;
            Org.BouncyCastle.X509.X509Certificate BCroot = null;
            IList lstCertch = null;
            IList _lstCrlch = null;
            // Set when the Windows engine could not get revocation data while CRL checking was
            // requested. It defers the decision to the BouncyCastle path build and changes the
            // error reported if that fails.
            bool isDetailed = false;
            try
            {
                // The CRL flag decides whether the Windows chain engine checks revocation online.
                // Without it, revocation is not checked at this stage at all.
                chainVer.ChainPolicy.RevocationMode = bIncludeCrl ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
                // Only a date later than MinValue overrides the verification time.
                if (dValidateDateTimed > DateTime.MinValue)
                {
                    chainVer.ChainPolicy.VerificationTime = dValidateDateTimed;
                }

                // budowa łańcucha
                if (chainVer.Build(cer) && chainVer.ChainStatus.Length == 0)
                {

                    // jeżeli wykonywana jest weryfikaja bez listy CRL ale z OCSP 
                    if (!bIncludeCrl & bIncludeOCSP)
                    {
                        // ponawiam walidację z OCSP
                        OCSP.OCSStatus ocspStat = ValidateByOCSP(chainVer.ChainElements, OcspUrl, out err);
                        // In the OCSP-only mode, a clean chain is accepted on OCSP OK and rejected
                        // on ERROR. NO_OCSP turns on the CRL check below as a fallback, so a
                        // certificate without an OCSP responder is still checked for revocation.
                        if (ocspStat == OCSP.OCSStatus.OK)
                        {
                            return true;
                        }
                        else if (ocspStat == OCSP.OCSStatus.ERROR)
                        {
                            return false;
                        }
                        else
                        {
                            // włączam flagę błędu CRL
                            bIncludeCrl = true;
                        }
                    }
                    // Even after a clean Windows result, the end certificate is checked against
                    // the first matching CRL in the CurrentUser "CA" store. Only a listed serial
                    // fails it; no stored CRL means it passes.
                    if (bIncludeCrl)
                    {
                        try
                        {
                            if (chainVer.ChainElements.Count > 0)
                            {
                                // Element 0 of the chain is always the certificate being verified.
                                BCer = DotNetUtilities.FromX509Certificate(chainVer.ChainElements[0].Certificate);
                                byte[] rbCRLBuf = FindCRLInStore(BCer, "CA");
                                if (rbCRLBuf != null)
                                {
                                    X509CrlParser clspars = new X509CrlParser();
                                    X509Crl crls = clspars.ReadCrl(rbCRLBuf);
                                    if (crls != null)
                                    {
                                        if (crls.IsRevoked(DotNetUtilities.FromX509Certificate(chainVer.ChainElements[0].Certificate)))
                                        {
                                            err = "Status certyfikatu: odwołany.";
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any failure while reading or parsing the stored CRL rejects the
                            // certificate, with the exception message added when present.
                            err = "Nie można zweryfikować certyfikatu z listą CRL.";
                            if (!string.IsNullOrEmpty(ex.Message))
                            {
                                err += " Szczegóły: " + ex.Message;
                            }
                            return false;
                        }
                    }

                    // certyfikat prawidłowo zbudowany i niewykazujący zadnych błędów
                    return true;
                }

                // flagi wyników analizy statusu łańcucha
                bool bRevocationOffLine = false;
                // Each ChainStatus entry sets one flag. strError keeps the text of the last entry,
                // so all the messages below show the last status, not the one that caused them.
                bool bNotSignatureValid = false;
                bool bRevoked = false;
                bool bNotTimeValid = false;
                bool bPartialChain = false;
                string strError = "";
                int iOther = 0;

                // analizuję status łańcucha
                foreach (X509ChainStatus stat in chainVer.ChainStatus)
                {
                    // Overwritten on every loop pass; the last entry wins.
                    strError = stat.StatusInformation;

                    // Offline or unknown revocation is recorded only when CRL checking was
                    // requested; otherwise these statuses are ignored and do not count toward
                    // iOther.
                    if (stat.Status == X509ChainStatusFlags.RevocationStatusUnknown || stat.Status == X509ChainStatusFlags.OfflineRevocation)
                    {
                        if (bIncludeCrl)
                        {
                            bRevocationOffLine = true;
                        }
                    }

                    else if (stat.Status == X509ChainStatusFlags.NotSignatureValid)
                    {
                        bNotSignatureValid = true;
                    }

                    else if (stat.Status == X509ChainStatusFlags.Revoked)
                    {
                        bRevoked = true;
                    }

                    else if (stat.Status == X509ChainStatusFlags.NotTimeValid)
                    {
                        bNotTimeValid = true;
                    }

                    else if(stat.Status == X509ChainStatusFlags.PartialChain)
                    { 
                        bPartialChain = true;
                    }

                    else           
                        iOther++;
                }

                // jeżeli wykryto błąd odwołania sprawdzam dodatkowo czy rzeczywiście certyfikat został odwołany
                try
                {
                    // A Windows revocation result is cleared when a CRL for the certificate's
                    // issuer exists in the CurrentUser "CA" store and does not list it. With no
                    // stored CRL, or on any exception, the flag keeps the Windows result.
                    if (bRevoked && chainVer.ChainElements.Count > 0)
                    {
                        Org.BouncyCastle.X509.X509Certificate bcer = DotNetUtilities.FromX509Certificate(chainVer.ChainElements[0].Certificate);

                        byte[] rbCRLBuf = FindCRLInStore(bcer, "CA");
                        if (rbCRLBuf != null)
                        {
                            X509CrlParser clspars = new X509CrlParser();
                            X509Crl crls = clspars.ReadCrl(rbCRLBuf);
                            if (crls != null)
                            {
                                if (!crls.IsRevoked(bcer))
                                {
                                    bRevoked = false;
                                }
                            }
                        }
                    }
                }
                catch { }

                // jeżeli wykryto błąd sygnatury przechodzę bezpośrednio do weryfikacji ścieżki
                if (!bNotSignatureValid)
                {
                    // jeżeli nie udało się pobrać CRL sprawdzam czy może jakieś wyjątki są dozwolone

                    if (bRevocationOffLine)
                    {
                        // wykonywana jest weryfikaja z listą CRL i z OCSP 
                        if (bIncludeCrl & bIncludeOCSP)
                        {
                            // ponawiam walidację z OCSP
                            if (ValidateByOCSP(chainVer.ChainElements, OcspUrl, out err) == OCSP.OCSStatus.OK)
                            {
                                // wyłączam flagę błędu CRL
                                bRevocationOffLine = false;
                            }
                            // OCSP nie wykonało poprawnej weryfikacji sprawdzam czy nie ma potrzeby dalszej weryfikacji CRL'i
                            else
                            {
                                // OCSP nie wykonało poprawnej weryfikacji
                                bRevocationOffLine = false;
                                // A failed OCSP retry does not reject the certificate here. It
                                // marks the case for the BouncyCastle path build with local CRLs
                                // below, and the OCSP error text in err can later be overwritten.
                                isDetailed = true;
                            }
                        }
                        else if (bIncludeCrl)
                        {
                            // With CRL checking only, missing revocation data is also deferred to
                            // the path build instead of failing at once.
                            bRevocationOffLine = false;
                            isDetailed = true;
                        }
                    }
                    // jeżeli mimo wszystko po wszystkich próbach dalej istnieje błąd zwracam komunikat
                    if(bRevocationOffLine)
                    {
                        err = "Nie można zweryfikować certyfikatu. Brak aktualnej listy CRL.";

                        if (!string.IsNullOrEmpty(strError))
                        {
                            err += " Szczegóły: " + strError;
                        }
                        return false;
                    }

                    // Checks run in the order revoked, expired, partial chain; the first one that
                    // applies returns false with its message.
                    if (bRevoked)
                    {
                        err = "Status certyfikatu: odwołany.";
                        if (!string.IsNullOrEmpty(strError))
                        {
                            err += " Szczegóły: " + strError;
                        }
                        return false;
                    }
                    else if (bNotTimeValid)
                    {
                        err = "Status certyfikatu: nieważny.";
                        if (!string.IsNullOrEmpty(strError))
                        {
                            err += " Szczegóły: " + strError;
                        }
                        return false;
                    }
                    else if (bPartialChain)
                    {
                        err = "Status certyfikatu: nie można zbudować pełnej ścieżki (brak zarejestrowanych wszystkich certyfikatów łańcucha w magazynie).";
                        if (!string.IsNullOrEmpty(strError))
                        {
                            err += " Szczegóły: " + strError;
                        }
                        return false;
                    }
                    else if(iOther==0 && !isDetailed)
                    {
                        // Accepts only when no unclassified status appeared and no revocation
                        // check was deferred. Everything else, including signature errors, falls
                        // through to the BouncyCastle path build.
                        return true;
                    }
                }

                // weryfikacja ścieżki z listami CRL

                // pobieram kolekcję certyfikatów
                if (chainVer.ChainElements.Count > 0)
                {
                    // Every chain element becomes a BouncyCastle certificate. Index 0 is kept as
                    // the target and the last index as the trust anchor. For [end, intermediate,
                    // root], CRLs are looked up for end and intermediate only.
                    lstCertch = new ArrayList();


                    _lstCrlch = new ArrayList();
                    for (int i = 0; i < chainVer.ChainElements.Count; i++)
                    {
                        // dodaję certyfikat do kolekcji buforowanej
                        Org.BouncyCastle.X509.X509Certificate BCertch = DotNetUtilities.FromX509Certificate(chainVer.ChainElements[i].Certificate);
                        if (BCertch != null)
                        {
                            lstCertch.Add(BCertch);

                            // zapamiętuję certyfikat końcowy
                            if (i == 0)
                            {
                                BCer = BCertch;
                            }

                            // zapamiętuję certyfikat ROOT
                            if (i == (chainVer.ChainElements.Count - 1))
                            {
                                issuerBCer = BCertch;
                            }

                            // wyszukuję i dodaję listę CRL dla certyfikatu końcowego i jego wystawcy
                            if (i == 1 || i == 0)
                            {
                                // The end certificate's issuer CRL is searched in the "CA" store
                                // and index 1's in the "ROOT" store, first for the current user
                                // and then for the machine. A missing CRL is simply left out of
                                // the list.
                                byte[] rbCRLBuf = FindCRLInStore(BCertch, i == 0 ? "CA":"ROOT");
                                if (rbCRLBuf == null)
                                {
                                    rbCRLBuf = FindCRLInStoreMachine(BCertch, i == 0 ? "CA" : "ROOT");
                                }
                                

                                if (rbCRLBuf != null)
                                {
                                    X509CrlParser clspars = new X509CrlParser();
                                    X509Crl crlch = clspars.ReadCrl(rbCRLBuf);
                                    if (crlch != null)
                                    {
                                        _lstCrlch.Add(crlch);
                                    }
                                }
                            }
                        }
                    }

                    // weryfikacja kolekcji    
                    ret = VerifyBCCertCrl(lstCertch, _lstCrlch, issuerBCer, BCer, bIncludeCrl, out err);
                    // When both CRL and OCSP are on and the path build with CRLs fails, the path
                    // is rebuilt without revocation. It is accepted only if that rebuild succeeds
                    // and OCSP then answers OK.
                    if (!ret)
                    {
                        if (bIncludeCrl & bIncludeOCSP)
                        {
                            // err is overwritten by this call and by the OCSP call, so the
                            // returned message comes from the last step that ran.
                            bool bCrlOk = VerifyBCCertCrl(lstCertch, _lstCrlch, issuerBCer, BCer, false,out err);
                            if (bCrlOk)
                            {
                                if (ValidateByOCSP(chainVer.ChainElements, OcspUrl, out err) == OCSP.OCSStatus.OK)
                                {
                                    ret = bCrlOk;
                                }
                            }
                        }
                        else if (isDetailed)
                        {
                            // When the Windows chain lacked revocation data and the CRL-enforced
                            // path build also failed, the report is that no current CRL is
                            // available, replacing the builder's detailed error.
                            err = "Nie można zweryfikować certyfikatu. Brak aktualnej listy CRL.";
                            return false;
                        }
                    }
                    
                    // OCSP-only mode after a successful path build, which ran without revocation
                    // because bIncludeCrl is false here. OCSP OK returns true, NO_OCSP rebuilds
                    // with CRLs enforced, and ERROR returns false.
                    if(ret && (!bIncludeCrl && bIncludeOCSP))
                    {
                        OCSP.OCSStatus stat = ValidateByOCSP(chainVer.ChainElements, OcspUrl, out err);
                        if (stat == OCSP.OCSStatus.OK)
                        {
                            return true;
                        }
                        else
                        { 
                            if(stat == OCSP.OCSStatus.NO_OCSP)
                            {
                                return VerifyBCCertCrl(lstCertch, _lstCrlch, issuerBCer, BCer, true,out err);
                            }
                            else
                            { 
                                if(stat == OCSP.OCSStatus.ERROR)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No chain elements means the issuer could not be found; ret stays false.
                    err = "Dla podanego certyfikatu nie można zbudować łańcucha certyfikatów (brak certyfikatu wystawcy).";
                }

                

            }
            catch (System.Exception e)
            {
                // Any unexpected exception becomes the error text, with the inner message on a new
                // line. The result is whatever ret held when it was thrown.
                err = e.Message;
                if (e.InnerException != null)
                {
                    err+="\n"+e.InnerException.Message;
                }
                
            }

            return ret;
        }

        /// <summary>
        /// Queries OCSP for chain element 0, using element 1 as the issuer or the certificate
        /// itself for a one-element chain. A server OK with status Good gives OK; Revoked or
        /// Unknown gives ERROR with a message; NO_OCSP and ERROR from the query are passed on; an
        /// empty chain or an exception gives ERROR. Each step is logged.
        /// </summary>
        private static OCSP.OCSStatus ValidateByOCSP(X509ChainElementCollection chainElements, string OcspUrl, out string sErr)
        {
            eLog.kLog.WriteStart(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");

            sErr = "";

            try
            {
                if (chainElements.Count >= 1)
                {
                    Org.BouncyCastle.X509.X509Certificate BCer = DotNetUtilities.FromX509Certificate(chainElements[0].Certificate);

                    // jeżeli mamy tylko 1 element (sam certyfikat to on wg specyfikacji jest wg serwera ocsp wystawcą)
                    Org.BouncyCastle.X509.X509Certificate BIssuerCer = BCer;
                    eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Pobrano certyfikat");

                    if (chainElements.Count > 1)
                    {
                        BIssuerCer = DotNetUtilities.FromX509Certificate(chainElements[1].Certificate);
                    }
                    eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Pobrano certyfikat wystawcy");

                    // The request is prepared for the end certificate; the issuer and the optional
                    // manual address are given later, to Query.
                    OCSP ocp = new OCSP(BCer, true);
                    eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Przygotowano żądanie OCSP");

                    if (!string.IsNullOrEmpty(OcspUrl))
                    {
                        eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Adres (ręczny)", OcspUrl);
                    }

                    // The manual address is passed as it stands; an empty one is still forwarded.
                    OCSP.OCSStatus ocspok = ocp.Query(BIssuerCer, OcspUrl);
                    eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Wysłano żądanie OCSP");
                    // Lists the responder addresses that the OCSP object holds after the query.
                    if (ocp.OCSP_Urls.Count > 0)
                    {
                        eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Lista adresów OCSP z certyfikatu:");
                        foreach (string ocspurl in ocp.OCSP_Urls)
                        {
                            eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Adres", ocspurl);
                        }
                    }
                    else
                    {
                        eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Certyfikat nie posiada przypisanego adresu OCSP");
                    }

                    // weryfikacja poprawności
                    if (ocspok == OCSP.OCSStatus.OK)
                    {
                        eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Status odpowiedzi serwera: OK");
                        // prawidłowy status
                        if (ocp.Status == OCSP.CertificateStatus.Good)
                        {
                            eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Status certyfikatu w oparciu o OCSP: poprawny (Good)");
                            eLog.kLog.WriteStop(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");
                            return OCSP.OCSStatus.OK;
                        }
                        else if (ocp.Status == OCSP.CertificateStatus.Revoked)
                        {
                            // A revoked answer is returned as ERROR, which callers treat as a
                            // definite rejection.
                            sErr = "Status certyfikatu w oparciu o OCSP: unieważniony (Revoked).";
                            eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", sErr);
                            eLog.kLog.WriteStop(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");
                            return OCSP.OCSStatus.ERROR;
                        }
                        else if (ocp.Status == OCSP.CertificateStatus.Unknown)
                        {
                            // An Unknown answer is treated like revocation, as ERROR, not as a
                            // missing responder.
                            sErr = "Status certyfikatu w oparciu o OCSP: nieznany (Unknown).";
                            eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", sErr);
                            eLog.kLog.WriteStop(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");
                            return OCSP.OCSStatus.ERROR;
                        }
                    }
                    else if (ocspok == OCSP.OCSStatus.NO_OCSP)
                    {
                        eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Status odpowiedzi serwera: NO_OCSP");
                        eLog.kLog.WriteStop(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");
                        // NO_OCSP lets VerifyCertificateChain fall back to CRL checking instead of
                        // rejecting.
                        return OCSP.OCSStatus.NO_OCSP;
                    }
                    else if (ocspok == OCSP.OCSStatus.ERROR)
                    {
                        eLog.kLog.WriteInfo(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", "Status odpowiedzi serwera: ERROR");
                        eLog.kLog.WriteStop(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP");
                        return OCSP.OCSStatus.ERROR;
                    }
                }
                else
                {
                    // With no chain elements there is nothing to query; this case ends in ERROR
                    // below.
                    sErr = "Kolekcja łańcucha certyfikatów jest pusta.";
                    eLog.kLog.WriteError(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", sErr);
                }

                // Also reached when the query was OK but the certificate status matched none of
                // the three branches; sErr then stays empty.
                return OCSP.OCSStatus.ERROR;
            }
            catch (System.Exception e)
            {
                eLog.kLog.WriteError(eLog.kLog.kTyp.Funkcja, "ValidateByOCSP", e.Message);
                // Exceptions are logged and returned as ERROR with the message in sErr.
                sErr = e.Message;
            }

            return OCSP.OCSStatus.ERROR;
        }

        // wykonuje sprawdzenie poprawności certyfikatu opcjonalnie z listą CRL
        public bool VerifyCertificate()
        {
            // Uses all instance settings, including the manual OCSP address and validation date.
            // The result text goes into m_strError, empty on success unless a step below writes
            // one.
            if (m_bInit)
                return VerifyCertificateChain(m_Certificate, m_bIncludeCRL, m_bIncludeOCSP, m_sOCSPAddress, m_dValidateDateTime, out m_strError);

            return false;
        }

        // wykonuje sprawdzenie poprawności certyfikatu opcjonalnie z listą CRL - dodatkowo można podawać czy sprawdzać CRL
        public bool VerifyCertificate(bool bIncludeCRLs)
        {
            // Forces OCSP off, no manual address and no manual date, so only the CRL flag given
            // here and the current time apply.
            if (m_bInit)
                return VerifyCertificateChain(m_Certificate, bIncludeCRLs, false, null, DateTime.MinValue, out m_strError);

            return false;
        }

        // zwraca komunikat błędu
        public string GetErrorMessage()
        {
            // May be null after CA or ROOT has been read, because IsCA clears the error to null on
            // a successful inspection.
            return m_strError;        
        }

    }

}
