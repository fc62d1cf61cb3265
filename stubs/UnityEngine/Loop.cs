// Stand-in for the Unity engine: MonoBehaviour, coroutines, Time and the player loop the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartByName(methodName, false, null);

        public Coroutine StartCoroutine(string methodName, object value) => StartByName(methodName, true, value);

        Coroutine StartByName(string methodName, bool hasValue, object value)
        {
            var method = PlayerLoop.FindMethod(GetType(), methodName, true);
            if (method == null)
            {
                Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = parameters[i].ParameterType;
                if (i == 0 && hasValue)
                    args[0] = value != null && !pt.IsInstanceOfType(value) && value is IConvertible && pt.IsPrimitive
                        ? Convert.ChangeType(value, pt, CultureInfo.InvariantCulture) : value;
                else
                    args[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : pt.IsValueType ? Activator.CreateInstance(pt) : null;
            }
            IEnumerator routine;
            try { routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { PlayerLoop.Report(e); return null; }
            return Coroutines.Start(this, routine, methodName, null);
        }

        /// <summary>Stops every coroutine of this behaviour started by that name, with the ones nested in them.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Coroutines.active.ToArray())
                if (c.owner == this && c.methodName == methodName) Coroutines.Kill(c);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Coroutine parent;
        internal bool done;
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Other }
        internal Wait wait;
        internal int resumeFrame;
        internal float resumeTime;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    static class Coroutines
    {
        internal static readonly List<Coroutine> active = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName, parent = parent };
            active.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine to its next yield and sets what it waits for.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                object current;
                try
                {
                    if (!c.routine.MoveNext()) { Finish(c); return; }
                    current = c.routine.Current;
                }
                catch (Exception e)
                {
                    PlayerLoop.Report(e);
                    Kill(c);
                    return;
                }
                if (c.done) return;
                switch (current)
                {
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Seconds;
                        c.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case IEnumerator nested:
                        var child = Start(c.owner, nested, null, c);
                        if (child == null || child.done) continue;
                        c.wait = Coroutine.Wait.Other;
                        child.waiters.Add(c);
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.wait = Coroutine.Wait.Other;
                        other.waiters.Add(c);
                        return;
                    default: // null, 0, WWW (already loaded) or anything else: the next frame
                        c.wait = Coroutine.Wait.NextFrame;
                        c.resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            active.Remove(c);
            foreach (var w in c.waiters)
                if (!w.done && Alive(w)) Step(w);
        }

        internal static void Kill(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            active.Remove(c);
            foreach (var child in active.ToArray())
                if (child.parent == c) Kill(child);
        }

        static bool Alive(Coroutine c) => !c.owner.destroyed && c.owner.gameObject.activeInHierarchy;

        internal static void Run(bool endOfFrame)
        {
            foreach (var c in active.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c)) { Kill(c); continue; }
                bool due = endOfFrame
                    ? c.wait == Coroutine.Wait.EndOfFrame
                    : (c.wait == Coroutine.Wait.NextFrame && Time.frameCount >= c.resumeFrame)
                      || (c.wait == Coroutine.Wait.Seconds && Time.time >= c.resumeTime);
                if (due) Step(c);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            // A fixed 1/60 s step every frame, while Unity measures the real time elapsed since
            // the previous frame. Under this stub Time.time after 60 frames is exactly 60 × (1/60)
            // × timeScale.
            unscaledDeltaTime = 1f / 60f;
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    /// <summary>
    /// Stand-in only, not Unity API: the host calls RunFrame once per 1/60 s frame.
    /// Order: Time, Start, Update, coroutines, OnGUI, end-of-frame coroutines, destroys, input edges.
    /// </summary>
    public static class PlayerLoop
    {
        internal static bool inFrame;
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        public static void RunFrame()
        {
            inFrame = true;
            try
            {
                Time.Advance();

                for (int i = 0; i < Registry.behaviours.Count; i++)
                {
                    var b = Registry.behaviours[i];
                    if (b.started || b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    var start = FindMethod(b.GetType(), "Start", false);
                    if (start == null) continue;
                    object result = Call(b, start);
                    if (result is IEnumerator routine) b.StartCoroutine(routine);
                }

                foreach (var b in Registry.behaviours.ToArray())
                    if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                        Call(b, FindMethod(b.GetType(), "Update", false));

                Coroutines.Run(false);

                GUI.labels.Clear();
                // OnGUI runs once per frame in this stub. Unity calls it once per GUI event, at
                // least once for layout and once for repaint, so labels could otherwise be counted
                // twice.
                foreach (var b in Registry.behaviours.ToArray())
                    if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                        Call(b, FindMethod(b.GetType(), "OnGUI", false));

                Coroutines.Run(true);

                for (int i = 0; i < pendingDestroys.Count; i++) Object.DestroyNow(pendingDestroys[i]);
                pendingDestroys.Clear();
                Registry.Compact();
            }
            finally
            {
                inFrame = false;
                Input.EndFrame();
            }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b) Call(b, FindMethod(b.GetType(), "Awake", false));
        }

        static object Call(MonoBehaviour b, MethodInfo method)
        {
            if (method == null) return null;
            try { return method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>Written to standard error with its stack trace, as Unity's console shows it; the loop goes on.</summary>
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string text = e.ToString();
            int cut = text.IndexOf("   at System.Reflection.", StringComparison.Ordinal);
            Console.Error.WriteLine(cut > 0 ? text.Substring(0, cut).TrimEnd() : text);
        }

        /// <summary>An instance method of the type or its bases, of any visibility; cached per type.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool coroutine)
        {
            if (methods.TryGetValue((type, name, coroutine), out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (coroutine ? typeof(IEnumerator).IsAssignableFrom(m.ReturnType) : m.GetParameters().Length == 0))
                    { found = m; break; }
            methods[(type, name, coroutine)] = found;
            return found;
        }
    }
}
