/*
 * Computes Base64 SHA-256 digests, signs and verifies XAdES documents through BriroZa, and checks
 * certificate chains through NordeRio, reading its parameters from an XML file at construction.
 * Signing and verification share one path: Podpis picks the signature object and binds its Sign or
 * Verify delegate for the format, Wczytaj loads the document into that same object by the
 * document's exchange mode, and then the delegate runs. Skrot maps the digest choice for both
 * signing and hashing and throws for anything but SHA256. The three public checks and the signing
 * method report failures as a Wynik rather than throwing, while the constructor and the digest
 * methods let exceptions out. DataWeryfikacjiCertyfikatu is read by each certificate check.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using BriroZa;
using NordeRio;

namespace SYVAFEN.UZAL
{
    /// <summary>
    /// Moduł UZAL: skróty, podpis i weryfikacja dokumentów XAdES (BriroZa) oraz weryfikacja
    /// certyfikatów (NordeRio), skonfigurowany plikiem XML (UZAL.xml / uzal.xml, konfiguracja.xml).
    /// </summary>
    public class UZAL
    {
        /// <summary>
        /// Parametry wczytane z pliku konfiguracji.
        /// </summary>
        public ParametryLokalne ListaParametrowLokalnych;

        /// <summary>
        /// Chwila, na którą weryfikowane są certyfikaty; DateTime.MinValue - chwila bieżąca.
        /// </summary>
        public DateTime DataWeryfikacjiCertyfikatu;

        /// <summary>
        /// Wczytuje plik konfiguracji modułu. Gdy pliku o podanej nazwie nie ma, szukany jest
        /// w tym samym katalogu plik o tej nazwie pisanej inną wielkością liter (UZAL.xml - uzal.xml).
        /// </summary>
        public UZAL(string sciezkaKonfiguracji)
        {
            // Callers may change this field later; each UZAL_WeryfikujCertyfikat passes its
            // current value to VerifyCertificateChain.
            DataWeryfikacjiCertyfikatu = DateTime.MinValue;
            XmlSerializer xs = new XmlSerializer(typeof(ParametryLokalne));
            // ZnajdzPlik hands back the original path when no case-insensitive match exists, so a
            // missing file surfaces here as the exception from File.OpenRead, thrown out of the
            // constructor.
            using (FileStream fs = File.OpenRead(ZnajdzPlik(sciezkaKonfiguracji)))
                ListaParametrowLokalnych = (ParametryLokalne)xs.Deserialize(fs);
        }

        /// <summary>
        /// Skrót danych w postaci Base64.
        /// </summary>
        public void UZAL_DajSkrot(AlgorytmSkrotu alg, byte[] dane, out string skrot)
        {
            // Skrot throws for any algorithm but SHA256 before anything is hashed; the digest
            // bytes are Base64-encoded, so a 32-byte SHA-256 result becomes a 44-character string.
            skrot = Convert.ToBase64String(DigestAlorithms.ComputeHash(Skrot(alg), dane));
        }

        /// <summary>
        /// Skrót pliku w postaci Base64.
        /// </summary>
        public void UZAL_DajSkrot(AlgorytmSkrotu alg, string sciezka, out string skrot)
        {
            // The open stream and 4096 go to ComputeHash instead of the file's bytes; the using
            // block closes the file even when hashing throws.
            using (FileStream fs = File.OpenRead(sciezka))
                skrot = Convert.ToBase64String(DigestAlorithms.ComputeHash(Skrot(alg), fs, 4096));
        }

        /// <summary>
        /// Weryfikuje podpis XAdES dokumentu; zwraca wynik i certyfikat podpisu.
        /// </summary>
        public RaportWeryfikacjiPodpisu UZAL_WeryfikujPodpis(EDokument dokument, FormatPodpisu format, PolitykaWalidacjiPodpisu polityka)
        {
            // Created before the try so both the success path and the catch fill and return the
            // same report; CertyfikatPodpisu stays unset when loading fails or no certificate is
            // present.
            RaportWeryfikacjiPodpisu raport = new RaportWeryfikacjiPodpisu();
            try
            {
                Func<bool> weryfikuj;
                // Only the verify delegate is kept here, and false is passed for the zewnetrzny
                // argument.
                XMLDSigBase podpis = Podpis(format, false, out weryfikuj, out _);
                // The delegate is bound to the same object Wczytaj fills, so the document must be
                // loaded before weryfikuj is invoked.
                Wczytaj(podpis, dokument);
                bool poprawny = weryfikuj();
                // The certificate is read after verification, so it is reported even when the
                // signature check returned false.
                if (podpis.GetCertificate() != null)
                    raport.CertyfikatPodpisu = new Certyfikat(podpis.GetCertificate());
                raport.OgolnyWynikWeryfikacji = new Wynik(poprawny, poprawny ? "" : "Podpis dokumentu jest niepoprawny.");
            }
            catch (Exception e)
            {
                raport.OgolnyWynikWeryfikacji = new Wynik(false, e.Message);
            }
            return raport;
        }

        /// <summary>
        /// Weryfikuje certyfikat (łańcuch do zaufanego wystawcy, ważność na DataWeryfikacjiCertyfikatu,
        /// opcjonalnie CRL i OCSP).
        /// </summary>
        public RaportWeryfikacjiCertyfikatu UZAL_WeryfikujCertyfikat(Certyfikat certyfikat, PolitykaWalidacjiCertyfikatu polityka)
        {
            RaportWeryfikacjiCertyfikatu raport = new RaportWeryfikacjiCertyfikatu();
            if (certyfikat == null || certyfikat.Cert == null)
            {
                raport.WynikOperacji = new Wynik(false, "Nie wskazano certyfikatu do weryfikacji.");
                raport.OgolnyWynikWalidacji = raport.WynikOperacji;
                return raport;
            }
            try
            {
                string blad;
                bool poprawny = NordeRioX509.VerifyCertificateChain(certyfikat.Cert, polityka.SprawdzCRL, polityka.SprawdzOCSP, null, DataWeryfikacjiCertyfikatu, out blad);
                // WynikOperacji records only that the check ran; validity is carried in
                // OgolnyWynikWalidacji, so a rejected certificate gives a successful operation
                // with a failed validation, its message ending with the library's reason in blad.
                raport.WynikOperacji = new Wynik(true, "");
                raport.OgolnyWynikWalidacji = new Wynik(poprawny, poprawny ? "" : "Certyfikat podpisu jest niepoprawny. " + blad);
            }
            catch (Exception e)
            {
                raport.WynikOperacji = new Wynik(false, e.Message);
                raport.OgolnyWynikWalidacji = raport.WynikOperacji;
            }
            return raport;
        }

        /// <summary>
        /// Podpisuje dokument certyfikatem z parametrów (klucz z magazynu certyfikatów, w trybie cichym
        /// z podanym PIN-em); podpisany dokument trafia do BuforDanych wyniku.
        /// </summary>
        public Wynik UZAL_PodpiszDokument(ParametryPodpisu parametry, EDokument dokument, ref EDokument wynik)
        {
            try
            {
                // These checks return a failed Wynik before any signature object is created or any
                // PIN is set.
                if (parametry.Format == FormatPodpisu.XadES_Enveloping)
                    return new Wynik(false, "Podpis w formacie XadES_Enveloping nie jest obsługiwany.");
                if (parametry.CertyfikatDoPodpisu == null || parametry.CertyfikatDoPodpisu.Cert == null)
                    return new Wynik(false, "Nie wskazano certyfikatu do podpisu.");

                Action podpisz;
                XMLDSigBase podpis = Podpis(parametry.Format, parametry.RodzajPodpisu == TypPodpisu.Zewnetrzny, out _, out podpisz);
                // Algorithms and certificate are set before loading and signing; a non-SHA256
                // choice makes Skrot throw, which the catch turns into a failed Wynik.
                podpis.SetAlgorithms(Skrot(parametry.Skrot), CryptAlgorithm.RSA);
                podpis.SetSigningCertificate(parametry.CertyfikatDoPodpisu.Cert);
                // Outside quiet mode sPIN is set to null, so a PIN left by an earlier quiet call
                // is cleared.
                KeyAccess.sPIN = parametry.TrybCichy ? parametry.PIN : null;
                Wczytaj(podpis, dokument);
                podpisz();

                byte[] dane;
                podpis.Save(out dane);
                // A null wynik is replaced by a new EDokument returned through ref; otherwise the
                // caller's object keeps everything but BuforDanych, which gets dane even when it
                // is null.
                if (wynik == null)
                    wynik = new EDokument();
                wynik.BuforDanych = dane;
                return new Wynik(dane != null, dane != null ? "" : "Nie utworzono podpisanego dokumentu.");
            }
            catch (Exception e)
            {
                // wynik is untouched when the exception comes before BuforDanych is set.
                return new Wynik(false, e.Message);
            }
        }

        /// <summary>
        /// Obiekt podpisu BriroZa dla formatu (XAdES-T, XAdES-XL, pozostałe XAdES-BES).
        /// </summary>
        private static XMLDSigBase Podpis(FormatPodpisu format, bool zewnetrzny, out Func<bool> weryfikuj, out Action podpisz)
        {
            // XADES_T maps to XAdES_T and XADES_XL to XAdES_LT; every other format, including
            // XadES_Enveloping on the verification path, falls through to XAdES_B.
            if (format == FormatPodpisu.XADES_T)
            {
                XAdES_T t = new XAdES_T(zewnetrzny);
                weryfikuj = t.Verify;
                podpisz = t.Sign;
                return t;
            }
            if (format == FormatPodpisu.XADES_XL)
            {
                XAdES_LT lt = new XAdES_LT(zewnetrzny);
                weryfikuj = lt.Verify;
                podpisz = lt.Sign;
                return lt;
            }
            XAdES_B b = new XAdES_B(zewnetrzny);
            weryfikuj = b.Verify;
            podpisz = b.Sign;
            return b;
        }

        /// <summary>
        /// Wczytuje dokument do obiektu podpisu zgodnie z trybem wymiany danych.
        /// </summary>
        private static void Wczytaj(XMLDSigBase podpis, EDokument dok)
        {
            // DokumentXML loads a clone, so changes made while signing stay off the caller's
            // XmlDocument; any mode not matched here throws, and the callers turn that into a
            // failed result.
            if (dok.TrybWymianyDanych == TrybObslugi.PlikXML)
                podpis.Load(dok.SciezkaDoPliku);
            else if (dok.TrybWymianyDanych == TrybObslugi.StrumienDanych)
                podpis.Load(dok.StrumienDanych, dok.SciezkaDoPliku);
            else if (dok.TrybWymianyDanych == TrybObslugi.WektorDanychBinarnych)
                podpis.Load(dok.BuforDanych, dok.SciezkaDoPliku);
            else if (dok.TrybWymianyDanych == TrybObslugi.DokumentXML)
                podpis.Load((System.Xml.XmlDocument)dok.DokumentXML.Clone());
            else
                throw new Exception("Dokument nie zawiera danych (tryb wymiany danych: " + dok.TrybWymianyDanych + ").");
        }

        private static DigestAlorithms.DigestAlgorithm Skrot(AlgorytmSkrotu alg)
        {
            if (alg == AlgorytmSkrotu.SHA256)
                return DigestAlorithms.DigestAlgorithm.SHA256;
            throw new Exception("Nieobsługiwany algorytm skrótu: " + alg + ".");
        }

        /// <summary>
        /// An existing path is returned as is; otherwise each file in the same directory is
        /// compared by name with OrdinalIgnoreCase and the first match wins, e.g. /cfg/UZAL.xml
        /// finds /cfg/uzal.xml, and with no match the original path is returned.
        /// </summary>
        private static string ZnajdzPlik(string sciezka)
        {
            if (File.Exists(sciezka))
                return sciezka;
            // GetFullPath resolves a bare file name against the current directory, so there is
            // still a directory to search.
            string katalog = Path.GetDirectoryName(Path.GetFullPath(sciezka));
            if (Directory.Exists(katalog))
                foreach (string plik in Directory.GetFiles(katalog))
                    if (string.Equals(Path.GetFileName(plik), Path.GetFileName(sciezka), StringComparison.OrdinalIgnoreCase))
                        return plik;
            return sciezka;
        }
    }
}
