// Stand-in for the Unity player loop: lifecycle messages, coroutines, deferred Destroy and a fixed-step
// frame loop, with Time, Input, Debug and Application as the loop exposes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, so Time.deltaTime is constant, unlike in
        /// Unity, where it follows the real frame length.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool _inEndOfFrame;

        internal static int frame;
        internal static double now;

        public static IReadOnlyList<GameObject> Roots => roots;

        public static void Run(float seconds)
        {
            for (var i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
                Step();
        }

        public static void Step()
        {
            frame++;
            now += FrameTime;
            Time.deltaTime = FrameTime;
            List<MonoBehaviour> pending;
            while ((pending = behaviours.Where(behaviour => behaviour.running && !behaviour.started).ToList()).Count > 0)
            {
                foreach (var behaviour in pending.Where(behaviour => !behaviour.started))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // This loop never sends FixedUpdate, which Unity calls on its own physics step.
            SendToStarted("Update");
            ResumeCoroutines();
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.running && behaviour.GetComponent<Animator>() is { enabled: true })
                    Send(behaviour, "OnAnimatorMove");
            }
            SendToStarted("LateUpdate");
            _inEndOfFrame = true;
            ResumeCoroutines();
            _inEndOfFrame = false;
            FlushDestroyed();
        }

        public static void Clear()
        {
            foreach (var root in roots.AsEnumerable().Reverse().ToList())
                DestroyNow(root);
            DestroyQueue.Clear();
            Coroutines.Clear();
            frame = 0;
            now = 0;
            Input.ScreenHeld = false;
        }

        private static void SendToStarted(string message)
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.running && behaviour.started)
                    Send(behaviour, message);
            }
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            if (behaviour.destroyed)
                return;
            var type = behaviour.GetType();
            if (!Messages.TryGetValue((type, message), out var method))
            {
                for (var owner = type; method is null && owner != typeof(MonoBehaviour); owner = owner.BaseType)
                    method = owner.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                      BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Messages[(type, message)] = method;
            }
            if (method is null)
                return;
            try
            {
                if (method.Invoke(behaviour, null) is IEnumerator routine)
                    StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        internal static void Sync(GameObject gameObject, bool withChildren = true)
        {
            if (gameObject is null || gameObject.destroyed)
                return;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                var running = behaviour.awoken && behaviour.isActiveAndEnabled && !behaviour.destroyed;
                if (running != behaviour.running)
                {
                    behaviour.running = running;
                    Send(behaviour, running ? "OnEnable" : "OnDisable");
                }
                if (!gameObject.activeInHierarchy)
                    StopCoroutines(behaviour);
            }
            if (withChildren)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    Sync(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines.Where(coroutine => coroutine.owner == owner))
                coroutine.done = true;
        }

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                var routine = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = routine.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                coroutine.waitingFor = routine.Current;
                switch (routine.Current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        coroutine.resumeTime = now + wait.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        // A yield of WaitForEndOfFrame resumes after LateUpdate in this stub,
                        // whereas Unity resumes it after rendering.
                        coroutine.resumeFrame = _inEndOfFrame ? frame + 1 : frame;
                        return;
                    default:
                        coroutine.resumeFrame = frame + 1;
                        return;
                }
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                if (coroutine.done)
                    continue;
                var ready = coroutine.waitingFor switch
                {
                    WaitForSeconds _ => !_inEndOfFrame && now >= coroutine.resumeTime - 1e-6,
                    WaitForEndOfFrame _ => _inEndOfFrame && coroutine.resumeFrame <= frame,
                    _ => !_inEndOfFrame && coroutine.resumeFrame <= frame
                };
                if (ready)
                    Advance(coroutine);
            }
            Coroutines.RemoveAll(coroutine => coroutine.done);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.destroyQueued)
                return;
            obj.destroyQueued = true;
            DestroyQueue.Add(obj);
        }

        private static void FlushDestroyed()
        {
            while (DestroyQueue.Count > 0)
            {
                var obj = DestroyQueue[0];
                DestroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray())
                    DestroyNow(component);
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                roots.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (behaviour.running)
                        Send(behaviour, "OnDisable");
                    if (behaviour.awoken)
                        Send(behaviour, "OnDestroy");
                    StopCoroutines(behaviour);
                    behaviours.Remove(behaviour);
                }
                if (component is not Transform)
                    component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time => (float)Engine.now;
    }

    public static class Input
    {
        public static bool ScreenHeld;

        public static bool GetMouseButton(int button)
        {
            // Only the left button can read as held, and only through ScreenHeld, so every other
            // button is always false here.
            return button == 0 && ScreenHeld;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // This stub prints the address to standard output instead of opening it as Unity does.
            Console.WriteLine("open " + url);
        }
    }
}
