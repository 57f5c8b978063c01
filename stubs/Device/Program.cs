// Stand-in for an Android phone, as a console program: dotnet run --project stubs/Device -- [--data DIR]
// Reads one command a line from standard input and prints the screen after each (see Phone); what
// the app itself writes to the console goes to <data>/logcat.txt.
using System;
using System.IO;

namespace TaskFlow.Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".taskflow-device");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
            }

            var screen = Console.Out;
            using (var phone = new Phone(data))
            {
                screen.Write(phone.Launch());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                        break;
                    screen.WriteLine("> " + line);
                    screen.Write(phone.Run(line));
                }
            }
            return 0;
        }
    }
}
