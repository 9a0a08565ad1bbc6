// The player: blank placeholders for the widgets, art and sounds that a component's serialized
// fields name but the Resources/ JSON leaves out, and Unity's non-null defaults for the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
  public static class Placeholders
  {
    /// <summary>
    /// After a component's fields are set (by the JSON loader or by hand in a builder): every
    /// serialized field still null gets what a Unity scene would hold. Strings become "", arrays and
    /// lists empty, [Serializable] objects new, AnimationCurves flat, AudioClips blank. A widget, engine
    /// component or GameObject field gets a child object named after the field (array elements
    /// NAME_0, NAME_1...) carrying that component, or the child of that name if there is one -- for the
    /// game's own fields only. Fields named Prefab* and fields of the game's own component types are
    /// left for the data to set.
    /// </summary>
    public static void Fill(Component comp)
    {
      if (comp == null)
        return;
      Type type = comp.GetType();
      bool game = comp is MonoBehaviour;
      foreach (FieldInfo f in UnityFields.Get(type))
      {
        if (s_keep_null.Contains(new KeyValuePair<Component, string>(comp, f.Name)))
          continue;
        // references get placeholders only for the game's own fields; NGUI's and the engine's stay
        // as their defaults (null means "this object" or "none" to them)
        bool refs = game && !IsNguiType(f.DeclaringType) && !UnityFields.IsEngineType(f.DeclaringType);
        object v = f.GetValue(comp);
        object nv = FillValue(refs ? comp.gameObject : null, f.Name, f.FieldType, v, 0);
        if (!ReferenceEquals(nv, v))
          f.SetValue(comp, nv);
      }
    }

    static readonly HashSet<KeyValuePair<Component, string>> s_keep_null = new HashSet<KeyValuePair<Component, string>>();

    /// <summary>The data set this field to null on purpose (Unity's "None"): Fill leaves it null.</summary>
    public static void KeepNull(Component comp, string field)
    {
      s_keep_null.Add(new KeyValuePair<Component, string>(comp, field));
    }

    /// <summary>Fill for every component on the object and its children (builders' hand-made objects).</summary>
    public static void FillTree(GameObject go)
    {
      foreach (Component c in go.GetComponentsInChildren<Component>())
        Fill(c);
    }

    static object FillValue(GameObject owner, string name, Type t, object v, int depth)
    {
      if (t == typeof(string))
        return v ?? string.Empty;

      if (UnityFields.IsObjectRef(t))
      {
        if (!IsNull(v))
          return v;
        return owner == null ? null : MakeRef(owner, name, t);
      }

      if (t == typeof(AnimationCurve))
        return v ?? new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f) });

      if (t.IsArray)
      {
        Type et = t.GetElementType();
        Array arr = (Array)v;
        if (arr == null || (arr.Length == 0 && UnityFields.IsObjectRef(et) && owner != null))
        {
          int n = 0;
          if (UnityFields.IsObjectRef(et) && owner != null)
            while (FindChild(owner, name + "_" + n) != null) n++;
          if (arr == null || n > 0)
            arr = Array.CreateInstance(et, n);
        }
        for (int i = 0; i < arr.Length; i++)
        {
          object e = arr.GetValue(i);
          object ne = FillValue(UnityFields.IsObjectRef(et) ? owner : null, name + "_" + i, et, e, depth + 1);
          if (!ReferenceEquals(ne, e))
            arr.SetValue(ne, i);
        }
        return arr;
      }

      Type le = UnityFields.ListElement(t);
      if (le != null)
      {
        IList list = (IList)v ?? (IList)Activator.CreateInstance(t);
        for (int i = 0; i < list.Count; i++)
        {
          object e = list[i];
          object ne = FillValue(UnityFields.IsObjectRef(le) ? owner : null, name + "_" + i, le, e, depth + 1);
          if (!ReferenceEquals(ne, e))
            list[i] = ne;
        }
        return list;
      }

      if (UnityFields.IsSerializableClass(t) && depth < 6)
      {
        if (v == null)
        {
          if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            return null;
          v = Activator.CreateInstance(t, true);
        }
        foreach (FieldInfo f in UnityFields.Get(t))
        {
          // object references inside data classes are left as they are (no owner to hang them on)
          if (UnityFields.IsObjectRef(f.FieldType))
            continue;
          object fv = f.GetValue(v);
          object nfv = FillValue(null, f.Name, f.FieldType, fv, depth + 1);
          if (!ReferenceEquals(nfv, fv))
            f.SetValue(v, nfv);
        }
        return v;
      }
      return v;
    }

    static bool IsNull(object v)
    {
      if (v == null)
        return true;
      UnityEngine.Object o = v as UnityEngine.Object;
      return o != null ? o == null : false;
    }

    static UnityEngine.Object MakeRef(GameObject owner, string name, Type t)
    {
      if (name.StartsWith("Prefab", StringComparison.Ordinal))
        return null;

      if (t == typeof(AudioClip))
        return Assets.MakeBlank(t, name);

      GameObject child = FindChild(owner, name);
      if (t == typeof(GameObject))
        return child ?? NewChild(owner, name);

      if (!typeof(Component).IsAssignableFrom(t))
        return null;   // textures, shaders, fonts, text assets: none

      if (child != null)
      {
        foreach (Component c in child.GetComponents<Component>())
          if (t.IsInstanceOfType(c))
            return c;
        if (t == typeof(Transform))
          return child.transform;
      }
      if (!IsWidgetType(t))
        return null;
      Type concrete = Concrete(t);
      if (concrete == null)
        return null;
      if (child == null)
        child = NewChild(owner, name);
      if (concrete == typeof(Transform))
        return child.transform;
      return child.AddComponent(concrete);
    }

    static GameObject NewChild(GameObject owner, string name)
    {
      GameObject go = new GameObject(name);
      go.transform.parent = owner.transform;
      go.transform.localPosition = Vector3.zero;
      go.transform.localScale = Vector3.one;
      return go;
    }

    /// <summary>A direct child of that name (through the parent links of the objects below it).</summary>
    public static GameObject FindChild(GameObject owner, string name)
    {
      foreach (Transform t in owner.GetComponentsInChildren<Transform>())
      {
        if (t.parent == owner.transform && t.gameObject.name == name)
          return t.gameObject;
      }
      return null;
    }

    static Type Concrete(Type t)
    {
      if (!t.IsAbstract)
        return t;
      if (t.Name == "UITweener")
        return TypeFinder.Component("TweenScale");
      if (t.Name == "UIWidget")
        return TypeFinder.Component("UISprite");
      if (t == typeof(Collider))
        return typeof(BoxCollider);
      return null;
    }

    /// <summary>The NGUI 2.x types (stubs/NGUI), by name.</summary>
    static readonly HashSet<string> s_ngui = new HashSet<string> {
      "IgnoreTimeScale", "Localization", "TweenAlpha", "TweenColor", "TweenPosition", "TweenRotation", "TweenScale",
      "UIAtlas", "UIButton", "UIButtonColor", "UIButtonMessage", "UICamera", "UICheckbox", "UIDraggableCamera",
      "UIDraggablePanel", "UIFilledSprite", "UIFont", "UIInput", "UILabel", "UILocalize", "UIPanel", "UIPopupList",
      "UIRoot", "UISlicedSprite", "UISlider", "UISprite", "UISpriteAnimation", "UITexture", "UITweener", "UIWidget",
    };

    public static bool IsNguiType(Type t)
    {
      if (t == null || t.Namespace != null || UnityFields.IsEngineType(t))
        return false;
      return s_ngui.Contains(t.Name) || t.Name.StartsWith("Tween", StringComparison.Ordinal);
    }

    /// <summary>Types that a placeholder may carry: engine components and NGUI's widgets, tweens and
    /// controls (and the game's subclasses of them).</summary>
    public static bool IsWidgetType(Type t)
    {
      if (UnityFields.IsEngineType(t))
        return true;
      for (Type c = t; c != null && !UnityFields.IsEngineType(c); c = c.BaseType)
      {
        if (IsNguiType(c))
          return true;
      }
      return false;
    }
  }

  /// <summary>Blank engine assets (the engine gives them no public constructor of note).</summary>
  public static class Assets
  {
    public static UnityEngine.Object MakeBlank(Type t, string name)
    {
      if (t.IsAbstract || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
        return null;
      try
      {
        UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(t, true);
        o.name = name;
        return o;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>A TextAsset holding the text: the engine keeps it in a non-public field, set here by
    /// reflection (its API gives TextAsset no public member).</summary>
    public static TextAsset MakeTextAsset(string name, string text)
    {
      TextAsset ta = (TextAsset)MakeBlank(typeof(TextAsset), name);
      if (ta == null)
        return null;
      for (Type c = typeof(TextAsset); c != null && c != typeof(object); c = c.BaseType)
      {
        foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (f.FieldType == typeof(string) && f.Name.IndexOf("text", StringComparison.OrdinalIgnoreCase) >= 0)
          {
            f.SetValue(ta, text);
            return ta;
          }
        }
      }
      PropertyInfo p = typeof(TextAsset).GetProperty("text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (p != null && p.CanWrite)
        p.SetValue(ta, text);
      return ta;
    }
  }
}
