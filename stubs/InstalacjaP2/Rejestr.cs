// Stand-in (part of instaluj.sh): the registry values the main program's installer leaves, in the
// layout ProductRegistryTools reads (README, "Starting the program"). Values come from the
// environment that instaluj.sh sets.
using System;
using Microsoft.Win32;

static class Rejestr
{
    static string E(string n) { return Environment.GetEnvironmentVariable(n); }

    static void Main()
    {
        string korzen = @"Software\Syvafen Poland SA\Produkty";
        foreach (string p in new[] { "A1", "WRFSL" })
            if (Registry.CurrentUser.OpenSubKey(korzen + @"\" + p) != null)
                Registry.CurrentUser.DeleteSubKeyTree(korzen + @"\" + p);

        using (RegistryKey a1 = Registry.CurrentUser.CreateSubKey(korzen + @"\A1"))
        {
            a1.SetValue("InstallLocation", E("P2_PROGRAM"));
            a1.SetValue("DisplayName", "A1");
            a1.SetValue("Publisher", "Syvafen Poland SA");
            a1.SetValue("DisplayVersion", "10.01.001");
            a1.SetValue("DaneProgramu", E("P2_DANE"));
            using (RegistryKey parametry = a1.CreateSubKey("Parametry"))
                parametry.SetValue("OpcjeAdresHttpAutoAlt", E("P2_ADRESY"));
        }
        using (RegistryKey s = Registry.CurrentUser.CreateSubKey(korzen + @"\WRFSL"))
        {
            s.SetValue("InstallLocation", E("P2_SLOWNIKI"));
            s.SetValue("DisplayName", "A1 - słowniki");
            s.SetValue("Publisher", "Syvafen Poland SA");
            s.SetValue("DisplayVersion", "10.01.001");
        }
    }
}
