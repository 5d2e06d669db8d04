// A stand-in for the Unity engine, not the engine itself: the UI widgets and UnityEvent. Nothing
// is drawn; a host clicks a Button by invoking it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach(UnityAction listener in listeners.ToArray()) listener();
        }

        /// <summary>
        /// A copy that keeps the listeners wired as a scene wires them, a method of an object, with
        /// the target mapped; a lambda listener is not copied.
        /// </summary>
        internal UnityEvent CopyPersistent(Func<object, object> mapTarget)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach(UnityAction listener in listeners)
            {
                if(listener.Target is Object && !listener.Method.Name.StartsWith("<"))
                {
                    copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapTarget(listener.Target), listener.Method));
                }
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}
