/*
 * Finds the longest tween under this object and hides the object once that much time has passed.
 * ActiveFX shows it and restarts its tweens and sprite animations.
 */
using UnityEngine;

public class SmartFX : MonoBehaviour
{
    private float m_life_time = 0;
    private float m_life_counter = 0;

    private void Start()
    {
        foreach (var t in GetComponentsInChildren<UITweener>())
        {
            // Computed once, as duration plus delay. Tweens of 0.5+0.2 and 1.0+0 give 1.0. Update
            // runs only while active, so the counter does not advance while hidden.
            m_life_time = Mathf.Max(t.duration + t.delay, m_life_time);
        }
    }

    private void Update()
    {
        m_life_counter += Time.deltaTime;
        if (m_life_counter >= m_life_time)
        {
            DisableFX();
        }
    }

    public void ActiveFX()
    {
        gameObject.SetActive(true);

        m_life_counter = 0;

        foreach (var t in GetComponentsInChildren<UITweener>())
        {
            t.enabled = true;
            t.Reset();
            t.Play(true);
        }

        foreach (var t in GetComponentsInChildren<UISpriteAnimation>())
        {
            t.enabled = true;
            t.Reset();
        }
    }

    public void DisableFX()
    {
        m_life_counter = 0;
        gameObject.SetActive(false);
    }
}
