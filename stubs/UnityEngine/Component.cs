// Stands in for the Unity 4 engine: Component, Behaviour, MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Component : Object
  {
    internal GameObject m_go;
    // lifecycle state kept by the engine
    internal bool m_awoken;
    internal bool m_enabled_state;   // OnEnable sent, OnDisable not yet
    internal bool m_started;
    internal bool m_start_queued;

    public Component()
    {
      m_go = Engine.s_constructing;
    }

    public override string name
    {
      get { return m_go != null ? m_go.name : m_name; }
      set { if (m_go != null) m_go.name = value; else m_name = value; }
    }

    public GameObject gameObject { get { return m_go; } }
    public Transform transform { get { return m_go != null ? m_go.m_transform : null; } }

    public string tag
    {
      get { return m_go.tag; }
      set { m_go.tag = value; }
    }

    public Camera camera { get { return m_go.GetComponent<Camera>(); } }

    public T GetComponent<T>() { return m_go.GetComponent<T>(); }
    public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
    public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
    public Component[] GetComponentsInChildren(Type t) { return m_go.GetComponentsInChildren(t); }

    public void SendMessage(string methodName, SendMessageOptions options)
    {
      m_go.SendMessage(methodName, options);
    }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      m_go.SendMessage(methodName, value, options);
    }

    internal void SendMessage(string methodName) { m_go.SendMessage(methodName); }
    internal void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }

    // Whether this component counts as enabled (Behaviours and Colliders can be switched off).
    internal virtual bool IsEnabledFlag { get { return true; } }
  }

  public class Behaviour : Component
  {
    [SerializeField] internal bool m_enabled = true;

    public bool enabled
    {
      get { return m_enabled; }
      set
      {
        if (m_enabled == value) return;
        m_enabled = value;
        if (m_go != null) Engine.RefreshComponent(this);
      }
    }

    internal override bool IsEnabledFlag { get { return m_enabled; } }
  }

  public class MonoBehaviour : Behaviour
  {
    // The routine runs to its first yield at once, then on from there each frame (see Coroutine).
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      Coroutine co = new Coroutine(this, routine);
      Engine.StartCoroutine(co);
      return co;
    }
  }

  public class YieldInstruction
  {
  }

  public sealed class WaitForEndOfFrame : YieldInstruction
  {
  }

  // A yield of WaitForEndOfFrame resumes at the end of the frame, any other yield after the next Update.
  public sealed class Coroutine : YieldInstruction
  {
    internal readonly MonoBehaviour m_owner;
    internal readonly IEnumerator m_routine;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
      m_owner = owner;
      m_routine = routine;
    }

    // Runs to the next yield; false once the routine has ended or thrown.
    internal bool Step()
    {
      try
      {
        return m_routine.MoveNext();
      }
      catch (Exception e)
      {
        Engine.ReportException(e, m_owner, "coroutine");
        return false;
      }
    }
  }
}
