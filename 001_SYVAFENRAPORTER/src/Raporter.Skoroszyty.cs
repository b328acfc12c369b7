/*
 * Builds the verification report for one Zestaw record from two database result sets: errors at
 * set level and errors at document level. The output is either an Excel workbook written through
 * EPPlus or a plain XML DataSet. PrzygotujPlikRaportu drives the work. It loads both tables
 * through PrzygotujDT, collects the distinct branches, reorders the columns with the two Organizuj
 * methods, and then adds the sheets in this order: combined "Zbiorcza" sheets, then a set sheet
 * and a document sheet per branch, then one sheet of inter-form errors. The two AddDataRaport
 * helpers style the heading rows 1–4 on every sheet, and the data tables start below them. If any
 * step throws, both tables are written as XML next to the target file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;

using System.IO;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SlownikiXml_ns;

using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Table;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.OleDb;

using System.Security.Cryptography;
using System.Globalization;
using System.Data.Common;

namespace SYVAFEN.RAPORTER
{
    public partial class Raporter : SYVAFEN.RAPORTER.IRaporter
    {
        /// <summary>
        /// Zmiana nazw oraz pozycji kolumn
        /// </summary>
        /// <param name="dtTable"></param>
        private static void OrganizujKolumnyDokumentu(System.Data.DataTable dtTable)
        {
            // DataColumnCollection.Remove throws ArgumentException for a name that is not present.
            // The document query must therefore return every column named here and below, or the
            // whole report fails.
            dtTable.Columns.Remove("ID Dokumentu");
            dtTable.Columns.Remove("ID Bloku");
            dtTable.Columns.Remove("Data urodzenia");
            dtTable.Columns.Remove("Data wypełnienia");
            dtTable.Columns.Remove("Dokument");

            // Unlike the set layout, this layout also drops BLOK, POLE and SEGMENT. ODDZIAL can be
            // removed safely because the caller has already built its branch list from it.
            dtTable.Columns.Remove("RODZAJ");
            dtTable.Columns.Remove("ODDZIAL");
            dtTable.Columns.Remove("BLOK");
            dtTable.Columns.Remove("POLE");
            dtTable.Columns.Remove("SEGMENT");



            // Positions are assigned in ascending order, 0 to 15. Each SetOrdinal(k) only shifts
            // columns at k and after, so columns already placed stay put. Any columns not named
            // end up after position 15 in their original relative order.
            int Zm;

            Zm = dtTable.Columns.IndexOf("Typ");
            dtTable.Columns[Zm].SetOrdinal(0);


            Zm = dtTable.Columns.IndexOf("Numer raportu");
            dtTable.Columns[Zm].SetOrdinal(1);


            Zm = dtTable.Columns.IndexOf("Okres rozliczeniowy");
            dtTable.Columns[Zm].SetOrdinal(2);


            Zm = dtTable.Columns.IndexOf("Nazwa oddziału");
            dtTable.Columns[Zm].SetOrdinal(3);
            
            Zm = dtTable.Columns.IndexOf("Nazwisko");
            dtTable.Columns[Zm].SetOrdinal(4);

            Zm = dtTable.Columns.IndexOf("Imię");
            dtTable.Columns[Zm].SetOrdinal(5);

            Zm = dtTable.Columns.IndexOf("PESEL");
            dtTable.Columns[Zm].SetOrdinal(6);

            Zm = dtTable.Columns.IndexOf("NIP");
            dtTable.Columns[Zm].SetOrdinal(7);

            Zm = dtTable.Columns.IndexOf("Rodzaj dokumentu");
            dtTable.Columns[Zm].SetOrdinal(8);

            Zm = dtTable.Columns.IndexOf("Seria i numer");
            dtTable.Columns[Zm].SetOrdinal(9);

            Zm = dtTable.Columns.IndexOf("Kod tytułu ubezpieczenia");
            dtTable.Columns[Zm].SetOrdinal(10);

            Zm = dtTable.Columns.IndexOf("NUMER");
            dtTable.Columns[Zm].SetOrdinal(11);

            Zm = dtTable.Columns.IndexOf("WYSTAPIENIE");
            dtTable.Columns[Zm].SetOrdinal(12);


            // The sheet writer styles spreadsheet column P (ordinal 15), so DANE must stay at
            // position 15.
            Zm = dtTable.Columns.IndexOf("Błąd");
            dtTable.Columns[Zm].SetOrdinal(13);

            Zm = dtTable.Columns.IndexOf("OPIS");
            dtTable.Columns[Zm].SetOrdinal(14);

            Zm = dtTable.Columns.IndexOf("DANE");
            dtTable.Columns[Zm].SetOrdinal(15);



            // ID_TECH_SORT is moved to the last position and then renamed. The second IndexOf
            // finds it again at its new index before the rename.
            Zm = dtTable.Columns.IndexOf("ID_TECH_SORT");
            dtTable.Columns[Zm].SetOrdinal(dtTable.Columns.Count - 1);

            Zm = dtTable.Columns.IndexOf("ID_TECH_SORT");
            dtTable.Columns[Zm].ColumnName = "ID";
        }

        /// <summary>
        /// Zmiana nazw oraz pozycji kolumn
        /// </summary>
        /// <param name="dtTable"></param>
        private static void OrganizujKolumnyZestawu(System.Data.DataTable dtTable)
        {
            // Same reshaping as the document layout, but BLOK, POLE and SEGMENT are kept and the
            // branch name comes first. Any missing column throws here too.
            dtTable.Columns.Remove("ID Dokumentu");
            dtTable.Columns.Remove("ID Bloku");
            dtTable.Columns.Remove("Data urodzenia");
            dtTable.Columns.Remove("Data wypełnienia");
            dtTable.Columns.Remove("Dokument");

            dtTable.Columns.Remove("RODZAJ");
            dtTable.Columns.Remove("ODDZIAL");
            int Zm;

            Zm = dtTable.Columns.IndexOf("Nazwa oddziału");
            dtTable.Columns[Zm].SetOrdinal(0);

            Zm = dtTable.Columns.IndexOf("Typ");
            dtTable.Columns[Zm].SetOrdinal(1);


            Zm = dtTable.Columns.IndexOf("Numer raportu");
            dtTable.Columns[Zm].SetOrdinal(2);


            Zm = dtTable.Columns.IndexOf("Okres rozliczeniowy");
            dtTable.Columns[Zm].SetOrdinal(3);

            Zm = dtTable.Columns.IndexOf("Nazwisko");
            dtTable.Columns[Zm].SetOrdinal(4);

            Zm = dtTable.Columns.IndexOf("Imię");
            dtTable.Columns[Zm].SetOrdinal(5);

            Zm = dtTable.Columns.IndexOf("PESEL");
            dtTable.Columns[Zm].SetOrdinal(6);

            Zm = dtTable.Columns.IndexOf("NIP");
            dtTable.Columns[Zm].SetOrdinal(7);

            Zm = dtTable.Columns.IndexOf("Rodzaj dokumentu");
            dtTable.Columns[Zm].SetOrdinal(8);

            Zm = dtTable.Columns.IndexOf("Seria i numer");
            dtTable.Columns[Zm].SetOrdinal(9);

            Zm = dtTable.Columns.IndexOf("Kod tytułu ubezpieczenia");
            dtTable.Columns[Zm].SetOrdinal(10);


            Zm = dtTable.Columns.IndexOf("DANE");
            dtTable.Columns[Zm].SetOrdinal(11);

            Zm = dtTable.Columns.IndexOf("Błąd");
            dtTable.Columns[Zm].SetOrdinal(12);

            Zm = dtTable.Columns.IndexOf("NUMER");
            dtTable.Columns[Zm].SetOrdinal(13);

           
            // OPIS lands at ordinal 14, which is spreadsheet column O. SkoroszytZestawJednaTabela
            // widens that column by its fixed letter.
            Zm = dtTable.Columns.IndexOf("OPIS");
            dtTable.Columns[Zm].SetOrdinal(14);

            // ID goes last. SkoroszytZestawJednaTabela hard-codes its table range as A to W, which
            // matches only while this layout ends in column 23.
            Zm = dtTable.Columns.IndexOf("ID_TECH_SORT");
            dtTable.Columns[Zm].SetOrdinal(dtTable.Columns.Count - 1);

            Zm = dtTable.Columns.IndexOf("ID_TECH_SORT");
            dtTable.Columns[Zm].ColumnName = "ID";
        }

        /// <summary>
        /// Katalog and NazwaPliku give the output path, Rozszezenie picks Excel or XML, and ID
        /// selects the Zestaw row.
        /// </summary>
        private void PrzygotujPlikRaportu(string Katalog, string Rozszezenie, string NazwaPliku, int ID)
        {
            // The set's NAZWA feeds every sheet title. Rows[0] throws IndexOutOfRangeException
            // when no Zestaw row has this ID.
            System.Data.DataTable dtQry = PrzygotujDT(" Select  * from Zestaw where ID = " + ID);
            string sNazwa = dtQry.Rows[0]["NAZWA"].ToString();

            string SelZestaw = "";
            string SelDokument = "";

            // The query built with true feeds the document table, and the one built with false
            // feeds the set table.
            SelDokument = PrzygotujZapytanie(ID, true, 0);
            System.Data.DataTable dtDokument, dtZestaw;

            SelZestaw = PrzygotujZapytanie(ID, false, 0);
            string SelTmp = PrzygotujZapytanie(ID, true, 1);

            // Column types come from the reader, so date columns stay DateTime. The sheet writers
            // rely on that to apply date formats.
            dtZestaw  = PrzygotujDT(SelZestaw);
            dtDokument = PrzygotujDT(SelDokument);

            // These names become the XML element names for each row when the tables are written
            // through a DataSet.
            dtZestaw.TableName = "ZESTAW";
            dtDokument.TableName = "DOKUMENT";

            // These calls run while every query column still exists, before the Organizuj methods
            // drop ODDZIAL and others.
            PrzygotujWartosci(dtDokument);
            PrzygotujWartosci(dtZestaw);


            // ToTable(true, ...) keeps distinct name/code pairs. For example, rows (A,1), (A,1),
            // (B,2) become two rows.
            string[] oddzialy = new string[2] { "Nazwa oddziału", "ODDZIAL" };

            System.Data.DataTable dtZestaw1 = dtZestaw.DefaultView.ToTable(true, oddzialy);
            System.Data.DataTable dtDokum1 = dtDokument.DefaultView.ToTable(true, oddzialy);

            // Both lists together drive the per-branch loop, so a branch found only in the set
            // errors or only in the document errors still gets its sheet.
            System.Data.DataTable ilosc = dtDokum1.Copy();
            foreach (DataRow r in dtZestaw1.Rows)
                ilosc.Rows.Add(r.ItemArray);
            // Running distinct again collapses branches that appear in both lists, so each branch
            // is visited once.
            ilosc = ilosc.DefaultView.ToTable(true, oddzialy);

            ilosc.DefaultView.Sort = " ODDZIAL ASC";


            // These must run after the branch lists are built, because they remove ODDZIAL. "Nazwa
            // oddziału" survives and is used in the per-branch Select filter.
            OrganizujKolumnyDokumentu(dtDokument);
            OrganizujKolumnyZestawu(dtZestaw);

            try
            {
                // The comparison is exact and case-sensitive. Any other extension, including
                // ".XLSX", takes the XML path.
                if (Rozszezenie == ".xlsx")
                {
                    // FileMode.Create overwrites any existing file with the same name.
                    FileStream stream = new FileStream(Path.Combine(Katalog, NazwaPliku), FileMode.Create, FileAccess.ReadWrite);
                    using (ExcelPackage pck = new ExcelPackage(stream))
                    {

                        pck.Compression = CompressionLevel.None;
                        pck.Workbook.Properties.Author = "PŁATNIK";
                        pck.Workbook.Properties.Title = "Raport weryfikacji dla oddziałów dla zestawu: " + sNazwa;

                        // The combined sheets are called with no ID, so their Excel tables are
                        // named "Zestaw" and "Dokumenty". The per-branch calls append the branch
                        // code so table names stay distinct within the workbook.
                        SkoroszytZestawJednaTabela(dtZestaw, sNazwa, pck, "Zbiorcza");
                        SkoroszytDokumentJednaTabela(dtDokument, sNazwa, pck, "Zbiorcza");

                        foreach (DataRow nazwa in ilosc.Rows)
                        {
                            // Quotes are doubled for the DataTable.Select expression syntax. For
                            // example, O'Neil becomes 'O''Neil'.
                            DataRow[] drZestaw = dtZestaw.Select("[Nazwa oddziału] = '" + nazwa[0].ToString().Replace("'", "''") + "' ");
                            // Clone copies only the schema. ImportRow then copies the matching
                            // rows into the new table.
                            System.Data.DataTable dtnZestaw = dtZestaw.Clone();
                            foreach (DataRow row in drZestaw)
                                dtnZestaw.ImportRow(row);

                            // A sheet is added only when the branch has rows in this table. A
                            // branch found only among document errors therefore gets a document
                            // sheet but no set sheet.
                            if (dtnZestaw.Rows.Count > 0)
                                SkoroszytZestawJednaTabela(dtnZestaw, sNazwa, pck, nazwa[0].ToString(), nazwa[1].ToString());
                            dtnZestaw.Dispose();



                            DataRow[] drDokument = dtDokument.Select("[Nazwa oddziału] = '" + nazwa[0].ToString().Replace("'", "''") + "' ");
                            System.Data.DataTable dtnDokument = dtDokument.Clone();
                            foreach (DataRow row in drDokument)
                                dtnDokument.ImportRow(row);

                            if (dtnDokument.Rows.Count > 0)
                                SkoroszytDokumentJednaTabela(dtnDokument, sNazwa, pck, nazwa[0].ToString(), nazwa[1].ToString());
                            dtnDokument.Dispose();                           
                        }
                        // The inter-form sheet is added after all branch sheets, so it is the last
                        // tab. It queries the database again by ID.
                        SkoroszytZestawMiedzyFormularzowe(sNazwa, pck, ID);
                        dtZestaw1.Clear();
                        dtDokum1.Clear();
                        ilosc.Clear();
                        dtZestaw1.Dispose();
                        dtDokum1.Dispose();
                        ilosc.Dispose();
                        GC.Collect();

                        // Save writes the package into the stream opened above. The stream itself
                        // is closed after the using block.
                        pck.Save();
                    }
                    stream.Close();
                }
                else
                {
                    //Zapis do pliku XML
                    DataSet dsTmp = new DataSet("RAPORT");
                    // Both tables must not belong to any other DataSet at this point. IgnoreSchema
                    // writes only data: a RAPORT root with ZESTAW and DOKUMENT row elements.
                    dsTmp.Tables.Add(dtZestaw);
                    dsTmp.Tables.Add(dtDokument);
                    dsTmp.WriteXml(Path.Combine(Katalog, NazwaPliku), XmlWriteMode.IgnoreSchema);
                }
                // Opening the file runs inside the try block. A failure to launch the associated
                // program also leads to the XML fallback below.
                Process.Start(Path.Combine(Katalog, NazwaPliku));

            }
            catch (Exception EX)
            {
                System.IO.FileInfo fi = new FileInfo(Path.Combine(Katalog, NazwaPliku + ".XML"));
                // In the XML path, dtZestaw may already belong to the first DataSet. Clearing that
                // DataSet's tables detaches both tables so they can be added to the new one.
                if (dtZestaw.DataSet != null) dtZestaw.DataSet.Tables.Clear();
                DataSet dsTmp = new DataSet("RAPORT");
                dsTmp.Tables.Add(dtZestaw);
                dsTmp.Tables.Add(dtDokument);
                // The fallback name appends ".XML". For example, "raport.xlsx" becomes
                // "raport.xlsx.XML".
                dsTmp.WriteXml(Path.Combine(Katalog, NazwaPliku + ".XML"), XmlWriteMode.IgnoreSchema);
            }
        }





        /// <summary>
        /// Loads every BLAD_MIEDZY row for the set, ordered by KLASA and then NUMER, and runs one
        /// occurrence query per error. Each error is laid out as a two-row header block followed by
        /// a styled table of its occurrences, all on one sheet.
        /// </summary>
        private void SkoroszytZestawMiedzyFormularzowe(string NazwaZestawu, ExcelPackage pck, int ID)
        {
            DataSet dsBledyZestawu = new DataSet("BLEDY_ZESTAWU");

            string SelBladyZestawu = "SELECT * FROM BLAD_MIEDZY WHERE  ID_ZESTAW = " + ID + " Order BY KLASA,NUMER";
            System.Data.DataTable dtBladyZestawu = PrzygotujDT(SelBladyZestawu);

            foreach (DataRow row in dtBladyZestawu.Rows)
            {
                // int.Parse throws FormatException when NUMER is not an integer string.
                int iNUMER = int.Parse(row["NUMER"].ToString());
                string SELECT = SQL_Miejsca_wystapien_Bledu(iNUMER, row["ID"].ToString());

                System.Data.DataTable dt = new System.Data.DataTable();
                dt  = PrzygotujDT(SELECT);
                // The error's ID is embedded in the table name so the matching BLAD_MIEDZY row can
                // be found later. For example, "TAB_42" splits back into "42".
                dt.TableName = "TAB_" + row["ID"].ToString();
                dsBledyZestawu.Tables.Add(dt);
            }

            int j = 0;
            ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add("Błędy weryfikacji międzyformularzowej ");
            Raporter.AddDataRaportBłędyZeatawu(worksheet);
            worksheet.Cells["A2"].Value ="Nazwa zestawu: "+ NazwaZestawu;
            worksheet.Cells["A2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
            worksheet.Cells["A2"].Style.Font.SetFromFont(new System.Drawing.Font("ARIAL", 10, FontStyle.Regular));
            // i is the next free sheet row. It starts at 5, below the heading rows 1–4.
            int i = 5;


            foreach (System.Data.DataTable table in dsBledyZestawu.Tables)
            {
                // Errors with no occurrence rows get no block on the sheet at all.
                if (table.Rows.Count > 0)
                {

                    if (table.Columns.IndexOf("ID Dokumentu") > 0)
                        table.Columns.Remove("ID Dokumentu");

                    if (table.Columns.IndexOf("ID Bloku") > 0)
                        table.Columns.Remove("ID Bloku");

                    string[] Tabl = table.TableName.Split('_');

                    // The single matching error row is copied into an empty clone of the table.
                    // Columns not shown are then dropped, and Remove throws if BLAD_MIEDZY lacks
                    // any of them.
                    System.Data.DataTable dtBłąd = dtBladyZestawu.Clone();
                    DataRow[] drDokument = dtBladyZestawu.Select("ID = " + Tabl[1]);
                    dtBłąd.ImportRow(drDokument[0]);
                    dtBłąd.Columns.Remove("ID_PLATNIK");
                    dtBłąd.Columns.Remove("ID_ZESTAW");
                    dtBłąd.Columns.Remove("INSERT_TMP");
                    dtBłąd.Columns.Remove("TYP");
                    dtBłąd.Columns.Remove("ID");
                    dtBłąd.Columns.Add("Typ");
                    dtBłąd.Columns.Add("Opis");

                    // Looks up the description in dictionary slU_WER_BLEDY_TABLICA_WZORCOWA where
                    // KODBLEDU equals NUMER. When no node is returned, "Brak opisu" is kept.
                    List<cWarunek> lista = new List<cWarunek>();
                    cWarunek warunek = new cWarunek("", eOperator.równa_się, "");
                    warunek.m_sNazwaPola = "KODBLEDU";
                    warunek.m_eOperator = eOperator.równa_się;
                    warunek.m_oWartosc = dtBłąd.Rows[0]["NUMER"];
                    lista.Add(warunek);

                    XmlNode node = SlownikiXml.DajWierszW("slU_WER_BLEDY_TABLICA_WZORCOWA", lista);
                    string sOpis = "Brak opisu";
                    if (node != null)
                    {
                        sOpis = node.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_BLEDY_TABLICA_WZORCOWA", "OPIS")].Value.ToString();
                        string sKomunikat = node.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_BLEDY_TABLICA_WZORCOWA", "KOMUNIKAT")].Value.ToString();
                    }

                    // KLASA is translated through slU_StatusBledu. When no dictionary row matches,
                    // the raw KLASA value is shown.
                    List<cWarunek> l = new List<cWarunek>();
                    cWarunek c = new cWarunek("", eOperator.równa_się, "");
                    c.m_sNazwaPola = "NUMER";
                    c.m_eOperator = eOperator.równa_się;
                    c.m_oWartosc = dtBłąd.Rows[0]["KLASA"];
                    l.Add(c);

                    XmlNode node1 = SlownikiXml.DajWierszW("slU_StatusBledu", l);
                    string sOpis1 = dtBłąd.Rows[0]["KLASA"].ToString();
                    if (node1 != null)
                    {
                        sOpis1 = node1.Attributes[SlownikiXml.DajNazweKolumny("slU_STATUSBLEDU", "NAZWA")].Value.ToString();
                    }


                    dtBłąd.Rows[0]["Typ"] = sOpis1;
                    dtBłąd.Rows[0]["Opis"] = sOpis;

                    // The header goes on row i and the values on row i+1. From column D, the value
                    // row is merged to six columns past the table's last column and given height
                    // 50, so a long description can wrap.
                    worksheet.Cells[i, 1].LoadFromDataTable(dtBłąd, true);
                    worksheet.Cells[i + 1, 4, (i + 1), dtBłąd.Columns.Count].Style.Font.Bold = true;
                    worksheet.Cells[i + 1, 4, (i + 1), dtBłąd.Columns.Count + 6].Style.WrapText = true;
                    worksheet.Cells[i + 1, 4, (i + 1), dtBłąd.Columns.Count + 6].Merge = true;
                    worksheet.Row(i + 1).Height = 50;


                    // Moves past the header row, the value row and one blank row. An error block
                    // at row 5 puts its occurrence table at row 8.
                    i = i + 3;

                    PrzygotujWartosciMiedzyFormularzowa(table);
                    worksheet.Cells[i, 1].LoadFromDataTable(table, true);


                    // The range covers the header row plus every data row. For example, i=8 with 3
                    // rows gives rows 8 to 11.
                    ExcelRange range = worksheet.Cells[i, 1, i + table.Rows.Count, table.Columns.Count];
                    ExcelTable tab = worksheet.Tables.Add(range, "Dokumenty_" + table.TableName);
                    // Styles alternate by the table's position in the DataSet. Skipped empty
                    // tables still count toward that position.
                    if (dsBledyZestawu.Tables.IndexOf(table) % 2 == 0)
                        tab.TableStyle = TableStyles.Medium4;
                    else
                        tab.TableStyle = TableStyles.Medium5;

                    worksheet.Cells[i, 1, i + table.Rows.Count, table.Columns.Count].AutoFitColumns();

                    foreach (DataColumn column in table.Columns)
                    {
                        // System.Type.GetType("System.DateTime") is typeof(DateTime). Matching
                        // columns get the current culture's short date pattern.
                        if (column.DataType == System.Type.GetType("System.DateTime"))
                        {
                            j = column.Ordinal + 1;
                            worksheet.Cells[i + 1, j, i + table.Rows.Count + 1, j].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                        }
                    }

                    // Leaves one blank row. A table at rows 8–11 puts the next error header at row
                    // 13.
                    i = i + table.Rows.Count + 2;
                }
            }
        }

        /// <summary>
        /// Writes the document errors to a sheet named "Dokumenty " plus the branch name. The Excel
        /// table inside is named "Dokumenty" plus ID, and ID must differ between calls.
        /// </summary>
        private void SkoroszytDokumentJednaTabela(System.Data.DataTable dtDokument, string NazwaZestawu, ExcelPackage pck, string NazwaOddzialu = "", string ID = "")
        {
            //Dokumenty
            ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add("Dokumenty " + NazwaOddzialu);
            Raporter.AddDataRaportBłędyDokumentow(worksheet);
            worksheet.Cells["A2"].Value = "Błędy weryfikacji zestawu - błędy dokumentów.";
            worksheet.Cells["A2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            worksheet.Cells["A3"].Value = "Nazwa zestawu: " + NazwaZestawu;
            worksheet.Cells["A3"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            worksheet.Cells["A4"].Value = "Nazwa oddziału: " + NazwaOddzialu;
            worksheet.Cells["A4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            //Zapis do pliku XLSX
            int i = 6;
            // The table header goes on row 6 and data starts on row 7, below the four styled
            // heading rows.
            worksheet.Cells[i, 1].LoadFromDataTable(dtDokument, true);
            ExcelRange range = worksheet.Cells[i, 1, (i + dtDokument.Rows.Count), dtDokument.Columns.Count];
            ExcelTable tab = worksheet.Tables.Add(range, "Dokumenty" + ID);
            tab.TableStyle = TableStyles.Medium2;
            worksheet.Cells[i, 1, (i + dtDokument.Rows.Count), dtDokument.Columns.Count].AutoFitColumns();

            foreach (DataColumn column in dtDokument.Columns)
            {
                if (column.DataType == System.Type.GetType("System.DateTime"))
                {
                    int j = column.Ordinal + 1;

                    worksheet.Cells[i + 1, j, (i + dtDokument.Rows.Count) + 1, j].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                }
            }

            // Column P is ordinal 15, which OrganizujKolumnyDokumentu reserves for DANE. Its width
            // is fitted but clamped between 30 and 50.
            worksheet.Cells["P7:P" + (7 + dtDokument.Rows.Count).ToString()].Style.WrapText = false;
            worksheet.Cells["P7:P" + (7 + dtDokument.Rows.Count).ToString()].AutoFitColumns(30, 50);
            worksheet.Cells["P7:P" + (7 + dtDokument.Rows.Count).ToString()].Style.ShrinkToFit = false;
            worksheet.Cells["P7:P" + (7 + dtDokument.Rows.Count).ToString()].Style.Locked = true;
        }


        /// <summary>
        /// Writes the set errors to a sheet named "Zestaw " plus the branch name, as an Excel table
        /// named "Zestaw" plus ID.
        /// </summary>
        private void SkoroszytZestawJednaTabela(System.Data.DataTable dtZestaw, string NazwaZestawu, ExcelPackage pck, string NazwaOddzialu = "", string ID = "")
        {
            ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add("Zestaw " + NazwaOddzialu);
            Raporter.AddDataRaportBłędyZeatawu(worksheet);
            worksheet.Cells["A2"].Value = "Błędy weryfikacji zestawu - błędy miedzyformularzowe. ";
            worksheet.Cells["A2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            worksheet.Cells["A3"].Value = "Nazwa zestawu: " + NazwaZestawu;
            worksheet.Cells["A3"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

            worksheet.Cells["A4"].Value = "Nazwa oddziału " + NazwaOddzialu; 
            worksheet.Cells["A4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;


            //Zapis do pliku XLSX
            worksheet.Cells["A6"].LoadFromDataTable(dtZestaw, true);
            // The range is fixed at columns A to W (23 columns), so the layout set by
            // OrganizujKolumnyZestawu and the query must yield exactly that width. For example, 10
            // rows give A6:W16.
            string sRZakres = "A6:W" + (6 + dtZestaw.Rows.Count).ToString();

            ExcelRange range = worksheet.Cells[sRZakres];
                    
            ExcelTable tab = worksheet.Tables.Add(range, "Zestaw" + ID);
            tab.TableStyle = TableStyles.Medium4;
            worksheet.Cells[sRZakres].AutoFitColumns();
            // V is column 22 and gets a short date format. O is column 15, holding OPIS, and its
            // width is clamped between 30 and 50.
            worksheet.Cells["V7:V" + (7 + dtZestaw.Rows.Count).ToString()].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;

            worksheet.Cells["O7:O" + (7 + dtZestaw.Rows.Count).ToString()].AutoFitColumns(30, 50);
        }

        private Raporter.enTypBazy GetTypBazy()
        {
            // The msAccess flag chooses MSACCESS; otherwise the database is treated as SQL Server.
            if (msAccess)
                return Raporter.enTypBazy.MSACCESS;
            return Raporter.enTypBazy.BAZA_SQLSERVER;
        }

        /// <summary>
        /// DataTable z ZapytaniaSql
        /// </summary>
        /// <param name="NadrzedneSkrosne"></param>
        /// <returns>DataTable</returns>
        private System.Data.DataTable PrzygotujDT(string NadrzedneSkrosne)
        {
            // Runs the given SQL on the shared m_Connection. The command runs through
            // ExecuteReader, which needs that connection to be open.
            System.Data.Common.DbCommand selCmd = UtworzCommand(m_Connection, false);
            selCmd.CommandText = NadrzedneSkrosne;
            System.Data.DataTable dt = new System.Data.DataTable();

            using (IDataReader source = selCmd.ExecuteReader())
            {
                // A statement with no result set (FieldCount 0) returns an empty table with no
                // columns.
                if (source.FieldCount > 0)
                {
                    for (int num = 0; num < source.FieldCount; ++num)
                    {
                        // Columns take the reader's field types, so DateTime values stay typed for
                        // the sheet writers.
                        DataColumn column1 = new DataColumn(source.GetName(num), source.GetFieldType(num));
                        dt.Columns.Add(column1);
                    }
                       
                    object[] values = new object[source.FieldCount];

                    while (source.Read())
                    {
                        source.GetValues(values);
                        // The table has no primary key, so each LoadDataRow call adds a new row,
                        // marked unchanged because acceptChanges is true.
                        dt.LoadDataRow(values, true);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Styles the set-report heading: a white-on-green title in row 1 and white bordered rows
        /// 2–4. Rows 1–4 are each merged across A to H, and callers then fill A2 to A4.
        /// </summary>
        public static void AddDataRaportBłędyZeatawu(ExcelWorksheet worksheet)
        {
            worksheet.Cells["A1"].Value = "Raport weryfikacji zestawu";

            using (ExcelRange Rng = worksheet.Cells["A1:H1"])
            {
                Rng.Style.Font.SetFromFont(new System.Drawing.Font("Arial", 22, FontStyle.Italic));
                Rng.Style.Font.Color.SetColor(Color.White);
                Rng.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                Rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                Rng.Style.Fill.BackgroundColor.SetColor(Color.DarkSeaGreen);
                Rng.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);

                worksheet.Cells["A2"].Value = "";
            }

            using (ExcelRange Rng = worksheet.Cells["A2:H4"])
            {
                Rng.Style.Font.SetFromFont(new System.Drawing.Font("Arial", 12, FontStyle.Regular));
                Rng.Style.Font.Color.SetColor(Color.Black);
                Rng.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                Rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                Rng.Style.Fill.BackgroundColor.SetColor(Color.White);
                Rng.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
            }


            // Because of these merges, values the callers write later to A2, A3 and A4 span the
            // whole A to H width.
            worksheet.Cells["A1:H1"].Merge = true;
            worksheet.Cells["A2:H2"].Merge = true;
            worksheet.Cells["A3:H3"].Merge = true;
            worksheet.Cells["A4:H4"].Merge = true;
        }

        /// <summary>
        /// Same heading layout as the set version, but with a LightSteelBlue title fill and
        /// CenterContinuous alignment. Callers replace that alignment with left alignment for A2 to
        /// A4.
        /// </summary>
        public static void AddDataRaportBłędyDokumentow(ExcelWorksheet worksheet)
        {
            worksheet.Cells["A1"].Value = "Raport weryfikacji dokumentów";

            using (ExcelRange Rng = worksheet.Cells["A1:H1"])
            {
                Rng.Style.Font.SetFromFont(new System.Drawing.Font("Arial", 22, FontStyle.Italic));
                Rng.Style.Font.Color.SetColor(Color.White);
                Rng.Style.HorizontalAlignment = ExcelHorizontalAlignment.CenterContinuous;
                Rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                Rng.Style.Fill.BackgroundColor.SetColor(Color.LightSteelBlue);
                Rng.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);

                worksheet.Cells["A2"].Value = "";
            }

            using (ExcelRange Rng = worksheet.Cells["A2:H4"])
            {
                Rng.Style.Font.SetFromFont(new System.Drawing.Font("Arial", 12, FontStyle.Regular));
                Rng.Style.Font.Color.SetColor(Color.Black);
                Rng.Style.HorizontalAlignment = ExcelHorizontalAlignment.CenterContinuous;
                Rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                Rng.Style.Fill.BackgroundColor.SetColor(Color.White);
                Rng.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
            }


            worksheet.Cells["A1:H1"].Merge = true;
            worksheet.Cells["A2:H2"].Merge = true;
            worksheet.Cells["A3:H3"].Merge = true;
            worksheet.Cells["A4:H4"].Merge = true;
        }
    }
}
