// Stand-in for the engine's Instantiate: clones a game object hierarchy, copying each component's
// public and [SerializeField] fields (the engine's own components copy all their state but their
// [NonSerialized] bookkeeping) and pointing references inside the original at their counterparts
// in the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = Runtime.loading;
            Runtime.loading = true;
            GameObject clone;
            try
            {
                clone = CloneObject(original, map);
                clone.name = original.name + "(Clone)";
                clone.transform.SetParent(parent, false);
                clone.transform.position = position;
                clone.transform.rotation = rotation;
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                {
                    if (pair.Key is Component source && source is not Transform)
                    {
                        CopyFields(source, (Component)pair.Value, map);
                    }
                }
                foreach (Animator animator in Runtime.Subtree(clone).SelectMany(go => go.components.OfType<Animator>()))
                {
                    animator.OwnBehaviours();
                }
            }
            finally
            {
                Runtime.loading = wasLoading;
            }
            Runtime.Activate(clone);
            return clone;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => c is not Transform))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneObject(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            copy.SetActive(source.activeSelf);
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Cloner).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if (field.IsInitOnly || field.IsNotSerialized || !(engineType || serialized) || typeof(IEnumerator).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (type == typeof(Behaviour) && field.Name != "isEnabled")
                    {
                        continue;
                    }
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is null)
            {
                return null;
            }
            if (map.TryGetValue(value, out object counterpart))
            {
                return counterpart;
            }
            if (value is IList list && value.GetType().IsGenericType && value is not Array)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            // Any other reference, such as an instance of a [Serializable] class or a dictionary,
            // is shared with the original here. Unity instead copies serializable class fields by
            // value, and it leaves fields it does not serialize, such as dictionaries, at the
            // values the new component's constructor gave them.
            return value;
        }
    }
}
