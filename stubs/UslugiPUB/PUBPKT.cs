// Stand-in (stubs/): the PUBPKT update service (POST /PUBPKT/PUBPKT/PUBPKT.svc) that NUpdater_COM calls, which
// can't be had here. CheckTransmision echoes its data; DajMetryke_X returns the metryka of the repository folder
// (<repozytorium>/<aplikacja>/<typ>/<plik>; a "*.zip" file is a packed component), signed XAdES-BES (enveloped), or
// XAdES-T when a time-stamp authority is given, with a test key by the program's own signing code (003 BriroZa);
// GET serves the files of that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace UslugiPUB
{
    public class PUBPKT : UslugaSoap
    {
        public const string NS_METRYKA = "www.zus.pl/uszczelka";

        private readonly string m_Repozytorium;
        private readonly string m_Klucz;
        private readonly string m_Pin;
        private readonly string m_TSA;
        private string m_Stan;
        private byte[] m_Metryka;

        /// <summary>
        /// repozytorium - folder komponentów, klucz/pin - plik PKCS#12 podpisującego metrykę,
        /// tsa - adres serwera znaczników czasu (podpis XAdES-T) albo null (XAdES-BES).
        /// </summary>
        public PUBPKT(string repozytorium, string klucz, string pin, string tsa = null)
        {
            m_TSA = tsa;
            m_Repozytorium = Path.GetFullPath(repozytorium);
            m_Klucz = klucz;
            m_Pin = pin;
        }

        /// <summary>PUBPKT &lt;port&gt; &lt;folder repozytorium&gt; &lt;klucz.p12&gt; &lt;pin&gt; [&lt;adres TSA http://...&gt;]</summary>
        public static UslugaSoap Utworz(Queue<string> a, out int port)
        {
            port = Convert.ToInt32(a.Dequeue());
            string repozytorium = a.Dequeue(), klucz = a.Dequeue(), pin = a.Dequeue();
            return new PUBPKT(repozytorium, klucz, pin, a.Count > 0 && a.Peek().StartsWith("http") ? a.Dequeue() : null);
        }

        protected override string Sciezka { get { return "/PUBPKT/PUBPKT/PUBPKT.svc"; } }

        protected override IList<KeyValuePair<string, object>> Obsluz(string operacja, XmlElement zadanie, Dictionary<string, byte[]> czesci)
        {
            List<KeyValuePair<string, object>> o = new List<KeyValuePair<string, object>>();
            switch (operacja)
            {
                case "CheckTransmision":
                    o.Add(new KeyValuePair<string, object>("DataOut", Bajty(zadanie, "DataIn", czesci)));
                    o.Add(new KeyValuePair<string, object>("DataOutLength", Convert.ToUInt32(Tekst(zadanie, "DataInLength"))));
                    break;
                case "DajMetryke_X":
                    o.Add(new KeyValuePair<string, object>("Metryka", DajMetryke()));
                    break;
                default:
                    throw new Exception("Nieznana operacja: " + operacja);
            }
            return o;
        }

        /// <summary>Pobranie komponentu: ścieżka URL względem folderu repozytorium.</summary>
        protected override void Pobierz(HttpListenerContext k)
        {
            string p = Path.GetFullPath(Path.Combine(m_Repozytorium, Uri.UnescapeDataString(k.Request.Url.AbsolutePath).TrimStart('/')));
            if (!p.StartsWith(m_Repozytorium + Path.DirectorySeparatorChar) || !File.Exists(p))
            {
                base.Pobierz(k);
                return;
            }
            byte[] b = File.ReadAllBytes(p);
            k.Response.ContentType = "application/octet-stream";
            k.Response.ContentLength64 = b.Length;
            k.Response.OutputStream.Write(b, 0, b.Length);
            k.Response.Close();
        }

        /// <summary>
        /// Podpisana metryka repozytorium; podpisywana na nowo tylko po zmianie plików, więc niezmienione
        /// repozytorium daje te same bajty.
        /// </summary>
        public virtual byte[] DajMetryke()
        {
            lock (this)
            {
                List<string> pliki = new List<string>();
                foreach (string aplikacja in Directory.GetDirectories(m_Repozytorium))
                    foreach (string typ in Directory.GetDirectories(aplikacja))
                        pliki.AddRange(Directory.GetFiles(typ));
                pliki.Sort(StringComparer.Ordinal);
                StringBuilder stan = new StringBuilder();
                DateTime najnowszy = DateTime.MinValue;
                foreach (string p in pliki)
                {
                    FileInfo fi = new FileInfo(p);
                    stan.Append(p).Append('|').Append(fi.Length).Append('|').Append(fi.LastWriteTimeUtc.Ticks).Append('\n');
                    if (fi.LastWriteTimeUtc > najnowszy)
                        najnowszy = fi.LastWriteTimeUtc;
                }
                if (m_Metryka != null && m_Stan == stan.ToString())
                    return m_Metryka;

                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("PUB_METRYKA", NS_METRYKA);
                doc.AppendChild(root);
                Dodaj(root, "wersja_metryki", najnowszy.ToString("yyyyMMddHHmmss"));
                foreach (string p in pliki)
                {
                    string nazwa = Path.GetFileName(p);
                    string typ = Path.GetFileName(Path.GetDirectoryName(p));
                    string aplikacja = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(p)));
                    byte[] dane = File.ReadAllBytes(p);
                    XmlElement k = (XmlElement)root.AppendChild(doc.CreateElement("komponent", NS_METRYKA));
                    Dodaj(k, "nazwa_komponentu", nazwa);
                    Dodaj(k, "adres_url_komponentu", aplikacja + "/" + typ + "/" + Uri.EscapeDataString(nazwa));
                    Dodaj(k, "rozmiar_komponentu", dane.Length.ToString());
                    Dodaj(k, "nazwa_pliku", nazwa);
                    Dodaj(k, "typ_komponentu", typ);
                    Dodaj(k, "aplikacja", aplikacja);
                    if (nazwa.EndsWith(".zip"))
                    {
                        // Komponent spakowany: skrót po rozpakowaniu to skrót pliku o nazwie bez ".zip".
                        Dodaj(k, "skrot_komponentu", Skrot(Rozpakuj(dane, nazwa.Substring(0, nazwa.Length - 4))));
                        Dodaj(k, "spakowany", "1");
                        Dodaj(k, "skrot_komponentu_po_spakowaniu", Skrot(dane));
                    }
                    else
                        Dodaj(k, "skrot_komponentu", Skrot(dane));
                }

                m_Metryka = Podpisz(doc);
                m_Stan = stan.ToString();
                return m_Metryka;
            }
        }

        /// <summary>Podpis XAdES otoczony (enveloped) kluczem z pliku PKCS#12, kodem podpisu programu (BriroZa).</summary>
        private byte[] Podpisz(XmlDocument doc)
        {
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            BriroZa.XMLDSigBase podpis;
            Action podpisz;
            if (m_TSA != null)
            {
                BriroZa.XAdES_T t = new BriroZa.XAdES_T(false);
                t.SetTSPAddress(m_TSA);
                podpis = t;
                podpisz = t.Sign;
            }
            else
            {
                BriroZa.XAdES_B b = new BriroZa.XAdES_B(false);
                podpis = b;
                podpisz = b.Sign;
            }
            podpis.SetSigningCertificate(m_Klucz, m_Pin);
            podpis.SetAlgorithms(BriroZa.DigestAlorithms.DigestAlgorithm.SHA256, BriroZa.CryptAlgorithm.RSA);
            podpis.Load(ms.ToArray(), "metryka_x.xml");
            podpisz();
            byte[] wynik;
            podpis.Save(out wynik);
            return wynik;
        }

        /// <summary>Skrót komponentu w postaci, w jakiej porównuje go klient (SHA-256, Base64).</summary>
        public static string Skrot(byte[] dane)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(dane));
        }

        private static byte[] Rozpakuj(byte[] zip, string nazwa)
        {
            using (ZipFile zf = new ZipFile(new MemoryStream(zip)))
            {
                ZipEntry e = zf.GetEntry(nazwa);
                if (e == null)
                    throw new Exception("Archiwum " + nazwa + ".zip nie zawiera pliku " + nazwa + ".");
                MemoryStream ms = new MemoryStream();
                zf.GetInputStream(e).CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static void Dodaj(XmlElement rodzic, string nazwa, string wartosc)
        {
            rodzic.AppendChild(rodzic.OwnerDocument.CreateElement(nazwa, NS_METRYKA)).InnerText = wartosc;
        }
    }
}
