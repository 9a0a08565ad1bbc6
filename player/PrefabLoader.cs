// The player: Resources.Load for the stand-in engine. Resources/<path>.json is a prefab (a
// GameObject tree built as an asset) or, under Resources/Scenes/, a scene's root objects;
// Resources/<path>.txt is a TextAsset. The format is described in player/README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Player
{
  /// <summary>
  /// Finds files under the Resources root and caches each loaded asset by its normalized path;
  /// prefabs are built through a LoadContext, while scenes are built anew on each BuildScene call
  /// and never cached.
  /// </summary>
  public static class PrefabLoader
  {
    static string s_root;
    /// <summary>
    /// Compared without case, so "ui/Box" and "UI/Box" share one entry; a path is added only once
    /// its file has been found.
    /// </summary>
    static readonly Dictionary<string, UnityEngine.Object> s_loaded = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Paths already reported, so ReportMissing prints each at most once.
    /// </summary>
    static readonly HashSet<string> s_missing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


    /// <summary>The Resources folder: GAME_RESOURCES_DIR, or the first "Resources" folder found from
    /// the current directory or the program's folder upwards.</summary>
    public static string Root
    {
      get
      {
        if (s_root == null)
          s_root = FindRoot();
        return s_root;
      }
      set { s_root = value; }
    }

    static string FindRoot()
    {
      string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
      if (!string.IsNullOrEmpty(env) && Directory.Exists(env))
        return Path.GetFullPath(env);
      // Walks up from the current directory, then from the program's folder, taking the first
      // Resources folder that holds a DB subfolder; from a/b it tries a/b/Resources, then
      // a/Resources. An env value naming no existing directory falls through to this search.
      foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
      {
        for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
        {
          string cand = Path.Combine(d.FullName, "Resources");
          if (Directory.Exists(Path.Combine(cand, "DB")))
            return cand;
        }
      }
      // With no match anywhere, the current directory's Resources is used even if absent, so every
      // load then simply misses.
      return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
    }

    /// <summary>PLAYER_VERBOSE=1: report the prefabs that the data names but Resources/ lacks.</summary>
    public static bool Verbose = Environment.GetEnvironmentVariable("PLAYER_VERBOSE") == "1";

    /// <summary>A prefab or asset that the data names but Resources/ lacks (said once a path, on stderr, when Verbose).</summary>
    public static void ReportMissing(string path, string by)
    {
      // Add is true only on a path's first report, and the path is recorded even when Verbose is
      // off, so it is never printed later.
      if (s_missing.Add(path) && Verbose)
        Console.Error.WriteLine("[player] " + by + " names Resources/" + path + ", which is not there (the field stays null)");
    }

    /// <summary>Forget what was loaded (tests).</summary>
    public static void Clear()
    {
      s_loaded.Clear();
      s_missing.Clear();
    }

    /// <summary>The loader given to Host.ResourceLoader: a prefab asset, a TextAsset, or null.</summary>
    public static UnityEngine.Object Load(string path)
    {
      if (string.IsNullOrEmpty(path))
        return null;
      // Normalized before the cache lookup, so "\Prefabs\Box/" and "Prefabs/Box" give the same key
      // and the same file.
      path = path.Replace('\\', '/').Trim('/');
      UnityEngine.Object obj;
      if (s_loaded.TryGetValue(path, out obj))
        return obj;

      string json = Path.Combine(Root, path + ".json");
      string txt = Path.Combine(Root, path + ".txt");
      // A .json file wins over a .txt of the same path. Misses are not cached, so a file added
      // later is found on the next call.
      if (File.Exists(json))
        return LoadPrefab(path, json);
      if (File.Exists(txt))
      {
        // The TextAsset is named after the last path segment: "Box" for "Prefabs/Box".
        obj = Assets.MakeTextAsset(Path.GetFileName(path), File.ReadAllText(txt));
        s_loaded[path] = obj;
        return obj;
      }
      // the game probes for optional assets (textures, batches): a miss is no error, as in Unity
      return null;
    }

    static GameObject LoadPrefab(string path, string file)
    {
      JObject j = ParseFile(file);
      // LoadingAssets is raised for the build and put back in the finally, even when building or
      // filling throws, so a nested load restores its caller's value rather than clearing it.
      bool prev = Host.LoadingAssets;
      Host.LoadingAssets = true;
      try
      {
        LoadContext ctx = new LoadContext(path, true);
        // The prefab root is registered at path "", so {"$ref": "."} names it and its children are
        // "A", "A/B" and so on.
        GameObject root = ctx.BuildObject(j, null, "");
        s_loaded[path] = root;   // before the fields: a prefab may name itself or a prefab that names it
        ctx.Finish();
        return root;
      }
      finally
      {
        Host.LoadingAssets = prev;
      }
    }

    /// <summary>Builds the root objects of Resources/Scenes/NAME.json in the scene (call from a scene
    /// builder: Awake waits until the builder returns, so every field is set first).</summary>
    public static List<GameObject> BuildScene(string name)
    {
      string file = Path.Combine(Root, "Scenes", name + ".json");
      List<GameObject> roots = new List<GameObject>();
      if (!File.Exists(file))
      {
        Console.Error.WriteLine("[player] scene " + name + ": no Resources/Scenes/" + name + ".json");
        return roots;
      }
      JObject j = ParseFile(file);
      bool prev = Host.LoadingAssets;
      // Scene objects are built with LoadingAssets false, unlike prefabs, and the caller's value
      // comes back afterwards.
      Host.LoadingAssets = false;
      try
      {
        LoadContext ctx = new LoadContext("Scenes/" + name, false);
        // A file without "roots" builds nothing but still runs Finish; each root is registered
        // under its own name, so scene $ref paths start with a root's name, and all roots exist
        // before any field is set.
        JArray arr = (JArray)j["roots"];
        if (arr != null)
        {
          foreach (JToken r in arr)
          {
            JObject ro = (JObject)r;
            roots.Add(ctx.BuildObject(ro, null, (string)ro["name"] ?? "GameObject"));
          }
        }
        ctx.Finish();
      }
      finally
      {
        Host.LoadingAssets = prev;
      }
      return roots;
    }

    static JObject ParseFile(string file)
    {
      using (StreamReader sr = new StreamReader(file))
      using (JsonTextReader jr = new JsonTextReader(sr))
      {
        // Date-like strings stay plain strings and comments are skipped; a file whose top level is
        // not an object throws.
        jr.DateParseHandling = DateParseHandling.None;
        return JObject.Load(jr, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
      }
    }
  }

  /// <summary>One prefab or scene being built: its objects by path, its components and their JSON.</summary>
  public class LoadContext
  {
    public readonly string Source;
    public readonly bool IsAsset;
    /// <summary>
    /// The first object built at a path keeps it, so of two siblings sharing a name a $ref reaches
    /// the earlier one.
    /// </summary>
    readonly Dictionary<string, GameObject> m_paths = new Dictionary<string, GameObject>();
    /// <summary>
    /// Each component with its JSON, in build order; fields wait for Finish so a $ref may name an
    /// object built later in the file.
    /// </summary>
    readonly List<KeyValuePair<Component, JObject>> m_comps = new List<KeyValuePair<Component, JObject>>();
    readonly List<GameObject> m_inactive = new List<GameObject>();
    readonly JsonSerializer m_ser;

    public LoadContext(string source, bool is_asset)
    {
      Source = source;
      IsAsset = is_asset;
      JsonSerializerSettings st = new JsonSerializerSettings();
      st.ContractResolver = UnityContractResolver.Instance;
      // Replace makes a value from JSON take the place of a field's current object instead of
      // being merged into it; unknown keys in nested objects are ignored.
      st.ObjectCreationHandling = ObjectCreationHandling.Replace;
      st.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
      st.MissingMemberHandling = MissingMemberHandling.Ignore;
      st.DateParseHandling = DateParseHandling.None;
      st.Converters.Add(new StringEnumConverter());
      st.Converters.Add(new EngineValueConverter());
      st.Converters.Add(new ObjectRefConverter(this));
      m_ser = JsonSerializer.Create(st);
    }

    public void Warn(string msg)
    {
      Console.Error.WriteLine("[player] " + Source + ": " + msg);
    }

    /// <summary>
    /// Creates the object and its components at once but only records their JSON; children are
    /// built depth-first and an "active": false is deferred to Finish.
    /// </summary>
    public GameObject BuildObject(JObject j, GameObject parent, string path)
    {
      string name = (string)j["name"] ?? "GameObject";
      GameObject go = new GameObject(name);
      if (parent != null)
        go.transform.parent = parent.transform;
      if (!m_paths.ContainsKey(path))
        m_paths[path] = go;

      JToken t;
      // Read through the serializer, so EngineValueConverter applies: "scale": 2 gives (2, 2, 2),
      // and "rot" is Euler degrees.
      if (j.TryGetValue("pos", out t))
        go.transform.localPosition = t.ToObject<Vector3>(m_ser);
      if (j.TryGetValue("scale", out t))
        go.transform.localScale = t.ToObject<Vector3>(m_ser);
      if (j.TryGetValue("rot", out t))
        go.transform.localEulerAngles = t.ToObject<Vector3>(m_ser);
      if (j.TryGetValue("tag", out t))
        go.tag = (string)t;
      if (j.TryGetValue("layer", out t))
        go.layer = (int)t;

      JArray comps = j["components"] as JArray;
      if (comps != null)
      {
        foreach (JToken ct in comps)
        {
          JObject co = ct.Type == JTokenType.String ? new JObject(new JProperty("type", (string)ct)) : (JObject)ct;
          string tn = (string)co["type"];
          Type type = TypeFinder.Component(tn);
          if (type == null)
          {
            Warn("object " + name + ": unknown component type " + tn);
            continue;
          }
          Component c;
          // Every object already has a Transform, so that entry names the existing one and its
          // JSON sets its fields.
          if (type == typeof(Transform))
            c = go.transform;
          else
            c = go.AddComponent(type);
          if (c == null)
          {
            Warn("object " + name + ": AddComponent(" + tn + ") gave null");
            continue;
          }
          m_comps.Add(new KeyValuePair<Component, JObject>(c, co));
        }
      }

      JArray kids = j["children"] as JArray;
      if (kids != null)
      {
        foreach (JToken kt in kids)
        {
          JObject ko = (JObject)kt;
          string kn = (string)ko["name"] ?? "GameObject";
          BuildObject(ko, go, path == "" ? kn : path + "/" + kn);
        }
      }

      if (j.TryGetValue("active", out t) && !(bool)t)
        m_inactive.Add(go);
      return go;
    }

    /// <summary>Sets every component's fields, fills the placeholders, then deactivates the objects
    /// marked inactive.</summary>
    public void Finish()
    {
      // All fields are set before any fill, so Fill sees every data value and every explicit null
      // marked by KeepNull; objects are deactivated last.
      foreach (KeyValuePair<Component, JObject> kv in m_comps)
        Populate(kv.Key, kv.Value);
      foreach (KeyValuePair<Component, JObject> kv in m_comps)
        Placeholders.Fill(kv.Key);
      foreach (GameObject go in m_inactive)
        go.SetActive(false);
    }

    void Populate(Component c, JObject jo)
    {
      Type type = c.GetType();
      foreach (JProperty p in jo.Properties())
      {
        if (p.Name == "type")
          continue;
        try
        {
          // Each key is tried as a serialized field, then as a public property with a public
          // setter; failures are caught per key, so one bad value warns and the remaining keys
          // still load.
          FieldInfo f = UnityFields.Find(type, p.Name);
          if (f != null)
          {
            f.SetValue(c, p.Value.ToObject(f.FieldType, m_ser));
            if (p.Value.Type == JTokenType.Null)
              Placeholders.KeepNull(c, f.Name);   // an explicit null is Unity's "None": no placeholder
            continue;
          }
          PropertyInfo pi = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
          if (pi != null && pi.CanWrite && pi.GetSetMethod() != null)
          {
            pi.SetValue(c, p.Value.ToObject(pi.PropertyType, m_ser));
            continue;
          }
          Warn(c.gameObject.name + "." + type.Name + ": no serialized field or public property " + p.Name);
        }
        catch (Exception e)
        {
          Warn(c.gameObject.name + "." + type.Name + "." + p.Name + ": " + e.GetBaseException().Message);
        }
      }
    }

    public GameObject FindPath(string path)
    {
      if (path == null)
        return null;
      path = path.Trim();
      // "." and "" both mean path "", the prefab root; a scene registers no such path, so there
      // they give null.
      if (path == ".")
        path = "";
      GameObject go;
      m_paths.TryGetValue(path, out go);
      return go;
    }

    /// <summary>A reference token ({"$ref"}, {"$prefab"}, {"$res"}, {"$blank"} or null) as the given type.</summary>
    public object ResolveRef(JToken tok, Type t)
    {
      // Keys are tried in the order $ref, $prefab, $res, $blank, so an object with several uses
      // the first; a non-object token or an unknown key warns and gives null.
      if (tok == null || tok.Type == JTokenType.Null)
        return null;
      JObject o = tok as JObject;
      if (o == null)
      {
        Warn("expected a reference object for " + t.Name + ", got " + tok.ToString(Formatting.None));
        return null;
      }
      if (o["$ref"] != null)
      {
        string path = (string)o["$ref"];
        GameObject go = FindPath(path);
        if (go == null)
        {
          Warn("$ref \"" + path + "\": no such object");
          return null;
        }
        return As(go, t, "$ref \"" + path + "\"");
      }
      if (o["$prefab"] != null)
      {
        string path = (string)o["$prefab"];
        UnityEngine.Object obj = Resources.Load(path);
        if (obj == null)
        {
          PrefabLoader.ReportMissing(path, Source);
          return null;
        }
        GameObject go = obj as GameObject;
        // A prefab becomes the requested component of its root through As; another asset is
        // returned only when it already has the requested type.
        if (go == null)
          return t.IsInstanceOfType(obj) ? obj : null;
        return As(go, t, "$prefab \"" + path + "\"");
      }
      if (o["$res"] != null)
      {
        string path = (string)o["$res"];
        UnityEngine.Object obj = Resources.Load(path);
        // A missing $res is reported and gives null; an asset of the wrong type is converted
        // through As only when it is a GameObject, so a TextAsset asked for as a Texture2D gives
        // null.
        if (obj == null)
          PrefabLoader.ReportMissing(path, Source);
        if (obj != null && !t.IsInstanceOfType(obj))
        {
          GameObject go = obj as GameObject;
          return go != null ? As(go, t, "$res \"" + path + "\"") : null;
        }
        return obj;
      }
      if (o["$blank"] != null)
        return Assets.MakeBlank(t, "blank");
      Warn("unknown reference " + tok.ToString(Formatting.None));
      return null;
    }

    object As(GameObject go, Type t, string what)
    {
      // GameObject or Object gives the object itself, Transform its transform, any other component
      // type the first matching component, so asking for Collider on an object with a BoxCollider
      // returns that.
      if (t == typeof(GameObject) || t == typeof(UnityEngine.Object))
        return go;
      if (t == typeof(Transform))
        return go.transform;
      if (typeof(Component).IsAssignableFrom(t))
      {
        foreach (Component c in go.GetComponents<Component>())
          if (t.IsInstanceOfType(c))
            return c;
        Warn(what + ": object " + go.name + " has no " + t.Name);
        return null;
      }
      Warn(what + ": a GameObject is not a " + t.Name);
      return null;
    }
  }

  /// <summary>Component types by name (short or full), from the game assembly and the engine.</summary>
  public static class TypeFinder
  {
    static Dictionary<string, Type> s_types;

    public static Type Component(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;
      // Built once, on first use, from the game's and the engine's assemblies; if some types fail
      // to load, those that did are still indexed.
      if (s_types == null)
      {
        s_types = new Dictionary<string, Type>();
        foreach (Assembly a in new[] { typeof(Common).Assembly, typeof(UnityEngine.Object).Assembly })
        {
          Type[] ts;
          try { ts = a.GetTypes(); }
          catch (ReflectionTypeLoadException e) { ts = e.Types; }
          foreach (Type t in ts)
          {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition)
              continue;
            // Full names overwrite, while a short name keeps the first type seen, game assembly
            // first, so with two Foo classes in different namespaces "Foo" finds the earlier and
            // each full name finds its own.
            if (t.FullName != null)
              s_types[t.FullName] = t;
            if (!s_types.ContainsKey(t.Name))
              s_types[t.Name] = t;
          }
        }
      }
      Type r;
      s_types.TryGetValue(name, out r);
      return r;
    }
  }
}
