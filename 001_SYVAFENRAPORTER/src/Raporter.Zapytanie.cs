/*
 * Builds, but does not run, the SQL text for the error report of one set (ID), reading errors
 * either from BLAD_DOK rows linked through ZESTAW_DOKUM (Dokument true) or from BLAD_MIEDZY rows
 * located through miejsce m (Dokument false). PrzygotujZapytanie declares reusable fragments
 * first: column prefixes, FROM lists and WHERE tails that end in "typ = ", so each branch appends
 * its own enTypGl65Wzorow number. It then builds three UNION ALL chains in order: payer-side rows,
 * insured and family-member rows, and a separate listing of persons from report blocks. InneZap
 * decides which text is returned. GetTypBazy is consulted to pick CASE or IIF syntax.
 */
using System;

namespace SYVAFEN.RAPORTER
{
    public partial class Raporter : IRaporter
    {
        /// <summary>
        /// Returns the SQL text. ID is an int and is spliced in as decimal digits wherever a set
        /// filter appears, so ID 42 gives "BLAD_MIEDZY.ID_ZESTAW = 42". Dokument selects the error
        /// source and the matching fragments. InneZap 1 returns only the third chain. Any other
        /// value, including the default 0, returns the sorted payer and insured chains joined
        /// together.
        /// </summary>
        private string PrzygotujZapytanie(int ID, bool Dokument, int InneZap = 0)
        {

            // Sort for BLAD_DOK mode: first by ID_TECH_SORT (the ID_OBIEKT alias in
            // DokSelectDokumenty), then by error number, block, field and segment. It is appended
            // once, after the last branch, so it orders the whole union rather than a single
            // SELECT.
            string DokOrder = " ORDER BY [ID_TECH_SORT],BLAD_DOK.NUMER,BLAD_DOK.BLOK,BLAD_DOK.POLE,BLAD_DOK.SEGMENT ";
            // Sort for BLAD_MIEDZY mode: by ID_TECH_SORT (BLAD_MIEDZY.ID), then by the DANE label
            // text. This groups every row of one error together, and within a group the labels
            // follow in the database's text order.
            string MiedzyOrder = " ORDER BY [ID_TECH_SORT],DANE"; 

            // Column prefix for BLAD_MIEDZY mode: nine columns ending in a comma, so the person
            // columns can follow directly. D.ID_ODDZIAL needs DOKUMENT D in the FROM list, which
            // is why the register branches rewrite it to an empty ODDZIAL.
            String DokSelectMiedzyZestaw = " ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID AS [ID_TECH_SORT], '' AS OPIS,m.typ AS [Dokument] ,m.ID_dokument AS [ID Dokumentu], m.ID_blok AS [ID Bloku], BLAD_MIEDZY.KLASA AS RODZAJ,D.ID_ODDZIAL AS ODDZIAL,";
            // Column prefix for BLAD_DOK mode: twelve columns, three more than the other prefix
            // (BLOK, POLE, SEGMENT). Every branch of a chain uses the same prefix, which keeps the
            // column counts of the UNION ALL equal.
            String DokSelectDokumenty = " ' ' AS Typ, BLAD_DOK.NUMER,  BLAD_DOK.ID_OBIEKT AS [ID_TECH_SORT], '' AS OPIS,BLAD_DOK.typ AS [Dokument] ,BLAD_DOK.ID_OBIEKT AS [ID Dokumentu], BLAD_DOK.ID_BLOK_BLW AS [ID Bloku], BLAD_DOK.KLASA AS RODZAJ,BLAD_DOK.BLOK ,BLAD_DOK.POLE ,BLAD_DOK.SEGMENT,D.ID_ODDZIAL AS ODDZIAL,";


            // Document-level WHERE for BLAD_MIEDZY: it keeps places with ID_BLOK <= 0, ties them
            // to DOKUMENT D, filters on the set and joins dokum to the place's document. A branch
            // using it must therefore alias its form table as dokum. It ends in "m.typ = ", so the
            // branch's type number completes it.
            String WmiedzyzestTypDokumentu = " m.id_blad = BLAD_MIEDZY.ID AND m.ID_DOKUMENT = D.ID_DOKUMENT AND m.ID_BLOK <= 0 " +
            " AND BLAD_MIEDZY.ID_ZESTAW = " + ID + " AND dokum.id_dokument = m.id_dokument AND m.typ = ";

            // Block-level WHERE for BLAD_MIEDZY: m.ID_DOKUMENT is the parent document
            // (D.ID_DOK_NAD), and m.ID_BLOK is the block, matched to both D.ID_DOKUMENT and the
            // u_r row. A branch using it must alias its block table as u_r. It also ends in "m.typ
            // = ".
            String WmiedzyzestTypBlok = " m.id_blad = BLAD_MIEDZY.ID AND m.ID_DOKUMENT = D.ID_DOK_NAD AND BLAD_MIEDZY.ID_ZESTAW = " + ID +
                                                                      " AND   u_r.id_DOK_NAD = m.id_dokument AND u_r.ID_DOKUMENT = m.ID_BLOK " +
                                                                      "AND D.ID_DOKUMENT = m.ID_BLOK  AND m.typ = ";
            // Document-level WHERE for BLAD_DOK: it keeps rows with ID_BLOK_BLW < 0, requires the
            // error to match D on ID, TYP and ID_PLATNIK, checks that D is in the set through
            // ZESTAW_DOKUM and joins dokum. It ends in "BLAD_DOK.typ = ".
            String WdokzestTypDokumentu = " BLAD_DOK.ID_BLOK_BLW  < 0 AND BLAD_DOK.ID_OBIEKT = D.ID_DOKUMENT AND BLAD_DOK.TYP = D.TYP " +
                 "AND BLAD_DOK.ID_PLATNIK = D.ID_PLATNIK  AND ZESTAW_DOKUM.ID_DOKUMENT = D.ID_DOKUMENT " +
                  "AND ZESTAW_DOKUM.ID_ZESTAW = " + ID + " AND dokum.id_dokument = BLAD_DOK.id_OBIEKT AND BLAD_DOK.typ = ";


            // Block-level WHERE for BLAD_DOK: ID_OBIEKT is the parent document and ID_BLOK_BLW is
            // the block row. Set membership is checked on the parent, and the u_r row must match
            // both the parent and the block.
            String WdokzestTypBlok = " BLAD_DOK.ID_OBIEKT = D.ID_DOK_NAD AND BLAD_DOK.ID_BLOK_BLW = D.ID_DOKUMENT AND BLAD_DOK.TYP = D.TYP " +
                  "AND ZESTAW_DOKUM.ID_DOKUMENT = D.ID_DOK_NAD AND ZESTAW_DOKUM.ID_ZESTAW = " + ID + " AND u_r.id_dok_NAD = " +
                  "BLAD_DOK.id_OBIEKT AND u_r.ID_DOKUMENT = BLAD_DOK.ID_BLOK_BLW  AND BLAD_DOK.typ = ";

            // Set filter for BLAD_MIEDZY rows without any document join. The register branches use
            // it through where3, and every part of the third chain uses it directly.
            String WzestBlad = " m.id_blad = BLAD_MIEDZY.ID AND BLAD_MIEDZY.ID_ZESTAW = " + ID;

            // The same filter with set -1. It is assigned to where3 when Dokument is true.
            String WzestBladZ = " m.id_blad = BLAD_MIEDZY.ID AND BLAD_MIEDZY.ID_ZESTAW =  -1";

            // FROM lists for the form branches. Each branch adds its own form table as dokum and,
            // for block branches, its block table as u_r.
            String FromDddokM = "FROM BLAD_MIEDZY,DOKUMENT D,miejsce m  ";
            String FromZdokD = "FROM BLAD_DOK ,DOKUMENT D,ZESTAW_DOKUM ";
            // Join conditions that tie the branch's dokum to the errored document, one for each
            // mode. They are appended after the block-level WHERE in the ZUSR* insured branches,
            // because those branches read the report number and period from dokum.
            String whereDok = " dokum.id_dokument = BLAD_DOK.ID_OBIEKT  ";
            String whereDokMies = " dokum.id_dokument = m.id_dokument ";


            // FROM lists without DOKUMENT D, for the register branches (Platn_ident, Ubezp_ident).
            // fromDddokM also serves the third chain.
            String fromDddokM = "FROM BLAD_MIEDZY,miejsce m  ";
            String fromZdokD = "FROM BLAD_DOK  ";

            // Insurance title code column, formed by combining three u_r columns with +. DLaQery
            // reads section III_B and ZLaQery reads section III_A_5 (used only for ZRPA).
            // ZStanowiskoLaQery puts NULL in the same position for branches without such data.
            String DLaQery = ", u_r.III_B_1_1kodtytub + u_r.III_B_1_2prdoem + u_r.III_B_1_3stniep AS [Kod tytułu ubezpieczenia] ";
            String ZLaQery = ", u_r.III_A_5_1kodtytub + u_r.III_A_5_2prdoem + u_r.III_A_5_3stniep AS [Kod tytułu ubezpieczenia] ";
            String ZStanowiskoLaQery = ",NULL AS [Kod tytułu ubezpieczenia] ";

            // Report number, period and the DANE label, read from section I_1 of dokum. The
            // PŁATNIK label is rewritten to UBEZPIECZONY after the payer chain, so the same
            // fragment labels both chains correctly.
            String PlatnikLaQery = " ,dokum.I_1_1idraps AS [Numer raportu], dokum.I_1_2okrrozl AS [Okres rozliczeniowy], 'PŁATNIK'  AS DANE ";
            // Variant taking the number and period from section I_2. Only the ZDRA branch uses it.
            String PlatnikLaQeryISWA = " ,dokum.I_2_1iddekls AS [Numer raportu], dokum.I_2_2okresdeklar AS [Okres rozliczeniowy], 'PŁATNIK'  AS DANE ";
            // Variant with NULL number and period. The register branches also rewrite its label,
            // first to KARTOTEKA PL and later to KARTOTEKA UB.
            String PlatnikLaQerynomie = " ,NULL AS [Numer raportu] ,NULL AS [Okres rozliczeniowy], 'PŁATNIK' AS DANE ";

            // Variant for the ZUSDRA2RCA2 branches, taking I_1_IDENTYFIKATOR and I_2_ROK into the
            // same two columns.
            String PlatnikLaQeryCzynnosc = " ,dokum.I_1_IDENTYFIKATOR AS [Numer raportu] ,dokum.I_2_ROK AS [Okres rozliczeniowy], 'PŁATNIK' AS DANE ";

            // Seven NULL family-member columns. Every branch that does not read a czr_* table
            // appends them so its width matches the rest of the union.
            String CzlonekRodzinyLaQeryPuste = " ,NULL AS [CZ Nazwisko], NULL AS [CZ Imię],  NULL AS [CZ PESEL], NULL AS [CZ NIP],  NULL AS [CZ Rodzaj dokumentu], NULL AS [CZ Seria i numer dokumentu]  , NULL AS [CZ Data urodzenia] ";
            // Family-member columns read from u_r. Only the ZCZA and ZCNA branches use them, where
            // u_r is the czr_* table.
            String CzlonekRodzinyLaQery = " ,u_r.IV_A_7_nazwisko AS [CZ Nazwisko], u_r.IV_A_8_imiepierw AS [CZ Imię],  u_r.IV_A_3_pesel AS [CZ PESEL], u_r.IV_A_4_nip AS [CZ NIP],  " +
                                                                             "u_r.IV_A_5_rodzdok AS [CZ Rodzaj dokumentu], u_r.IV_A_6_serianrdok AS [CZ Seria i numer dokumentu]  , u_r.IV_A_9_dataurodz AS [CZ Data urodzenia] ";

            // Mode-dependent pieces, each assigned on both paths of the if below before it is
            // read.
            String SWA_where;
            String rodzaj;
            String where;
            String where3;
            String DokSelect;
            String FromDok;
            String FromZest;
            String order;

            // BLAD_DOK mode: errors come from BLAD_DOK, set membership goes through ZESTAW_DOKUM,
            // and the twelve-column prefix with the DokOrder sort is used.
            if (Dokument == true)
            {
                rodzaj = WdokzestTypDokumentu;
                where = WdokzestTypBlok;
                where3 = WzestBladZ;
                SWA_where = whereDok;

                DokSelect = DokSelectDokumenty;
                FromDok = FromZdokD;
                FromZest = fromZdokD;
                order = DokOrder;
            }
            else
            {
                // BLAD_MIEDZY mode: errors are found through miejsce m, the set filter sits on
                // BLAD_MIEDZY.ID_ZESTAW, and the nine-column prefix with the MiedzyOrder sort is
                // used.
                rodzaj = WmiedzyzestTypDokumentu;
                where = WmiedzyzestTypBlok;
                where3 = WzestBlad;
                SWA_where = whereDokMies;

                DokSelect = DokSelectMiedzyZestaw;
                FromDok = FromDddokM;
                FromZest = fromDddokM;
                order = MiedzyOrder;

            }

            // First branch of the payer chain: register data from Platn_ident. Being the first
            // SELECT of the union, its aliases name the columns of the whole result. ODDZIAL is
            // emptied because FromZest has no DOKUMENT D. DISTINCT applies to this branch only,
            // and the UNION ALL branches keep duplicates.
            String sel = " SELECT distinct " + DokSelect.Replace("D.ID_ODDZIAL AS ODDZIAL", " '' AS ODDZIAL") + " pi.PESEL, pi.NIP As [NIP],pi.RODZDOK AS [Rodzaj dokumentu],pi.SERIANRDOK As [Seria i numer],pi.NAZWISKO As " +
                                     "[Nazwisko],pi.IMIEPIERW As [Imię],pi.DATAURODZ As [Data urodzenia],pi.DATAOD  AS [Data wypełnienia] ";

            // Fills the code, report and family columns with NULL and labels these rows KARTOTEKA
            // PL, giving the same 8 + 1 + 3 + 7 columns after the prefix as every later branch.
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie.Replace("PŁATNIK", "KARTOTEKA PL") + CzlonekRodzinyLaQeryPuste;
            // The register branch joins only the error table and Platn_ident.
            sel += " " + FromZest + ", Platn_ident pi ";

            if (Dokument == false)
            {
                // BLAD_MIEDZY mode: the place's document ID is taken as the payer ID, the place
                // type must equal the payer type, and only rows with STATUS_DANE = 'K' are kept.
                sel += " WHERE " + where3 + " AND STATUS_DANE = 'K' AND  ";            
                sel += " 		pi.id_Platnik = m.id_dokument AND m.typ = " + Convert.ToInt32(enTypGlownegoBaPlatnik.Platnik);//typ platnika
            }
            else
            {
                // BLAD_DOK mode: the error's object ID is matched to the payer ID, with the same
                // STATUS_DANE = 'K' condition.
                sel += " WHERE BLAD_DOK.ID_OBIEKT = pi.ID_PLATNIK AND STATUS_DANE = 'K' AND  ";
                sel += " 		BLAD_DOK.typ = -1" + (int)enTypGlownegoBaPlatnik.Platnik;//typ platnika
            }

            // The payer form branches follow. Each reads eight person columns from dokum, adds the
            // code, report and family columns, and filters with rodzaj plus its type number; for
            // ZUSIWA the tail becomes "...typ = " followed by the IWA integer.
            sel += " UNION ALL                                                 ";
            // The eighth person column is the form's completion date. The section holding it
            // differs per form (VI, XI, IX, IV, VII, V, XII, XIII), so each branch names it
            // explicitly.
            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VI_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSIWA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.IWA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XI_3_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZFA" + " dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZFA);
            sel += " UNION ALL                                                 ";

