// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// the UI components keep their state and raise their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);

        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                try
                {
                    call();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);

        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray())
            {
                try
                {
                    call(arg);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_RaycastTarget;

        /// <summary>Whether the image takes the pointer where it lies. The layouts give no real geometry, so only an image whose layout says so does.</summary>
        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : Behaviour
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Color m_Color = Color.white;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Text : Behaviour
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    /// <summary>A click (injected by the Player) reaches onClick while the button is active and enabled.</summary>
    public class Button : Behaviour, EventSystems.IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public Image image => GetComponent<Image>();

        /// <summary>
        /// Unity's Button invokes onClick only for the left button and only while it is active and
        /// interactable; this stub invokes it on every call and has no interactable flag.
        /// </summary>
        public void OnPointerClick(EventSystems.PointerEventData eventData) => onClick.Invoke();
    }

    public class Toggle : Behaviour, EventSystems.IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;

        public void OnPointerClick(EventSystems.PointerEventData eventData) => isOn = !isOn;

        public bool isOn
        {
            get { return m_IsOn; }
            // Setting isOn raises no event in this stub, whereas Unity's Toggle invokes
            // onValueChanged when the value changes.
            set { m_IsOn = value; }
        }
    }

    public class InputField : Behaviour
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    /// <summary>A drag along the slider moves its value by the dragged part of its width.</summary>
    public class Slider : Behaviour, EventSystems.IDragHandler
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>Clamped to 0..1; a change raises onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = value < 0 ? 0 : (value > 1 ? 1 : value);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// This adds the drag delta as a fraction of sizeDelta.x, while Unity's Slider sets its
        /// value from where the pointer lies along its track.
        /// </summary>
        public void OnDrag(EventSystems.PointerEventData eventData) => value += eventData.delta.x / ((RectTransform)transform).sizeDelta.x;
    }

    public class ScrollRect : Behaviour
    {
        public bool vertical { get; set; } = true;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
    }
}
