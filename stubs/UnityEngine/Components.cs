// Stands in for the Unity 4 engine: Camera, Animator, AudioSource and the plain assets (AudioClip, Texture, TextAsset, Shader), ParticleSystem, TrailRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Camera : Behaviour
  {
    [SerializeField] internal Rect m_rect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField] internal float m_orthographic_size = 5f;

    public Rect rect
    {
      get { return m_rect; }
      set { m_rect = value; }
    }

    public float orthographicSize
    {
      get { return m_orthographic_size; }
      set { m_orthographic_size = value; }
    }

    // The first enabled camera tagged MainCamera, else any enabled camera.
    public static Camera main
    {
      get
      {
        Camera any = null;
        foreach (GameObject go in Engine.LiveObjects())
        {
          if (go.m_destroyed || !go.activeInHierarchy) continue;
          foreach (Component c in go.m_components)
          {
            Camera cam = c as Camera;
            if (cam == null || cam.m_destroyed || !cam.m_enabled) continue;
            // Unlike Unity, where Camera.main is null when no enabled camera is tagged MainCamera,
            // this stub then returns the first enabled camera it found.
            if (go.tag == "MainCamera") return cam;
            if (any == null) any = cam;
          }
        }
        return any;
      }
    }

    private void PixelRect(out float px, out float py, out float pw, out float ph)
    {
      px = m_rect.x * Screen.width;
      py = m_rect.y * Screen.height;
      pw = Math.Max(1f, m_rect.width * Screen.width);
      ph = Math.Max(1f, m_rect.height * Screen.height);
    }

    // Orthographic mapping: the camera's pixel rect spans 2*orthographicSize world units vertically.
    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
      float px, py, pw, ph;
      PixelRect(out px, out py, out pw, out ph);
      float aspect = pw / ph;
      float nx = (p.x - px) / pw * 2f - 1f;
      float ny = (p.y - py) / ph * 2f - 1f;
      Vector3 local = new Vector3(nx * m_orthographic_size * aspect, ny * m_orthographic_size, p.z);
      Transform t = transform;
      return t.position + t.rotation * local;
    }

    public Vector3 WorldToScreenPoint(Vector3 p)
    {
      float px, py, pw, ph;
      PixelRect(out px, out py, out pw, out ph);
      float aspect = pw / ph;
      Transform t = transform;
      Vector3 local = Quaternion.Inverse(t.rotation) * (p - t.position);
      float nx = m_orthographic_size == 0f ? 0f : local.x / (m_orthographic_size * aspect);
      float ny = m_orthographic_size == 0f ? 0f : local.y / m_orthographic_size;
      return new Vector3(px + (nx + 1f) * 0.5f * pw, py + (ny + 1f) * 0.5f * ph, local.z);
    }
  }

  public struct AnimatorStateInfo
  {
    internal string m_name;
    public bool IsName(string name) { return m_name != null && m_name == name; }
  }

  public class Animator : Behaviour
  {
    internal readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
    internal readonly Dictionary<int, float> m_layer_weights = new Dictionary<int, float>();
    internal readonly Dictionary<int, string> m_states = new Dictionary<int, string>();

    public void SetBool(string name, bool value) { m_bools[name] = value; }
    internal bool GetBool(string name) { bool v; return m_bools.TryGetValue(name, out v) && v; }

    public void SetLayerWeight(int layerIndex, float weight) { m_layer_weights[layerIndex] = weight; }
    internal float GetLayerWeight(int layerIndex) { float w; return m_layer_weights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }

    // No state machine runs here: a layer is in no named state unless one is set.
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
      string s;
      m_states.TryGetValue(layerIndex, out s);
      return new AnimatorStateInfo { m_name = s };
    }
    internal void SetState(int layerIndex, string fullName) { m_states[layerIndex] = fullName; }
  }

  public class AudioClip : Object
  {
    // seconds; a one-shot source stops playing after this long
    [SerializeField] internal float m_length = 1f;
    internal float length { get { return m_length; } }
  }

  public class AudioSource : Behaviour
  {
    [SerializeField] internal AudioClip m_clip;
    [SerializeField] internal bool m_loop;
    [SerializeField] internal float m_volume = 1f;
    internal bool m_playing;
    internal float m_delay;
    internal float m_elapsed;

    private static readonly List<AudioSource> s_playing = new List<AudioSource>();

    public AudioClip clip
    {
      get { return m_clip; }
      set { m_clip = value; }
    }
    public bool loop
    {
      get { return m_loop; }
      set { m_loop = value; }
    }
    public float volume
    {
      get { return m_volume; }
      set { m_volume = Mathf.Clamp01(value); }
    }
    public bool isPlaying { get { return m_playing && m_delay <= 0f; } }

    public void Play() { PlayDelayed(0f); }

    public void PlayDelayed(float delay)
    {
      if (Object.IsNull(m_clip)) return;
      m_playing = true;
      m_delay = delay;
      m_elapsed = 0f;
      if (!s_playing.Contains(this)) s_playing.Add(this);
    }

    public void Stop()
    {
      m_playing = false;
      m_delay = 0f;
      s_playing.Remove(this);
    }

    // The engine's audio clock (real time): delays run out, one-shots end after their clip's length.
    internal static void ResetAll() { s_playing.Clear(); }

    internal static void TickAll(float dt)
    {
      // Playback here only advances delay and elapsed-time counters when the engine ticks them; no
      // sound is mixed or heard, unlike Unity's AudioSource.
      foreach (AudioSource s in s_playing.ToArray())
      {
        if (s.m_destroyed || !s.m_playing || Object.IsNull(s.m_clip)) { s.m_playing = false; s_playing.Remove(s); continue; }
        if (s.m_delay > 0f) { s.m_delay -= dt; continue; }
        s.m_elapsed += dt;
        if (!s.m_loop && s.m_elapsed >= s.m_clip.m_length) { s.m_playing = false; s_playing.Remove(s); }
      }
    }
  }

  public class ParticleSystem : Component
  {
  }

  public class TrailRenderer : Component
  {
    [SerializeField] internal float m_time = 5f;
    public float time
    {
      get { return m_time; }
      set { m_time = value; }
    }
  }

  public class Texture : Object
  {
    /// <summary>
    /// A texture reports 64 x 64 unless its serialized size was set, whereas Unity reports the
    /// loaded image's pixel size.
    /// </summary>
    [SerializeField] internal int m_width = 64;
    [SerializeField] internal int m_height = 64;
    internal int width { get { return m_width; } set { m_width = value; } }
    public int height { get { return m_height; } }
  }

  public class TextAsset : Object
  {
    [SerializeField] internal string text = string.Empty;
  }

  public class Shader : Object
  {
  }
}
