// Shared setup of the NUSZKlient tests: a test PKI whose root Mono trusts (for certificate checks and for TLS; removed
// again at the end), the payer's key in the MY store, a data folder served by the PUBWEB stand-in over HTTPS on a free
// port, and the UZAL configuration (XAdES-BES for "USZCZELKA").
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using UslugiPUB;
using Xunit;

namespace Security.Tests.NUSZKlient
{
    public class Srodowisko : IDisposable
    {
        public const string NIP = "1234563218", Wartosc = "1234.56";
        public readonly string Dir = TestPki.TempDir();
        public readonly string Dane, Klucz, Uzal, Tls;
        public readonly TestKey Root, Platnik;
        public readonly PUBWEB Usluga;
        readonly RSACryptoServiceProvider kontener;

        public Srodowisko()
        {
            Root = TestPki.Issue("CN=NUSZKlient Test Root " + Guid.NewGuid().ToString("N"), ca: true);
            using (var s = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Add(Root.Cert2); }
            // TLS under Mono (btls) trusts the PEM files of ~/.config/.mono/new-certs/Trust, named by OpenSSL's subject hash.
            Tls = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(Tls);
            Tls = Path.Combine(Tls, HashNazwy(Root.Cert.SubjectDN) + ".0");
            File.WriteAllText(Tls, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(Root.Cert.GetEncoded(), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");

            var serwer = TestPki.Issue("CN=127.0.0.1", Root, extra: g => g.AddExtension(X509Extensions.SubjectAlternativeName, false,
                new GeneralNames(new GeneralName(GeneralName.IPAddress, "127.0.0.1"))));
            Klucz = serwer.SavePfx(Path.Combine(Dir, "pubweb.p12"), "1234");

            // The payer's key in MY: Mono finds it in the key container named by the hex SHA-256 of the tbsCertificate.
            Platnik = TestPki.Issue("CN=Jan Kowalski " + Guid.NewGuid().ToString("N"), Root);
            kontener = new RSACryptoServiceProvider(new CspParameters { KeyContainerName =
                BitConverter.ToString(SHA256.Create().ComputeHash(Platnik.Cert.GetTbsCertificate())).Replace("-", "") });
            kontener.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)Platnik.Keys.Private));
            kontener.PersistKeyInCsp = true;
            using (var s = new X509Store(StoreName.My, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Add(Platnik.Cert2); }

            Dane = Path.Combine(Dir, "pubweb");
            Directory.CreateDirectory(Path.Combine(Dane, "dane", NIP, "zalaczniki"));
            File.Copy(Path.Combine(Repo(), "stubs", "UslugiPUB", "PUBWEB", "formularz.xml"), Path.Combine(Dane, "formularz.xml"));
            File.WriteAllText(Path.Combine(Dane, "platnicy.txt"), NIP + ";2024-06-01 12:00:00;DRA 05.2024: kwota do zapłaty;" + Wartosc + "\n");
            File.WriteAllText(Path.Combine(Dane, "pesel.txt"), "80010112345;KOWALSKI;JAN;1\n90020298765;NOWAK;ANNA;5\n");
            File.WriteAllText(Path.Combine(Dane, "statusy.txt"), "PRZ-1;PRZYJETY\nPRZ-2;ODRZUCONY\n");
            byte[] losowe = new byte[2000];
            new Random(5).NextBytes(losowe);
            File.WriteAllBytes(Path.Combine(Dane, "dane", NIP, "dane.bin"), losowe);
            File.WriteAllText(Path.Combine(Dane, "dane", NIP, "zalaczniki", "opis.txt"), "w podfolderze");

            Uzal = Path.Combine(Dir, "uzal.xml");
            File.WriteAllText(Uzal, "<ParametryLokalne><ListaAlgorytmowProgramu><AlgorytmProgramu><NazwaSystemu>USZCZELKA</NazwaSystemu>"
                + "<FormatPodpis>XadES_Enveloped</FormatPodpis><FormatWeryfikacja>XADES_BES</FormatWeryfikacja>"
                + "</AlgorytmProgramu></ListaAlgorytmowProgramu></ParametryLokalne>");
            Usluga = new PUBWEB(Dane, Klucz, "1234");
            Usluga.Start();
        }

