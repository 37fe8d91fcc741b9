/*
 * Returns a random element of a list, throwing on an empty list, and a vector rotated by angle
 * degrees about axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class ExtentionMethods
    {
        public static T RandomItem<T>(this IList<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }

        public static Vector3 Rotate(this Vector3 vector, float angle, Vector3 axis)
        {
            return Quaternion.AngleAxis(angle, axis) * vector;
        }
    }
}
