// Shared setup for the BriroZa tests: keys and certificates (RSA and EC, with a CA), the TSA stand-in,
// and one collection that runs alone, because KeyAccess keeps its modes, PIN and PKCS#11 path in static fields.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BriroZa;
using Xunit;

namespace Security.Tests.BriroZa
{
    [CollectionDefinition("BriroZa", DisableParallelization = true)]
    public class KolekcjaBriroZa : ICollectionFixture<Srodowisko> { }

    public class Srodowisko : IDisposable
    {
        public readonly string Dir = TestPki.TempDir();
        public readonly TestKey Ca = TestPki.Issue("CN=Test CA", ca: true);
        public readonly TestKey Rsa, Ec;
        public readonly string RsaPfx, EcPfx;
        public readonly Zaslepki.SerwerTSP Tsa = new Zaslepki.SerwerTSP();
        Karta karta;

        /// One token for the whole run (a library left loaded keeps its first SOFTHSM2_CONF):
        /// the RSA key under CKA_ID 01, with public-key objects beside it, and the EC key under 02.
        public Karta Karta
        {
            get
            {
                if (karta != null) return karta;
                karta = new Karta();
                karta.Wloz(Rsa, "01", 12);
                karta.Wloz(Ec, "02");
                return karta;
            }
        }

        public Srodowisko()
        {
            Rsa = TestPki.Issue("CN=Podpisujacy RSA", Ca);
            Ec = TestPki.Issue("CN=Podpisujacy EC", Ca, keys: TestPki.Ec());
            RsaPfx = Rsa.SavePfx(Path.Combine(Dir, "rsa.p12"), "1234");
            EcPfx = Ec.SavePfx(Path.Combine(Dir, "ec.p12"), "1234");
        }

        /// A new file in the shared folder; binary content when the name does not end in .xml.
        public string Plik(string name)
        {
            string p = Path.Combine(Dir, Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + name);
            if (p.EndsWith(".xml")) File.WriteAllText(p, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Dokument>\r\n  <Pole a='1'>wartość</Pole>\r\n</Dokument>");
            else File.WriteAllBytes(p, new byte[] { 0x25, 0x50, 0x44, 0x46, 0x00, 0xFF, 0x10, 0x0A });
            return p;
        }

        /// Puts KeyAccess's static state back to its defaults.
        public static void Domyslne()
        {
            KeyAccess.ModeRSA = KeyAccess.KeyAccessMode.MSCAPI;
            KeyAccess.ModeECDSA = KeyAccess.KeyAccessMode.PKCS11;
            KeyAccess.sPIN = null;
            KeyAccess.sPkcs11LibPath = null;
        }

        public void Dispose()
        {
            Tsa.Dispose();
            karta?.Dispose();
            Domyslne();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
