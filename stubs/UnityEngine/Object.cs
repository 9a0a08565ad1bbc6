// Stands in for the Unity 4 engine: Object (identity, null for destroyed objects, Instantiate, Destroy), attributes and enums.
using System;

namespace UnityEngine
{
  public class Object
  {
    private static int s_next_id = 1;

    internal readonly int m_instance_id;
    internal bool m_destroyed;
    internal string m_name = string.Empty;

    public Object()
    {
      m_instance_id = s_next_id++;
    }

    public virtual string name
    {
      get { return m_name; }
      set { m_name = value; }
    }

    internal int GetInstanceID() { return m_instance_id; }

    internal static bool IsNull(Object o)
    {
      return ReferenceEquals(o, null) || o.m_destroyed;
    }

    public static implicit operator bool(Object o) { return !IsNull(o); }

    public static bool operator ==(Object a, Object b)
    {
      bool an = IsNull(a), bn = IsNull(b);
      if (an || bn) return an && bn;
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public override bool Equals(object other)
    {
      Object o = other as Object;
      if (o == null && other != null) return false;  // not an engine object
      return this == o;
    }
    public override int GetHashCode() { return m_instance_id; }
    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    public static Object Instantiate(Object original)
    {
      // A null or destroyed original logs an error and gives null in this stub, while Unity throws
      // an ArgumentException with this message.
      if (IsNull(original))
      {
        Debug.LogError("The Object you want to instantiate is null.");
        return null;
      }
      return Engine.Instantiate(original);
    }

    public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
    public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }
    public static void DestroyObject(Object obj, float t) { Engine.Destroy(obj, t); }
    public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

    public static void DontDestroyOnLoad(Object target)
    {
      if (IsNull(target)) return;
      GameObject go = target as GameObject;
      if (go == null && target is Component) go = ((Component)target).gameObject;
      if (go == null) return;
      go.m_dont_destroy = true;
    }
  }

  public enum SendMessageOptions
  {
    RequireReceiver = 0,
    DontRequireReceiver = 1,
  }

  public enum KeyCode
  {
    Escape = 27,
    A = 97,
    D = 100,
    S = 115,
    W = 119,
  }

  public enum SystemLanguage
  {
    Chinese = 6,
    Japanese = 22,
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class AddComponentMenu : Attribute
  {
    public AddComponentMenu(string menuName) { }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ExecuteInEditMode : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
  public sealed class HideInInspector : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    internal Type m_type0;
    public RequireComponent(Type requiredComponent) { m_type0 = requiredComponent; }
  }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
  public sealed class SerializeField : Attribute
  {
  }
}
