using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace SlownikiXml_ns
{
    /// <summary>
    /// Operator warunku. Both members mean "equal": the report writes IGUAL in one place and
    /// równa_się in another, and the dictionaries hold only text to compare.
    /// </summary>
    public enum eOperator
    {
        IGUAL,
        równa_się
    }

    /// <summary>
    /// One condition of a dictionary look-up: the column named m_sNazwaPola must hold m_oWartosc.
    /// </summary>
    public class cWarunek
    {
        public string m_sNazwaPola;
        public eOperator m_eOperator;
        public object m_oWartosc;

        public cWarunek()
        {
        }

        public cWarunek(string NazwaPola, eOperator Operator, object Wartosc)
        {
            m_sNazwaPola = NazwaPola;
            m_eOperator = Operator;
            m_oWartosc = Wartosc;
        }
    }

    /// <summary>
    /// Reads the dictionaries (slU_*.xml) of the dictionaries folder. A dictionary file is
    /// &lt;slownik&gt; with one &lt;kolumny k1="NAZWA1" k2="NAZWA2" .../&gt; naming its columns and
    /// rows &lt;w k1=".." k2=".."/&gt;. The folder is Raporter.LokalizacjaKataloguXSL as the host
    /// sets it, else the Slowniki folder beside this assembly. Dictionary and column names are
    /// matched ignoring case; values compare as text.
    /// </summary>
    public static class SlownikiXml
    {
        private static readonly Dictionary<string, KeyValuePair<DateTime, XmlDocument>> m_Wczytane = new Dictionary<string, KeyValuePair<DateTime, XmlDocument>>();

        /// <summary>
        /// Gives the first row of the dictionary that meets every condition, or null.
        /// </summary>
        public static XmlNode DajWierszW(string slownik, List<cWarunek> warunki)
        {
            XmlDocument doc = WczytajSlownik(slownik);
            foreach (XmlNode wiersz in doc.DocumentElement.SelectNodes("w"))
            {
                bool zgodny = true;
                foreach (cWarunek warunek in warunki)
                {
                    // IGUAL and równa_się both compare for equality.
                    string kolumna = DajNazweKolumny(doc, warunek.m_sNazwaPola);
                    XmlAttribute pole = kolumna == null ? null : wiersz.Attributes[kolumna];
                    if (pole == null || pole.Value != Convert.ToString(warunek.m_oWartosc, CultureInfo.InvariantCulture))
                    {
                        zgodny = false;
                        break;
                    }
                }
                if (zgodny)
                    return wiersz;
            }
            return null;
        }

        /// <summary>
        /// Gives the attribute (k1..kN) that holds the named column of the dictionary, or null.
        /// </summary>
        public static string DajNazweKolumny(string slownik, string kolumna)
        {
            return DajNazweKolumny(WczytajSlownik(slownik), kolumna);
        }

        private static string DajNazweKolumny(XmlDocument doc, string kolumna)
        {
            XmlNode kolumny = doc.DocumentElement.SelectSingleNode("kolumny");
            if (kolumny != null)
            {
                foreach (XmlAttribute a in kolumny.Attributes)
                {
                    if (string.Equals(a.Value, kolumna, StringComparison.OrdinalIgnoreCase))
                        return a.Name;
                }
            }
            return null;
        }

        private static XmlDocument WczytajSlownik(string slownik)
        {
            string katalog = SYVAFEN.RAPORTER.Raporter.LokalizacjaKataloguXSL;
            if (string.IsNullOrEmpty(katalog))
                katalog = Path.Combine(Path.GetDirectoryName(typeof(SlownikiXml).Assembly.Location), "Slowniki");

            // The names come in several spellings (slU_StatusBledu, slU_STATUSBLEDU).
            string plik = Path.Combine(katalog, slownik + ".xml");
            foreach (string p in Directory.GetFiles(katalog, "*.xml"))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(p), slownik, StringComparison.OrdinalIgnoreCase))
                    plik = p;
            }

            // A file is read again only when it has changed since it was read.
            lock (m_Wczytane)
            {
                DateTime czas = File.GetLastWriteTimeUtc(plik);
                KeyValuePair<DateTime, XmlDocument> wczytany;
                if (!m_Wczytane.TryGetValue(plik, out wczytany) || wczytany.Key != czas)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(plik);
                    wczytany = new KeyValuePair<DateTime, XmlDocument>(czas, doc);
                    m_Wczytane[plik] = wczytany;
                }
                return wczytany.Value;
            }
        }
    }
}
