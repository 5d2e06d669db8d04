// A stand-in for the Unity engine, not the engine itself: the player loop that a host drives.
// The host builds its objects, calls RunFrame for each frame and Unload to drop everything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static int frameCount;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static List<GameObject> RootObjects()
        {
            return roots.ConvertAll(root => root.gameObject);
        }

        /// <summary>
        /// One frame: Start where due, FixedUpdate, trigger contacts, Update, coroutines, deferred
        /// destroys; then the input's one-frame state is cleared.
        /// </summary>
        public static void RunFrame()
        {
            frameCount++;
            List<MonoBehaviour> behaviours = ActiveComponents<MonoBehaviour>();

            foreach(MonoBehaviour behaviour in behaviours)
            {
                if(IsLive(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach(MonoBehaviour behaviour in behaviours)
            {
                // Sent exactly once a frame here, unlike Unity, which calls FixedUpdate on its own
                // fixed step, zero or more times a frame.
                if(IsLive(behaviour) && behaviour.started) Send(behaviour, "FixedUpdate");
            }
            Physics.SendTriggerContacts();
            foreach(MonoBehaviour behaviour in behaviours)
            {
                if(IsLive(behaviour) && behaviour.started) Send(behaviour, "Update");
            }
            // No LateUpdate is sent here, unlike Unity, which calls it after Update each frame.
            for(int i = 0; i < coroutines.Count; i++)
            {
                coroutines[i].Resume();
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
            while(pendingDestroys.Count > 0)
            {
                Object obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(obj);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object at once, for a host that loads a new scene, such as a test.
        /// </summary>
        public static void Unload()
        {
            foreach(Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            roots.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Input.EndFrame();
            Input.ReleaseAll();
            Physics.PointAt(null, new Vector3());
        }

        /// <summary>
        /// The components of type T on objects active in the hierarchy, in hierarchy order.
        /// </summary>
        public static List<T> ActiveComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach(Transform root in roots.ToArray()) Collect(root, found);
            return found;
        }

        static void Collect<T>(Transform transform, List<T> found) where T : Component
        {
            if(!transform.gameObject.activeSelf) return;
            foreach(Component component in transform.gameObject.components)
            {
                if(component is T match) found.Add(match);
            }
            foreach(Transform child in transform.children) Collect(child, found);
        }

        static bool IsLive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabledCalled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Calls Awake, OnEnable and OnDisable through the object's hierarchy, wherever its state in
        /// the hierarchy has changed.
        /// </summary>
        internal static void Refresh(GameObject gameObject)
        {
            foreach(Component component in gameObject.components.ToArray())
            {
                if(!(component is MonoBehaviour behaviour) || behaviour.destroyed) continue;
                if(gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if(gameObject.activeInHierarchy && !behaviour.enabledCalled)
                {
                    behaviour.enabledCalled = true;
                    Send(behaviour, "OnEnable");
                }
                else if(!gameObject.activeInHierarchy && behaviour.enabledCalled)
                {
                    Disable(behaviour);
                }
            }
            foreach(Transform child in gameObject.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static void Disable(MonoBehaviour behaviour)
        {
            behaviour.enabledCalled = false;
            Send(behaviour, "OnDisable");
            foreach(Coroutine coroutine in coroutines)
            {
                if(coroutine.owner == behaviour) coroutine.Stop();
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if(ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject gameObject = obj as GameObject;
            if(gameObject == null)
            {
                // A component destroyed alone is only marked and removed. A MonoBehaviour gets no
                // OnDisable or OnDestroy and its coroutines go on, unlike Unity, which sends both
                // and stops them.
                obj.destroyed = true;
                if(obj is Component component) component.gameObject.components.Remove(component);
                return;
            }
            DestroyTree(gameObject);
            Transform transform = gameObject.transform;
            if(transform.parent == null) roots.Remove(transform);
            else transform.parent.children.Remove(transform);
        }

        static void DestroyTree(GameObject gameObject)
        {
            foreach(Component component in gameObject.components.ToArray())
            {
                if(component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if(behaviour.enabledCalled) Disable(behaviour);
                    if(behaviour.awoken) Send(behaviour, "OnDestroy");
                }
                component.destroyed = true;
            }
            foreach(Transform child in gameObject.transform.children.ToArray()) DestroyTree(child.gameObject);
            gameObject.destroyed = true;
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if(!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for(Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, InstanceMembers);
                }
                messages[(type, message)] = method;
            }
            if(method == null) return;
            try
            {
                method.Invoke(behaviour, arguments);
            }
            catch(TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        /// <summary>
        /// Copies the whole hierarchy with new components. Serialized fields are copied, and every
        /// reference to an object inside the copied hierarchy points at its copy.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, copies);
            clone.name = original.name + "(Clone)";
            foreach(KeyValuePair<Object, Object> pair in copies)
            {
                if(pair.Key is Component source) CopyFields(source, (Component)pair.Value, copies);
            }
            if(parent == null)
            {
                clone.transform.localPositionValue = original.transform.position;
                clone.transform.localRotation = original.transform.rotation;
            }
            clone.transform.SetParentKeepingLocal(parent);
            Refresh(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject clone = new GameObject(original.name, false);
            clone.active = original.active;
            clone.transform.localPositionValue = original.transform.localPositionValue;
            clone.transform.localRotation = original.transform.localRotation;
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            foreach(Component component in original.components)
            {
                if(component is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(component.GetType());
                clone.Attach(copy);
                copies[component] = copy;
            }
            foreach(Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, copies).transform.SetParentKeepingLocal(clone.transform);
            }
            return clone;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
        {
            foreach(FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(copy, CopyValue(field.GetValue(source), copies));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if(value is Object obj) return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            if(value is UnityEvent unityEvent) return unityEvent.CopyPersistent(target => CopyValue(target, copies));
            if(value is IList list && value.GetType().IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach(object item in list) listCopy.Add(CopyValue(item, copies));
                return listCopy;
            }
            return value;
        }

        /// <summary>
        /// A new component's serialized List fields that are null get an empty list, as the
        /// serializer gives them.
        /// </summary>
        internal static void FillNullLists(Component component)
        {
            foreach(FieldInfo field in SerializedFields(component.GetType()))
            {
                if(IsList(field.FieldType) && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        /// <summary>
        /// The fields the engine serializes: public or [SerializeField], not static, of a type it can
        /// store, in the type and its bases.
        /// </summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for(Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach(FieldInfo field in t.GetFields(InstanceMembers))
                {
                    if((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute))
                        && !field.IsInitOnly && IsSerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializable(Type type)
        {
            if(IsList(type))
            {
                Type item = type.GetGenericArguments()[0];
                return !IsList(item) && IsSerializable(item);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition);
        }
    }
}
