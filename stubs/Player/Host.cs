// Stand-in for the host's part of the Unity player: it starts a component on a root object and
// turns typed commands into input, waits and screen dumps (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityStandIn;

namespace Player
{
    public static class Host
    {
        /// <summary>Starts a clean scene with the named component on a root object (from its layout when it has one) and runs one frame.</summary>
        public static GameObject Start(string component, string dataPath)
        {
            Assembly.Load("Game");
            Engine.Init(dataPath);
            string layout = Path.Combine(Engine.ProjectRoot, "Assets", "Resources", component + ".json");
            GameObject root = File.Exists(layout) ? Layout.LoadPrefab(layout) : Layout.Create(Layout.FindType(component), component);
            Engine.AddToScene(root);
            Engine.Step();
            return root;
        }

        /// <summary>Carries out one command line; false once the player has quit.</summary>
        public static bool Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "quit":
                    Engine.Quit();
                    return false;
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
                case "key":
                    Inject.Key(Enum.Parse<KeyCode>(rest));
                    break;
                case "net":
                    Inject.SetNetwork(rest == "none" ? NetworkReachability.NotReachable : rest == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork);
                    break;
                case "pause":
                    Engine.SetPaused(rest == "on");
                    break;
                case "focus":
                    Engine.SetFocus(rest == "on");
                    break;
                case "dump":
                    Console.Write(Inject.Dump(rest == "" ? null : Target(rest)));
                    return true;
                case "click":
                    if (Reached(rest) is GameObject clicked && !Inject.Click(clicked))
                        Console.WriteLine("Nothing to click at " + rest);
                    break;
                case "down":
                    if (Reached(rest) is GameObject pressed)
                        Inject.Down(pressed);
                    break;
                case "drag":
                case "touch":
                {
                    string[] a = rest.Split(' ');
                    float dx = float.Parse(a[a.Length - 2], CultureInfo.InvariantCulture), dy = float.Parse(a[a.Length - 1], CultureInfo.InvariantCulture);
                    GameObject go = Reached(string.Join(" ", a, 0, a.Length - 2));
                    if (go == null)
                        return true;
                    if (words[0] == "drag")
                        Inject.Drag(go, dx, dy);
                    else
                        Inject.Touch(go, dx, dy);
                    return true;
                }
                case "type":
                {
                    int space = rest.IndexOf(' ');
                    Inject.Type(Target(space < 0 ? rest : rest.Substring(0, space)), space < 0 ? "" : rest.Substring(space + 1));
                    break;
                }
                case "toggle":
                {
                    int space = rest.LastIndexOf(' ');
                    Inject.SetToggle(Target(rest.Substring(0, space)), rest.Substring(space + 1) == "on");
                    break;
                }
                case "menu":
                {
                    int space = rest.LastIndexOf(' ');
                    if (!Inject.Menu(Target(rest.Substring(0, space)), rest.Substring(space + 1)))
                        Console.WriteLine("No menu item " + rest.Substring(space + 1));
                    break;
                }
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    return true;
            }
            // Unlike a Unity player, whose frames run on their own, simulated time here moves only
            // when a command steps it: most commands get one frame here, wait runs its own frames,
            // and dump, drag, touch, quit and unknown commands add none at this point.
            Engine.Step();
            return true;
        }

        /// <summary>The object at the path, or null when something drawn above it takes the pointer there.</summary>
        static GameObject Reached(string path)
        {
            GameObject go = Target(path), blocker = Inject.Blocker(go);
            if (blocker != null)
                Console.WriteLine("Blocked by " + Inject.PathOf(blocker));
            return blocker == null ? go : null;
        }

        static GameObject Target(string path)
        {
            GameObject go = Engine.Find(path);
            if (go == null)
                throw new ArgumentException("No object at " + path);
            return go;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Player COMPONENT [--data DIR] [--screen WxH]");
                return 2;
            }
            string data = Path.Combine(Engine.ProjectRoot, "PlayerData");
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--screen")
                {
                    string[] wh = args[i + 1].Split('x');
                    Inject.SetScreen(int.Parse(wh[0]), int.Parse(wh[1]));
                }
            }
            Host.Start(args[0], data);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Host.Execute(line))
                        return 0;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
                {
                    Console.WriteLine(e.Message);
                }
            }
            Engine.Quit();
            return 0;
        }
    }
}
