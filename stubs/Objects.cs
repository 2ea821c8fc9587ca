// Stand-in for the engine's object model: objects, game objects, components, behaviours and
// transforms, with the lifecycle messages the scripts rely on. It renders nothing; the frame loop
// that drives it is in Player.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;
        internal bool pendingDestroy;

        public string name
        {
            get { return this is Component component && component.gameObject is not null ? component.gameObject.name : objectName; }
            set
            {
                if (this is Component component && component.gameObject is not null)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        /// <summary>A destroyed object compares equal to null, as the engine's objects do.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aMissing = a is null || a.destroyed;
            bool bMissing = b is null || b.destroyed;
            if (aMissing || bMissing)
            {
                return aMissing && bMissing;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// This returns the bare name. Unity's Object.ToString appends the type in parentheses, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, position, rotation, parent);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || obj.pendingDestroy)
            {
                return;
            }
            obj.pendingDestroy = true;
            Runtime.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.objects.ToArray())
            {
                if (!go.InScene || !(includeInactive || go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T asT)
                {
                    found.Add(asT);
                }
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool isPrefab;
        private bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Runtime.objects.Add(this);
        }

        public GameObject() : this("New Game Object")
        {
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>In the loaded scene: not destroyed and not part of a prefab.</summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        /// <summary>
        /// This is a plain string comparison, so a tag that was never defined simply gives false,
        /// whereas Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            if (value)
            {
                active = true;
                if (activeInHierarchy)
                {
                    Runtime.Activate(this);
                }
            }
            else
            {
                bool wasActive = activeInHierarchy;
                active = false;
                if (wasActive)
                {
                    Runtime.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required is not null && GetComponent(required) is null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour behaviour && InScene && activeInHierarchy && !Runtime.loading)
            {
                Runtime.Wake(behaviour);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Runtime.Register(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>Active objects only: this one, then its descendants depth first.</summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, found);
            }
        }

        /// <summary>
        /// Inactive game objects are searched here as well. Unity's GetComponentInParent, without
        /// the includeInactive argument, skips components on inactive game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found is not null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            return Runtime.objects.FirstOrDefault(go => go.name == name && go.InScene && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enableSent;
        internal Messages messages;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (gameObject is null || !awoken || !gameObject.InScene || !gameObject.activeInHierarchy || Runtime.loading)
                {
                    return;
                }
                if (value)
                {
                    Runtime.SendEnable(this);
                }
                else
                {
                    Runtime.SendDisable(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            // This returns null silently for an inactive or missing game object, whereas Unity
            // logs an error that the coroutine could not start because the game object is
            // inactive.
            if (routine is null || gameObject is null || !gameObject.InScene || !gameObject.activeInHierarchy)
            {
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Runtime.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(System.Collections.IEnumerator routine)
        {
            foreach (Coroutine coroutine in Runtime.coroutines)
            {
                if (coroutine.owner == this && coroutine.routine == routine)
                {
                    coroutine.stopped = true;
                }
            }
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine is not null)
            {
                coroutine.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Runtime.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.stopped = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.invokes.Add(new Invocation(this, methodName, Time.time + time, 0f));
        }

        /// <summary>Repeats in scaled time; several calls fall in one frame when the rate is short.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.invokes.Add(new Invocation(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke(string methodName)
        {
            Runtime.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);
        }

        public void CancelInvoke()
        {
            Runtime.invokes.RemoveAll(i => i.owner == this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;

        public Vector3 position
        {
            // Parent scale is not applied here. With a parent at (1, 0, 0) scaled by 2 and a local
            // position of (1, 0, 0), this gives (2, 0, 0), where Unity gives (3, 0, 0). The setter
            // likewise ignores scale.
            get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only world position and rotation are kept here. Unity's SetParent with
            // worldPositionStays also adjusts the local scale so that the world scale stays the
            // same.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }
    }

    /// <summary>Message methods found by name on a behaviour's class and its bases.</summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnTriggerEnter, OnTriggerExit;

        public static Messages For(Type type)
        {
            if (!cache.TryGetValue(type, out Messages messages))
            {
                messages = new Messages();
                foreach (FieldInfo field in typeof(Messages).GetFields())
                {
                    Type[] parameters = field.Name.StartsWith("OnTrigger") ? new[] { typeof(Collider) } : Type.EmptyTypes;
                    field.SetValue(messages, Find(type, field.Name, parameters));
                }
                cache[type] = messages;
            }
            return messages;
        }

        public static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t is not null && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method is not null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// This attribute and the Space, Tooltip and Range attributes below ignore their constructor
    /// arguments in this stub. Unity's keep them in public fields: header, height, tooltip, and min
    /// and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
