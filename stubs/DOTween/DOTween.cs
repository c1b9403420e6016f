// Replacement for DOTween (namespace DG.Tweening), written for this game's calls: a tween goes from
// the target's value at its start to the end value over its duration, advanced every frame by
// Time.deltaTime through a behaviour on a hidden GameObject, and calls OnComplete once at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three ease types exist in this stub, where DOTween has many; Unset falls to the OutQuad
    /// curve t * (2 - t), which is also DOTween's default ease.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad }

    public class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration, m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnComplete;
        internal Action m_Start;
        internal Action<float> m_Apply;
        bool m_Started;

        /// <summary>False once finished, or when its target was destroyed.</summary>
        internal bool Step(float dt)
        {
            if (!m_Target) return false;
            if (!m_Started) { m_Started = true; m_Start(); }
            m_Elapsed += dt;
            float t = m_Duration <= 0 ? 1 : Mathf.Clamp01(m_Elapsed / m_Duration);
            m_Apply(m_Ease == Ease.Linear ? t : t * (2 - t));
            if (t < 1) return true;
            m_OnComplete?.Invoke();
            return false;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static GameObject s_Host;

        internal static Tweener Add<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            if (!s_Host)
            {
                s_Tweens.Clear();
                s_Host = new GameObject("[DOTween]");
                s_Host.hideFlags = HideFlags.HideInHierarchy;
                s_Host.AddComponent<DOTweenComponent>();
            }
            T from = default;
            var tween = new Tweener { m_Target = target, m_Duration = duration };
            tween.m_Start = () => from = get();
            tween.m_Apply = t => set(t >= 1 ? end : lerp(from, end, t));
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
                if (!t.Step(Time.deltaTime)) s_Tweens.Remove(t);
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }

    public static class TweenExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            DOTween.Add(target, () => target.GetColor(property), v => target.SetColor(property, v), endValue, duration, Color.Lerp);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            DOTween.Add(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, (a, b, t) => a + (b - a) * t);
    }
}
