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
    /// Form codes of m.typ and BLAD_DOK.typ; the same numbers as enTypDokumentuA1. UDZ2 and ZDA
    /// are the two forms kept in ZUSDRA2RCA2 (DRA2, RCA2).
    /// </summary>
    public enum enTypGl65Wzorow
    {
        ZDRA = 4,
        ZRCA = 5,
        ZRGA = 6,
        ZRNA = 7,
        ZRSA = 8,
        ZRZA = 9,
        ZAA = 10,
        ZBA = 11,
        ZCNA = 12,
        ZCZA = 13,
        ZFA = 14,
        ZIPA = 15,
        ZIUA = 16,
        ZPA = 17,
        ZUA = 18,
        ZWPA = 19,
        ZWUA = 20,
        ZZA = 21,
        IWA = 23,
        ZSWA = 25,
        ZOSW = 26,
        ZRPA = 27,
        ZRIA = 28,
        UDZ2 = 29,
        ZDA = 30,
    }
}
