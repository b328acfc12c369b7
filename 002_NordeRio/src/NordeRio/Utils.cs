/*
 * Stateless helpers with no shared state: deriving a file name from a URI, raw string-to-byte
 * conversion, time-window and file-age checks, array comparison and chunked stream copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Cms;

namespace NordeRio
{
    public static class Utils
    {
        public static string GetFileNameFrom(Uri uri)
        {
            var ret = Path.GetFileName(uri.LocalPath);
            // The check lowercases first, so "/data/List.XML" keeps its name while "/data/list"
            // becomes "list.xml".
            if (!ret.ToLower().EndsWith(".xml")) ret += ".xml";
            return ret;
        }

        public static byte[] GetBytesFromString(string str)
        {
            // encode String to byteArray
            byte[] encodedBytes = new byte[str.Length * sizeof(char)];

            // Copies the raw UTF-16 code units in the platform's byte order, with no encoding step
            // or terminator, so "AB" gives 4 bytes.
            Buffer.BlockCopy(str.ToCharArray(), 0, encodedBytes, 0, encodedBytes.Length);

            return encodedBytes;
        }

        public static bool NowBetween(DateTime fromdt, DateTime todt)
        {
            bool ret = false;
            DateTime now = DateTime.Now;

            // Both bounds are exclusive and compared against local time, so a call at exactly
            // fromdt returns false.
            if (now > fromdt && now < todt) ret = true;

            return ret;
        }

        public static bool ArraysEqual<T>(T[] a1, T[] a2)
        {
            // The same reference, including both null, counts as equal; after that, a single null,
            // a length difference or any unequal element under the default comparer fails.
            if (a1 == a2)
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a1.Length; i++)
            {
                if (!comparer.Equals(a1[i], a2[i])) return false;
            }
            return true;
        }

        public static bool TSLNotify(string strDirectory)
        {
            var fileName = Path.Combine(strDirectory, TSL.EUTSLName);
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                var myFile = new FileInfo(fileName);
                var date = DateTime.Now - myFile.LastWriteTime;
                // Returns false only for a file written under four hours ago; a missing file, a
                // file 5 hours old or a future timestamp gives true.
                if (date.TotalHours >= 0 && date.TotalHours < 4)
                    return false;
            }
            return true;
        }

        public static void CopyStream(Stream source, Stream destination)
        {
            byte[] buffer = new byte[0x1000];

            if (source == null)
            {
                throw new ArgumentNullException("Strumień źródłowy jest pusty.");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("Strumień docelowy jest pusty.");
            }

            bool next = true;
            // Reads 4096-byte chunks until Read returns 0, then flushes once; neither stream is
            // closed or rewound.
            while (next)
            {
                int count = source.Read(buffer, 0, buffer.Length);
                if (count > 0)
                {
                    destination.Write(buffer, 0, count);
                }
                else
                {
                    destination.Flush();
                    next = false;
                }
            }
        }
    }
}
