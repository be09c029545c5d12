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

        /// <summary>A click reaches the nearest active, enabled Button or Toggle at or above the object.</summary>
        public static bool Click(GameObject go)
        {
            Input.mousePosition = go.transform.position;
            PointerEventData data = new PointerEventData { position = go.transform.position };
            bool any = false;
            foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(go))
                any = Call(() => h.OnPointerClick(data));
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

        /// <summary>The handlers of the nearest active object at or above the target that has one, as Unity's event system sends a pointer event.</summary>
        static T[] Handlers<T>(GameObject target)
        {
            for (Transform t = target.activeInHierarchy ? target.transform : null; t != null; t = t.m_Parent)
            {
                T[] found = t.gameObject.m_Components.ToArray().OfType<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
                if (found.Length > 0)
                    return found;
            }
            return new T[0];
        }

        /// <summary>
        /// What takes the pointer at the object's place above it, as Unity's raycaster finds it: the
        /// topmost raycast-target image drawn later than the object and outside it; null when nothing
        /// covers the object. The screens (the root that holds the UI camera) are drawn over the game's
        /// other objects, and the scene's own root, which the Player starts, over the screens.
        /// </summary>
        public static GameObject Blocker(GameObject target)
        {
            Vector2 at = target.transform.position;
            GameObject blocker = null;
            bool past = false;
            GameObject scene = Engine.s_Roots[0];
            foreach (GameObject go in Drawn(Engine.s_Roots.OrderBy(r => r == scene ? 2 : r.GetComponent<Camera>() != null ? 1 : 0)))
            {
                if (go == target)
                    past = true;
                else if (past && !Within(go, target) && go.GetComponent<Image>() is Image image && image.enabled && image.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)go.transform, at))
                    blocker = go;
            }
            return blocker;
        }

        static IEnumerable<GameObject> Drawn(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                yield return go;
                foreach (GameObject child in Drawn(go.transform.m_Children.Select(t => t.gameObject)))
                    yield return child;
            }
        }

        static bool Within(GameObject go, GameObject ancestor)
        {
            for (Transform t = go.transform; t != null; t = t.m_Parent)
                if (t.gameObject == ancestor)
                    return true;
            return false;
        }

        /// <summary>The object's path from its root, each name numbered as Dump numbers it.</summary>
        public static string PathOf(GameObject go)
        {
            string path = Segment(go);
            for (Transform t = go.transform.m_Parent; t != null; t = t.m_Parent)
                path = Segment(t.gameObject) + "/" + path;
            return path;
        }

        /// <summary>The object's name, with #N after it when more than one active sibling has that name.</summary>
        static string Segment(GameObject go)
        {
            IEnumerable<GameObject> siblings = go.transform.m_Parent == null ? Engine.s_Roots : go.transform.m_Parent.m_Children.Select(t => t.gameObject);
            List<GameObject> same = siblings.Where(g => g.m_ActiveSelf && g.name == go.name).ToList();
            return same.Count > 1 ? go.name + "#" + (same.IndexOf(go) + 1) : go.name;
        }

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
            sb.Append(' ', depth * 2).Append(Segment(go));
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
