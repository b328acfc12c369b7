/*
 * P/Invoke declarations for crypt32 CRL handling. CertCreateCRLContext builds a context from
 * encoded CRL bytes, and CertAddCRLContextToStore puts it into a store. CertEnumCRLsInStore walks
 * a store's CRLs, and CertFreeCRLContext releases a context the caller owns. The structs mirror
 * the native layouts field by field, so a returned context pointer can be read with
 * Marshal.PtrToStructure into CRL_CONTEXT, and its pCrlInfo into CRL_INFO.
 */
using System;
using System.Runtime.InteropServices;

namespace CAPI
{
    // deklaracje funkcji i struktur crypt32.dll (listy CRL w magazynach certyfikatów)
    public static class WinCrypt32
    {
        // typy kodowania
        public const uint X509_ASN_ENCODING = 0x00000001;
        /// <summary>
        /// When a call takes both encodings, the two flags are ORed together, giving 0x00010001.
        /// </summary>
        public const uint PKCS_7_ASN_ENCODING = 0x00010000;

        // CRYPT_INTEGER_BLOB, CERT_NAME_BLOB, CRYPT_OBJID_BLOB
        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPTOAPI_BLOB
        {
            public uint cbData;
            public IntPtr pbData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_ALGORITHM_IDENTIFIER
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pszObjId;
            public CRYPTOAPI_BLOB Parameters;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRL_CONTEXT
        {
            public uint dwCertEncodingType;
            public IntPtr pbCrlEncoded;
            public int cbCrlEncoded;
            /// <summary>
            /// Points to a CRL_INFO that belongs to the context and is valid only until that
            /// context is freed.
            /// </summary>
            public IntPtr pCrlInfo;
            public IntPtr hCertStore;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRL_INFO
        {
            public uint dwVersion;
            public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
            public CRYPTOAPI_BLOB Issuer;
            public System.Runtime.InteropServices.ComTypes.FILETIME ThisUpdate;
            public System.Runtime.InteropServices.ComTypes.FILETIME NextUpdate;
            /// <summary>
            /// Number of entries in the array at rgCRLEntry; zero means the list revokes nothing.
            /// </summary>
            public uint cCRLEntry;
            public IntPtr rgCRLEntry;
            public uint cExtension;
            public IntPtr rgExtension;
        }

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertEnumCRLsInStore(IntPtr hCertStore, IntPtr pPrevCrlContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertCreateCRLContext(uint dwCertEncodingType, byte[] pbCrlEncoded, int cbCrlEncoded);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertAddCRLContextToStore(IntPtr hCertStore, IntPtr pCrlContext, uint dwAddDisposition, ref IntPtr ppStoreContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertFreeCRLContext(IntPtr pCrlContext);
    }
}
