/*
 * Opens a database connection for a report run and hands off to PrzygotujPlikRaportu to write a
 * time-stamped report file. RAPORT sends type "1" to RaportBLedow. RaportBLedow works out the
 * provider, prepares the output folder and file name, and builds and opens m_Connection through
 * CreateConnection, which runs CreateConnectionString and then CreateFactory. For SQL Server it
 * reads the server version and 'remote query timeout' through UstawCommandTimeout and then reopens
 * with a rebuilt string. Later command creation depends on the shared flags msSQL, msAccess and
 * WersjaSQL, so the order of these calls matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using OfficeOpenXml;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Data;
using System.Text;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace SYVAFEN.RAPORTER
{
    public partial class Raporter : IRaporter
    {

        /// <summary>
        /// Shared connection that PobierzListeOddzialow reads through directly and UtworzCommand
        /// may reuse; RaportBLedow replaces it on each run.
        /// </summary>
        DbConnection m_Connection = null;

        /// <summary>
        /// These flags are only ever set to true in this code, by CreateFactory and RaportBLedow,
        /// so once set they stay set for the instance.
        /// </summary>
        private bool msAccess = false;
        private bool msSQL = false;
        /// <summary>
        /// Major server version parsed from ServerVersion; it stays 0 until UstawCommandTimeout
        /// runs, which keeps MultipleActiveResultSets off and makes UtworzCommand open a fresh
        /// connection per command.
        /// </summary>
        private int WersjaSQL = 0;
        /// <summary>
        /// Static, so one value is shared by every Raporter instance.
        /// </summary>
        private static string m_lokalizacjaXSL = null;
        /// <summary>
        /// Rewritten string kept so UtworzCommand can open a copy of m_Connection with the same
        /// settings.
        /// </summary>
        private string m_ConnectionString = null;

        public System.Data.Common.DbConnection Connection
        {
            get
            {
                return m_Connection;
            }
            set
            {
                m_Connection = value;
            }
        }

        public bool RAPORTTEST()
        {
            return true;
        }


        public static string LokalizacjaKataloguXSL
        {
            get
            {
                return m_lokalizacjaXSL;


            }
            set
            {
                m_lokalizacjaXSL = value;
            }
        }


        /// <summary>
        /// Invalid file-name characters include the path separators, so only bare file names may be
        /// passed; for example "a:b?.txt" becomes "ab.txt".
        /// </summary>
        private static string WyczyscZnaki(string SciezkaPlik)
        {
            string re = "[" + Regex.Escape(new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars())) + "]";
            Regex reg = new Regex(re);
            SciezkaPlik = reg.Replace(SciezkaPlik, "");
            return SciezkaPlik.Trim();
        }

        /// <summary>
        /// SqlClient rejects the OLE DB "provider" keyword, so for SQLOLEDB or MSOLEDBSQL strings a
        /// new string is built from only the data source, catalog, security, user id, password and
        /// Persist Security Info keys, and every other key is dropped. Builder keys are
        /// case-insensitive, so "password" and "Password" refer to the same entry. Any other string
        /// comes back in normalized form with its provider kept.
        /// </summary>
        private String CreateConnectionString(String iConnectionString)
        {
            System.Data.Common.DbConnectionStringBuilder Builder = new System.Data.Common.DbConnectionStringBuilder();
            Builder.ConnectionString = iConnectionString;
            object o_provider;
            if (Builder.TryGetValue("provider", out o_provider))
            {
                if (o_provider.ToString().Trim().ToUpper().StartsWith("SQLOLEDB")
                    || o_provider.ToString().Trim().ToUpper().StartsWith("MSOLEDBSQL"))
                {
                    Builder["provider2"] = Builder["provider"];
                    Builder.Remove("provider");
                    System.Data.Common.DbConnectionStringBuilder b = new System.Data.Common.DbConnectionStringBuilder();
                    if (Builder.ContainsKey("data source"))
                    {
                        b["data source"] = Builder["data source"];
                    }
                    if (Builder.ContainsKey("initial catalog"))
                    {
                        b["initial catalog"] = Builder["initial catalog"];
                    }
                    if (Builder.ContainsKey("integrated security"))
                    {
                        b["integrated security"] = Builder["integrated security"];
                    }
                    if (Builder.ContainsKey("user id"))
                    {
                        b["user id"] = Builder["user id"];
                    }
                    if (Builder.ContainsKey("password"))
                    {
                        b["Password"] = Builder["Password"];
                    }
                    if (Builder.ContainsKey("Persist Security Info"))
                    {
                        b["Persist Security Info"] = Builder["Persist Security Info"];
                    }
                    // MultipleActiveResultSets is added only once WersjaSQL is known to be 9 or
                    // higher, so on the first call, before UstawCommandTimeout, it is never added.
                    if (WersjaSQL>=9)
                    {
                        if (Builder.ContainsKey("MultipleActiveResultSets"))
                        {
                            b["MultipleActiveResultSets"] = "true";
                        }
                        else
                        {
                            b.Add("MultipleActiveResultSets", "true");
                        }
                    }
                    return b.ConnectionString;
                }
            }
            return Builder.ConnectionString;
        }

        /// <summary>
        /// A string from CreateConnectionString has already lost its SQL Server provider, so such a
        /// string is recognised here by the no-provider branch. For example "Data
        /// Source=srv;Initial Catalog=db" selects SqlClient, while "Data Source=rep.sqlite" or
        /// ":memory:" selects SQLite. A Jet provider keeps its keyword and selects OleDb.
        /// </summary>
        private DbProviderFactory CreateFactory(String iConnectionString = null)
        {
            Object factory = null;
            DbProviderFactory providerFactory = null;

            if (iConnectionString != null)
            {
                System.Data.Common.DbConnectionStringBuilder Builder = new System.Data.Common.DbConnectionStringBuilder();
                Builder.ConnectionString = iConnectionString;
                object o_provider;
                if (Builder.TryGetValue("provider", out o_provider))
                {
                    if (o_provider.ToString().ToUpper().StartsWith("SQLOLEDB")
                        || o_provider.ToString().ToUpper().StartsWith("MSOLEDBSQL"))
                    {
                        msSQL = true;
                    }
                    if (o_provider.ToString().ToUpper().StartsWith("MICROSOFT.JET.OLEDB"))
                    {
                        msAccess = true;
                    }
                }
                else
                {
                    object o_datasource;
                    if (Builder.TryGetValue("data source", out o_datasource))
                    {
                        if (o_datasource.ToString().ToLower() != ":memory:" &&
                            !o_datasource.ToString().EndsWith(".sqlite"))
                        {
                            msSQL = true;
                        }
                    }
                }
            }

            // msSQL takes precedence over msAccess. A flag left from an earlier call still applies
            // even when the current string would not set it.
            if (msSQL)
            {
                factory = System.Data.SqlClient.SqlClientFactory.Instance;
            }
            else if (msAccess)
            {
                factory = System.Data.OleDb.OleDbFactory.Instance;
            }
            else
            {
                factory = Mono.Data.Sqlite.SqliteFactory.Instance;
            }

            providerFactory = factory as DbProviderFactory;
            return providerFactory;
        }

        /// <summary>
        /// The connection comes back unopened and without a ConnectionString, so callers must
        /// assign the string themselves, as RaportBLedow and UtworzCommand do.
        /// </summary>
        public DbConnection CreateConnection(String iConnectionString = null)
        {
            iConnectionString = CreateConnectionString(iConnectionString);
            DbProviderFactory iFactory = CreateFactory(iConnectionString);
            DbConnection connection = iFactory.CreateConnection();

            return connection;
        }

        /// <summary>
        /// Must run on an open SQL Server connection. For a ServerVersion such as "15.00.2000",
        /// WersjaSQL becomes 15. Column 3 of sp_configure is config_value, and it only raises
        /// RAPORT_CommandTimeOut, never lowers it. Any failure, such as missing permission or a
        /// parse error, sets 1200 instead.
        /// </summary>
        private void UstawCommandTimeout()
        {
            try
            {
                string[] wersja = m_Connection.ServerVersion.Split('.');
                WersjaSQL = int.Parse(wersja[0]);

                DbCommand cmd =m_Connection.CreateCommand();
                cmd.CommandText="EXEC sp_configure 'remote query timeout'";
                DbDataReader w = cmd.ExecuteReader();
                w.Read();
                if (w.HasRows)
                {
                    object a = w.GetValue(3);
                    if (a != null && a.ToString() != "")
                    {
                        int to = w.GetInt32(3);
                        if (to > RAPORT_CommandTimeOut)
                        {
                            RAPORT_CommandTimeOut = to;
                        }
                    }      
                }
                w.Close();
            }
            catch (Exception )
            {
                RAPORT_CommandTimeOut = 1200;
            }
        }

        

        /// <summary>
        /// Only TypRaportu "1" produces a report. An unknown type or a success returns "", and any
        /// exception becomes "BLAD" followed by its message.
        /// </summary>
        public string RAPORT(String NazwaPliku, String TypRaportu, int ID_PL_ZUS, int ID, int ID_1, String ConnectionString)
        {
            try
            {

               if (TypRaportu == "1")
               {
                return RaportBLedow(NazwaPliku, ID_PL_ZUS, ID, 0, ConnectionString);
               }
            }
            catch (Exception ex)
            {
                    return "BLAD" + ex.Message;

            }
            return "";
        }//public void RAPORT

        
        /// <summary>
        /// Timeouts are only raised, never lowered. It always returns true.
        /// </summary>
        private bool UstawCommandTimeOut(DbCommand DB)
        {
            if (DB.CommandTimeout < RAPORT_CommandTimeOut)
            {
                DB.CommandTimeout = RAPORT_CommandTimeOut;
            }
            return true;
        }

        /// <summary>
        /// Unless NoweConne is true, Access and SQL Server 9 or higher reuse the given connection
        /// and open it if it is closed. Every other case, including SQLite and an unknown version
        /// of 0, opens a separate connection for each command so readers do not share one
        /// connection without MARS. Nothing here closes that connection. With NoweConne true the
        /// connection is used as given and is not opened.
        /// </summary>
        private DbCommand UtworzCommand(DbConnection Connection, bool NoweConne = false)
        {
            if (!NoweConne)
            {

                if (!msAccess && WersjaSQL < 9)
                {
                    string cs = (Connection == m_Connection && m_ConnectionString != null) ? m_ConnectionString : Connection.ConnectionString;
                    DbConnection iConnection = CreateConnection(cs);
                    iConnection.ConnectionString = cs;
                    iConnection.Open();
                    DbCommand c = iConnection.CreateCommand();
                    UstawCommandTimeOut(c);
                    return c;
                }
                else
                {
                    if (Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Connection.Open();
                    }

                    DbCommand cx = Connection.CreateCommand();
                    UstawCommandTimeOut(cx);
                    return cx;
                }
            }
            else
            {
                DbCommand cx2 = Connection.CreateCommand();
                UstawCommandTimeOut(cx2);
                return cx2;
            }
        }

        /// <summary>
        /// m_Connection must already be open. The list is cleared first so repeated runs do not
        /// keep old branches.
        /// </summary>
        public void PobierzListeOddzialow()
        {
            m_Oddzial.Clear();

            DbCommand cmd = m_Connection.CreateCommand();
            cmd.CommandText = "select ID,NAZWAODDZIAL from Lista_Oddzial";
            DbDataReader r=cmd.ExecuteReader();

            while(r.Read())
            {
                m_Oddzial.Add(r.GetInt32(0), r.GetString(1));
            }
            r.Close();
        
        }

        /// <summary>
        /// The flags are set from the raw string before the connection exists. A path with no
        /// directory part gives an empty directory name, which CreateDirectory rejects, and RAPORT
        /// reports that error.
        /// </summary>
        public string RaportBLedow(String path, int ID_PL_ZUS, int ID, int ID_1, String ConnectionString)
        {
            System.Data.Common.DbConnectionStringBuilder Builder = new System.Data.Common.DbConnectionStringBuilder();
            Builder.ConnectionString = ConnectionString;
            object o_provider;
            if (Builder.TryGetValue("provider", out o_provider))
            {
                if (o_provider.ToString().ToUpper().StartsWith("SQLOLEDB")
                    || o_provider.ToString().ToUpper().StartsWith("MSOLEDBSQL"))
                {
                    msSQL = true;
                }
                if (o_provider.ToString().ToUpper().StartsWith("MICROSOFT.JET.OLEDB"))
                {
                    msAccess = true;
                }
            }

            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            DirectoryInfo newDir = new DirectoryInfo(Path.GetDirectoryName(path));
            string LOGFILE = WyczyscZnaki(System.DateTime.Now.ToString("yyyy_MM_dd_HH") + "__log_KL_IMIR.txt");
            // The first connection is built while WersjaSQL is still 0, so it has no
            // MultipleActiveResultSets.
            m_Connection = CreateConnection(ConnectionString);
            m_ConnectionString = CreateConnectionString(ConnectionString);
            m_Connection.ConnectionString = m_ConnectionString;
            if (m_Connection.State == System.Data.ConnectionState.Open)
            {
                m_Connection.Close();
            }
            m_Connection.Open();
            // Once the server version is known, the string is rebuilt and the connection reopened;
            // with version 15 the new string gains MultipleActiveResultSets=true.
            if (msSQL)
            {
                UstawCommandTimeout();
                m_Connection.Close();
                m_ConnectionString = CreateConnectionString(ConnectionString);
                m_Connection.ConnectionString = m_ConnectionString;
                m_Connection.Open();
            }

            PobierzListeOddzialow();

            string katalog = newDir.ToString();
            string ext = System.IO.Path.GetExtension(path);
            string wfilename = System.IO.Path.GetFileNameWithoutExtension(path);
            // The extension keeps its dot, so "raport.xlsx" becomes "raport" plus
            // "_yyyy_MM_dd_HH_mm" plus "_.xlsx", which ends in "_.xlsx".
            wfilename = WyczyscZnaki(wfilename + System.DateTime.Now.ToString("_yyyy_MM_dd_HH_mm") + "_" + ext);

            // A run in the same minute produces the same name, so the earlier file is deleted
            // before the new report is written.
            if (System.IO.File.Exists(System.IO.Path.Combine(katalog,wfilename)))
            {
                System.IO.File.Delete(System.IO.Path.Combine(katalog, wfilename));
            }

            PrzygotujPlikRaportu(katalog, ext, wfilename, ID);
            return "";
        }
    }
}
