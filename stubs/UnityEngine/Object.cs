// Stand-in for UnityEngine's object model: Object (with Unity's null), GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform, and the attributes and yield instructions
// that the scripts use. The frames themselves are run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId = 0;
        readonly int mInstanceId = --sNextId;
        string mName = string.Empty;
        internal bool mDestroyed;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public int GetInstanceID() => mInstanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => mInstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                PlayerLoop.sDestroyQueue.Add(obj);
        }

        /// <summary>Keeps the object's root alive when another scene is loaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root here, while Unity accepts only root objects (or
            // components on them) and warns for any other.
            if (go)
                go.transform.root.gameObject.mKeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>Copies the object's hierarchy with its serialized fields; references inside the
        /// copied hierarchy point at the copies.</summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
                return PlayerLoop.Clone(go);
            if (original is Component component)
            {
                GameObject copy = PlayerLoop.Clone(component.gameObject);
                int index = component.gameObject.mComponents.IndexOf(component);
                return index < 0 ? copy.transform : copy.mComponents[index];
            }
            // Any Object that is neither a GameObject nor a Component also ends here and throws
            // the null message, where Unity would copy it.
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mKeepOnLoad;
        internal bool mAsset;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }

        /// <summary>Naming typeof(RectTransform) gives the object a RectTransform, as a UI object has.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mTransform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            mTransform.mGameObject = this;
            PlayerLoop.sObjects.Add(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        public Transform transform => mTransform;
        public GameObject gameObject => this;
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => !mDestroyed && mActiveSelf && (null == mTransform.mParent || mTransform.mParent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            mActiveSelf = value;
            PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the components that [RequireComponent] names first.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in require.mTypes)
                {
                    if (null != required && null == GetComponent(required))
                        AddComponent(required);
                }
            }
            Component component = AddRaw(type);
            PlayerLoop.OnAdded(component);
            return component;
        }

        internal Component AddRaw(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.mGameObject = this;
            mComponents.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            if (mTransform is T t)
                return t;
            foreach (Component component in mComponents)
            {
                if (!component.mDestroyed && component is T found)
                    return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            if (type.IsInstanceOfType(mTransform))
                return mTransform;
            foreach (Component component in mComponents)
            {
                if (!component.mDestroyed && type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            if (mTransform is T t)
                list.Add(t);
            foreach (Component component in mComponents)
            {
                if (!component.mDestroyed && component is T found)
                    list.Add(found);
            }
            return list.ToArray();
        }

        /// <summary>The first active object of the scene with that name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in PlayerLoop.sObjects)
            {
                // The whole name must match here, while Unity's Find reads a name containing '/'
                // as a path through the hierarchy.
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component component in mComponents.ToArray())
                {
                    if (!(component is MonoBehaviour) || component.mDestroyed)
                        continue;
                    MethodInfo method = PlayerLoop.FindMessage(component.GetType(), methodName, value);
                    if (null == method)
                        continue;
                    received = true;
                    object[] args = 0 == method.GetParameters().Length ? null : new object[] { value };
                    try
                    {
                        method.Invoke(component, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                }
            }
            if (!received && SendMessageOptions.RequireReceiver == options)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject.transform;

        public override string name
        {
            get { return mGameObject.name; }
            set { mGameObject.name = value; }
        }

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public void SendMessage(string methodName) => mGameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => mGameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => mGameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        internal bool mAwoken;
        internal bool mLive;
        internal bool mStarted;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                PlayerLoop.RefreshComponent(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => PlayerLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);
    }

    public class Transform : Component
    {
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Vector3 lossyScale => null == mParent ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);

        public Vector3 position
        {
            get { return null == mParent ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = null == mParent ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return null == mParent ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = null == mParent ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        static float Divide(float a, float b) => 0 == b ? 0 : a / b;

        /// <summary>Setting the parent keeps the world position, rotation and scale, as in Unity.</summary>
        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Transform root => null == mParent ? this : mParent.root;
        public int childCount => mChildren.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (null != mParent)
                mParent.mChildren.Remove(this);
            mParent = newParent;
            if (null != newParent)
                newParent.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = null == mParent ? Vector3.one : mParent.lossyScale;
                mLocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            PlayerLoop.Refresh(gameObject);
        }

        public Transform GetChild(int index) => mChildren[index];

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, while Unity moves it among the
            // scene's root objects.
            if (null == mParent)
                return;
            mParent.mChildren.Remove(this);
            index = Math.Max(0, Math.Min(index, mParent.mChildren.Count));
            mParent.mChildren.Insert(index, this);
        }

    }

    /// <summary>A UI object's transform; the anchors sit at the parent's centre, so anchoredPosition
    /// is the local position's x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] mTypes;
        public RequireComponent(Type requiredComponent) { mTypes = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { mTypes = new[] { requiredComponent, requiredComponent2 }; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool mDone;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
