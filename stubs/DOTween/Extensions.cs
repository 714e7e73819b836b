// Stand-in for DOTween (DG.Tweening): the shortcut extensions on Transform/Component and the
// settings extensions (Append, Insert, AppendCallback, OnComplete, SetEase) that src/ calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        /// <summary>
        /// The snapping argument is ignored here in DOLocalMove and DOMove, whereas DOTween with
        /// snapping true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion end = Quaternion.Euler(endValue);
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.localRotation;
                return t => target.localRotation = t >= 1f ? end : Quaternion.Slerp(start, end, t);
            });
        }

        /// <summary>
        /// pathType, pathMode, resolution and gizmoColor are ignored in this stub, so a CatmullRom
        /// path follows straight segments between waypoints, whereas DOTween bends it into a smooth
        /// curve through them.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, duration, () => target.position, v => target.position = v, path);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, duration, () => target.localPosition, v => target.localPosition = v, path);
        }

        // A straight tween of one Vector3 property from its value at the first update to endValue.
        private static Tweener Move(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = get();
                return t => set(t >= 1f ? endValue : start + (endValue - start) * t);
            });
        }

        // Moves from the value at the first update through the waypoints, piecewise-linearly at a
        // constant speed, ending exactly on the last waypoint.
        private static Tweener Path(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3[] path)
        {
            Vector3[] waypoints = (Vector3[])path.Clone();
            return new Tweener(target, duration, () =>
            {
                Vector3[] points = new Vector3[waypoints.Length + 1];
                points[0] = get();
                waypoints.CopyTo(points, 1);
                float total = 0f;
                for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
                return t =>
                {
                    if (t >= 1f || total <= 0f)
                    {
                        set(t >= 1f ? points[points.Length - 1] : points[0]);
                        return;
                    }
                    float left = t * total;
                    for (int i = 1; i < points.Length; i++)
                    {
                        float length = Vector3.Distance(points[i - 1], points[i]);
                        if (left <= length)
                        {
                            set(points[i - 1] + (points[i] - points[i - 1]) * (length > 0f ? left / length : 1f));
                            return;
                        }
                        left -= length;
                    }
                    set(points[points.Length - 1]);
                };
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Easing stays linear in the stand-in; only the end values and timing matter.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }
    }
}
