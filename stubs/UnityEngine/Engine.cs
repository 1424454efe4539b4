// Stand-in for Unity's player loop: the one entry (StandIn.Engine.Frame) that the start and the tests call to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Engine
    {
        public class PendingInvoke
        {
            public string method;
            public float due;
            public float rate;
        }

        class Wait
        {
            public Func<bool> ready;
            public bool endOfFrame;
        }

        class PendingDestroy
        {
            public UnityEngine.Object target;
            public float due;
        }

        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<Component> _components = new List<Component>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();
        static float _fixedAccumulator;
        static readonly MainThreadContext _context = new MainThreadContext();

        class MainThreadContext : System.Threading.SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> _posted = new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();

            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                _posted.Enqueue((d, state));
            }

            public void Run()
            {
                int count = _posted.Count;
                while (count-- > 0 && _posted.TryDequeue(out var item))
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Clear()
            {
                _posted.Clear();
            }
        }

        public static readonly Dictionary<string, Action> sceneContents = new Dictionary<string, Action>();

        public static bool quitRequested { get; internal set; }

        public static int Frames(int count, float seconds = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(seconds);
            }
            return count;
        }

        public static void Frame(float seconds = 1f / 60f)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(_context);
            Time.BeginFrame(seconds);
            _fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            Broadcast("Update");
            _context.Run();
            RunInvokes();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            SceneManager.ApplyPendingLoad();
        }

        internal static void Register(UnityEngine.Object o)
        {
            if (o is GameObject go)
            {
                _gameObjects.Add(go);
            }
            else if (o is Component c)
            {
                _components.Add(c);
            }
        }

        internal static IEnumerable<UnityEngine.Object> AllObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                return _gameObjects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).ToList();
            }
            return _components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy)).ToList();
        }

        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            _gameObjects.Clear();
            _components.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            _context.Clear();
            sceneContents.Clear();
            quitRequested = false;
            _fixedAccumulator = 0f;
            Time.Reset();
            UnityEngine.Random.InitState(0);
            SceneManager.Reset();
            System.Threading.SynchronizationContext.SetSynchronizationContext(_context);
        }

        static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform)
            {
                foreach (GameObject go in Hierarchy(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    Awaken(c);
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.live && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.live = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToList())
            {
                foreach (Component c in go.components.ToArray())
                {
                    Disable(c);
                }
                _coroutines.Where(co => co.owner.gameObject == go).ToList().ForEach(co => co.done = true);
                _coroutines.RemoveAll(co => co.done);
            }
        }

        static void Disable(Component c)
        {
            if (c.live)
            {
                c.live = false;
                Call(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled)
            {
                Awaken(b);
            }
            else
            {
                Disable(b);
            }
        }

        internal static void QueueDestroy(UnityEngine.Object o, float t)
        {
            _destroys.Add(new PendingDestroy { target = o, due = Time.time + t });
        }

        internal static void DestroyNow(UnityEngine.Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                foreach (GameObject member in Hierarchy(go).ToList())
                {
                    foreach (Component c in member.components.ToArray())
                    {
                        Disable(c);
                    }
                }
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.SetParentSilently(null);
                _gameObjects.Remove(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                // Other objects, such as assets, are only flagged as destroyed here and get no
                // OnDestroy message, whereas Unity sends OnDestroy to a ScriptableObject when it
                // is destroyed.
                o.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            Disable(c);
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            _coroutines.Where(co => co.owner == c).ToList().ForEach(co => co.done = true);
            _coroutines.RemoveAll(co => co.done);
            _components.Remove(c);
        }

        static void RunStarts()
        {
            foreach (Component c in _components.ToArray())
            {
                if (!c.started && c.live && !c.destroyed && c is MonoBehaviour)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in _components.ToArray())
            {
                if (c.live && c.started && !c.destroyed && c is MonoBehaviour)
                {
                    Call(c, message);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed && mb.invokes.Count > 0)
                {
                    foreach (PendingInvoke invoke in mb.invokes.ToArray())
                    {
                        if (Time.time < invoke.due || mb.destroyed || !mb.invokes.Contains(invoke))
                        {
                            continue;
                        }
                        if (invoke.rate > 0f)
                        {
                            invoke.due += invoke.rate;
                        }
                        else
                        {
                            mb.invokes.Remove(invoke);
                        }
                        // A method name that matches nothing is skipped silently here, whereas
                        // Unity logs an error that the method couldn't be called.
                        Call(mb, invoke.method);
                    }
                }
            }
        }

        static void RunDestroys()
        {
            foreach (PendingDestroy d in _destroys.ToArray())
            {
                if (Time.time >= d.due)
                {
                    _destroys.Remove(d);
                    DestroyNow(d.target);
                }
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int args)
        {
            if (_messages.TryGetValue((type, name, args), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
                if (found != null)
                {
                    break;
                }
            }
            _messages[(type, name, args)] = found;
            return found;
        }

        internal static void SendToAsset(UnityEngine.Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message, 0);
            if (method != null)
            {
                method.Invoke(target, null);
            }
        }

        static void Call(Component c, string message)
        {
            if (c is MonoBehaviour mb)
            {
                Invoke(mb, FindMessage(c.GetType(), message, 0), null);
            }
        }

        static bool Invoke(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(mb, args);
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool SendMessage(MonoBehaviour mb, string message, object value)
        {
            MethodInfo method = FindMessage(mb.GetType(), message, 1);
            if (method != null && (value == null || method.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                return Invoke(mb, method, new[] { value });
            }
            return Invoke(mb, FindMessage(mb.GetType(), message, 0), null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            var co = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.owner == owner && c.routine != null && match(c)).ToList())
            {
                co.done = true;
                if (co.child != null)
                {
                    co.child.done = true;
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (!co.done && co.waitingFor is Wait w && w.endOfFrame == endOfFrame && w.ready())
                {
                    Step(co);
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            co.waitingFor = null;
            co.child = null;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                return;
            }
            co.waitingFor = WaitFor(co, co.routine.Current);
        }

        static Wait WaitFor(Coroutine co, object current)
        {
            int frame = Time.frameCount;
            switch (current)
            {
                case null:
                    return new Wait { ready = () => Time.frameCount > frame };
                case WaitForSeconds s:
                    float due = Time.time + s.seconds;
                    return new Wait { ready = () => Time.time >= due };
                case WaitForSecondsRealtime r:
                    float realDue = Time.unscaledTime + r.waitTime;
                    return new Wait { ready = () => Time.unscaledTime >= realDue };
                case WaitForEndOfFrame _:
                    return new Wait { ready = () => true, endOfFrame = true };
                case CustomYieldInstruction custom:
                    return new Wait { ready = () => !custom.keepWaiting };
                case AsyncOperation op:
                    return new Wait { ready = () => op.isDone };
                case Coroutine other:
                    return new Wait { ready = () => other.done };
                case IEnumerator nested:
                    Coroutine child = StartCoroutine(co.owner, nested);
                    co.child = child;
                    return new Wait { ready = () => child.done };
                // If a WaitForFixedUpdate reaches this case, it resumes after Update on a later
                // frame, while Unity resumes it right after the next FixedUpdate.
                default:
                    return new Wait { ready = () => Time.frameCount > frame };
            }
        }
    }
}
