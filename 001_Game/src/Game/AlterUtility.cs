/*
 * Extension helpers for Unity UI colors, transforms and vectors. Color, position and euler-angle
 * properties return struct copies, so each setter reads the value, changes one component and
 * assigns it back. Alter methods add a delta and Replace methods overwrite one axis. The
 * Vector2/Vector3 overloads return a changed copy and leave the caller's variable as it was unless
 * the result is reassigned. NextPos and the Move methods step a point toward a target a fixed
 * distance per call, and the Bezier pair estimates and samples a quadratic curve.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static class AlterUtility
    {
        /// <summary>
        /// Only alpha changes; red, green and blue keep their current values.
        /// </summary>
        public static void AlterAlpha(this Image image, float alpha)
        {
            var _color = image.color;
            _color.a = alpha;
            image.color = _color;
        }

        public static void AlterAlpha(this TextMeshProUGUI tmp, float alpha)
        {
            var _color = tmp.color;
            _color.a = alpha;
            tmp.color = _color;
        }

        /// <summary>
        /// Shifts the position relative to the parent; AlterAnchorX moves the anchored position
        /// instead, and AlterX moves the world position.
        /// </summary>
        public static void AlterLocalX(this RectTransform rt, float delta)
        {
            var _vec = rt.localPosition;
            _vec.x += delta;
            rt.localPosition = _vec;
        }

        public static void AlterLocalY(this RectTransform rt, float delta)
        {
            var _vec = rt.localPosition;
            _vec.y += delta;
            rt.localPosition = _vec;
        }

        public static void AlterLocalZ(this RectTransform rt, float delta)
        {
            var _vec = rt.localPosition;
            _vec.z += delta;
            rt.localPosition = _vec;
        }

        public static void AlterAnchorX(this RectTransform rt, float delta)
        {
            var _posVec = rt.anchoredPosition;
            _posVec.x += delta;
            rt.anchoredPosition = _posVec;
        }

        public static void AlterAnchorY(this RectTransform rt, float delta)
        {
            var _posVec = rt.anchoredPosition;
            _posVec.y += delta;
            rt.anchoredPosition = _posVec;
        }

        public static void ReplaceAnchorX(this RectTransform rt, float newX)
        {
            var _posVec = rt.anchoredPosition;
            _posVec.x = newX;
            rt.anchoredPosition = _posVec;
        }

        public static void ReplaceAnchorY(this RectTransform rt, float newY)
        {
            var _posVec = rt.anchoredPosition;
            _posVec.y = newY;
            rt.anchoredPosition = _posVec;
        }

        public static void ReplaceLocalX(this RectTransform rt, float newX)
        {
            var _posVec = rt.localPosition;
            _posVec.x = newX;
            rt.localPosition = _posVec;
        }

        public static void ReplaceLocalY(this RectTransform rt, float newY)
        {
            var _posVec = rt.localPosition;
            _posVec.y = newY;
            rt.localPosition = _posVec;
        }

        public static void ReplaceLocalZ(this RectTransform rt, float newZ)
        {
            var _posVec = rt.localPosition;
            _posVec.z = newZ;
            rt.localPosition = _posVec;
        }

        /// <summary>
        /// Works on world-space euler angles: the other two axes are read back and reassigned, and
        /// Unity may return them normalized to 0–360, so a read value can differ from one written
        /// earlier.
        /// </summary>
        public static void ReplaceRotaX(this Transform rt, float newX)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.x = newX;
            rt.eulerAngles = _rotaVec;
        }

        public static void ReplaceRotaY(this Transform rt, float newY)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.y = newY;
            rt.eulerAngles = _rotaVec;
        }

        public static void ReplaceRotaZ(this Transform rt, float newZ)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.z = newZ;
            rt.eulerAngles = _rotaVec;
        }

        public static void ReplaceRotaX(this RectTransform rt, float newX)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.x = newX;
            rt.eulerAngles = _rotaVec;
        }

        public static void ReplaceRotaY(this RectTransform rt, float newY)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.y = newY;
            rt.eulerAngles = _rotaVec;
        }

        public static void ReplaceRotaZ(this RectTransform rt, float newZ)
        {
            var _rotaVec = rt.eulerAngles;
            _rotaVec.z = newZ;
            rt.eulerAngles = _rotaVec;
        }

        /// <summary>
        /// Moves in world space, unlike AlterLocalX and AlterAnchorX.
        /// </summary>
        public static void AlterX(this RectTransform rt, float delta)
        {
            var _vec = rt.position;
            _vec.x += delta;
            rt.position = _vec;
        }

        public static void AlterY(this RectTransform rt, float delta)
        {
            var _vec = rt.position;
            _vec.y += delta;
            rt.position = _vec;
        }

        /// <summary>
        /// The vector is passed by value, so the change exists only in the returned copy.
        /// </summary>
        public static Vector2 AlterX(this Vector2 v, float delta)
        {
            v.x += delta;
            return v;
        }

        public static Vector2 AlterY(this Vector2 v, float delta)
        {
            v.y += delta;
            return v;
        }

        public static Vector3 AlterX(this Vector3 v, float delta)
        {
            v.x += delta;
            return v;
        }

        public static Vector3 AlterY(this Vector3 v, float delta)
        {
            v.y += delta;
            return v;
        }

        public static Vector3 AlterZ(this Vector3 v, float delta)
        {
            v.z += delta;
            return v;
        }

        /// <summary>
        /// With the default dist of 0 this is true only when the distance is exactly zero, so float
        /// positions usually need a tolerance.
        /// </summary>
        public static bool Similar(this Vector2 v, Vector2 t, float dist = 0)
        {
            return Vector2.Distance(v, t) <= dist;
        }

        public static bool Similar(this Vector3 v, Vector3 t, float dist = 0)
        {
            return Vector3.Distance(v, t) <= dist;
        }

        public static Vector3 ReplaceX(this Vector3 v, float newX)
        {
            v.x = newX;
            return v;
        }

        public static Vector3 ReplaceY(this Vector3 v, float newY)
        {
            v.y = newY;
            return v;
        }

        public static Vector3 ReplaceZ(this Vector3 v, float newZ)
        {
            v.z = newZ;
            return v;
        }
        public static Vector2 ReplaceX(this Vector2 v, float newX)
        {
            v.x = newX;
            return v;
        }

        public static Vector2 ReplaceY(this Vector2 v, float newY)
        {
            v.y = newY;
            return v;
        }
        /// <summary>
        /// speed is the distance moved per call. If the target is no farther than one step, it snaps
        /// to the target, so it never overshoots. Example: pos (0,0,0), to (10,0,0), speed 2 gives
        /// (2,0,0).
        /// </summary>
        public static Vector3 NextPos(this Vector3 pos, Vector3 to, float speed)
        {
            var spaceDis = Vector3.Distance(pos, to);
            if (spaceDis <= speed)
            {
                return to;
            }
            else
            {
                // Here speed / spaceDis is below 1, so the result lies on the segment exactly
                // speed units from pos.
                return Vector3.LerpUnclamped(pos, to, speed / spaceDis);
            }
        }
        
        /// <summary>
        /// Each call advances the transform one step, and further calls leave it in place once
        /// NextPos returns the target itself.
        /// </summary>
        public static void MoveWorldPos(this Transform t, Vector3 to, float speed)
        {
            t.position = t.position.NextPos(to, speed);
        }

        /// <summary>
        /// Averages the control-polygon length (pos to to, then to to2) and the straight chord from
        /// pos to to2. Example: (0,0,0), (3,0,0), (3,4,0) gives (3 + 4 + 5) / 2 = 6.
        /// </summary>
        public static float EstimatedBezierDistance(this Vector3 pos, Vector3 to, Vector3 to2)
        {
            var fromTo1 = Vector3.Distance(pos, to);
            var to1to2 = Vector3.Distance(to, to2);
            var fromTo2 = Vector3.Distance(pos, to2);
            return (fromTo1 + to1to2 + fromTo2) / 2;
        }
        
        public static Vector3 NextPosBezierPercent(this Vector3 pos, Vector3 to, Vector3 to2, float t)
        {
            // Quadratic Bezier with pos as start, to as control point and to2 as end: (1-t)²·pos +
            // 2(1-t)t·to + t²·to2. t = 0 gives pos and t = 1 gives to2; with the points above, t =
            // 0.5 gives (2.25, 1, 0).
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            pos *= uu;
            pos += 2 * u * t * to;
            pos += tt * to2;
            return pos;
        }

        public static void MoveWorldPosNonY(this Transform t, Vector3 to, float speed)
        {
            var pos = t.position;
            var originalY = t.position.y;
            // The step length is measured in 3D, including the Y gap, and Y is reset afterward, so
            // a target at a different height gives a shorter horizontal step. Example: pos
            // (0,0,0), to (3,4,0), speed 2 moves 0.4 of the way to (1.2,1.6,0), and resetting Y
            // gives (1.2,0,0).
            pos = pos.NextPos(to, speed);
            pos.y = originalY;
            t.position = pos;
        }
    }
}
