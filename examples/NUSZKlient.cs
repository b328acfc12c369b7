// 005 NUSZKlient_COM: część gospodarza (programu głównego) - parametry połączenia z usługą PUBWEB, aktualność danych, formularz
// dostępu, oświadczenie podpisane certyfikatem z magazynu MY, metryka danych i pobranie paczek; rejestr PESEL i statusy.
using System;
using System.Security.Cryptography.X509Certificates;
using NUSZKlient_COM;

namespace Example
{
    public static partial class Polecenia
    {
        /// <summary>
        /// Passes 30, false and empty strings and zeros for the other connection arguments; a false
        /// result becomes an exception carrying the client's last error, which Program reports as
        /// exit code 1.
        /// </summary>
        static NUSZKlient Klient(string adresy, string uzal)
        {
            NUSZKlient k = new NUSZKlient();
            if (!k.UstawParametryPolaczenia(adresy, 30, false, "", 0, "", "", uzal))
                throw new Exception("UstawParametryPolaczenia: " + k.OstatniKomunikatBladu());
            return k;
        }

        /// nuszklient <adresy> <uzal.xml> <NIP> <znacznik czasu> <wartość uwierzytelniająca> <odcisk certyfikatu MY> <PIN> <folder danych>
        public static int nuszklient(string[] a)
        {
            if (a.Length < 8) { Console.WriteLine("nuszklient <adresy, np. PUBWEB;127.0.0.1:8443;1> <uzal.xml> <NIP> <znacznik czasu danych> <wartość uwierzytelniająca> <odcisk certyfikatu w magazynie MY> <PIN> <folder danych>"); return 2; }
            NUSZKlient k = Klient(a[0], a[1]);
            // Both Init calls take 0 before SprawdzAktualnoscDanych, whose return code is only
            // printed and does not stop the flow.
            k.InitUbezpieczeni(0);
            k.InitKomplety(0);
            int ret = k.SprawdzAktualnoscDanych("Producent", "A1", "1.0", a[2], "", "", "", "", "", 0, "", "", a[3], 0);
            Console.WriteLine("SprawdzAktualnoscDanych: " + ret + " " + k.OstatniKomunikatBladu());

            byte[] formularz = null;
            // formularz starts null and is filled through ref; only a return of 0 continues, any
            // other code exits with 1.
            ret = k.DajFormularzDostepu("Producent", "A1", "1.0", a[2], "", "", "", "", "", 0, "", "", a[3], 0, ref formularz);
            Console.WriteLine("DajFormularzDostepu: " + ret + " " + k.OstatniKomunikatBladu());
            if (ret != 0) return 1;
            // The description and indication read here are passed into GenerujFormularzZwrotny
            // below.
            k.PobierzWartosc(out string opis, out string wskazanie);
            k.PobierzRegulamin(out string regulamin);
            Console.WriteLine(opis + "\n" + wskazanie + "\n" + regulamin);
            k.ZapiszFormularz(System.IO.Path.Combine(a[7], "formularz.xml"));

            X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.ReadOnly);
            // validOnly is false, so expired or untrusted certificates are found too; indexing [0]
            // throws when no thumbprint matches, and Program turns that into exit code 1.
            X509Certificate2 c = my.Certificates.Find(X509FindType.FindByThumbprint, a[5], false)[0];
            // The true argument selects the issuer's simple name, which goes with the serial
            // number and the PIN to PodpiszFormularzCicho.
            string wystawca = c.GetNameInfo(X509NameType.SimpleName, true);
            byte[] doPodpisu = null, oswiadczenie = null, metryka = null;
            // The short-circuit || means PodpiszFormularzCicho runs only when the return form was
            // generated; the form gets the subject's simple name, then the full subject, issuer
            // and serial number.
            if (!k.GenerujFormularzZwrotny(c.GetNameInfo(X509NameType.SimpleName, false), c.Subject, c.Issuer, c.SerialNumber, opis, wskazanie, a[4], true, ref doPodpisu)
                || !k.PodpiszFormularzCicho(wystawca, c.SerialNumber, a[6], ref oswiadczenie))
            { Console.WriteLine("Oświadczenie: " + k.OstatniKomunikatBladu()); return 1; }
            Console.WriteLine("Oświadczenie podpisane: " + oswiadczenie.Length + " B");

