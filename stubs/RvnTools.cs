// Replacement for the in-house org.RvnTools toolkit (not its code), written from the game's calls: Binder components,
// the Model store with its events, CPath sequences and their easings, translated texts and the UI's small animations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using org.RvnTools.Core.Path;
using UnityEngine;
using Object = UnityEngine.Object;

namespace org.RvnTools.Core
{
    // A component that binds to Model events when it starts.
    public class Binder : MonoBehaviour
    {
        // The component's current path.
        public CPath Path;

        private void Start() => BindOnStart();

        protected virtual void BindOnStart() { }

        protected virtual void OnDisable() { }

        protected void AutoBind(string name, Action handler) => Model.EventManager.Bind(this, name, _ => handler());

        protected void AutoBind<T>(string name, Action<T> handler) => Model.EventManager.Bind(this, name, a => handler(Arg<T>(a, 0)));

        protected void AutoBind<T1, T2>(string name, Action<T1, T2> handler) =>
            Model.EventManager.Bind(this, name, a => handler(Arg<T1>(a, 0), Arg<T2>(a, 1)));

        protected void AutoBind<T1, T2, T3>(string name, Action<T1, T2, T3> handler) =>
            Model.EventManager.Bind(this, name, a => handler(Arg<T1>(a, 0), Arg<T2>(a, 1), Arg<T3>(a, 2)));

        // Calls the action every that many seconds while the component lives.
        protected void AddLoop(Action action, float seconds) => CPath.CreateLoop(this).Wait(seconds).Action(action);

        // A path that ends with the component.
        protected CPath CreateNewPath() => CPath.Create(this);

        private static T Arg<T>(object[] args, int index) => args.Length > index ? Model.As<T>(args[index]) : default;
    }

    public class EventManager
    {
        private readonly Dictionary<string, List<(Object owner, Action<object[]> handler)>> events =
            new Dictionary<string, List<(Object, Action<object[]>)>>();

        internal void Bind(Object owner, string name, Action<object[]> handler)
        {
            if (!events.TryGetValue(name, out var handlers)) events[name] = handlers = new List<(Object, Action<object[]>)>();
            handlers.Add((owner, handler));
        }

        // Runs the event's handlers in the order they were bound; a destroyed component's are dropped.
        public void Invoke(string name, params object[] args)
        {
            if (!events.TryGetValue(name, out var handlers)) return;
            handlers.RemoveAll(h => !h.owner);
            foreach (var (owner, handler) in handlers.ToList())
            {
                if (owner) handler(args);
            }
        }

        internal void Clear() => events.Clear();
    }

    // The game's named values. A change of a value is announced as "On" + key + "Changed" with the new value.
    public static class Model
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static EventManager EventManager { get; } = new EventManager();

        public static void Set(string key, object value)
        {
            if (values.TryGetValue(key, out var old) && Equals(old, value)) return;
            values[key] = value;
            Refresh(key);
        }

        public static T Get<T>(string key) => values.TryGetValue(key, out var value) ? As<T>(value) : default;
        public static bool GetBool(string key) => Get<bool>(key);
        public static int GetInt(string key) => Get<int>(key);
        public static float GetFloat(string key) => Get<float>(key);

        // Announces the key's current value again.
        public static void Refresh(string key) => EventManager.Invoke("On" + key + "Changed", values.GetValueOrDefault(key));

        // Empties the values and the bindings, as a new scene starts.
        public static void Clear()
        {
            values.Clear();
            EventManager.Clear();
        }

        internal static T As<T>(object value) => value is T typed ? typed : value == null ? default : (T)Convert.ChangeType(value, typeof(T));
    }

    // The balance text: shows the value of its Model key each time the key is announced.
    public class CurrencyDataBindAnimatedPro : Binder
    {
        public string Key = "ViewBalance";
        public string Text = "";

        protected override void BindOnStart() => AutoBind<object>("On" + Key + "Changed", value => Text = value?.ToString() ?? "");
    }
}

