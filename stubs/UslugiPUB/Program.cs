// Stand-in (stubs/): the program that hosts the stand-in web services (PUBPKT, PUBWEB) on 127.0.0.1.
//   mono UslugiPUB.exe PUBPKT <port> <folder repozytorium> <klucz.p12> <pin> [<adres TSA>] [<USŁUGA> <parametry>...]
// Each service is a subclass of UslugaSoap in its own file with a static Utworz(Queue<string>, out int port) that
// takes its parameters; port 0 picks a free port. The program runs until it is stopped (Ctrl+C).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UslugiPUB
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Queue<string> a = new Queue<string>(args);
            List<UslugaSoap> uslugi = new List<UslugaSoap>();
            try
            {
                while (a.Count > 0)
                {
                    string nazwa = a.Dequeue();
                    Type t = typeof(Program).Assembly.GetType("UslugiPUB." + nazwa.ToUpperInvariant());
                    MethodInfo utworz = t == null || !typeof(UslugaSoap).IsAssignableFrom(t) ? null : t.GetMethod("Utworz");
                    if (utworz == null)
                        throw new Exception("Nieznana usługa: " + nazwa);
                    object[] p = new object[] { a, 0 };
                    UslugaSoap u = (UslugaSoap)utworz.Invoke(null, p);
                    u.Start((int)p[1]);
                    uslugi.Add(u);
                    Console.WriteLine(t.Name + ": " + u.Host);
                }
            }
            catch (Exception ex)
            {
                Exception e = ex is TargetInvocationException ? ex.InnerException : ex;
                Console.Error.WriteLine("BŁĄD: " + (e is InvalidOperationException ? "za mało parametrów" : e.Message));
                Console.Error.WriteLine("UslugiPUB.exe PUBPKT <port> <folder repozytorium> <klucz.p12> <pin> [<adres TSA>] [<USŁUGA> <parametry>...]");
                return 2;
            }
            if (uslugi.Count == 0)
            {
                Console.Error.WriteLine("UslugiPUB.exe PUBPKT <port> <folder repozytorium> <klucz.p12> <pin> [<adres TSA>] [<USŁUGA> <parametry>...]");
                return 2;
            }
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
