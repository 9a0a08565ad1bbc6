// The player: the scene builders. Each builds that scene's root objects from Resources/Scenes/<name>.json
// with their game components and fields, as the Unity scene held them (the engine holds Awake back
// until the builder returns).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
  public static class Scenes
  {
    public static readonly string[] Names = { "Start", "Intro", "World", "Fight" };

    /// <summary>Registers the builders and the Resources loader with the engine.</summary>
    public static void Register()
    {
      Host.ResourceLoader = PrefabLoader.Load;
      Host.RegisterScene("Start", BuildStart);
      Host.RegisterScene("Intro", BuildIntro);
      Host.RegisterScene("World", BuildWorld);
      Host.RegisterScene("Fight", BuildFight);
    }

    /// <summary>Title: Common (DBs, managers, prefabs, UI handle, mask, font), SceneStart, the UI camera with its CameraHandle.</summary>
    public static void BuildStart()
    {
      PrefabLoader.BuildScene("Start");
    }

    /// <summary>Intro pages: SceneIntro under the UI camera.</summary>
    public static void BuildIntro()
    {
      PrefabLoader.BuildScene("Intro");
    }

    /// <summary>World map: Director, SceneWorld, CameraHandle, GUILayerAnchor, BottomColumn, UI_PlayerInfo.</summary>
    public static void BuildWorld()
    {
      PrefabLoader.BuildScene("World");
    }

    /// <summary>The fight: Resources/Scenes/Fight.json, written with FightGenerator.</summary>
    public static void BuildFight()
    {
      PrefabLoader.BuildScene("Fight");
    }
  }
}
