// Stand-in for DOTween: the entry class, the delegates and enums the game's scripts use. Tweens
// advance on the engine stand-in's frames (StandIn.FrameUpdate), by the frame's time step.
using System.Collections.Generic;
using UnityEngine;

namespace DG { }

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InQuad, OutCubic, InExpo, InCirc, OutCirc, InOutCirc, OutBack }

    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Core.DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () => t => setter(startValue + (endValue - startValue) * t)));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            StandIn.FrameUpdate -= Update;
            StandIn.FrameUpdate += Update;
            StandIn.Resetting -= active.Clear;
            StandIn.Resetting += active.Clear;
            t.startTime = Time.time;
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { active.Remove(t); }

        // The engine's Reset drops the tweens of the old scene unseen.
        internal static List<Tween> Active() { return new List<Tween>(active); }

        // A tween's time is the engine time since its creation, so one made during a frame's
        // Update first moves on the next frame.
        static void Update()
        {
            foreach (Tween t in Active())
            {
                if (t.killed) continue;
                try
                {
                    if (t.TargetGone()) { t.Kill(false); continue; }
                    t.Goto(Time.time - t.startTime);
                    if (t.completed) t.Kill(false);
                }
                catch (System.Exception e)
                {
                    // A tween whose code throws is dropped and the error logged; the others still run.
                    t.killed = true;
                    Remove(t);
                    Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                }
            }
        }
    }
}
