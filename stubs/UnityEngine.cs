// Stand-in for UnityEngine, the game engine, which is not run here: only the members that
// QuickZoom calls. Time, the cursor and the mouse are set from outside for each frame.
namespace UnityEngine;

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static bool Approximately(float a, float b) => Math.Abs(a - b) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
}

public static class Time
{
    public static int frameCount { get; set; }
}

public static class Cursor
{
    public static bool visible { get; set; }
}

public struct Vector2(float x, float y)
{
    public float x = x;
    public float y = y;
}
