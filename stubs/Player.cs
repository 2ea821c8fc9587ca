// Stand-in for the engine's player: the frame loop on a virtual clock (each frame 1/60 s
// unscaled), coroutines, invokes, scene loading, time, input, screen, application and debug
// output. Nothing is rendered and no window opens. Player is the host's part: the members Unity
// keeps inside its player (registering and loading scenes, running a frame, feeding a click).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    /// <summary>The host's part: drives the stand-in as the engine's player would.</summary>
    public static class Player
    {
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static bool quitRequested;

        public static void RegisterScene(int buildIndex, Action buildScene)
        {
            scenes[buildIndex] = buildScene;
        }

        /// <summary>A root object kept out of the scene, as a prefab asset is: no messages, not found, no physics.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.isPrefab = true;
            return prefab;
        }

        /// <summary>A left click at the screen position, reported during the next frame.</summary>
        public static void Click(Vector3 screenPosition)
        {
            Input.pendingClick = screenPosition;
        }

        public static void RunFrame()
        {
            Input.BeginFrame();
            Time.Advance();
            foreach (Behaviour behaviour in Runtime.behaviours.ToArray())
            {
                if (Runtime.Live(behaviour) && !behaviour.started && !behaviour.gameObject.pendingDestroy)
                {
                    behaviour.started = true;
                    Runtime.Send(behaviour, behaviour.messages.Start);
                }
            }
            Time.fixedAccumulator += Time.deltaTime;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime * 0.9999f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                // Time.deltaTime keeps the frame's value while FixedUpdate runs, unlike Unity,
                // where reading Time.deltaTime inside FixedUpdate gives fixedDeltaTime.
                Runtime.SendToAll(m => m.FixedUpdate);
                Physics.Step();
            }
            Runtime.SendToAll(m => m.Update);
            foreach (NavMeshAgent agent in Runtime.navAgents.ToArray())
            {
                agent.Move(Time.deltaTime);
            }
            Runtime.RunInvokes();
            Runtime.RunCoroutines(false);
            foreach (Animator animator in Runtime.animators.ToArray())
            {
                animator.Step();
            }
            Runtime.SendToAll(m => m.LateUpdate);
            Runtime.RunCoroutines(true);
            Runtime.FlushDestroyed();
            Input.EndFrame();
        }

        /// <summary>Closes the player: every object, kept ones included, is destroyed and the clock starts over.</summary>
        public static void Shutdown()
        {
            foreach (GameObject go in Runtime.objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    Runtime.DestroyNow(go);
                }
            }
            Runtime.coroutines.Clear();
            Runtime.invokes.Clear();
            Runtime.destroyQueue.Clear();
            Physics.touching.Clear();
            Time.Reset();
            Input.pendingClick = null;
            Screen.fullScreen = false;
            quitRequested = false;
        }
    }

    public static class Time
    {
        private static double clock;
        internal static float fixedAccumulator;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time => (float)clock;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = 1f / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            clock += deltaTime;
        }

        internal static void Reset()
        {
            clock = 0;
            fixedAccumulator = 0;
            timeScale = 1f;
            deltaTime = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private double resumeAt;
        private int yieldedFrame;
        internal bool done;
        internal bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs at once, nested.</summary>
        internal void Advance()
        {
            yieldedFrame = Time.frameCount;
            while (!stopped)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (stopped)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        return;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = top.Current;
                if (waitingOn is WaitForSeconds wait)
                {
                    resumeAt = Time.time + wait.seconds;
                }
                return;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitingOn is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || yieldedFrame == Time.frameCount)
            {
                return false;
            }
            switch (waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeAt;
                case WaitUntil until:
                    try
                    {
                        return until.predicate();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        return false;
                    }
                case Coroutine other:
                    return other.done || other.stopped;
                default:
                    return true;
            }
        }
    }

    internal sealed class Invocation
    {
        public readonly MonoBehaviour owner;
        public readonly string methodName;
        public readonly MethodInfo method;
        public double due;
        public readonly float rate;

        public Invocation(MonoBehaviour owner, string methodName, double due, float rate)
        {
            this.owner = owner;
            this.methodName = methodName;
            this.due = due;
            this.rate = rate;
            method = Messages.Find(owner.GetType(), methodName, Type.EmptyTypes);
        }
    }

    /// <summary>The engine's bookkeeping: every object, behaviour, coroutine and invoke, and the messages.</summary>
    internal static class Runtime
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<Behaviour> behaviours = new List<Behaviour>();
        public static readonly List<Collider> colliders = new List<Collider>();
        public static readonly List<NavMeshAgent> navAgents = new List<NavMeshAgent>();
        public static readonly List<Animator> animators = new List<Animator>();
        public static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static readonly List<Invocation> invokes = new List<Invocation>();
        public static readonly List<Object> destroyQueue = new List<Object>();
        public static bool loading;

        public static void Register(Component component)
        {
            switch (component)
            {
                case Behaviour behaviour:
                    behaviour.messages = Messages.For(behaviour.GetType());
                    behaviours.Add(behaviour);
                    if (behaviour is NavMeshAgent agent)
                    {
                        navAgents.Add(agent);
                    }
                    if (behaviour is Animator animator)
                    {
                        animators.Add(animator);
                    }
                    break;
                case Collider collider:
                    collider.id = colliders.Count == 0 ? 0 : colliders[colliders.Count - 1].id + 1;
                    colliders.Add(collider);
                    break;
            }
        }

        /// <summary>Awake, enabled and on an active object in the scene.</summary>
        public static bool Live(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.InScene;
        }

        public static void Send(Behaviour behaviour, MethodInfo method, object argument = null)
        {
            if (method is null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, argument is null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public static void SendToAll(Func<Messages, MethodInfo> message)
        {
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                MethodInfo method = message(behaviour.messages);
                if (method is not null && behaviour.started && Live(behaviour))
                {
                    Send(behaviour, method);
                }
            }
        }

        public static void Wake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, behaviour.messages.Awake);
            }
            if (behaviour.enabled && !behaviour.enableSent && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                SendEnable(behaviour);
            }
        }

        public static void SendEnable(Behaviour behaviour)
        {
            behaviour.enableSent = true;
            Send(behaviour, behaviour.messages.OnEnable);
        }

        public static void SendDisable(Behaviour behaviour)
        {
            if (behaviour.enableSent)
            {
                behaviour.enableSent = false;
                Send(behaviour, behaviour.messages.OnDisable);
            }
        }

        /// <summary>Awake and OnEnable for the object and its active descendants, parents first.</summary>
        public static void Activate(GameObject go)
        {
            if (loading || !go.InScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        public static void Deactivate(GameObject go)
        {
            foreach (GameObject member in Subtree(go))
            {
                foreach (Behaviour behaviour in member.components.OfType<Behaviour>().ToArray())
                {
                    SendDisable(behaviour);
                }
                StopCoroutinesOf(member);
            }
        }

        public static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> members = new List<GameObject> { go };
            for (int i = 0; i < members.Count; i++)
            {
                members.AddRange(members[i].transform.children.Select(child => child.gameObject));
            }
            return members;
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner.gameObject == go)
                {
                    coroutine.stopped = true;
                }
            }
        }

        public static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> members = Subtree(go);
                foreach (GameObject member in members)
                {
                    member.components.OfType<Behaviour>().ToList().ForEach(SendDisable);
                }
                foreach (GameObject member in members)
                {
                    foreach (Behaviour behaviour in member.components.OfType<Behaviour>().ToArray())
                    {
                        if (behaviour.awoken)
                        {
                            Send(behaviour, behaviour.messages.OnDestroy);
                        }
                    }
                }
                go.transform.SetParent(null);
                foreach (GameObject member in members)
                {
                    member.components.ToList().ForEach(Forget);
                    member.destroyed = true;
                    objects.Remove(member);
                }
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour)
                {
                    SendDisable(behaviour);
                    if (behaviour.awoken)
                    {
                        Send(behaviour, behaviour.messages.OnDestroy);
                    }
                }
                component.gameObject.components.Remove(component);
                Forget(component);
            }
            obj.destroyed = true;
        }

        private static void Forget(Component component)
        {
            component.destroyed = true;
            behaviours.Remove(component as Behaviour);
            colliders.Remove(component as Collider);
            navAgents.Remove(component as NavMeshAgent);
            animators.Remove(component as Animator);
            coroutines.RemoveAll(c => c.owner == (object)component);
            invokes.RemoveAll(i => i.owner == (object)component);
        }

        public static void FlushDestroyed()
        {
            Object[] queued = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object obj in queued)
            {
                DestroyNow(obj);
            }
        }

        public static void RunInvokes()
        {
            while (true)
            {
                Invocation next = invokes
                    .Where(i => i.due <= Time.time && i.owner.gameObject.activeInHierarchy && i.owner.gameObject.InScene)
                    .OrderBy(i => i.due)
                    .FirstOrDefault();
                if (next is null)
                {
                    return;
                }
                if (next.rate > 0f)
                {
                    next.due += next.rate;
                }
                else
                {
                    invokes.Remove(next);
                }
                Send(next.owner, next.method);
            }
        }

        public static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && !coroutine.done && coroutine.Ready(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }

        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            loading = true;
            try
            {
                Player.scenes[buildIndex]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    Activate(go);
                }
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Every message goes as plain text to standard error with no stack trace or context
        /// object, while Unity writes to its console and player log; warnings and exceptions only
        /// get a text prefix here.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static string companyName = "DefaultCompany";
        public static string productName = "Simulation";

        /// <summary>$XDG_CONFIG_HOME/unity3d/company/product, or ~/.config/... when the variable is unset.</summary>
        public static string persistentDataPath
        {
            get
            {
                string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config))
                {
                    // This path pattern is used on every operating system here, while Unity's
                    // player uses it on Linux and has its own locations on other platforms.
                    config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                }
                return Path.Combine(config, "unity3d", companyName, productName);
            }
        }

        public static void Quit()
        {
            foreach (Behaviour behaviour in Runtime.behaviours.ToArray())
            {
                if (behaviour.awoken)
                {
                    Runtime.Send(behaviour, behaviour.messages.OnApplicationQuit);
                }
            }
            // Quit only sets a flag here, so frames keep running until the host reads
            // quitRequested and stops calling RunFrame, while in Unity's player Quit closes the
            // application itself.
            Player.quitRequested = true;
        }
    }

    public static class Screen
    {
        public static bool fullScreen;
        /// <summary>
        /// Width and height are fixed, writable values with no window behind them, while Unity
        /// reports the current screen or window size in pixels and makes these read-only.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Input
    {
        internal static Vector3? pendingClick;
        private static bool clicked;

        /// <summary>
        /// The position changes only when Player.Click feeds a click, so it holds the last click's
        /// position between clicks, whereas Unity updates it from the pointer every frame.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 can report a press, and only during the one frame after Player.Click;
        /// every other button always gives false, unlike Unity, which reports the real mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;

        internal static void BeginFrame()
        {
            clicked = pendingClick.HasValue;
            if (clicked)
            {
                mousePosition = pendingClick.Value;
            }
            pendingClick = null;
        }

        internal static void EndFrame()
        {
            clicked = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the registered scene.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // The scene is torn down and rebuilt at once, inside this call, whereas Unity's
            // LoadScene completes in the next frame; an index with no registered builder throws
            // here, while Unity logs an error instead.
            Runtime.LoadScene(sceneBuildIndex);
        }
    }
}
