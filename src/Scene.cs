/*
 * Prepares a background scene. Create finds the object named "Handle" and gives each UITexture in
 * the hierarchy a disabled grey color tween, which EnterDark plays forward and LeaveDark plays
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene : MonoBehaviour {
    public static Scene Instance;

    private GameObject m_obj_handle;
    private List<TweenColor> m_tw_dark_time = new List<TweenColor>();

    void Awake() {
        Instance = this;
    }

    public GameObject Handle {
        get { return m_obj_handle; }
    }

    /// <summary>
    /// Must run before Handle or the dark tweens are used; until then Handle is null and the tween
    /// list is empty.
    /// </summary>
    public void Create() {
        var transforms = GetComponentsInChildren<Transform>();
        foreach (var t in transforms)
        {
            if (t.name == "Handle")
            {
                m_obj_handle = t.gameObject;
                break;
            }
        }

        var texs = GetComponentsInChildren<UITexture>();
        foreach (var tex in texs)
        {
            var tc = tex.gameObject.AddComponent<TweenColor>();
            tc.to = new Color(0.5f, 0.5f, 0.5f);
            tc.duration = 0.2f;
            tc.enabled = false;
            m_tw_dark_time.Add(tc);
        }
    }

    void OnDestroy() {
        Instance = null;
    }

    void Update() {
    }

    public void EnterDark() {
        foreach (var t in m_tw_dark_time) {
            t.Play(true);
            t.Reset();
        }
    }

    public void LeaveDark() {
        foreach (var t in m_tw_dark_time) {
            t.Play(false);
            t.Reset();
        }
    }
}
