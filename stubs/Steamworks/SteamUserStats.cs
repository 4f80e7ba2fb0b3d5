// Stand-in for the Steam client's achievements (Steamworks.NET's SteamUserStats): Steam is a platform service
// that cannot be had here. It keeps the achievements set and prints a line for each.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            Console.WriteLine("Steam: achievement " + pchName + " set");
            return true;
        }

        public static bool StoreStats() => true;
    }
}
