// The smart card's stand-in for the BriroZa tests: a SoftHSM2 token in a private folder (SOFTHSM2_CONF set for
// this process), keys and certificates written with pkcs11-tool; and a timer that works the program's dialogs.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Security.Tests.BriroZa
{
    public class Karta : IDisposable
    {
        public const string Modul = "/usr/lib/softhsm/libsofthsm2.so";
        readonly string dir = TestPki.TempDir();

        public Karta()
        {
            string conf = Path.Combine(dir, "softhsm2.conf");
            Directory.CreateDirectory(Path.Combine(dir, "tokens"));
            File.WriteAllText(conf, "directories.tokendir = " + Path.Combine(dir, "tokens") + "\nobjectstore.backend = file\nlog.level = ERROR\n");
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", conf);
            Uruchom("softhsm2-util", "--init-token --free --label karta --pin 1234 --so-pin 5678");
        }

        /// Writes the private key, as many public-key objects as asked, and the certificate under one CKA_ID.
        public void Wloz(TestKey k, string id, int kluczePubliczne = 0)
        {
            Zapisz(id, "privkey", PrivateKeyInfoFactory.CreatePrivateKeyInfo(k.Keys.Private).GetDerEncoded());
            for (int i = 0; i < kluczePubliczne; i++)
                Zapisz(id, "pubkey", SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(k.Keys.Public).GetDerEncoded());
            Zapisz(id, "cert", k.Cert.GetEncoded());
        }

        void Zapisz(string id, string typ, byte[] der)
        {
            string f = Path.Combine(dir, id + typ + ".der");
            File.WriteAllBytes(f, der);
            Uruchom("pkcs11-tool", "--module " + Modul + " --login --pin 1234 --write-object " + f + " --type " + typ + " --id " + id + " --label k" + id);
        }

        static void Uruchom(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string wyjscie = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(program + " " + args + ": " + wyjscie);
            }
        }

        /// Runs akcja while krok works the open forms every 200 ms (on this thread's message loop).
        public static void ZOknami(Action akcja, Func<Form, bool> krok)
        {
            using (var t = new Timer { Interval = 200 })
            {
                t.Tick += (o, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f.Visible && krok(f)) return;
                };
                t.Start();
                akcja();
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", null);
            try { Directory.Delete(dir, true); } catch { }
        }
    }
}
