// The start: plays the Unity player's part. Loads the title scene and runs frames on typed commands,
// one a line, until 'quit', Application.Quit or the end of input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && int.TryParse(args[0], out int seed)) UnityEngine.Random.InitState(seed);
            Launcher.Start();
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
                if (!Commands.Run(line, Console.Out)) break;
            return 0;
        }
    }
}
