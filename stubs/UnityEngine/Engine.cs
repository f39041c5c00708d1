// Stand-in for the Unity engine (not the real thing): the frame loop, script messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: what Unity's player loop does. Call RunFrame once per frame from one thread.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Component> sceneComponents = new List<Component>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> markedForDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static int frameCount;
        private static bool inFrame;
        private static bool endOfFramePassed;
        private static bool initializeMethodsRun;

        /// <summary>
        /// Runs one frame: Start of the components added since the last frame, Update, coroutines waiting for the
        /// next frame or for a finished instruction, LateUpdate, coroutines waiting for the end of the frame, then the
        /// objects marked by Destroy are destroyed.
        /// </summary>
        public static void RunFrame()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Engine.RunFrame must not be called from inside a frame.");
            }
            inFrame = true;
            try
            {
                if (!initializeMethodsRun)
                {
                    initializeMethodsRun = true;
                    RunInitializeOnLoadMethods();
                }
                frameCount++;
                endOfFramePassed = false;
                Input.BeginFrame();
                CompleteOperations();

                // Awake, Start, Update, LateUpdate and OnDestroy are the only messages this stub
                // sends. Unity also sends OnEnable, OnDisable, FixedUpdate and others.
                RunStarts();
                foreach (var behaviour in ActiveBehaviours())
                {
                    if (CanReceiveFrame(behaviour))
                    {
                        SendMessage(behaviour, "Update");
                    }
                }
                ResumeCoroutines(false);
                foreach (var behaviour in ActiveBehaviours())
                {
                    if (CanReceiveFrame(behaviour))
                    {
                        SendMessage(behaviour, "LateUpdate");
                    }
                }
                endOfFramePassed = true;
                ResumeCoroutines(true);
                // Here objects marked by Destroy are removed only after the end-of-frame
                // coroutines have run, so those coroutines still see them. Unity destroys them
                // after the current Update loop and before rendering, which comes before
                // WaitForEndOfFrame resumes.
                DestroyMarked();

                coroutines.RemoveAll(c => c.finished);
                sceneComponents.RemoveAll(c => c.isDestroyed);
                sceneObjects.RemoveAll(g => g.isDestroyed);
            }
            finally
            {
                inFrame = false;
            }
        }

        #region scene

        internal static void RegisterGameObject(GameObject gameObject)
        {
            sceneObjects.Add(gameObject);
        }

        internal static void RegisterComponent(Component component)
        {
            sceneComponents.Add(component);
        }

        internal static Component AddComponent(GameObject gameObject, Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (gameObject.isDestroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name + " to " + gameObject.name + ".");
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                return gameObject.transformComponent as RectTransform ?? ReplaceWithRectTransform(gameObject);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add a second Transform to " + gameObject.name + ".");
                return null;
            }
            var disallowing = FindDisallowMultipleType(componentType);
            if (disallowing != null && gameObject.GetComponent(disallowing) != null)
            {
                Debug.LogErrorFormat("Can't add component '{0}' to {1} because such a component is already added to the game object!", componentType.Name, gameObject.name);
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var required = require.m_Type0;
                if (required == null || gameObject.GetComponent(required) != null)
                {
                    continue;
                }
                if (required.IsAbstract)
                {
                    Debug.LogWarningFormat("{0} requires a component of the abstract type {1}, which {2} does not have yet.", componentType.Name, required.Name, gameObject.name);
                }
                else
                {
                    AddComponent(gameObject, required);
                }
            }
            var component = CreateComponent(gameObject, componentType);
            if (component is MonoBehaviour behaviour && gameObject.activeInHierarchy)
            {
                Awake(behaviour);
            }
            return component;
        }

        private static Component CreateComponent(GameObject gameObject, Type componentType)
        {
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            component.owner = gameObject;
            gameObject.components.Add(component);
            if (!gameObject.isAsset)
            {
                RegisterComponent(component);
                if (component is MonoBehaviour behaviour)
                {
                    pendingStart.Add(behaviour);
                }
            }
            return component;
        }

        private static Type FindDisallowMultipleType(Type componentType)
        {
            Type found = null;
            for (var type = componentType; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                if (type.IsDefined(typeof(DisallowMultipleComponent), false))
                {
                    found = type;
                }
            }
            return found;
        }

        // the game object's transform becomes a RectTransform, keeping its pose, parent and children
        private static RectTransform ReplaceWithRectTransform(GameObject gameObject)
        {
            var old = gameObject.transformComponent;
            var rect = new RectTransform();
            rect.owner = gameObject;
            rect.CopyLocalPose(old);
            rect.parentValue = old.parentValue;
            if (!(old.parentValue is null))
            {
                var siblings = old.parentValue.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (var child in old.children)
            {
                child.parentValue = rect;
                rect.children.Add(child);
            }
            old.children.Clear();
            old.parentValue = null;
            old.isDestroyed = true;
            gameObject.components[gameObject.components.IndexOf(old)] = rect;
            gameObject.transformComponent = rect;
            if (!gameObject.isAsset)
            {
                RegisterComponent(rect);
            }
            return rect;
        }

        internal static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var created = new List<MonoBehaviour>();
            var clone = CloneHierarchy(original, null, created);
            clone.name = original.name + "(Clone)";
            if (!(original.transformComponent.parentValue is null))
            {
                clone.transformComponent.localRotationValue = original.transformComponent.rotation;
                clone.transformComponent.localPositionValue = original.transformComponent.position;
            }
            if (!(parent is null))
            {
                clone.transformComponent.SetParent(parent, false);
            }
            foreach (var behaviour in created)
            {
                if (!behaviour.isDestroyed && !behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    Awake(behaviour);
                }
            }
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, List<MonoBehaviour> created)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            if (source.transformComponent is RectTransform)
            {
                ReplaceWithRectTransform(go);
            }
            go.transformComponent.CopyLocalPose(source.transformComponent);
            go.transformComponent.CopyEngineState(source.transformComponent);
            if (!(parent is null))
            {
                go.transformComponent.parentValue = parent;
                parent.children.Add(go.transformComponent);
            }
            foreach (var component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                var copy = CreateComponent(go, component.GetType());
                if (copy == null)
                {
                    continue;
                }
                copy.CopyEngineState(component);
                if (copy is MonoBehaviour behaviour)
                {
                    created.Add(behaviour);
                }
            }
            foreach (var child in source.transformComponent.children)
            {
                CloneHierarchy(child.owner, go.transformComponent, created);
            }
            return go;
        }

        internal static GameObject FindGameObject(string name)
        {
            foreach (var go in sceneObjects)
            {
                // In this stub the name is matched whole, while Unity's GameObject.Find also
                // accepts a slash-separated path through the hierarchy.
                if (!go.isDestroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            if (type == typeof(GameObject))
            {
                return FindFirstActiveGameObject();
            }
            foreach (var component in sceneComponents)
            {
                if (!component.isDestroyed && type.IsInstanceOfType(component) && component.owner.activeInHierarchy)
                {
                    return component;
                }
            }
            return type == typeof(Object) ? FindFirstActiveGameObject() : null;
        }

        private static GameObject FindFirstActiveGameObject()
        {
            foreach (var go in sceneObjects)
            {
                if (!go.isDestroyed && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal static Camera FindMainCamera()
        {
            foreach (var component in sceneComponents)
            {
                if (component is Camera camera && !camera.isDestroyed && camera.enabled
                    && camera.owner.tag == "MainCamera" && camera.owner.activeInHierarchy)
                {
                    return camera;
                }
            }
            return null;
        }

        // activation changed (SetActive or a new parent): wake what became active, stop coroutines of what did not
        internal static void OnActiveChanged(GameObject root)
        {
            foreach (var go in Hierarchy(root))
            {
                var active = go.activeInHierarchy;
                foreach (var component in go.components.ToArray())
                {
                    if (!(component is MonoBehaviour behaviour) || behaviour.isDestroyed)
                    {
                        continue;
                    }
                    if (active && !behaviour.awoken)
                    {
                        Awake(behaviour);
                    }
                    else if (!active)
                    {
                        StopCoroutines(behaviour);
                    }
                }
            }
        }

        internal static void OnParentChanged(Transform transform)
        {
            if (!transform.owner.isAsset)
            {
                OnActiveChanged(transform.owner);
            }
        }

        private static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transformComponent);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                list.Add(t.owner);
                for (var i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
            return list;
        }

        #endregion

        #region destroy

        internal static void MarkForDestroy(Object obj)
        {
            if (!markedForDestroy.Contains(obj))
            {
                markedForDestroy.Add(obj);
            }
        }

        private static void DestroyMarked()
        {
            while (markedForDestroy.Count > 0)
            {
                var batch = markedForDestroy.ToArray();
                markedForDestroy.Clear();
                foreach (var obj in batch)
                {
                    if (!obj.isDestroyed)
                    {
                        obj.DestroyNow();
                    }
                }
            }
        }

        internal static void DestroyGameObject(GameObject root)
        {
            if (root.isDestroyed)
            {
                return;
            }
            var all = Hierarchy(root);
            foreach (var go in all)
            {
                foreach (var component in go.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.isDestroyed)
                    {
                        StopCoroutines(behaviour);
                        SendMessage(behaviour, "OnDestroy");
                    }
                }
            }
            var rootTransform = root.transformComponent;
            if (!(rootTransform.parentValue is null))
            {
                rootTransform.parentValue.children.Remove(rootTransform);
            }
            foreach (var go in all)
            {
                foreach (var component in go.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        StopCoroutines(behaviour);
                        pendingStart.Remove(behaviour);
                    }
                    component.isDestroyed = true;
                }
                go.isDestroyed = true;
            }
        }

        internal static void DestroyComponent(Component component)
        {
            if (component.isDestroyed)
            {
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
                if (behaviour.awoken)
                {
                    SendMessage(behaviour, "OnDestroy");
                }
                pendingStart.Remove(behaviour);
            }
            if (!(component.owner is null))
            {
                component.owner.components.Remove(component);
            }
            component.isDestroyed = true;
        }

        // used by AssetBundle.Unload(true): assets are destroyed without the scene's checks
        internal static void DestroyAsset(GameObject asset)
        {
            foreach (var go in Hierarchy(asset))
            {
                foreach (var component in go.components)
                {
                    component.isDestroyed = true;
                }
                go.isDestroyed = true;
            }
        }

        #endregion

        #region messages

        private static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            SendMessage(behaviour, "Awake");
        }

        private static void RunStarts()
        {
            // components added while Start runs get their own Start in the next frame
            foreach (var behaviour in pendingStart.ToArray())
            {
                if (behaviour.isDestroyed)
                {
                    pendingStart.Remove(behaviour);
                    continue;
                }
                if (!behaviour.awoken || !behaviour.enabled || !behaviour.owner.activeInHierarchy)
                {
                    continue;
                }
                pendingStart.Remove(behaviour);
                behaviour.started = true;
                var routine = SendMessage(behaviour, "Start") as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(behaviour, routine);
                }
            }
        }

        private static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var component in sceneComponents)
            {
                if (component is MonoBehaviour behaviour && behaviour.started)
                {
                    list.Add(behaviour);
                }
            }
            return list;
        }

        private static bool CanReceiveFrame(MonoBehaviour behaviour)
        {
            return !behaviour.isDestroyed && behaviour.enabled && behaviour.owner.activeInHierarchy;
        }

        // message methods are found by name, public or not, on the type or its bases; the most derived one is called
        private static object SendMessage(MonoBehaviour behaviour, string message)
        {
            var method = FindMessage(behaviour.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> methods;
            if (!messageCache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                messageCache[type] = methods;
            }
            MethodInfo found;
            if (methods.TryGetValue(message, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            methods[message] = found;
            return found;
        }

        // [RuntimeInitializeOnLoadMethod] static methods of the loaded script assemblies, once, before the first frame
        private static void RunInitializeOnLoadMethods()
        {
            var before = new List<MethodInfo>();
            var after = new List<MethodInfo>();
            var engineName = typeof(Engine).Assembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var usesEngine = false;
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name == engineName)
                    {
                        usesEngine = true;
                        break;
                    }
                }
                if (!usesEngine)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (var type in types)
                {
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute == null || method.GetParameters().Length != 0 || method.ContainsGenericParameters)
                        {
                            continue;
                        }
                        (attribute.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? before : after).Add(method);
                    }
                }
            }
            before.AddRange(after);
            foreach (var method in before)
            {
                try
                {
                    method.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (owner.isDestroyed || owner.owner is null || !owner.owner.activeInHierarchy)
            {
                Debug.LogErrorFormat("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name);
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.finished = true;
                }
            }
        }

        // runs the coroutine until its next real wait; a yielded IEnumerator is run to completion first
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                var owner = coroutine.owner;
                if (owner.isDestroyed || !owner.owner.activeInHierarchy || coroutine.stack.Count == 0)
                {
                    coroutine.finished = true;
                    return;
                }
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.finished = true;
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                var current = top.Current;
                coroutine.waitFrame = frameCount;
                coroutine.waitTarget = current;
                if (current == null)
                {
                    coroutine.waitKind = CoroutineWait.NextFrame;
                }
                else if (current is WaitForEndOfFrame)
                {
                    coroutine.waitKind = CoroutineWait.EndOfFrame;
                    coroutine.waitFrame = endOfFramePassed || !inFrame ? frameCount + 1 : frameCount;
                }
                else if (current is AsyncOperation)
                {
                    coroutine.waitKind = CoroutineWait.AsyncOperation;
                }
                else if (current is Coroutine)
                {
                    coroutine.waitKind = CoroutineWait.Coroutine;
                }
                else if (current is IEnumerator nested)
                {
                    // CustomYieldInstruction is an IEnumerator too: MoveNext answers keepWaiting
                    coroutine.stack.Push(nested);
                    continue;
                }
                else
                {
                    coroutine.waitKind = CoroutineWait.NextFrame;
                }
                return;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.finished)
                {
                    continue;
                }
                if (endOfFrame ? IsEndOfFrameReady(coroutine) : IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
        }

        private static bool IsEndOfFrameReady(Coroutine coroutine)
        {
            return coroutine.waitKind == CoroutineWait.EndOfFrame && coroutine.waitFrame <= frameCount;
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.waitKind)
            {
                case CoroutineWait.NextFrame:
                    return coroutine.waitFrame < frameCount;
                case CoroutineWait.AsyncOperation:
                    return coroutine.waitFrame < frameCount && ((AsyncOperation)coroutine.waitTarget).isDone;
                case CoroutineWait.Coroutine:
                    return ((Coroutine)coroutine.waitTarget).finished;
                default:
                    return false;
            }
        }

        #endregion

        #region async operations

        // the operation completes at the start of the next frame
        internal static void CompleteNextFrame(AsyncOperation operation)
        {
            // In this stub every operation finishes after exactly one frame, whatever it loads.
            // Unity's operations finish when their work is done, which can take more frames.
            operation.completeFrame = frameCount + 1;
            pendingOperations.Add(operation);
        }

        private static void CompleteOperations()
        {
            foreach (var operation in pendingOperations.ToArray())
            {
                if (operation.completeFrame <= frameCount)
                {
                    pendingOperations.Remove(operation);
                    operation.Complete();
                }
            }
        }

        #endregion
    }
}
