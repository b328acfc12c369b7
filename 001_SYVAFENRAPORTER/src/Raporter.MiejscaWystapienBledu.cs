/*
 * Builds SELECT text, without running it, that lists the miejsce rows whose id_blad equals the
 * given ID, joined to the document, block or identity tables those rows point at. Numer picks one
 * case group, and each group joins fixed SELECT fragments with UNION ALL, one branch per table.
 * Each branch is usually filtered by m.typ equal to an enTypDokumentuA1 member cast to int. ID is
 * normalised once through long parsing and then spliced into every WHERE clause. Some groups call
 * GetTypBazy() to choose between CASE WHEN and iif() spellings of the same column logic. Numbers
 * without a case get a plain listing from dokument.
 */
namespace SYVAFEN.RAPORTER
{
    public partial class Raporter : IRaporter
    {
        /// <summary>
        /// Numer only decides which tables and columns appear in the text; it is never written into
        /// the SQL itself. ID is the only caller value spliced into the query, and it is spliced
        /// into every branch of every case. The fixed enum numbers and GetTypBazy() supply the rest
        /// of the variable parts.
        /// </summary>
        public string SQL_Miejsca_wystapien_Bledu(int Numer, string ID)
        {
            // Starts empty so that each case can append to it. Each fragment begins with white
            // space, so fragments joined with += form valid SQL without extra separators.
            string Polecenie = "";
            // long.Parse with the invariant culture accepts surrounding white space and a leading
            // sign, and ToString then writes the plain digits: " 0042" becomes "42" and "-7" stays
            // "-7". Input such as "4.2", "12a" or a value beyond the long range throws
            // FormatException or OverflowException, and null throws ArgumentNullException. In all
            // those cases no SQL text is returned.
            ID = long.Parse(ID, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // C# rejects a value that appears in two case labels, so each number maps to exactly
            // one query shape. Numbers without a label fall to default. When adding a number, put
            // it in the group whose tables and columns it needs.
            switch (Numer)
            {
                // These five numbers share one document-level query over the ZFA table zuszfa and
                // the ZPA table zuszpa. For Numer 65000301, the result combines the places of both
                // types found for ID, each row with its form's fill date.
                case 65000101:
                case 65000102:
                case 65000301:
                case 65000302:
                case 65000701:
                    // Each branch reports the place's type, document id and block id, then fields
                    // from the joined table. The quoted aliases hold spaces and Polish letters
                    // that a bare alias could not carry.
                    Polecenie += " \t\t\tSELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zfa.XI_3_datawypel AS 'Data wypełnienia'  ";
                    Polecenie += " FROM miejsce m, zuszfa zfa ";
                    // ID is pasted into the text unquoted, after it has been rewritten above as a
                    // whole number that the database can compare with id_blad directly.
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    // zfa is matched through m.id_dokument only, so a place row appears here only
                    // when its document exists in zuszfa. m.id_blok is shown but never used to
                    // filter in these branches.
                    Polecenie += " \t\tzfa.id_dokument = m.id_dokument AND ";
                    // The cast to int writes the member's numeric value into the SQL. Appending
                    // the enum without it would write the member's name, which is not a number for
                    // m.typ to be compared with.
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZFA + " ";
                    // In a UNION ALL every SELECT must return the same number of columns, in the
                    // same order, with compatible types. The result takes its column names from
                    // the first SELECT only, and all rows are kept without duplicate removal. A
                    // column added to one branch has to be added to every partner branch.
                    Polecenie += " UNION ALL ";
                    // The ZPA table keeps its fill date in IX_3_datawypel rather than
                    // XI_3_datawypel, so this branch names its own field in the same position.
                    Polecenie += " \t\t\tSELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zpa.IX_3_datawypel AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, zuszpa zpa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzpa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZPA + " ";
                    break;

                // The same ZFA and ZPA branches as the group above, plus a third branch on zuszba.
                // One ID can therefore yield rows of all three types here.
                case 65000201:
                case 65000202:
                    Polecenie += " \t\t\tSELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zfa.XI_3_datawypel AS 'Data wypełnienia'  ";
                    Polecenie += " FROM miejsce m, zuszfa zfa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzfa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ =  " + (int)enTypDokumentuA1.ZFA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " \t\t\tSELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zpa.IX_3_datawypel AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, zuszpa zpa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzpa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZPA + " ";
                    Polecenie += " UNION ALL ";
                    // zuszba's fill date comes from IX_1_datawypel, and its rows are limited to
                    // places of type ZBA.
                    Polecenie += " \t\t\tSELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zba.IX_1_datawypel AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, zuszba zba ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzba.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZBA + " ";
                    break;

                // These branches go down to block level. u is the block table: u.id_dok_nad must
                // equal the place's document, and u.id_dokument must equal the place's block. The
                // report header (rsa, then rga) is reached through u.id_dok_nad. A place whose
                // block is absent from the block table yields no row.
                case 65000401:
                case 65000402:
                    Polecenie += " SELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rsa.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rsa.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora' ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    // Three code parts are joined with + into one 'Kod tytułu ubezpieczenia'
                    // value. With character columns this is string concatenation, and under SQL
                    // Server's default settings a NULL in any part makes the whole value NULL.
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    Polecenie += " , u.III_B_2_kodswprzer AS 'Kod świadczenia przerwy' ";
                    Polecenie += " , u.III_B_3_okrod_rsa AS 'Okres od', u.III_B_4_okrdo_rsa  ";
                    Polecenie += " AS 'Okres do' ";
                    // The comma-separated FROM is an inner join whose conditions all sit in WHERE.
                    // Dropping any of them would pair each place with every row of the other
                    // tables.
                    Polecenie += " FROM miejsce m, zusrsa rsa, ubezp_zusrsa u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    // m.id_blok is compared with the block row's own id_dokument. This picks the
                    // block row whose id equals the block the place refers to.
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RSA + " AND ";
                    // The header join uses u.id_dok_nad, which the earlier condition already tied
                    // to m.id_dokument, so rsa is the same document the place names.
                    Polecenie += " \t\trsa.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    // Here 'Dokument' is quoted while the first SELECT leaves it bare. Only the
                    // first SELECT's names reach the result, so the difference has no effect on
                    // the headers.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rga.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rga.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    Polecenie += " , u.III_B_2_kodswprzer AS 'Kod świadczenia przerwy' ";
                    Polecenie += " , u.III_B_3_okrod_rsa AS 'Okres od', u.III_B_4_okrdo_rsa  ";
                    Polecenie += " AS 'Okres do' ";
                    // The RGA branch mirrors the RSA one column for column, taking header fields
                    // from zusrga and block fields from ubezp_zusrga. The block columns are read
                    // with the same _rsa-suffixed names in this table too.
                    Polecenie += " FROM miejsce m, zusrga rga, ubezp_zusrga u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RGA + " AND ";
                    Polecenie += " \t\trga.id_dokument = u.id_dok_nad ";
                    break;

                // These two numbers use the same block-level join as the group above, but over
                // five report types (RSA, RGA, RCA, RNA, RZA). They return ten columns instead of
                // thirteen: the list ends at the combined title code and leaves out the break code
                // and the from/to period columns.
                case 67000501:
                case 67000602:
                    Polecenie += " SELECT m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rsa.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rsa.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora' ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    Polecenie += " FROM miejsce m, zusrsa rsa, ubezp_zusrsa u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RSA + " AND ";
                    Polecenie += " \t\trsa.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rga.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rga.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    Polecenie += " FROM miejsce m, zusrga rga, ubezp_zusrga u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RGA + " AND ";
                    Polecenie += " \t\trga.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    // RCA branch: header fields from zusrca and block fields from ubezp_zusrca,
                    // with the same ten columns in the same order.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rca.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    // The blank fragment only adds a space before FROM. It changes nothing,
                    // because the next fragment starts with a space anyway.
                    Polecenie += " ";
                    Polecenie += " FROM miejsce m, zusrca rca, ubezp_zusrca u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " AND ";
                    Polecenie += " \t\trca.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    // RNA branch, built the same way on zusrna and ubezp_zusrna.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rna.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'  ";
                    Polecenie += "  ";
                    Polecenie += " FROM miejsce m, zusrna rna, ubezp_zusrna u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " AND ";
                    // Extra tabs inside a fragment are only white space to SQL and change nothing
                    // in the query.
                    Polecenie += " \t\t\trna.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    // RZA branch, the last of the five, on zusrza and ubezp_zusrza. It is followed
                    // directly by break, so no trailing UNION ALL is left open.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rza.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rza.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'   ";
                    Polecenie += " ";
                    Polecenie += " FROM miejsce m, zusrza rza, ubezp_zusrza u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RZA + " AND ";
                    Polecenie += " \t\t\trza.id_dokument = u.id_dok_nad ";
                    break;

                // Document-level branches for ZFA, ZPA and ZAA. The first two match the first
                // group, and the third reads zuszaa's IX_1_datawypel as its fill date.
                case 65000501:
                case 65000502:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zfa.XI_3_datawypel AS 'Data wypełnienia'  ";
                    Polecenie += " FROM miejsce m, zuszfa zfa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzfa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZFA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " \t\t\tSELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zpa.IX_3_datawypel AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, zuszpa zpa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzpa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZPA + " ";
                    Polecenie += " UNION ALL ";
                    // zuszaa is joined by id_dokument and limited to ZAA places, like the other
                    // two branches of this case.
                    Polecenie += " \t\t\tSELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zaa.IX_1_datawypel AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, zuszaa zaa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tzaa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZAA + " ";
                    break;

                // Five numbers share a header-only listing. Each report table (rsa, rga, rza, rna,
                // rca) and then zusdra is joined by m.id_dokument alone, with no block table, and
                // returns its report number and period.
                case 65000601:
                case 65000602:
                case 65003901:
                case 65003902:
                case 65005401:
                    // rsa's I_1_1idraps and I_1_2okrrozl supply number and period. The report
                    // tables after it use the same field names under their own aliases.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rsa.I_1_1idraps AS 'Numer raportu',rsa.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrsa rsa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trsa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RSA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rga.I_1_1idraps AS 'Numer raportu',rga.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrga rga ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trga.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RGA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rza.I_1_1idraps AS 'Numer raportu',rza.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrza rza ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trza.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RZA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu',rna.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrna rna ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trna.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu',rca.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrca rca ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trca.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " ";
                    Polecenie += " UNION ALL ";
                    // The DRA table keeps the matching fields as I_2_1IDDEKLS and
                    // I_2_2OKRESDEKLAR. They sit in the number and period positions so the column
                    // list still lines up with the first SELECT.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', dra.I_2_1IDDEKLS AS 'Numer raportu',dra.I_2_2OKRESDEKLAR AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusdra dra ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdra.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.DRA + " ";
                    break;

                // Six numbers get block-level rows with person fields, but only for RCA, RNA and
                // RZA. RSA and RGA places for the same ID are not listed by these numbers.
                case 65000801:
                case 65000802:
                case 65000803:
                case 65000804:
                case 65001001:
                case 65001002:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rca.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
                    Polecenie += " ";
                    // The join chain is the same as in the other block-level cases: block under
                    // the place's document, block id equal to the place's block, header found
                    // through id_dok_nad.
                    Polecenie += " FROM miejsce m, zusrca rca, ubezp_zusrca u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " AND ";
                    Polecenie += " \t\trca.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rna.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'  ";
                    Polecenie += "  ";
                    Polecenie += " FROM miejsce m, zusrna rna, ubezp_zusrna u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " AND ";
                    Polecenie += " \t\t\trna.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rza.I_1_1idraps AS 'Numer raportu', ";
                    Polecenie += " rza.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
                    Polecenie += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
                    Polecenie += " , u.III_A_4_identyfik AS 'Identyfikator', ";
                    Polecenie += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'   ";
                    Polecenie += " ";
                    Polecenie += " FROM miejsce m, zusrza rza, ubezp_zusrza u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RZA + " AND ";
                    Polecenie += " \t\t\trza.id_dokument = u.id_dok_nad ";
                    break;

                // Seven numbers share a header-level list like the 65000601 group, but DRA comes
                // first, so the column names are taken from the DRA SELECT's aliases. The five
                // report tables follow.
                case 65000901:
                case 65000902:
                case 65002703:
                case 65002801:
                case 65003701:
                case 65003702:
                case 65003703:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', dra.I_2_1iddekls AS 'Numer raportu',dra.I_2_2okresdeklar AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusdra dra ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdra.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.DRA + " ";
                    // The tabs before UNION ALL are only white space. What matters is that the
                    // previous fragment ended with a space after the type number.
                    Polecenie += " \t\tUNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rsa.I_1_1idraps AS 'Numer raportu',rsa.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrsa rsa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trsa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RSA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rga.I_1_1idraps AS 'Numer raportu',rga.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrga rga ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trga.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RGA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rza.I_1_1idraps AS 'Numer raportu',rza.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrza rza ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trza.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RZA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu',rna.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrna rna ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trna.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu',rca.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrca rca ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trca.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " ";
                    break;

                // Three numbers read the generic dokument table, using its IDRAPS and OKRROZL as
                // number and period. There is no m.typ condition, so every place row for ID whose
                // document id exists in dokument is listed, whatever its type.
                case 65001101:
                case 65001102:
                case 65001103:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', d.IDRAPS AS 'Numer raportu / deklaracji', d.OKRROZL  AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, dokument d ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\td.id_dokument = m.id_dokument\t\t\t ";
                    break;

                // For ZCZA and ZCNA the query pairs the document's own person fields (III_ columns
                // from the header table) with the fields of the block the place names (IV_A_
                // columns from czr_zuszcza or czr_zuszcna). The block fields carry the 'CZ' prefix
                // in their headers to keep the two sets apart.
                case 65002001:
                case 65002002:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zcza.III_5_nazwisko AS 'Nazwisko',  ";
                    Polecenie += " zcza.III_6_imiepierw AS 'Imię', zcza.III_1_pesel AS 'PESEL',  ";
                    Polecenie += " zcza.III_2_nip AS 'NIP',zcza.III_3_RODZDOK AS 'Rodzaj Dokumentu', zcza.III_4_serianrdok AS 'Seria i numer dokumentu' ";
                    Polecenie += " ,  ";
                    Polecenie += " u.IV_A_7_nazwisko AS 'CZ Nazwisko', u.IV_A_8_imiepierw AS 'CZ Imię',  ";
                    Polecenie += " u.IV_A_3_pesel AS 'CZ PESEL', u.IV_A_4_nip AS 'CZ NIP', ";
                    Polecenie += " u.IV_A_5_rodzdok AS 'CZ Rodzaj dokumentu', u.IV_A_6_serianrdok AS 'CZ Seria i numer dokumentu' ";
                    Polecenie += " , u.IV_A_9_dataurodz AS 'CZ Data urodzenia' ";
                    // The block table u is joined exactly as in the report cases: u.id_dok_nad to
                    // the place's document, u.id_dokument to the place's block. The header zcza is
                    // then reached through u.id_dok_nad.
                    Polecenie += " FROM miejsce m, zuszcza zcza, czr_zuszcza u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZCZA + " AND ";
                    Polecenie += " \t\t\tzcza.id_dokument = u.id_dok_nad ";
                    Polecenie += " UNION ALL ";
                    // The ZCNA branch repeats the sixteen columns in the same order so the union
                    // stays aligned.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', zcna.III_5_nazwisko AS 'Nazwisko',  ";
                    Polecenie += " zcna.III_6_imiepierw AS 'Imię', zcna.III_1_pesel AS 'PESEL',  ";
                    Polecenie += " zcna.III_2_nip AS 'NIP',zcna.III_3_RODZDOK AS 'Rodzaj Dokumentu', zcna.III_4_serianrdok AS 'Seria i numer dokumentu' ";
                    Polecenie += " ,  ";
                    Polecenie += " u.IV_A_7_nazwisko AS 'CZ Nazwisko', u.IV_A_8_imiepierw AS 'CZ Imię',  ";
                    Polecenie += " u.IV_A_3_pesel AS 'CZ PESEL', u.IV_A_4_nip AS 'CZ NIP', ";
                    Polecenie += " u.IV_A_5_rodzdok AS 'CZ Rodzaj dokumentu', u.IV_A_6_serianrdok AS 'CZ Seria i numer dokumentu' ";
                    Polecenie += " , u.IV_A_9_dataurodz AS 'CZ Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zuszcna zcna, czr_zuszcna u ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tu.id_dok_nad = m.id_dokument AND ";
                    Polecenie += " u.id_dokument = m.id_blok AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZCNA + " AND ";
                    Polecenie += " \t\t\tzcna.id_dokument = u.id_dok_nad ";
                    break;

                // Four numbers list only DRA places, with declaration number and period joined by
                // id_dokument. Places of any other type for the same ID are excluded by the m.typ
                // filter.
                case 65002101:
                case 65002102:
                case 65002201:
                case 65002202:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', dra.I_2_1iddekls AS 'Numer deklaracji',dra.I_2_2okresdeklar AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusdra dra ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdra.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.DRA + " ";
                    break;

                // Two numbers list RNA and RCA places at header level, with report number and
                // period.
                case 65002301:
                case 65002302:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu',rna.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrna rna ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trna.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu',rca.I_1_2okrrozl AS 'Okres rozliczeniowy' ";
                    Polecenie += " FROM miejsce m, zusrca rca ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trca.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " ";
                    break;

                // ZIPA places only, showing status, payer fields and fill date from zuszipa.
                // I_2_ZGLZMDAOSFIZY has no alias, so its header is whatever name the database
                // returns for the column. 65000702 sits here, not with 65000701.
                case 65000702:
                case 65002401:
                case 65002402:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',zipa.statuspt AS 'Status dokumentu', ";
                    Polecenie += " zipa.I_1_ZGLZMDAOSPRAWN AS  'Typ płatnika' , zipa.I_2_ZGLZMDAOSFIZY  ,         ";
                    Polecenie += " zipa.II_1_nip AS 'NIP',                            ";
                    Polecenie += " zipa.II_2_regon AS 'REGON',                        ";
                    Polecenie += " zipa.II_6_nazwaskr AS 'Nazwa skrócona',            ";
                    Polecenie += " zipa.II_3_pesel AS 'PESEL',                        ";
                    Polecenie += " zipa.II_7_nazwisko AS 'Nazwisko',                  ";
                    Polecenie += " zipa.II_8_imiepierw AS 'Imię',                     ";
                    Polecenie += " zipa.II_5_serianrdok AS 'Seria i numer dokumentu', ";
                    Polecenie += " zipa.IV_1_datawypel AS 'Data wypełnienia'          ";
                    Polecenie += " FROM miejsce m, zuszipa zipa                    ";
                    // The trailing spaces that pad these fragments are white space only and have
                    // no effect on the query.
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                     ";
                    Polecenie += " \t\tzipa.id_dokument = m.id_dokument  AND        ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.ZIPA + " ";
                    break;

                // ZIUA identity fields and fill date from zusziua. Unlike the neighbouring cases
                // there is no m.typ condition, so any place row for ID whose id_dokument also
                // appears in zusziua is returned.
                case 65002501:
                case 65002502:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ziua.statuspt AS 'Status dokumentu', ";
                    Polecenie += " ziua.III_1_pesel AS 'PESEL',                                 ";
                    Polecenie += " ziua.III_2_nip AS 'NIP',                            ";
                    Polecenie += " ziua.III_4_serianrdok AS 'Seria i numer dokumentu',          ";
                    Polecenie += " ziua.III_5_nazwisko AS 'Nazwisko',                           ";
                    Polecenie += " ziua.III_6_imiepierw AS 'Imię',                              ";
                    Polecenie += " ziua.III_7_dataurodz AS 'Data urodzenia',                    ";
                    Polecenie += " ziua.V_1_datawypel AS 'Data wypełnienia'                     ";
                    Polecenie += " FROM miejsce m, zusziua ziua                              ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += " \t\tziua.id_dokument = m.id_dokument                    ";
                    break;

                // Sixteen numbers share a header-level list of status, number, period and fill
                // date over RNA, RCA, RZA, RSA, RGA and DRA. Each table keeps its fill date under
                // a different field (V_1, VII_1, XIII_1, XI_1, VII_1, XII_8), so each branch names
                // its own.
                case 65001201:
                case 65001202:
                case 65001203:
                case 65002601:
                case 65002602:
                case 65003501:
                case 65003601:
                case 65003602:
                case 65003603:
                case 65003604:
                case 65003605:
                case 65003607:
                case 65003608:
                case 65005501:
                case 65005601:
                case 68000701:
                    // statuspt is shown as 'Status dokumentu'. The other branches read a field of
                    // the same name from their own tables.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',rna.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " rna.I_1_1idraps AS 'Numer raportu / deklaracji',              ";
                    Polecenie += " rna.I_1_2okrrozl AS 'Okres rozliczeniowy',                   ";
                    Polecenie += " rna.V_1_datawypel AS 'Data wypełnienia'                      ";
                    Polecenie += " FROM miejsce m, zusrna rna                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = rna.id_dokument AND                 ";
                    // This fragment ends with the type number and no trailing space. The next
                    // fragment starts with one, which keeps the number and UNION apart, so keep a
                    // separating space on at least one side when editing.
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.RNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',rca.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " rca.I_1_1idraps AS 'Numer raportu / deklaracji',              ";
                    Polecenie += " rca.I_1_2okrrozl AS 'Okres rozliczeniowy',                   ";
                    Polecenie += " rca.VII_1_datawypel AS 'Data wypełnienia'                    ";
                    Polecenie += " FROM miejsce m, zusrca rca                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = rca.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.RCA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',rza.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " rza.I_1_1idraps AS 'Numer raportu / deklaracji',              ";
                    Polecenie += " rza.I_1_2okrrozl AS 'Okres rozliczeniowy',                   ";
                    Polecenie += " rza.XIII_1_datawypel AS 'Data wypełnienia'                   ";
                    Polecenie += " FROM miejsce m, zusrza rza                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = rza.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.RZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',rsa.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " rsa.I_1_1idraps AS 'Numer raportu / deklaracji',              ";
                    Polecenie += " rsa.I_1_2okrrozl AS 'Okres rozliczeniowy',                   ";
                    Polecenie += " rsa.XI_1_datawypel AS 'Data wypełnienia'                     ";
                    Polecenie += " FROM miejsce m, zusrsa rsa                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = rsa.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.RSA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',rga.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " rga.I_1_1idraps AS 'Numer raportu / deklaracji',              ";
                    Polecenie += " rga.I_1_2okrrozl AS 'Okres rozliczeniowy',                   ";
                    Polecenie += " rga.VII_1_datawypel AS 'Data wypełnienia'                    ";
                    Polecenie += " FROM miejsce m, zusrga rga                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = rga.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.RGA;
                    Polecenie += " UNION ALL                                                 ";
                    // DRA again supplies its I_2_ fields for number and period, and
                    // XII_8_datawypel for the fill date.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dra.statuspt AS 'Status dokumentu',                                  ";
                    Polecenie += " dra.I_2_1iddekls AS 'Numer raportu / deklaracji',             ";
                    Polecenie += " dra.I_2_2okresdeklar AS 'Okres rozliczeniowy',               ";
                    Polecenie += " dra.XII_8_datawypel AS 'Data wypełnienia'                    ";
                    Polecenie += " FROM miejsce m, zusdra dra                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = dra.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.DRA;
                    break;

                // Three numbers list IWA places with status, a combined information identifier and
                // the fill date from zusiwa.
                case 65004201:
                case 65004301:
                case 65004302:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iwa.statuspt AS 'Status dokumentu',                                  ";
                    // The two identifier parts are joined with + and no separator into one column.
                    // The ZSWA case further down puts a space between its two parts instead.
                    Polecenie += " iwa.I_1_1IDINFOR  +       ";
                    Polecenie += " iwa.I_1_2OKRINFOR AS 'Identyfikator informacji',               ";
                    Polecenie += " iwa.VI_1_DATAWYPEL AS 'Data wypełnienia'                    ";
                    Polecenie += " FROM miejsce m, zusiwa iwa                                ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND                               ";
                    Polecenie += "     \tm.id_dokument = iwa.id_dokument AND                 ";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.IWA;
                    break;

                // Nine numbers list ten columns (place fields plus PESEL, NIP, document kind and
                // number, surname, first name, birth date) from Ubezp_ident, six form tables and
                // the ZSWA block table. A place of any of these types therefore shows the same
                // column layout.
                case 65002003:
                case 65002901:
                case 65002902:
                case 65003101:
                case 65004601:
                case 65004801:
                case 65005101:
                case 65005201:
                case 69004301:
                    // This first SELECT fixes the headers for the whole union. Every later branch
                    // must deliver its identity fields in exactly this order.
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NIP AS 'NIP'  , ui.RODZDOK AS 'Rodzaj dokumentu' , ui.SERIANRDOK AS 'Seria i numer', ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    // Ubezp_ident is matched on id_Ubezpieczony rather than id_dokument, and only
                    // rows with STATUS_DANE = 'K' are kept. STATUS_DANE is unqualified, so it has
                    // to exist in just one of the two joined tables or the database rejects the
                    // name as ambiguous.
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL                                                 ";
                    // The form branches select bare column names, and their headers come from the
                    // first SELECT by position, so Zg.III_1_PESEL appears as 'PESEL'. Reusing the
                    // alias Zg in each branch is allowed because each SELECT has its own scope.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZIUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZCZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZCNA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZWUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZWUA;
                    Polecenie += " UNION ALL  ";
                    // The ZSWA branch goes to block level: UBEZP_ZUSZSWA rows under the place's
                    // document whose id equals the place's block, with person fields taken from
                    // III_A_ columns.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_3_PESEL AS 'PESEL',u_r.III_A_4_NIP,u_r.III_A_5_RODZDOK,u_r.III_A_6_SERIANRDOK,u_r.III_A_7_NAZWISKO AS 'Nazwisko',u_r.III_A_8_IMIEPIERW As 'Imię',u_r.III_A_9_DATAURODZ ";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSZSWA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    // Only 65005101 appends a second ZSWA branch, which matches the block through
                    // u_r.ID_UBEZPIECZONY instead of u_r.ID_DOKUMENT. Its DISTINCT removes repeats
                    // within that branch only; rows also returned by the branch before it are kept
                    // by UNION ALL.
                    if (Numer == 65005101)
                    {
                        Polecenie += " UNION ALL  ";
                        Polecenie += " SELECT distinct m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_3_PESEL AS 'PESEL',u_r.III_A_4_NIP,u_r.III_A_5_RODZDOK,u_r.III_A_6_SERIANRDOK,u_r.III_A_7_NAZWISKO AS 'Nazwisko',u_r.III_A_8_IMIEPIERW As 'Imię',u_r.III_A_9_DATAURODZ ";
                        Polecenie += " FROM miejsce m, UBEZP_ZUSZSWA u_r ";
                        Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                        // Both ID_DOKUMENT and ID_UBEZPIECZONY are compared with the same
                        // m.ID_BLOK. The same place can therefore produce a row in each of the two
                        // ZSWA branches.
                        Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND m.ID_BLOK = u_r.ID_UBEZPIECZONY AND ";
                        Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    }
                    break;

                // Nine numbers extend the identity list with the blocks of RCA, RNA, RSA, RZA and
                // RGA reports. In those tables one identifier field must be split by its type, and
                // those branches are written per database type.
                case 65004701:
                case 69003501:
                case 69003601:
                case 69004512:
                case 69004513:
                case 69004514:
                case 69004518:
                case 69004519:
                case 69004520:
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NIP AS 'NIP'  , ui.RODZDOK AS 'Rodzaj dokumentu' , ui.SERIANRDOK AS 'Seria i numer', ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZZA;
                    Polecenie += " UNION ALL                                                 ";
                    // Here ZIUA is read from its IV_ identity columns, while the 65002003 group
                    // reads III_ columns from the same table.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.IV_1_PESEL,Zg.IV_2_NIP,Zg.IV_3_RODZDOK,Zg.IV_4_SERIANRDOK,Zg.IV_5_NAZWISKO,Zg.IV_6_IMIEPIERW,Zg.IV_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZIUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZCZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZCNA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZWUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZWUA;
                    Polecenie += " UNION ALL  ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_3_PESEL AS 'PESEL',u_r.III_A_4_NIP,u_r.III_A_5_RODZDOK,u_r.III_A_6_SERIANRDOK,u_r.III_A_7_NAZWISKO AS 'Nazwisko',u_r.III_A_8_IMIEPIERW As 'Imię',u_r.III_A_9_DATAURODZ ";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSZSWA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    // UNION ALL is appended before the if so that either spelling of the next
                    // SELECT follows it. The FROM and WHERE after the if are shared by both
                    // spellings.
                    Polecenie += " UNION ALL                                                 ";
                    // GetTypBazy() picks the SQL dialect: CASE WHEN for SQL Server and iif() for
                    // any other type. Both spellings must select the same columns in the same
                    // order, or the union breaks on one of the databases.
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        // III_A_3_TYPID decides where III_A_4_IDENTYFIK goes. 'P' puts it under
                        // PESEL and 'N' under NIP; '1' or '2' puts the type code under 'Rodzaj
                        // dokumentu' and the identifier under 'Seria i numer'. For TYPID 'N' and
                        // identifier X, the four columns read NULL, X, NULL, NULL. The final NULL
                        // fills the birth-date position.
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL', case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL ";
                    }
                    else
                    {
                        // The same mapping as the CASE form above, written as iif(condition,
                        // value, NULL). The 'Seria i numer' CASE has no ELSE, which also yields
                        // NULL, so both spellings give the same values.
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    // Block-level join for RCA: the block row lies under the place's document and
                    // carries the place's block id.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRCA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RCA;
                    Polecenie += " UNION ALL ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    // The same identifier split is applied to RNA blocks from UBEZP_ZUSRNA.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRNA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RNA;
                    Polecenie += " UNION ALL  ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', NULL";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    // The same split for RSA blocks from UBEZP_ZUSRSA.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRSA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RSA;
                    Polecenie += " UNION ALL ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    // The same split for RZA blocks from UBEZP_ZUSRZA.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRZA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RZA;
                    Polecenie += " UNION ALL  ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL";
                    }
                    // The last branch, for RGA blocks. It is followed by break, so no UNION ALL is
                    // left dangling.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRGA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RGA;
                    break;

                // Eight numbers list surname and first name first, then the identifiers, from
                // Ubezp_ident and the five report block tables. These numbers use no form tables
                // and show no birth date, which gives nine columns.
                case 65002701:
                case 65002903:
                case 65002904:
                case 65003102:
                case 65003801:
                case 65003802:
                case 65003803:
                case 69003901:
                    // DISTINCT applies to this first branch alone. The report branches after UNION
                    // ALL may still return repeated rows.
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię',ui.PESEL AS 'PESEL',ui.NIP AS 'NIP',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer'";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL  ";
                    // The same TYPID split as the 65004701 group, with surname and first name
                    // moved to the front to match this group's first SELECT.
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer'";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer'";
                    }
                    // The join matches the other block-level branches, and the dialect choice is
                    // made again before each of the five report tables.
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRCA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RCA;
                    Polecenie += " UNION ALL ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer'";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer'";
                    }
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRNA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RNA;
                    Polecenie += " UNION ALL  ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer'";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer'";
                    }
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRSA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RSA;
                    Polecenie += " UNION ALL ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer'";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer'";
                    }
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRZA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RZA;
                    Polecenie += " UNION ALL  ";
                    if (GetTypBazy() == Raporter.enTypBazy.BAZA_SQLSERVER)
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer'";
                    }
                    else
                    {
                        Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer'";
                    }
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRGA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RGA;
                    break;

                // One number combines Ubezp_ident rows with ZIUA rows, reading ZIUA from its IV_
                // columns as in the 65004701 group.
                case 65002905:
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NIP AS 'NIP'  , ui.RODZDOK AS 'Rodzaj dokumentu' , ui.SERIANRDOK AS 'Seria i numer', ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.IV_1_PESEL,Zg.IV_2_NIP,Zg.IV_3_RODZDOK,Zg.IV_4_SERIANRDOK,Zg.IV_5_NAZWISKO,Zg.IV_6_IMIEPIERW,Zg.IV_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZIUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    break;

                // Four numbers list Ubezp_ident identity rows plus the headers of DRA and five
                // report tables. No person fields are read from those headers, so they fill all
                // seven identity positions with placeholders to keep ten columns.
                case 69004101:
                case 69004102:
                case 69004103:
                case 69004104:
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NIP AS 'NIP'  , ui.RODZDOK AS 'Rodzaj dokumentu' , ui.SERIANRDOK AS 'Seria i numer', ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL   ";
                    // The placeholders are empty strings, not NULL. Code reading the result sees
                    // '' in these columns for header rows.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusdra dra ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdra.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.DRA + " ";
                    Polecenie += " \t\tUNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusrsa rsa ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trsa.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RSA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusrga rga ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trga.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RGA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusrza rza ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trza.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RZA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusrna rna ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trna.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RNA + " ";
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS 'PESEL' , '' AS 'NIP'  , '' AS 'Rodzaj dokumentu' , '' AS 'Seria i numer', '' As 'Nazwisko', '' AS 'Imię', '' As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, zusrca rca ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\trca.id_dokument = m.id_dokument AND ";
                    Polecenie += " \t\tm.typ = " + (int)enTypDokumentuA1.RCA + " ";
                    // ORDER BY with positions applies to the whole union: column 8 is 'Nazwisko'
                    // and column 9 is 'Imię' (1 Dokument, 2 ID Dokumentu, 3 ID Bloku, 4 PESEL,
                    // through 7 Seria i numer). It must stay the last fragment, and the positions
                    // shift if columns are inserted before them.
                    Polecenie += " ORDER BY 8,9";
                    break;

                // Two numbers combine Ubezp_ident rows, ZIUA rows read from its III_ columns, and
                // SDWI insured rows.
                case 65002906:
                case 65002916:
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NIP AS 'NIP'  , ui.RODZDOK AS 'Rodzaj dokumentu' , ui.SERIANRDOK AS 'Seria i numer', ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_2_NIP,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_7_DATAURODZ ";
                    Polecenie += " FROM miejsce m, ZUSZIUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    Polecenie += " UNION ALL                                                 ";
                    // For SDWI rows 'ID Dokumentu' is ui.ID, which the join makes equal to
                    // m.id_dokument. SDWI_Naglowek adds no columns; joining it only keeps insured
                    // rows whose header exists. DISTINCT drops repeats within this branch.
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,ui.ID AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',ui.PESEL AS 'PESEL',ui.NIP AS 'NIP',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię', ui.DATAURODZ As 'Data urodzenia' ";
                    Polecenie += " FROM miejsce m, SDWI_UBEZPIECZONY ui, SDWI_Naglowek un ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     ui.id = m.id_dokument ";
                    // The type filter uses AKU_SDWI rather than AKU, so these places stay apart
                    // from the Ubezp_ident places even though both are joined through
                    // m.id_dokument.
                    Polecenie += "            AND m.typ = " + (int)enTypDokumentuA1.AKU_SDWI + "  And un.ID = ui.ID_SDWINAGLOWEK ";
                    break;

                // Four numbers list payer identity fields (NIP, REGON, PESEL, document, short
                // name, names, birth date) and a date, giving thirteen columns. The rows come from
                // Platn_ident and from twenty form and report tables, and each branch names its
                // own table's fill-date field.
                case 65003001:
                case 65003002:
                case 65003201:
                case 65003401:
                    // The column names come from this SELECT. The padded aliases 'NIP     ' and
                    // 'Regon    ' keep their trailing spaces as part of the header. DATAOD fills
                    // the date position.
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',NIP As 'NIP     ',REGON As 'Regon    ',PESEL,RODZDOK AS 'Rodzaj dokumentu',SERIANRDOK As 'Seria i numer',NAZWASKR As 'Nazwa skrócona',NAZWISKO As 'Nazwisko',IMIEPIERW As 'Imię',DATAURODZ As 'Data urodzenia',DATAOD  AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, Platn_ident pi ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    // Platn_ident is matched on id_Platnik and limited to STATUS_DANE = 'K', in
                    // the same way as Ubezp_ident in the insured cases.
                    Polecenie += " \t\tpi.id_Platnik = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.AKP;
                    Polecenie += " UNION ALL                                                 ";
                    // From here on every form branch reads the II_ payer columns in the same
                    // order, followed by that table's own fill-date field, here VI_1_DATAWYPEL.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VI_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSIWA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.IWA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XV_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZUA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZZA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.V_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZIUA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VIII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZCZA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZCZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VI_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZCNA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZCNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VI_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZWUA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZWUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XI_3_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZFA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZFA;
                    Polecenie += " UNION ALL                                                 ";
                    // This ZUSZPA branch takes no person columns, so PESEL, document and names are
                    // filled with '' and birth date with NULL. Its short name comes from
                    // II_3_NAZWASKR. The column count and order still match the first SELECT.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,'' As II_3_PESEL ,'' As II_4_RODZDOK,'' As II_5_SERIANRDOK,dokum.II_3_NAZWASKR ,'' As II_7_NAZWISKO,'' As II_8_IMIEPIERW,NULL As II_9_DATAURODZ,dokum.IX_3_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZPA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZPA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZIPA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZIPA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IX_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZAA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZAA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IX_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZBA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZBA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZWPA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZWPA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSRCA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.RCA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.V_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSRNA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.RNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XI_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSRSA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.RSA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSRGA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.RGA;
                    Polecenie += " UNION ALL                                                 ";
                    // DRA uses XII_8_DATAWYPEL as its date, as in the status listing above.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XII_8_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSDRA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.DRA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XIII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSRZA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.RZA;
                    Polecenie += " UNION ALL                                                 ";
                    // ZSWA is read here at document level from ZUSZSWA itself, not from its block
                    // table.
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.II_1_NIP,dokum.II_2_REGON,dokum.II_3_PESEL,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_6_NAZWASKR ,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZSWA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    break;

                // Three numbers combine payer rows from Platn_ident with ZIPA. Here ZIPA's payer
                // fields come from its III_ columns, not the II_ columns used for ZIPA in the
                // group above.
                case 65003003:
                case 65003011:
                case 69003801:
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',NIP As 'NIP     ',REGON As 'Regon    ',PESEL,RODZDOK AS 'Rodzaj dokumentu',SERIANRDOK As 'Seria i numer',NAZWASKR As 'Nazwa skrócona',NAZWISKO As 'Nazwisko',IMIEPIERW As 'Imię',DATAURODZ As 'Data urodzenia',DATAOD  AS 'Data wypełnienia' ";
                    Polecenie += " FROM miejsce m, Platn_ident pi ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tpi.id_Platnik = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.AKP;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',dokum.III_1_NIP,dokum.III_2_REGON,dokum.III_3_PESEL,dokum.III_4_RODZDOK,dokum.III_5_SERIANRDOK,dokum.III_6_NAZWASKR ,dokum.III_7_NAZWISKO,dokum.III_8_IMIEPIERW,dokum.III_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
                    Polecenie += " FROM miejsce m, ZUSZIPA dokum ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tdokum.id_dokument = m.id_dokument\t\t\t ";
                    Polecenie += "  AND m.typ = " + (int)enTypDokumentuA1.ZIPA;
                    break;

                // Two numbers list SDWI insured rows only, with the header's OKRROZL as the
                // period.
                case 67000502:
                case 67000601:
                    // The alias ' Okres rozliczeniowy' starts with a space, which becomes part of
                    // the column name the caller sees.
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,ui.ID AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',un.OKRROZL AS' Okres rozliczeniowy',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię',ui.PESEL AS 'PESEL',ui.NIP AS 'NIP',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer'";
                    Polecenie += " FROM miejsce m, SDWI_UBEZPIECZONY ui, SDWI_Naglowek un ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     ui.id = m.id_dokument ";
                    Polecenie += "            AND m.typ = " + (int)enTypDokumentuA1.AKU_SDWI + "  And un.ID = ui.ID_SDWINAGLOWEK ";
                    break;

                // One number combines SDWI insured rows with ZUA and ZZA forms, showing names,
                // document fields and the IMIEDRUGIE and NAZWISKOROD values.
                case 67000701:
                    // IMIEDRUGIE and NAZWISKOROD are unqualified here. In the form branches the
                    // matching fields are IV_1_IMIEDRUGIE and IV_2_NAZWISKOROD, also unqualified.
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,ui.ID AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',un.OKRROZL AS' Okres rozliczeniowy',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer',IMIEDRUGIE AS 'Imię drugie',NAZWISKOROD AS 'Nazwisko rodowe'";
                    Polecenie += " FROM miejsce m, SDWI_UBEZPIECZONY ui,SDWI_Naglowek un ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id  = m.id_dokument ";
                    Polecenie += " AND m.typ = " + (int)enTypDokumentuA1.AKU_SDWI + " AND un.ID = ui.ID_SDWINAGLOWEK  ";
                    Polecenie += " UNION ALL                                                 ";
                    // Forms carry no period, so an empty string fills that position. Each branch
                    // applies its own DISTINCT before UNION ALL combines them.
                    Polecenie += " SELECT distinct  m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS ' Okres rozliczeniowy',Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,IV_1_IMIEDRUGIE,IV_2_NAZWISKOROD ";
                    Polecenie += " FROM miejsce m, ZUSZUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT distinct m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS' Okres rozliczeniowy',Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK,IV_1_IMIEDRUGIE,IV_2_NAZWISKOROD ";
                    Polecenie += " FROM miejsce m, ZUSZZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZZA;
                    break;

                // One number lists SDWI insured rows with their title codes, plus ZWUA forms. The
                // first two branches split the SDWI rows by whether any SDWI_KODTYTUB row exists
                // for that person and header.
                case 67000801:
                    Polecenie += " SELECT m.typ AS 'Dokument' ,ui.ID AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',un.OKRROZL AS' Okres rozliczeniowy',sk.KODTYTUB AS 'Kod tytułu',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer'";
                    Polecenie += " FROM miejsce m, SDWI_UBEZPIECZONY ui,SDWI_Naglowek un,SDWI_KODTYTUB sk";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    // sk must match both the insured row and its header. A person with three code
                    // rows under one header therefore produces three result rows, one per code.
                    Polecenie += " \t\tui.id  = m.id_dokument  AND  sk.ID_SDWIUbezpieczony = ui.ID and sk.ID_SDWINAGLOWEK = un.ID ";
                    Polecenie += " AND m.typ = " + (int)enTypDokumentuA1.AKU_SDWI + " AND un.ID = ui.ID_SDWINAGLOWEK ";
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,ui.ID AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',un.OKRROZL AS'Okres rozl','' AS 'Kod tytułu',ui.NAZWISKO AS 'Nazwisko',ui.IMIEPIERW As 'Imię',ui.RODZDOK AS 'Rodzaj dokumentu',ui.SERIANRDOK AS 'Seria i numer'";
                    Polecenie += " FROM miejsce m, SDWI_UBEZPIECZONY ui,SDWI_Naglowek un ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    // NOT EXISTS returns exactly the people the previous branch cannot, each with
                    // '' as the code, so no SDWI place drops out. The alias 'Okres rozl' has no
                    // effect, because the names come from the first SELECT.
                    Polecenie += " \t\tui.id  = m.id_dokument  AND  NOT exists (select sk.id from SDWI_KODTYTUB sk where sk.ID_SDWIUbezpieczony = ui.ID and sk.ID_SDWINAGLOWEK = un.ID) ";
                    Polecenie += " AND m.typ = " + (int)enTypDokumentuA1.AKU_SDWI + " AND un.ID = ui.ID_SDWINAGLOWEK ";
                    Polecenie += " UNION ALL                                                 ";
                    // For ZWUA the code is built from IV_1_1KODTYTUB, IV_1_2PRDOEM and
                    // IV_1_3STNIEP with +, like the block-level report queries, and placed in the
                    // 'Kod tytułu' position.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku','' AS ' Okres rozliczeniowy',IV_1_1KODTYTUB + IV_1_2PRDOEM  + IV_1_3STNIEP  AS  'Kod tytułu',  Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW,Zg.III_3_RODZDOK,Zg.III_4_SERIANRDOK";
                    Polecenie += " FROM miejsce m, ZUSZWUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZWUA;
                    break;

                // One number lists only PESEL and names from Ubezp_ident, the five report block
                // tables, ZSWA blocks and six forms. The report branches put III_A_4_IDENTYFIK
                // under 'PESEL' whatever III_A_3_TYPID holds; they use no CASE or iif split.
                case 65004501:
                    Polecenie += " select m.typ AS 'Dokument',m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', ui.PESEL AS 'PESEL' , ui.NAZWISKO As 'Nazwisko', ui.IMIEPIERW AS 'Imię'";
                    Polecenie += " FROM miejsce m, Ubezp_ident ui ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\tui.id_Ubezpieczony = m.id_dokument AND\tSTATUS_DANE = 'K' AND";
                    Polecenie += " m.typ = " + (int)enTypDokumentuA1.AKU;
                    Polecenie += " UNION ALL  ";
                    // With no dialect-specific expressions, this case builds the same text
                    // whatever GetTypBazy() returns.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_4_IDENTYFIK AS 'PESEL',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRCA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RCA;
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_4_IDENTYFIK AS 'PESEL',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRNA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RNA;
                    Polecenie += " UNION ALL  ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_4_IDENTYFIK AS 'PESEL',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRSA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RSA;
                    Polecenie += " UNION ALL ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_4_IDENTYFIK AS 'PESEL',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRZA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RZA;
                    Polecenie += " UNION ALL  ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_4_IDENTYFIK AS 'PESEL',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSRGA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.RGA;
                    Polecenie += " UNION ALL  ";
                    // ZSWA blocks have a separate III_A_3_PESEL field, so no identifier field is
                    // involved here.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',u_r.III_A_3_PESEL AS 'PESEL',u_r.III_A_7_NAZWISKO AS 'Nazwisko',u_r.III_A_8_IMIEPIERW As 'Imię'";
                    Polecenie += " FROM miejsce m, UBEZP_ZUSZSWA u_r ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    Polecenie += " UNION ALL                                                 ";
                    // The form branches take III_1_PESEL, III_5_NAZWISKO and III_6_IMIEPIERW, in
                    // the order of the first SELECT's PESEL, surname and first name.
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZIUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZIUA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZCZA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCZA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZCNA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZCNA;
                    Polecenie += " UNION ALL                                                 ";
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',Zg.III_1_PESEL,Zg.III_5_NAZWISKO,Zg.III_6_IMIEPIERW";
                    Polecenie += " FROM miejsce m, ZUSZWUA Zg ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     Zg.id_Dokument = m.id_dokument  AND ";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZWUA;
                    break;

                // Two numbers list ZSWA places at document level, with one identifier made of
                // I_1_1IDZGLOSZ, a space and I_1_2OKRESZGL.
                case 65004901:
                case 65004902:
                    // Plain assignment gives the same text as += here, because Polecenie is still
                    // empty when a case starts. Any fragment added before this line in the same
                    // case would be overwritten.
                    Polecenie = " SELECT m.typ AS 'Dokument' ,m.ID_DOKUMENT AS 'ID Dokumentu',m.ID_blok AS 'ID Bloku',A.I_1_1IDZGLOSZ +' '+ A.I_1_2OKRESZGL  As 'Identyfikator' ";
                    Polecenie += " FROM miejsce m, ZUSZSWA A ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t     A.ID_DOKUMENT = m.ID_DOKUMENT AND";
                    Polecenie += "  m.typ = " + (int)enTypDokumentuA1.ZSWA;
                    break;

                // Eight numbers read the generic dokument table and show d.Data as the fill date.
                // As in the default branch there is no m.typ condition, so places of any type are
                // returned when their document id exists in dokument.
                case 61000101:
                case 61000102:
                case 61000103:
                case 61000104:
                case 61000105:
                case 69002503:
                case 69003701:
                case 69004001:
                    Polecenie += " SELECT m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',d.Data AS 'Data wypełnienia'";
                    Polecenie += " FROM miejsce m, dokument d ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\td.id_dokument = m.id_dokument\t\t\t ";
                    break;

                // Any Numer without a case lands here and gets the same dokument-based listing as
                // the group above. Every path therefore returns a non-empty SELECT once ID has
                // parsed.
                default:
                    Polecenie += " SELECT m.typ AS 'Dokument' ,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku',d.Data AS 'Data wypełnienia'";
                    Polecenie += " FROM miejsce m, dokument d ";
                    Polecenie += " WHERE m.id_blad = " + ID + " AND   ";
                    Polecenie += " \t\td.id_dokument = m.id_dokument\t\t\t ";
                    break;
            }

            // Nothing is executed here. The caller gets the SQL text, runs it, and reads the
            // columns by the names or positions set by the chosen case's first SELECT.
            return Polecenie;
        }
    }
}