            // Here success is a return of 1, unlike DajFormularzDostepu above where only 0
            // continued.
            ret = k.DajMetrykeDanych("Producent", "A1", "1.0", oswiadczenie, a[3], ref metryka);
            Console.WriteLine("DajMetrykeDanych: " + ret + " " + k.OstatniKomunikatBladu());
            if (ret != 1) return 1;

            if (!k.RozpocznijPobieranie("Producent", "A1", "1.0", a[7], metryka, out string kom)) { Console.WriteLine("RozpocznijPobieranie: " + kom); return 1; }
            string ostatnia = null;
            while (k.TrwaPobieranie(out kom))
            {
                k.DajPostep(out string paczka, out int postep);
                // A line is printed only when the package name changes, so repeated polls for the
                // same package stay silent; ostatnia is updated inside the expression.
                if (paczka != ostatnia) Console.WriteLine("  " + postep + "% " + (ostatnia = paczka));
            }
            bool pobrane = k.CzyDanePobrane(out string plik, out kom);
            Console.WriteLine("CzyDanePobrane: " + pobrane + " " + plik + " " + kom);
            return pobrane ? 0 : 1;
        }

        /// nuszklient_pesel <adresy> <uzal.xml> <PESEL;Nazwisko;Imie>...
        public static int nuszklient_pesel(string[] a)
        {
            if (a.Length < 3) { Console.WriteLine("nuszklient_pesel <adresy> <uzal.xml> <PESEL;Nazwisko;Imie>..."); return 2; }
            NUSZKlient k = Klient(a[0], a[1]);
            // The first triple is also checked alone; a triple with fewer than three fields makes
            // o[1] or o[2] throw IndexOutOfRangeException.
            string[] o = a[2].Split(';');
            Console.WriteLine("WeryfikacjaRejPESEL " + o[0] + ": " + k.WeryfikacjaRejPESEL("Producent", "A1", "1.0", o[0], o[1], o[2]) + " " + k.OstatniKomunikatBladu());
            // Every triple, the first included, fills slot i - 2, e.g. a.Length 5 gives three
            // slots, 0 to 2, filled from a[2] to a[4].
            k.InitPESEL(a.Length - 2);
            for (int i = 2; i < a.Length; i++)
            {
                o = a[i].Split(';');
                k.SetPESEL(i - 2, o[0], o[1], o[2]);
            }
            int ret = k.WeryfikacjaKolekcjiPESEL("Producent", "A1", "1.0", out long[] statusy);
            // A null statusy prints as an empty list; exit code 0 only for a return of 1.
            Console.WriteLine("WeryfikacjaKolekcjiPESEL: " + ret + " [" + string.Join(", ", statusy ?? new long[0]) + "] " + k.OstatniKomunikatBladu());
            return ret == 1 ? 0 : 1;
        }

        /// nuszklient_statusy <adresy> <uzal.xml> <identyfikator przesyłki>...
        public static int nuszklient_statusy(string[] a)
        {
            if (a.Length < 3) { Console.WriteLine("nuszklient_statusy <adresy> <uzal.xml> <identyfikator przesyłki>..."); return 2; }
            NUSZKlient k = Klient(a[0], a[1]);
            // Identifiers fill slots from 0 in argument order; any non-negative return counts as
            // success, and the statuses are printed as UTF-8 text when not null.
            k.InitIdentyfikatory(a.Length - 2);
            for (int i = 2; i < a.Length; i++)
                k.SetIdentyfikatory(i - 2, a[i]);
            byte[] statusy = null;
            int ret = k.DajStatusDokumentow("Producent", "A1", "1.0", ref statusy);
            Console.WriteLine("DajStatusDokumentow: " + ret + " " + k.OstatniKomunikatBladu());
            if (statusy != null) Console.WriteLine(System.Text.Encoding.UTF8.GetString(statusy));
            return ret >= 0 ? 0 : 1;
        }
    }
}
