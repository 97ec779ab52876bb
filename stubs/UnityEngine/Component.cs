// Plain stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour, with coroutines and
// Invoke: not the engine. The host loop (Host.cs) sends the lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized]
        private GameObject m_GameObject;

        internal bool m_Enabled = true;

        /// <summary>
        /// True while enabled and active in the hierarchy, once the enable message has gone out.
        /// </summary>
        [NonSerialized]
        internal bool running;

        public GameObject gameObject
        {
            get { return m_GameObject; }
            internal set { m_GameObject = value; }
        }

        public Transform transform => m_GameObject.transform;

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        internal void SetEnabled(bool value)
        {
            if (m_Enabled == value)
                return;
            m_Enabled = value;
            if (value && m_GameObject.activeInHierarchy)
                EngineActivate();
            else if (!value && running)
                EngineDisable();
        }

        /// <summary>
        /// The object has become active in the hierarchy, or the component enabled on an active one.
        /// </summary>
        internal virtual void EngineActivate()
        {
            if (m_Enabled && !running)
                EngineEnable();
        }

        internal virtual void EngineDeactivate()
        {
            if (running)
                EngineDisable();
        }

        internal virtual void EngineEnable()
        {
            running = true;
        }

        internal virtual void EngineDisable()
        {
            running = false;
        }

        internal override void EngineDestroy()
        {
            if (running)
                EngineDisable();
            m_GameObject.components.Remove(this);
            Host.components.Remove(this);
            base.EngineDestroy();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;

        [NonSerialized]
        internal bool started;

        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void EngineActivate()
        {
            if (!awoken)
            {
                awoken = true;
                Host.Call(this, "Awake", null);
            }
            if (!destroyed && gameObject.activeInHierarchy)
                base.EngineActivate();
        }

        internal override void EngineDeactivate()
        {
            base.EngineDeactivate();
            StopAllCoroutines();
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            Host.Call(this, "OnEnable", null);
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            Host.Call(this, "OnDisable", null);
        }

        internal override void EngineDestroy()
        {
            base.EngineDestroy();
            StopAllCoroutines();
            Host.invokes.RemoveAll(x => x.owner == this);
            if (awoken)
                Host.Call(this, "OnDestroy", null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Runs the routine at once up to its first yield, as Unity does; the host resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            Host.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
                coroutine.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.PendingInvoke { owner = this, methodName = methodName, time = Time.time + time, frame = Time.frameCount });
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(x => x.owner == this && x.methodName == methodName);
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

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;
        private int resumeFrame;
        private double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Due => !done && Time.frameCount >= resumeFrame && Host.now >= resumeTime;

        /// <summary>
        /// Runs to the next yield: null waits one frame, WaitForSeconds that much game time.
        /// </summary>
        internal void Resume()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.LogException(e);
                more = false;
            }
            if (!more)
            {
                Stop();
                return;
            }
            resumeFrame = Time.frameCount + 1;
            // Any yielded value other than WaitForSeconds waits one frame, so a yielded Coroutine
            // is not awaited here, unlike Unity, which resumes only when that coroutine finishes.
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Host.coroutines.Remove(this);
        }
    }
}