        static string Repo()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar));
            return d;
        }

        /// OpenSSL's X509_NAME_hash for a name of single-valued RDNs: SHA-1 of the RDNs with lower-case UTF8String values.
        static string HashNazwy(X509Name n)
        {
            var ms = new MemoryStream();
            for (int i = 0; i < n.GetOidList().Count; i++)
            {
                byte[] b = new DerSet(new DerSequence((DerObjectIdentifier)n.GetOidList()[i], new DerUtf8String(((string)n.GetValueList()[i]).ToLowerInvariant()))).GetDerEncoded();
                ms.Write(b, 0, b.Length);
            }
            byte[] h = SHA1.Create().ComputeHash(ms.ToArray());
            return ((uint)(h[0] | h[1] << 8 | h[2] << 16 | h[3] << 24)).ToString("x8");
        }

        public static string Adresy(params object[] wezly) => "PUBPKT;127.0.0.1:1;1;PUBWEB;" + string.Join(";", wezly);

        /// A client set up the way the host does it, against the given nodes (default: the stand-in).
        public NUSZKlient_COM.NUSZKlient Klient(string adresy = null)
        {
            var k = new NUSZKlient_COM.NUSZKlient();
            Assert.True(k.UstawParametryPolaczenia(adresy ?? Adresy(Usluga.Host, 1), 10, false, "", 0, "", "", Uzal));
            return k;
        }

        public static int Formularz(NUSZKlient_COM.NUSZKlient k, string nip = NIP)
        {
            byte[] f = null;
            return k.DajFormularzDostepu("P", "A1", "1", nip, "", "", "", "", "", 0, "", "", "2024-01-01", 0, ref f);
        }

        /// The signed statement: access form, return form with the authentication value, signed silently with the payer's MY certificate.
        public byte[] Oswiadczenie(NUSZKlient_COM.NUSZKlient k, string wartosc = Wartosc)
        {
            Assert.Equal(0, Formularz(k));
            Assert.True(k.PobierzWartosc(out string opis, out string wskazanie));
            var c = Platnik.Cert2;
            byte[] f = null, o = null;
            Assert.True(k.GenerujFormularzZwrotny("Jan Kowalski", c.Subject, c.Issuer, c.SerialNumber, opis, wskazanie, wartosc, true, ref f));
            Assert.True(k.PodpiszFormularzCicho(c.GetNameInfo(X509NameType.SimpleName, true), c.SerialNumber, "1234", ref o), k.OstatniKomunikatBladu());
            return o;
        }

        /// The metryka fetched with a statement made by another client (as a host that keeps the statement does).
        public byte[] Metryka(NUSZKlient_COM.NUSZKlient k, string adresy = null)
        {
            byte[] osw = Oswiadczenie(Klient(adresy)), m = null;
            Assert.Equal(1, k.DajMetrykeDanych("P", "A1", "1", osw, "", ref m));
            return m;
        }

        /// RozpocznijPobieranie and the TrwaPobieranie/DajPostep loop; wTrakcie runs once after the first package.
        public static bool Pobierz(NUSZKlient_COM.NUSZKlient k, byte[] metryka, string folder, out string plik, out string kom, Action wTrakcie = null)
        {
            Directory.CreateDirectory(folder);
            Assert.True(k.RozpocznijPobieranie("P", "A1", "1", folder, metryka, out kom), kom);
            while (k.TrwaPobieranie(out kom))
            {
                k.DajPostep(out string id, out int postep);
                if (postep > 0) { wTrakcie?.Invoke(); wTrakcie = null; }
            }
            return k.CzyDanePobrane(out plik, out kom);
        }

        public void Dispose()
        {
            Usluga.Dispose();
            using (var s = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Remove(Root.Cert2); }
            using (var s = new X509Store(StoreName.My, StoreLocation.CurrentUser)) { s.Open(OpenFlags.ReadWrite); s.Remove(Platnik.Cert2); }
            kontener.PersistKeyInCsp = false;
            kontener.Clear();
            File.Delete(Tls);
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
