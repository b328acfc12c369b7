/*
 * Writes diagnostic entries, each a brace-delimited block of quoted key/value lines, to a
 * timestamped temp file and to the console; Error entries also go to the Windows event log.
 * Messages are flattened recursively, so arrays and other object sequences come out one item per
 * line. Logging calls swallow their own failures instead of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace SYVAFEN.AKTUALIZUJ.PP
{
    class LogPP
    {
        private static readonly string tempLogNazwaPliku;
        private static readonly string tempLogDir;
        private EventLog m_log = new EventLog();

        /// <summary>
        /// Runs once per AppDomain, so all instances in a domain share one file,
        /// pp_&lt;date&gt;_&lt;time&gt;_&lt;ms&gt;.log under A1AKT in the temp directory, and the
        /// shadow domain gets its own file.
        /// </summary>
        static LogPP()
        {
            tempLogDir = Path.Combine(Path.GetTempPath(), "A1AKT");
            tempLogNazwaPliku = Path.Combine(tempLogDir, "pp_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".log");
        }

        public System.Diagnostics.EventLog Log
        {
            get { return m_log; }
            set { m_log = value; }
        }
        /// <summary>
        /// A null source falls back to a fixed default name used for event log entries.
        /// </summary>
        public LogPP(string i_source = null)
        {
            if (i_source == null)
                i_source = "Płatnik";
            m_log.Source = i_source;
        }

        public void WriteEntry(params object[] i_komunikat)
        {
            WriteEntry(EventLogEntryType.Information, i_komunikat);
        }

        public void WriteEntry(Exception i_ex)
        {
            WriteEntry(EventLogEntryType.Error, i_ex);
        }

        /// <summary>
        /// Only Error entries reach the event log; other types go only to the temp file and the
        /// console.
        /// </summary>
        public void WriteEntry(EventLogEntryType i_typ = EventLogEntryType.Information, params object[] i_komunikat)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder(1024);

                //opracowanie tekstu wyjsciowego
                stringBuilder.AppendLine("{");
                stringBuilder.AppendFormat("\"Date\":\"{0}\"\n", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss:ffff"));
                stringBuilder.AppendFormat("\"ExecutingAssembly\":\"{0}\"\n", Assembly.GetExecutingAssembly().GetName().Name);
                stringBuilder.AppendFormat("\"CallingAssembly\":\"{0}\"\n", Assembly.GetCallingAssembly().GetName().Name);
                stringBuilder.AppendFormat("\"EntryAssembly\":\"{0}\"\n", Assembly.GetEntryAssembly().GetName().Name);

                string strKomunikaty = "";
                foreach (object obj in i_komunikat)
                {
                    strKomunikaty += ZapiszParam(obj);
                }

                stringBuilder.AppendFormat("\"Message\":\"{0}\"\n", strKomunikaty);
                stringBuilder.AppendLine("}");

                //zapis tekstu do pliku
                try
                {
                    WriteTemp(stringBuilder);
                    Console.WriteLine(stringBuilder);
                }
                catch { }


                //zapis błędu do zdarzeń
                if (i_typ == EventLogEntryType.Error)
                {
                    m_log.WriteEntry(stringBuilder.ToString(), i_typ);
                    strKomunikaty = strKomunikaty + "Szczegóły w pliku: " + tempLogNazwaPliku + "\r\n";
                }
            }
            catch
            { }
        }

        private string ZapiszParam(object i_obj)
        {
            string strTemp = "";

            // A string[] passes this test through array covariance, but a string does not, since
            // char is a value type, so text is written whole rather than per character.
            if (i_obj is IEnumerable<object>)
            {
                IEnumerable<object> IObj = i_obj as System.Collections.Generic.IEnumerable<object>;
                if (IObj != null)
                    foreach (object obj in IObj)
                    {
                        strTemp += ZapiszParam(obj) + "\n";

                    }
            }
            else
            {
                strTemp += i_obj.ToString() + "\n";
             }

            return strTemp;

        }

        public void WriteTemp(string i_tekst)
        {

            WriteTemp(new StringBuilder(i_tekst));
          
        }

        /// <summary>
        /// Creates the directory on every call and reopens the file in append mode, so entries from
        /// separate calls build up in order.
        /// </summary>
        public void WriteTemp(StringBuilder i_string)
        {
            try
            {
                Directory.CreateDirectory(tempLogDir);
                using (StreamWriter stream = File.AppendText(tempLogNazwaPliku))
                {
                    stream.WriteLine(i_string);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
