// Stand-in of Unity's player loop: starts the behaviours, then runs frames (Update, coroutines,
// OnGUI) on the commands read from input, and writes each frame that draws something new.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool quit;

        // Runs the behaviours of the GameObjects made so far, then forgets them.
        // Commands, one a line, taken when no coroutine is running: click X Y, type TEXT,
        // touch began|moved|ended X Y, resize W H, wait SECONDS.
        public static void Run(TextReader input, TextWriter output)
        {
            Stopwatch clock = Stopwatch.StartNew();
            List<string> printed = new List<string>();
            float waitUntil = 0;
            Screen.width = 1024;
            Screen.height = 768;
            Time.time = 0;
            GUI.focus = -1;
            quit = false;
            for (int frame = 0; !quit; frame++)
            {
                string line = string.Empty;
                if (frame > 0 && coroutines.Count == 0 && clock.Elapsed.TotalSeconds >= waitUntil && (line = input.ReadLine()) == null)
                    break;
                float now = (float)clock.Elapsed.TotalSeconds;
                Time.deltaTime = now - Time.time;
                Time.time = now;
                Input.touches = new Touch[0];
                string[] word = line.Split(' ');
                try
                {
                    switch (word[0])
                    {
                        case "click": GUI.click = new Vector2(Number(word[1]), Number(word[2])); break;
                        case "type": GUI.typed = line.Substring(5); break;
                        case "touch":
                            Input.touches = new[] { new Touch { phase = Enum.Parse<TouchPhase>(word[1], true), position = new Vector2(Number(word[2]), Screen.height - Number(word[3])) } };
                            break;
                        case "resize": Screen.width = (int)Number(word[1]); Screen.height = (int)Number(word[2]); break;
                        case "wait": waitUntil = now + Number(word[1]); break;
                    }
                }
                catch (Exception)
                {
                    Console.Error.WriteLine("Comando non valido: " + line);
                }
                foreach (MonoBehaviour b in behaviours.Where(b => !b.started).ToList())
                {
                    b.started = true;
                    Send(b, "Start");
                }
                behaviours.ToList().ForEach(b => Send(b, "Update"));
                foreach (Coroutine c in coroutines.ToList())
                    if (c.routine.Current is WWW www ? www.isDone : !(c.routine.Current is Coroutine inner) || inner.done)
                        Step(c);
                coroutines.RemoveAll(c => c.done);
                if (GUI.click != null || GUI.typed != null)
                    Pass();
                GUI.click = null;
                GUI.typed = null;
                List<string> drawn = Pass();
                if (!quit && !drawn.SequenceEqual(printed))
                {
                    output.WriteLine("frame " + frame);
                    drawn.ForEach(output.WriteLine);
                    output.Flush();
                    printed = drawn;
                }
                Thread.Sleep(Math.Max(0, (int)(1000 / 60f - (clock.Elapsed.TotalSeconds - now) * 1000)));
            }
            behaviours.Clear();
            coroutines.Clear();
            GameObject.all.Clear();
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // One OnGUI call of every behaviour: the event pass takes the click or the typed text,
        // the repaint pass is the one written.
        static List<string> Pass()
        {
            GUI.BeginPass();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                GUI.BeginBehaviour();
                Send(b, "OnGUI");
                if (quit)
                    break;
            }
            return GUI.drawn;
        }

        // Calls a message of the behaviour, if it has one; an exception is logged and the loop goes on.
        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine(ex.InnerException);
            }
        }

        // Runs the coroutine up to its first yield, then on each frame once what it waits for is done.
        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            Step(c);
            if (!c.done)
                coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                c.done = true;
            }
        }
    }
}
