// Stand-in for the Unity engine: the input that a person would give (clicks, pointer down, drags,
// touches, keys, typed text, toggles, the editor's context menu), and a text picture of the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static class Inject
    {
        const int DragFrames = 6;

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>A click reaches the object's active, enabled Buttons (and flips a Toggle).</summary>
        public static bool Click(GameObject go)
        {
            if (!go.activeInHierarchy)
                return false;
            Input.mousePosition = go.transform.position;
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Button b && b.enabled)
                {
                    any = true;
                    b.onClick.Invoke();
                }
                else if (c is Toggle t && t.enabled)
                {
                    any = true;
                    t.isOn = !t.isOn;
                }
            }
            return any;
        }

        public static bool Down(GameObject go)
        {
            Input.mousePosition = go.transform.position;
            PointerEventData data = new PointerEventData { position = go.transform.position };
            bool any = false;
            foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(go))
                any = Call(() => h.OnPointerDown(data));
            return any;
        }

        /// <summary>A drag by (dx, dy) spread over a few frames, then its end.</summary>
        public static bool Drag(GameObject go, float dx, float dy)
        {
            if (!go.activeInHierarchy)
                return false;
            Vector2 pos = go.transform.position;
            for (int i = 0; i < DragFrames; i++)
            {
                Vector2 delta = new Vector2(dx / DragFrames, dy / DragFrames);
                pos += delta;
                Input.mousePosition = pos;
                PointerEventData data = new PointerEventData { position = pos, delta = delta };
                foreach (IDragHandler h in Handlers<IDragHandler>(go))
                    Call(() => h.OnDrag(data));
                Engine.Step();
            }
            PointerEventData end = new PointerEventData { position = pos };
            foreach (IEndDragHandler h in Handlers<IEndDragHandler>(go))
                Call(() => h.OnEndDrag(end));
            return true;
        }

        /// <summary>A finger put down on the object (pointer down), moved by (dx, dy) over a few frames, then lifted.</summary>
        public static void Touch(GameObject go, float dx, float dy)
        {
            Vector2 pos = go.transform.position;
            Input.SetTouch(pos);
            Down(go);
            Engine.Step();
            for (int i = 0; i < DragFrames; i++)
            {
                pos += new Vector2(dx / DragFrames, dy / DragFrames);
                Input.SetTouch(pos);
                Engine.Step();
            }
            Input.SetTouch(null);
        }

        public static void Key(KeyCode key) => Input.PressKey(key);

        public static void SetNetwork(NetworkReachability reachability) => Application.internetReachability = reachability;

        public static bool Type(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>();
            if (field != null)
                field.text = text;
            return field != null;
        }

        public static bool SetToggle(GameObject go, bool on)
        {
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                toggle.isOn = on;
            return toggle != null;
        }

        /// <summary>Runs the [ContextMenu(name)] method of a component of the object.</summary>
        public static bool Menu(GameObject go, string name)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.GetCustomAttributes<UnityEngine.ContextMenu>().Any(a => a.menuItem == name))
                        {
                            Call(() => m.Invoke(c, null));
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.activeInHierarchy ? go.m_Components.ToArray().OfType<T>().Where(h => !(h is Behaviour b) || b.enabled) : Enumerable.Empty<T>();

        static bool Call(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>The active tree under the object (or every root): names, components and what they show.</summary>
        public static string Dump(GameObject go)
        {
            StringBuilder sb = new StringBuilder();
            if (go != null)
                Dump(go, 0, sb);
            else
                foreach (GameObject root in Engine.s_Roots.ToArray())
                    Dump(root, 0, sb);
            return sb.ToString();
        }

        static void Dump(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.m_ActiveSelf)
                return;
            sb.Append(' ', depth * 2).Append(go.name);
            Transform t = go.transform;
            if (t.m_LocalPosition != Vector3.zero)
                sb.Append(" pos=").Append(t.m_LocalPosition);
            if (t.m_LocalScale != Vector3.one)
                sb.Append(" scale=").Append(t.m_LocalScale);
            foreach (Component c in go.m_Components)
            {
                switch (c)
                {
                    case Transform _:
                        break;
                    case Text text:
                        sb.Append(" [Text \"").Append((text.text ?? "").Replace("\n", "\\n")).Append("\"]");
                        break;
                    case Image image:
                        sb.Append(" [Image ").Append(image.sprite == null ? "none" : image.sprite.name).Append(']');
                        break;
                    case RawImage raw:
                        sb.Append(" [RawImage ").Append(raw.texture == null ? "none" : raw.texture.width + "x" + raw.texture.height).Append(']');
                        break;
                    case Slider slider:
                        sb.Append(" [Slider ").Append(Math.Round(slider.value, 2)).Append(']');
                        break;
                    case Button button:
                        sb.Append(button.enabled ? " [Button]" : " [Button disabled]");
                        break;
                    case Toggle toggle:
                        sb.Append(toggle.isOn ? " [Toggle on]" : " [Toggle off]");
                        break;
                    case InputField field:
                        sb.Append(" [InputField \"").Append(field.text).Append("\"]");
                        break;
                    default:
                        sb.Append(" [").Append(c.GetType().Name).Append(c is Behaviour b && !b.enabled ? " disabled]" : "]");
                        break;
                }
            }
            sb.Append('\n');
            foreach (Transform child in t.m_Children)
                Dump(child.gameObject, depth + 1, sb);
        }
    }
}
