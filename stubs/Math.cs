// Stand-in for the Unity engine's maths (UnityEngine); a Quaternion turns about z only, as every caller does.
namespace UnityEngine;

public static class Mathf
{
    public const float Deg2Rad = System.MathF.PI / 180, Rad2Deg = 1 / Deg2Rad;
    internal static float Clamp01(float value) => System.Math.Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    /// <summary>
    /// When a equals b this divides by zero, giving NaN, 0 or 1, where Unity returns 0.
    /// </summary>
    public static float InverseLerp(float a, float b, float value) => Clamp01((value - a) / (b - a));
    public static float Sin(float f) => System.MathF.Sin(f);
    public static float Cos(float f) => System.MathF.Cos(f);
    public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
    public static int RoundToInt(float f) => (int)System.MathF.Round(f);
    public static int FloorToInt(float f) => (int)System.MathF.Floor(f);
}

public static class Random
{
    static System.Random random = new();
    public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 zero => default;
    /// <summary>
    /// Only an exact zero vector gives zero here; Unity also gives zero for magnitudes up to 1e-5.
    /// </summary>
    public Vector2 normalized => x == 0 && y == 0 ? zero : this * (1 / System.MathF.Sqrt(x * x + y * y));
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => default;
}

public struct Quaternion
{
    float angle;
    public static Quaternion identity => default;
    public Vector3 eulerAngles => new(0, 0, angle);
    public static Quaternion Euler(float x, float y, float z) => new() { angle = (z % 360 + 360) % 360 };
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Euler(0, 0, a.angle + ((b.angle - a.angle + 540) % 360 - 180) * Mathf.Clamp01(t));
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public static Color Lerp(Color x, Color y, float t) =>
        new(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
}
