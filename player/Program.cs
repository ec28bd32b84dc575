// Entry point: dotnet run --project player [save-folder]. Reads commands, one a line, from
// standard input and prints the screen after each.
using System;
using System.IO;

namespace Digger.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".digger");
            Directory.CreateDirectory(folder);
            var player = new GamePlayer(folder);
            Console.Write(player.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                string result = player.Run(line);
                if (result == "quit") break;
                Console.WriteLine("> " + line.Trim());
                if (result != null) Console.WriteLine(result);
                Console.Write(player.Screen());
            }
            return 0;
        }
    }
}
