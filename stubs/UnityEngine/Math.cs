// Stands in for the Unity 4 engine: Mathf and the value types (vectors, Quaternion, Matrix4x4, Rect, Bounds, Color).
using System;

namespace UnityEngine
{
  public static class Mathf
  {
    public const float PI = (float)Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    internal const float Epsilon = 1.401298E-45f;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int v) { return Math.Abs(v); }
    public static float Acos(float f) { return (float)Math.Acos(f); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Tan(float f) { return (float)Math.Tan(f); }
    internal static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    internal static float Asin(float f) { return (float)Math.Asin(f); }
    internal static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Ceil(float f) { return (float)Math.Ceiling(f); }
    public static float Floor(float f) { return (float)Math.Floor(f); }
    // Unity rounds half to even (it uses Math.Round).
    public static float Round(float f) { return (float)Math.Round(f); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }

    public static float Clamp(float value, float min, float max)
    {
      if (value < min) value = min;
      else if (value > max) value = max;
      return value;
    }
    public static int Clamp(int value, int min, int max)
    {
      if (value < min) value = min;
      else if (value > max) value = max;
      return value;
    }
    public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

    internal static float Repeat(float t, float length) { return t - Floor(t / length) * length; }

    public static float DeltaAngle(float current, float target)
    {
      float d = Repeat(target - current, 360f);
      if (d > 180f) d -= 360f;
      return d;
    }
    public static float MoveTowards(float current, float target, float maxDelta)
    {
      if (Abs(target - current) <= maxDelta) return target;
      return current + Sign(target - current) * maxDelta;
    }
    public static float MoveTowardsAngle(float current, float target, float maxDelta)
    {
      target = current + DeltaAngle(current, target);
      return MoveTowards(current, target, maxDelta);
    }
  }

  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 right { get { return new Vector2(1f, 0f); } }

