// The player: plays the Unity player's part for the stand-in engine. It registers the scene
// builders and the Resources loader, loads the first scene (Start), runs frames at a fixed step and
// reads commands, one a line, from stdin or from the file named as its argument:
//   tap NAME | drag NAME DX DY | key escape | wait SECONDS | screen | tree | quit
// Saves go to GAME_DATA_DIR (Application.persistentDataPath). The game's log goes to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
  public static class Program
  {
    /// <summary>Seconds per frame.</summary>
    public const float Step = 1f / 30f;
    /// <summary>Frames run after each command.</summary>
    public const int FramesAfterCommand = 3;

    static int s_exceptions = 0;

    public static int Main(string[] args)
    {
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
      CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

      TextReader input = Console.In;
      if (args.Length > 0)
      {
        if (!File.Exists(args[0]))
        {
          Console.Error.WriteLine("player: no such command file: " + args[0]);
          return 2;
        }
        input = new StreamReader(args[0]);
      }

      Scenes.Register();
      Application.LoadLevel("Start");
      if (!RunFrames(10))
        return Finish();

      string line;
      while ((line = input.ReadLine()) != null)
      {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
          continue;
        Console.WriteLine("> " + line);
        if (!Command(line))
          return Finish();
      }
      return Finish();
    }

    /// <summary>Exit code 0, or 1 when anything threw during the run (in the player or, as the
    /// engine reports on stderr, in the game's messages).</summary>
    static int Finish()
    {
      Console.Out.Flush();
      int n = s_exceptions + EngineExceptions();
      if (n > 0)
        Console.Error.WriteLine("player: " + n + " exception(s) during the run");
      return n > 0 ? 1 : 0;
    }

    /// <summary>The engine's count of exceptions thrown by the game's messages (Engine.s_exceptions).</summary>
    public static int EngineExceptions()
    {
      try
      {
        Type engine = typeof(Host).Assembly.GetType("UnityEngine.Engine");
        FieldInfo f = engine == null ? null : engine.GetField("s_exceptions", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        return f == null ? 0 : (int)f.GetValue(null);
      }
      catch (Exception)
      {
        return 0;
      }
    }

    /// <summary>Runs one command; false when the player should stop.</summary>
    public static bool Command(string line)
    {
      string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
      string cmd = w[0].ToLowerInvariant();
      string rest = line.Substring(w[0].Length).Trim();
      switch (cmd)
      {
        case "quit":
        case "exit":
          return false;

        case "wait":
          {
            float sec;
            if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sec))
            {
              Console.WriteLine("error: wait SECONDS");
              return true;
            }
            return RunFrames(Math.Max(1, (int)Math.Round(sec / Step)));
          }

        case "screen":
          View.Print(Console.Out);
          return true;

        case "tree":
          View.PrintTree(Console.Out);
          return true;

        case "fields":
          {
            GameObject go = View.Find(rest);
            if (go == null)
              Console.WriteLine("error: no active object " + rest);
            else
              View.PrintFields(Console.Out, go);
            return true;
          }

        case "key":
          {
            string k = rest.ToLowerInvariant();
            if (k == "escape" || k == "back" || k == "esc")
              Host.KeyDown(KeyCode.Escape);
            else
            {
              Console.WriteLine("error: unknown key " + rest + " (key escape)");
              return true;
            }
            return RunFrames(FramesAfterCommand);
          }

        case "pause":
          // the phone's home button and back to the app
          Guard(() => Host.ApplicationPause(true));
          Guard(() => Host.ApplicationPause(false));
          return RunFrames(FramesAfterCommand);

        case "tap":
          {
            GameObject go = View.Find(rest);
            if (go == null)
            {
              Console.WriteLine("error: no active object " + rest);
              return true;
            }
            Guard(() => UICamera.Tap(go));
            return RunFrames(FramesAfterCommand);
          }

        case "type":
          {
            // type NAME TEXT: the text that the phone's keyboard would put in the named field's UIInput.
            GameObject go = w.Length < 3 ? null : View.Find(w[1]);
            UIInput field = go == null ? null : go.GetComponentInChildren<UIInput>();
            if (field == null)
            {
              Console.WriteLine("error: no active text field " + (w.Length < 2 ? "" : w[1]) + " (type NAME TEXT)");
              return true;
            }
            field.text = rest.Substring(w[1].Length).Trim();
            return RunFrames(FramesAfterCommand);
          }

        case "drag":
          {
            float dx, dy;
            if (w.Length < 4 || !float.TryParse(w[w.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                || !float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            {
              Console.WriteLine("error: drag NAME DX DY");
              return true;
            }
            string name = string.Join(" ", w, 1, w.Length - 3);
            GameObject go = View.Find(name);
            if (go == null)
            {
              Console.WriteLine("error: no active object " + name);
              return true;
            }
            Guard(() => UICamera.Drag(go, new Vector2(dx, dy)));
            return RunFrames(FramesAfterCommand);
          }

        default:
          Console.WriteLine("error: unknown command " + w[0] + " (tap NAME, drag NAME DX DY, type NAME TEXT, key escape, pause, wait SECONDS, screen, tree, quit)");
          return true;
      }
    }

    /// <summary>Runs n frames; false once the game has asked to quit.</summary>
    public static bool RunFrames(int n)
    {
      for (int i = 0; i < n; i++)
      {
        Guard(() => Host.Frame(Step));
        if (Host.QuitRequested)
        {
          Console.WriteLine("(the game quit)");
          return false;
        }
      }
      return true;
    }

    static void Guard(Action a)
    {
      try
      {
        a();
      }
      catch (Exception e)
      {
        s_exceptions++;
        Console.Error.WriteLine("player: exception: " + e);
        Console.WriteLine("error: exception: " + e.GetBaseException().GetType().Name + ": " + e.GetBaseException().Message);
      }
    }
  }
}
