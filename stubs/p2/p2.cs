// Stand-in: p2.exe, the main program (it can't be had). P2Start starts it from its own folder as
// "p2.exe /updated"; this one only shows that it was started and with which arguments: on the
// console and as a line appended to p2.log beside itself.
using System;
using System.IO;

namespace p2
{
    static class Program
    {
        static int Main(string[] args)
        {
            string linia = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " p2.exe uruchomiony, argumenty: " + String.Join(" ", args);
            Console.WriteLine(linia);
            string katalog = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.AppendAllText(Path.Combine(katalog, "p2.log"), linia + Environment.NewLine);
            return 0;
        }
    }
}