    public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
    internal float sqrMagnitude { get { return x * x + y * y; } }
    public Vector2 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1E-05f ? new Vector2(x / m, y / m) : zero;
      }
    }
    public void Scale(Vector2 s) { x *= s.x; y *= s.y; }
    public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y)); }
    public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y)); }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

    public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
    public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

    public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
    internal float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public Vector3 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1E-05f ? Div(this, m) : zero;
      }
    }
    internal float this[int i]
    {
      get { return i == 0 ? x : (i == 1 ? y : z); }
      set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
    }

    public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
    internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 Cross(Vector3 a, Vector3 b)
    {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    public static float Angle(Vector3 from, Vector3 to)
    {
      float d = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
      if (d < 1E-15f) return 0f;
      return Mathf.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
    }
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      Vector3 d = target - current;
      float m = d.magnitude;
      if (m <= maxDistanceDelta || m == 0f) return target;
      return current + Div(d, m) * maxDistanceDelta;
    }
    internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
      t = Mathf.Clamp01(t);
      return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
    internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
    internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    internal static Vector3 Mul(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    internal static Vector3 Div(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    // Unity compares vectors approximately (squared distance below 1e-10).
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other)
    {
      if (!(other is Vector3)) return false;
      Vector3 v = (Vector3)other;
      return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
  }

  public struct Vector4
  {
    internal float x;
    public float y;
    internal float z;
    public float w;

    internal Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }

  public struct Quaternion
  {
    internal float x, y, z, w;

    internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    internal static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      Vector3 n = axis.normalized;
      float h = angle * Mathf.Deg2Rad * 0.5f;
      float s = Mathf.Sin(h);
      return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
    }

    // Unity's Euler: rotate about z, then x, then y (q = qy * qx * qz).
    public static Quaternion Euler(float x, float y, float z)
    {
      Quaternion qx = AngleAxis(x, new Vector3(1f, 0f, 0f));
      Quaternion qy = AngleAxis(y, new Vector3(0f, 1f, 0f));
      Quaternion qz = AngleAxis(z, new Vector3(0f, 0f, 1f));
      return Mul(Mul(qy, qx), qz);
    }
    internal static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

    internal static Quaternion Mul(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
    internal static Quaternion Inverse(Quaternion q)
    {
      float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      if (n < 1E-12f) return identity;
      return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
      float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
      float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
      float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
      return new Vector3(
        (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
        (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
        (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
    }

    // Euler angles (degrees, 0..360) in Unity's z-x-y convention.
    internal Vector3 eulerAngles
    {
      get
      {
        // rotation matrix entries
        float m12 = 2f * (y * z - w * x);            // row 1, col 2
        float sx = -m12;
        float ex, ey, ez;
        if (sx > 0.9999f || sx < -0.9999f)
        {
          ex = (sx > 0 ? 90f : -90f);
          // gimbal lock: put everything in y
          float m20 = 2f * (x * z - w * y);
          float m00 = 1f - 2f * (y * y + z * z);
          ey = Mathf.Atan2(-m20, m00) * Mathf.Rad2Deg;
          ez = 0f;
        }
        else
        {
          ex = Mathf.Asin(sx) * Mathf.Rad2Deg;
          float m02 = 2f * (x * z + w * y);
          float m22 = 1f - 2f * (x * x + y * y);
          float m10 = 2f * (x * y + w * z);
          float m11 = 1f - 2f * (x * x + z * z);
          ey = Mathf.Atan2(m02, m22) * Mathf.Rad2Deg;
          ez = Mathf.Atan2(m10, m11) * Mathf.Rad2Deg;
        }
        return new Vector3(Norm(ex), Norm(ey), Norm(ez));
      }
    }
    private static float Norm(float a)
    {
      a = Mathf.Repeat(a, 360f);
      if (a > 359.9999f) a = 0f;
      return a;
    }
  }

  public struct Matrix4x4
  {
    private float m00, m01, m02, m03;
    private float m10, m11, m12, m13;
    private float m20, m21, m22, m23;
    private float m30, m31, m32, m33;

    public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
    {
      Vector3 cx = q * new Vector3(s.x, 0f, 0f);
      Vector3 cy = q * new Vector3(0f, s.y, 0f);
      Vector3 cz = q * new Vector3(0f, 0f, s.z);
      m00 = cx.x; m10 = cx.y; m20 = cx.z; m30 = 0f;
      m01 = cy.x; m11 = cy.y; m21 = cy.z; m31 = 0f;
      m02 = cz.x; m12 = cz.y; m22 = cz.z; m32 = 0f;
      m03 = pos.x; m13 = pos.y; m23 = pos.z; m33 = 1f;
    }

    public Vector3 MultiplyPoint(Vector3 v)
    {
      float x = m00 * v.x + m01 * v.y + m02 * v.z + m03;
      float y = m10 * v.x + m11 * v.y + m12 * v.z + m13;
      float z = m20 * v.x + m21 * v.y + m22 * v.z + m23;
      float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
      // When w is 0 this stub returns the undivided point, while Unity always multiplies by 1/w
      // and so gives infinite or NaN components there.
      if (w != 0f && w != 1f) { x /= w; y /= w; z /= w; }
      return new Vector3(x, y, z);
    }

    public Vector3 MultiplyVector(Vector3 v)
    {
      return new Vector3(
        m00 * v.x + m01 * v.y + m02 * v.z,
        m10 * v.x + m11 * v.y + m12 * v.z,
        m20 * v.x + m21 * v.y + m22 * v.z);
    }
  }

  public struct Rect
  {
    private float m_x, m_y, m_w, m_h;

    public Rect(float left, float top, float width, float height) { m_x = left; m_y = top; m_w = width; m_h = height; }

    public float x { get { return m_x; } set { m_x = value; } }
    public float y { get { return m_y; } set { m_y = value; } }
    public float width { get { return m_w; } set { m_w = value; } }
    public float height { get { return m_h; } set { m_h = value; } }
    public float xMin { get { return m_x; } set { float xm = xMax; m_x = value; m_w = xm - m_x; } }
    public float yMin { get { return m_y; } set { float ym = yMax; m_y = value; m_h = ym - m_y; } }
    public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
    public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }

    public static bool operator ==(Rect a, Rect b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h; }
    public static bool operator !=(Rect a, Rect b) { return !(a == b); }
    public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
    public override int GetHashCode() { return m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1); }
    public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
  }

  public struct Bounds
  {
    internal Vector3 center;
    internal Vector3 extents;

    internal Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    internal Vector3 min { get { return center - extents; } }
    internal Vector3 max { get { return center + extents; } }
    internal Vector3 size { get { return extents * 2f; } }
    internal bool Intersects(Bounds b)
    {
      Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
      return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
    }
    internal void Encapsulate(Vector3 p)
    {
      Vector3 a = Vector3.Min(min, p), b = Vector3.Max(max, p);
      center = (a + b) * 0.5f; extents = (b - a) * 0.5f;
    }
  }

  public struct Color
  {
    internal float r;
    internal float g;
    internal float b;
    public float a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
    internal static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

    public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
    internal static Color Lerp(Color x, Color y, float t)
    {
      t = Mathf.Clamp01(t);
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
    public static implicit operator Color32(Color c)
    {
      return new Color32((byte)(Mathf.Clamp01(c.r) * 255f), (byte)(Mathf.Clamp01(c.g) * 255f),
        (byte)(Mathf.Clamp01(c.b) * 255f), (byte)(Mathf.Clamp01(c.a) * 255f));
    }
    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }

  public struct Color32
  {
    internal byte r, g, b, a;
    internal Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }
}
