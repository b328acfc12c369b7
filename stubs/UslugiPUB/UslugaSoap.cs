// Stand-in (stubs/): the shared part of the stand-in web services (PUBPKT, PUBWEB) that can't be had here.
// An HttpListener on 127.0.0.1 that reads the SOAP 1.2 / MTOM request the way Mono's WCF client sends it
// (no boundary in the HTTP Content-Type, MIME headers repeated in the body, large byte arrays as xop:Include
// parts) and answers in the MTOM form that client accepts (../shared/NOTES.md). Each service is a subclass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace UslugiPUB
{
    /// <summary>
    /// Usługa SOAP (MTOM, SOAP 1.2, WS-Addressing 2004/08) na 127.0.0.1; podklasa obsługuje operacje i żądania GET.
    /// </summary>
    public abstract class UslugaSoap : IDisposable
    {
        public const string NS_SOAP = "http://www.w3.org/2003/05/soap-envelope";
        public const string NS_ADR = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        public const string NS_XOP = "http://www.w3.org/2004/08/xop/include";
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private HttpListener m_Listener;
        private Thread m_Watek;

        /// <summary>Port, na którym usługa słucha (po Start).</summary>
        public int Port { get; private set; }

        /// <summary>Adres hosta usługi: "127.0.0.1:port" (postać, jaką przyjmują ciągi adresów programu).</summary>
        public string Host { get { return "127.0.0.1:" + Port; } }

        /// <summary>Przestrzeń nazw kontraktu (elementy operacji i akcje).</summary>
        protected virtual string Przestrzen { get { return "www.zus.pl/uszczelka"; } }

        /// <summary>Ścieżka, pod którą przyjmowane są żądania SOAP (POST), np. "/PUBPKT/PUBPKT/PUBPKT.svc".</summary>
        protected abstract string Sciezka { get; }

        /// <summary>Schemat prefiksu listenera ("http"; usługa HTTPS może go nadpisać).</summary>
        protected virtual string Schemat { get { return "http"; } }

        /// <summary>
        /// Obsługuje operację: zadanie to element operacji z Body, czesci - części MIME żądania (dla xop:Include).
        /// Zwraca pary (nazwa elementu, wartość) odpowiedzi w kolejności kontraktu; null pomija element.
        /// </summary>
        protected abstract IList<KeyValuePair<string, object>> Obsluz(string operacja, XmlElement zadanie, Dictionary<string, byte[]> czesci);

        /// <summary>Żądanie GET (np. pobranie pliku); domyślnie 404.</summary>
        protected virtual void Pobierz(HttpListenerContext kontekst)
        {
            kontekst.Response.StatusCode = 404;
            kontekst.Response.Close();
        }

        /// <summary>Uruchamia listener na 127.0.0.1; port 0 wybiera wolny port.</summary>
        public int Start(int port = 0)
        {
            Port = port > 0 ? port : WolnyPort();
            m_Listener = NowyListener();
            m_Listener.Prefixes.Add(Schemat + "://127.0.0.1:" + Port + "/");
            m_Listener.Start();
            m_Watek = new Thread(Petla) { IsBackground = true, Name = GetType().Name };
            m_Watek.Start();
            return Port;
        }

        /// <summary>Nowy listener; usługa HTTPS podaje w nim swój certyfikat.</summary>
        protected virtual HttpListener NowyListener()
        {
            return new HttpListener();
        }

        public static int WolnyPort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        public void Dispose()
        {
            try { if (m_Listener != null) m_Listener.Close(); } catch { }
        }

        private void Petla()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext k;
                try { k = m_Listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Obsluga(k));
            }
        }

        private void Obsluga(HttpListenerContext k)
        {
            try
            {
                if (k.Request.HttpMethod == "POST" && k.Request.Url.AbsolutePath.Equals(Sciezka, StringComparison.OrdinalIgnoreCase))
                    ObslugaSoap(k);
                else if (k.Request.HttpMethod == "GET")
                    Pobierz(k);
                else
                {
                    k.Response.StatusCode = 404;
                    k.Response.Close();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(GetType().Name + ": " + ex.Message);
                try { k.Response.Abort(); } catch { }
            }
        }

        private void ObslugaSoap(HttpListenerContext k)
        {
            MemoryStream ms = new MemoryStream();
            k.Request.InputStream.CopyTo(ms);
            Dictionary<string, byte[]> czesci;
            string koperta = CzytajKoperte(ms.ToArray(), k.Request.ContentType, out czesci);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(koperta);
            XmlNamespaceManager nm = new XmlNamespaceManager(doc.NameTable);
            nm.AddNamespace("s", NS_SOAP);
            XmlElement zadanie = doc.SelectSingleNode("/s:Envelope/s:Body/*", nm) as XmlElement;
            string operacja = zadanie.LocalName;

            string cialo;
            int status = 200;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<").Append(operacja).Append("Response xmlns=\"").Append(Przestrzen).Append("\">");
                foreach (KeyValuePair<string, object> p in Obsluz(operacja, zadanie, czesci))
                    if (p.Value != null)
                        sb.Append("<").Append(p.Key).Append(">").Append(Wartosc(p.Value)).Append("</").Append(p.Key).Append(">");
                sb.Append("</").Append(operacja).Append("Response>");
                cialo = Koperta(Przestrzen + "/" + operacja + "Response", sb.ToString());
            }
            catch (Exception ex)
            {
                status = 500;
                cialo = Koperta(NS_ADR + "/fault", "<s:Fault><s:Code><s:Value>s:Receiver</s:Value></s:Code><s:Reason><s:Text xml:lang=\"pl-PL\">"
                    + SecurityElement(ex.Message) + "</s:Text></s:Reason></s:Fault>");
            }
            WyslijMtom(k.Response, status, cialo);
        }

        /// <summary>
        /// Wyciąga kopertę SOAP z żądania MTOM; części binarne (xop:Include) trafiają do słownika wg Content-ID.
        /// </summary>
        public static string CzytajKoperte(byte[] dane, string contentType, out Dictionary<string, byte[]> czesci)
        {
            czesci = new Dictionary<string, byte[]>();
            string t = Latin1.GetString(dane);
            string granica = Parametr(contentType, "boundary");
            int ct = t.IndexOf("Content-Type:", StringComparison.OrdinalIgnoreCase);
            // Klient Mono podaje granicę dopiero w nagłówkach powtórzonych w treści.
            if (granica == null && ct >= 0)
                granica = Parametr(t.Substring(ct, t.IndexOf('\n', ct) - ct), "boundary");
            if (granica == null)
                return Encoding.UTF8.GetString(dane);

            string koperta = null;
            string[] fragmenty = t.Split(new string[] { "--" + granica }, StringSplitOptions.None);
            for (int i = 1; i < fragmenty.Length; i++)
            {
                string f = fragmenty[i];
                if (f.StartsWith("--"))
                    break;
                int h = f.IndexOf("\r\n\r\n");
                if (h < 0)
                    continue;
                string naglowki = f.Substring(0, h);
                string tresc = f.Substring(h + 4);
                if (tresc.EndsWith("\r\n"))
                    tresc = tresc.Substring(0, tresc.Length - 2);
                byte[] b = Latin1.GetBytes(tresc);
                if (koperta == null)
                    koperta = Encoding.UTF8.GetString(b);
                string id = Naglowek(naglowki, "Content-ID");
                if (id != null)
                    czesci[id.Trim('<', '>')] = b;
            }
            return koperta;
        }

        /// <summary>Tekst elementu operacji (null, gdy go brak).</summary>
        public static string Tekst(XmlElement zadanie, string nazwa)
        {
            XmlElement e = Element(zadanie, nazwa);
            return e == null ? null : e.InnerText;
        }

        /// <summary>Bajty elementu operacji: Base64 w treści albo część MIME wskazana przez xop:Include.</summary>
        public static byte[] Bajty(XmlElement zadanie, string nazwa, Dictionary<string, byte[]> czesci)
        {
            XmlElement e = Element(zadanie, nazwa);
            if (e == null)
                return null;
            XmlElement inc = e.FirstChild as XmlElement;
            if (inc != null && inc.LocalName == "Include" && inc.NamespaceURI == NS_XOP)
            {
                string id = Uri.UnescapeDataString(inc.GetAttribute("href"));
                if (id.StartsWith("cid:"))
                    id = id.Substring(4);
                return czesci[id];
            }
            return Convert.FromBase64String(e.InnerText);
        }

        private static XmlElement Element(XmlElement zadanie, string nazwa)
        {
            foreach (XmlNode n in zadanie.ChildNodes)
                if (n is XmlElement && n.LocalName == nazwa)
                    return (XmlElement)n;
            return null;
        }

        private static string Wartosc(object w)
        {
            if (w is byte[])
                return Convert.ToBase64String((byte[])w);
            if (w is XmlNode)
                return ((XmlNode)w).InnerXml;
            if (w is bool)
                return (bool)w ? "true" : "false";
            if (w is IFormattable)
                return ((IFormattable)w).ToString(null, CultureInfo.InvariantCulture);
            return SecurityElement(w.ToString());
        }

        private static string SecurityElement(string s)
        {
            return System.Security.SecurityElement.Escape(s);
        }

        private static string Koperta(string akcja, string body)
        {
            return "<s:Envelope xmlns:s=\"" + NS_SOAP + "\" xmlns:a=\"" + NS_ADR + "\"><s:Header><a:Action s:mustUnderstand=\"1\">"
                + akcja + "</a:Action></s:Header><s:Body>" + body + "</s:Body></s:Envelope>";
        }

        /// <summary>Odpowiedź MTOM: jedna część z kopertą SOAP 1.2 (jedyna postać, jaką przyjmuje klient Mono).</summary>
        private static void WyslijMtom(HttpListenerResponse r, int status, string koperta)
        {
            string granica = "uuid:" + Guid.NewGuid().ToString();
            string start = "<http://tempuri.org/0>";
            string tresc = "--" + granica + "\r\nContent-ID: " + start + "\r\nContent-Transfer-Encoding: 8bit\r\n"
                + "Content-Type: application/xop+xml;charset=utf-8;type=\"application/soap+xml\"\r\n\r\n"
                + koperta + "\r\n--" + granica + "--\r\n";
            byte[] b = Encoding.UTF8.GetBytes(tresc);
            r.StatusCode = status;
            r.ContentType = "multipart/related; type=\"application/xop+xml\"; boundary=\"" + granica + "\"; start=\"" + start
                + "\"; start-info=\"application/soap+xml\"";
            r.ContentLength64 = b.Length;
            r.OutputStream.Write(b, 0, b.Length);
            r.Close();
        }

        private static string Parametr(string naglowek, string nazwa)
        {
            if (naglowek == null)
                return null;
            foreach (string p in naglowek.Split(';'))
            {
                string[] kv = p.Trim().Split(new char[] { '=' }, 2);
                if (kv.Length == 2 && kv[0].Trim().Equals(nazwa, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim().Trim('"');
            }
            return null;
        }

        private static string Naglowek(string naglowki, string nazwa)
        {
            foreach (string l in naglowki.Split('\n'))
                if (l.StartsWith(nazwa + ":", StringComparison.OrdinalIgnoreCase))
                    return l.Substring(nazwa.Length + 1).Trim();
            return null;
        }
    }
}
