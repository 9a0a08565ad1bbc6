// Stands in for the Unity 4 engine: Application, AsyncOperation, Resources, Time, Input, Random, Screen, SystemInfo, Debug, GUI.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
  public static class Application
  {
    public static bool isEditor { get { return false; } }

    public static string loadedLevelName { get { return Engine.s_loaded_level_name; } }
    internal static int loadedLevel { get { return Engine.s_loaded_level; } }

    // GAME_DATA_DIR if set, else "save" under the current directory (created).
    public static string persistentDataPath
    {
      get
      {
        string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
        Directory.CreateDirectory(dir);
        return dir;
      }
    }

    // Takes effect at the end of the frame.
    public static void LoadLevel(string name) { Engine.RequestLevel(name); }
    public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(name); }

    public static void Quit()
    {
      if (Host.QuitRequested) return;
      Host.QuitRequested = true;
      Engine.SendToAll("OnApplicationQuit", null, false);
    }

    // No picture here: nothing is written.
    public static void CaptureScreenshot(string filename) { }
  }

  public class AsyncOperation
  {
    internal bool m_done;
    internal float m_progress;

    internal AsyncOperation() { }
    internal AsyncOperation(bool done) { m_done = done; m_progress = done ? 1f : 0f; }

    public float progress { get { return m_progress; } }
    internal bool isDone { get { return m_done; } }
  }

  public static class Resources
  {
    private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

    public static Object Load(string path)
    {
      if (path == null) return null;
      Object o;
      if (s_cache.TryGetValue(path, out o) && (ReferenceEquals(o, null) || !o.m_destroyed)) return o;
      o = Host.ResourceLoader != null ? Host.ResourceLoader(path) : null;
      if (Object.IsNull(o)) o = null;
      s_cache[path] = o;
      return o;
    }

    public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

    internal static void Reset() { s_cache.Clear(); }
  }

  public static class Time
  {
    internal static float s_delta;
    internal static float s_unscaled_delta;
    internal static float s_time;
    internal static float s_real;
    internal static float s_time_scale = 1f;
    internal static float s_fixed_delta = 0.02f;

    public static float deltaTime { get { return s_delta; } }
    public static float timeScale
    {
      get { return s_time_scale; }
      set { s_time_scale = value < 0f ? 0f : value; }
    }
    public static float fixedDeltaTime
    {
      get { return s_fixed_delta; }
      set { s_fixed_delta = value; }
    }
    internal static float time { get { return s_time; } }
    internal static float realtimeSinceStartup { get { return s_real; } }
    public static float unscaledDeltaTime { get { return s_unscaled_delta; } }
    internal static int frameCount { get { return Engine.s_frame; } }

    internal static void Reset()
    {
      s_delta = 0f; s_unscaled_delta = 0f; s_time = 0f; s_real = 0f;
      s_time_scale = 1f; s_fixed_delta = 0.02f;
    }
  }

  public struct Touch
  {
    internal Vector2 m_position;
    public Vector2 position { get { return m_position; } }
  }

  public static class Input
  {
    private static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
    internal static readonly List<Touch> s_touches = new List<Touch>();
    internal static Vector3 s_mouse;
    internal static Vector3 s_accel;

    public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

    public static int touchCount { get { return s_touches.Count; } }
    public static Touch GetTouch(int index) { return s_touches[index]; }
    public static Vector3 mousePosition { get { return s_mouse; } }
    public static Vector3 acceleration { get { return s_accel; } }

    internal static void Press(KeyCode k) { s_pending.Add(k); }
    internal static void BeginFrame()
    {
      s_down.Clear();
      foreach (KeyCode k in s_pending) s_down.Add(k);
      s_pending.Clear();
    }
    internal static void EndFrame() { s_down.Clear(); }
    internal static void Reset()
    {
      s_pending.Clear(); s_down.Clear(); s_touches.Clear();
      s_mouse = Vector3.zero; s_accel = Vector3.zero;
    }
  }

  public static class Random
  {
    private static int s_seed = Environment.TickCount;
    private static System.Random s_rng = new System.Random(s_seed);

    public static int seed
    {
      get { return s_seed; }
      set { s_seed = value; s_rng = new System.Random(value); }
    }

    // max excluded
    public static int Range(int min, int max)
    {
      if (max <= min) return min;
      return s_rng.Next(min, max);
    }

    // max included
    public static float Range(float min, float max)
    {
      double t = s_rng.Next(0, 0x1000001) / (double)0x1000000;
      return (float)(min + (max - min) * t);
    }

    internal static float value { get { return Range(0f, 1f); } }
  }

  public static class Screen
  {
    public static int width { get { return 640; } }
    public static int height { get { return 960; } }
  }

  public static class SystemInfo
  {
    private static string s_id;

    public static string deviceUniqueIdentifier
    {
      get
      {
        if (s_id == null)
        {
          string seed = null;
          try
          {
            if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim();
          }
          catch (Exception) { }
          if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName;
          byte[] h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
          s_id = Convert.ToHexString(h).ToLowerInvariant();
        }
        return s_id;
      }
    }

    public static string operatingSystem
    {
      get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Console.Error.WriteLine(message == null ? "Null" : message.ToString());
    }

    public static void LogError(object message)
    {
      Console.Error.WriteLine("Error: " + (message == null ? "Null" : message.ToString()));
    }

    internal static void LogWarning(object message)
    {
      Console.Error.WriteLine("Warning: " + (message == null ? "Null" : message.ToString()));
    }
  }

  public static class GUI
  {
    // No picture here.
    public static void Label(Rect position, string text) { }
  }
}
