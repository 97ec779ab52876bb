// Plain stand-in for Unity's UnityEngine.GameObject: not the engine. Activating and deactivating a
// hierarchy runs the components' lifecycle (see Component.cs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every GameObject that exists, prefabs included; a prefab is an inactive object.
        /// </summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        internal bool m_ActiveSelf = true;

        /// <summary>
        /// Any string is accepted here; Unity throws when set to a tag not defined in its tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";

        /// <summary>
        /// Unchecked here; Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            all.Add(this);
            if (components == null)
                return;
            foreach (Type type in components)
            {
                if (type != null && type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
            }
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                return m_ActiveSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Activate();
            else if (was && !now)
                Deactivate();
        }

        /// <summary>
        /// Runs Awake and OnEnable down a hierarchy that has just become active.
        /// </summary>
        internal void Activate()
        {
            foreach (Component component in components.ToArray())
            {
                if (!activeInHierarchy)
                    return;
                if (!component.destroyed)
                    component.EngineActivate();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && activeInHierarchy)
                    child.gameObject.Activate();
            }
        }

        /// <summary>
        /// Runs OnDisable down a hierarchy that has just stopped being active.
        /// </summary>
        internal void Deactivate()
        {
            foreach (Component component in components.ToArray())
                component.EngineDeactivate();
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                    child.gameObject.Deactivate();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            SetSerializedDefaults(component);
            component.gameObject = this;
            components.Add(component);
            Host.components.Add(component);
            if (activeInHierarchy)
                component.EngineActivate();
            return component;
        }

        /// <summary>
        /// Unity's serializer leaves no serialized string, array or List of a script null: an
        /// unset one holds "" or is empty.
        /// </summary>
        private static void SetSerializedDefaults(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.DeclaringType.Assembly == typeof(GameObject).Assembly || field.GetValue(component) != null)
                    continue;
                if (field.FieldType == typeof(string))
                    field.SetValue(component, "");
                else if (field.FieldType.IsArray)
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.destroyed)
                    return found;
            }
            return default(T);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// Calls the method of that name, public or private, on every MonoBehaviour of an active
        /// object, passing the value when the method takes one.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                    Host.Call(behaviour, methodName, value);
            }
        }

        /// <summary>
        /// Here and in FindGameObjectsWithTag, an undefined tag just matches nothing; Unity throws
        /// for a tag not defined in its tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return all.Find(x => x.tag == tag && x.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.FindAll(x => x.tag == tag && x.activeInHierarchy).ToArray();
        }

        internal override void EngineDestroy()
        {
            if (activeInHierarchy)
                Deactivate();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.EngineDestroy();
            foreach (Component component in components.ToArray())
                component.EngineDestroy();
            transform.SetParent(null, false);
            all.Remove(this);
            base.EngineDestroy();
        }
    }
}
