// Stand-in for DOTween: Tween, Tweener and Sequence. A tween is moved to a point of its time line
// (delay, then its loops) by Goto; a Sequence moves the tweens it holds along its own time line.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        const float Eps = 1e-3f;
        internal UnityEngine.Object target;
        internal float startTime, delay, duration;
        internal int loops = 1, loopIdx = -1;
        internal LoopType loopType;
        internal Ease? ease;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;
        internal bool started, completed, killed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        internal virtual bool TargetGone() { return (object)target != null && target == null; }

        internal abstract void Startup();
        internal abstract void Apply(float _local);

        internal void Goto(float _t)
        {
            if (_t < delay && !started) return;
            if (!started)
            {
                started = true;
                onStart?.Invoke();
                Startup();
            }
            float p = Math.Max(0f, _t - delay);
            bool done = loops >= 0 && p >= duration * loops - Eps || duration <= 0f;
            int idx = done ? Math.Max(loops, 1) - 1 : (int)(p / duration);
            float local = done ? duration : p - idx * duration;
            if (loopType == LoopType.Yoyo && idx % 2 == 1) local = duration - local;
            if (idx != loopIdx) { loopIdx = idx; NewLoop(); }
            Apply(local);
            onUpdate?.Invoke();
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void NewLoop() { }

        /// <summary>
        /// In this stub a tween already inserted into a Sequence can be killed on its own, and the
        /// sequence then skips it; DOTween does not let a nested tween be controlled on its own and
        /// only logs a warning.
        /// </summary>
        internal void Kill(bool _complete)
        {
            if (killed) return;
            if (_complete && !completed)
            {
                if (loops < 0) { loops = 1; loopType = LoopType.Restart; }
                Goto(FullDuration);
            }
            killed = true;
            DOTween.Remove(this);
            onKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        // _setup reads the target's value when the tween starts and gives back the setter for an eased 0..1.
        internal Tweener(UnityEngine.Object _target, float _duration, Func<Action<float>> _setup)
        {
            target = _target;
            duration = _duration;
            setup = _setup;
        }

        internal override void Startup() { apply = setup(); }

        internal override void Apply(float _local)
        {
            apply(Evaluate(ease, duration > 0f ? _local / duration : 1f));
        }

        // The standard easing formulas; with no ease set, the default out-quad curve.
        static float Evaluate(Ease? _e, float t)
        {
            const float c1 = 1.70158f;
            switch (_e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2
                        : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                case Ease.OutBack: return 1f + (c1 + 1) * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                // Any ease without its own case above is run as out-quad in this stub, whereas
                // DOTween gives each of its eases its own curve.
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        class Entry { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Entry> entries = new List<Entry>();
        float lastAppend, prevLocal;

        internal Sequence() { }

        internal override bool TargetGone()
        {
            return entries.Exists(e => e.tween != null && e.tween.TargetGone());
        }

        internal void Insert(float _at, Tween _t, bool _append)
        {
            DOTween.Remove(_t);
            entries.Add(new Entry { at = _at, tween = _t });
            if (_append) lastAppend = _at;
            duration = Math.Max(duration, _at + _t.FullDuration);
        }

        internal void Callback(TweenCallback _cb)
        {
            entries.Add(new Entry { at = duration, callback = _cb });
        }

        internal void Interval(float _d) { duration += _d; }

        internal float LastAppend { get { return lastAppend; } }

        internal override void Startup() { prevLocal = 0f; }

        internal override void NewLoop()
        {
            foreach (Entry e in entries) e.fired = false;
            if (loopType == LoopType.Restart) prevLocal = 0f;
        }

        // Forward, the tweens are set in order, so a later one on the same property wins; backward
        // (a yoyo) in reverse order, so an earlier one wins.
        internal override void Apply(float _local)
        {
            bool forward = _local >= prevLocal;
            prevLocal = _local;
            for (int n = 0; n < entries.Count; n++)
            {
                Entry e = entries[forward ? n : entries.Count - 1 - n];
                if (e.callback != null)
                {
                    if (forward && !e.fired && _local >= e.at) { e.fired = true; e.callback(); }
                }
                else if (!e.tween.killed && (_local >= e.at || e.tween.started))
                {
                    e.tween.Goto(Math.Min(Math.Max(_local - e.at, 0f), e.tween.FullDuration));
                }
            }
        }
    }
}
