// The player: what a person sees of the scene (the `screen` and `tree` commands) and how `tap NAME`
// finds its object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
  public static class View
  {
    /// <summary>Active objects in hierarchy order: roots in creation order, each depth first.</summary>
    public static List<GameObject> ActiveObjects()
    {
      List<GameObject> list = new List<GameObject>();
      HashSet<GameObject> seen = new HashSet<GameObject>();
      foreach (GameObject root in Host.SceneObjects)
      {
        if (root == null || root.transform.parent != null || !root.activeInHierarchy)
          continue;
        foreach (Transform t in root.GetComponentsInChildren<Transform>())
        {
          GameObject go = t.gameObject;
          if (go.activeInHierarchy && seen.Add(go))
            list.Add(go);
        }
      }
      return list;
    }

    /// <summary>Depth below its root.</summary>
    static int Depth(GameObject go)
    {
      int d = 0;
      for (Transform t = go.transform.parent; t != null; t = t.parent)
        d++;
      return d;
    }

    /// <summary>Names made unique: NAME, or NAME#k (k from 1, in hierarchy order) when several share it.</summary>
    static Dictionary<GameObject, string> Handles(List<GameObject> objs)
    {
      Dictionary<string, int> count = new Dictionary<string, int>();
      foreach (GameObject go in objs)
      {
        int c;
        count.TryGetValue(go.name, out c);
        count[go.name] = c + 1;
      }
      Dictionary<string, int> idx = new Dictionary<string, int>();
      Dictionary<GameObject, string> r = new Dictionary<GameObject, string>();
      foreach (GameObject go in objs)
      {
        if (count[go.name] == 1)
        {
          r[go] = go.name;
          continue;
        }
        int i;
        idx.TryGetValue(go.name, out i);
        idx[go.name] = ++i;
        r[go] = go.name + "#" + i;
      }
      return r;
    }

    /// <summary>The text that a widget object shows, or null.</summary>
    public static string TextOf(GameObject go)
    {
      foreach (UILabel l in go.GetComponents<UILabel>())
      {
        if (l != null && l.enabled && !string.IsNullOrEmpty(l.text))
          return l.text;
      }
      return null;
    }

    static readonly Dictionary<Type, bool> s_tappable = new Dictionary<Type, bool>();

    static bool TypeTakesTaps(Type t)
    {
      bool r;
      if (s_tappable.TryGetValue(t, out r))
        return r;
      r = false;
      for (Type c = t; c != null && c != typeof(object) && !r; c = c.BaseType)
      {
        foreach (string m in new[] { "OnClick", "OnPress" })
        {
          if (c.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
            r = true;
        }
      }
      s_tappable[t] = r;
      return r;
    }

    /// <summary>An object that a tap does something to: a component of it takes OnClick/OnPress.</summary>
    public static bool IsTappable(GameObject go)
    {
      foreach (Component c in go.GetComponents<Component>())
      {
        if (c == null)
          continue;
        Behaviour b = c as Behaviour;
        if (b != null && !b.enabled)
          continue;
        if (c is MonoBehaviour && TypeTakesTaps(c.GetType()))
          return true;
      }
      return false;
    }

    /// <summary>What the button says: the first text in its own subtree, else the only text in its
    /// parent's subtree (a marker's name beside its button).</summary>
    static string Caption(GameObject go)
    {
      List<string> own = Texts(go);
      if (own.Count > 0)
        return own[0];
      if (go.transform.parent == null)
        return null;
      List<string> near = Texts(go.transform.parent.gameObject);
      return near.Count == 1 ? near[0] : null;
    }

    static List<string> Texts(GameObject g)
    {
      List<string> r = new List<string>();
      foreach (Transform t in g.GetComponentsInChildren<Transform>())
      {
        if (!t.gameObject.activeInHierarchy)
          continue;
        string s = TextOf(t.gameObject);
        if (s != null)
          r.Add(s);
      }
      return r;
    }

    static string OneLine(string s)
    {
      return s.Replace("\r", "").Replace("\n", "\\n");
    }

    /// <summary>`screen`: the texts on show (name: text), then what can be tapped.</summary>
    public static void Print(TextWriter w)
    {
      List<GameObject> objs = ActiveObjects();
      Dictionary<GameObject, string> h = Handles(objs);
      w.WriteLine("== screen (" + Application.loadedLevelName + ") ==");
      foreach (GameObject go in objs)
      {
        string s = TextOf(go);
        if (s != null)
          w.WriteLine(h[go] + ": " + OneLine(s));
      }
      List<string> taps = new List<string>();
      foreach (GameObject go in objs)
      {
        if (!IsTappable(go))
          continue;
        string cap = Caption(go);
        taps.Add(cap != null ? h[go] + " (" + OneLine(cap) + ")" : h[go]);
      }
      w.WriteLine("-- tap: " + (taps.Count == 0 ? "(nothing)" : string.Join(", ", taps)));
    }

    /// <summary>`tree`: every active object, indented, with its components and text.</summary>
    public static void PrintTree(TextWriter w)
    {
      foreach (GameObject go in ActiveObjects())
      {
        List<string> cs = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
          if (c != null && !(c is Transform))
            cs.Add(c.GetType().Name);
        string s = TextOf(go);
        w.WriteLine(new string(' ', 2 * Depth(go)) + go.name + (cs.Count > 0 ? " [" + string.Join(", ", cs) + "]" : "") + (s != null ? " \"" + OneLine(s) + "\"" : ""));
      }
    }

    /// <summary>`fields NAME`: the serialized fields of the object's components (for debugging data).</summary>
    public static void PrintFields(TextWriter w, GameObject go)
    {
      foreach (Component c in go.GetComponents<Component>())
      {
        if (c == null || c is Transform)
          continue;
        w.WriteLine(c.GetType().Name + ":");
        foreach (FieldInfo f in UnityFields.Get(c.GetType()))
        {
          object v = f.GetValue(c);
          string s;
          if (v == null)
            s = "null";
          else if (v is UnityEngine.Object)
            s = ((UnityEngine.Object)v) == null ? "null (destroyed)" : ((UnityEngine.Object)v).name;
          else if (v is Array)
            s = v.GetType().GetElementType().Name + "[" + ((Array)v).Length + "]";
          else if (v is System.Collections.IList)
            s = "List(" + ((System.Collections.IList)v).Count + ")";
          else
            s = v.ToString();
          w.WriteLine("  " + f.Name + " = " + OneLine(s));
        }
      }
    }

    /// <summary>
    /// The object that `tap NAME` means: the active object of that name (NAME#k for the k-th of
    /// several, else the first in hierarchy order), or whose path ends with NAME (A/B), or else the
    /// tappable object nearest to a label showing that text.
    /// </summary>
    public static GameObject Find(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;
      List<GameObject> objs = ActiveObjects();
      Dictionary<GameObject, string> h = Handles(objs);
      foreach (GameObject go in objs)
        if (h[go] == name)
          return go;
      foreach (GameObject go in objs)
        if (go.name == name)
          return go;
      if (name.Contains("/"))
      {
        foreach (GameObject go in objs)
          if (PathOf(go).EndsWith("/" + name, StringComparison.Ordinal) || PathOf(go) == name)
            return go;
      }
      foreach (GameObject go in objs)
      {
        string s = TextOf(go);
        if (s == null || s.Trim() != name)
          continue;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
          if (IsTappable(t.gameObject))
            return t.gameObject;
          foreach (Transform k in t.GetComponentsInChildren<Transform>())
            if (k.gameObject.activeInHierarchy && IsTappable(k.gameObject))
              return k.gameObject;
        }
        return go;
      }
      return null;
    }

    static string PathOf(GameObject go)
    {
      string p = go.name;
      for (Transform t = go.transform.parent; t != null; t = t.parent)
        p = t.gameObject.name + "/" + p;
      return p;
    }
  }
}
