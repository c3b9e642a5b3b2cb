// Stand-in for the Unity engine's player loop and scene (the Unity engine cannot be had here): the objects of the
// running scene and the prefabs kept out of it, the frame loop (Start, FixedUpdate, Update, the engine components,
// coroutines, LateUpdate, destroys), Instantiate's copy, and a fresh scene that also clears the game's static state
// as Unity's domain reload does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a scene frame by frame, keeping scene objects and prefabs apart; a reparented object
    /// joins its new parent's side. Each Step advances the clock, then calls Start where due,
    /// FixedUpdate, Update, the engine components' EngineUpdate, the coroutines and LateUpdate, and
    /// finally removes the objects whose destroy has come due. Script messages are found by
    /// reflection and cached per type, and an exception thrown by one is logged. Instantiate copies
    /// a hierarchy, pointing references into it at the copies, then wakes it. NewScene tears
    /// everything down and nulls the game's static delegate and Object fields.
    /// </summary>
    public static class EngineHost
    {
        private const double TIME_EPSILON = 1e-6;
        private const BindingFlags INSTANCE_DECLARED = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<GameObject> _prefabs = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> _destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<Type, List<FieldInfo>> _copiedFields = new Dictionary<Type, List<FieldInfo>>();
        private static double _time;

        /// <summary>
        /// Destroys every scene object and prefab, resets the clock, the keys, the Resources registry and the NavMesh's
        /// walkable area, and clears the game's static fields that hold a delegate or a UnityEngine.Object.
        /// </summary>
        public static void NewScene()
        {
            foreach (GameObject gameObject in _objects.ToArray())
            {
                if (gameObject.transform.parent == null)
                {
                    DestroyNow(gameObject);
                }
            }
            foreach (GameObject prefab in _prefabs)
            {
                DestroyNow(prefab);
            }
            _objects.Clear();
            _prefabs.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            _time = 0;
            Time.time = 0f;
            Time.fixedTime = 0f;
            Time.deltaTime = 1f / 60f;
            Time.fixedDeltaTime = 1f / 60f;
            Time.frameCount = 0;
            Input.Reset();
            Resources._assets.Clear();
            NavMesh.walkableArea = null;
            ClearStatics();
        }

        /// <summary>
        /// One frame: Start where due, FixedUpdate, Update, the engine components, coroutines, LateUpdate, then
        /// the objects whose destroy is due go.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            _time += deltaTime;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.fixedDeltaTime = deltaTime;
            Time.time = (float)_time;
            Time.fixedTime = Time.time;
            Input.NextFrame();

            GameObject[] objects = _objects.ToArray();
            foreach (MonoBehaviour script in Scripts(objects, false))
            {
                if (!script._started)
                {
                    script._started = true;
                    Call(script, "Start");
                }
            }
            // FixedUpdate runs exactly once per Step, with fixedDeltaTime equal to that frame's
            // deltaTime, unlike Unity, which runs it on its own fixed timestep, zero or several
            // times in a frame.
            CallAll(objects, "FixedUpdate");
            CallAll(objects, "Update");
            foreach (GameObject gameObject in objects)
            {
                if (gameObject._destroyed || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject._components.ToArray())
                {
                    Behaviour behaviour = component as Behaviour;
                    if (!component._destroyed && (behaviour == null || behaviour.enabled))
                    {
                        component.EngineUpdate(deltaTime);
                    }
                }
            }
            RunCoroutines();
            CallAll(objects, "LateUpdate");
            DestroyDue();
        }

        /// <summary>
        /// Steps until that much game time has passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            double end = _time + seconds;
            while (_time < end - TIME_EPSILON)
            {
                Step(deltaTime);
            }
        }

        /// <summary>
        /// A GameObject kept out of the running scene: it and the children parented under it never wake, and
        /// Find/FindObjectOfType do not see them. Instantiate copies it into the scene.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name, false);
            _prefabs.Add(prefab);
            return prefab;
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources._assets[path] = asset;
        }

        public static void PressKey(KeyCode key)
        {
            Input._pressed.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input._pressed.Remove(key);
        }

        internal static void AddToScene(GameObject gameObject)
        {
            gameObject._inScene = true;
            _objects.Add(gameObject);
        }

        internal static GameObject[] SceneObjects()
        {
            return _objects.ToArray();
        }

        internal static void ActiveChanged(GameObject gameObject, bool wasActive)
        {
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Activate(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                Deactivate(gameObject);
            }
        }

        /// <summary>
        /// The object joins its new parent's side (scene or prefab), then wakes or sleeps as its activity changed.
        /// </summary>
        internal static void ParentChanged(GameObject gameObject, bool wasActive)
        {
            Transform parent = gameObject.transform.parent;
            if (parent != null && parent.gameObject._inScene != gameObject._inScene)
            {
                SetInScene(gameObject, parent.gameObject._inScene);
            }
            ActiveChanged(gameObject, wasActive);
        }

        private static void SetInScene(GameObject gameObject, bool inScene)
        {
            gameObject._inScene = inScene;
            if (inScene)
            {
                _objects.Add(gameObject);
            }
            else
            {
                _objects.Remove(gameObject);
            }
            foreach (Transform child in gameObject.transform._children)
            {
                SetInScene(child.gameObject, inScene);
            }
        }

        /// <summary>
        /// Awake once, then OnEnable when enabled, for a script of an active object in the scene.
        /// </summary>
        internal static void Wake(Component component)
        {
            MonoBehaviour script = component as MonoBehaviour;
            if (script == null)
            {
                return;
            }
            if (!script._awoken)
            {
                script._awoken = true;
                Call(script, "Awake");
            }
            if (script.enabled && !script._onEnableCalled && !script._destroyed && script.gameObject.activeInHierarchy)
            {
                script._onEnableCalled = true;
                Call(script, "OnEnable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour script)
        {
            if (!script._awoken || !script.gameObject.activeInHierarchy)
            {
                return;
            }
            if (script.enabled && !script._onEnableCalled)
            {
                script._onEnableCalled = true;
                Call(script, "OnEnable");
            }
            else if (!script.enabled && script._onEnableCalled)
            {
                script._onEnableCalled = false;
                Call(script, "OnDisable");
            }
        }

        private static void Activate(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject._components.ToArray())
            {
                if (!component._destroyed)
                {
                    Wake(component);
                }
            }
            foreach (Transform child in gameObject.transform._children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        /// <summary>
        /// OnDisable and the end of the coroutines for the scripts of an object that was active and is no more.
        /// </summary>
        private static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject._components.ToArray())
            {
                MonoBehaviour script = component as MonoBehaviour;
                if (script == null)
                {
                    continue;
                }
                if (script._onEnableCalled)
                {
                    script._onEnableCalled = false;
                    Call(script, "OnDisable");
                }
                StopCoroutines(script);
            }
            foreach (Transform child in gameObject.transform._children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        private static List<MonoBehaviour> Scripts(GameObject[] objects, bool started)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
            {
                if (gameObject._destroyed || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject._components)
                {
                    MonoBehaviour script = component as MonoBehaviour;
                    if (script != null && script.enabled && script._awoken && (!started || script._started))
                    {
                        scripts.Add(script);
                    }
                }
            }
            return scripts;
        }

        private static void CallAll(GameObject[] objects, string methodName)
        {
            foreach (MonoBehaviour script in Scripts(objects, true))
            {
                if (!script._destroyed && script.enabled && script.gameObject.activeInHierarchy)
                {
                    Call(script, methodName);
                }
            }
        }

        /// <summary>
        /// The method of that name, public or not, declared on the script's type or a base below
        /// MonoBehaviour, with no parameter or one.
        /// </summary>
        private static MethodInfo FindMethod(Type type, string methodName)
        {
            Dictionary<string, MethodInfo> methods;
            if (!_methods.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                _methods[type] = methods;
            }
            MethodInfo found;
            if (methods.TryGetValue(methodName, out found))
            {
                return found;
            }
            for (Type current = type; found == null && current != null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(INSTANCE_DECLARED))
                {
                    if (method.Name == methodName && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
            }
            methods[methodName] = found;
            return found;
        }

        private static void Call(MonoBehaviour script, string methodName)
        {
            MethodInfo method = FindMethod(script.GetType(), methodName);
            if (method != null && method.GetParameters().Length == 0)
            {
                Invoke(method, script, null);
            }
        }

        internal static bool CallMessage(Component component, string methodName, object value)
        {
            MethodInfo method = FindMethod(component.GetType(), methodName);
            if (method == null)
            {
                return false;
            }
            Invoke(method, component, method.GetParameters().Length == 0 ? null : new object[] { value });
            return true;
        }

        /// <summary>
        /// As Unity does, an exception in a script is logged and the frame goes on.
        /// </summary>
        private static void Invoke(MethodInfo method, object target, object[] arguments)
        {
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine._owner = owner;
            coroutine._routine = routine;
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// A stopped coroutine ends; one waiting on it keeps waiting, as in Unity.
        /// </summary>
        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutine._stopped = true;
            _coroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._owner == (object)owner)
                {
                    StopCoroutine(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs the routine to its next yield and notes what it waits on; a yielded IEnumerator runs as a
        /// nested coroutine; a coroutine that ends resumes those waiting on it at once.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = coroutine._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    more = false;
                }
                if (coroutine._stopped)
                {
                    return;
                }
                if (!more)
                {
                    coroutine._finished = true;
                    _coroutines.Remove(coroutine);
                    foreach (Coroutine waiting in _coroutines.ToArray())
                    {
                        if (waiting._waitingOn == coroutine && !waiting._stopped)
                        {
                            Advance(waiting);
                        }
                    }
                    return;
                }
                object current = coroutine._routine.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    current = StartCoroutine(coroutine._owner, nested);
                }
                Coroutine child = current as Coroutine;
                if (child != null && child._finished)
                {
                    continue;
                }
                coroutine._waitingOn = current;
                coroutine._waitFrame = Time.frameCount;
                coroutine._waitTime = _time;
                return;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._stopped || coroutine._finished || coroutine._waitFrame >= Time.frameCount)
                {
                    continue;
                }
                if (coroutine._owner._destroyed)
                {
                    _coroutines.Remove(coroutine);
                    continue;
                }
                WaitForSeconds wait = coroutine._waitingOn as WaitForSeconds;
                // Only a WaitForSeconds or a Coroutine holds a coroutine back here. Anything else
                // it yields resumes at the next frame's coroutine pass, so unlike Unity an
                // end-of-frame wait does not resume within the frame it was yielded in.
                if (coroutine._waitingOn is Coroutine || (wait != null && _time < coroutine._waitTime + wait._seconds - TIME_EPSILON))
                {
                    continue;
                }
                Advance(coroutine);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            _destroys.Add(new KeyValuePair<Object, double>(obj, _time + delay));
        }

        private static void DestroyDue()
        {
            foreach (KeyValuePair<Object, double> entry in _destroys.ToArray())
            {
                if (entry.Value <= _time + TIME_EPSILON)
                {
                    _destroys.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        /// <summary>
        /// OnDisable and OnDestroy for the scripts that woke, then the object (with its children) is gone.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            Component component = obj as Component;
            if (gameObject != null)
            {
                Transform parent = gameObject.transform.parent;
                if (parent != null)
                {
                    parent._children.Remove(gameObject.transform);
                }
                DestroyHierarchy(gameObject);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject gameObject)
        {
            foreach (Component component in gameObject._components.ToArray())
            {
                DestroyComponent(component);
            }
            foreach (Transform child in gameObject.transform._children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }
            gameObject._destroyed = true;
            _objects.Remove(gameObject);
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null)
            {
                if (script._onEnableCalled)
                {
                    script._onEnableCalled = false;
                    Call(script, "OnDisable");
                }
                if (script._awoken)
                {
                    Call(script, "OnDestroy");
                }
                StopCoroutines(script);
            }
            component._destroyed = true;
        }

        /// <summary>
        /// A GameObject (or a component's) is copied with its children into the scene,
        /// placed, and woken; any other Object is copied member by member.
        /// </summary>
        internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            Component originalComponent = original as Component;
            GameObject source = originalComponent != null ? originalComponent.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = original.CloneMembers();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyHierarchy(source, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, copies);
                }
            }
            root.name = source.name + "(Clone)";
            if (placed)
            {
                root.transform.localPosition = position;
                root.transform.localRotation = rotation;
            }
            SetInScene(root, true);
            Activate(root);
            return originalComponent != null ? copies[originalComponent] : root;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.layer = source.layer;
            copy.SetActiveSilently(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source._components)
            {
                if (!(component is Transform))
                {
                    Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                    componentCopy._gameObject = copy;
                    copy._components.Add(componentCopy);
                    copies[component] = componentCopy;
                }
            }
            foreach (Transform child in source.transform._children)
            {
                CopyHierarchy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// The fields Unity serializes (public or [SerializeField], not readonly, not delegates); for the engine's
        /// own components here, all their fields that are not [NonSerialized].
        /// </summary>
        private static List<FieldInfo> CopiedFields(Type type)
        {
            List<FieldInfo> fields;
            if (_copiedFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type current = type; current != typeof(Component); current = current.BaseType)
            {
                bool engine = current.Assembly == typeof(Component).Assembly;
                foreach (FieldInfo field in current.GetFields(INSTANCE_DECLARED))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (engine || ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly))
                    {
                        fields.Add(field);
                    }
                }
            }
            _copiedFields[type] = fields;
            return fields;
        }

        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            foreach (FieldInfo field in CopiedFields(source.GetType()))
            {
                field.SetValue(copy, CopyValue(field.GetValue(source), copies));
            }
        }

        /// <summary>
        /// Values as they are, but references into the copied hierarchy point at the copies; arrays, lists and
        /// dictionaries are new ones.
        /// </summary>
        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object copy;
                return copies.TryGetValue(obj, out copy) ? copy : obj;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            if (value != null && value.GetType().IsGenericType)
            {
                Type definition = value.GetType().GetGenericTypeDefinition();
                if (definition == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in (IList)value)
                    {
                        list.Add(CopyValue(item, copies));
                    }
                    return list;
                }
                // A dictionary is copied with its entries here, whereas Unity does not serialize
                // dictionaries, so its copy keeps only what the field's initializer gives.
                if (definition == typeof(Dictionary<,>))
                {
                    return Activator.CreateInstance(value.GetType(), value);
                }
            }
            // A plain class value is shared by the original and the copy here, whereas Unity
            // serializes a [Serializable] class inline, so its copy gets its own instance.
            return value;
        }

        /// <summary>
        /// Static fields holding a delegate or a UnityEngine.Object, in the assemblies built on this engine
        /// (not the engine's own), go back to null.
        /// </summary>
        private static void ClearStatics()
        {
            Assembly engine = typeof(Object).Assembly;
            string engineName = engine.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string name = assembly.GetName().Name;
                if (assembly == engine || assembly.IsDynamic || name.StartsWith("System") || name.StartsWith("Microsoft")
                    || name.StartsWith("xunit") || name == "netstandard" || name == "mscorlib"
                    || Array.Find(assembly.GetReferencedAssemblies(), reference => reference.Name == engineName) == null)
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
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only these fields are reset here, and to null; any other static keeps
                        // its value, whereas Unity's domain reload gives every static field its
                        // initial value again.
                        if (!field.IsLiteral && !field.IsInitOnly
                            && (typeof(Delegate).IsAssignableFrom(field.FieldType) || typeof(Object).IsAssignableFrom(field.FieldType)))
                        {
                            field.SetValue(null, null);
                        }
                    }
                }
            }
        }
    }
}
