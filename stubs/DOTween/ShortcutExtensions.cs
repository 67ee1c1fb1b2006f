// Stand-in for DOTween (DG.Tweening): a small working replacement; tweens really run over time.
// This file: the DO* shortcuts on Transform, Material and UI Graphic (Image), and DOKill.
// Start values are read when the tween first updates, as in DOTween.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.position;
                return s => target.position = Snap(Vector3.LerpUnclamped(from, endValue, s), snapping);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return s => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, s), snapping);
            });
        }

        /// <summary>Rotates (world) to the Euler angles endValue the shortest way (Fast), or through
        /// the Euler angles from the start ones (FastBeyond360).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                if (mode == RotateMode.FastBeyond360)
                {
                    Vector3 fromEuler = target.eulerAngles;
                    return s => target.eulerAngles = Vector3.LerpUnclamped(fromEuler, endValue, s);
                }
                Quaternion from = target.rotation;
                Quaternion to = Quaternion.Euler(endValue);
                return s => target.rotation = Quaternion.SlerpUnclamped(from, to, s);
            });
        }

        /// <summary>Rotates (local) to the Euler angles endValue the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion from = target.localRotation;
                Quaternion to = Quaternion.Euler(endValue);
                return s => target.localRotation = Quaternion.SlerpUnclamped(from, to, s);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return s => target.localScale = Vector3.LerpUnclamped(from, endValue, s);
            });
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return s => target.color = Color.LerpUnclamped(from, endValue, s);
            });
        }

        /// <summary>Covers Image and every other UI Graphic.</summary>
        public static Tweener DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return s => target.color = Color.LerpUnclamped(from, endValue, s);
            });
        }

        /// <summary>Kills the tweens started on this component (not those nested in a Sequence);
        /// with complete true each first jumps to its end. Returns how many were killed.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            if (!snapping) return v;
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
