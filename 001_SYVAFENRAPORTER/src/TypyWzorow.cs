namespace SYVAFEN.RAPORTER
{
    /// <summary>
    /// Type of a main record of the payer's database: the m.typ / BLAD_DOK.typ of rows that point
    /// at the payer or insured registry (Platn_ident, Ubezp_ident).
    /// </summary>
    public enum enTypGlownegoBaPlatnik
    {
        Platnik = 1,
        Ubezpieczony = 2,
    }

    /// <summary>
    /// Form codes of m.typ and BLAD_DOK.typ, taken from enTypDokumentuA1. UDZ2 and ZDA
    /// are the two forms kept in ZUSDRA2RCA2 (DRA2, RCA2).
    /// </summary>
    public enum enTypGl65Wzorow
    {
        ZDRA = Raporter.enTypDokumentuA1.DRA,
        ZRCA = Raporter.enTypDokumentuA1.RCA,
        ZRGA = Raporter.enTypDokumentuA1.RGA,
        ZRNA = Raporter.enTypDokumentuA1.RNA,
        ZRSA = Raporter.enTypDokumentuA1.RSA,
        ZRZA = Raporter.enTypDokumentuA1.RZA,
        ZAA = Raporter.enTypDokumentuA1.ZAA,
        ZBA = Raporter.enTypDokumentuA1.ZBA,
        ZCNA = Raporter.enTypDokumentuA1.ZCNA,
        ZCZA = Raporter.enTypDokumentuA1.ZCZA,
        ZFA = Raporter.enTypDokumentuA1.ZFA,
        ZIPA = Raporter.enTypDokumentuA1.ZIPA,
        ZIUA = Raporter.enTypDokumentuA1.ZIUA,
        ZPA = Raporter.enTypDokumentuA1.ZPA,
        ZUA = Raporter.enTypDokumentuA1.ZUA,
        ZWPA = Raporter.enTypDokumentuA1.ZWPA,
        ZWUA = Raporter.enTypDokumentuA1.ZWUA,
        ZZA = Raporter.enTypDokumentuA1.ZZA,
        IWA = Raporter.enTypDokumentuA1.IWA,
        ZSWA = Raporter.enTypDokumentuA1.ZSWA,
        ZOSW = Raporter.enTypDokumentuA1.OSW,
        ZRPA = Raporter.enTypDokumentuA1.RPA,
        ZRIA = Raporter.enTypDokumentuA1.RIA,
        UDZ2 = Raporter.enTypDokumentuA1.DRA2,
        ZDA = Raporter.enTypDokumentuA1.RCA2,
    }
}
