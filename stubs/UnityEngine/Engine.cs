// Stand-in for the engine's player loop (UnityEngine): the host's side of the engine. It keeps the
// objects, builds scenes from builders that the host registers, sends the messages by name, runs
// frames, fixed steps and coroutines, and copies prefabs. It renders and simulates nothing.
//
// Host members: RegisterScene(name, builder) registers what a scene holds; Prefab(go) turns an
// object built in a builder into an asset that gets no messages and outlives scene loads;
// Frame(seconds) runs one frame; Live() lists the live objects; Reset() empties the world and
// forgets what PlayerPrefs holds in memory, as a restart does. Application.LoadLevel starts the
// first scene; Input.Hold and Input.Release hold keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        /// <summary>Components that have not had Awake yet.</summary>
        internal static readonly List<Component> asleep = new List<Component>();
        static int building;
        static float fixedTimeLeft;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }
        /// <summary>Exceptions that scripts threw; each was printed and the frame went on.</summary>
        public static int errorCount { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Marks go and everything below it as an asset.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants())
            {
                t.gameObject.asset = true;
            }
            return go;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            scenes.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            asleep.Clear();
            Input.held.Clear();
            PlayerPrefs.values = null;
            Time.time = 0f;
            Time.timeScale = 1f;
            frameCount = 0;
            fixedTimeLeft = 0f;
            quitRequested = false;
            errorCount = 0;
        }

        /// <summary>Host: the live objects, assets left out.</summary>
        public static IEnumerable<GameObject> Live()
        {
            return objects.Where(g => !g.asset).ToList();
        }

        internal static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Live())
                {
                    if (go.transform.parent == null && !go.keep && !go.destroyed)
                    {
                        DestroyNow(go);
                    }
                }
            }
            Action build;
            // An unknown name still leaves the old scene destroyed by the loop above, whereas
            // Unity logs an error and keeps the current scene.
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.Log("Scene '" + name + "' couldn't be loaded: no builder is registered under that name");
                return;
            }
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            AwakePending();
        }

        /// <summary>Sends Awake to every component of a live, active object that has not had it.</summary>
        internal static void AwakePending()
        {
            if (building > 0)
            {
                return;
            }
            foreach (Component c in asleep.ToList())
            {
                GameObject go = c.gameObject;
                if (go.destroyed || c.destroyed)
                {
                    asleep.Remove(c);
                }
                else if (!go.asset && go.activeInHierarchy && asleep.Remove(c))
                {
                    c.awoken = true;
                    Call(c, "Awake", null);
                }
            }
        }

        /// <summary>One frame: Start, the fixed steps with FixedUpdate and the bodies' motion, Update,
        /// coroutines, then the destroys that are due.</summary>
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.frameDelta = seconds * Time.timeScale;
            Time.time += Time.frameDelta;

            foreach (Behaviour b in Behaviours())
            {
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }

            fixedTimeLeft += Time.frameDelta;
            // This loop has no cap, so one long frame runs every fixed step that its time covers;
            // Unity first clamps a frame's time to Time.maximumDeltaTime.
            while (fixedTimeLeft >= Time.fixedDeltaTime)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                foreach (GameObject go in Live())
                {
                    Rigidbody body = go.rigidbody;
                    if (body != null && go.activeInHierarchy)
                    {
                        body.Step(Time.fixedDeltaTime);
                    }
                }
                Time.inFixedStep = false;
            }

            // Only FixedUpdate and Update are broadcast here; LateUpdate, OnEnable, OnDisable and
            // the collision messages that Unity sends never reach scripts.
            Broadcast("Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                // A routine resumes the frame after it yields; a WWW it yields is done already.
                if (c.startFrame != frameCount && coroutines.Contains(c))
                {
                    Step(c);
                }
            }

            foreach (KeyValuePair<Object, float> d in pendingDestroys.ToList())
            {
                if (d.Value <= Time.time)
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            return Live().SelectMany(g => g.components.OfType<MonoBehaviour>().Cast<Behaviour>().ToList()).ToList();
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, message, null);
                }
            }
        }

        /// <summary>Calls the named method, private or inherited, if the component has one.</summary>
        internal static void Call(Component c, string methodName, object value)
        {
            Type type = c.GetType();
            string key = type.FullName + "." + methodName;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            errorCount++;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, startFrame = frameCount };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool running = false;
            try
            {
                // The yielded value is never read, so WaitForSeconds or any other yield resumes on
                // the next frame, while Unity waits for it; only a destroyed owner ends the
                // routine, while Unity also stops it when the owner's object is deactivated.
                running = c.owner != null && c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!running)
            {
                coroutines.Remove(c);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                // Here a Transform is removed like any other component, while Unity refuses to
                // destroy a Transform and logs an error.
                Component c = (Component)obj;
                c.destroyed = true;
                if (c.awoken)
                {
                    Call(c, "OnDestroy", null);
                }
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform t in go.transform.Descendants().Reverse().ToList())
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    c.destroyed = true;
                    if (c.awoken)
                    {
                        Call(c, "OnDestroy", null);
                    }
                }
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
        }

        /// <summary>Copies the whole hierarchy and its components' serialized fields; a field that
        /// points inside the copied hierarchy points at the copy.</summary>
        internal static Object Clone(Object original)
        {
            // Only a GameObject can be cloned here, since a component throws InvalidCastException;
            // Unity also accepts a component, clones its object and returns the copied component.
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy = CopyHierarchy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            building--;
            AwakePending();
            return copy;
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform t = copy.transform;
            t.parent = parent;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                CopyHierarchy(child.gameObject, t, map);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized)
                    {
                        yield return f;
                    }
                }
            }
        }

        static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(copy, Remap(f.GetValue(source), map));
            }
        }

        /// <summary>
        /// An instance of a serializable class, alone or in a list, is returned as it is, so the
        /// copy shares it with the original; Unity's serializer gives the copy its own instance.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!(o is null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array)
            {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Remap(array.GetValue(i), map), i);
                }
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            return value;
        }

        /// <summary>As the engine's serializer does, a serialized field of a list, an array or a
        /// serializable class is never null.</summary>
        internal static void FillSerializedDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(t) || t == typeof(string))
                {
                    continue;
                }
                if (t.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsClass && (t.IsSerializable || t.IsGenericType) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(t));
                }
            }
        }
    }
}
