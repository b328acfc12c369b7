/*
 * Gathers the connection settings that UpdateA1 uses for an update: the service address and the
 * proxy flag, host and port. PobierzUstawienia reads them, in a set order, from application
 * settings, then the product database over OLE DB, then the registry. The properties below expose
 * the results, so it must be called before they are read. Any failure is logged and not rethrown,
 * and the address always ends up with a value.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Diagnostics;
using SYVAFEN.AKTUALIZUJ.PP;
using P2Start.Properties;

namespace P2Start {
    class UstawieniaZBazyA1 {

		private LogPP log = new LogPP(null);
        private bool pobranoDanezBazy = false;
        private string m_AdresUslug;
        public string AdresUslug { get { return m_AdresUslug; } set { m_AdresUslug = value; } }
        private string m_UzyjProxy;
        /// <summary>
        /// True only when the stored value is exactly "1"; a missing value gives false.
        /// </summary>
        public bool UzyjProxy { get { return m_UzyjProxy=="1"; } }
        private string m_Proxy;
        public string Proxy { get { return m_Proxy; } }
        private string m_ProxyPort;
        /// <summary>
        /// Returns 0 when no port was read or it does not fit a ushort; for example, "70000" or
        /// "abc" give 0.
        /// </summary>
        public ushort ProxyPort { 
            get {
                ushort port;
                if (m_ProxyPort != null && ushort.TryParse(m_ProxyPort, out port)) {
                    return port;
                }
                return 0;
            }
        }

        /// <summary>
        /// Address priority runs as follows: the OpcjeAdresHttpEWD setting, then a payer-specific
        /// database row, then the registry value OpcjeAdresHttpAutoAlt, then the default setting of
        /// that name. Each later source is used only while the address is still null.
        /// </summary>
        public void PobierzUstawienia() {
            if (pobranoDanezBazy) return;
            try {
                // wczytaj domyślny z konfiguracji
                string adresUslugZKonfiguracji = Settings.Default.OpcjeAdresHttpEWD;
                if (adresUslugZKonfiguracji != null && adresUslugZKonfiguracji.Length > 0) {
                    m_AdresUslug = adresUslugZKonfiguracji;
                }

                string SqlText;
                object obj;

                ProductRegistryTools prt = new ProductRegistryTools();
                string ConnectionString = prt.GetProductConnectionString("A1");
                if (ConnectionString.Length == 0) {
                    log.WriteEntry(EventLogEntryType.Warning, "Brak ConnectionString");
                }
                RegistryKey keyWin32A1 = prt.GetProductRegKey("A1");
                object idPlatnika = prt.GetRegistryValue(keyWin32A1, @"Admin\Platnik");

                DbConnection conn = OleDbFactory.Instance.CreateConnection();
                try {
                    if (ConnectionString.Length > 0) {
                        try {
                            conn.ConnectionString = ConnectionString;
                            conn.Open();
                        }
                        catch (Exception exc) {
                            log.WriteEntry(EventLogEntryType.Error, exc);
                        }
                    }

                    if (conn.State == ConnectionState.Open) {
                        // Pobierz adres usługi
                        int idP;
                        // The payer id must parse as an int, so only its digits reach the query
                        // text. The stored value is taken only when it contains ";-1".
                        if (m_AdresUslug == null && idPlatnika != null && int.TryParse(idPlatnika.ToString(), out idP)) {
                            SqlText = "SELECT TOP 1 WARTOSC FROM PARAMETRY_PRZEKAZU WHERE NAZWA='OpcjeAdresHttpEWD' AND ID_PLATNIK=" + idP;
                            DbCommand cmd = conn.CreateCommand();
                            try {
                                cmd.CommandText = SqlText;
                                obj = cmd.ExecuteScalar();
                                if (obj != null && obj.ToString().Contains(@";-1")) {
                                    m_AdresUslug = obj.ToString();
                                }
                            }
                            finally {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }
                        }

                        // Pobierz użycie proxy
                        SqlText = "SELECT TOP 1 WARTOSC FROM PARAMETRY WHERE NAZWA='HTTPUzyjProxy'";
                        DbCommand cmd1 = conn.CreateCommand();
                        try {
                            cmd1.CommandText = SqlText;
                            obj = cmd1.ExecuteScalar();
                            if (obj != null) {
                                m_UzyjProxy = obj.ToString();
                            }
                        }
                        finally {
                            if (cmd1 != null) ((IDisposable)cmd1).Dispose();
                        }

                        // Pobierz adres proxy
                        SqlText = "SELECT TOP 1 WARTOSC FROM PARAMETRY WHERE NAZWA='HTTPProxy'";
                        DbCommand cmd2 = conn.CreateCommand();
                        try {
                            cmd2.CommandText = SqlText;
                            obj = cmd2.ExecuteScalar();
                            if (obj != null) {
                                m_Proxy = obj.ToString();
                            }
                        }
                        finally {
                            if (cmd2 != null) ((IDisposable)cmd2).Dispose();
                        }

                        // Pobierz port proxy
                        SqlText = "SELECT TOP 1 WARTOSC FROM PARAMETRY WHERE NAZWA='HTTPPort'";
                        DbCommand cmd3 = conn.CreateCommand();
                        try {
                            cmd3.CommandText = SqlText;
                            obj = cmd3.ExecuteScalar();
                            if (obj != null) {
                                m_ProxyPort = obj.ToString();
                            }
                        }
                        finally {
                            if (cmd3 != null) ((IDisposable)cmd3).Dispose();
                        }
                    }

                    // pobierz z rejestru
                    if (m_AdresUslug == null) {
                        obj = prt.GetRegistryValue(keyWin32A1, @"Parametry\OpcjeAdresHttpAutoAlt");
                        if (obj != null && obj.ToString().Trim().Length > 0) {
                            m_AdresUslug = obj.ToString();
                        }
                    }
                }
                finally {
                    if (conn != null) ((IDisposable)conn).Dispose();
                }
            }
            catch (Exception ew) {
                // Exceptions from settings, registry or database access end the lookup here but
                // are not rethrown, so the default below still fills the address.
                log.WriteEntry(ew);
            }
            // pobierz domyślny
            if (m_AdresUslug == null) {
                m_AdresUslug = Settings.Default.OpcjeAdresHttpAutoAlt;
            }
        }
    }
}
