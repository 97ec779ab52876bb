// Plain stand-in for Unity's UnityEngine.Object, ScriptableObject and the inspector attributes: not
// the engine. Instantiate clones a GameObject's hierarchy and copies its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";

        [NonSerialized]
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
                return true;
            if (bNull)
                return a.destroyed;
            if (aNull)
                return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Gives the name alone. Unity's ToString adds the type in brackets after the name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Only a GameObject can be cloned here, because any other Object fails the cast. Unity
        /// also clones a component passed in, with its GameObject, and returns the copy of the
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Clone((GameObject)(Object)original);
        }

        /// <summary>
        /// The components of type T on objects active in the hierarchy.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are searched, so asking for GameObject gives an empty array here.
            // Unity returns the active GameObjects.
            foreach (Component component in Host.components)
            {
                if (component is T match && component.gameObject.activeInHierarchy)
                    found.Add(match);
            }
            return found.ToArray();
        }

        /// <summary>
        /// EngineDestroy runs at once. Unity's Destroy waits until the end of the current frame,
        /// and it has an overload that takes a delay.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                obj.EngineDestroy();
        }

        internal virtual void EngineDestroy()
        {
            destroyed = true;
        }

        #region Instantiate
        private static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var actives = new List<(GameObject, bool)>();
            GameObject clone = CloneTree(original, null, map, actives);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopySerializedFields(from, (Component)pair.Value, map);
            }
            clone.name = original.name + "(Clone)";
            foreach (var (gameObject, active) in actives)
            {
                if (gameObject != clone)
                    gameObject.m_ActiveSelf = active;
            }
            clone.SetActive(original.activeSelf);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(GameObject, bool)> actives)
        {
            var clone = new GameObject(original.name, original.transform is RectTransform ? typeof(RectTransform) : null);
            clone.m_ActiveSelf = false;
            actives.Add((clone, original.activeSelf));
            clone.tag = original.tag;
            clone.layer = original.layer;
            map[original] = clone;
            map[original.transform] = clone.transform;
            if (parent == null)
            {
                clone.transform.position = original.transform.position;
                clone.transform.rotation = original.transform.rotation;
            }
            else
            {
                clone.transform.SetParent(parent, false);
                clone.transform.localPosition = original.transform.localPosition;
                clone.transform.localRotation = original.transform.localRotation;
            }
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                    map[component] = clone.AddComponent(component.GetType());
            }
            for (int i = 0; i < original.transform.childCount; i++)
                CloneTree(original.transform.GetChild(i).gameObject, clone.transform, map, actives);
            return clone;
        }

        /// <summary>
        /// Copies what Unity serializes: public fields of the game's scripts, all fields of the
        /// stand-in's own components, of primitive, enum, string, struct or Object type, or arrays
        /// and Lists of those. Objects inside the cloned hierarchy are pointed at their clones.
        /// </summary>
        private static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            to.m_Enabled = from.m_Enabled;
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                // Private fields of scripts outside this assembly are never copied, even those
                // that Unity serializes because they are marked SerializeField.
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                if (engineType)
                    flags |= BindingFlags.NonPublic;
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || !IsSerializable(field.FieldType))
                        continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            // Classes that are not Objects are never copied, even if marked Serializable, though
            // Unity serializes them. Any struct is copied, even one that Unity would skip for
            // lacking Serializable.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
        #endregion
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
