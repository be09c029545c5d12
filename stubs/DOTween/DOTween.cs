// Stand-in for DOTween (DG.Tweening), which NuGet does not serve: the tweens the game uses. They
// start playing at once, take their start value on their first update, advance once a frame on
// the engine's scaled clock, ease (OutQuad unless SetEase says otherwise), loop (Yoyo; -1 for
// ever), call OnComplete once at the end, and are killed when their target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutQuad,
        OutQuad
    }

    public enum LoopType
    {
        Yoyo
    }

    public class Tween
    {
        static readonly List<Tween> s_Active = new List<Tween>();
        static bool s_Hooked;

        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal Ease m_Ease = Ease.OutQuad;
        internal int m_Loops = 1;
        internal TweenCallback m_OnComplete;
        internal bool m_Killed;
        float m_Elapsed;
        bool m_Started;

        internal Tween()
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.Ticked += Update;
                Engine.Resetting += s_Active.Clear;
            }
            s_Active.Add(this);
        }

        internal virtual void Begin()
        {
        }

        internal virtual void Apply(float t)
        {
        }

        static void Update()
        {
            foreach (Tween tween in s_Active.ToArray())
                tween.Advance(Time.deltaTime);
            s_Active.RemoveAll(t => t.m_Killed);
        }

        void Advance(float dt)
        {
            if (m_Killed)
                return;
            if (m_Target == null)
            {
                m_Killed = true;
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                Begin();
            }
            m_Elapsed += dt;
            float total = m_Loops < 0 ? float.MaxValue : m_Duration * Math.Max(1, m_Loops);
            bool done = m_Elapsed >= total - 1e-4f;
            float inLoop;
            int loop;
            if (done)
            {
                loop = Math.Max(1, m_Loops) - 1;
                inLoop = 1f;
            }
            else
            {
                loop = m_Duration <= 0 ? 0 : (int)(m_Elapsed / m_Duration);
                inLoop = m_Duration <= 0 ? 1f : (m_Elapsed - loop * m_Duration) / m_Duration;
            }
            if (loop % 2 == 1)
                inLoop = 1f - inLoop;
            Apply(Evaluate(m_Ease, inLoop));
            if (done)
            {
                m_Killed = true;
                try
                {
                    m_OnComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector4> m_Get;
        readonly Action<Vector4> m_Set;
        readonly Vector4 m_To;
        readonly bool[] m_Axes;
        Vector4 m_From;

        internal Tweener(UnityEngine.Object target, Func<Vector4> get, Action<Vector4> set, Vector4 to, float duration, params bool[] axes)
        {
            m_Target = target;
            m_Get = get;
            m_Set = set;
            m_To = to;
            m_Duration = duration;
            m_Axes = axes;
        }

        internal override void Begin()
        {
            m_From = m_Get();
        }

        internal override void Apply(float t)
        {
            Vector4 v = m_Get();
            for (int i = 0; i < 4; i++)
                if (i < m_Axes.Length && m_Axes[i])
                    v[i] = m_From[i] + (m_To[i] - m_From[i]) * t;
            m_Set(v);
        }
    }

    /// <summary>Four floats, so one tween type serves positions, scales and colours.</summary>
    internal struct Vector4
    {
        float a, b, c, d;

        public Vector4(float a, float b, float c, float d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
        }

        public float this[int i]
        {
            get { return i == 0 ? a : i == 1 ? b : i == 2 ? c : d; }
            set
            {
                if (i == 0) a = value;
                else if (i == 1) b = value;
                else if (i == 2) c = value;
                else d = value;
            }
        }

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        public static implicit operator Vector3(Vector4 v) => new Vector3(v.a, v.b, v.c);
        public static implicit operator Vector4(Color v) => new Vector4(v.r, v.g, v.b, v.a);
        public static implicit operator Color(Vector4 v) => new Color(v.a, v.b, v.c, v.d);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration, true, true, true);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, true, true, true);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration, false, true, false);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration, true, true, true);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOFade(this RawImage target, float endValue, float duration) =>
            new Tweener(target, () => target.color, v => target.color = v, new Color(0, 0, 0, endValue), duration, false, false, false, true);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            new Tweener(target, () => target.color, v => target.color = v, endValue, duration, true, true, true, true);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; OnComplete is not called.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            // The complete argument is ignored here, so Kill(true) only stops the tween where it
            // is; DOTween's Kill(true) first moves the tween to its end and calls OnComplete.
            t.m_Killed = true;
        }
    }
}
