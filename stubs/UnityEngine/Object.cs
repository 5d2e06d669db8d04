// A stand-in for the Unity engine, not the engine itself: objects, game objects and components.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = ReferenceEquals(a, null) || a.destroyed;
            bool bIsNull = ReferenceEquals(b, null) || b.destroyed;
            if(aIsNull || bIsNull) return aIsNull && bIsNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject is cloned here; any other Object reaches Engine.Clone as null,
            // unlike Unity, which clones any Object.
            return (T)(Object)Engine.Clone(original as GameObject, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)(Object)Engine.Clone(original as GameObject, parent);
        }

        public static void Destroy(Object obj)
        {
            Engine.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// This does nothing here, unlike Unity, which keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public Transform transform { get; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool isRoot)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if(isRoot) Engine.roots.Add(transform);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if(active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Engine.FillNullLists(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach(Component component in components)
            {
                if(component is T found && !component.destroyed) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if(routine != null) routine.Stop();
        }
    }

    /// <summary>
    /// One running routine. A yielded IEnumerator runs as a nested routine, and the one that yielded
    /// it, like one that yields a Coroutine, resumes no earlier than the frame after it ends.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        Coroutine waitingFor;
        bool waitsOnNested;
        internal bool done;
        int finishedFrame;
        int lastStepFrame;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        void Step()
        {
            lastStepFrame = Engine.frameCount;
            waitingFor = null;
            bool hasNext;
            try
            {
                hasNext = routine.MoveNext();
            }
            catch(Exception e)
            {
                Debug.LogError(e.ToString());
                hasNext = false;
            }
            if(!hasNext)
            {
                done = true;
                finishedFrame = Engine.frameCount;
                return;
            }
            waitsOnNested = routine.Current is IEnumerator;
            if(waitsOnNested) waitingFor = Start(owner, (IEnumerator)routine.Current);
            else waitingFor = routine.Current as Coroutine;
        }

        internal void Resume()
        {
            if(done || lastStepFrame == Engine.frameCount) return;
            if(waitingFor != null && (!waitingFor.done || waitingFor.finishedFrame == Engine.frameCount)) return;
            Step();
        }

        internal void Stop()
        {
            done = true;
            if(waitsOnNested && waitingFor != null) waitingFor.Stop();
        }
    }
}
