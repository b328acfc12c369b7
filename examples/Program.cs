// The example program: does the COM host's part for each part of Security.
//   mono examples/bin/Debug/net48/Example.exe <command> [arguments]
// Each command is a public static method of Polecenia (one file a part) taking string[] and returning the exit code.
using System;
using System.Linq;
using System.Reflection;

namespace Example
{
    public static partial class Polecenia
    {
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            var commands = typeof(Polecenia).GetMethods(BindingFlags.Public | BindingFlags.Static);
            var cmd = args.Length > 0 ? commands.FirstOrDefault(m => m.Name == args[0]) : null;
            if (cmd == null)
            {
                Console.WriteLine("Polecenia: " + string.Join(", ", commands.Select(m => m.Name).OrderBy(n => n)));
                return 2;
            }
            try
            {
                return (int)cmd.Invoke(null, new object[] { args.Skip(1).ToArray() });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("BŁĄD: " + e.InnerException);
                return 1;
            }
        }
    }
}
