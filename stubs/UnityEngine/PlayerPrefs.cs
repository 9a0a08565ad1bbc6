// Stands in for the Unity 4 engine: PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.json and written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
  /// <summary>
  /// Keeps int and string preferences in a dictionary loaded from PlayerPrefs.json under
  /// Application.persistentDataPath. The dictionary is read again whenever that path changes or
  /// Reset clears it, and the whole file is rewritten after every set or delete. Unity instead
  /// keeps preferences in a platform store and writes them only on Save or when the application
  /// quits.
  /// </summary>
  public static class PlayerPrefs
  {
    private static Dictionary<string, object> s_values;   // int or string
    private static string s_file;

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

    private static Dictionary<string, object> Values
    {
      get
      {
        string file = FilePath;
        if (s_values == null || s_file != file)
        {
          s_file = file;
          s_values = new Dictionary<string, object>();
          try
          {
            if (File.Exists(file))
            {
              using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
              {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                  if (p.Value.ValueKind == JsonValueKind.Number) s_values[p.Name] = p.Value.GetInt32();
                  else if (p.Value.ValueKind == JsonValueKind.String) s_values[p.Name] = p.Value.GetString();
                }
              }
            }
          }
          catch (Exception e)
          {
            Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
          }
        }
        return s_values;
      }
    }

    private static void Save()
    {
      try
      {
        using (MemoryStream ms = new MemoryStream())
        {
          using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
          {
            w.WriteStartObject();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
              if (kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
              else w.WriteString(kv.Key, (string)kv.Value);
            }
            w.WriteEndObject();
          }
          File.WriteAllBytes(s_file, ms.ToArray());
        }
      }
      catch (Exception e)
      {
        Debug.LogError("PlayerPrefs: cannot write " + s_file + ": " + e.Message);
      }
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }

    public static int GetInt(string key) { return GetInt(key, 0); }
    public static int GetInt(string key, int defaultValue)
    {
      object v;
      return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
    }

    public static string GetString(string key)
    {
      object v;
      return Values.TryGetValue(key, out v) && v is string ? (string)v : string.Empty;
    }

    public static void SetInt(string key, int value) { Values[key] = value; Save(); }
    public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; Save(); }

    public static void DeleteKey(string key)
    {
      if (Values.Remove(key)) Save();
    }

    public static void DeleteAll()
    {
      Values.Clear();
      Save();
    }

    internal static void Reset()
    {
      s_values = null;
      s_file = null;
    }
  }
}
