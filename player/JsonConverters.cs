// The player: Newtonsoft.Json converters for the engine's value types and for object references in
// the Resources/ JSON (see README.md, "Resources/ JSON").
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Player
{
  /// <summary>Fields only, by Unity's rule (UnityFields); private [SerializeField] ones too.</summary>
  public class UnityContractResolver : DefaultContractResolver
  {
    /// <summary>
    /// One shared instance, used as the contract resolver of every LoadContext's serializer.
    /// </summary>
    public static readonly UnityContractResolver Instance = new UnityContractResolver();

    /// <summary>
    /// Replaces Json.NET's own choice of members with the field list from UnityFields.Get, so
    /// objects read through this resolver are filled field by field and their properties are never
    /// set from the JSON.
    /// </summary>
    protected override List<MemberInfo> GetSerializableMembers(Type objectType)
    {
      List<MemberInfo> list = new List<MemberInfo>();
      foreach (FieldInfo f in UnityFields.Get(objectType))
        list.Add(f);
      return list;
    }

    /// <summary>
    /// Forces both flags so a non-public field from that list is read and written like a public
    /// one; without them Json.NET would pass over private [SerializeField] fields.
    /// </summary>
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
      JsonProperty p = base.CreateProperty(member, memberSerialization);
      p.Readable = true;
      p.Writable = true;
      return p;
    }
  }

  /// <summary>Reads [x, y, ...] or {"x": .., "y": ..} into the engine's vectors, colours, rects, rotations.</summary>
  public class EngineValueConverter : JsonConverter
  {
    /// <summary>
    /// With CanWrite false the serializer writes these types itself and never calls WriteJson.
    /// </summary>
    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type t)
    {
      return t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color)
        || t == typeof(Rect) || t == typeof(Quaternion) || t == typeof(AnimationCurve);
    }

    /// <summary>
    /// Starts from a copy of the defaults and overwrites it by position from an array, by name from
    /// an object, or in every slot from a single number; any other token keeps the defaults. For x,
    /// y, z with zero defaults, [3] gives (3, 0, 0), {"z": 1} gives (0, 0, 1), 2 gives (2, 2, 2),
    /// and array items past the third are ignored.
    /// </summary>
    static float[] Numbers(JToken tok, string[] names, float[] defaults)
    {
      float[] v = (float[])defaults.Clone();
      if (tok is JArray)
      {
        JArray a = (JArray)tok;
        for (int i = 0; i < a.Count && i < v.Length; i++)
          v[i] = a[i].Value<float>();
      }
      else if (tok is JObject)
      {
        JObject o = (JObject)tok;
        for (int i = 0; i < names.Length; i++)
        {
          JToken t;
          if (o.TryGetValue(names[i], out t))
            v[i] = t.Value<float>();
        }
      }
      else if (tok.Type == JTokenType.Float || tok.Type == JTokenType.Integer)
      {
        for (int i = 0; i < v.Length; i++)
          v[i] = tok.Value<float>();
      }
      return v;
    }

    public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
    {
      JToken tok = JToken.Load(reader);
      // JSON null yields the type's default: a Vector3 gets (0, 0, 0), while an AnimationCurve,
      // being a class, gets null.
      if (tok.Type == JTokenType.Null)
        return t.IsValueType ? Activator.CreateInstance(t) : null;

      if (t == typeof(Vector2))
      {
        float[] v = Numbers(tok, new[] { "x", "y" }, new float[2]);
        return new Vector2(v[0], v[1]);
      }
      if (t == typeof(Vector3))
      {
        float[] v = Numbers(tok, new[] { "x", "y", "z" }, new float[3]);
        return new Vector3(v[0], v[1], v[2]);
      }
      if (t == typeof(Vector4))
      {
        float[] v = Numbers(tok, new[] { "x", "y", "z", "w" }, new float[4]);
        // Filled through reflection on a boxed value, because FieldInfo.SetValue on a struct
        // writes into the box it is given, so the box itself must be set and returned; a component
        // with no field of that name stays 0.
        object boxed = new Vector4();
        string[] names = { "x", "y", "z", "w" };
        for (int i = 0; i < 4; i++)
        {
          FieldInfo f = typeof(Vector4).GetField(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if (f != null)
            f.SetValue(boxed, v[i]);
        }
        return boxed;
      }
      if (t == typeof(Color))
      {
        // Missing colour channels default to 1, so {"r": 0.5} reads as (0.5, 1, 1, 1), while a
        // lone 0 sets all four and gives transparent black.
        float[] v = Numbers(tok, new[] { "r", "g", "b", "a" }, new float[] { 1, 1, 1, 1 });
        return new Color(v[0], v[1], v[2], v[3]);
      }
      if (t == typeof(Rect))
      {
        float[] v = Numbers(tok, new[] { "x", "y", "width", "height" }, new float[4]);
        return new Rect(v[0], v[1], v[2], v[3]);
      }
      if (t == typeof(Quaternion))
      {
        // Euler angles in degrees
        float[] v = Numbers(tok, new[] { "x", "y", "z" }, new float[3]);
        return Quaternion.Euler(v[0], v[1], v[2]);
      }
      // AnimationCurve: [[time, value, inTangent, outTangent], ...] or {"keys": [...]}
      JArray keys = tok is JObject ? (JArray)((JObject)tok)["keys"] : tok as JArray;
      List<Keyframe> frames = new List<Keyframe>();
      if (keys != null)
      {
        foreach (JToken k in keys)
        {
          float[] v = Numbers(k, new[] { "time", "value", "inTangent", "outTangent" }, new float[4]);
          frames.Add(new Keyframe(v[0], v[1], v[2], v[3]));
        }
      }
      return new AnimationCurve(frames.ToArray());
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// References to engine objects: {"$ref": "path/in/this/prefab"}, {"$prefab": "Resources/path"},
  /// {"$res": "Resources/path"} (any asset: text, texture...), {"$blank": true} (a blank asset of the
  /// field's type, e.g. an AudioClip); arrays may be given as {"$count": N} (N empty slots that the
  /// placeholder pass fills).
  /// </summary>
  public class ObjectRefConverter : JsonConverter
  {
    /// <summary>
    /// The LoadContext whose paths, warnings and ResolveRef every reference goes through; each
    /// LoadContext builds its own converter.
    /// </summary>
    readonly LoadContext m_ctx;

    public ObjectRefConverter(LoadContext ctx)
    {
      m_ctx = ctx;
    }

    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type t)
    {
      if (UnityFields.IsObjectRef(t))
        return true;
      if (t.IsArray && UnityFields.IsObjectRef(t.GetElementType()))
        return true;
      return false;
    }

    public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
    {
      JToken tok = JToken.Load(reader);
      if (t.IsArray)
      {
        Type et = t.GetElementType();
        if (tok.Type == JTokenType.Null)
          return null;
        // {"$count": 3} gives three null slots of the element type, which Placeholders.Fill may
        // later replace with children named after the field.
        if (tok is JObject && ((JObject)tok)["$count"] != null)
          return Array.CreateInstance(et, ((JObject)tok)["$count"].Value<int>());
        JArray a = tok as JArray;
        if (a == null)
        {
          m_ctx.Warn("expected an array for " + t.Name + ": " + tok.ToString(Formatting.None));
          return null;
        }
        Array arr = Array.CreateInstance(et, a.Count);
        // Elements resolve one by one, so an entry that cannot be resolved becomes a null slot
        // while the others keep their values.
        for (int i = 0; i < a.Count; i++)
          arr.SetValue(m_ctx.ResolveRef(a[i], et), i);
        return arr;
      }
      return m_ctx.ResolveRef(tok, t);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }
  }
}
