using System;
using System.IO;
using System.Xml.Serialization;
using BriroZa;

namespace SYVAFEN.UZAL
{
    /// <summary>
    /// Moduł UZAL: skróty, podpis i weryfikacja dokumentów oraz weryfikacja certyfikatów,
    /// skonfigurowany plikiem XML (UZAL.xml / uzal.xml, konfiguracja.xml).
    /// </summary>
    public class UZAL
    {
        /// <summary>
        /// Parametry wczytane z pliku konfiguracji.
        /// </summary>
        public ParametryLokalne ListaParametrowLokalnych;

        /// <summary>
        /// Chwila, na którą weryfikowane są certyfikaty (domyślnie bieżąca).
        /// </summary>
        public DateTime DataWeryfikacjiCertyfikatu;

        /// <summary>
        /// Wczytuje plik konfiguracji modułu.
        /// </summary>
        public UZAL(string sciezkaKonfiguracji)
        {
            DataWeryfikacjiCertyfikatu = DateTime.MinValue;
            XmlSerializer xs = new XmlSerializer(typeof(ParametryLokalne));
            using (FileStream fs = File.OpenRead(sciezkaKonfiguracji))
                ListaParametrowLokalnych = (ParametryLokalne)xs.Deserialize(fs);
        }

        /// <summary>
        /// Skrót danych w postaci Base64.
        /// </summary>
        public void UZAL_DajSkrot(AlgorytmSkrotu alg, byte[] dane, out string skrot)
        {
            skrot = Convert.ToBase64String(DigestAlorithms.ComputeHash(Algorytm(alg), dane));
        }

        /// <summary>
        /// Skrót pliku w postaci Base64.
        /// </summary>
        public void UZAL_DajSkrot(AlgorytmSkrotu alg, string sciezka, out string skrot)
        {
            using (FileStream fs = File.OpenRead(sciezka))
                skrot = Convert.ToBase64String(DigestAlorithms.ComputeHash(Algorytm(alg), fs, 4096));
        }

        public RaportWeryfikacjiPodpisu UZAL_WeryfikujPodpis(EDokument dokument, FormatPodpisu format, PolitykaWalidacjiPodpisu polityka)
        {
            throw new NotImplementedException();
        }

        public RaportWeryfikacjiCertyfikatu UZAL_WeryfikujCertyfikat(Certyfikat certyfikat, PolitykaWalidacjiCertyfikatu polityka)
        {
            throw new NotImplementedException();
        }

        public Wynik UZAL_PodpiszDokument(ParametryPodpisu parametry, EDokument dokument, ref EDokument wynik)
        {
            throw new NotImplementedException();
        }

        private static DigestAlorithms.DigestAlgorithm Algorytm(AlgorytmSkrotu alg)
        {
            return DigestAlorithms.DigestAlgorithm.SHA256;
        }
    }
}
