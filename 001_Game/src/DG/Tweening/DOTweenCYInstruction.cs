using UnityEngine;
namespace DG.Tweening
{
    /// <summary>
    /// Coroutine yield instructions polled by Unity every frame. Each one also stops waiting once
    /// the tween is killed (active false), so a killed tween never stalls the coroutine.
    /// </summary>
    public static class DOTweenCYInstruction
    {
        #region Classes

        /// <summary>Waits until the tween is killed or complete (on next update tick).
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForCompletion : CustomYieldInstruction
        {
            private readonly Tween t;

            public WaitForCompletion(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Completion or kill ends the wait. Under infinite loops IsComplete stays
                    // false, so only a kill ends it.
                    return t.active && !t.IsComplete();
                }
            }
        }

        /// <summary>Waits until the tween is killed or rewinded (on next update tick)
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForRewind : CustomYieldInstruction
        {
            private readonly Tween t;

            public WaitForRewind(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Until the first play, playedOnce keeps this waiting even at position 0.
                    // After that it ends only when the product reaches 0, at the very start of the
                    // first loop.
                    return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); // We use position and not fullPosition
                                                                                                    // because we want full loops to return true
                }
            }
        }

        /// <summary>Waits until the tween is killed (on next update tick)
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForKill : CustomYieldInstruction
        {
            private readonly Tween t;

            public WaitForKill(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // Completion alone does not end this. A finished tween that is never killed
                    // keeps the coroutine waiting.
                    return t.active;
                }
            }
        }

        /// <summary>Waits until the tween has gone through the given amount of loops (on next update tick).
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForElapsedLoops : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly int elapsedLoops;

            public WaitForElapsedLoops(Tween tween, int elapsedLoops)
            {
                t = tween;
                this.elapsedLoops = elapsedLoops;
            }

            public override bool keepWaiting
            {
                get
                {
                    // With elapsedLoops 3 this waits until the third loop finishes. Zero or a
                    // negative value ends the wait immediately.
                    return t.active && t.CompletedLoops() < elapsedLoops;
                }
            }
        }

        /// <summary>Waits until the tween's position reaches the given value (on next update tick)
        /// (considers both complete loops and elapsed time, but not delays).
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForPosition : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly float position;

            public WaitForPosition(Tween tween, float position)
            {
                t = tween;
                this.position = position; // We use position and not fullPosition
                                          // because we want full loops to return true
            }

            public override bool keepWaiting
            {
                get
                {
                    // Position is scaled by the loop count. At 0.5 into the third loop (2
                    // completed), the compared value is 1.5.
                    return t.active && t.position * (t.CompletedLoops() + 1) < position;
                }
            }
        }

        /// <summary>Waits until the tween has started (delays excluded).
        /// Not compatible with infinite tweens (will wait forever)</summary>
        public class WaitForStart : CustomYieldInstruction
        {
            private readonly Tween t;

            public WaitForStart(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting
            {
                get
                {
                    // playedOnce is still false during a start delay, so the delay is not counted
                    // as started.
                    return t.active && !t.playedOnce;
                }
            }
        }

        #endregion
    }
}
