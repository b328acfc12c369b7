/*
 * Starts the application in two passes. A first pass runs the real work again, either by starting
 * a sibling executable named after this one plus v4 or by rerunning this assembly in a
 * shadow-copying AppDomain with /shadow appended. The second pass is recognised by shadow copying
 * or by that argument. It tidies registry settings, checks the system and .NET version, shows the
 * updater form and stores service addresses read from an XML dictionary. Flags live in s_args and
 * are tested by substring, while the assembly's file name decides whether it acts as the v4
 * variant. A -1 from the second pass ends the first pass with -1; otherwise, when started with no
 * arguments and not as the v4 variant, the first pass finally launches p2.exe.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using SYVAFEN.AKTUALIZUJ.PP;
using System.Reflection;
using P2Start.Properties;
using System.Runtime.InteropServices;
using System.Xml;
using System.Threading;


namespace P2Start
{

    static class Program
    {
        /// <summary>
        /// Shared by every step running in this domain; because LogPP fixes its file name per
        /// domain, all entries from one pass land in the same temp file.
        /// </summary>
        private static SYVAFEN.AKTUALIZUJ.PP.LogPP log = new SYVAFEN.AKTUALIZUJ.PP.LogPP();

        /// <summary>
        /// Stays null until Main stores its arguments, so every flag property returns false before
        /// that.
        /// </summary>
        private static string[] s_args = null;

        private static string assemblyImageRuntimeVersion = null;

        [DllImport("User32", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("User32.DLL")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private const int SW_SHOW = 5;
        private const int SW_MINIMIZE = 6;
        private const int SW_RESTORE = 9;



        /// <summary>
        /// Major part of the runtime version the entry assembly was built for, cached after the
        /// first read: an image version of v4.0.30319 splits on dots to give v4. Main compares it
        /// with "v2" to single out builds for the older runtime.
        /// </summary>
        public static string AssemblyImageRuntimeVersion
        {
            get
            {
                if (assemblyImageRuntimeVersion == null)
                {
                    var runtimeVersionPart = Assembly.GetEntryAssembly().ImageRuntimeVersion.Split('.');
                    assemblyImageRuntimeVersion = runtimeVersionPart[0];
                }
                return assemblyImageRuntimeVersion;
            }
        }

        /// <summary>
        /// Major version of the runtime actually executing, for example 4 when a v2-built image
        /// runs on CLR 4; Main pairs it with AssemblyImageRuntimeVersion to detect that case.
        /// </summary>
        public static int RuntimeVersion
        {
            get { return Environment.Version.Major; }
        }
        /// <summary>
        /// True unless the assembly file name contains v4; with such a name Main never starts
        /// p2.exe itself.
        /// </summary>
        public static bool bUruchomProgramPlatnik
        {
            get
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                string strAssemblyPath = assembly.Location;
                string strAssemblyNazwaPliku = Path.GetFileNameWithoutExtension(strAssemblyPath);

                //nie uruchamia się płatnika tylko uaktualniacz. Płatnika urchomi się później
                return !strAssemblyNazwaPliku.Contains("v4");

            }
        }
        /// <summary>
        /// Exact opposite of bUruchomProgramPlatnik; ZerujDatePobraniaPakietu uses it to force the
        /// package dates to be blanked.
        /// </summary>
        public static bool bPakietX
        {
            get
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                string strAssemblyPath = assembly.Location;
                string strAssemblyNazwaPliku = Path.GetFileNameWithoutExtension(strAssemblyPath);

                return strAssemblyNazwaPliku.Contains("v4");

            }
        }

        /// <summary>
        /// Case-insensitive substring test over all arguments joined with CR/LF. A match at index 0
        /// is not counted, so ["/startonlyservice"] matches at index 1 but a bare first argument
        /// "startonlyservice" does not. ForceUpdate takes precedence.
        /// </summary>
        public static bool StartOnlyService
        {
            get
            {
                if (s_args == null) return false;

                // jeśli argument /forceupdate to nie zwracam true
                if (ForceUpdate) return false;

                string argsString = String.Join("\r\n", s_args);
                return argsString.ToLower().IndexOf("startonlyservice") > 0;
            }
        }

        /// <summary>
        /// Same joined-string test; ["/forceupdate"] finds the word at index 1 and returns true.
        /// </summary>
        public static bool ForceUpdate
        {
            get
            {
                if (s_args == null) return false;
                string argsString = String.Join("\r\n", s_args);
                return argsString.ToLower().IndexOf("forceupdate") > 0;
            }
        }


        /// <summary>
        /// True in the pass started by ShadowExecutable.Run, which appends /shadow to the
        /// arguments.
        /// </summary>
        public static bool Shadow
        {
            get
            {
                if (s_args == null) return false;

                string argsString = String.Join("\r\n", s_args);
                return argsString.ToLower().IndexOf("shadow") > 0;
            }
        }


        /// <summary>
        /// True inside the domain created by ShadowExecutable.Run, because its setup turns shadow
        /// copying on.
        /// </summary>
        public static bool ShadowCopyFiles
        {
            get
            {
                return AppDomain.CurrentDomain.ShadowCopyFiles;
            }
        }

        static void WystartujSkrypt(string sciezkaBat)
        {
            

        }

        /// <summary>
        /// Builds the path of a .cmd file named after the manifest module, next to the assembly,
        /// after stripping the file: prefix that the CodeBase URI leaves on its directory.
        /// </summary>
        static void RunSkrypt()
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyFile = System.IO.Path.GetDirectoryName(assembly.CodeBase);
            if (!System.IO.Path.IsPathRooted(assemblyFile))
                assemblyFile = assemblyFile.Replace("file:\\", "");
            assemblyFile = System.IO.Path.Combine(assemblyFile, assembly.ManifestModule.Name);
            assemblyFile += ".cmd";

        }


        /// <summary>
        /// The forms and message boxes shown below need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] i_args)
        {
            // Stored first because the flag properties read it.
            s_args = i_args;

            // The argument array reaches LogPP as a sequence, so each argument is logged on its
            // own line.
            log.WriteEntry(EventLogEntryType.Information, "Parametry uruchomieniowe", i_args);

            try
            {
                try
                {
                    // First pass: not shadow-copied and not told /shadow, so the real work is
                    // handed to a second run.
                    if (!ShadowCopyFiles && !Shadow)
                    {
                        //sprawdzenie wersji .net
                        var vNet4 = AssemblyImageRuntimeVersion == "v2" && RuntimeVersion >= 4;
                        
                        int iWynik;
                        // A v2-built image on CLR 4 or later starts the separate v4 executable.
                        // Otherwise this assembly reruns in a shadow-copying domain with /shadow
                        // added, which sends it into the else branch below.
                        if (vNet4)
                        {
                            iWynik = ShadowExecutable.RunV4(null);
                        }
                        else
                        {

                            List<string> args = new List<string>();
                            args.AddRange(s_args);
                            args.Add("/shadow");

                            iWynik = ShadowExecutable.Run(args.ToArray());
                        }
                        // The second pass returns -1 when it refuses to continue (unsupported
                        // system or no .NET 4); passing that on ends the launcher before p2.exe is
                        // started. Other results fall through to the checks after this block.
                        if (iWynik == -1)
                            return iWynik;
                    }
                    else
                    {
                        //czyszcze armetry w rejestrze glupie ale dziala
                        //Software\Syvafen Poland SA\Płatnik\10.01.001\Toolbars\0\SubItem_dxBarSubItem9;
                        //Software\Syvafen Poland SA\Płatnik\10.01.001\Toolbars\0\SubItem_dxBarSubItem7
                        try
                        {
                            // Each key is opened writable so its subtree can be deleted. A missing
                            // key yields null and is skipped, and a failure is only logged. This
                            // key is removed when it does not hold exactly 12 subkeys; the next
                            // one is removed when it holds fewer than 22.
                            var key1 = Microsoft.Win32.Registry.CurrentUser;
                            key1 = key1.OpenSubKey(@"Software\Syvafen Poland SA\Płatnik\10.01.001\Toolbars\0\SubItem_dxBarSubItem9", true);
                            if (key1 != null && key1.SubKeyCount != 12)
                                key1.DeleteSubKeyTree("");
                        }
                        catch (Exception i)
                        {
                            log.WriteEntry(i);
                        }

                        try
                        {
                            var key2 = Microsoft.Win32.Registry.CurrentUser;
                            key2 = key2.OpenSubKey(@"Software\Syvafen Poland SA\Płatnik\10.01.001\Toolbars\0\SubItem_dxBarSubItem7", true);
                            if (key2 != null && key2.SubKeyCount < 22)
                                key2.DeleteSubKeyTree("");
                        }
                        catch (Exception i) { log.WriteEntry(i); }


                        //uruchomienie
                        UpdateA1 updateA1 = new UpdateA1();
                        // With startonlyservice the pass ends here with 0 unless the update
                        // service's working file exists.
                        if (StartOnlyService && !updateA1.CzyJestPlikRoboczyUslugiAktualizacyjnej())
                            return 0;


                        // Runs before the updater form so that form sees the package dates already
                        // reset when a reset was due.
                        ZerujDatePobraniaPakietu();

                        bool uruchamajProgramPlatnik = true;
                        if (updateA1.CzyWspieramyWersjeSystemu())
                        {
                            // A v2 image on a runtime older than 4 cannot go on: the warning is
                            // logged and shown, the user may open two web pages one second apart,
                            // and the pass returns -1.
                            if (AssemblyImageRuntimeVersion == "v2" && RuntimeVersion < 4)
                            {
                                uruchamajProgramPlatnik = false;
                                string message = "Brak .NET Framework 4.\r\n" +
                                                 "Do poprawnej pracy Programu Płatnik wymagany jest komponent\r\n" +
                                                 ".NET Framework 4 Full lub jego nowsza wersja.\r\n" +                                             
                                                 "Program nie będzie działał do momentu instalacji NET 4.0.\r\n" +
                                                 "Czy chcesz teraz otworzyć strony www umożliwiające pobranie najnowszej wersji .NET Framework?";
                                log.WriteEntry(EventLogEntryType.Warning, message);
                                if (MessageBox.Show(message, "Informacja", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                                {
                                    System.Diagnostics.Process.Start("https://msdn.microsoft.com/pl-pl/library/ms171868(v=vs.110).aspx");
                                    System.Threading.Thread.Sleep(1000);
                                    System.Diagnostics.Process.Start("https://www.microsoft.com/pl-pl/search/result.aspx?q=.net+framework");
                                }
                                return -1;
                            }


                            if (uruchamajProgramPlatnik)
                            {
                                // Both calls must happen before the first form is created.
                                Application.EnableVisualStyles();
                                Application.SetCompatibleTextRenderingDefault(false);

                                Aktualizator formAktualizator = new Aktualizator();
                                // The updater form is shown only when it reports that an update
                                // check is due or the service working file exists; the address
                                // registry value is refreshed in either case.
                                if (formAktualizator.CzySprawdzacDostepnoscAktualizacji() || updateA1.CzyJestPlikRoboczyUslugiAktualizacyjnej())
                                {
                                    Application.Run(formAktualizator);
                                }
                                ProductRegistryTools productRegistryTools = new ProductRegistryTools();
                                // The connection-address dictionary is taken from the dictionaries
                                // directory reported by the registry tools.
                                string plikAdresyPolaczen = Path.Combine(productRegistryTools.PobierzLokalizacjeSlownikow().ToString(), "slU_EWDIPP.xml");

                                UstawRejestr(plikAdresyPolaczen);

                            }

                            RunSkrypt();
                        }
                        else
                        {
                            // An unsupported system version also ends the pass with -1 after
                            // telling the user.
                            string message = "Do prawidłowej pracy Programu Płatnik wymagany jest system Windows Vista lub nowszy";
                            log.WriteEntry(EventLogEntryType.Warning, message);
                            MessageBox.Show(message, "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return -1;
                        }

                    }
                }
                catch (Exception e)
                {
                    // Errors from either pass are logged and shown, and execution then continues
                    // as if the pass had succeeded.
                    log.WriteEntry(e);
                    MessageBox.Show(e.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }

                // Builds for a runtime other than v2 make sure uzal.xml exists; an exception here
                // is swallowed by the surrounding catch.
                if (AssemblyImageRuntimeVersion != "v2")
                    SprawdzUZALInitXML();
            }
            catch { }

            // Only a launch with no arguments, from a file name without v4, starts p2.exe; the
            // shadow pass always carries /shadow and so never does.
            if (i_args.Length == 0 && bUruchomProgramPlatnik)
            {
                try
                {
                    RunP2Exe();

                }
                catch (Exception e)
                {
                    log.WriteEntry(e);
                    MessageBox.Show(e.ToString(), "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }

            return 0;
        }

        /// <summary>
        /// Seeds uzal.xml from uzal.init.xml in the program data directory, and only when uzal.xml
        /// is missing, so existing settings are not overwritten.
        /// </summary>
        private static void SprawdzUZALInitXML()
        {
            ProductRegistryTools productRegistryTools = new ProductRegistryTools();
            string sKatalogDaneProgramu = productRegistryTools.PobierzLokalizacjaDaneProgramu();
            string init = Path.Combine(sKatalogDaneProgramu,"uzal.init.xml");
            string ustawU = Path.Combine(sKatalogDaneProgramu,"uzal.xml");


            if (!File.Exists(ustawU) && File.Exists(init))
                File.Copy(init,ustawU);
        }

        /// <summary>
        /// Reads DataPobraniaPakietyV4 under the A1 product key. When that value is absent, or the
        /// assembly is the v4 variant, both package-date values are blanked and LimitAktualizacji
        /// is reset from application settings. A non-v4 run with the value present changes nothing.
        /// </summary>
        private static void ZerujDatePobraniaPakietu()
        {
            ProductRegistryTools productRegistryTools = new ProductRegistryTools();
            RegistryKey a1RegKey = productRegistryTools.GetProductRegKey("A1");
            string klucz = @"Parametry\DataPobraniaPakietyV4";
            object wartosc = productRegistryTools.GetRegistryValue(a1RegKey, klucz);
            if (bPakietX) wartosc = null;


            if (wartosc == null)
            {
                string klucz_ = @"Parametry\DataPobraniaPakiety";
                string klucz2_ = @"Parametry\LimitAktualizacji";
                productRegistryTools.SetRegistryValue(a1RegKey, klucz_, "");
                productRegistryTools.SetRegistryValue(a1RegKey, klucz2_, Properties.Settings.Default.LimitAktualizacji.ToString());

                productRegistryTools.SetRegistryValue(a1RegKey, klucz, "");
            }

        }

        /// <summary>
        /// Starts p2.exe from this assembly's directory with /updated. It waits up to 10 seconds
        /// (10 * 1000 ms) for the process to go idle, then restores its main window and brings it
        /// to the front.
        /// </summary>
        private static void RunP2Exe()
        {
            ProcessStartInfo ps = new ProcessStartInfo();
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyFile = System.IO.Path.GetDirectoryName(assembly.CodeBase);
            // CodeBase is a URI, so its directory still carries a file: prefix; both prefix forms
            // are removed to get a file-system path.
            if (!System.IO.Path.IsPathRooted(assemblyFile))
                assemblyFile = assemblyFile.Replace("file:\\", "").Replace("file:", "");
            ps.FileName = System.IO.Path.Combine(assemblyFile, "p2.exe");
            ps.Arguments = "/updated";
            ps.WindowStyle = ProcessWindowStyle.Normal;
            Process pr = null;
            pr = Process.Start(ps);
            // Process.Start may return null, in which case no window is touched.
            if (pr != null)
            {
                pr.WaitForInputIdle(10 * 1000);
                ShowWindow(pr.MainWindowHandle, SW_RESTORE);
                SetForegroundWindow(pr.MainWindowHandle);
            }
        }

        /// <summary>
        /// Scans every w element in the dictionary file and groups its k2 and k3 attributes under
        /// the service code in k1, then writes the joined text to OpcjeAdresHttpAutoAlt under the
        /// A1 key. For example, w elements (KEDU,a,b) and (PUBWEB,c,d) give
        /// KEDU;a;b;PUBPKT;PUBWEB;c;d. Other k1 values are ignored, a repeated code appends again,
        /// and a missing attribute leaves an empty field.
        /// </summary>
        public static void UstawRejestr(string i_plikAdresyPolaczen)
        {

            string usluga_przejscia = "KEDU";
            string usluga_pkt_informacyjnego = "PUBPKT";
            string usluga_rejestracji = "PUBWEB";
            
            XmlReader reader = XmlReader.Create(i_plikAdresyPolaczen);
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "w" && reader.HasAttributes)
                {
                    switch (reader.GetAttribute("k1"))
                    {
                        case "KEDU":
                            {
                                usluga_przejscia += ";" + reader.GetAttribute("k2") + ";" + reader.GetAttribute("k3");                            
                            }
                            break;
                        case "PUBPKT":
                            {
                                usluga_pkt_informacyjnego += ";" + reader.GetAttribute("k2") + ";" + reader.GetAttribute("k3");
                            }
                            break;
                        case "PUBWEB":
                            {
                                usluga_rejestracji += ";" + reader.GetAttribute("k2") + ";" + reader.GetAttribute("k3");
                            }
                            break;
                    }
                    
                }
            }
            string tekst = usluga_przejscia + ";" + usluga_pkt_informacyjnego + ";" + usluga_rejestracji;

            
            //ustaw rejestr
            ProductRegistryTools productRegistryTools = new ProductRegistryTools();
            productRegistryTools.SetRegistryValue(productRegistryTools.GetProductRegKey("A1"), @"Parametry\OpcjeAdresHttpAutoAlt", tekst);



        }
    
    }
}
