// Stand-in for the Unity engine (not the real thing): objects, game objects and components; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceId;

        private readonly int instanceId;
        private string objectName = string.Empty;

        // set when the object is really destroyed: from then on it compares equal to null
        internal bool isDestroyed;

        public Object()
        {
            instanceId = Interlocked.Increment(ref lastInstanceId);
        }

        public string name
        {
            // Here the name stays readable after the object is destroyed, whereas Unity throws a
            // MissingReferenceException when the name of a destroyed object is read.
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? string.Empty;
        }

        // assets (prefab templates) are not part of the scene
        internal virtual bool IsAsset
        {
            get { return false; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        /// <summary>
        /// Destroys the object at the end of the current frame (or of the next one when called between frames).
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.isDestroyed)
            {
                return;
            }
            if (obj.IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            Engine.MarkForDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null || obj.isDestroyed)
            {
                return;
            }
            if (obj.IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            isDestroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return Engine.CloneGameObject(go, parent) as T;
            }
            if (original is Component component && !(original is Transform))
            {
                var index = component.gameObject.components.IndexOf(component);
                var clone = Engine.CloneGameObject(component.gameObject, parent);
                return clone.components[index] as T;
            }
            if (original is Transform transform)
            {
                return Engine.CloneGameObject(transform.gameObject, parent).transform as T;
            }
            // Unity can clone any Object, such as a ScriptableObject or a Material, but this stub
            // throws ArgumentException for anything that is not a game object or a component.
            throw new ArgumentException("The stand-in can only instantiate game objects and components: " + original.GetType().Name);
        }

        /// <summary>
        /// The stand-in never unloads a scene (LoadSceneAsync loads nothing), so every root object already survives;
        /// as in Unity, only a root game object (or a component on one) can be kept.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null) && !(go.transformComponent.parentValue is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.FindObjectOfType(typeof(T)) as T;
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            var aNull = a is null || a.isDestroyed;
            var bNull = b is null || b.isDestroyed;
            if (b is null)
            {
                return aNull;
            }
            if (a is null)
            {
                return bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareBaseObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareBaseObjects(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (otherObject is null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, otherObject);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return isDestroyed ? "null" : name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal readonly bool isAsset;
        private string tagValue = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        /// <param name="asset">a prefab template: it gets no frames and is not part of the scene</param>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transformComponent = new Transform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            if (!asset)
            {
                Engine.RegisterGameObject(this);
                Engine.RegisterComponent(transformComponent);
            }
        }

        internal override bool IsAsset
        {
            get { return isAsset; }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        /// <summary>
        /// A plain property in this stub, so any int is stored, while Unity logs an error and
        /// rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted here, and null or empty becomes "Untagged", whereas Unity
            // throws a UnityException when the tag is not defined in the project.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || isAsset)
                {
                    return false;
                }
                for (var t = transformComponent; !(t is null); t = t.parentValue)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            if (!isAsset)
            {
                Engine.OnActiveChanged(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return AddComponent(typeof(T)) as T;
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (!component.isDestroyed && component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (!component.isDestroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var component in components)
            {
                if (!component.isDestroyed && component is T item)
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The first active game object of the scene with this name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.FindGameObject(name);
        }

        internal override void DestroyNow()
        {
            Engine.DestroyGameObject(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner == null ? null : owner.transformComponent; }
        }

        internal override string GetName()
        {
            return owner is null ? base.GetName() : owner.name;
        }

        internal override void SetName(string value)
        {
            if (owner is null)
            {
                base.SetName(value);
            }
            else
            {
                owner.name = value;
            }
        }

        internal override bool IsAsset
        {
            get { return !(owner is null) && owner.isAsset; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        // engine state copied by Instantiate (scripts' own fields are not copied by the stand-in)
        internal virtual void CopyEngineState(Component source)
        {
        }

        internal override void DestroyNow()
        {
            Engine.DestroyComponent(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain property in this stub, so changing it calls no script callbacks, whereas in
        /// Unity enabling or disabling a MonoBehaviour calls its OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;

        internal override void CopyEngineState(Component source)
        {
            enabled = ((Behaviour)source).enabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>
        /// The first enabled camera on an active game object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get { return Engine.FindMainCamera(); }
        }

        internal override void CopyEngineState(Component source)
        {
            base.CopyEngineState(source);
            fieldOfView = ((Camera)source).fieldOfView;
        }
    }

    public class Renderer : Component
    {
    }

    public class Collider : Component
    {
    }
}