            // ZUSZPA supplies only NIP and the date. '' and NULL fill the other person columns so
            // the column count stays equal.
            sel += " SELECT " + DokSelect + "'' As II_3_PESEL,dokum.II_1_NIP ,'' As II_4_RODZDOK,'' As II_5_SERIANRDOK,'' As II_7_NAZWISKO,'' As II_8_IMIEPIERW,NULL As II_9_DATAURODZ,dokum.IX_3_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZPA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZPA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZIPA" + " dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZIPA) ;
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IX_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste; 
            sel += " " + FromDok + ", ZUSZAA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZAA) ;
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IX_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZBA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZBA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZWPA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZWPA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
            // From ZRCA on, several forms use PlatnikLaQery and show their report number and
            // period. Forms using PlatnikLaQerynomie leave both NULL.
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRCA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRCA);
            sel += " UNION ALL                                                 ";
            
            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.V_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRNA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRNA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XI_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRSA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRSA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRGA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRGA);
            sel += " UNION ALL                                                 ";


            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XII_8_DATAWYPEL  ";
            // ZDRA takes the number and period from section I_2 via PlatnikLaQeryISWA.
            sel += ZStanowiskoLaQery + PlatnikLaQeryISWA + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSDRA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZDRA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XIII_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRZA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRZA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.VII_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZSWA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZSWA);
            sel += " UNION ALL                                                 ";
            // ZUSOSW holds person data in section I, so it reads the I_* columns in the same order
            // and its date comes from section III.
            sel += " SELECT " + DokSelect + "dokum.I_3_PESEL,dokum.I_1_NIP,dokum.I_4_RODZDOK,dokum.I_5_SERIANRDOK,dokum.I_7_NAZWISKO,dokum.I_8_IMIEPIERW,dokum.I_9_DATAURODZ,dokum.III_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSOSW dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZOSW);
            sel += " UNION ALL                                                 ";
            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRPA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRPA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.XII_1_DATAWYPEL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSRIA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZRIA);
            sel += " UNION ALL                                                 ";
            // ZUSDRA2RCA2 is read twice, once with type UDZ2 and once with type ZDA. The type
            // appended to rodzaj decides which errors each branch matches.
            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPELN  ";
            sel += ZStanowiskoLaQery + PlatnikLaQeryCzynnosc + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSDRA2RCA2 dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.UDZ2);
            sel += " UNION ALL                                                 ";
            sel += " SELECT " + DokSelect + "dokum.II_3_PESEL,dokum.II_1_NIP,dokum.II_4_RODZDOK,dokum.II_5_SERIANRDOK,dokum.II_7_NAZWISKO,dokum.II_8_IMIEPIERW,dokum.II_9_DATAURODZ,dokum.IV_1_DATAWYPELN  ";
            sel += ZStanowiskoLaQery + PlatnikLaQeryCzynnosc + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSDRA2RCA2" + " dokum ";
            // The last payer branch has no trailing UNION ALL. The link to the insured chain is
            // added when the result is assembled.
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZDA);

            // Saves the finished payer chain before sel is reused. The label rewrites below must
            // come after this point, or the payer rows would also read UBEZPIECZONY.
            String SelWZtUZ = sel;
            PlatnikLaQery = PlatnikLaQery.Replace("PŁATNIK", "UBEZPIECZONY");
            PlatnikLaQerynomie = PlatnikLaQerynomie.Replace("PŁATNIK", "UBEZPIECZONY");

            // First branch of the insured chain: register data from Ubezp_ident with a NULL
            // completion date. As in the payer register branch, ODDZIAL is emptied because
            // FromZest has no DOKUMENT D.
            sel = " SELECT " + DokSelect.Replace("D.ID_ODDZIAL AS ODDZIAL", " '' AS ODDZIAL") + " ui.PESEL AS [PESEL] , ui.NIP AS [NIP]  , ui.RODZDOK AS [Rodzaj dokumentu] , ui.SERIANRDOK AS [Seria i numer], ui.NAZWISKO As [Nazwisko], ui.IMIEPIERW AS [Imię], ui.DATAURODZ As [Data urodzenia], NULL AS [Data wypełnienia] ";
            // Labels these rows KARTOTEKA UB. The replace searches for UBEZPIECZONY because the
            // label has already been rewritten from PŁATNIK.
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie.Replace("UBEZPIECZONY", "KARTOTEKA UB") + CzlonekRodzinyLaQeryPuste; 
            sel += " " + FromZest + ", Ubezp_ident ui ";

            if (Dokument == false)
            {
                // BLAD_MIEDZY mode: the place's document ID is matched to the insured person's ID,
                // within the set and with STATUS_DANE = 'K'.
                sel += " WHERE " + where3 + " AND STATUS_DANE = 'K' AND  ";
                sel += " 		ui.id_Ubezpieczony = m.id_dokument AND m.typ =-1" + Convert.ToInt32(enTypGlownegoBaPlatnik.Ubezpieczony); //typ ubezpieczonego
            }
            else
            {
                // BLAD_DOK mode: the error's object ID is matched to the insured person's ID.
                sel += " WHERE BLAD_DOK.ID_OBIEKT = ui.ID_Ubezpieczony AND STATUS_DANE = 'K' AND  ";
                sel += " 		BLAD_DOK.typ = -1" + (int)enTypGlownegoBaPlatnik.Ubezpieczony;//typ ubezpieczonego
            }

            sel += " UNION ALL                                                 ";
            // The insured forms ZUA, ZZA, ZIUA, ZCZA, ZCNA and ZWUA take person data from section
            // III (IV for ZIUA). They have no completion date, so NULL fills the eighth column.
            sel += " SELECT " + DokSelect + "dokum.III_1_PESEL,dokum.III_2_NIP,dokum.III_3_RODZDOK,dokum.III_4_SERIANRDOK,dokum.III_5_NAZWISKO,dokum.III_6_IMIEPIERW,dokum.III_7_DATAURODZ, NULL";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZUA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZUA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.III_1_PESEL,dokum.III_2_NIP,dokum.III_3_RODZDOK,dokum.III_4_SERIANRDOK,dokum.III_5_NAZWISKO,dokum.III_6_IMIEPIERW,dokum.III_7_DATAURODZ, NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZZA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZZA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.IV_1_PESEL,dokum.IV_2_NIP,dokum.IV_3_RODZDOK,dokum.IV_4_SERIANRDOK,dokum.IV_5_NAZWISKO,dokum.IV_6_IMIEPIERW,dokum.IV_7_DATAURODZ, NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZIUA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZIUA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.III_1_PESEL,dokum.III_2_NIP,dokum.III_3_RODZDOK,dokum.III_4_SERIANRDOK,dokum.III_5_NAZWISKO,dokum.III_6_IMIEPIERW,dokum.III_7_DATAURODZ, NULL";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", ZUSZCZA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZCZA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.III_1_PESEL,dokum.III_2_NIP,dokum.III_3_RODZDOK,dokum.III_4_SERIANRDOK,dokum.III_5_NAZWISKO,dokum.III_6_IMIEPIERW,dokum.III_7_DATAURODZ, NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste; 
            sel += " " + FromDok + ", ZUSZCNA" + " dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZCNA);
            sel += " UNION ALL                                                 ";

            sel += " SELECT " + DokSelect + "dokum.III_1_PESEL,dokum.III_2_NIP,dokum.III_3_RODZDOK,dokum.III_4_SERIANRDOK,dokum.III_5_NAZWISKO,dokum.III_6_IMIEPIERW,dokum.III_7_DATAURODZ, NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;   
            sel += " " + FromDok + ", ZUSZWUA dokum ";
            sel += " WHERE " + rodzaj + Convert.ToInt32(enTypGl65Wzorow.ZWUA);
            sel += " UNION ALL  ";

            // Block branch for persons in ZSWA blocks: it reads UBEZP_ZUSZSWA through the
            // block-level WHERE and joins no dokum table, so its report columns stay NULL.
            sel += " SELECT " + DokSelect + "u_r.III_A_3_PESEL AS 'PESEL',u_r.III_A_4_NIP,u_r.III_A_5_RODZDOK,u_r.III_A_6_SERIANRDOK,u_r.III_A_7_NAZWISKO AS 'Nazwisko',u_r.III_A_8_IMIEPIERW As 'Imię',u_r.III_A_9_DATAURODZ, NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSZSWA u_r ";
            sel += " WHERE " + where;
            // The type number completes the block-level WHERE and is followed directly by the
            // UNION ALL.
            sel += Convert.ToInt32(enTypGl65Wzorow.ZSWA) + " UNION ALL                                                 ";
            // Splits the identifier by III_A_3_TYPID, with CASE on SQL Server and IIF otherwise.
            // For example, TYPID 'N' with identifier 1234567890 gives NULL PESEL, NIP 1234567890
            // and NULL document kind and number. TYPID '1' puts '1' in the document kind and the
            // identifier in the series and number.
            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                // The last two person columns, birth date and completion date, are NULL in these
                // block branches.
                sel += " SELECT " + DokSelect + "case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL', case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }

            // The ZRCA block branch carries the title code from section III_B and the report
            // number and period from dokum, labelled UBEZPIECZONY.
            sel += DLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            // Joins both the block table u_r and its form table dokum. SWA_where ties dokum to the
            // errored document, so the report columns come from that report.
            sel += " " + FromDok + ", UBEZP_ZUSRCA u_r, ZUSRCA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRCA) + 
                      " AND " + SWA_where ;
            sel += " UNION ALL ";


            // The ZRNA block branch repeats the ZRCA pattern with UBEZP_ZUSRNA and ZUSRNA,
            // including the CASE or IIF choice.
            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                sel += " SELECT " + DokSelect + " case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer', u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";

            }
            sel += DLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSRNA u_r, ZUSRNA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRNA) + 
            " AND " + SWA_where ;
            sel += " UNION ALL  ";

            // The ZRSA block branch follows the same pattern with UBEZP_ZUSRSA and ZUSRSA.
            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                sel += " SELECT " + DokSelect + "case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię', NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }

            sel += DLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSRSA u_r, ZUSRSA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRSA) + 
                      " AND " + SWA_where ;
            sel += " UNION ALL ";

            // The ZRZA block branch follows the same pattern with UBEZP_ZUSRZA and ZUSRZA.
            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                sel += " SELECT " + DokSelect + " case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }

            sel += DLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSRZA u_r, ZUSRZA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRZA) + 
            " AND " + SWA_where ;
            sel += " UNION ALL  ";

            // The ZRGA block branch follows the same pattern with UBEZP_ZUSRGA and ZUSRGA.
            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                sel += " SELECT " + DokSelect + " case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }

            sel += DLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSRGA u_r, ZUSRGA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRGA) + 
            " AND " + SWA_where ;
            sel += " UNION ALL  ";

            if (GetTypBazy() == enTypBazy.BAZA_SQLSERVER)
            {
                sel += " SELECT " + DokSelect + " case when u_r.III_A_3_TYPID ='P' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'PESEL',case when u_r.III_A_3_TYPID ='N' then u_r.III_A_4_IDENTYFIK  else NULL end AS 'NIP',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_3_TYPID  else NULL end AS 'Rodzaj dokumentu',case when u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2'  then u_r.III_A_4_IDENTYFIK end AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }
            else
            {
                sel += " SELECT " + DokSelect + "iif(u_r.III_A_3_TYPID ='P',u_r.III_A_4_IDENTYFIK, NULL) AS 'PESEL',iif(u_r.III_A_3_TYPID ='N',u_r.III_A_4_IDENTYFIK, NULL) AS 'NIP', iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_3_TYPID, NULL) AS 'Rodzaj dokumentu',iif(u_r.III_A_3_TYPID ='1' or u_r.III_A_3_TYPID ='2',u_r.III_A_4_IDENTYFIK,NULL) AS 'Seria i numer',u_r.III_A_1_NAZWISKO AS 'Nazwisko',u_r.III_A_2_IMIEPIERW As 'Imię',NULL,NULL";
            }

            // ZRPA uses ZLaQery because its title code is in section III_A_5 rather than III_B.
            sel += ZLaQery + PlatnikLaQery + CzlonekRodzinyLaQeryPuste;
            sel += " " + FromDok + ", UBEZP_ZUSRPA u_r, ZUSRPA" + " dokum ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZRPA) + 
            " AND " + SWA_where ;
            sel += " UNION ALL ";

            // Family-member branch for ZCZA: the person columns come from the main form and the
            // family columns from czr_zuszcza, joined through the block-level WHERE and SWA_where.
            // The last two person columns are NULL.
            sel += " SELECT " + DokSelect + " dokum.III_1_pesel AS 'PESEL', dokum.III_2_nip AS 'NIP',dokum.III_3_RODZDOK AS 'Rodzaj Dokumentu', dokum.III_4_serianrdok AS 'Seria i numer dokumentu',dokum.III_5_nazwisko AS 'Nazwisko', dokum.III_6_imiepierw AS 'Imię',NULL,NULL  ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQery;
            sel += " " + FromDok + ",  zuszcza dokum, czr_zuszcza u_r ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZCZA) + 
            " AND " + SWA_where ;
            sel += " UNION ALL ";

            // The same pattern for ZCNA with czr_zuszcna. This is the last branch of the insured
            // chain, so no UNION ALL follows.
            sel += " SELECT " + DokSelect + "  dokum.III_1_pesel AS 'PESEL',  dokum.III_2_nip AS 'NIP',dokum.III_3_RODZDOK AS 'Rodzaj Dokumentu', dokum.III_4_serianrdok AS 'Seria i numer dokumentu',dokum.III_5_nazwisko AS 'Nazwisko', dokum.III_6_imiepierw AS 'Imię',NULL,NULL ";
            sel += ZStanowiskoLaQery + PlatnikLaQerynomie + CzlonekRodzinyLaQery;
            sel += " " + FromDok + ",  zuszcna dokum, czr_zuszcna u_r ";
            sel += " WHERE " + where + Convert.ToInt32(enTypGl65Wzorow.ZCNA) + 
            " AND " + SWA_where ;

            // Saves the insured chain. It starts with " SELECT", so the join at the return gets
            // its separating space from this text.
            String SelCZ = sel;

            // Third chain, separate from the other two and with its own thirteen columns. For
            // BLAD_MIEDZY errors in the set, it lists the person from each report block (RSA, RGA,
            // RCA, RNA, RZA, RPA) with report number, period, name, identifier type and value, and
            // title code. It always uses BLAD_MIEDZY, whatever Dokument is.
            sel = " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS Dokument,m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rsa.I_1_1idraps AS 'Numer raportu', ";
            sel += " rsa.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora' ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            sel += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
            // The FROM has no DOKUMENT D. The report header and its block table are reached only
            // through miejsce m.
            sel += " " + fromDddokM + ", zusrsa rsa, ubezp_zusrsa u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            // The block's parent must be the place's document, the block must be the place's
            // block, and the header row is the block's parent.
            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            // The RSA type number limits this part to places recorded for that form.
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRSA) + " AND ";
            sel += " 		rsa.id_dokument = u.id_dok_nad "; 
            sel += " UNION ALL ";


            sel += " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rga.I_1_1idraps AS 'Numer raportu', ";
            sel += " rga.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            sel += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
            // The RGA part repeats the RSA joins with zusrga and ubezp_zusrga.
            sel += " " + fromDddokM + ", zusrga rga, ubezp_zusrga u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRGA) + " AND ";
            sel += " 		rga.id_dokument = u.id_dok_nad ";

            sel += " UNION ALL ";

            sel += " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rca.I_1_1idraps AS 'Numer raportu', ";
            sel += " rca.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            sel += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia' ";
            sel += " ";
            // The RCA part repeats the same joins with zusrca and ubezp_zusrca.
            sel += " " + fromDddokM + ", zusrca rca, ubezp_zusrca u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRCA) + " AND ";
            sel += " 		rca.id_dokument = u.id_dok_nad ";

            sel += " UNION ALL ";

            sel += " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rna.I_1_1idraps AS 'Numer raportu', ";
            sel += " rna.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            sel += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'  ";
            sel += "  ";
            // The RNA part repeats the same joins with zusrna and ubezp_zusrna.
            sel += " " + fromDddokM + ", zusrna rna, ubezp_zusrna u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRNA) + " AND ";
            sel += " 			rna.id_dokument = u.id_dok_nad ";

            sel += " UNION ALL ";

            sel += " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rza.I_1_1idraps AS 'Numer raportu', ";
            sel += " rza.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            sel += " u.III_B_1_1kodtytub + u.III_B_1_2prdoem + u.III_B_1_3stniep AS 'Kod tytułu ubezpieczenia'   ";
            sel += " ";
            // The RZA part repeats the same joins with zusrza and ubezp_zusrza.
            sel += " " + fromDddokM + ", zusrza rza, ubezp_zusrza u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRZA) + " AND ";
            sel += " 			rza.id_dokument = u.id_dok_nad ";

            sel += " UNION ALL ";

            sel += " SELECT ' ' AS Typ, BLAD_MIEDZY.NUMER,  BLAD_MIEDZY.ID, m.typ AS 'Dokument',m.ID_dokument AS 'ID Dokumentu', m.ID_blok AS 'ID Bloku', rpa.I_1_1idraps AS 'Numer raportu', ";
            sel += " rpa.I_1_2okrrozl AS 'Okres rozliczeniowy', u.III_A_1_nazwisko  ";
            sel += " AS 'Nazwisko', u.III_A_2_imiepierw AS 'Imię', u.III_A_3_typid AS 'Typ identyfikatora'  ";
            sel += " , u.III_A_4_identyfik AS 'Identyfikator', ";
            // RPA takes the title code from section III_A_5, as in the ZRPA branch of the insured
            // chain.
            sel += " u.III_A_5_1kodtytub + u.III_A_5_2prdoem + u.III_A_5_3stniep AS 'Kod tytułu ubezpieczenia'   ";
            sel += " ";
            sel += " " + fromDddokM + ", zusrpa rpa, ubezp_zusrpa u ";
            sel += " WHERE " + WzestBlad;
            sel += " AND   ";

            sel += " 		u.id_dok_nad = m.id_dokument AND ";
            sel += " u.id_dokument = m.id_blok AND ";
            sel += " 		m.typ = " + Convert.ToInt32(enTypGl65Wzorow.ZRPA) + " AND ";
            sel += " 			rpa.id_dokument = u.id_dok_nad ";
        
            // InneZap 1 returns only the third chain, with no ORDER BY.
            if (InneZap == 1) {
                return sel;
            }
            else {
                // Any other InneZap joins the payer and insured chains. order goes last so it
                // sorts the combined rows, and its ID_TECH_SORT refers to the alias set by the
                // first branch.
                String zap3 = SelWZtUZ + " UNION ALL" + SelCZ + order;
                return zap3;
            }                       
        }
    }
}
