/*
 * Stand-in for the outside PixelPerfectCamera script: the two settings PixelSnap reads from the
 * drawing camera, and the Vector3.xy() extension it calls.
 */
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour
{
    public bool retroSnap;
    public float assetsPixelsPerUnit = 100;
}

public static class VectorExtensions
{
    public static Vector2 xy(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
