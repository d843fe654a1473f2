// Stand-in for DOTween: the extension methods the game's scripts call (settings, Kill, and the
// shortcut tweens on transforms, UI parts and audio sources).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t, true); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.LastAppend, t, false); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Interval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Callback(callback); return s; }
        /// <summary>
        /// Sequence.Apply never reads ease, so SetEase on a Sequence changes nothing in this stub,
        /// whereas DOTween applies a sequence's ease across its whole time line.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween throws a NullReferenceException here, where DOTween logs a warning and
        /// returns.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }

    public static class ShortcutExtensions
    {
        // Kills the running tweens made on this target (not those held in a sequence); gives their number.
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in DOTween.Active())
                if ((object)t.target == target && !t.killed) { t.Kill(complete); n++; }
            return n;
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Float(target, duration, () => target.volume, v => target.volume = v, endValue);
        }

        // Turns by the shorter way round on each axis (a half turn goes up).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // Unlike DOTween's DORotate, which tweens the world rotation, this stub sets
            // localEulerAngles, so the two differ whenever a parent is rotated.
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                Vector3 a = target.localEulerAngles;
                Vector3 d = new Vector3(Turn(endValue.x - a.x), Turn(endValue.y - a.y), Turn(endValue.z - a.z));
                return t => target.localEulerAngles = new Vector3(a.x + d.x * t, a.y + d.y * t, a.z + d.z * t);
            }));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, v, p.z);
            }, endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        static float Turn(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d <= -180f ? d + 360f : d;
        }

        internal static Tweener Float(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float end)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                float a = get();
                return t => set(a + (end - a) * t);
            }));
        }

        internal static Tweener V3(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                Vector3 a = get();
                return t => set(new Vector3(a.x + (end.x - a.x) * t, a.y + (end.y - a.y) * t, a.z + (end.z - a.z) * t));
            }));
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, duration, () => target.alpha, v => target.alpha = v, endValue);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, duration, () => target.color.a, v =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, v);
            }, endValue);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return V2(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, false);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return V2(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue, snapping);
        }

        // snapping rounds the values to whole numbers.
        static Tweener V2(RectTransform target, float duration, Func<Vector2> get, Action<Vector2> set, Vector2 end, bool snapping)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                Vector2 a = get();
                return t =>
                {
                    float x = a.x + (end.x - a.x) * t, y = a.y + (end.y - a.y) * t;
                    set(snapping ? new Vector2((float)Math.Round(x), (float)Math.Round(y)) : new Vector2(x, y));
                };
            }));
        }
    }
}
