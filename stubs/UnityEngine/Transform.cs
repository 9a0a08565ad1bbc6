// Stands in for the Unity 4 engine: Transform (hierarchy, local and world position, rotation, scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>
  /// Holds local position, rotation and scale with parent and child links, and builds world values
  /// by walking up the parent chain, applying rotation times scaled point plus position at each
  /// level. Unlike Unity's, lossyScale here is only the per-axis product of the local scales,
  /// whatever the rotations. Members such as rotation, root, Find and SetParent are internal here,
  /// while Unity makes them public.
  /// </summary>
  public class Transform : Component
  {
    internal Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();
    internal Vector3 m_local_position = new Vector3(0f, 0f, 0f);
    internal Quaternion m_local_rotation = Quaternion.identity;
    internal Vector3 m_local_scale = new Vector3(1f, 1f, 1f);
    private bool m_has_changed = true;

    public bool hasChanged
    {
      get { return m_has_changed; }
      set { m_has_changed = value; }
    }

    public Vector3 localPosition
    {
      get { return m_local_position; }
      set { m_local_position = value; m_has_changed = true; }
    }
    public Quaternion localRotation
    {
      get { return m_local_rotation; }
      set { m_local_rotation = value; m_has_changed = true; }
    }
    public Vector3 localScale
    {
      get { return m_local_scale; }
      set { m_local_scale = value; m_has_changed = true; }
    }
    public Vector3 localEulerAngles
    {
      get { return m_local_rotation.eulerAngles; }
      set { m_local_rotation = Quaternion.Euler(value.x, value.y, value.z); m_has_changed = true; }
    }

    internal Quaternion rotation
    {
      get { return m_parent == null ? m_local_rotation : Quaternion.Mul(m_parent.rotation, m_local_rotation); }
      set
      {
        m_local_rotation = m_parent == null ? value : Quaternion.Mul(Quaternion.Inverse(m_parent.rotation), value);
        m_has_changed = true;
      }
    }
    internal Vector3 eulerAngles
    {
      get { return rotation.eulerAngles; }
      set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
    }

    public Vector3 position
    {
      get { return m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
      set
      {
        m_local_position = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        m_has_changed = true;
      }
    }

    public Vector3 lossyScale
    {
      get { return m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
    }

    public Vector3 TransformPoint(Vector3 p)
    {
      Vector3 v = m_local_rotation * Vector3.Scale(m_local_scale, p) + m_local_position;
      return m_parent == null ? v : m_parent.TransformPoint(v);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      Vector3 v = m_parent == null ? p : m_parent.InverseTransformPoint(p);
      v = Quaternion.Inverse(m_local_rotation) * (v - m_local_position);
      return new Vector3(Div(v.x, m_local_scale.x), Div(v.y, m_local_scale.y), Div(v.z, m_local_scale.z));
    }

    internal Vector3 TransformDirection(Vector3 d) { return rotation * d; }

    private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

    public Transform parent
    {
      get { return m_parent; }
      set { SetParent(value, true); }
    }

    internal Transform root
    {
      get
      {
        Transform t = this;
        while (t.m_parent != null) t = t.m_parent;
        return t;
      }
    }

    internal int childCount { get { return m_children.Count; } }
    internal Transform GetChild(int i) { return m_children[i]; }

    internal Transform Find(string n)
    {
      // "a/b/c" paths as Unity's Transform.Find
      Transform t = this;
      foreach (string part in n.Split('/'))
      {
        Transform found = null;
        foreach (Transform c in t.m_children)
          if (!c.m_destroyed && c.m_go.name == part) { found = c; break; }
        if (found == null) return null;
        t = found;
      }
      return t;
    }

    internal bool IsChildOf(Transform p)
    {
      for (Transform t = this; t != null; t = t.m_parent)
        if (t == p) return true;
      return false;
    }

    internal void SetParent(Transform value, bool world_position_stays)
    {
      if (ReferenceEquals(value, null) || value.m_destroyed) value = null;
      if (value == m_parent) return;
      if (value != null && value.IsChildOf(this))
      {
        Debug.LogError("Cannot make " + name + " a child of its own descendant " + value.name);
        return;
      }
      Vector3 wp = position;
      Quaternion wr = rotation;
      Vector3 ws = lossyScale;

      if (m_parent != null) m_parent.m_children.Remove(this);
      m_parent = value;
      if (value != null) value.m_children.Add(this);

      if (world_position_stays)
      {
        if (value == null)
        {
          m_local_position = wp; m_local_rotation = wr; m_local_scale = ws;
        }
        else
        {
          m_local_position = value.InverseTransformPoint(wp);
          m_local_rotation = Quaternion.Mul(Quaternion.Inverse(value.rotation), wr);
          Vector3 ps = value.lossyScale;
          m_local_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }
      }
      m_has_changed = true;
      if (m_go != null) Engine.Refresh(m_go);
    }
  }
}
