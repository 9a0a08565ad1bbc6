// Stands in for the Unity 4 engine: colliders, Rigidbody and the trigger physics the fight rests on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Collider : Component
  {
    [SerializeField] internal bool m_enabled = true;

    public bool enabled
    {
      get { return m_enabled; }
      set { m_enabled = value; }
    }

    internal override bool IsEnabledFlag { get { return m_enabled; } }

    // The Rigidbody on this object or the nearest parent (Unity's attachedRigidbody).
    internal Rigidbody attachedRigidbody
    {
      get
      {
        for (Transform t = transform; t != null; t = t.m_parent)
        {
          Rigidbody rb = t.m_go.GetComponent<Rigidbody>();
          if (rb != null) return rb;
        }
        return null;
      }
    }

    internal virtual Vector3 WorldCenter { get { return transform.position; } }
    internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

    internal static float MaxAbs(Vector3 v)
    {
      return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }
  }

  public class BoxCollider : Collider
  {
    [SerializeField] internal Vector3 m_center = new Vector3(0f, 0f, 0f);
    [SerializeField] internal Vector3 m_size = new Vector3(1f, 1f, 1f);

    public Vector3 center
    {
      get { return m_center; }
      set { m_center = value; }
    }
    public Vector3 size
    {
      get { return m_size; }
      set { m_size = value; }
    }

    internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_center); } }

    // axis-aligned box, scaled by lossyScale (rotation ignored)
    internal override Bounds WorldBounds
    {
      get
      {
        Vector3 s = Vector3.Scale(m_size, transform.lossyScale);
        return new Bounds(WorldCenter, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
      }
    }
  }

  public class SphereCollider : Collider
  {
    [SerializeField] internal Vector3 m_center = new Vector3(0f, 0f, 0f);
    [SerializeField] internal float m_radius = 0.5f;

    public float radius
    {
      get { return m_radius; }
      set { m_radius = value; }
    }
    internal Vector3 center
    {
      get { return m_center; }
      set { m_center = value; }
    }

    internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_center); } }
    internal float WorldRadius { get { return Mathf.Abs(m_radius) * MaxAbs(transform.lossyScale); } }
    internal override Bounds WorldBounds
    {
      get
      {
        float r = WorldRadius * 2f;
        return new Bounds(WorldCenter, new Vector3(r, r, r));
      }
    }
  }

  public class Rigidbody : Component
  {
    [SerializeField] internal bool m_detect_collisions = true;

    public bool detectCollisions
    {
      get { return m_detect_collisions; }
      set { m_detect_collisions = value; }
    }

    public void MovePosition(Vector3 position)
    {
      // This stub sets the position at once, while Unity applies MovePosition during the next
      // physics step.
      transform.position = position;
    }
  }

  public static class Physics
  {
    private struct Pair
    {
      public Collider A, B;
    }
    private static Dictionary<long, Pair> s_pairs = new Dictionary<long, Pair>();

    private static bool Usable(Collider c)
    {
      if (c == null || c.m_destroyed || !c.m_enabled) return false;
      GameObject go = c.m_go;
      if (!Engine.IsLive(go) || !go.activeInHierarchy) return false;
      return true;
    }

    private static List<Collider> LiveColliders()
    {
      List<Collider> list = new List<Collider>();
      foreach (GameObject go in Engine.LiveObjects())
      {
        if (go.m_destroyed || !go.activeInHierarchy) continue;
        foreach (Component c in go.m_components)
        {
          Collider cl = c as Collider;
          if (cl != null && Usable(cl)) list.Add(cl);
        }
      }
      return list;
    }

    internal static bool Overlap(Collider a, Collider b)
    {
      SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
      if (sa != null && sb != null)
      {
        float r = sa.WorldRadius + sb.WorldRadius;
        return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
      }
      if (sa != null) return SphereBox(sa.WorldCenter, sa.WorldRadius, b.WorldBounds);
      if (sb != null) return SphereBox(sb.WorldCenter, sb.WorldRadius, a.WorldBounds);
      return a.WorldBounds.Intersects(b.WorldBounds);
    }

    private static bool SphereBox(Vector3 c, float r, Bounds b)
    {
      Vector3 mn = b.min, mx = b.max;
      float dx = Math.Max(mn.x - c.x, Math.Max(0f, c.x - mx.x));
      float dy = Math.Max(mn.y - c.y, Math.Max(0f, c.y - mx.y));
      float dz = Math.Max(mn.z - c.z, Math.Max(0f, c.z - mx.z));
      return dx * dx + dy * dy + dz * dz <= r * r;
    }

    private static bool Collides(Collider c)
    {
      Rigidbody rb = c.attachedRigidbody;
      return rb == null || rb.m_detect_collisions;
    }

    private static long Key(Collider a, Collider b)
    {
      return ((long)a.m_instance_id << 32) | (uint)b.m_instance_id;
    }

    private static void Send(Collider to, string msg, Collider other)
    {
      if (to == null || to.m_destroyed || !Engine.IsLive(to.m_go)) return;
      Engine.SendMessage(to.m_go, msg, other, true, SendMessageOptions.DontRequireReceiver);
    }

    // Once a frame after LateUpdate: every collider is treated as a trigger (the game's prefabs are);
    // overlapping pairs on different objects get OnTriggerEnter when they start and OnTriggerExit when
    // they stop, or when one side is switched off or destroyed.
    internal static void Step()
    {
      List<Collider> cols = LiveColliders();
      List<Collider> active = new List<Collider>();
      List<Bounds> bounds = new List<Bounds>();
      foreach (Collider c in cols)
      {
        // This stub lets a collider with no Rigidbody on it or any parent take part, so two such
        // colliders still get trigger messages; Unity sends them only when at least one side of
        // the pair has a Rigidbody.
        if (!Collides(c)) continue;
        active.Add(c);
        bounds.Add(c.WorldBounds);
      }

      Dictionary<long, Pair> now = new Dictionary<long, Pair>();
      List<Pair> entered = new List<Pair>();
      for (int i = 0; i < active.Count; i++)
      {
        for (int j = i + 1; j < active.Count; j++)
        {
          Collider a = active[i], b = active[j];
          if (a.m_go == b.m_go) continue;
          if (!bounds[i].Intersects(bounds[j])) continue;
          Rigidbody ra = a.attachedRigidbody;
          if (ra != null && ra == b.attachedRigidbody) continue;
          if (!Overlap(a, b)) continue;
          if (a.m_instance_id > b.m_instance_id) { Collider t = a; a = b; b = t; }
          long k = Key(a, b);
          Pair p = new Pair { A = a, B = b };
          now[k] = p;
          if (!s_pairs.ContainsKey(k)) entered.Add(p);
        }
      }

      List<Pair> exited = new List<Pair>();
      foreach (KeyValuePair<long, Pair> kv in s_pairs)
        if (!now.ContainsKey(kv.Key)) exited.Add(kv.Value);
      s_pairs = now;

      // This stub also sends OnTriggerExit for pairs that end because one side was disabled,
      // deactivated or destroyed, while Unity sends no exit message in those cases.
      foreach (Pair p in exited)
      {
        Send(p.A, "OnTriggerExit", p.B);
        Send(p.B, "OnTriggerExit", p.A);
      }
      foreach (Pair p in entered)
      {
        if (!Usable(p.A) || !Usable(p.B)) { s_pairs.Remove(Key(p.A, p.B)); continue; }
        Send(p.A, "OnTriggerEnter", p.B);
        Send(p.B, "OnTriggerEnter", p.A);
      }
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius)
    {
      List<Collider> r = new List<Collider>();
      foreach (Collider c in LiveColliders())
      {
        SphereCollider s = c as SphereCollider;
        bool hit;
        if (s != null)
        {
          float rr = s.WorldRadius + radius;
          hit = (s.WorldCenter - position).sqrMagnitude <= rr * rr;
        }
        else hit = SphereBox(position, radius, c.WorldBounds);
        if (hit) r.Add(c);
      }
      return r.ToArray();
    }

    internal static void Reset() { s_pairs.Clear(); }
  }
}
