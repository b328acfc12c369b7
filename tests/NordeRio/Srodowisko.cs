// Shared setup of the NordeRio tests: the trusted-list/CRL/OCSP stand-in (stubs/SerwerTSL) with its PKI,
// the national root trusted in Mono's Root store, and cleanup of what the jobs register in the stores (CRLs too).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using NordeRio;
using SerwerTSL;
using Xunit;

namespace Security.Tests.NordeRio
{
    public class Srodowisko : IDisposable
    {
        public readonly Wystawca W;
        public readonly Klucz Jan, Odwolany;

        public Srodowisko()
        {
            W = new Wystawca(TestPki.TempDir());
            Jan = W.WydajKoncowy("Jan Kowalski", true);
            Odwolany = W.WydajKoncowy("Anna Nowak", true);
            W.Odwolaj(Odwolany);
            Magazyn(new X509Store(StoreName.Root), W.Root, true);
        }

        /// A NordeRioTSL set to the stand-in's EU list and a fresh TSL folder.
        public NordeRioTSL Tsl(string sFolder = null)
        {
            var t = new NordeRioTSL();
            Assert.True(t.UstawParametry(W.AdresLOTL, 10000, false, null, null, null, sFolder ?? TestPki.TempDir()));
            return t;
        }

        /// Runs a job that shows the TSLBuilder dialog and clicks its Zamknij button once the work is done,
        /// as the user would.
        public static bool WOknie(Func<bool> praca)
        {
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    foreach (Control c in f.Controls)
                        if (c is Button b && b.Text == "&Zamknij") { t.Stop(); b.PerformClick(); return; }
            };
            t.Start();
            try { return praca(); }
            finally { t.Dispose(); }
        }

        internal static void Magazyn(X509Store s, Klucz k, bool bDodaj)
        {
            s.Open(OpenFlags.ReadWrite);
            var c = new X509Certificate2(k.Der);
            if (bDodaj) s.Add(c);
            else foreach (var x in s.Certificates.Find(X509FindType.FindByThumbprint, c.Thumbprint, false)) s.Remove(x);
            s.Close();
        }

        public void Dispose()
        {
            Magazyn(new X509Store(StoreName.Root), W.Root, false);
            Magazyn(new X509Store("ROOT"), W.Root, false);
            Magazyn(new X509Store("CA"), W.CA, false);
            string crl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "crls");
            foreach (string f in Directory.Exists(crl) ? Directory.GetFiles(crl) : new string[0])
                if (new Org.BouncyCastle.X509.X509CrlParser().ReadCrl(File.ReadAllBytes(f)).IssuerDN.ToString().Contains(W.Znacznik)) File.Delete(f);
            W.Dispose();
            try { Directory.Delete(W.Folder, true); } catch { }
        }
    }
}
