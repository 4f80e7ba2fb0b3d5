// The typed commands: wait, press, hold, axis, screen, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false when the run should end.</summary>
        public static bool Run(string line, TextWriter output)
        {
            // Blank or whitespace-only lines give no words and simply keep the run going.
            List<string> words = Split(line);
            if (words.Count == 0) return true;
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Frames(Seconds(words[1])); break;
                    case "press":
                        // A press is a hold of zero seconds, which Hold stretches to one frame.
                        Hold(words[1], 0f, PlayerArg(words, 2));
                        break;
                    case "hold":
                        Hold(words[1], Seconds(words[2]), PlayerArg(words, 3));
                        break;
                    case "axis":
                        Rewired.Player axisPlayer = PlayerArg(words, 4);
                        // The axis value is clamped to the range -1 to 1, held for the next word's
                        // seconds, then set back to 0.
                        axisPlayer.SetAxis(words[1], Mathf.Clamp(Seconds(words[2]), -1f, 1f));
                        Frames(Seconds(words[3]));
                        axisPlayer.SetAxis(words[1], 0f);
                        break;
                    case "screen": ScreenReport.Print(output); break;
                    default: output.WriteLine($"Unknown command '{words[0]}': wait, press, hold, axis, screen or quit"); break;
                }
            }
            catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException)
            {
                output.WriteLine($"Cannot read '{line}': {e.Message}");
            }
            // A quit requested during the frames just run ends the run even without the quit
            // command.
            return !PlayerLoop.QuitRequested;
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            // Quoted text becomes a single word without its quotes, so it may contain spaces; any
            // other run of non-space characters is one word.
            foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
                words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            return words;
        }

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" reads the same whatever the machine's
        /// locale.
        /// </summary>
        static float Seconds(string word) => float.Parse(word, System.Globalization.CultureInfo.InvariantCulture);

        static Rewired.Player PlayerArg(List<string> words, int index)
        {
            // The player is optional and defaults to 1; Rewired numbers its players from 0, hence
            // n - 1.
            int n = words.Count > index ? int.Parse(words[index]) : 1;
            if (n != 1 && n != 2) throw new FormatException("the player is 1 or 2");
            return Rewired.ReInput.players.GetPlayer(n - 1);
        }

        /// <summary>A button held for that long: down in the first frame, held at least that one frame.</summary>
        static void Hold(string action, float seconds, Rewired.Player player)
        {
            player.SetButton(action, true);
            // Zero seconds becomes one frame time, which rounds to exactly one frame, so the
            // button is always seen down.
            Frames(Math.Max(seconds, PlayerLoop.FrameTime));
            player.SetButton(action, false);
        }

        static void Frames(float seconds)
        {
            // Seconds are rounded to whole frames: with a frame time of 0.02, 0.5 seconds runs 25
            // frames, and anything below half a frame runs none.
            int frames = (int)Math.Round(seconds / PlayerLoop.FrameTime);
            for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++) PlayerLoop.RunFrame();
        }
    }
}
