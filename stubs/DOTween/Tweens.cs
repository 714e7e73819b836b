// Stand-in for DOTween (DG.Tweening): the tween objects, the Sequence timeline and the manager
// that the engine stand-in's frame loop drives. Plain linear tweens on a fixed frame clock.
using System;
using System.Collections.Generic;

namespace DG.Tweening.Core
{
    // DOTween keeps its getter/setter delegates in DG.Tweening.Core (src/ has `using DG.Tweening.Core;`).
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease { InOutQuad, InOutQuint, InOutSine, InQuad, InSine, OutBack }

    public enum PathType { CatmullRom }

    public enum PathMode { Full3D, TopDown2D }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool completed;
        internal bool killed;
        internal bool nested;
        internal TweenCallback onComplete;
        // The Unity object the tween drives (null for DOTween.To and sequences).
        internal UnityEngine.Object target;

        // True when the tween drives a Unity object that has since been destroyed (fake null).
        internal bool TargetDestroyed { get { return !ReferenceEquals(target, null) && target == null; } }

        // Moves the tween's own playhead to time (clamped to the duration) and applies it.
        internal abstract void Goto(float time);

        // One frame of a top-level tween: advance, and on reaching the end call OnComplete once.
        internal void Step(float deltaTime)
        {
            if (TargetDestroyed)
            {
                killed = true;
                return;
            }
            Goto(elapsed + deltaTime);
            if (completed && !killed)
            {
                killed = true;
                if (onComplete != null) onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
        // Captures the start value (at the tween's first update) and returns the function that
        // applies a fraction 0..1 of the way from there to the end value (1 = exact end value).
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            TweenManager.Add(this);
        }

        internal override void Goto(float time)
        {
            if (apply == null) apply = startup();
            elapsed = Math.Min(time, duration);
            bool end = elapsed >= duration;
            apply(end ? 1f : elapsed / duration);
            completed = end;
        }
    }

    public class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        // Entries ordered by their start time (stable for equal times).
        private readonly List<Entry> entries = new List<Entry>();

        internal Sequence()
        {
            TweenManager.Add(this);
        }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.nested = true;
                duration = Math.Max(duration, at + tween.duration);
            }
            int i = entries.Count;
            while (i > 0 && entries[i - 1].at > at) i--;
            entries.Insert(i, new Entry { at = at, tween = tween, callback = callback });
        }

        internal override void Goto(float time)
        {
            elapsed = Math.Min(time, duration);
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                if (e.done || e.at > elapsed) continue;
                if (e.tween == null)
                {
                    e.done = true;
                    if (e.callback != null) e.callback();
                }
                else if (e.tween.killed || e.tween.TargetDestroyed)
                {
                    // A nested tween lost its target: the whole sequence goes, silently.
                    killed = true;
                }
                else
                {
                    e.tween.Goto(elapsed - e.at);
                    if (e.tween.completed)
                    {
                        e.done = true;
                        if (e.tween.onComplete != null) e.tween.onComplete();
                    }
                }
                if (killed) return;
            }
            completed = elapsed >= duration && entries.TrueForAll(x => x.done);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, () => t => setter(t >= 1f ? endValue : startValue + (endValue - startValue) * t));
        }
    }

    // Runs every live top-level tween once a frame; the engine stand-in's frame loop calls Update
    // after the MonoBehaviour Updates. Tweens made during an update start at the next one.
    internal static class TweenManager
    {
        private static readonly List<Tween> active = new List<Tween>();

        internal static void Add(Tween tween)
        {
            active.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in active.ToArray())
            {
                if (tween.killed || tween.nested) continue;
                // A throwing callback is logged like other game code and ends its tween; the rest still run.
                UnityEngine.PlayerLoop.Call(() =>
                {
                    try { tween.Step(deltaTime); }
                    catch { tween.killed = true; throw; }
                    return null;
                });
            }
            active.RemoveAll(t => t.killed || t.nested);
        }

        // Kills the top-level tweens on target (completing them first if asked); returns how many.
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in active.ToArray())
            {
                if (tween.killed || tween.nested || !ReferenceEquals(tween.target, target)) continue;
                count++;
                if (complete)
                {
                    tween.Step(tween.duration);
                }
                tween.killed = true;
            }
            active.RemoveAll(t => t.killed);
            return count;
        }

        // Drops every tween (for a fresh start, e.g. between tests).
        internal static void Reset()
        {
            active.Clear();
        }
    }
}
