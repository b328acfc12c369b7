// Stand-in (stubs/): the PUBWEB web service (POST https://.../PUBWEB/PUBWEB/PUBWEB.svc) that NUSZKlient_COM calls,
// which can't be had here. HTTPS on 127.0.0.1 with the certificate of the key file (Mono's HttpListener, see
// NowyListener). It answers from its data folder (stubs/UslugiPUB/PUBWEB holds an example):
//   platnicy.txt   NIP;ZnacznikCzasu;Wskazanie;WartoscUwierzytelnienia  - payers taking part, the time of their data
//   formularz.xml  the access form; {NIP}, {IDENTYFIKATOR}, {WSKAZANIE} are filled in for each request
//   pesel.txt      PESEL;Nazwisko;Imie;Status  - the PESEL register
//   statusy.txt    IdentyfikatorPrzesylki;Status  - document statuses
//   dane/<NIP>/    the payer's data: zipped and cut into packages of RozmiarPaczki bytes for the metryka
// The form and the metryka are signed XAdES-BES (enveloped) with the key by the program's own signing code (BriroZa).
// Codes: SprawdzAktualnoscDanych 1 current, 0 the service holds newer data, 3 payer not taking part;
// DajFormularzDostepu 1 form, 3 payer not taking part; DajMetrykeDanych/DajPaczke 1, 0 bad statement (signature,
// unknown form), -1 wrong authentication value, -2 no data; WeryfikacjaRejPESEL 1 and per PESEL the register's status
// (0 when the PESEL with that name is not in it); DajStatusDokumentow the number of known documents and their statuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace UslugiPUB
{
    public class PUBWEB : UslugaSoap
    {
        public const string NS_FORMULARZ = "http://crd.gov.pl/wzor/2013/03/15/1200/";
        public const string NS_OSWIADCZENIE = "http://crd.gov.pl/wzor/2013/03/15/1201/";
        const string NS_TABLICE = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";

        private readonly string m_Dane;
        private readonly string m_Klucz;
        private readonly string m_Pin;
        private readonly Dictionary<string, string> m_Formularze = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> m_Paczki = new Dictionary<string, byte[]>();

        /// <summary>Rozmiar paczki danych w bajtach.</summary>
        public int RozmiarPaczki = 256;

        /// <summary>dane - folder danych usługi, klucz/pin - plik PKCS#12 (podpis formularza i metryki, certyfikat HTTPS).</summary>
        public PUBWEB(string dane, string klucz, string pin)
        {
            m_Dane = Path.GetFullPath(dane);
            m_Klucz = klucz;
            m_Pin = pin;
        }

        /// <summary>PUBWEB &lt;port&gt; &lt;folder danych&gt; &lt;klucz.p12&gt; &lt;pin&gt;</summary>
        public static UslugaSoap Utworz(Queue<string> a, out int port)
        {
            port = Convert.ToInt32(a.Dequeue());
            string dane = a.Dequeue(), klucz = a.Dequeue();
            return new PUBWEB(dane, klucz, a.Dequeue());
        }

        protected override string Sciezka { get { return "/PUBWEB/PUBWEB/PUBWEB.svc"; } }

        protected override string Schemat { get { return "https"; } }

        /// <summary>Listener HTTPS z certyfikatem klucza (Mono: MonoTlsProviderFactory.CreateHttpListener).</summary>
        protected override HttpListener NowyListener()
        {
            X509Certificate2 cert = new X509Certificate2(m_Klucz, m_Pin, X509KeyStorageFlags.Exportable);
            Type fabryka = Type.GetType("Mono.Security.Interface.MonoTlsProviderFactory, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", true);
            return (HttpListener)fabryka.GetMethod("CreateHttpListener").Invoke(null, new object[] { cert, null, null });
        }

        protected override IList<KeyValuePair<string, object>> Obsluz(string operacja, XmlElement zadanie, Dictionary<string, byte[]> czesci)
        {
            List<KeyValuePair<string, object>> o = new List<KeyValuePair<string, object>>();
            string wynik = operacja + "Result", nip = Tekst(zadanie, "NIP");
            string[] platnik = Wiersz("platnicy.txt", nip);
            switch (operacja.Replace("_XI", ""))
            {
                case "CheckTransmision":
                    o.Add(Para("DataOut", Bajty(zadanie, "DataIn", czesci)));
                    o.Add(Para("DataOutLength", Convert.ToUInt32(Tekst(zadanie, "DataInLength"))));
                    return o;
                case "SprawdzAktualnoscDanych":
                    o.Add(Para(wynik, platnik == null ? 3 : string.CompareOrdinal(Tekst(zadanie, "ZnacznikCzasu") ?? "", platnik[1]) >= 0 ? 1 : 0));
                    return o;
                case "DajFormularzDostepu":
                    o.Add(Para(wynik, platnik == null ? 3 : 1));
                    o.Add(Para("Formularz", platnik == null ? null : DajFormularz(platnik)));
                    break;
                case "DajMetrykeDanych":
                    byte[] metryka = null;
                    int st = SprawdzOswiadczenie(Bajty(zadanie, "Oswiadczenie", czesci), out nip);
                    if (st == 1 && !Directory.Exists(Path.Combine(m_Dane, "dane", nip)))
                        st = -2;
                    if (st == 1)
                        metryka = DajMetryke(nip);
                    o.Add(Para(wynik, st));
                    o.Add(Para("MetrykaDanych", metryka));
                    break;
                case "DajPaczke":
                    byte[] paczka = null;
                    st = SprawdzOswiadczenie(Bajty(zadanie, "Oswiadczenie", czesci), out nip);
                    string id = Tekst(zadanie, "IdentyfikatorPaczki") ?? "";
                    if (st == 1 && (!id.StartsWith(nip + "_") || (paczka = DajPaczke(id)) == null))
                        st = -2;
                    o.Add(Para(wynik, st));
                    o.Add(Para("PaczkaDanych", paczka));
                    break;
                case "WeryfikacjaRejPESEL":
                    XmlElement statusy = zadanie.OwnerDocument.CreateElement("StatusyPESEL");
                    foreach (XmlElement k in Elementy(zadanie, "WektorKolekcjiPesel"))
                    {
                        string[] w = Wiersz("pesel.txt", Tekst(k, "pESELField"));
                        bool zgodny = w != null && Rowne(w[1], Tekst(k, "nazwiskoField")) && Rowne(w[2], Tekst(k, "imieField"));
                        statusy.AppendChild(zadanie.OwnerDocument.CreateElement("long", NS_TABLICE)).InnerText = zgodny ? w[3] : "0";
                    }
                    o.Add(Para(wynik, 1));
                    o.Add(Para("StatusyPESEL", statusy));
                    return o;
                case "DajStatusDokumentow":
                    XmlDocument d = new XmlDocument();
                    XmlElement root = (XmlElement)d.AppendChild(d.CreateElement("StatusyDokumentow"));
                    int znane = 0;
                    foreach (XmlElement s in Elementy(zadanie, "IdentyfikatorPrzesylki"))
                    {
                        string[] w = Wiersz("statusy.txt", s.InnerText);
                        XmlElement dok = (XmlElement)root.AppendChild(d.CreateElement("Dokument"));
                        dok.SetAttribute("Identyfikator", s.InnerText);
                        dok.SetAttribute("Status", w == null ? "" : w[1]);
                        znane += w == null ? 0 : 1;
                    }
                    o.Add(Para(wynik, znane));
                    o.Add(Para("StatusyDokumentow", Encoding.UTF8.GetBytes(d.OuterXml)));
                    return o;
                default:
                    throw new Exception("Nieznana operacja: " + operacja);
            }
            if (operacja.EndsWith("_XI"))
                o.Add(Para("TypPrzesylki", "XML"));
            return o;
        }

        /// <summary>Formularz dostępu płatnika z nowym identyfikatorem, podpisany.</summary>
        public virtual byte[] DajFormularz(string[] platnik)
        {
            string id = Guid.NewGuid().ToString("N");
            lock (m_Formularze)
                m_Formularze[id] = platnik[0];
            string f = File.ReadAllText(Path.Combine(m_Dane, "formularz.xml"))
                .Replace("{NIP}", platnik[0]).Replace("{IDENTYFIKATOR}", id).Replace("{WSKAZANIE}", SecurityElementEscape(platnik[2]));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(f);
            return Podpisz(doc);
        }

        /// <summary>
        /// Sprawdza oświadczenie: podpis pod nim (SignedXml), formularz wydany przez usługę i wartość uwierzytelniającą.
        /// </summary>
        private int SprawdzOswiadczenie(byte[] oswiadczenie, out string nip)
        {
            nip = null;
            XmlDocument d = new XmlDocument();
            d.PreserveWhitespace = true;
            try
            {
                d.Load(new MemoryStream(oswiadczenie));
                XmlElement podpis = null;
                foreach (XmlNode n in d.DocumentElement.ChildNodes)
                    if (n.LocalName == "Signature" && n.NamespaceURI == SignedXml.XmlDsigNamespaceUrl)
                        podpis = (XmlElement)n;
                SignedXml sx = new SignedXml(d);
                sx.LoadXml(podpis);
                if (!sx.CheckSignature())
                    return 0;
            }
            catch
            {
                return 0;
            }
            XmlNode id = d.GetElementsByTagName("IdentyfikatorFormularza", NS_FORMULARZ).Item(0);
            lock (m_Formularze)
                if (id == null || !m_Formularze.TryGetValue(id.InnerText, out nip))
                    return 0;
            XmlNode wartosc = d.GetElementsByTagName("WartoscUwierzytelnienia", NS_OSWIADCZENIE).Item(0);
            return wartosc != null && wartosc.InnerText.Trim() == Wiersz("platnicy.txt", nip)[3] ? 1 : -1;
        }

        /// <summary>Metryka danych płatnika: dane spakowane (ZIP) i pocięte na paczki, skrót każdej paczki; podpisana.</summary>
        private byte[] DajMetryke(string nip)
        {
            MemoryStream zip = new MemoryStream();
            string folder = Path.Combine(m_Dane, "dane", nip);
            new FastZip().CreateZip(zip, folder, true, null, null);
            byte[] dane = zip.ToArray();
            string dokument = nip + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");

            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("MetrykaDanych", Przestrzen));
            XmlElement m = Dodaj(root, "Metryka", null);
            Dodaj(m, "IdentyfikatorDokumentu", dokument);
            Dodaj(m, "Skrot", PUBPKT.Skrot(dane));
            for (int i = 0; i * RozmiarPaczki < dane.Length; i++)
            {
                byte[] p = new byte[Math.Min(RozmiarPaczki, dane.Length - i * RozmiarPaczki)];
                Array.Copy(dane, i * RozmiarPaczki, p, 0, p.Length);
                string id = dokument + "_" + (i + 1);
                lock (m_Paczki)
                    m_Paczki[id] = p;
                XmlElement c = Dodaj(root, "CzescPrzesylki", null);
                Dodaj(c, "Identyfikator", id);
                Dodaj(c, "Skrot", PUBPKT.Skrot(p));
            }
            return Podpisz(doc);
        }

        /// <summary>Paczka danych wymieniona w wydanej metryce (null, gdy takiej nie ma).</summary>
        public virtual byte[] DajPaczke(string id)
        {
            byte[] p;
            lock (m_Paczki)
                return m_Paczki.TryGetValue(id, out p) ? p : null;
        }

        /// <summary>Podpis XAdES-BES otoczony (enveloped) kluczem z pliku PKCS#12, kodem podpisu programu (BriroZa).</summary>
        private byte[] Podpisz(XmlDocument doc)
        {
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            BriroZa.XAdES_B b = new BriroZa.XAdES_B(false);
            b.SetSigningCertificate(m_Klucz, m_Pin);
            b.SetAlgorithms(BriroZa.DigestAlorithms.DigestAlgorithm.SHA256, BriroZa.CryptAlgorithm.RSA);
            b.Load(ms.ToArray(), "pubweb.xml");
            b.Sign();
            byte[] wynik;
            b.Save(out wynik);
            return wynik;
        }

        /// <summary>Wiersz pliku danych (pola rozdzielone ';') o pierwszym polu klucz; null, gdy go brak.</summary>
        private string[] Wiersz(string plik, string klucz)
        {
            string p = Path.Combine(m_Dane, plik);
            if (klucz != null && File.Exists(p))
                foreach (string l in File.ReadAllLines(p))
                {
                    string[] w = l.Split(';');
                    if (w.Length > 1 && w[0].Trim() == klucz.Trim())
                        return w;
                }
            return null;
        }

        private static IEnumerable<XmlElement> Elementy(XmlElement zadanie, string nazwa)
        {
            foreach (XmlNode n in zadanie.ChildNodes)
                if (n.LocalName == nazwa)
                    foreach (XmlNode e in n.ChildNodes)
                        if (e is XmlElement)
                            yield return (XmlElement)e;
        }

        private static bool Rowne(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static string SecurityElementEscape(string s)
        {
            return System.Security.SecurityElement.Escape(s);
        }

        private XmlElement Dodaj(XmlElement rodzic, string nazwa, string wartosc)
        {
            XmlElement e = (XmlElement)rodzic.AppendChild(rodzic.OwnerDocument.CreateElement(nazwa, Przestrzen));
            if (wartosc != null)
                e.InnerText = wartosc;
            return e;
        }

        private static KeyValuePair<string, object> Para(string nazwa, object wartosc)
        {
            return new KeyValuePair<string, object>(nazwa, wartosc);
        }
    }
}
