// Stands in for the Unity 4 engine: GameObject (components, activation, tags, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public sealed class GameObject : Object
  {
    internal readonly List<Component> m_components = new List<Component>();
    internal Transform m_transform;
    internal bool m_active_self = true;
    internal bool m_is_asset;
    internal bool m_dont_destroy;
    internal bool m_registered;
    private string m_tag = "Untagged";
    private int m_layer;

    public GameObject(string name)
    {
      m_name = name ?? string.Empty;
      m_is_asset = Host.LoadingAssets;
      m_transform = (Transform)Engine.CreateComponent(this, typeof(Transform));
      Engine.Register(this);
    }

    // Used by Instantiate: the copy is built before it joins the scene.
    internal GameObject(string name, bool is_asset)
    {
      m_name = name ?? string.Empty;
      m_is_asset = is_asset;
      m_transform = (Transform)Engine.CreateComponent(this, typeof(Transform));
    }

    public GameObject gameObject { get { return this; } }
    public Transform transform { get { return m_transform; } }

    public string tag
    {
      get { return m_tag; }
      // Here any string is kept and null becomes Untagged. Unity reports an error for a tag that
      // is not defined in its tag list.
      set { m_tag = value ?? "Untagged"; }
    }
    public int layer
    {
      get { return m_layer; }
      // Here any number is kept. Unity refuses a layer outside 0 to 31 with an error.
      set { m_layer = value; }
    }

    public bool activeSelf { get { return m_active_self; } }
    public bool activeInHierarchy
    {
      get
      {
        if (m_destroyed) return false;
        Transform t = m_transform;
        while (t != null)
        {
          if (!t.m_go.m_active_self) return false;
          t = t.m_parent;
        }
        return true;
      }
    }

    public void SetActive(bool value)
    {
      if (m_destroyed || m_active_self == value) return;
      m_active_self = value;
      Engine.Refresh(this);
    }

    // ---- components ----
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type componentType)
    {
      if (m_destroyed)
      {
        // Here a destroyed object only logs and returns null. Unity throws a
        // MissingReferenceException for a call on a destroyed GameObject.
        Debug.LogError("AddComponent on a destroyed GameObject " + m_name);
        return null;
      }
      if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
      {
        Debug.LogError("AddComponent: " + componentType + " is not a component type");
        return null;
      }
      if (componentType == typeof(Transform)) return m_transform;
      foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
      {
        // Only the attribute's first type is checked here. Unity adds each of the up to three
        // types that a RequireComponent names.
        if (rc.m_type0 != null && GetComponent(rc.m_type0) == null) AddComponent(rc.m_type0);
      }
      Component c = Engine.CreateComponent(this, componentType);
      Engine.OnComponentAdded(c);
      return c;
    }

    public Component AddComponent(string className)
    {
      Type t = Engine.FindComponentType(className);
      if (t == null)
      {
        Debug.LogError("AddComponent: no component type named " + className);
        return null;
      }
      return AddComponent(t);
    }

    internal Component GetComponent(Type type)
    {
      foreach (Component c in m_components)
        if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
      return null;
    }

    public T GetComponent<T>()
    {
      foreach (Component c in m_components)
        if (!c.m_destroyed && c is T) return (T)(object)c;
      return default(T);
    }

    public T[] GetComponents<T>()
    {
      List<T> list = new List<T>();
      foreach (Component c in m_components)
        if (!c.m_destroyed && c is T) list.Add((T)(object)c);
      return list.ToArray();
    }

    public T GetComponentInChildren<T>()
    {
      return (T)(object)FindInChildren(this, typeof(T));
    }

    public T[] GetComponentsInChildren<T>()
    {
      return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      List<Component> list = new List<Component>();
      CollectInChildren(this, typeof(T), list, includeInactive);
      T[] r = new T[list.Count];
      for (int i = 0; i < r.Length; i++) r[i] = (T)(object)list[i];
      return r;
    }

    public Component[] GetComponentsInChildren(Type type)
    {
      List<Component> list = new List<Component>();
      CollectInChildren(this, type, list, false);
      return list.ToArray();
    }

    // Unity 4: only objects that are active in the hierarchy are searched (self included).
    internal static Component FindInChildren(GameObject go, Type type)
    {
      if (go.m_destroyed || !go.activeInHierarchy) return null;
      foreach (Component c in go.m_components)
        if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
      foreach (Transform ch in go.m_transform.m_children)
      {
        Component r = FindInChildren(ch.m_go, type);
        if (r != null) return r;
      }
      return null;
    }

    internal static void CollectInChildren(GameObject go, Type type, List<Component> list, bool includeInactive)
    {
      if (go.m_destroyed || !(includeInactive || go.activeInHierarchy)) return;
      foreach (Component c in go.m_components)
        if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
      foreach (Transform ch in go.m_transform.m_children)
        CollectInChildren(ch.m_go, type, list, includeInactive);
    }

    // ---- find ----
    public static GameObject FindGameObjectWithTag(string tag)
    {
      foreach (GameObject go in Engine.LiveObjects())
        if (go.m_tag == tag && go.activeInHierarchy) return go;
      return null;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      List<GameObject> list = new List<GameObject>();
      foreach (GameObject go in Engine.LiveObjects())
        if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
      return list.ToArray();
    }

    // ---- messages ----
    public void SendMessage(string methodName, SendMessageOptions options)
    {
      Engine.SendMessage(this, methodName, null, false, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      Engine.SendMessage(this, methodName, value, true, options);
    }

    internal void SendMessage(string methodName)
    {
      Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
    }

    internal void SendMessage(string methodName, object value)
    {
      Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
    }
  }
}
