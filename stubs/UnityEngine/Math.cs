// Stand-in for the engine's math types, not the engine: only what the scripts and the start call.
using System;
using Num = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 up => new(0, 1, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    // A zero vector stays zero instead of dividing by zero.
    public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
    public void Normalize() => this = normalized;
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
    public static Vector3 operator *(float k, Vector3 a) => a * k;
    public static Vector3 operator /(Vector3 a, float k) => a * (1 / k);

    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Vector2
{
    public float x, y;

    public static float Distance(Vector2 a, Vector2 b) => Vector3.Distance(a, b);
    public static implicit operator Vector2(Vector3 v) => new Vector2 { x = v.x, y = v.y };
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

// Rotations hand their arithmetic to System.Numerics, whose a * b turns by b first, as the engine's does.
public struct Quaternion
{
    Num.Quaternion q;

    Quaternion(Num.Quaternion q)
    {
        this.q = q;
    }

    const float Rad = MathF.PI / 180;
    public static Quaternion identity => new(Num.Quaternion.Identity);
    // Turns about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => new(Num.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad));
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        return new(Num.Quaternion.CreateFromAxisAngle(new Num.Vector3(n.x, n.y, n.z), angle * Rad));
    }
    public static Quaternion Inverse(Quaternion r) => new(Num.Quaternion.Inverse(r.q));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion r, Vector3 v)
    {
        Num.Vector3 t = Num.Vector3.Transform(new Num.Vector3(v.x, v.y, v.z), r.q);
        return new(t.X, t.Y, t.Z);
    }
}

public static class Mathf
{
    // Tests min before max, so a max below min gives min: the scripts' fuel clamp rests on it.
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Max(float a, float b) => MathF.Max(a, b);
}

public record struct Color(float r, float g, float b, float a);
