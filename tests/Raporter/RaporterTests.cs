/*
 * Tests for report generation. A class fixture builds a SQLite database with branches, documents
 * and errors in three sets, writes XML dictionaries of error descriptions, and points the
 * reporter's static dictionary folder at them. Each test runs RAPORT for one set into a new
 * folder, then opens the workbook or XML file it wrote and checks sheet names and cell texts. The
 * last test calls the dictionary lookup directly.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Security.Tests.Raporter
{
    using OfficeOpenXml;
    using SlownikiXml_ns;
    using SYVAFEN.RAPORTER;
    using static global::Example.Polecenia;

    /// <summary>
    /// The host's part, shared by the tests: a SQLite database from stubs/RaporterBaza/BazaA1.sql with
    /// two branches, set 7 with document and cross-form errors, and the dictionaries with descriptions.
    /// </summary>
    public class BazaRaportu : IDisposable
    {
        /// <summary>
        /// Every file the fixture writes lives under this folder, and Dispose deletes it.
        /// </summary>
        public readonly string Katalog = TestPki.TempDir();
        public string Baza => Path.Combine(Katalog, "BazaA1.sqlite");

        public BazaRaportu()
        {
            using (DbConnection c = new Raporter().CreateConnection("Data Source=" + Baza))
            {
                c.ConnectionString = "Data Source=" + Baza;
                c.Open();
                Sql(c, File.ReadAllText(Schemat()));
                // The trailing values fill @p0, @p1 in order.
                Sql(c, "INSERT INTO Lista_Oddzial(ID,NAZWAODDZIAL) VALUES (1,@p0),(2,@p1)", "Warszawa", "Gdańsk");
                Sql(c, "INSERT INTO Zestaw(ID,NAZWA) VALUES (7,@p0)", "Zestaw 01/2024");
                Sql(c, "INSERT INTO DOKUMENT(ID_DOKUMENT,TYP,ID_ODDZIAL,ID_PLATNIK,ID_DOK_NAD,Data) VALUES (101,5,1,1,0,@p0),(102,18,2,1,0,@p1)", "2024-02-10", "2024-02-12");
                Sql(c, "INSERT INTO ZESTAW_DOKUM(ID_DOKUMENT,ID_ZESTAW) VALUES (101,7),(102,7)");
                Sql(c, "INSERT INTO ZUSRCA(ID_DOKUMENT,I_1_1IDRAPS,II_7_NAZWISKO) VALUES (101,@p0,@p1)", "01", "KOWALSKI");
                Sql(c, "INSERT INTO ZUSZUA(ID_DOKUMENT,III_1_PESEL,III_5_NAZWISKO) VALUES (102,@p0,@p1)", "85010112345", "NOWAK");
                // Document errors: 41000101 on document 101 in block 2, field 3, class 1; and
                // 41000202 on document 102 in block 3, field 1, class 2. These match the two place
                // rows written to the dictionary below.
                Sql(c, "INSERT INTO BLAD_DOK(ID_OBIEKT,ID_BLOK_BLW,ID_PLATNIK,NUMER,TYP,KLASA,BLOK,POLE,SEGMENT) VALUES (101,-1,1,41000101,5,1,2,3,0),(102,-1,1,41000202,18,2,3,1,0)");
                // Cross-form errors for set 7: 65009901 has a dictionary description, and 65009902
                // does not.
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (1,7,1,65009901,1,0,0),(2,7,1,65009902,2,0,0)");
                // Each place row ties error ID 1 or 2 to a document, with TYP repeating the
                // document's type.
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (101,0,1,5),(102,0,2,18)");
                // Set 8: one cross-form error placed on document 101, one in the payer register (m.typ 1).
                Sql(c, "INSERT INTO Zestaw(ID,NAZWA) VALUES (8,@p0)", "Zestaw 02/2024");
                Sql(c, "INSERT INTO Platn_ident(ID_PLATNIK,NIP,STATUS_DANE) VALUES (1,@p0,'K')", "5250001009");
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (3,8,1,65009901,1,0,0),(4,8,1,65009903,1,0,0)");
                // ID_DOKUMENT 1 with TYP 1 refers to payer 1, whose NIP row was inserted above,
                // not to a document.
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (101,0,3,5),(1,0,4,1)");
                // Set 9: document errors in branches 1 and 2, its one cross-form error in branch 3 alone.
                Sql(c, "INSERT INTO Lista_Oddzial(ID,NAZWAODDZIAL) VALUES (3,@p0)", "Kraków");
                Sql(c, "INSERT INTO Zestaw(ID,NAZWA) VALUES (9,@p0)", "Zestaw 03/2024");
                Sql(c, "INSERT INTO DOKUMENT(ID_DOKUMENT,TYP,ID_ODDZIAL,ID_PLATNIK,ID_DOK_NAD,Data) VALUES (103,5,3,1,0,@p0)", "2024-03-10");
                // Documents 101 and 102 also join set 9, so their document errors appear there
                // without new rows.
                Sql(c, "INSERT INTO ZESTAW_DOKUM(ID_DOKUMENT,ID_ZESTAW) VALUES (101,9),(102,9),(103,9)");
                Sql(c, "INSERT INTO ZUSRCA(ID_DOKUMENT,I_1_1IDRAPS,II_7_NAZWISKO) VALUES (103,@p0,@p1)", "01", "WIŚNIEWSKI");
                Sql(c, "INSERT INTO BLAD_MIEDZY(ID,ID_ZESTAW,ID_PLATNIK,NUMER,KLASA,TYP,INSERT_TMP) VALUES (5,9,1,65009901,1,0,0)");
                Sql(c, "INSERT INTO miejsce(ID_DOKUMENT,ID_BLOK,ID_BLAD,TYP) VALUES (103,0,5,5)");
            }
            string slowniki = Path.Combine(Katalog, "Slowniki");
            Directory.CreateDirectory(slowniki);
            File.WriteAllText(Path.Combine(slowniki, "slU_WER_BLEDY_TABLICA_WZORCOWA.xml"), "<slownik><kolumny k1='KODBLEDU' k2='OPIS' k3='KOMUNIKAT'/>" +
                "<w k1='41000101' k2='Opis 41000101' k3='K'/><w k1='41000202' k2='Opis 41000202' k3='K'/><w k1='65009901' k2='Opis 65009901' k3='K'/></slownik>");
            // Two rows share NUMER 2; lookups are expected to return the first, Ostrzeżenie.
            File.WriteAllText(Path.Combine(slowniki, "slU_StatusBledu.xml"), "<slownik><kolumny k1='NUMER' k2='NAZWA'/>" +
                "<w k1='1' k2='Błąd krytyczny'/><w k1='2' k2='Ostrzeżenie'/><w k1='2' k2='Drugi wiersz'/></slownik>");
            // The ZUSZUA row has an empty KODBLEDU, so it can match only by document, block and
            // field.
            File.WriteAllText(Path.Combine(slowniki, "slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA.xml"), "<slownik><kolumny k1='DOKUMENT' k2='NRBLOKU' k3='NRPOLA' k4='KODBLEDU' k5='WYSTAPIENIE'/>" +
                "<w k1='ZUSRCA' k2='2' k3='3' k4='41000101' k5='Miejsce RCA'/><w k1='ZUSZUA' k2='3' k3='1' k4='' k5='Miejsce ZUA'/></slownik>");
            // The folder is a static setting, so it holds for every Raporter instance until
            // Dispose clears it.
            Raporter.LokalizacjaKataloguXSL = slowniki;
        }

        /// <summary>Runs RAPORT into a new folder and gives its result and the report file it wrote.</summary>
        public string Raport(string nazwa, int idZestawu, out string plik)
        {
            string dir = Path.Combine(Katalog, Guid.NewGuid().ToString("N"));
            // The fixed arguments are the same for every test, and only the output name and the
            // set ID change.
            string wynik = new Raporter().RAPORT(Path.Combine(dir, nazwa), "1", 1, idZestawu, 0, "Data Source=" + Baza);
            // RAPORT writes a name ending in an underscore before the extension. For raport.xlsx
            // the file must end in _.xlsx. If RAPORT did not create the folder, plik is null.
            plik = Directory.Exists(dir) ? Directory.GetFiles(dir).SingleOrDefault(f => f.EndsWith("_" + Path.GetExtension(nazwa))) : null;
            return wynik;
        }

        public void Dispose()
        {
            Raporter.LokalizacjaKataloguXSL = null;
            // Only IOException is caught, so a file still locked by a test is left in place
            // instead of failing the run.
            try { Directory.Delete(Katalog, true); } catch (IOException) { }
        }
    }

    public class RaporterTests : IClassFixture<BazaRaportu>
    {
        private readonly BazaRaportu b;
        public RaporterTests(BazaRaportu baza) { b = baza; }

        /// <summary>
        /// Reads the text of every cell in the used range, row by row.
        /// </summary>
        private static List<string> Teksty(ExcelWorksheet ws) => ws.Cells[ws.Dimension.Address].Select(c => c.Text).ToList();

        [Fact]
        public void Xlsx_has_summary_branch_and_cross_form_sheets_with_dictionary_descriptions()
        {
            string plik;
            // An empty string from RAPORT means success.
            Assert.Equal("", b.Raport("raport.xlsx", 7, out plik));
            using (var pck = new ExcelPackage(new FileInfo(plik)))
            {
                var arkusze = pck.Workbook.Worksheets.Select(w => w.Name).ToList();
                // A summary pair of sheets comes first, then a pair for each branch in ID order,
                // Warszawa (1) before Gdańsk (2).
                Assert.Equal(new[] { "Zestaw Zbiorcza", "Dokumenty Zbiorcza", "Zestaw Warszawa", "Dokumenty Warszawa", "Zestaw Gdańsk", "Dokumenty Gdańsk" }, arkusze.Take(6));
                Assert.StartsWith("Błędy weryfikacji międzyformula", arkusze[6]);

                var dok = Teksty(pck.Workbook.Worksheets["Dokumenty Warszawa"]);
                Assert.Contains("Opis 41000101", dok);
                Assert.Contains("Miejsce RCA", dok);
                Assert.Contains("Błąd krytyczny", dok);
                // NOWAK belongs to document 102 in branch 2, so it must not appear on Warszawa's
                // sheet.
                Assert.DoesNotContain("NOWAK", dok);
                // No row for KODBLEDU 41000202: the place is found by document, block and field alone.
                Assert.Contains("Miejsce ZUA", Teksty(pck.Workbook.Worksheets["Dokumenty Gdańsk"]));
                var zestaw = Teksty(pck.Workbook.Worksheets["Zestaw Gdańsk"]);
                // 65009902 has no dictionary row, so it gets the fallback text; its class 2 is
                // shown as Ostrzeżenie.
                Assert.Contains("Brak opisu", zestaw);
                Assert.Contains("Ostrzeżenie", zestaw);
                var miedzy = Teksty(pck.Workbook.Worksheets[7]);
                Assert.Contains("Opis 65009901", miedzy);
                Assert.Contains("ZUS RCA", miedzy);
                Assert.Contains("ZUS ZUA", miedzy);
            }
        }

        [Fact]
        public void Set_with_document_and_register_places_is_written()
        {
            string plik;
            Assert.Equal("", b.Raport("raport.xlsx", 8, out plik));
            using (var pck = new ExcelPackage(new FileInfo(plik)))
            {
                var zbiorcza = Teksty(pck.Workbook.Worksheets["Zestaw Zbiorcza"]);
                // Error 4 is placed in the payer register, so it appears only on the summary
                // sheet.
                Assert.Contains("KARTOTEKA PL", zbiorcza);
                Assert.Contains("KOWALSKI", zbiorcza);
                var oddzial = Teksty(pck.Workbook.Worksheets["Zestaw Warszawa"]);
                Assert.Contains("KOWALSKI", oddzial);
                // The branch sheet shows only the error placed on document 101.
                Assert.DoesNotContain("KARTOTEKA PL", oddzial);
                Assert.Contains("ZUS RCA", Teksty(pck.Workbook.Worksheets.Last()));
            }
        }

        [Fact]
        public void A_branch_with_set_errors_alone_gets_its_sheet_beside_more_branches_with_document_errors()
        {
            string plik;
            Assert.Equal("", b.Raport("raport.xlsx", 9, out plik));
            using (var pck = new ExcelPackage(new FileInfo(plik)))
            {
                var arkusze = pck.Workbook.Worksheets.Select(w => w.Name).ToList();
                Assert.Contains("Dokumenty Warszawa", arkusze);
                Assert.Contains("Dokumenty Gdańsk", arkusze);
                // Branch 3 has only the cross-form error on document 103, yet it still gets its
                // own set sheet.
                Assert.Contains("WIŚNIEWSKI", Teksty(pck.Workbook.Worksheets["Zestaw Kraków"]));
            }
        }

        [Fact]
        public void Xml_report_is_written_and_returns_empty()
        {
            // The built-in self-test must pass before the XML report is checked.
            Assert.True(new Raporter().RAPORTTEST());
            string plik;
            Assert.Equal("", b.Raport("raport.xml", 7, out plik));
            var doc = new XmlDocument();
            doc.Load(plik);
            // The test expects two ZESTAW elements in the report for set 7.
            Assert.Equal(2, doc.SelectNodes("/RAPORT/ZESTAW").Count);
            Assert.Equal("Opis 41000101", doc.SelectSingleNode("/RAPORT/DOKUMENT[ID='101']/OPIS").InnerText);
        }

        [Fact]
        public void Set_that_does_not_exist_returns_BLAD()
        {
            string plik;
            // An unknown set gives a result starting with BLAD and writes no report file.
            Assert.StartsWith("BLAD", b.Raport("raport.xlsx", 99, out plik));
            Assert.Null(plik);
        }

        [Fact]
        public void Dictionary_lookup_ignores_case_of_names_compares_text_and_needs_every_condition()
        {
            // Both the dictionary name and the column name are matched regardless of case.
            Assert.Equal("k2", SlownikiXml.DajNazweKolumny("slu_statusbledu", "nazwa"));
            // The first matching row, found under the other spelling, with a number compared as text.
            var w = SlownikiXml.DajWierszW("slU_STATUSBLEDU", new List<cWarunek> { new cWarunek("NUMER", eOperator.IGUAL, 2L) });
            // The long value 2 matches k1='2' as text, and the first of the two rows with that
            // number is returned.
            Assert.Equal("Ostrzeżenie", w.Attributes["k2"].Value);
            var miejsce = new List<cWarunek> { new cWarunek("DOKUMENT", eOperator.równa_się, "ZUSRCA"), new cWarunek("NRBLOKU", eOperator.IGUAL, 2) };
            Assert.Equal("Miejsce RCA", SlownikiXml.DajWierszW("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", miejsce).Attributes["k5"].Value);
            miejsce.Add(new cWarunek("NRPOLA", eOperator.IGUAL, 4));
            // Adding a third condition that the row fails (field 3, not 4) gives no match, so
            // every condition must hold.
            Assert.Null(SlownikiXml.DajWierszW("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", miejsce));
            // Compared as text, "02" does not equal "2", so there is no row.
            Assert.Null(SlownikiXml.DajWierszW("slU_StatusBledu", new List<cWarunek> { new cWarunek("NUMER", eOperator.IGUAL, "02") }));
        }
    }
}
