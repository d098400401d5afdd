// Stand-in for the DOTween tweening library: a small working replacement written for this project.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutCubic
    }

    public static class DOTween
    {
        /// <summary>The ease given to each new tween.</summary>
        public static Ease defaultEaseType = Ease.Linear;
    }

    /// <summary>
    /// Moves one value from where it was at creation to its end value over its duration in game
    /// time, then sets the end value exactly and calls its callback once.
    /// </summary>
    public class Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly float _duration;
        private readonly Action<float> _apply;
        private float _elapsed;
        private Ease _ease;
        private TweenCallback _onComplete;
        private bool _active = true;

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _apply = apply;
            _ease = DOTween.defaultEaseType;
            TweenRunner.Add(this);
        }

        public Tween OnComplete(TweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        /// <summary>Stops the tween where it is, without its callback.</summary>
        public void Kill() => _active = false;

        internal bool active => _active;

        // One step of the frame loop; a tween whose target was destroyed is killed.
        internal void Step(float deltaTime)
        {
            if (_target == null)
                _active = false;
            if (!_active)
                return;
            _elapsed += deltaTime;
            float t = _duration <= 0f ? 1f : Math.Min(_elapsed / _duration, 1f);
            _apply(t >= 1f ? 1f : Evaluate(_ease, t));
            if (t < 1f)
                return;
            _active = false;
            _onComplete?.Invoke();
        }

        private static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear)
                return t;
            float u = 2f - 2f * t; // InOutCubic
            return t < 0.5f ? 4f * t * t * t : 1f - u * u * u / 2f;
        }

        // At t = 1 the end value itself, so the tween ends on it exactly.
        internal static float Lerp(float from, float to, float t) => t >= 1f ? to : from + (to - from) * t;

        internal static Vector3 Lerp(Vector3 from, Vector3 to, float t) =>
            new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
    }

    /// <summary>The hidden object whose Update drives every tween.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _runner;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            _runner._tweens.Add(tween);
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            List<Exception> errors = null;
            // Callbacks may start or kill tweens: step over a snapshot. A throwing tween is killed
            // and the others still step.
            foreach (Tween tween in _tweens.ToArray())
            {
                try
                {
                    tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    tween.Kill();
                    (errors ??= new List<Exception>()).Add(e);
                }
            }
            _tweens.RemoveAll(t => !t.active);
            // The engine reports it, as any exception thrown from an Update.
            if (errors != null && errors.Count == 1)
                ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors != null)
                throw new AggregateException(errors);
        }
    }

    /// <summary>The shortcut methods that start a tween on a component.</summary>
    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, target.alpha, endValue, duration, v => target.alpha = v);

        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            To(target, target.color.a, endValue, duration, v => { Color c = target.color; c.a = v; target.color = c; });

        public static Tween DOFade(this AudioSource target, float endValue, float duration) =>
            To(target, target.volume, endValue, duration, v => target.volume = v);

        public static Tween DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, target.fillAmount, endValue, duration, v => target.fillAmount = v);

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tween(target, duration, t => target.localScale = Tween.Lerp(from, endValue, t));
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localPosition;
            return new Tween(target, duration, t => target.localPosition = Tween.Lerp(from, endValue, t));
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration) =>
            To(target, target.localPosition.x, endValue, duration, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; });

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, target.localPosition.y, endValue, duration, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; });

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            To(target, target.anchoredPosition.x, endValue, duration, v => { Vector2 p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; });

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            To(target, target.anchoredPosition.y, endValue, duration, v => { Vector2 p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; });

        // A tween of one float, from its value now; only the component being set changes.
        private static Tween To(UnityEngine.Object target, float from, float to, float duration, Action<float> set) =>
            new Tween(target, duration, t => set(Tween.Lerp(from, to, t)));
    }
}
