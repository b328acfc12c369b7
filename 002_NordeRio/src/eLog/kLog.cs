/*
 * Appends log entries to one text file in the temporary folder. Every public method ends in
 * Zapisz, including the kLogExt wrappers that fix the type to Funkcja. Zapisz formats the line and
 * appends it under a lock. Any failure while formatting or writing is swallowed, so logging cannot
 * break the caller but can lose entries without notice.
 */
using System;
using System.IO;
using System.Threading;

namespace eLog
{
    /// <summary>
    /// The logger of the program's parts: every entry is one line of one plain text file
    /// (eLog.log in the temporary folder). Writing never throws to the caller.
    /// </summary>
    public class kLog
    {
        /// <summary>
        /// The member name is written into each line as the entry's type.
        /// </summary>
        public enum kTyp
        {
            Funkcja,
            DEBUG,
            THREAD,
            LOCAL,
            BACK
        }

        /// <summary>
        /// Static lock that serialises appends from this process's threads so their lines do not
        /// interleave.
        /// </summary>
        private static readonly object m_Blokada = new object();

        /// <summary>
        /// Computed once, when the class is first used, from the process's temporary folder.
        /// </summary>
        private static readonly string m_Plik = Path.Combine(Path.GetTempPath(), "eLog.log");

        public static void WriteStart(kTyp Typ, string Funkcja)
        {
            // With Tekst null, nothing follows the colon on START and STOP lines.
            Zapisz(Typ, Funkcja, "START", null);
        }

        public static void WriteStop(kTyp Typ, string Funkcja)
        {
            Zapisz(Typ, Funkcja, "STOP", null);
        }

        public static void WriteInfo(kTyp Typ, string Funkcja, string Tekst)
        {
            Zapisz(Typ, Funkcja, "INFO", Tekst);
        }

        public static void WriteWarn(kTyp Typ, string Funkcja, string Tekst)
        {
            Zapisz(Typ, Funkcja, "WARN", Tekst);
        }

        public static void WriteError(kTyp Typ, string Funkcja, string Tekst)
        {
            Zapisz(Typ, Funkcja, "ERROR", Tekst);
        }

        public static void WritePar(kTyp Typ, string Funkcja, string Nazwa, string Wartosc)
        {
            Zapisz(Typ, Funkcja, "PAR", Nazwa + " = " + Wartosc);
        }

        public static void WriteInfoPar(kTyp Typ, string Funkcja, string Nazwa, string Wartosc)
        {
            Zapisz(Typ, Funkcja, "INFO", Nazwa + " = " + Wartosc);
        }

        // The value written on a line of its own (long values: lists of addresses, subjects).
        public static void WriteInfoParN(kTyp Typ, string Funkcja, string Nazwa, string Wartosc)
        {
            // The entry then takes two lines of the file, the second starting with a tab.
            Zapisz(Typ, Funkcja, "INFO", Nazwa + " =" + Environment.NewLine + "\t" + Wartosc);
        }

        private static void Zapisz(kTyp Typ, string Funkcja, string Rodzaj, string Tekst)
        {
            try
            {
                // A line holds local time with milliseconds, the thread id in brackets, the type,
                // the kind, then the function and text. For example, on thread 7,
                // WriteInfoPar(Funkcja, "Podpisz", "n", "3") ends in "[7] Funkcja INFO Podpisz: n
                // = 3".
                string linia = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3} {4}: {5}", DateTime.Now,
                    Thread.CurrentThread.ManagedThreadId, Typ, Rodzaj, Funkcja, Tekst);
                lock (m_Blokada)
                {
                    File.AppendAllText(m_Plik, linia + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// The logger's short form for the COM classes: the entries of kLog with the type Funkcja.
    /// </summary>
    public static class kLogExt
    {
        public static void WriteStart(string Funkcja)
        {
            kLog.WriteStart(kLog.kTyp.Funkcja, Funkcja);
        }

        public static void WriteStop(string Funkcja)
        {
            kLog.WriteStop(kLog.kTyp.Funkcja, Funkcja);
        }

        public static void WriteInfo(string Funkcja, string Tekst)
        {
            kLog.WriteInfo(kLog.kTyp.Funkcja, Funkcja, Tekst);
        }

        public static void WriteError(string Funkcja, string Tekst)
        {
            kLog.WriteError(kLog.kTyp.Funkcja, Funkcja, Tekst);
        }

        public static void WriteException(string Funkcja, Exception ex)
        {
            // The stack trace follows the message on new lines, so one exception entry spans
            // several lines of the file.
            kLog.WriteError(kLog.kTyp.Funkcja, Funkcja, ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
        }

        public static void WriteInfoPar(string Funkcja, string Nazwa, string Wartosc)
        {
            kLog.WriteInfoPar(kLog.kTyp.Funkcja, Funkcja, Nazwa, Wartosc);
        }

        public static void WritePar(string Funkcja, string Nazwa, string Wartosc)
        {
            kLog.WritePar(kLog.kTyp.Funkcja, Funkcja, Nazwa, Wartosc);
        }

        public static void WritePar(string Funkcja, string Nazwa, bool Wartosc)
        {
            // A bool is written as True or False.
            kLog.WritePar(kLog.kTyp.Funkcja, Funkcja, Nazwa, Convert.ToString(Wartosc));
        }

        public static void WritePar(string Funkcja, string Nazwa, int Wartosc)
        {
            kLog.WritePar(kLog.kTyp.Funkcja, Funkcja, Nazwa, Convert.ToString(Wartosc));
        }
    }
}
