// Stand-in for DOTween (Demigiant, DG.Tweening): the tween behind Transform.DOPath. It moves the
// transform's position from where it is at the start through the waypoints, at an even speed
// along the straight distance between them, on straight lines or a Catmull-Rom curve.
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform _transform;
        private readonly Vector3[] _waypoints;
        private readonly PathType _pathType;
        private Vector3[] _points;
        private float[] _lengths;
        private float _totalLength;

        internal PathTweener(Transform transform, Vector3[] waypoints, float duration, PathType pathType)
            : base(duration)
        {
            _transform = transform;
            _waypoints = waypoints ?? new Vector3[0];
            _pathType = pathType;
            target = transform;
        }

        internal override void Startup()
        {
            _points = new Vector3[_waypoints.Length + 1];
            _points[0] = _transform.position;
            _waypoints.CopyTo(_points, 1);

            _lengths = new float[_points.Length - 1];
            _totalLength = 0f;
            for (int i = 0; i < _lengths.Length; i++)
            {
                _lengths[i] = Vector3.Distance(_points[i], _points[i + 1]);
                _totalLength += _lengths[i];
            }
        }

        internal override void Apply(float factor)
        {
            if (_lengths.Length == 0)
            {
                return;
            }

            float distance = Mathf.Clamp01(factor) * _totalLength;
            int segment = 0;
            while (segment < _lengths.Length - 1 && distance > _lengths[segment])
            {
                distance -= _lengths[segment];
                segment++;
            }
            float u = _lengths[segment] > 0f ? Mathf.Clamp01(distance / _lengths[segment]) : 1f;
            _transform.position = PointOnSegment(segment, u);
        }

        private Vector3 PointOnSegment(int segment, float u)
        {
            Vector3 p1 = _points[segment];
            Vector3 p2 = _points[segment + 1];
            if (_pathType == PathType.Linear)
            {
                return Interpolate.Vector3(p1, p2, u);
            }

            // The end points are repeated to give the first and last segment their tangents.
            Vector3 p0 = segment > 0 ? _points[segment - 1] : p1;
            Vector3 p3 = segment + 2 < _points.Length ? _points[segment + 2] : p2;
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * (2f * p1
                + (p2 - p0) * u
                + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2
                + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
