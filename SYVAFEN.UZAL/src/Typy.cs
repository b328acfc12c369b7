using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Security.Tests")]

namespace SYVAFEN.UZAL
{
    /// <summary>
    /// Algorytmy skrótu obsługiwane przez moduł.
    /// </summary>
    public enum AlgorytmSkrotu { SHA256 }

    /// <summary>
    /// Algorytmy kryptograficzne podpisu.
    /// </summary>
    public enum AlgorytmKryptograficzny { RSA }

    /// <summary>
    /// Formaty podpisu: XAdES-BES, XAdES-T (ze znacznikiem czasu), XAdES-XL (z materiałem weryfikacyjnym),
    /// XAdES otaczany (podpis w dokumencie) i otaczający (dokument w podpisie).
    /// </summary>
    public enum FormatPodpisu { XADES_BES, XADES_T, XADES_XL, XadES_Enveloped, XadES_Enveloping }

    /// <summary>
    /// Tryb weryfikacji certyfikatu.
    /// </summary>
    public enum TrybWeryfikacjiCertyfikatu { Pelna, SpdrW }

    /// <summary>
    /// Podpis wewnętrzny (w dokumencie) lub zewnętrzny (odłączony).
    /// </summary>
    public enum TypPodpisu { Wewnetrzny, Zewnetrzny }

    /// <summary>
    /// Sposób wymiany danych dokumentu z modułem.
    /// </summary>
    public enum TrybObslugi { PlikXML, StrumienDanych, WektorDanychBinarnych, DokumentXML, ModulUzLokalny }

    /// <summary>
    /// Wynik operacji: poprawny lub nie, z przyczyną.
    /// </summary>
    public class Wynik
    {
        public bool Poprawny;
        public string Przyczyna;

        public Wynik(bool poprawny, string przyczyna)
        {
            Poprawny = poprawny;
            Przyczyna = przyczyna;
        }
    }

    /// <summary>
    /// Certyfikat klucza publicznego.
    /// </summary>
    public class Certyfikat
    {
        internal X509Certificate2 Cert;

        public Certyfikat(X509Certificate2 cert)
        {
            Cert = cert;
        }

        /// <summary>
        /// Koniec okresu ważności certyfikatu.
        /// </summary>
        public DateTime Wazny_Do
        {
            get { return Cert.NotAfter; }
        }
    }

    /// <summary>
    /// Dokument elektroniczny przekazywany do modułu lub z niego odbierany.
    /// </summary>
    public class EDokument
    {
        public TrybObslugi TrybWymianyDanych;
        public string SciezkaDoPliku;
        public Stream StrumienDanych;
        public byte[] BuforDanych;
        public XmlDocument DokumentXML;

        public EDokument()
        {
            TrybWymianyDanych = TrybObslugi.ModulUzLokalny;
        }

        public EDokument(byte[] dane)
        {
            TrybWymianyDanych = TrybObslugi.WektorDanychBinarnych;
            BuforDanych = dane;
        }

        public EDokument(string sciezka)
        {
            TrybWymianyDanych = TrybObslugi.PlikXML;
            SciezkaDoPliku = sciezka;
        }

        public EDokument(XmlDocument dokument)
        {
            TrybWymianyDanych = TrybObslugi.DokumentXML;
            DokumentXML = dokument;
        }
    }

    /// <summary>
    /// Parametry operacji podpisu.
    /// </summary>
    public class ParametryPodpisu
    {
        public AlgorytmKryptograficzny Algorytm;
        public Certyfikat CertyfikatDoPodpisu;
        public FormatPodpisu Format;
        public AlgorytmSkrotu Skrot;
        public TypPodpisu RodzajPodpisu;
        public bool TrybCichy;
        public SecureString PIN;
    }

    /// <summary>
    /// Zestaw algorytmów systemu (programu) z pliku konfiguracji.
    /// </summary>
    public class AlgorytmProgramu
    {
        public string NazwaSystemu;
        public FormatPodpisu FormatPodpis;
        public bool ZewnetrzyPodpis;
        public AlgorytmKryptograficzny AlgorytmKryptograficznyPodpis;
        public AlgorytmSkrotu AlgorytmSkrotuPodpis;
        public FormatPodpisu FormatWeryfikacja;
        public bool ZewnetrzyWeryfikacja;
        public AlgorytmKryptograficzny AlgorytmKryptograficznyWeryfikacja;
        public AlgorytmSkrotu AlgorytmSkrotuWeryfikacja;
    }

    /// <summary>
    /// Parametry lokalne modułu (treść pliku konfiguracji).
    /// </summary>
    public class ParametryLokalne
    {
        public List<AlgorytmProgramu> ListaAlgorytmowProgramu;
    }

    /// <summary>
    /// Polityka walidacji podpisu.
    /// </summary>
    public class PolitykaWalidacjiPodpisu
    {
    }

    /// <summary>
    /// Polityka walidacji certyfikatu: tryb oraz sprawdzanie list CRL i OCSP.
    /// </summary>
    public class PolitykaWalidacjiCertyfikatu
    {
        public TrybWeryfikacjiCertyfikatu Tryb;
        public bool SprawdzCRL;
        public bool SprawdzOCSP;

        public PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu tryb, bool sprawdzCRL, bool sprawdzOCSP)
        {
            Tryb = tryb;
            SprawdzCRL = sprawdzCRL;
            SprawdzOCSP = sprawdzOCSP;
        }
    }

    /// <summary>
    /// Raport weryfikacji podpisu.
    /// </summary>
    public class RaportWeryfikacjiPodpisu
    {
        public Wynik OgolnyWynikWeryfikacji;
        public Certyfikat CertyfikatPodpisu;
    }

    /// <summary>
    /// Raport weryfikacji certyfikatu.
    /// </summary>
    public class RaportWeryfikacjiCertyfikatu
    {
        public Wynik WynikOperacji;
        public Wynik OgolnyWynikWalidacji;
    }
}
