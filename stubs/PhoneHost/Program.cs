// Phone stand-in: the text-mode phone's entry point. Starts the RalneNix app on the phone and carries out the
// commands read line by line from standard input (a file of commands may be piped in) until quit or EOF.
using System;

namespace PhoneHost
{
    public static class Program
    {
        /// <summary>Exit code 0, or 1 when a command failed, a wait timed out or the app crashed.</summary>
        public static int Main(string[] args)
        {
            using var phone = new Phone { Echo = Console.IsInputRedirected };
            Console.WriteLine(Phone.Help);
            phone.Start();
            string line;
            while (!phone.Quit && (line = Console.ReadLine()) != null)
            {
                phone.Execute(line);
            }
            return phone.FailedCommands > 0 || phone.Errors.Count > 0 ? 1 : 0;
        }
    }
}
