// The Unity stand-in's host (plain, not Unity's code): the object lists, the frame loop with the script lifecycle and
// coroutines, destroys, Instantiate's cloning, Unity's serialisation rule, scenes and prefabs that example/ and tests/
// register, and Resources loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameStep = 1f / 60f;
        public static bool quitRequested { get; internal set; }

        internal static int buildingAsset, loadedLevel;
        internal static bool loading, inFrame;
        static int suspended;
        static double gameTime, fixedTime, realTime;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static List<Component> deferred = new List<Component>();
        static int pendingScene = -1;
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static string dataPath;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // ---------------- host API ----------------

        public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { prefabBuilders[resourcesPath] = build; }
        // An asset that src loads by path without naming its type (e.g. an AudioClip by `Resources.Load(path) as AudioClip`).
        public static void RegisterAsset(string resourcesPath, Object asset) { resources["asset:" + resourcesPath] = asset; }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            inFrame = true;
            Time.frameCount++;
            realTime += frameStep;
            Time.unscaledTime = (float)realTime;
            // Game time, unscaled time and deltaTime all advance by the fixed frameStep rather
            // than by measured wall-clock time as in Unity. For example, with the default step of
            // 1/60 s and timeScale 0.5, each Frame adds 1/120 s to Time.time.
            float dt = frameStep * Time.timeScale;
            gameTime += dt;
            Time.time = (float)gameTime;
            Time.deltaTime = dt;
            Time.smoothDeltaTime = Time.frameCount == 1 ? dt : Time.smoothDeltaTime * 0.8f + dt * 0.2f;

            RunStarts();
            // FixedUpdate and the physics step run as many times as the accumulated game time
            // allows, with a 1e-6 tolerance for float drift. Unity caps this catch-up through
            // Time.maximumDeltaTime, but nothing here limits the number of steps in one frame.
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= gameTime + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = (float)fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { LogException(e, null); }
            }
            Time.time = (float)gameTime;
            Time.deltaTime = dt;

            RunStarts();
            CallAll("Update");
            // Every yield that is not a nested Coroutine or a WaitForSeconds resumes here, after
            // Update on the next frame. That includes WaitForFixedUpdate and WaitForEndOfFrame,
            // which Unity resumes after the physics step and at the end of the frame.
            Resume(c => c.waitFrame < Time.frameCount && !(c.wait is Coroutine)
                && (!(c.wait is WaitForSeconds) || Time.time >= c.resumeAt));
            CallAll("LateUpdate");
            // OnGUI is called exactly once per frame here, while Unity can call it several times
            // per frame, once for each GUI event such as layout and repaint.
            CallAll("OnGUI");
            ProcessDestroys();
            while (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadSceneNow(s); }
            Input.NextFrame();
            inFrame = false;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isAsset && go.transform.parent == null) DestroyNow(go);
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            foreach (Object o in resources.Values) o.destroyed = true;
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroys.Clear(); deferred.Clear();
            scenes.Clear(); prefabBuilders.Clear(); resources.Clear();
            pendingScene = -1; buildingAsset = 0; suspended = 0; loadedLevel = 0;
            loading = inFrame = false;
            quitRequested = false;
            gameTime = fixedTime = realTime = 0;
            frameStep = 1f / 60f;
            Time.Reset();
            dataPath = null;
            PlayerPrefs.Reload();
            Peripherals.Reset();
            // The random generator restarts from a fixed seed on each Reset, so runs repeat,
            // whereas Unity seeds it differently each time the player starts.
            Random.InitState(12345);
        }

        // Live components of a type on active in-scene objects (the physics stand-in walks these).
        public static List<T> AllComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in SceneComponents(typeof(T), false)) l.Add((T)(object)c);
            return l;
        }

        // Calls a method by name on every MonoBehaviour of c's GameObject (with arg if the method takes one parameter).
        internal static void SendMessageTo(Component c, string method, object arg)
        {
            if (c != null && c.gameObject != null) Send(c.gameObject, method, arg, false);
        }

        internal static string PersistentDataPath()
        {
            if (dataPath == null)
            {
                string env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                // The persistent data path comes from the GAME_PERSISTENT_DATA_PATH environment
                // variable, or a PersistentData folder under the current directory, not from
                // Unity's per-platform location. It is read once and kept until Reset clears it.
                dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData") : Path.GetFullPath(env);
            }
            return dataPath;
        }

        // ---------------- objects and lookups ----------------

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (loading && !go.isAsset) { c.deferred = true; deferred.Add(c); }
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.isAsset) yield return go;
        }

        public static List<Component> SceneComponents(Type type, bool includeInactive)
        {
            List<Component> l = new List<Component>();
            foreach (GameObject go in SceneObjects())
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l;
        }

        internal static List<Component> Collect(GameObject go, Type type, bool recursive, bool includeInactive, bool firstOnly)
        {
            List<Component> l = new List<Component>();
            CollectInto(go, type, recursive, includeInactive, firstOnly, l);
            return l;
        }

        static void CollectInto(GameObject go, Type type, bool recursive, bool includeInactive, bool firstOnly, List<Component> l)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (!c.destroyed && type.IsInstanceOfType(c)) { l.Add(c); if (firstOnly) return; }
            if (!recursive) return;
            foreach (Transform t in go.transform.children)
            {
                CollectInto(t.gameObject, type, true, includeInactive, firstOnly, l);
                if (firstOnly && l.Count > 0) return;
            }
        }

        internal static T[] Typed<T>(Type type, List<Component> l)
        {
            Type et = typeof(T).IsAssignableFrom(type) && !type.IsInterface ? type : typeof(T);
            Array a = Array.CreateInstance(et, l.Count);
            for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
            return (T[])a;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0);
            if (type == typeof(RectTransform)) return go.transform as RectTransform ?? MakeRect(go);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            ApplySerializationRule(c, 0);
            Refresh(c);
            return c;
        }

        // A GameObject's Transform turns into a RectTransform, keeping pose, parent and children.
        static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = new RectTransform { owner = go, awoken = old.awoken, enabledState = old.enabledState };
            rt.CopyPose(old);
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform ch in old.children) { ch.parentT = rt; rt.children.Add(ch); }
            go.components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        // ---------------- lifecycle ----------------

        // Brings a component's Awake / OnEnable / OnDisable state in line with its object's activity and `enabled`.
        internal static void Refresh(Component c)
        {
            if (suspended > 0 || c.destroyed || c.owner == null || c.owner.isAsset || c.deferred) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.awoken && c.owner.activeInHierarchy)
            {
                c.awoken = true;
                if (mb != null) Call(mb, "Awake");
                if (c.destroyed) return;
            }
            bool active = c.owner.activeInHierarchy;
            bool should = active && (!(c is Behaviour b) || b.enabled);
            if (should && !c.enabledState) { c.enabledState = true; if (mb != null) Call(mb, "OnEnable"); }
            else if (!should && c.enabledState) { c.enabledState = false; if (mb != null) Call(mb, "OnDisable"); }
            if (!active && mb != null) StopCoroutines(mb, co => true);
        }

        internal static void Refresh(GameObject go)
        {
            if (suspended > 0) return;
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.enabledState && !b.destroyed) { b.started = true; Call(b, "Start"); }
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.enabledState && !b.destroyed) Call(b, method);
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        // A method by name (private or public, also inherited), without parameters, or (withArg) with one parameter preferred.
        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methodCache.TryGetValue((type, name, withArg), out MethodInfo found)) return found;
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null) none = m;
                    if (n == 1 && one == null) one = m;
                }
            found = withArg ? one ?? none : none;
            methodCache[(type, name, withArg)] = found;
            return found;
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = FindMethod(b.GetType(), method, false);
            if (m != null) Invoke(b, m, null);
        }

        static void Invoke(MonoBehaviour b, MethodInfo m, object arg)
        {
            object r = null;
            try { r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e, b); }
            catch (Exception e) { LogException(e, b); }
            if (r is IEnumerator routine && !b.destroyed) StartCoroutine(b, routine, m.Name);
        }

        internal static void LogException(Exception e, Object context)
        {
            string first = "";
            if (e.StackTrace != null) first = e.StackTrace.Split('\n')[0].Trim();
            // Only the exception type, message and first stack line go to Debug.LogError, and the
            // context object is ignored. Unity's Debug.LogException logs the full exception with
            // its stack trace against the context.
            Debug.LogError(e.GetType().Name + ": " + e.Message + (first.Length > 0 ? " " + first : ""));
        }

        internal static bool Send(GameObject go, string method, object arg, bool enabledOnly)
        {
            if (go.destroyed || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || (enabledOnly && !mb.enabledState)) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, true);
                if (m == null) continue;
                any = true;
                Invoke(mb, m, arg);
            }
            return any;
        }

        // ---------------- coroutines ----------------

        internal static IEnumerator InvokeForCoroutine(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, arg != null);
            if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }) as IEnumerator; }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e, b); return null; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c, false); return; }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e, c.owner); more = false; }
            if (c.done) return;
            if (!more) { Finish(c, true); return; }
            object y = c.routine.Current;
            c.waitFrame = Time.frameCount;
            if (y is IEnumerator inner) y = StartCoroutine(c.owner, inner, null);
            if (y is Coroutine co && co.done) y = null;
            c.wait = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static void Finish(Coroutine c, bool wakeWaiters)
        {
            c.done = true;
            coroutines.Remove(c);
            if (wakeWaiters)
                foreach (Coroutine w in coroutines.ToArray()) if (w.wait == c) Step(w);
        }

        static void Resume(Predicate<Coroutine> due)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && due(c)) Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray()) if ((object)c.owner == owner && which(c)) Finish(c, false);
        }

        // ---------------- destroy ----------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!obj.destroyed) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(p => { if (p.Value <= Time.time) { due.Add(p.Key); return true; } return false; });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Tree(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c.enabledState) { c.enabledState = false; if (c is MonoBehaviour mb) Call(mb, "OnDisable"); }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && c is MonoBehaviour mb) Call(mb, "OnDestroy");
                go.transform.parentT?.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) StopCoroutines(mb, co => true); }
                }
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                MonoBehaviour mb = c as MonoBehaviour;
                if (c.enabledState) { c.enabledState = false; if (mb != null) Call(mb, "OnDisable"); }
                if (c.awoken && mb != null) Call(mb, "OnDestroy");
                c.owner?.components.Remove(c);
                c.destroyed = true;
                if (mb != null) StopCoroutines(mb, co => true);
            }
            else o.destroyed = true;
        }

        // go and everything under it, in hierarchy order (the start's `click` counts buttons in this order).
        public static void Tree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children) Tree(t.gameObject, into);
        }

        // ---------------- scenes and resources ----------------

        internal static void LoadScene(int index)
        {
            // A load requested during Frame, or while a scene is building, waits until the end of
            // that frame, and one requested outside a frame loads at once. Unity's
            // SceneManager.LoadScene completes the load in the next frame.
            if (inFrame || loading) pendingScene = index;
            else LoadSceneNow(index);
        }

        static void LoadSceneNow(int index)
        {
            if (!scenes.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not registered.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            behaviours.RemoveAll(b => b.destroyed);
            loadedLevel = index;
            List<Component> created = deferred = new List<Component>();
            loading = true;
            try { build(); }
            catch (Exception e) { LogException(e, null); }
            finally { loading = false; }
            foreach (Component c in created) c.deferred = false;
            foreach (Component c in created) Refresh(c);
            ProcessDestroys();
            if (!inFrame && pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadSceneNow(s); }
        }

        static GameObject LoadPrefab(string path)
        {
            if (resources.TryGetValue("prefab:" + path, out Object cached)) return cached as GameObject;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            GameObject go = null;
            buildingAsset++;
            try { go = build(); }
            catch (Exception e) { LogException(e, null); }
            finally { buildingAsset--; }
            if (go != null) resources["prefab:" + path] = go;
            return go;
        }

        internal static Object LoadResource(string path, Type type)
        {
            bool any = type == null || type == typeof(Object);
            if (resources.TryGetValue("asset:" + path, out Object asset) && (any || type.IsInstanceOfType(asset))) return asset;
            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null) return any || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
                if (!any) return null;
            }
            if (any || type == typeof(TextAsset))
            {
                if (resources.TryGetValue("text:" + path, out Object t)) return t;
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
                string dir = Path.GetDirectoryName(file);
                if (Directory.Exists(dir))
                    foreach (string f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
                        if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file) && !f.EndsWith(".meta"))
                            return resources["text:" + path] = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(file) };
                return null;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            string key = type.FullName + ":" + path;
            if (!resources.TryGetValue(key, out Object art))
            {
                // Any other concrete Object type at any path yields a new empty instance named
                // after the last path segment, cached per type and path. Unity returns null when
                // no such asset exists.
                art = (Object)New(type);
                art.name = path.Substring(path.LastIndexOf('/') + 1);
                resources[key] = art;
            }
            return art;
        }

        // ---------------- Instantiate ----------------

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject go;
            suspended++;
            try
            {
                go = CloneTree(srcGo, map);
                go.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                    if (p.Key is Component sc && !(sc is Transform))
                    {
                        CopyFields(sc, p.Value, sc.GetType(), map);
                        ApplySerializationRule(p.Value, 0);
                    }
                Transform src = srcGo.transform, t = go.transform;
                if (parent != null) { t.parentT = parent; parent.children.Add(t); }
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                else if (parent == null || worldStays) { t.position = src.position; t.rotation = src.rotation; }
            }
            finally { suspended--; }
            Refresh(go);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, hideFlags = s.hideFlags };
            g.active = s.active;
            map[s] = g;
            if (s.transform is RectTransform) MakeRect(g);
            g.transform.CopyPose(s.transform);
            map[s.transform] = g.transform;
            foreach (Component sc in s.components)
            {
                if (sc is Transform || sc.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(sc.GetType(), true);
                Attach(g, nc);
                if (sc is Behaviour sb) ((Behaviour)nc).enabled = sb.enabled;
                map[sc] = nc;
            }
            foreach (Transform ch in s.transform.children)
            {
                Transform ct = CloneTree(ch.gameObject, map).transform;
                ct.parentT = g.transform;
                g.transform.children.Add(ct);
            }
            return g;
        }

        // Fields from `type` up to (not including) the stand-in's own base classes. Scripts (types in the global
        // namespace) copy what Unity serialises; the stand-ins of built-in and plug-in types (in a namespace) copy all.
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool all = t.Namespace != null;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || (!all && !IsSerialized(f))) continue;
                    object v = CopyValue(f.GetValue(src), map, all);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static readonly object Skip = new object();

        static object CopyValue(object v, Dictionary<object, object> map, bool all)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                if (a.Rank != 1) return all ? v : Skip;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, all); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list) { object c = CopyValue(e, map, all); nl.Add(c == Skip ? null : c); }
                return nl;
            }
            if (all && v is IDictionary d && t.IsGenericType)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, true);
                return nd;
            }
            bool ns = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            if (IsSerializableClass(t) || (all && ns))
            {
                object n = New(t);
                map[v] = n;
                CopyFields(v, n, t, map);
                return n;
            }
            return all ? v : Skip;
        }

        // ---------------- Unity's serialisation rule ----------------

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Null serialised [Serializable]-class fields get instances, null arrays / lists become empty, null array or
        // list slots of such classes get instances; recursively (to a depth limit).
        internal static void ApplySerializationRule(object obj, int depth)
        {
            // Recursion stops past depth 7 here, while Unity's serialiser limits nesting to a
            // depth of 10 and warns when it is exceeded.
            if (obj == null || depth > 7) return;
            for (Type t = obj.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerialized(f) || f.FieldType.IsValueType) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(obj);
                    Type elem = ft.IsArray ? ft.GetElementType()
                        : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                    if (elem != null)
                    {
                        // Unity serialises neither multi-dimensional arrays nor collections of collections, nor collections
                        // of classes it cannot serialise (e.g. CloudOnce's CloudString[]: left null, as src expects).
                        if (ft.IsArray && ft.GetArrayRank() != 1 || elem.IsArray || elem.IsGenericType && elem.GetGenericTypeDefinition() == typeof(List<>)) continue;
                        if (elem.IsClass && elem != typeof(string) && !typeof(Object).IsAssignableFrom(elem) && !IsSerializableClass(elem)) continue;
                        if (v == null) { v = ft.IsArray ? Array.CreateInstance(elem, 0) : Activator.CreateInstance(ft); f.SetValue(obj, v); }
                        if (!IsSerializableClass(elem)) continue;
                        IList l = (IList)v;
                        for (int i = 0; i < l.Count; i++)
                        {
                            if (l[i] == null) l[i] = New(elem);
                            ApplySerializationRule(l[i], depth + 1);
                        }
                    }
                    else if (IsSerializableClass(ft))
                    {
                        if (v == null) { v = New(ft); f.SetValue(obj, v); }
                        ApplySerializationRule(v, depth + 1);
                    }
                }
        }
    }
}
