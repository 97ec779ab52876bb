// Plain stand-in for the Unity player loop, with Time, Input, Cursor, Application, Debug, Screen
// and Camera: not the engine. Host is the host side: the example and the tests call Frame to run
// one frame in Unity's order and say which keys are down.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal struct PendingInvoke
        {
            public MonoBehaviour owner;
            public string methodName;
            public double time;
            public int frame;
        }

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static double now;
        private static double fixedNow;
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>
        /// Where Debug lines go.
        /// </summary>
        public static TextWriter Log = Console.Out;

        /// <summary>
        /// Set by Application.Quit.
        /// </summary>
        public static bool QuitRequested;

        /// <summary>
        /// The keys and mouse buttons held during the next frames, and the mouse axes of the next frame.
        /// </summary>
        public static void SetInput(IEnumerable<KeyCode> held, float mouseX = 0, float mouseY = 0)
        {
            Input.next = new HashSet<KeyCode>(held);
            Input.mouseX = mouseX;
            Input.mouseY = mouseY;
        }

        /// <summary>
        /// Runs one frame: the fixed steps due, each FixedUpdate then the physics step; Start of new
        /// components, Update, the coroutines and invokes due, then agents, animators, tweens and
        /// the camera rig.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Input.BeginFrame();
            now += deltaTime;
            RunStarts();
            // Every fixed step that is due runs, however large deltaTime is. Unity caps the time a
            // frame can count at Time.maximumDeltaTime, a third of a second by default, so it
            // would run fewer catch-up steps after a long frame.
            while (fixedNow + Time.fixedDeltaTime <= now + 1e-6)
            {
                fixedNow += Time.fixedDeltaTime;
                Time.time = (float)fixedNow;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour behaviour in Running<MonoBehaviour>())
                {
                    if (behaviour.started)
                        Call(behaviour, "FixedUpdate", null);
                }
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.time = (float)now;
            Time.deltaTime = deltaTime;
            RunStarts();
            foreach (MonoBehaviour behaviour in Running<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.running)
                    Call(behaviour, "Update", null);
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Due)
                    coroutine.Resume();
            }
            foreach (PendingInvoke invoke in invokes.ToArray())
            {
                if (invoke.time <= now && invoke.frame < Time.frameCount && invokes.Remove(invoke))
                    Call(invoke.owner, invoke.methodName, null);
            }
            UnityEngine.AI.NavMeshAgent.StepAll(deltaTime);
            Animator.StepAll(deltaTime);
            DG.Tweening.DOTween.StepAll(deltaTime);
            Cinemachine.CinemachineFreeLook.StepAll();
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in Running<MonoBehaviour>())
            {
                if (!behaviour.started && behaviour.running)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
        }

        internal static IEnumerable<T> Running<T>() where T : Component
        {
            return components.OfType<T>().Where(x => x.running).ToArray();
        }

        /// <summary>
        /// Calls a message method by name, public or private, found on the script's own class or
        /// the nearest base class that declares it. A thrown exception is logged, as Unity does.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string methodName, object value)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, value != null);
            if (method == null)
                return;
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = null;
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                if (value == null)
                    args = new[] { type.IsValueType ? Activator.CreateInstance(type) : null };
                else
                    args = new[] { type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type) };
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName, bool withValue)
        {
            if (methods.TryGetValue((type, methodName, withValue), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == methodName && m.GetParameters().Length <= 1).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withValue ? 1 : 0)) ?? candidates.FirstOrDefault();
            }
            methods[(type, methodName, withValue)] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// The values here count up from 0 in this order. Unity's KeyCode uses character codes,
        /// such as 97 for A and 32 for Space, so stored or cast numbers do not carry over.
        /// </summary>
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Return, Escape, F1, Mouse0, Mouse1,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> next = new HashSet<KeyCode>();
        internal static float mouseX, mouseY;
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(next.Except(held));
            held = new HashSet<KeyCode>(next);
        }

        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            // Only the two mouse axes give a value here, and every other name gives 0. Unity reads
            // Horizontal and Vertical from the keys and throws for an axis that is not set up.
            if (axisName == "Mouse X")
                return mouseX;
            if (axisName == "Mouse Y")
                return mouseY;
            return 0;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only a flag is set here, and nothing stops. Unity's Quit closes the player, and the
            // editor ignores it.
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log.WriteLine("[" + Time.time.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "] " + message);
        }

        public static void LogError(object message)
        {
            Log("Error: " + message);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here. Unity reports the size of the actual window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Host.Running<Camera>().FirstOrDefault(x => x.CompareTag("MainCamera"));
    }
}
