/*
 * Stand-in for the Unity engine: objects, components and behaviours with Unity's messages
 * (Awake, Update, OnGUI, OnDestroy), the immediate-mode GUILayout calls the plug-in makes, and the
 * UI button and text. Members marked "stand-in only" are the host's: run a frame, press a control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Object
    {
        public string name;

        // Destroys a GameObject: its behaviours get OnDestroy and run no more.
        public static void Destroy(Object obj)
        {
            // OnDestroy runs at once and only a GameObject is accepted, whereas Unity defers
            // destruction to the end of the frame and also destroys single components.
            foreach (MonoBehaviour b in ((GameObject)obj).components.OfType<MonoBehaviour>())
                if (MonoBehaviour.Live.Remove(b)) b.Send("OnDestroy");
        }

        // Copies the component's GameObject, with its components and children, under parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            // The copy is shallow, so reference fields such as a Button's onClick are shared with
            // the original. Copied behaviours also get no Awake and never join Live, unlike Unity,
            // which gives the copy its own serialized fields and wakes its behaviours.
            GameObject copy = original.gameObject.Copy(parent);
            return (T)copy.components[original.gameObject.components.IndexOf(original)];
        }

        internal Object Clone() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object here is laid out as UI, with a RectTransform.
            transform = (Transform)Attach(new RectTransform());
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.Live.Add(behaviour);
                behaviour.Send("Awake");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = (GameObject)Clone();
            copy.components = new List<Component>();
            foreach (Component c in components) copy.Attach((Component)c.Clone());
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            copy.transform.SetParent(parent);
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// The transform joins the new parent's list but stays in the old one's, unlike Unity,
        /// where it moves.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        // Stand-in only: runs one frame, Update then OnGUI of every live behaviour.
        public static void RunFrame()
        {
            GUILayout.Drawn.Clear();
            foreach (MonoBehaviour b in Live.ToList()) b.Send("Update");
            // OnGUI runs once a frame here; Unity calls it once per GUI event, at least twice a
            // frame.
            foreach (MonoBehaviour b in Live.ToList()) b.Send("OnGUI");
        }

        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);
    }

    public static class GUILayout
    {
        // Stand-in only: what this frame drew, a line a control, for the host to print.
        public static readonly List<string> Drawn = new List<string>();
        // Stand-in only: the label of the control the host presses in the next frame, and the
        // value it drags the next slider to.
        public static string Press;
        public static float? Slide;

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            Drawn.Add($"== {text} ==");
            func(id);
            // The rect comes back unchanged: the window can't be dragged, and its zero height
            // never grows to fit its controls as in Unity.
            return screenRect;
        }

        public static void Label(string text) => Drawn.Add(text);

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            value = Math.Max(leftValue, Math.Min(rightValue, Slide ?? value));
            Slide = null;
            Drawn.Add($"<slider {value} of {leftValue}..{rightValue}>");
            return value;
        }

        public static bool Toggle(bool value, string text)
        {
            value ^= Pressed(text);
            Drawn.Add($"[{(value ? "x" : " ")}] {text}");
            return value;
        }

        public static bool Button(string text)
        {
            Drawn.Add($"({text})");
            return Pressed(text);
        }

        private static bool Pressed(string text)
        {
            if (Press != text) return false;
            Press = null;
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;

        public void Invoke() => _calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent { }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text { get; set; }
    }
}
