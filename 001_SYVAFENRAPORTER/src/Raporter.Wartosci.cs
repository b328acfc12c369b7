/*
 * Fills display columns of report DataTables in place, using lookups in XML dictionaries through
 * SlownikiXml. PrzygotujWartosciMiedzyFormularzowa turns the numeric "Dokument" value into a "ZUS
 * "-prefixed document name by casting it to enTypDokumentuA1, then drops the raw column and moves
 * the name column first. PrzygotujWartosci resolves each row's error code, status and, when a
 * "POLE" column exists, field occurrence from dictionaries, falling back to defaults when a lookup
 * finds nothing. Branch names come from the m_Oddzial field, keyed by branch id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SlownikiXml_ns;
using System.Xml;


namespace SYVAFEN.RAPORTER
{
    public partial class Raporter : IRaporter
    {
        #region Publiczne metody

        /// <summary>
        /// Each column is added only when absent, because DataColumnCollection.Add throws on a
        /// duplicate name; a second call on the same table adds nothing new.
        /// </summary>
        public void PrzygotujWartosciMiedzyFormularzowa(DataTable tablica)
        {
            //Nazwa
            if (tablica.Columns.IndexOf("Nazwa dokumnetu") < 0)
            {
                tablica.Columns.Add("Nazwa dokumnetu");
            }

            short eTypDok = 0;
            enTypDokumentuA1 typ;
            foreach (DataRow wiersz in tablica.Rows)
            {
                // Reset for each row, so a missing column or unparsable text gives type 0 rather
                // than the previous row's value.
                eTypDok = 0;
                if (tablica.Columns.IndexOf("Dokument") >= 0)
                    short.TryParse(wiersz["Dokument"].ToString(), out eTypDok);

                typ = (enTypDokumentuA1)eTypDok;
                // For a value of 3, the cast gives enTypDokumentuA1 3 and the name "ZUS " plus
                // that member's name, or "ZUS 3" if 3 is not a defined member.
                wiersz["Nazwa dokumnetu"] = "ZUS " + typ;
            }

            // Removed only after the loop, because every row reads it inside the loop.
            if (tablica.Columns.IndexOf("Dokument") >= 0)
            {
                tablica.Columns.Remove("Dokument");
            }
            int indexNazwy = tablica.Columns.IndexOf("Nazwa dokumnetu");

            // SetOrdinal(0) shifts every other column one place to the right.
            tablica.Columns[indexNazwy].SetOrdinal(0); //na poczatek
        }

        /// <summary>
        /// Rows must already hold NUMER, RODZAJ and Oddzial columns, and also BLOK when POLE
        /// exists; the DataRow indexer throws ArgumentException on an unknown column name.
        /// </summary>
        public void PrzygotujWartosci(DataTable tablica)
        {

            if (tablica.Columns.IndexOf("OPIS") < 0)
            {
                tablica.Columns.Add("OPIS");
            }
            if (tablica.Columns.IndexOf("Typ") < 0)
            {
                tablica.Columns.Add("Typ");
            }

            if (tablica.Columns.IndexOf("Błąd") < 0)
            {
                tablica.Columns.Add("Błąd");
            }

            if (tablica.Columns.IndexOf("Nazwa oddziału") < 0)
            {
                tablica.Columns.Add("Nazwa oddziału");
            }

            
              // WYSTAPIENIE is filled only in the POLE branch below, so it is created only when
              // POLE is present.
              if (tablica.Columns.IndexOf("POLE") >= 0 && tablica.Columns.IndexOf("WYSTAPIENIE") < 0)
            {
                tablica.Columns.Add("WYSTAPIENIE");
            }

            List<cWarunek> warunki;
            cWarunek w;
            cWarunek w1;
            cWarunek w2;
            cWarunek w3;
            cWarunek w4;

            XmlNode wierszBledu;
            string sOpis;
            string sKOmunikat;
            string sStatus;

            XmlNode wiersz1;
            string sStatusNazwa;

            XmlNode wiersz2;
            string sWystapienie;

            XmlNode wiersz3; 

            
            short eTypDok = 0;
            enTypDokumentuA1 typ;
            foreach (DataRow wiersz in tablica.Rows)
            {
                warunki = new List<cWarunek>();
                w = new cWarunek();
                w.m_sNazwaPola = "KODBLEDU";
                w.m_eOperator = eOperator.IGUAL;
                w.m_oWartosc = wiersz["NUMER"];
                warunki.Add(w);

                wierszBledu = SlownikiXml.DajWierszW("slU_WER_BLEDY_TABLICA_WZORCOWA", warunki);

                // "Brak opisu" stays as the description when no dictionary row matches the error
                // code.
                sOpis = "Brak opisu";
                if (wierszBledu != null)
                {
                    sOpis = wierszBledu.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_BLEDY_TABLICA_WZORCOWA", "OPIS")].Value.ToString();
                    sKOmunikat = wierszBledu.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_BLEDY_TABLICA_WZORCOWA", "KOMUNIKAT")].Value.ToString();
                }

                warunki = new List<cWarunek>();
                w1 = new cWarunek();
                w1.m_sNazwaPola = "NUMER";
                w1.m_eOperator = eOperator.IGUAL;
                w1.m_oWartosc = wiersz["RODZAJ"];
                warunki.Add(w1);

                wiersz1 = SlownikiXml.DajWierszW("slU_StatusBledu", warunki);
                // Without a matching status row, the raw RODZAJ text is shown as the error status.
                sStatus = wiersz["RODZAJ"].ToString();
                if (wiersz1 != null)
                {
                    sStatus = wiersz1.Attributes[SlownikiXml.DajNazweKolumny("slU_STATUSBLEDU", "NAZWA")].Value.ToString();
                }


                eTypDok = 0;
                if (tablica.Columns.IndexOf("'Dokument'") >= 0)
                    short.TryParse(wiersz["'Dokument'"].ToString(), out eTypDok);

                // Both the quoted and the plain column name are accepted; the plain one is parsed
                // second and wins when both exist.
                if (tablica.Columns.IndexOf("Dokument") >= 0)
                    short.TryParse(wiersz["Dokument"].ToString(), out eTypDok);

                typ = (enTypDokumentuA1)eTypDok;

                if (tablica.Columns.IndexOf("POLE") >= 0)
                {

                    warunki = new List<cWarunek>();
                    w1 = new cWarunek();
                    w1.m_sNazwaPola = "NRPOLA";
                    w1.m_eOperator = eOperator.IGUAL;
                    w1.m_oWartosc = wiersz["POLE"];
                    warunki.Add(w1);


                    w2 = new cWarunek();
                    w2.m_sNazwaPola = "NRBLOKU";
                    w2.m_eOperator = eOperator.IGUAL;
                    w2.m_oWartosc = wiersz["BLOK"];
                    warunki.Add(w2);

                    w3 = new cWarunek();
                    w3.m_sNazwaPola = "DOKUMENT";
                    w3.m_eOperator = eOperator.IGUAL;
                    // This key has no space after "ZUS", so type 3 gives "ZUS3" or "ZUS" plus the
                    // member name.
                    w3.m_oWartosc = "ZUS" + typ;
                    warunki.Add(w3);


                    w4 = new cWarunek();
                    w4.m_sNazwaPola = "KODBLEDU";
                    w4.m_eOperator = eOperator.IGUAL;
                    w4.m_oWartosc = wiersz["NUMER"];
                    warunki.Add(w4);


                    // First looks for an exact match on field, block, document and error code.
                    wiersz2 = SlownikiXml.DajWierszW("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", warunki);
                    sWystapienie = "";

                    if (wiersz2 != null)
                    {
                        sWystapienie = wiersz2.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", "WYSTAPIENIE")].Value.ToString();
                    }
                    else
                    {

                        // The fallback drops the error-code condition and reuses the first three
                        // conditions. When neither lookup matches, the occurrence is left as an
                        // empty string.
                        warunki = new List<cWarunek>();
                        warunki.Add(w1);
                        warunki.Add(w2);
                        warunki.Add(w3);

                        wiersz3 = SlownikiXml.DajWierszW("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", warunki);
                        if (wiersz3 != null)
                        {
                            sWystapienie = wiersz3.Attributes[SlownikiXml.DajNazweKolumny("slU_WER_WYSTAPIENIA_BLEDY_MIEJSCA", "WYSTAPIENIE")].Value.ToString();
                        }
                    }

                    wiersz["WYSTAPIENIE"] = sWystapienie;
                }
                // These three columns are written for every row, whether or not POLE exists.
                wiersz["Typ"] = typ.ToString();
                wiersz["OPIS"] = sOpis;
                wiersz["Błąd"] = sStatus;

                int id = 0;
                // Non-numeric, zero or negative ids, and ids missing from m_Oddzial, leave the
                // branch name unset.
                int.TryParse(wiersz["Oddzial"].ToString(), out id);
                if (id > 0) { 
                    if(m_Oddzial.ContainsKey(id))
                        wiersz["Nazwa oddziału"] = m_Oddzial[id];
                }
            }

        }



        #endregion
    }

}
