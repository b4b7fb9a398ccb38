// Stand-in-only driver that plays the Unity engine's part (engine not available here): the frame
// loop with the component lifecycle and coroutines, destroys, Instantiate, Find and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float fixedAccumulator;
        static int fixedSteps;
        static bool inEndOfFrame;

        /// <summary>Runs one frame of the given length.</summary>
        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            float scaled = deltaTime * Time.timeScale;
            SceneManager.LoadPending();
            RunStarts();
            fixedAccumulator += scaled;
            // Nothing caps the number of FixedUpdate steps in one long frame here, while Unity's
            // Time.maximumDeltaTime limits how much frame time feeds them.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                fixedSteps++;
                Broadcast("FixedUpdate");
                ResumeCoroutines(c => c.waitFor is WaitForFixedUpdate && c.yieldFixedStep < fixedSteps);
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(c => c.yieldFrame < Time.frameCount && (c.waitFor == null
                || (c.waitFor is WaitForSeconds && Time.time >= c.resumeTime - 1e-5f)
                || (c.waitFor is WaitForSecondsRealtime && Time.realtimeSinceStartup >= c.resumeTime - 1e-5f)
                || (c.waitFor is Coroutine && ((Coroutine)c.waitFor).done)));
            Broadcast("LateUpdate");
            inEndOfFrame = true;
            ResumeCoroutines(c => c.waitFor is WaitForEndOfFrame && !c.yieldAtEndOfFrame);
            inEndOfFrame = false;
            foreach (var c in coroutines) c.yieldAtEndOfFrame = false;
            ProcessDestroys();
        }

        /// <summary>Ticks frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float passed = 0; passed < seconds - 1e-5f; passed += deltaTime) Tick(deltaTime);
        }

        /// <summary>Destroys every object and resets time, prefs, screen, system info and assets.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToList()) DestroyNow(go);
            gameObjects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            fixedAccumulator = 0;
            fixedSteps = 0;
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Screen.width = 1280;
            Screen.height = 720;
            SystemInfo.graphicsDeviceVersion = "OpenGL ES 3.0";
            SystemInfo.deviceModel = "Desktop";
            Resources.assets.Clear();
            SceneManager.Reset();
        }

        /// <summary>Registers an asset that Resources.Load gives under that path; a GameObject
        /// becomes a prefab outside the scene.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            var prefab = asset as GameObject;
            if (prefab != null)
            {
                foreach (var t in prefab.GetComponentsInChildren<Transform>(true)) t.gameObject.isAsset = true;
                if (!prefab.activeSelf) prefab.SetActive(true);
            }
            Resources.assets[path] = asset;
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            return gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>()
                .Where(b => b.awoken && b.isActiveAndEnabled).ToList();
        }

        static void RunStarts()
        {
            foreach (var b in LiveBehaviours().Where(b => !b.started))
            {
                if (!b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start", new object[0], false);
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled) Send(b, message, new object[0], false);
        }

        internal static void Awaken(Component component)
        {
            var behaviour = component as Behaviour;
            if (behaviour == null || component.isDestroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake", new object[0], false);
            }
            if (behaviour.enabled && component.gameObject.activeInHierarchy) Send(behaviour, "OnEnable", new object[0], false);
        }

        static void Activate(GameObject go)
        {
            foreach (var component in go.components.ToList()) Awaken(component);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var component in go.components.ToList())
            {
                var behaviour = component as Behaviour;
                if (behaviour == null || !behaviour.awoken) continue;
                var mono = behaviour as MonoBehaviour;
                if (mono != null) StopCoroutines(c => c.owner == mono);
                if (behaviour.enabled) Send(behaviour, "OnDisable", new object[0], false);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (wasActive && !isActive) Deactivate(go);
            else if (!wasActive && isActive) Activate(go);
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name, parameterCount), out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            return methods[(type, name, parameterCount)] = found;
        }

        /// <summary>Calls a message by name on any access level; an IEnumerator result runs as a
        /// coroutine unless the caller takes it.</summary>
        internal static object Send(Behaviour target, string name, object[] args, bool returnRoutine)
        {
            var method = FindMethod(target.GetType(), name, args.Length);
            if (method == null && args.Length == 1)
            {
                method = FindMethod(target.GetType(), name, 0);
                args = new object[0];
            }
            if (method == null) return null;
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message leaves Tick and ends the frame at that point
                // here. Unity logs the exception and still calls the remaining behaviours.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            var routine = result as IEnumerator;
            if (routine != null && !returnRoutine && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, name);
            return result;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                coroutine.done = true;
                return coroutine;
            }
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && ready(c)) Advance(c);
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                var current = c.nested.Count > 0 ? c.nested.Peek() : c.routine;
                if (!current.MoveNext())
                {
                    if (c.nested.Count > 0) { c.nested.Pop(); continue; }
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                if (c.done) return;
                var yielded = current.Current;
                if (yielded is IEnumerator) { c.nested.Push((IEnumerator)yielded); continue; }
                // Any other yielded value, such as a boxed 0, is stored as waitFor, and no resume
                // check in Tick ever matches it, so the coroutine stays paused. Unity resumes such
                // a coroutine on the next frame.
                c.waitFor = yielded;
                c.yieldFrame = Time.frameCount;
                c.yieldFixedStep = fixedSteps;
                c.yieldAtEndOfFrame = inEndOfFrame;
                if (yielded is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
                if (yielded is WaitForSecondsRealtime) c.resumeTime = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)yielded).seconds;
                return;
            }
        }

        internal static void DestroyScene()
        {
            foreach (var go in gameObjects.Where(g => !g.isAsset && g.transform.parent == null).ToList()) DestroyNow(go);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var t in go.GetComponentsInChildren<Transform>(true).Reverse()) DestroyObject(t.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                var behaviour = component as Behaviour;
                if (behaviour != null && behaviour.awoken && behaviour.enabled && component.gameObject.activeInHierarchy)
                    Send(behaviour, "OnDisable", new object[0], false);
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            obj.isDestroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            foreach (var component in go.components.ToList()) DestroyComponent(component);
            go.isDestroyed = true;
            gameObjects.Remove(go);
        }

        static void DestroyComponent(Component component)
        {
            var behaviour = component as Behaviour;
            if (behaviour != null && behaviour.awoken) Send(behaviour, "OnDestroy", new object[0], false);
            var mono = component as MonoBehaviour;
            if (mono != null) StopCoroutines(c => c.owner == mono);
            component.isDestroyed = true;
        }

        internal static IEnumerable<Object> FindComponents(Type type)
        {
            if (type == typeof(GameObject)) return gameObjects.Where(g => g.activeInHierarchy).ToList();
            return gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        /// <summary>Instantiate: a deep copy of a GameObject's hierarchy (or of a component's
        /// object), references inside the copy pointed at the copies, Awake run on the copies.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var sourceObject = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (sourceObject == null) return CopyAsset(original);
            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(sourceObject, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                CopyFields(pair.Key, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) Activate(copy);
            return map[original];
        }

        static Object CopyAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(map.Count == 0 ? source.name + "(Clone)" : source.name) { tag = source.tag, layer = source.layer };
            copy.active = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Skip(1).Where(c => !c.isDestroyed))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.AddComponentInternal(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engineType = (type.Namespace ?? "").StartsWith("UnityEngine");
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    if (!engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// A null array, List or serializable class stays null in the copy here, while Unity's
        /// serializer gives an instantiated copy an empty array, list or new instance in its place.
        /// </summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            var unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value != null && value.GetType().IsClass && (value.GetType().Attributes & TypeAttributes.Serializable) != 0 && !(value is string) && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                // Every instance field of a nested serializable class is copied here, including
                // private fields without SerializeField and NonSerialized fields. Unity's
                // serializer applies the same field rules here as it does to a component.
                foreach (var field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    field.SetValue(copy, CopyValue(field.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
