// 001 SYVAFEN.RAPORTER: the host's part of the verification-error report.
//   mono examples/bin/Debug/net48/Example.exe raport <raport.xlsx|raport.xml> [ID zestawu]
// Builds a SQLite database from the stand-in schema (stubs/RaporterBaza/BazaA1.sql) with two branches, one set (ID 7),
// document and cross-form errors, writes the dictionaries with their descriptions, then calls RAPORT and prints the result.
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security;
using OfficeOpenXml;
using SYVAFEN.RAPORTER;

namespace Example
{
    public static partial class Polecenia
    {
        public static int raport(string[] a)
        {
            if (a.Length < 1)
            {
                Console.WriteLine("raport <raport.xlsx|raport.xml> [ID zestawu]");
                return 2;
            }
            // Made absolute so its directory can be created and listed before and after the
            // report.
            string plik = Path.GetFullPath(a[0]);
            // A non-numeric ID throws FormatException, which Program reports as exit code 1; the
            // default 7 is the only set inserted below.
            int idZestawu = a.Length > 1 ? int.Parse(a[1]) : 7;
            // A GUID-named folder per run keeps separate runs from sharing a database or
            // dictionaries.
            string katalog = Path.Combine(Path.GetTempPath(), "raporter_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalog);

            string baza = Path.Combine(katalog, "BazaA1.sqlite");
            using (DbConnection c = new Raporter().CreateConnection("Data Source=" + baza))
            {
                c.ConnectionString = "Data Source=" + baza;
                c.Open();
                // The schema script runs first as a single command, since every INSERT below
                // targets its tables.
                Sql(c, File.ReadAllText(Schemat()));
                Sql(c, "INSERT INTO Lista_Oddzial(ID,NAZWAODDZIAL) VALUES (@p0,@p1)", 1, "Warszawa");
                Sql(c, "INSERT INTO Lista_Oddzial(ID,NAZWAODDZIAL) VALUES (@p0,@p1)", 2, "Gdańsk");
                Sql(c, "INSERT INTO Zestaw(ID,NAZWA) VALUES (@p0,@p1)", 7, "Zestaw 01/2024");
                // ZUSRCA (typ 5) of branch 1 and ZUSZUA (typ 18) of branch 2, both in set 7.
                Sql(c, "INSERT INTO DOKUMENT(ID_DOKUMENT,TYP,ID_ODDZIAL,ID_PLATNIK,ID_DOK_NAD,Data) VALUES (@p0,@p1,@p2,@p3,0,@p4)", 101, 5, 1, 1, "2024-02-10");
                Sql(c, "INSERT INTO DOKUMENT(ID_DOKUMENT,TYP,ID_ODDZIAL,ID_PLATNIK,ID_DOK_NAD,Data) VALUES (@p0,@p1,@p2,@p3,0,@p4)", 102, 18, 2, 1, "2024-02-12");
                Sql(c, "INSERT INTO ZESTAW_DOKUM(ID_DOKUMENT,ID_ZESTAW) VALUES (@p0,@p1)", 101, 7);
                Sql(c, "INSERT INTO ZESTAW_DOKUM(ID_DOKUMENT,ID_ZESTAW) VALUES (@p0,@p1)", 102, 7);
                // Form rows share ID_DOKUMENT with their DOKUMENT rows: 101 for ZUSRCA and 102 for
                // ZUSZUA.
                Sql(c, "INSERT INTO ZUSRCA(ID_DOKUMENT,I_1_1IDRAPS,I_1_2OKRROZL,II_1_NIP,II_7_NAZWISKO,II_8_IMIEPIERW,II_9_DATAURODZ,VII_1_DATAWYPEL) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                    101, "01", "01 2024", "5250001009", "KOWALSKI", "JAN", "1970-05-01", "2024-02-10");
                Sql(c, "INSERT INTO ZUSZUA(ID_DOKUMENT,III_1_PESEL,III_5_NAZWISKO,III_6_IMIEPIERW,III_7_DATAURODZ) VALUES (@p0,@p1,@p2,@p3,@p4)",
                    102, "85010112345", "NOWAK", "ANNA", "1985-01-01");
                // Document errors (BLAD_DOK) and cross-form errors (BLAD_MIEDZY with their places in miejsce).
                Sql(c, "INSERT INTO BLAD_DOK(ID_OBIEKT,ID_BLOK_BLW,ID_PLATNIK,NUMER,TYP,KLASA,BLOK,POLE,SEGMENT) VALUES (@p0,-1,1,@p1,@p2,@p3,@p4,@p5,0)", 101, 41000101, 5, 1, 2, 3);
                Sql(c, "INSERT INTO BLAD_DOK(ID_OBIEKT,ID_BLOK_BLW,ID_PLATNIK,NUMER,TYP,KLASA,BLOK,POLE,SEGMENT) VALUES (@p0,-1,1,@p1,@p2,@p3,@p4,@p5,0)", 102, 41000202, 18, 2, 3, 1);
                // Cross-form errors belong to set 7 and payer 1 and are tied to places by miejsce
                // rows whose ID_BLAD equals the error ID, e.g. error 1 to document 101 of type 5.
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (@p0,7,1,@p1,@p2,0,0)", 1, 65009901, 1);
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (@p0,7,1,@p1,@p2,0,0)", 2, 65009902, 2);
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (@p0,0,@p1,@p2)", 101, 1, 5);
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (@p0,0,@p1,@p2)", 102, 2, 18);
                // A cross-form error placed in the payer register (miejsce typ 1 on a Platn_ident row).
                Sql(c, "INSERT INTO Platn_ident(ID_PLATNIK,NIP,NAZWASKR,STATUS_DANE) VALUES (@p0,@p1,@p2,'K')", 1, "5250001009", "FIRMA");
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (@p0,7,1,@p1,@p2,0,0)", 3, 65009903, 1);
                // ID_DOKUMENT 1 here is the ID_PLATNIK of the Platn_ident row above, not a
                // document ID.
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (@p0,0,@p1,@p2)", 1, 3, 1);
            }

            // The dictionaries folder, as the host names it to the report.
            string slowniki = Path.Combine(katalog, "Slowniki");
            Directory.CreateDirectory(slowniki);
            // Codes match the NUMER values inserted above, so each error finds its description and
            // message.
            Slownik(slowniki, "slU_WER_BLEDY_TABLICA_WZORCOWA", new[] { "KODBLEDU", "OPIS", "KOMUNIKAT" },
                new[] { "41000101", "Numer raportu nie jest kolejnym numerem", "Popraw numer" },
                new[] { "41000202", "Brak daty urodzenia ubezpieczonego", "Uzupełnij datę" },
                new[] { "65009901", "Raport nie ma deklaracji w zestawie", "Dodaj deklarację" },
                new[] { "65009902", "Zgłoszenie bez raportu w zestawie", "Sprawdź zestaw" },
                new[] { "65009903", "Kartoteka: brak zgłoszenia", "Sprawdź kartotekę" });
            Slownik(slowniki, "slU_StatusBledu", new[] { "NUMER", "NAZWA" },
                new[] { "1", "Błąd krytyczny" }, new[] { "2", "Ostrzeżenie" });
            // The ZUSZUA row has an empty error code, written as an empty k4 attribute.
            Slownik(slowniki, "slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", new[] { "DOKUMENT", "NRBLOKU", "NRPOLA", "KODBLEDU", "WYSTAPIENIE" },
                new[] { "ZUSRCA", "2", "3", "41000101", "Blok II, pole 3: numer raportu" },
                new[] { "ZUSZUA", "3", "1", "", "Blok III, pole 1: PESEL" });
            // The static folder is set before RAPORT is called.
            Raporter.LokalizacjaKataloguXSL = slowniki;

            Directory.CreateDirectory(Path.GetDirectoryName(plik));
            // New outputs are found afterwards by set difference against this list, so a file
            // overwritten in place is not reported as new.
            string[] przed = Directory.GetFiles(Path.GetDirectoryName(plik));
            Raporter r = new Raporter();
            Console.WriteLine("RAPORTTEST: " + r.RAPORTTEST());
            // Only the set ID and a connection string to the same database file vary; an empty
            // return string gives exit code 0.
            string wynik = r.RAPORT(plik, "1", 1, idZestawu, 0, "Data Source=" + baza);
            Console.WriteLine("RAPORT: \"" + wynik + "\"");
            Console.WriteLine("Baza i słowniki: " + katalog);
            foreach (string p in Directory.GetFiles(Path.GetDirectoryName(plik)).Except(przed))
            {
                Console.WriteLine("Zapisano: " + p);
                // Only outputs ending in .xlsx, matched case-sensitively, are opened to print
                // their sheet names.
                if (p.EndsWith(".xlsx"))
                    using (ExcelPackage pck = new ExcelPackage(new FileInfo(p)))
                        foreach (ExcelWorksheet ws in pck.Workbook.Worksheets)
                            Console.WriteLine("  arkusz: " + ws.Name);
            }
            return wynik == "" ? 0 : 1;
        }

        /// <summary>
        /// Walks up from the current directory and then from the application base directory,
        /// checking each ancestor for the relative schema path; the first hit wins, and
        /// FileNotFoundException follows only after both walks reach the root.
        /// </summary>
        public static string Schemat()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "stubs/RaporterBaza/BazaA1.sql")))
                        return Path.Combine(d.FullName, "stubs/RaporterBaza/BazaA1.sql");
            throw new FileNotFoundException("stubs/RaporterBaza/BazaA1.sql");
        }

        public static void Sql(DbConnection c, string sql, params object[] wartosci)
        {
            using (DbCommand k = c.CreateCommand())
            {
                k.CommandText = sql;
                for (int i = 0; i < wartosci.Length; i++)
                {
                    DbParameter p = k.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = wartosci[i];
                    k.Parameters.Add(p);
                }
                k.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Column names and each row become attributes k1, k2 and so on in order, escaped with
        /// SecurityElement.Escape, e.g. the row 1, Błąd krytyczny yields a w element with k1 set to
        /// 1 and k2 to Błąd krytyczny.
        /// </summary>
        private static void Slownik(string katalog, string nazwa, string[] kolumny, params string[][] wiersze)
        {
            Func<string[], string> atrybuty = w => string.Concat(w.Select((v, i) => " k" + (i + 1) + "=\"" + SecurityElement.Escape(v) + "\""));
            File.WriteAllText(Path.Combine(katalog, nazwa + ".xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<slownik>\n  <kolumny" + atrybuty(kolumny) + " />\n"
                + string.Concat(wiersze.Select(w => "  <w" + atrybuty(w) + " />\n")) + "</slownik>\n");
        }
    }
}
