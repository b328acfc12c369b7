/*
 * Checks the start rules of P2Start in this process, using Program, ProductRegistryTools and the
 * Aktualizator window. xUnit builds a new instance for each test, so every test gets its own
 * registry key under HKCU named with a GUID. KluczProduktow points at that key while the test
 * runs, and Dispose deletes the key, restores the old KluczProduktow and clears the command-line
 * arguments. The private static s_args and parameterless private static methods of Program are
 * reached through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;
using Aktualizator = global::P2Start.Aktualizator;
using ProductRegistryTools = global::P2Start.ProductRegistryTools;
using Program = global::P2Start.Program;

namespace Security.Tests.P2Start
{
    /// The rules the start rests on, run in this process against a product key of the tests' own
    /// (ProductRegistryTools.KluczProduktow points at it and it is removed after each test).
    public class RegulyTests : IDisposable
    {
        readonly string klucz = @"Software\Security.Tests.P2Start." + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The field initializer reads the old value before the constructor overwrites it, so
        /// Dispose can restore it.
        /// </summary>
        readonly string stary = ProductRegistryTools.KluczProduktow;
        readonly string dir = TestPki.TempDir();
        readonly RegistryKey a1;

        public RegulyTests()
        {
            ProductRegistryTools.KluczProduktow = klucz;
            // A1 is the product subkey, and every value helper reads and writes under it.
            a1 = Registry.CurrentUser.CreateSubKey(klucz + @"\A1");
        }

        public void Dispose()
        {
            a1.Close();
            Registry.CurrentUser.DeleteSubKeyTree(klucz);
            ProductRegistryTools.KluczProduktow = stary;
            // Argumenty(null) passes a null array, not an array holding null, so later tests see
            // no flags.
            Argumenty(null);
        }

        /// <summary>
        /// Writes the private static s_args directly, so the flag properties read these arguments
        /// in place of a real command line.
        /// </summary>
        static void Argumenty(params string[] a) =>
            typeof(Program).GetField("s_args", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a);

        /// <summary>
        /// Invoke passes no arguments, so only parameterless methods can be called. An exception
        /// they throw arrives wrapped in TargetInvocationException.
        /// </summary>
        static void Wywolaj(string metoda) =>
            typeof(Program).GetMethod(metoda, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        string Wartosc(string nazwa) => (string)new ProductRegistryTools().GetRegistryValue(a1, nazwa);

        void Ustaw(string nazwa, string wartosc) => new ProductRegistryTools().SetRegistryValue(a1, nazwa, wartosc);

        [Fact]
        public void UstawRejestr_joins_each_service_with_its_address_pairs()
        {
            string plik = Path.Combine(dir, "slU_EWDIPP.xml");
            // Columns k1 to k3 map to USLUGA, ADRES and WAGA. The expected result joins the KEDU
            // rows as "KEDU;a;1;b;2". PUBPKT has no weight and gives "PUBPKT;c;". PUBWEB, which
            // has no rows, is written with nothing after it. INNE and the empty row do not appear.
            File.WriteAllText(plik, "<slownik><kolumny k1=\"USLUGA\" k2=\"ADRES\" k3=\"WAGA\"/><w k1=\"KEDU\" k2=\"a\" k3=\"1\"/><w k1=\"PUBPKT\" k2=\"c\"/>" +
                "<w k1=\"KEDU\" k2=\"b\" k3=\"2\"/><w k1=\"INNE\" k2=\"z\" k3=\"9\"/><w/></slownik>");

            Program.UstawRejestr(plik);

            Assert.Equal("KEDU;a;1;b;2;PUBPKT;c;;PUBWEB", Wartosc(@"Parametry\OpcjeAdresHttpAutoAlt"));
        }

        [Fact]
        public void Flags_match_past_the_first_character_ignoring_case_and_forceupdate_wins()
        {
            Argumenty("/StartOnlyService");
            Assert.True(Program.StartOnlyService);
            Assert.False(Program.ForceUpdate);

            // With /forceupdate present, StartOnlyService is expected to be false even though its
            // own flag is given.
            Argumenty("/startonlyservice", "/forceupdate");
            Assert.False(Program.StartOnlyService);
            Assert.True(Program.ForceUpdate);

            // Without the leading slash, the word is not taken as the flag.
            Argumenty("startonlyservice");
            Assert.False(Program.StartOnlyService);

            Argumenty("/x", "SHADOW");
            Assert.True(Program.Shadow);
        }

        [Fact]
        public void ZerujDatePobraniaPakietu_resets_once_while_no_V4_date_is_stored()
        {
            Ustaw(@"Parametry\DataPobraniaPakiety", "2020-01-01 10:00:00");
            Ustaw(@"Parametry\LimitAktualizacji", "30");

            // The first call is expected to clear the stored date and set the limit back to the
            // default from Settings.
            Wywolaj("ZerujDatePobraniaPakietu");
            Assert.Equal("", Wartosc(@"Parametry\DataPobraniaPakiety"));
            Assert.Equal(global::P2Start.Properties.Settings.Default.LimitAktualizacji.ToString(), Wartosc(@"Parametry\LimitAktualizacji"));
            Assert.Equal("", Wartosc(@"Parametry\DataPobraniaPakietyV4"));

            Ustaw(@"Parametry\DataPobraniaPakiety", "2020-01-01 10:00:00");
            // The second call is expected to leave the date as it is, so the reset happens only
            // once.
            Wywolaj("ZerujDatePobraniaPakietu");
            Assert.Equal("2020-01-01 10:00:00", Wartosc(@"Parametry\DataPobraniaPakiety"));
        }

        [Fact]
        public void SprawdzUZALInitXML_copies_the_defaults_only_while_uzal_xml_is_missing()
        {
            // DaneProgramu points the program's data folder at this test's temporary folder.
            a1.SetValue("DaneProgramu", dir);
            File.WriteAllText(Path.Combine(dir, "uzal.init.xml"), "<init/>");

            Wywolaj("SprawdzUZALInitXML");
            Assert.Equal("<init/>", File.ReadAllText(Path.Combine(dir, "uzal.xml")));

            File.WriteAllText(Path.Combine(dir, "uzal.xml"), "<moje/>");
            Wywolaj("SprawdzUZALInitXML");
            Assert.Equal("<moje/>", File.ReadAllText(Path.Combine(dir, "uzal.xml")));
        }

        [Fact]
        public void Update_check_is_due_on_no_date_an_old_date_or_forceupdate()
        {
            using (var okno = new Aktualizator())
            {
                // Nothing is stored yet, so the check is due.
                Assert.True(okno.CzySprawdzacDostepnoscAktualizacji());

                Ustaw(@"Parametry\LimitAktualizacji", "2");
                Ustaw(@"Parametry\DataPobraniaPakiety", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
                // The last download was one day ago, inside the two-day limit, so no check is due.
                Assert.False(okno.CzySprawdzacDostepnoscAktualizacji());

                Argumenty("/forceupdate");
                Assert.True(okno.CzySprawdzacDostepnoscAktualizacji());

                Argumenty(null);
                Ustaw(@"Parametry\DataPobraniaPakiety", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss"));
                // Three days ago is past the two-day limit, so a check is due even without
                // /forceupdate.
                Assert.True(okno.CzySprawdzacDostepnoscAktualizacji());
            }
        }
    }
}
