// Stand-in for the Unity player's frame loop, run by the host (example/ and tests/): lifecycle
// messages called by name through reflection (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Invoke, Destroy at the end of the frame, scenes built by
// registered builders, prefab assets, Instantiate, and the renderer's stand-in (Draw).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Game time of one frame, in seconds.</summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        internal static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly List<Behaviour> sPending = new List<Behaviour>();
        static int sBuilding;

        static readonly List<CoroutineState> sCoroutines = new List<CoroutineState>();
        static readonly List<InvokeState> sInvokes = new List<InvokeState>();
        static readonly List<KeyValuePair<int, Action>> sPosted = new List<KeyValuePair<int, Action>>();
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        static string sSceneToLoad;

        internal static double sTime;
        internal static int sFrame;
        static bool sInFrame;

        /// <summary>The first frame that a wait begun now may end in: the next one.</summary>
        static int NextFrame => sInFrame ? sFrame + 1 : sFrame;
        internal static string sActiveScene = string.Empty;

        /// <summary>Set by Application.Quit: the host ends the run.</summary>
        public static bool QuitRequested { get; internal set; }

        class CoroutineState
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
            public object Wait;
            public double Until;
            public int MinFrame;
            public Coroutine Handle = new Coroutine();
            /// <summary>It threw: it ends, and a coroutine waiting on it never goes on, as in Unity.</summary>
            public bool Failed;
        }

        class InvokeState
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
            public int MinFrame;
        }

        #region host
        /// <summary>Registers the builder that makes the scene of that name.</summary>
        public static void RegisterScene(string name, Action builder) => sScenes[name] = builder;

        /// <summary>Runs a builder: the objects it makes wake (Awake, OnEnable) only after it returns,
        /// as a scene's objects wake with their inspector values already set.</summary>
        public static void Build(Action builder)
        {
            sBuilding++;
            try
            {
                builder();
            }
            finally
            {
                sBuilding--;
            }
            if (0 == sBuilding)
            {
                List<Behaviour> pending = new List<Behaviour>(sPending);
                sPending.Clear();
                foreach (Behaviour behaviour in pending)
                    RefreshComponent(behaviour);
            }
        }

        /// <summary>Loads a scene now, as the player does with its first scene.</summary>
        public static void LoadSceneNow(string name)
        {
            Action builder;
            if (!sScenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            UnloadScene();
            sActiveScene = name;
            Build(builder);
        }

        /// <summary>Makes the object a prefab asset under that Resources path: it never wakes and
        /// is not part of any scene.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            MarkAsset(prefab.transform);
            sPrefabs[path] = prefab;
        }

        static void MarkAsset(Transform transform)
        {
            GameObject go = transform.gameObject;
            go.mAsset = true;
            sObjects.Remove(go);
            foreach (Component component in go.mComponents)
            {
                if (component is Behaviour behaviour)
                {
                    sBehaviours.Remove(behaviour);
                    sPending.Remove(behaviour);
                }
            }
            foreach (Transform child in transform.mChildren)
                MarkAsset(child);
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject prefab;
            return sPrefabs.TryGetValue(path, out prefab) ? prefab : null;
        }

        /// <summary>The components of that type on the scene's active objects, for the host.</summary>
        public static List<T> Live<T>()
        {
            return sObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents).Where(c => !c.mDestroyed).OfType<T>().ToList();
        }

        /// <summary>Runs an action on the main thread after that many frames.</summary>
        public static void Post(int frames, Action action)
        {
            lock (sPosted)
                sPosted.Add(new KeyValuePair<int, Action>(NextFrame + frames - 1, action));
        }

        /// <summary>Destroys every object and clears the loop, the scenes and the prefabs: a new
        /// start, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (null == go.transform.mParent)
                    DestroyNow(go);
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sPending.Clear();
            sDestroyQueue.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            lock (sPosted)
                sPosted.Clear();
            sScenes.Clear();
            sPrefabs.Clear();
            sSceneToLoad = null;
            sActiveScene = string.Empty;
            sTime = 0;
            sFrame = 0;
            QuitRequested = false;
            sInFrame = false;
            Input.Clear();
            DG.Tweening.DOTween.Clear();
        }
        #endregion

        #region frame
        /// <summary>One frame: Start, Update, Invoke, coroutines, tweens, Start of what they made,
        /// triggers, LateUpdate, posted actions, then the destroys and the scene load of the end of
        /// the frame. As in Unity, a new object starts before its first physics step.</summary>
        public static void Frame()
        {
            // Game time grows by exactly FrameTime each frame after the first, whatever real time
            // passes. In Unity, frame length varies with real time.
            if (sFrame > 0)
                sTime += FrameTime;
            sInFrame = true;

            RunStarts();
            foreach (Behaviour behaviour in sBehaviours.ToArray())
            {
                if (behaviour.mLive && behaviour.mStarted)
                    Call(behaviour, "Update");
            }
            RunInvokes();
            RunCoroutines();
            DG.Tweening.DOTween.Step(FrameTime);
            RunStarts();
            // Triggers are checked once per frame, after Update, Invoke, coroutines and tweens.
            // Unity steps 2D physics in the fixed-timestep loop before Update, zero or more times
            // a frame.
            Physics2D.Step();
            foreach (Behaviour behaviour in sBehaviours.ToArray())
            {
                if (behaviour.mLive && behaviour.mStarted)
                    Call(behaviour, "LateUpdate");
            }
            RunPosted();
            RunDestroys();
            if (null != sSceneToLoad)
            {
                string name = sSceneToLoad;
                sSceneToLoad = null;
                LoadSceneNow(name);
            }
            Input.Clear();
            sFrame++;
            sInFrame = false;
        }

        static void RunStarts()
        {
            while (true)
            {
                List<Behaviour> starting = sBehaviours.Where(b => b.mLive && !b.mStarted).ToList();
                if (0 == starting.Count)
                    return;
                foreach (Behaviour behaviour in starting)
                {
                    if (!behaviour.mLive || behaviour.mStarted)
                        continue;
                    behaviour.mStarted = true;
                    Call(behaviour, "Start");
                }
            }
        }

        static void RunPosted()
        {
            List<Action> due = new List<Action>();
            lock (sPosted)
            {
                for (int i = 0; i < sPosted.Count; ++i)
                {
                    if (sPosted[i].Key <= sFrame)
                    {
                        due.Add(sPosted[i].Value);
                        sPosted.RemoveAt(i--);
                    }
                }
            }
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        #endregion

        #region lifecycle
        internal static void OnAdded(Component component)
        {
            if (component is Behaviour behaviour)
            {
                sBehaviours.Add(behaviour);
                RefreshComponent(behaviour);
            }
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component component in go.mComponents.ToArray())
            {
                if (component is Behaviour behaviour)
                    RefreshComponent(behaviour);
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
                Refresh(child.gameObject);
        }

        /// <summary>Calls Awake when the object is first active, then OnEnable or OnDisable as the
        /// component comes alive or leaves.</summary>
        internal static void RefreshComponent(Behaviour behaviour)
        {
            if (sBuilding > 0)
            {
                if (!sPending.Contains(behaviour))
                    sPending.Add(behaviour);
                return;
            }
            GameObject go = behaviour.gameObject;
            bool active = !behaviour.mDestroyed && !go.mAsset && go.activeInHierarchy;
            if (active && !behaviour.mAwoken)
            {
                behaviour.mAwoken = true;
                Call(behaviour, "Awake");
            }
            // Awake may have deactivated the object.
            bool live = active && behaviour.mEnabled && go.activeInHierarchy;
            if (live && !behaviour.mLive)
            {
                behaviour.mLive = true;
                Call(behaviour, "OnEnable");
            }
            else if (!live && behaviour.mLive)
            {
                behaviour.mLive = false;
                Call(behaviour, "OnDisable");
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo method;
            lock (sMethods)
            {
                if (sMethods.TryGetValue(key, out method))
                    return method;
            }
            for (Type t = type; null != t && typeof(Behaviour) != t; t = t.BaseType)
            {
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (null != method)
                    break;
            }
            lock (sMethods)
                sMethods[key] = method;
            return method;
        }

        /// <summary>A method for SendMessage: one that takes the value, or none.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; null != t && typeof(Behaviour) != t; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != name)
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (0 == parameters.Length && null == value)
                        return method;
                    if (1 == parameters.Length && (null == value ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                        return method;
                }
            }
            return null;
        }

        /// <summary>Calls a message by name; an exception is logged as an error and the frame goes
        /// on. A Start that is a coroutine is started as one.</summary>
        internal static void Call(Behaviour behaviour, string name)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name);
            if (null == method)
                return;
            try
            {
                object result = method.Invoke(behaviour, null);
                if (result is IEnumerator routine && behaviour is MonoBehaviour mono)
                    StartCoroutine(mono, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
        #endregion

        #region coroutines and invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            CoroutineState state = new CoroutineState { Owner = owner, Routine = routine };
            Step(state);
            if (!state.Handle.mDone && !state.Failed)
                sCoroutines.Add(state);
            return state.Handle;
        }

        static void Step(CoroutineState state)
        {
            try
            {
                if (!state.Routine.MoveNext())
                {
                    state.Handle.mDone = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                state.Failed = true;
                return;
            }
            object wait = state.Routine.Current;
            if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                wait = StartCoroutine(state.Owner, nested);
            state.Wait = wait;
            state.MinFrame = NextFrame;
            if (wait is WaitForSeconds seconds)
                state.Until = sTime + seconds.mSeconds;
        }

        static bool Ready(CoroutineState state)
        {
            if (sFrame < state.MinFrame)
                return false;
            switch (state.Wait)
            {
                case WaitForSeconds _:
                    return sTime + 1e-6 >= state.Until;
                case Coroutine nested:
                    return nested.mDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (CoroutineState state in sCoroutines.ToArray())
            {
                if (state.Handle.mDone)
                    continue;
                if (state.Owner.mDestroyed || !state.Owner.gameObject.activeInHierarchy)
                {
                    state.Handle.mDone = true;
                    continue;
                }
                if (Ready(state))
                    Step(state);
            }
            sCoroutines.RemoveAll(s => s.Handle.mDone || s.Failed);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            sInvokes.Add(new InvokeState { Owner = owner, Method = method, Due = sTime + time, Repeat = repeat, MinFrame = NextFrame });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(i => i.Owner == (object)owner && (null == method || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeState invoke in sInvokes.ToArray())
            {
                if (invoke.Owner.mDestroyed)
                {
                    sInvokes.Remove(invoke);
                    continue;
                }
                if (sFrame < invoke.MinFrame || sTime + 1e-6 < invoke.Due || !sInvokes.Contains(invoke))
                    continue;
                if (invoke.Repeat > 0)
                    invoke.Due += invoke.Repeat;
                else
                    sInvokes.Remove(invoke);
                // A name with no parameterless method is silently skipped by Call. Unity logs an
                // error that the invoked method couldn't be called.
                Call(invoke.Owner, invoke.Method);
            }
        }
        #endregion

        #region destroy and scenes
        internal static void RequestScene(string name) => sSceneToLoad = name;

        static void RunDestroys()
        {
            while (0 < sDestroyQueue.Count)
            {
                Object[] queue = sDestroyQueue.ToArray();
                sDestroyQueue.Clear();
                foreach (Object obj in queue)
                {
                    if (obj is GameObject go)
                        DestroyNow(go);
                    else if (obj is Behaviour behaviour)
                        DestroyComponent(behaviour);
                    else if (obj is Component component && !(obj is Transform))
                    {
                        component.mDestroyed = true;
                        component.gameObject.mComponents.Remove(component);
                    }
                }
            }
        }

        static void Collect(Transform transform, List<GameObject> list)
        {
            list.Add(transform.gameObject);
            foreach (Transform child in transform.mChildren)
                Collect(child, list);
        }

        static void DestroyNow(GameObject root)
        {
            if (root.mDestroyed)
                return;
            List<GameObject> objects = new List<GameObject>();
            Collect(root.transform, objects);
            List<Behaviour> behaviours = objects.SelectMany(o => o.mComponents).OfType<Behaviour>().Where(b => !b.mDestroyed).ToList();
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.mLive)
                {
                    behaviour.mLive = false;
                    Call(behaviour, "OnDisable");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.mAwoken)
                    Call(behaviour, "OnDestroy");
            }
            foreach (GameObject go in objects)
            {
                go.mDestroyed = true;
                go.transform.mDestroyed = true;
                foreach (Component component in go.mComponents)
                    component.mDestroyed = true;
                sObjects.Remove(go);
            }
            foreach (Behaviour behaviour in behaviours)
            {
                sBehaviours.Remove(behaviour);
                sPending.Remove(behaviour);
            }
            if (null != root.transform.mParent)
                root.transform.mParent.mChildren.Remove(root.transform);
        }

        static void DestroyComponent(Behaviour behaviour)
        {
            if (behaviour.mDestroyed)
                return;
            if (behaviour.mLive)
            {
                behaviour.mLive = false;
                Call(behaviour, "OnDisable");
            }
            if (behaviour.mAwoken)
                Call(behaviour, "OnDestroy");
            behaviour.mDestroyed = true;
            behaviour.gameObject.mComponents.Remove(behaviour);
            sBehaviours.Remove(behaviour);
            sPending.Remove(behaviour);
        }

        static void UnloadScene()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                if (null == go.transform.mParent && !go.mKeepOnLoad)
                    DestroyNow(go);
            }
        }
        #endregion

        #region instantiate
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = null;
            // The copy's Awake and OnEnable run when this Build returns. Inside an outer Build,
            // such as a scene builder, they wait until that outer Build returns. Unity wakes an
            // instantiated object before Instantiate returns.
            Build(() =>
            {
                copy = CloneObject(original, null, map, pairs);
                copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                    OnAdded(pair.Value);
                }
            });
            return copy;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.mActiveSelf = source.mActiveSelf;
            if (copy.transform is RectTransform rect)
                rect.sizeDelta = ((RectTransform)source.transform).sizeDelta;
            if (null != parent)
            {
                copy.transform.mParent = parent;
                parent.mChildren.Add(copy.transform);
            }
            copy.transform.mLocalPosition = source.transform.mLocalPosition;
            copy.transform.mLocalRotation = source.transform.mLocalRotation;
            copy.transform.mLocalScale = source.transform.mLocalScale;
            foreach (Component component in source.mComponents)
            {
                if (component.mDestroyed)
                    continue;
                Component added = copy.AddRaw(component.GetType());
                map[component] = added;
                pairs.Add(new KeyValuePair<Component, Component>(component, added));
            }
            foreach (Transform child in source.transform.mChildren)
                CloneObject(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields of scripts, and
        /// every field of the engine's own components; references into the copied hierarchy are
        /// pointed at the copies.</summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            if (source is Behaviour behaviour)
                ((Behaviour)target).mEnabled = behaviour.mEnabled;
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool script = type.Assembly != engine;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (script && !field.IsPublic && null == field.GetCustomAttribute<SerializeField>())
                        continue;
                    if (null != field.GetCustomAttribute<NonSerializedAttribute>() || field.IsInitOnly && script)
                        continue;
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference value, such as an instance of a plain [Serializable] class or a
            // Dictionary, is shared by the original and the copy. Unity copies the fields of
            // serializable classes by value and leaves non-serialized types at their initial value
            // in the clone.
            return value;
        }
        #endregion

        #region renderer
        /// <summary>The renderer's stand-in: one line for each thing an active object draws, with
        /// its world position, and its scale where that is not 1 (a bar drawn by its scale).</summary>
        public static List<string> Draw()
        {
            List<string> lines = new List<string>();
            foreach (GameObject go in sObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                string where = string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", go.transform.position.x, go.transform.position.y);
                Vector3 scale = go.transform.localScale;
                if (1 != scale.x || 1 != scale.y)
                    where += string.Format(CultureInfo.InvariantCulture, " scale ({0:F2}, {1:F2})", scale.x, scale.y);
                foreach (Component component in go.mComponents)
                {
                    string drawn = DrawComponent(component);
                    if (null != drawn)
                        lines.Add(go.name + ": " + drawn + " at " + where);
                }
            }
            return lines;
        }

        static string DrawComponent(Component component)
        {
            if (component.mDestroyed || (component is Behaviour b && !b.mEnabled))
                return null;
            switch (component)
            {
                case SpriteRenderer renderer:
                    return null == renderer.sprite ? null : string.Format(CultureInfo.InvariantCulture, "sprite {0} alpha {1:F2}", renderer.sprite.name, renderer.color.a);
                case UI.Image image:
                    return string.Format(CultureInfo.InvariantCulture, "image {0} fill {1:F2}", null == image.sprite ? "none" : image.sprite.name, image.fillAmount);
                case UI.Text text:
                    return "text \"" + text.text + "\"";
                case UI.Slider slider:
                    return string.Format(CultureInfo.InvariantCulture, "slider {0:F2}", slider.value);
                case LineRenderer line:
                    return "line " + line.startColor + " " + string.Join(" ", Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i).ToString()));
                default:
                    return null;
            }
        }
        #endregion
    }
}
