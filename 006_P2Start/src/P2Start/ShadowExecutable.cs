/*
 * Reruns the launcher and returns its exit code. Run executes this same assembly's entry point in
 * a new shadow-copying AppDomain with the given arguments. RunV4 starts the sibling executable
 * named after this one plus v4 as a separate process and waits for it to exit.
 */
using System;
using System.Reflection;
using System.Security.Policy;
using System.IO;
using System.Diagnostics;

namespace P2Start
{
    static class ShadowExecutable
    {
        public static int Run(string[] i_args)
        {
            AppDomain domain;
            AppDomainSetup setup;
            var ret =0;

            // Grab the path of the currently executing assembly.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            String executingAssemblyPath = executingAssembly.Location;

            // Set up AppDomain
            setup = new AppDomainSetup();
            // Makes AppDomain.ShadowCopyFiles true in the new domain, which sends Program.Main
            // into its second-pass branch.
            setup.ShadowCopyFiles = "True";

            // Create a new domain.
            domain = AppDomain.CreateDomain("P2Start_Shadow", AppDomain.CurrentDomain.Evidence, setup);
            ret = domain.ExecuteAssembly(executingAssemblyPath, null, i_args);

            return ret;

        }


        public static int RunV4(string[] i_args)
        {

            // Grab the path of the currently executing assembly.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            String executingAssemblyPath = executingAssembly.Location;

            //wyciam nazwę bez rozrzerzenia
            string dir = Path.GetDirectoryName(executingAssemblyPath);
            string exeName;
            exeName = Path.GetFileNameWithoutExtension(executingAssemblyPath);
            // For example, dir\P2Start.exe becomes dir\P2Startv4.exe.
            executingAssemblyPath = Path.Combine(dir, exeName + "v4.exe");

            // uruchamiam prgram a nie domenę
            var proc = new Process();
            proc.StartInfo.FileName = executingAssemblyPath;
            // Start returns false when no new process was started, and 0 is reported in that case.
            if (!proc.Start())
            {
                return 0;
            }

            unchecked
            {
                proc.WaitForExit();
                return proc.ExitCode;
            }

        }
    }
}
