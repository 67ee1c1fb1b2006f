// Stand-in for DOTween (DG.Tweening): a small working replacement; tweens really run over time.
// This file: Tween (time, loops, callbacks, the state DOTweenCYInstruction reads), Tweener (a
// value tween on a target), Sequence (Append/AppendInterval) and the delayed call.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>False once the tween is killed (tweens are killed when they complete).</summary>
        public bool active { get; internal set; }
        /// <summary>True once the tween has started playing for the first time.</summary>
        public bool playedOnce { get; internal set; }
        /// <summary>Time inside the current loop, 0..duration (the duration once complete).</summary>
        public float position { get; internal set; }

        internal float duration;              // one loop, in seconds
        internal int loops = 1;               // -1: infinite
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool isPlaying = true;       // autoplay
        internal bool isComplete;
        internal bool startupDone;
        internal int loopIndex;               // the loop being played, 0-based
        internal bool ignoreTimeScale;
        internal UnityEngine.Object target;   // null for sequences and delayed calls
        internal Sequence parent;             // set when nested in a Sequence
        internal float insertTime;            // start time inside the parent
        internal TweenCallback onStart, onUpdate, onComplete, onStepComplete;

        internal Tween(float duration, Ease ease, UnityEngine.Object target)
        {
            this.duration = duration > 0f ? duration : 0f;
            this.ease = ease;
            this.target = target;
            active = true;
            DOTween.Add(this);
        }

        public bool IsComplete() { return active && isComplete; }

        public int CompletedLoops() { return !active ? 0 : isComplete ? loops : loopIndex; }

        public bool IsPlaying() { return active && isPlaying; }

        /// <summary>Rewinds to the start (children of a Sequence too) and plays.</summary>
        public void Restart(bool includeDelay = true)
        {
            if (!active || parent != null) return;
            GotoLoop(0, 0f, false);
            if (active) isPlaying = true;
        }

        /// <summary>Kills the tween; with complete true it first jumps to its end (OnComplete runs).
        /// Tweens nested in a Sequence are controlled by the Sequence and ignore this.</summary>
        public void Kill(bool complete = false)
        {
            if (!active || parent != null) return;
            if (complete && loops > 0) GotoLoop(loops, 0f, true);
            if (active) KillNow();
        }

        internal float NestedDuration { get { return duration * (loops > 0 ? loops : 1); } }

        internal virtual void KillNow()
        {
            active = false;
            isPlaying = false;
        }

        /// <summary>True (and the whole top-level tween killed quietly) if the target was destroyed.</summary>
        internal bool TargetLost()
        {
            if (ReferenceEquals(target, null) || target != null) return false;
            Tween root = this;
            while (root.parent != null) root = root.parent;
            root.KillNow();
            return true;
        }

        /// <summary>Moves a top-level tween forward by step seconds.</summary>
        internal void Advance(float step)
        {
            int l = loopIndex;
            float p = position + step;
            if (duration <= 0f) { l = loops > 0 ? loops : loopIndex + 1; p = 0f; }
            else if (p >= duration) { int k = (int)(p / duration); l += k; p -= k * duration; }
            GotoLoop(l, p, true);
        }

        /// <summary>Goes to a time counted from the start over all loops (used by a parent Sequence).</summary>
        internal void GotoTotal(float total, bool play)
        {
            if (duration <= 0f) { GotoLoop(play ? Math.Max(loops, 1) : 0, 0f, play); return; }
            int l = (int)Math.Floor(total / duration);
            GotoLoop(l, total - l * duration, play);
        }

        /// <summary>Goes to position pos of loop newLoop. play: moving forward in play (callbacks
        /// run, the end completes); otherwise a silent rewind.</summary>
        internal void GotoLoop(int newLoop, float pos, bool play)
        {
            if (!active || TargetLost()) return;
            if (!startupDone)
            {
                if (!play) { loopIndex = 0; position = 0f; isComplete = false; return; }
                startupDone = true;
                Startup();
            }
            bool finite = loops > 0;
            if (isComplete && finite && newLoop >= loops) return;
            if (play && !playedOnce)
            {
                playedOnce = true;
                DOTween.Fire(onStart);
                if (!active) return;
            }
            bool complete = play && finite && newLoop >= loops;
            if (finite && newLoop >= loops) { newLoop = loops - 1; pos = duration; }
            if (pos > duration) pos = duration;
            if (pos < 0f) pos = 0f;

            if (newLoop > loopIndex)
            {
                // Finish the current loop, then (Restart/Incremental) begin the new one from its start.
                Render(Local(loopIndex, duration), loopIndex, play);
                if (!active) return;
                if (play) { DOTween.Fire(onStepComplete); if (!active) return; }
                if (loopType != LoopType.Yoyo)
                {
                    Render(Local(newLoop, 0f), newLoop, play);
                    if (!active) return;
                }
            }
            loopIndex = newLoop;
            position = pos;
            isComplete = false;
            Render(Local(newLoop, pos), newLoop, play);
            if (!active) return;
            if (!play) return;
            DOTween.Fire(onUpdate);
            if (!active || !complete) return;
            isComplete = true;
            DOTween.Fire(onStepComplete);
            if (!active) return;
            DOTween.Fire(onComplete);
        }

        float Local(int loop, float pos)
        {
            return loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - pos : pos;
        }

        /// <summary>Called once, at the first update: captures start values.</summary>
        internal virtual void Startup() { }

        /// <summary>Applies the state at time local (0..duration, already reversed for Yoyo) of loop.</summary>
        internal abstract void Render(float local, int loop, bool play);
    }

    /// <summary>A tween of one value of a target (position, rotation, scale, colour).</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        /// <summary>setup runs at the tween's first update: it reads the start value and returns
        /// the setter, which takes the eased progress (0 = start, 1 = end, beyond 1 for
        /// incremental loops).</summary>
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
            : base(duration, Ease.OutQuad, target)
        {
            this.setup = setup;
        }

        internal override void Startup() { apply = setup(); }

        internal override void Render(float local, int loop, bool play)
        {
            if (TargetLost()) return;
            float s = duration > 0f ? DOTween.Evaluate(ease, local / duration) : (play ? 1f : 0f);
            if (loopType == LoopType.Incremental) s += loop;
            apply(s);
        }
    }

    /// <summary>DOVirtual.DelayedCall: waits, then calls back at the end of each loop.</summary>
    internal sealed class DelayTween : Tween
    {
        internal DelayTween(float delay, TweenCallback callback) : base(delay, Ease.Linear, null)
        {
            onStepComplete = callback;
        }

        internal override void Render(float local, int loop, bool play) { }
    }

    /// <summary>A timeline of nested tweens, which it drives itself. Loops Restart or Yoyo
    /// (Incremental counts as Restart); its ease warps its own time (default Linear).</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float seqTime;

        internal Sequence() : base(0f, Ease.Linear, null) { }

        public Sequence Append(Tween t)
        {
            if (!Adopt(t, duration)) return this;
            duration += t.NestedDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (interval > 0f) duration += interval;
            return this;
        }

        bool Adopt(Tween t, float at)
        {
            if (t == null || !t.active || t.parent != null || t == this) return false;
            t.parent = this;
            t.insertTime = at;
            t.isPlaying = false;
            if (t.loops < 0) t.loops = 1; // no infinite loops inside a Sequence
            children.Add(t);
            return true;
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (Tween c in children) c.KillNow();
        }

        internal override void Render(float local, int loop, bool play)
        {
            float to = duration > 0f ? DOTween.Evaluate(ease, local / duration) * duration : 0f;
            float from = seqTime;
            seqTime = to;
            if (play && to >= from)
            {
                // Forward, in order: every reached child that is not yet complete catches up.
                for (int i = 0; i < children.Count; i++)
                {
                    Tween c = children[i];
                    if (to < c.insertTime || c.isComplete) continue;
                    c.GotoTotal(Math.Min(to - c.insertTime, c.NestedDuration), true);
                    if (!active) return;
                }
            }
            else
            {
                // Backward (rewind, loop restart, Yoyo), in reverse order so earlier children win;
                // children that never started or lie wholly before the new time are left alone.
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    Tween c = children[i];
                    if (!c.startupDone || to > c.insertTime + c.NestedDuration) continue;
                    c.GotoTotal(Math.Max(0f, to - c.insertTime), false);
                    if (!active) return;
                }
            }
        }
    }

    /// <summary>Fluent settings; each returns the tween itself with its own type.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>loops -1: infinite (inside a Sequence, 1).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? (t.parent != null ? 1 : -1) : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Plays a paused tween (a completed one stays complete).</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = false;
            return t;
        }
    }
}
