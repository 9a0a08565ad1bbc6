// Stands in for the Unity 4 engine: the host-facing side (the Unity player's part) that player/ and tests drive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public static class Host
  {
    // Scene builders; Application.LoadLevel looks names up case-insensitively.
    public static void RegisterScene(string name, Action build)
    {
      Engine.RegisterScene(name, build);
    }

    // Resources.Load(path) asks this (the engine caches the answer per path).
    public static Func<string, Object> ResourceLoader;

    // While true, new GameObjects are assets: not in the scene, never sent messages.
    public static bool LoadingAssets;

    public static bool QuitRequested;

    public static float RealTime { get { return Time.s_real; } }

    // One frame: starts, Update, coroutines, LateUpdate, triggers, end-of-frame coroutines and destroys, pending level load.
    public static void Frame(float dt)
    {
      if (dt < 0f) dt = 0f;
      Engine.s_frame++;
      Time.s_real += dt;
      Time.s_unscaled_delta = dt;
      Time.s_delta = dt * Time.s_time_scale;
      Time.s_time += Time.s_delta;
      Input.BeginFrame();
      try
      {
        Engine.RunStarts();
        Engine.RunPhase("Update");
        Engine.RunCoroutines(false);
        AudioSource.TickAll(dt);
        Engine.RunPhase("LateUpdate");
        // as in Unity, an object made this frame has had Start before its first trigger message
        Engine.RunStarts();
        Physics.Step();
        Engine.RunCoroutines(true);
        Engine.EndOfFrameDestroy();
        Engine.LoadPendingLevel();
      }
      finally
      {
        Input.EndFrame();
      }
    }

    // Input.GetKeyDown(k) (and GetKey) answer true during the next frame.
    public static void KeyDown(KeyCode k)
    {
      Input.Press(k);
    }

    // The app goes to the background (true) or comes back (false): OnApplicationPause to every active script.
    public static void ApplicationPause(bool pause)
    {
      Engine.SendToAll("OnApplicationPause", pause, true);
    }

    public static IEnumerable<GameObject> SceneObjects
    {
      get
      {
        foreach (GameObject go in Engine.LiveObjects())
          if (!go.m_destroyed) yield return go;
      }
    }

    // For tests: destroy everything live and forget scenes, timers, prefs cache and time.
    public static void Reset()
    {
      Engine.Reset();
      Physics.Reset();
      Resources.Reset();
      PlayerPrefs.Reset();
      Input.Reset();
      AudioSource.ResetAll();
      Time.Reset();
      LoadingAssets = false;
      QuitRequested = false;
    }
  }
}
