// Stands in for the Unity 4 engine: AnimationCurve and Keyframe (Hermite curve between keys).
using System;

namespace UnityEngine
{
  public struct Keyframe
  {
    internal float m_time, m_value, m_in, m_out;

    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
      m_time = time; m_value = value; m_in = inTangent; m_out = outTangent;
    }
    internal Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
  }

  [Serializable]
  public class AnimationCurve
  {
    [SerializeField] internal Keyframe[] m_keys;

    public AnimationCurve(params Keyframe[] keys)
    {
      m_keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
      Array.Sort(m_keys, (a, b) => a.m_time.CompareTo(b.m_time));
    }

    internal AnimationCurve() : this(new Keyframe[0]) { }

    public float Evaluate(float time)
    {
      Keyframe[] k = m_keys;
      if (k == null || k.Length == 0) return 0f;
      if (k.Length == 1 || time <= k[0].m_time) return k[0].m_value;
      // Times outside the keys clamp to the end values, as in Unity's default wrap mode; this stub
      // has no other wrap mode.
      if (time >= k[k.Length - 1].m_time) return k[k.Length - 1].m_value;
      int i = 0;
      while (i < k.Length - 2 && time > k[i + 1].m_time) i++;
      Keyframe a = k[i], b = k[i + 1];
      float dt = b.m_time - a.m_time;
      if (dt <= 0f) return b.m_value;
      float t = (time - a.m_time) / dt;
      float t2 = t * t, t3 = t2 * t;
      float h00 = 2f * t3 - 3f * t2 + 1f;
      float h10 = t3 - 2f * t2 + t;
      float h01 = -2f * t3 + 3f * t2;
      float h11 = t3 - t2;
      float m0 = a.m_out * dt, m1 = b.m_in * dt;
      if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.m_value;   // stepped keys
      return h00 * a.m_value + h10 * m0 + h01 * b.m_value + h11 * m1;
    }
  }
}
