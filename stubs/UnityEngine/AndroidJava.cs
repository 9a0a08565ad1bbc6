// Stands in for the game's Android plug-in (the Java activity behind AndroidJavaClass/AndroidJavaObject):
// it answers as the Java side would, by sending the game's Callback* message back to the receiving object.
using System;

namespace UnityEngine
{
  public class AndroidJavaObject
  {
    internal readonly string m_class_name;

    internal AndroidJavaObject(string className)
    {
      m_class_name = className;
    }

    // Only UnityPlayer.currentActivity is asked for.
    public T GetStatic<T>(string fieldName)
    {
      object r = null;
      if (typeof(T) == typeof(AndroidJavaObject) || typeof(T) == typeof(object))
        r = new AndroidJavaObject(m_class_name + "." + fieldName);
      return (T)r;
    }

    public void Call(string methodName, params object[] args)
    {
      Debug.Log("[Android] " + methodName + "(" + (args == null ? "" : string.Join(", ", args)) + ")");
      switch (methodName)
      {
        case "GetDeviceID":
          Reply("CallbackSetDeviceID", SystemInfo.deviceUniqueIdentifier);
          break;
        case "InitIAP":
          Reply("CallbackInitIAP", "0|init ok");
          break;
        case "GetSimType":
          Reply("CallbackGetSimType", "0");          // no SIM: SimType.NONE
          break;
        case "BuyProduct":
          // billing never takes money here: always unpaid ("key|code|message|receipt", code != 0)
          Reply("CallbackBuyResult", Arg(args, 0) + "|1|not paid|null");
          break;
        case "ShareWeixin":
          Reply("CallbackShareComplete", "1");       // not shared
          break;
        default:
          break;
      }
    }

    private static string Arg(object[] args, int i)
    {
      return args != null && args.Length > i && args[i] != null ? args[i].ToString() : string.Empty;
    }

    // UnitySendMessage: the message goes to the active object whose script has that method.
    private static void Reply(string method, string arg)
    {
      foreach (GameObject go in Engine.LiveObjects())
      {
        if (go.m_destroyed || !go.activeInHierarchy) continue;
        foreach (Component c in go.m_components)
        {
          if (c.m_destroyed) continue;
          if (!Engine.HasMessage(c, method)) continue;
          go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
          return;
        }
      }
      Debug.Log("[Android] no receiver for " + method);
    }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    public AndroidJavaClass(string className) : base(className)
    {
    }
  }
}
