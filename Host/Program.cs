// The start: plays the Unity player's part. It builds the scene (Scene.cs), runs frames in real time
// (60 a second) and executes the commands read from standard input on the frame thread, printing
// "> done COMMAND" after each:
//   tap PATH             a click on the object at hierarchy path PATH (its IPointerClickHandlers:
//                        a game object's OnClick, a Button's onClick)
//   drag X1 Y1 X2 Y2     a one-finger drag in screen pixels, over a few frames: a touch, and the mouse
//   look                 every active Text and TextMeshPro text with its path, then the camera
//   pause / resume       the app goes to the background (no frames run) / comes back
//   quit                 (and end of input) pause, quit, save the PlayerPrefs, exit 0
// Debug.Log lines go to standard output.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        const double FrameSeconds = 1.0 / 60.0;

        static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static long frames;
        static bool paused;

        public static int Main(string[] args)
        {
            Scene.Start(Scene.FindRepoRoot());

            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            while (true)
            {
                string command;
                while (commands.TryTake(out command))
                {
                    if (Execute(command.Trim())) return 0;
                }
                Frame();
            }
        }

        /// <summary>Runs one frame (none while paused) and waits for the next one's time.</summary>
        static void Frame()
        {
            if (!paused) Engine.RunFrame();
            frames++;
            double wait = frames * FrameSeconds - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            else if (wait < -1) frames = (long)(clock.Elapsed.TotalSeconds / FrameSeconds);
        }

        /// <summary>Executes one command; true when the program ends.</summary>
        static bool Execute(string command)
        {
            if (command.Length == 0) return false;
            string[] words = command.Split(new[] { ' ' }, 2);
            try
            {
                switch (words[0])
                {
                    case "tap":
                        Tap(words.Length > 1 ? words[1].Trim() : "");
                        break;
                    case "drag":
                        string[] n = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        Drag(Number(n[1]), Number(n[2]), Number(n[3]), Number(n[4]));
                        break;
                    case "look":
                        Look();
                        break;
                    case "pause":
                        Engine.Broadcast("OnApplicationPause", true);
                        paused = true;
                        break;
                    case "resume":
                        paused = false;
                        Engine.Broadcast("OnApplicationPause", false);
                        break;
                    case "quit":
                        Engine.Broadcast("OnApplicationPause", true);
                        Engine.Broadcast("OnApplicationQuit");
                        PlayerPrefs.Save();
                        Console.Out.WriteLine("> done quit");
                        return true;
                    default:
                        Console.Out.WriteLine("> unknown command: " + command);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("> error " + command + ": " + e.Message);
            }
            Console.Out.WriteLine("> done " + command);
            return false;
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static void Tap(string path)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy)
            {
                Console.Out.WriteLine("> not found (or not active): " + path);
                return;
            }
            PointerEventData click = new PointerEventData(EventSystem.current);
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(click);
            }
        }

        /// <summary>Presses at the first point, moves to the second over ten frames, releases.</summary>
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            for (int i = 0; i <= steps; i++)
            {
                float k = (float)i / steps;
                Input.SetMouse(true, new Vector3(x1 + (x2 - x1) * k, y1 + (y2 - y1) * k, 0f));
                Frame();
            }
            Input.SetMouse(false, new Vector3(x2, y2, 0f));
            Frame();
        }

        static void Look()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots)
            {
                LookAt(root, root.name, sb);
            }
            Camera cam = Camera.main;
            if (cam != null)
            {
                Vector3 p = cam.transform.position;
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: camera at ({1:0.00}, {2:0.00}, {3:0.00})", PathOf(cam.transform), p.x, p.y, p.z));
            }
            Console.Out.Write(sb.ToString());
        }

        static void LookAt(GameObject go, string path, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            foreach (Graphic g in go.GetComponents<Graphic>())
            {
                if (!g.enabled) continue;
                string text = g is Text t ? t.text : g is TMP_Text tmp ? tmp.text : null;
                if (text != null) sb.AppendLine(path + ": " + text.Replace("\n", "\\n"));
            }
            foreach (Transform child in go.transform)
            {
                LookAt(child.gameObject, path + "/" + child.name, sb);
            }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The object at a path of names from a root; where names repeat, an active one.</summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Trim('/').Split('/');
            GameObject found = null;
            foreach (GameObject root in Engine.Roots)
            {
                GameObject hit = Find(root.transform, names, 0);
                if (hit != null && hit.activeInHierarchy) return hit;
                if (found == null) found = hit;
            }
            return found;
        }

        static GameObject Find(Transform t, string[] names, int depth)
        {
            if (t.name != names[depth]) return null;
            if (depth == names.Length - 1) return t.gameObject;
            GameObject found = null;
            foreach (Transform child in t)
            {
                GameObject hit = Find(child, names, depth + 1);
                if (hit != null && hit.activeInHierarchy) return hit;
                if (found == null) found = hit;
            }
            return found;
        }
    }
}
