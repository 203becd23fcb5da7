// Stand-in-only part of the engine stand-in: what the engine itself does (scenes, prefabs, resources, the frame loop, messages, commands).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        public static TextWriter Out = Console.Out;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> comps = new List<Component>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static List<AsyncOperation> loading = new List<AsyncOperation>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static Dictionary<(Type, string, string), MethodInfo> methods = new Dictionary<(Type, string, string), MethodInfo>();
        internal static int hold, frames, fixedSteps;
        internal static double time, levelTime;
        internal static bool inFixed, quit;
        internal static string scene = "", nextScene;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        public static GameObject Template(string name)
        {
            var g = new GameObject(name);
            MakeTemplate(g);
            return g;
        }

        internal static void MakeTemplate(GameObject g)
        {
            g.template = true;
            objects.Remove(g);
            foreach (Component c in g.comps) comps.Remove(c);
            foreach (Transform k in g.transform.kids) MakeTemplate(k.go);
        }

        public static List<T> Live<T>()
        {
            var l = new List<T>();
            foreach (Component c in comps) if (c is T t) l.Add(t);
            return l;
        }

        internal static void Refresh(GameObject g)
        {
            if (hold > 0 || g.template) return;
            foreach (Component c in g.comps.ToArray()) Refresh(c);
            foreach (Transform k in g.transform.kids.ToArray()) Refresh(k.go);
        }

        internal static void Refresh(Component c)
        {
            if (c is MonoBehaviour m) Refresh(m);
            else if (c is AudioSource a && hold == 0 && !a.go.template && a.playOnAwake && !a.awoken && a.enabled && a.go.activeInHierarchy)
            {
                a.awoken = true;
                a.Play();
            }
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (hold > 0 || b.destroyed || b.go.template) return;
            if (b.go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool act = !b.destroyed && b.go.activeInHierarchy;
            if (act && b.en && !b.on)
            {
                b.on = true;
                Send(b, "OnEnable");
            }
            else if (!(act && b.en) && b.on)
            {
                b.on = false;
                Send(b, "OnDisable");
            }
            if (!act) StopAll(b);
        }

        static void StopAll(MonoBehaviour b)
        {
            foreach (Coroutine c in routines) if ((object)c.owner == b) c.done = true;
        }

        static MethodInfo Method(Type type, string name, object[] args)
        {
            var key = (type, name, args.Length == 0 ? "" : string.Join(",", args.Select(a => a == null ? "-" : a.GetType().FullName)));
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && Fits(x.GetParameters(), args));
            return methods[key] = m;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        public static bool Send(Component target, string method, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), method, args);
            if (m == null) return false;
            try
            {
                if (m.Invoke(target, args) is System.Collections.IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        public static void Broadcast(string method, object arg)
        {
            foreach (Component c in comps.ToArray())
                if (c is MonoBehaviour m && !m.destroyed && m.go.activeInHierarchy && !Send(m, method, arg)) Send(m, method);
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Out.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

        public static void Load(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            Flush();
            foreach (GameObject g in objects.ToArray()) if (!g.keep && (object)g.transform.p == null) Kill(g);
            loading.Clear();
            scene = name;
            levelTime = time;
            hold++;
            try { scenes[name](); }
            finally { hold--; }
            foreach (Component c in comps.ToArray()) Refresh(c);
            Flush();
        }

        static void Flush()
        {
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                if (!o.destroyed) Kill(o);
            }
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.GetComponentsInChildren<Component>(true);
                foreach (Component c in all) if (c is MonoBehaviour m && m.on && !m.destroyed) { m.on = false; Send(m, "OnDisable"); }
                foreach (Component c in all) if (c is MonoBehaviour m && m.awoken && !m.destroyed) { m.awoken = false; Send(m, "OnDestroy"); }
                if ((object)g.transform.p != null) g.transform.p.kids.Remove(g.transform);
                foreach (Component c in all) Gone(c);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m)
                {
                    if (m.on) { m.on = false; Send(m, "OnDisable"); }
                    if (m.awoken) { m.awoken = false; Send(m, "OnDestroy"); }
                }
                c.go.comps.Remove(c);
                Gone(c);
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            comps.Remove(c);
            if (c is MonoBehaviour m) StopAll(m);
            if (c is Transform) { c.go.destroyed = true; objects.Remove(c.go); }
        }

        public static void Frame()
        {
            frames++;
            time = frames / 30.0;
            Safe(EventSystem.Process);
            StartPending();
            while ((fixedSteps + 1) * 0.02 <= time + 1e-9)
            {
                fixedSteps++;
                inFixed = true;
                try { Each("FixedUpdate"); }
                finally { inFixed = false; }
                Safe(() => Physics.Simulate(0.02f));
            }
            StartPending();
            Each("Update");
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && c.owner.destroyed) c.done = true;
                if (!c.done && c.Ready()) c.Step();
            }
            routines.RemoveAll(c => c.done);
            StartPending();
            Safe(Camera.UpdateVisibility);
            Flush();
            foreach (AsyncOperation a in loading.ToArray()) if (a.allowSceneActivation) nextScene = a.scene;
            if (nextScene != null)
            {
                string s = nextScene;
                nextScene = null;
                AsyncOperation[] ops = loading.ToArray();
                Load(s);
                foreach (AsyncOperation a in ops) if (a.scene == s) a.isDone = true;
            }
            Input.EndFrame();
        }

        static void StartPending()
        {
            foreach (Component c in comps.ToArray())
                if (c is MonoBehaviour m && m.on && !m.started)
                {
                    m.started = true;
                    Send(m, "Start");
                }
        }

        static void Each(string message)
        {
            foreach (Component c in comps.ToArray()) if (c is MonoBehaviour m && m.on && m.started) Send(m, message);
        }

        public static void Run(float seconds)
        {
            double end = time + seconds - 1e-6;
            while (time < end) Frame();
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if ((object)g.transform.p == null) Kill(g);
            objects.Clear();
            comps.Clear();
            routines.Clear();
            doomed.Clear();
            loading.Clear();
            frames = fixedSteps = 0;
            time = levelTime = 0;
            quit = false;
            scene = "";
            nextScene = null;
            Input.Clear();
            PlayerPrefs.data = null;
        }

        public static void Command(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            string rest = line.Trim().Substring(w[0].Length).Trim();
            string[] t = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            KeyCode k;
            TouchPhase ph = 0;
            int finger = 0;
            float x = 0, y = 0;
            bool ok = true;
            try
            {
                switch (w[0])
                {
                    case "screen":
                        Out.Write(UICommands.Screen());
                        break;
                    case "click":
                        if (!UICommands.Click(rest)) Out.WriteLine("click: no " + rest);
                        break;
                    case "type":
                        if (w.Length < 2 || !UICommands.Type(w[1], w.Length > 2 ? w[2] : "")) Out.WriteLine("type: no " + rest);
                        break;
                    case "key":
                        if (ok = Enum.TryParse(rest, true, out k)) Input.keys.Add(k);
                        break;
                    case "touch":
                        ok = t.Length == 4 && int.TryParse(t[0], out finger) && F(t[1], out x) && F(t[2], out y) && Enum.TryParse(t[3], true, out ph);
                        if (ok) Input.SetTouch(finger, new Vector2(x, y), ph);
                        break;
                    case "wait":
                        if (ok = F(rest, out x)) Run(x);
                        break;
                    case "quit":
                        quit = true;
                        break;
                    default:
                        Out.WriteLine("unknown command: " + w[0]);
                        break;
                }
            }
            catch (Exception e) { LogException(e); }
            if (!ok) Out.WriteLine("bad command: " + line.Trim());
        }

        static bool F(string s, out float v)
        {
            return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
        }

        public static void Interactive(string sceneName)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            Load(sceneName);
            var clock = Stopwatch.StartNew();
            double waitUntil = 0;
            long n = 0;
            while (!quit)
            {
                string line;
                while (!quit && time >= waitUntil - 1e-6 && lines.TryTake(out line))
                {
                    string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    float secs;
                    if (w.Length == 2 && w[0] == "wait" && F(w[1], out secs)) waitUntil = time + secs;
                    else Command(line);
                }
                if (quit) break;
                bool end = lines.IsCompleted && lines.Count == 0 && time >= waitUntil - 1e-6;
                Frame();
                if (end) break;
                n++;
                int sleep = (int)(n * 1000 / 30 - clock.ElapsedMilliseconds);
                if (sleep > 0) Thread.Sleep(sleep);
            }
        }
    }
}