namespace org.RvnTools.Core.Path
{
    // A sequence of steps, advanced once a frame by the toolkit's runner.
    public class CPath
    {
        private readonly List<(float duration, Action<float> tick)> steps = new List<(float, Action<float>)>();
        private bool loop;
        private Object owner;
        private int index;
        private float elapsed;

        public bool IsPlaying { get; private set; } = true;

        public static CPath Create() => Create(null);
        public static CPath CreateLoop() => CreateLoop(null);
        internal static CPath Create(Object owner) => Runner.Add(new CPath { owner = owner });
        internal static CPath CreateLoop(Object owner) => Runner.Add(new CPath { owner = owner, loop = true });

        public CPath Action(Action action) => Add(0, _ => action());

        public CPath Wait(float seconds) => Add(seconds, _ => { });

        public void StopPath() => IsPlaying = false;

        // Adds a step that runs for duration seconds, ticked with the time spent in it.
        internal CPath Add(float duration, Action<float> tick)
        {
            steps.Add((duration, tick));
            return this;
        }

        internal void Advance(float deltaTime)
        {
            if (owner is not null && !owner) IsPlaying = false;
            elapsed += deltaTime;
            while (IsPlaying && index < steps.Count)
            {
                var (duration, tick) = steps[index];
                tick(Math.Min(elapsed, duration));
                if (elapsed < duration) return;
                elapsed -= duration;
                if (++index == steps.Count && loop) index = 0;
            }
            IsPlaying = false;
        }

        private static PathRunner runner;
        private static PathRunner Runner => runner ? runner : runner = new GameObject("CPath").AddComponent<PathRunner>();

        private class PathRunner : MonoBehaviour
        {
            private readonly List<CPath> paths = new List<CPath>();

            internal CPath Add(CPath path)
            {
                paths.Add(path);
                return path;
            }

            private void Update()
            {
                foreach (var path in paths.ToList()) path.Advance(Time.deltaTime);
                paths.RemoveAll(p => !p.IsPlaying);
            }
        }
    }

    // Steps that call a setter with a value eased from `from` to `to` over `time` seconds, ending exactly at `to`.
    public static class EasingPath
    {
        public static CPath EasingCubicEaseIn(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => t * t * t);

        public static CPath EasingCubicEaseOut(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => 1 + (t - 1) * (t - 1) * (t - 1));

        public static CPath EasingCubicEaseInOut(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(2 - 2 * t, 3) / 2);

        public static CPath EasingQuadEaseIn(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => t * t);

        public static CPath EasingCircEaseIn(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => 1 - MathF.Sqrt(1 - t * t));

        public static CPath EasingCircEaseOut(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t => MathF.Sqrt(1 - (t - 1) * (t - 1)));

        public static CPath EasingBounceEaseOut(this CPath path, float time, float from, float to, Action<float> setter) =>
            Ease(path, time, from, to, setter, t =>
                t < 1 / 2.75f ? 7.5625f * t * t
                : t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f
                : t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f
                : 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f);

        private static CPath Ease(CPath path, float time, float from, float to, Action<float> setter, Func<float, float> easing) =>
            path.Add(time, spent => setter(spent >= time ? to : from + (to - from) * easing(spent / time)));
    }
}

namespace org.RvnTools.Core.Translation
{
    // The game's texts, from the key=value file that ships beside the program.
    public static class Text
    {
        public const string FileName = "strings.txt";

        private static Dictionary<string, string> strings;

        public static string Get(string key, params object[] args)
        {
            strings ??= File.ReadLines(System.IO.Path.Combine(AppContext.BaseDirectory, FileName))
                .Select(line => line.Split('=', 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
            return strings.TryGetValue(key, out var text) ? string.Format(text, args) : key;
        }
    }
}

namespace org.RvnTools.Tools.Anims.AnimCore
{
    // A flash animation: it shows that it plays for its length in seconds.
    public class AxAnim : MonoBehaviour
    {
        public float Length = 0.3f;
        private CPath path;

        public bool IsPlaying => path is { IsPlaying: true };

        public void Play()
        {
            path?.StopPath();
            path = CPath.Create(this).Wait(Length);
        }
    }
}
