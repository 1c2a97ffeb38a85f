// The start: a console program that stands in for the Unity player. It starts the game at scene 0 (the
// splash), runs its frames, reads commands from standard input, one a line, and prints every Debug line.
using System;
using System.Globalization;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        const string Usage = "commands: wait <seconds> | click <target> | press <target> | release <target> | tap <x> <y> | drag <x> <y> <dx> <dy> | pinch <delta> | back | show <target> | quit";

        public static int Main(string[] args)
        {
            GameSceneId tFirstScene = GameSceneId.Map;
            string tDataFolder = "data";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--scene" && !Enum.TryParse(args[++i], out tFirstScene)) { Console.Error.WriteLine("unknown scene " + args[i]); return 2; }
                else if (args[i] == "--data") tDataFolder = args[++i];
            }
            World.Start(tDataFolder, tFirstScene);
            World.Wait(3f);
            string tLine;
            while (!Engine.QuitRequested && (tLine = Console.ReadLine()) != null)
            {
                string[] p = tLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                string tTarget = tLine.Trim().Substring(p[0].Length).Trim();
                Console.WriteLine("> " + tLine.Trim());
                try
                {
                    switch (p[0])
                    {
                        case "wait": World.Wait(F(p[1])); break;
                        case "click": World.Click(tTarget); break;
                        case "press": World.Press(tTarget); break;
                        case "release": World.Release(tTarget); break;
                        case "tap": World.Tap(F(p[1]), F(p[2])); break;
                        case "drag": World.Drag(F(p[1]), F(p[2]), F(p[3]), F(p[4])); break;
                        case "pinch": World.Pinch(F(p[1])); break;
                        case "back": World.Back(); break;
                        case "show": Console.WriteLine(World.Describe(tTarget)); break;
                        case "quit": return 0;
                        default: Console.WriteLine(Usage); break;
                    }
                }
                catch (IndexOutOfRangeException) { Console.WriteLine(Usage); }
                catch (FormatException) { Console.WriteLine(Usage); }
            }
            return 0;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
