// Stand-in for Dreamteck Splines' SplineComputer: the path as a line through world points.
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// Sums straight segment lengths and walks them by distance, clamping distances beyond either
    /// end to the path's endpoints.
    /// </summary>
    public class SplineComputer : MonoBehaviour
    {
        public Vector3[] points = new Vector3[0];

        public float CalculateLength()
        {
            var length = 0f;
            for (var i = 1; i < points.Length; i++)
                length += Vector3.Distance(points[i - 1], points[i]);
            return length;
        }

        public Vector3 EvaluatePosition(float distance, out Vector3 direction)
        {
            for (var i = 1; i < points.Length; i++)
            {
                var segment = points[i] - points[i - 1];
                direction = segment.normalized;
                if (distance <= segment.magnitude || i == points.Length - 1)
                    return points[i - 1] + direction * Mathf.Clamp(distance, 0, segment.magnitude);
                distance -= segment.magnitude;
            }
            direction = Vector3.forward;
            return points.Length > 0 ? points[0] : Vector3.zero;
        }
    }
}
