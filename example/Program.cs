// Starts the game: builds the scene, runs its first frame, then takes one typed command a line from
// standard input and prints the screen after each.
//   dotnet run --project example [-- --touch] [-- --prefs PATH]
//   --touch        sets MenusManager.TestMouseTouch: the touch controls on a desktop
//   --prefs PATH   the PlayerPrefs file (default: PlayerPrefs.txt in the current folder)
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool touch = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--touch") touch = true;
                else if (args[i] == "--prefs" && i + 1 < args.Length) Engine.PlayerPrefsPath = args[++i];
            }

            var player = new Player(Scene.Build(touch));
            Engine.Frame();
            Console.WriteLine("Commands: " + Player.Commands);
            Console.Write(player.Screen());

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                string answer = player.Run(line);
                if (answer.Length > 0) Console.WriteLine(answer);
                Console.Write(player.Screen());
            }
            return 0;
        }
    }
}
