// The phone stand-in program: starts the app as the phone would and reads commands, one a line,
// from standard input or from a file given as argument (see README.md).
using System;
using System.IO;

namespace PhoneHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            string pictures = "pictures", file = null;
            bool fresh = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--pictures") pictures = args[++i];
                else if (args[i] == "--fresh") fresh = true;
                else file = args[i];
            }
            var output = Console.Out;
            var host = new Host(pictures, fresh, text => { lock (output) output.WriteLine(text); });
            using (var input = file == null ? Console.In : new StreamReader(file))
            {
                string line;
                while (!host.Ended && (line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    lock (output) output.WriteLine("> " + line);
                    if (!host.Send(line)) break;
                }
            }
            host.Stop();
            return 0;
        }
    }
}
