// Stands in for the Unity 4 engine: the player loop core (object registry, messages, activation, Instantiate, Destroy, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  internal static class Engine
  {
    internal static GameObject s_constructing;
    internal static int s_defer;   // > 0 while a scene builder runs: Awake/OnEnable wait until it returns
    internal static int s_frame;

    private static readonly List<GameObject> s_objects = new List<GameObject>();
    private static readonly List<Component> s_pending_start = new List<Component>();
    private static readonly List<Object> s_destroy_queue = new List<Object>();
    private static readonly List<KeyValuePair<Object, float>> s_timed_destroy = new List<KeyValuePair<Object, float>>();
    private static bool s_objects_dirty;

    // ---------------------------------------------------------------- registry
    internal static void Register(GameObject go)
    {
      if (go.m_is_asset || go.m_registered) return;
      go.m_registered = true;
      s_objects.Add(go);
    }

    internal static List<GameObject> LiveObjects()
    {
      Compact();
      return new List<GameObject>(s_objects);
    }

    private static void Compact()
    {
      if (!s_objects_dirty) return;
      s_objects.RemoveAll(g => g.m_destroyed);
      s_objects_dirty = false;
    }

    internal static bool IsLive(GameObject go)
    {
      return go != null && !go.m_destroyed && !go.m_is_asset && go.m_registered;
    }

    internal static Component CreateComponent(GameObject go, Type t)
    {
      GameObject prev = s_constructing;
      s_constructing = go;
      Component c;
      try
      {
        c = (Component)Activator.CreateInstance(t, true);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException ?? e;
      }
      finally
      {
        s_constructing = prev;
      }
      c.m_go = go;
      go.m_components.Add(c);
      return c;
    }

    internal static void OnComponentAdded(Component c)
    {
      RefreshComponent(c);
    }

    internal static Type FindComponentType(string name)
    {
      Type found = null;
      foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type[] types;
        try { types = asm.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types; }
        foreach (Type t in types)
        {
          if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
          if (t.Name == name || t.FullName == name)
          {
            if (asm.GetName().Name == "Assembly-CSharp") return t;
            if (found == null) found = t;
          }
        }
      }
      return found;
    }

    // ---------------------------------------------------------------- activation
    internal static void Refresh(GameObject go)
    {
      if (!IsLive(go) || s_defer > 0) return;
      RefreshTree(go);
    }

    private static void RefreshTree(GameObject go)
    {
      if (go.m_destroyed) return;
      foreach (Component c in go.m_components.ToArray()) RefreshComponent(c);
      foreach (Transform ch in go.m_transform.m_children.ToArray()) RefreshTree(ch.m_go);
    }

    internal static void RefreshComponent(Component c)
    {
      GameObject go = c.m_go;
      if (c.m_destroyed || !IsLive(go) || s_defer > 0) return;
      bool act = go.activeInHierarchy;
      if (act && !c.m_awoken)
      {
        c.m_awoken = true;
        CallMessage(c, "Awake");
        if (c.m_destroyed || go.m_destroyed) return;
        act = go.activeInHierarchy;
      }
      bool en = act && c.IsEnabledFlag;
      if (en && !c.m_enabled_state)
      {
        c.m_enabled_state = true;
        if (!c.m_started && !c.m_start_queued)
        {
          c.m_start_queued = true;
          s_pending_start.Add(c);
        }
        CallMessage(c, "OnEnable");
      }
      else if (!en && c.m_enabled_state)
      {
        c.m_enabled_state = false;
        CallMessage(c, "OnDisable");
      }
    }

    internal static void RefreshAll()
    {
      foreach (GameObject go in LiveObjects())
        if (!go.m_destroyed && go.m_transform.m_parent == null) Refresh(go);
    }

    // ---------------------------------------------------------------- messages
    private struct MsgKey : IEquatable<MsgKey>
    {
      public Type T; public string N;
      public bool Equals(MsgKey o) { return T == o.T && N == o.N; }
      public override bool Equals(object o) { return o is MsgKey && Equals((MsgKey)o); }
      public override int GetHashCode() { return T.GetHashCode() * 31 + N.GetHashCode(); }
    }
    private struct Msg
    {
      public MethodInfo M;
      public Type P;     // the parameter's type, null for none
    }
    private static readonly Dictionary<MsgKey, Msg[]> s_methods = new Dictionary<MsgKey, Msg[]>();

    // Methods of that name with 0 or 1 parameter, most derived class first (private ones too).
    private static Msg[] FindMethods(Type t, string name)
    {
      MsgKey k = new MsgKey { T = t, N = name };
      Msg[] r;
      if (s_methods.TryGetValue(k, out r)) return r;
      List<MethodInfo> list = new List<MethodInfo>();
      for (Type tt = t; tt != null && tt != typeof(Component) && tt != typeof(object); tt = tt.BaseType)
      {
        foreach (MethodInfo m in tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
          // an override was found on the derived class already
          if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
          list.Add(m);
        }
      }
      r = new Msg[list.Count];
      for (int i = 0; i < r.Length; i++)
      {
        ParameterInfo[] ps = list[i].GetParameters();
        r[i] = new Msg { M = list[i], P = ps.Length == 0 ? null : ps[0].ParameterType };
      }
      s_methods[k] = r;
      return r;
    }

    private static readonly object[] s_no_args = new object[0];

    // With an argument, a method taking it is preferred; one with no parameter is called too (as Unity does).
    private static int Pick(Msg[] ms, bool has_arg, object arg)
    {
      int zero = -1;
      for (int i = 0; i < ms.Length; i++)
      {
        Type pt = ms[i].P;
        if (pt == null) { if (!has_arg) return i; if (zero < 0) zero = i; continue; }
        if (!has_arg) continue;
        if (arg == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(arg)) return i;
      }
      return zero;
    }

    internal static bool HasMessage(Component c, string name)
    {
      return FindMethods(c.GetType(), name).Length > 0;
    }

    internal static bool CallMessage(Component c, string name)
    {
      return CallMessage(c, name, null, false);
    }

    internal static bool CallMessage(Component c, string name, object arg, bool has_arg)
    {
      Msg[] ms = FindMethods(c.GetType(), name);
      if (ms.Length == 0) return false;
      int i = Pick(ms, has_arg, arg);
      if (i < 0)
      {
        Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the argument does not fit its parameter");
        return false;
      }
      try
      {
        ms[i].M.Invoke(c, ms[i].P == null ? s_no_args : new object[] { arg });
      }
      catch (TargetInvocationException e)
      {
        ReportException(e.InnerException ?? e, c, name);
      }
      return true;
    }

    internal static int s_exceptions;
    internal static void ReportException(Exception e, Component c, string where)
    {
      s_exceptions++;
      Debug.LogError(e.GetType().Name + " in " + (c != null ? c.GetType().Name + "." : "") + where + ": " + e.Message + "\n" + e.StackTrace);
    }

    internal static void SendMessage(GameObject go, string name, object arg, bool has_arg, SendMessageOptions options)
    {
      // as in Unity, messages do not reach inactive objects
      bool found = false;
      if (!IsLive(go) || !go.activeInHierarchy)
      {
        if (options == SendMessageOptions.RequireReceiver)
          Debug.LogError("SendMessage " + name + " has no receiver! (" + (go == null ? "null" : go.name) + " is inactive or destroyed)");
        return;
      }
      foreach (Component c in go.m_components.ToArray())
      {
        if (c.m_destroyed) continue;
        if (CallMessage(c, name, arg, has_arg)) found = true;
      }
      if (!found && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + name + " has no receiver!");
    }

    internal static void SendToAll(string name, object arg, bool has_arg)
    {
      foreach (GameObject go in LiveObjects())
      {
        if (go.m_destroyed || !go.activeInHierarchy) continue;
        foreach (Component c in go.m_components.ToArray())
          if (!c.m_destroyed) CallMessage(c, name, arg, has_arg);
      }
    }

    // ---------------------------------------------------------------- frame phases
    internal static void RunStarts()
    {
      while (s_pending_start.Count > 0)
      {
        Component[] list = s_pending_start.ToArray();
        s_pending_start.Clear();
        foreach (Component c in list)
        {
          c.m_start_queued = false;
          if (c.m_destroyed || c.m_started || !c.m_enabled_state) continue;
          c.m_started = true;
          CallMessage(c, "Start");
        }
      }
    }

    internal static void RunPhase(string name)
    {
      foreach (GameObject go in LiveObjects())
      {
        if (go.m_destroyed || !go.activeInHierarchy) continue;
        foreach (Component c in go.m_components.ToArray())
        {
          if (c.m_destroyed || !c.m_enabled_state || !c.m_started) continue;
          CallMessage(c, name);
        }
      }
    }

    // ---------------------------------------------------------------- coroutines
    private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

    internal static void StartCoroutine(Coroutine co)
    {
      if (co.Step()) s_coroutines.Add(co);
    }

    // Steps the routines that wait for this point of the frame; as in Unity 4, a routine stops with its object.
    internal static void RunCoroutines(bool end_of_frame)
    {
      foreach (Coroutine co in s_coroutines.ToArray())
      {
        if ((co.m_routine.Current is WaitForEndOfFrame) != end_of_frame) continue;
        if (co.m_owner.m_destroyed || !co.m_owner.m_go.activeInHierarchy || !co.Step()) s_coroutines.Remove(co);
      }
    }

    // ---------------------------------------------------------------- destroy
    private static bool IsAssetObject(Object o)
    {
      GameObject go = o as GameObject;
      if (go == null && o is Component) go = ((Component)o).m_go;
      return go != null && go.m_is_asset;
    }

    internal static void Destroy(Object obj, float delay)
    {
      if (Object.IsNull(obj)) return;
      if (IsAssetObject(obj) && !Host.LoadingAssets)
      {
        Debug.LogError("Destroying assets is not permitted to avoid data loss: " + obj.name);
        return;
      }
      if (delay > 0f)
      {
        s_timed_destroy.Add(new KeyValuePair<Object, float>(obj, Time.s_time + delay));
        return;
      }
      if (!s_destroy_queue.Contains(obj)) s_destroy_queue.Add(obj);
    }

    internal static void EndOfFrameDestroy()
    {
      for (int i = 0; i < s_timed_destroy.Count; i++)
      {
        if (s_timed_destroy[i].Value <= Time.s_time)
        {
          Object o = s_timed_destroy[i].Key;
          s_timed_destroy.RemoveAt(i--);
          if (!s_destroy_queue.Contains(o)) s_destroy_queue.Add(o);
        }
      }
      while (s_destroy_queue.Count > 0)
      {
        Object[] list = s_destroy_queue.ToArray();
        s_destroy_queue.Clear();
        foreach (Object o in list) DestroyNow(o);
      }
    }

    internal static void DestroyNow(Object obj)
    {
      if (Object.IsNull(obj)) return;
      GameObject go = obj as GameObject;
      if (go != null) { DestroyGameObject(go); return; }
      Component c = obj as Component;
      if (c != null)
      {
        if (c is Transform)
        {
          Debug.LogError("Can't destroy Transform component of " + c.name + ". Destroy the GameObject instead.");
          return;
        }
        DestroyComponent(c);
        return;
      }
      obj.m_destroyed = true;
    }

    private static void Collect(GameObject go, List<GameObject> list)
    {
      list.Add(go);
      foreach (Transform ch in go.m_transform.m_children.ToArray())
        if (!ch.m_go.m_destroyed) Collect(ch.m_go, list);
    }

    private static void DestroyGameObject(GameObject go)
    {
      List<GameObject> tree = new List<GameObject>();
      Collect(go, tree);
      bool live = IsLive(go);
      if (live)
      {
        foreach (GameObject g in tree)
          foreach (Component c in g.m_components.ToArray())
            if (!c.m_destroyed && c.m_enabled_state)
            {
              c.m_enabled_state = false;
              CallMessage(c, "OnDisable");
            }
        foreach (GameObject g in tree)
          foreach (Component c in g.m_components.ToArray())
            if (!c.m_destroyed && c.m_awoken)
              CallMessage(c, "OnDestroy");
      }
      foreach (GameObject g in tree)
      {
        g.m_destroyed = true;
        foreach (Component c in g.m_components) c.m_destroyed = true;
      }
      Transform p = go.m_transform.m_parent;
      if (p != null) p.m_children.Remove(go.m_transform);
      s_objects_dirty = true;
    }

    private static void DestroyComponent(Component c)
    {
      if (IsLive(c.m_go))
      {
        if (c.m_enabled_state)
        {
          c.m_enabled_state = false;
          CallMessage(c, "OnDisable");
        }
        if (c.m_awoken && !c.m_destroyed) CallMessage(c, "OnDestroy");
      }
      c.m_destroyed = true;
      if (c.m_go != null) c.m_go.m_components.Remove(c);
    }

    // ---------------------------------------------------------------- scenes
    private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
    private static readonly List<string> s_scene_names = new List<string>();
    private static string s_pending_level;
    private static AsyncOperation s_pending_op;
    internal static string s_loaded_level_name = string.Empty;
    internal static int s_loaded_level = -1;

    internal static void RegisterScene(string name, Action build)
    {
      if (!s_scenes.ContainsKey(name)) s_scene_names.Add(name);
      s_scenes[name] = build;
    }

    internal static AsyncOperation RequestLevel(string name)
    {
      AsyncOperation op = new AsyncOperation();
      if (name == null || !s_scenes.ContainsKey(name))
      {
        Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        op.m_done = true;
        op.m_progress = 1f;
        return op;
      }
      s_pending_level = name;
      s_pending_op = op;
      return op;
    }

    internal static void LoadPendingLevel()
    {
      if (s_pending_level == null) return;
      string name = s_pending_level;
      AsyncOperation op = s_pending_op;
      s_pending_level = null;
      s_pending_op = null;

      // everything that is not kept goes, at once
      foreach (GameObject go in LiveObjects())
      {
        if (go.m_destroyed || go.m_transform.m_parent != null || go.m_dont_destroy) continue;
        DestroyNow(go);
      }
      s_timed_destroy.RemoveAll(kv => Object.IsNull(kv.Key));
      s_destroy_queue.RemoveAll(o => Object.IsNull(o));

      int index = -1;
      string registered = name;
      for (int i = 0; i < s_scene_names.Count; i++)
        if (string.Equals(s_scene_names[i], name, StringComparison.OrdinalIgnoreCase)) { index = i; registered = s_scene_names[i]; }
      s_loaded_level_name = registered;
      s_loaded_level = index;

      Action build = s_scenes[name];
      s_defer++;
      try
      {
        build();
      }
      catch (Exception e)
      {
        ReportException(e, null, "scene builder " + registered);
      }
      finally
      {
        s_defer--;
      }
      RefreshAll();
      SendToAll("OnLevelWasLoaded", index, true);
      if (op != null)
      {
        op.m_done = true;
        op.m_progress = 1f;
      }
    }

    internal static bool IsBuildingScene { get { return s_defer > 0; } }

    // ---------------------------------------------------------------- reset
    internal static void Reset()
    {
      foreach (GameObject go in LiveObjects())
      {
        if (go.m_destroyed || go.m_transform.m_parent != null) continue;
        try { DestroyNow(go); }
        catch (Exception e) { ReportException(e, null, "Reset"); }
      }
      s_objects.Clear();
      s_objects_dirty = false;
      s_pending_start.Clear();
      s_destroy_queue.Clear();
      s_timed_destroy.Clear();
      s_coroutines.Clear();
      s_scenes.Clear();
      s_scene_names.Clear();
      s_pending_level = null;
      s_pending_op = null;
      s_loaded_level_name = string.Empty;
      s_loaded_level = -1;
      s_defer = 0;
      s_frame = 0;
      s_exceptions = 0;
    }

    // ---------------------------------------------------------------- Instantiate
    internal static Object Instantiate(Object original)
    {
      bool asset = Host.LoadingAssets;
      Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      GameObject src_go = original as GameObject;
      if (src_go == null && original is Component) src_go = ((Component)original).m_go;

      if (src_go == null)
      {
        // a plain asset (TextAsset, AudioClip...): a copy of its serialized state
        Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
        map[original] = copy;
        CopyFields(original, copy, map, 0);
        copy.m_name = original.name + "(Clone)";
        return copy;
      }

      GameObject root = CopyObject(src_go, null, map, asset);
      root.m_name = src_go.name + "(Clone)";
      List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
      foreach (KeyValuePair<object, object> kv in pairs)
      {
        Component sc = kv.Key as Component;
        if (sc == null || sc is Transform) continue;
        CopyFields(sc, kv.Value, map, 0);
      }
      if (!asset)
      {
        List<GameObject> tree = new List<GameObject>();
        Collect(root, tree);
        foreach (GameObject g in tree) Register(g);
        Refresh(root);
      }
      object result;
      map.TryGetValue(original, out result);
      return (Object)result;
    }

    private static GameObject CopyObject(GameObject src, GameObject parent, Dictionary<object, object> map, bool asset)
    {
      GameObject g = new GameObject(src.name, asset);
      g.tag = src.tag;
      g.layer = src.layer;
      g.m_active_self = src.m_active_self;
      map[src] = g;
      map[src.m_transform] = g.m_transform;
      Transform st = src.m_transform, dt = g.m_transform;
      // When the copied root was a child, its local position, rotation and scale become the
      // clone's root values here. Unity gives the clone of a child the original's world position
      // and rotation.
      dt.m_local_position = st.m_local_position;
      dt.m_local_rotation = st.m_local_rotation;
      dt.m_local_scale = st.m_local_scale;
      if (parent != null)
      {
        dt.m_parent = parent.m_transform;
        parent.m_transform.m_children.Add(dt);
      }
      foreach (Component c in src.m_components.ToArray())
      {
        if (c.m_destroyed || c is Transform) continue;
        map[c] = CreateComponent(g, c.GetType());
      }
      foreach (Transform ch in st.m_children.ToArray())
        if (!ch.m_destroyed) CopyObject(ch.m_go, g, map, asset);
      return g;
    }

    private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

    // Unity's rule: public instance fields and [SerializeField] ones, base classes too; not [NonSerialized],
    // static, const or readonly; delegates are not serialized.
    private static FieldInfo[] SerializedFields(Type t)
    {
      FieldInfo[] r;
      if (s_fields.TryGetValue(t, out r)) return r;
      List<FieldInfo> list = new List<FieldInfo>();
      for (Type tt = t; tt != null && tt != typeof(object); tt = tt.BaseType)
      {
        foreach (FieldInfo f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
          if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
          if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
          list.Add(f);
        }
      }
      r = list.ToArray();
      s_fields[t] = r;
      return r;
    }

    private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
    {
      foreach (FieldInfo f in SerializedFields(src.GetType()))
      {
        object v;
        if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
      }
    }

    private static bool IsList(Type t)
    {
      return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    }

    private static bool IsSerializableElement(Type t)
    {
      if (typeof(Object).IsAssignableFrom(t)) return true;
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
      if (t.IsArray || IsList(t)) return false;
      if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
      if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
      if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
      return t.IsSerializable;
    }

    private static bool CopyValue(object v, Type t, Dictionary<object, object> map, int depth, out object result)
    {
      result = null;
      if (typeof(Object).IsAssignableFrom(t))
      {
        object m;
        result = (v != null && map.TryGetValue(v, out m)) ? m : v;
        return true;
      }
      if (t == typeof(string)) { result = v ?? string.Empty; return true; }
      if (t.IsPrimitive || t.IsEnum || t == typeof(decimal)) { result = v; return true; }
      if (t.IsArray)
      {
        if (t.GetArrayRank() != 1) return false;
        Type et = t.GetElementType();
        if (!IsSerializableElement(et)) return false;
        Array a = v as Array;
        int n = a == null ? 0 : a.Length;
        Array na = Array.CreateInstance(et, n);
        for (int i = 0; i < n; i++)
        {
          object ev;
          if (CopyValue(a.GetValue(i), et, map, depth + 1, out ev)) na.SetValue(ev, i);
        }
        result = na;
        return true;
      }
      if (IsList(t))
      {
        Type et = t.GetGenericArguments()[0];
        if (!IsSerializableElement(et)) return false;
        IList l = v as IList;
        IList nl = (IList)Activator.CreateInstance(t);
        if (l != null)
        {
          foreach (object e in l)
          {
            object ev;
            nl.Add(CopyValue(e, et, map, depth + 1, out ev) ? ev : null);
          }
        }
        result = nl;
        return true;
      }
      if (!IsSerializableElement(t)) return false;
      if (t.IsValueType)
      {
        if (t.Assembly == typeof(Object).Assembly) { result = v; return true; }
        object nv = Activator.CreateInstance(t);
        if (v != null) CopyFields(v, nv, map, depth + 1);
        result = nv;
        return true;
      }
      // a plain [Serializable] class: deep copy
      if (v == null || depth > 10) { result = null; return true; }
      Type rt = v.GetType();
      object copy;
      ConstructorInfo ctor = rt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (ctor != null) copy = ctor.Invoke(null);
      else copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(rt);
      CopyFields(v, copy, map, depth + 1);
      result = copy;
      return true;
    }
  }
}
