/*
 * Declares a dual COM interface, reachable both through its vtable and late-bound through
 * IDispatch by each member's fixed dispatch ID; the GUID fixes the identity that registered
 * clients bind to.
 */
using System;
using System.Runtime.InteropServices;
namespace NordeRio
{
    /// <summary>
    /// Uchwyt TSL.
    /// </summary>
    [Guid("60E246D2-B0B8-4A31-A318-05B2E867C635"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INordeRioTSL
    {
        [DispId(1)]
        bool UstawParametry(
            string Adres_EUTSL,
            int Timeout,
            bool UseProxy,
            string SerwerProxyHttp,
            string SerwerProxyHttpUzytkownik,
            string SerwerProxyHttpHaslo,
            string TSLFolder
            );
        [DispId(2)]
        string OstatniKomunikatBladu();
        [DispId(3)]
        bool ZnajdzLancuchDlaCertyfikatuNaTSL(byte[] Certyfikat);
        [DispId(4)]
        bool ZnajdzLancuchDlaCertyfikatuNaTSLCicho(byte[] Certyfikat);
        [DispId(5)]
        int PobierzLiczbęCertyfikatow();
        [DispId(6)]
        byte[] PobierzCertyfikat(int iIndex);
        /// <summary>
        /// The two out parameters surface to COM clients as by-reference arguments alongside the
        /// boolean return.
        /// </summary>
        [DispId(7)]
        bool KwalifikacjaCertyfikatu(
            byte[] Certyfikat,
            out bool bKwalifikowany,
            out bool bCA
            );
        [DispId(8)]
        bool AktualizujTSL();
        [DispId(9)]
        void BlokujWiadomosci(bool bBlokada);
        /// <summary>
        /// An overload of the DispId 8 method; its own dispatch ID lets late-bound callers reach
        /// it, since IDispatch cannot separate overloads by name.
        /// </summary>
        [DispId(10)]
        bool AktualizujTSL(string sFiltr);
    }
}
