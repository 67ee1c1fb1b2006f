// Stand-in for DOTween (DG.Tweening): a small working replacement; tweens really run over time.
// This file: the DOTween and DOVirtual entry points, the enums and the callback type, and the
// per-frame update that the engine stand-in calls (DOTween.Tick).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The easing curves the project names, plus OutQuad (DOTween's default for tweeners).</summary>
    public enum Ease { Linear, OutQuad, InCubic, OutCubic, InOutCubic }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast: the shortest way from the start rotation to the end rotation. FastBeyond360:
    /// the Euler angles go from start to end, so a turn beyond 360 degrees is made in full.</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        // Every tween that is not nested in a Sequence and not yet killed. New tweens are added at
        // the end and first updated on the next Tick (autoplay).
        static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Called once per frame by the engine stand-in (after coroutines, before
        /// LateUpdate) with the scaled delta time. Tweens set to ignore the time scale advance by
        /// deltaTime / Time.timeScale, or by Time.unscaledDeltaTime while the time scale is 0.</summary>
        internal static void Tick(float deltaTime)
        {
            float scale = UnityEngine.Time.timeScale;
            Step(deltaTime, scale > 0f ? deltaTime / scale : UnityEngine.Time.unscaledDeltaTime);
        }

        static void Step(float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0) return;
            // A snapshot: tweens created by callbacks wait for the next Tick; killed ones are skipped.
            Tween[] snapshot = tweens.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Tween t = snapshot[i];
                if (!t.active || t.parent != null || !t.isPlaying) continue;
                if (t.TargetLost()) continue;
                t.Advance(t.ignoreTimeScale ? unscaledDeltaTime : deltaTime);
                if (t.active && t.isComplete) t.KillNow(); // autoKill
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        /// <summary>Kills (completing first if asked) the top-level tweens whose target is target.</summary>
        internal static int KillTarget(UnityEngine.Object target, bool complete)
        {
            List<Tween> found = tweens.FindAll(t => t.active && t.parent == null && ReferenceEquals(t.target, target));
            foreach (Tween t in found) t.Kill(complete);
            return found.Count;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            // As DOTween's safe mode: an error in a callback is logged, not thrown into the frame loop.
            try { callback(); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween: a tween callback threw: " + e); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic:
                    if (t < 0.5f) return 4f * t * t * t;
                    { float u = t - 1f; return 4f * u * u * u + 1f; }
                default: return t;
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (a negative delay counts as 0). As in
        /// DOTween, the delay ignores Time.timeScale unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new DelayTween(delay, callback) { ignoreTimeScale = ignoreTimeScale };
        }
    }
}
