/*
 * Counts the owning creature's lifetime in Update and calls Dead once that time exceeds
 * AutoDeadTime; the default float.MaxValue keeps the limit from being reached.
 */
using UnityEngine;

public class EffectDeadSelf : Effect
{
    public float AutoDeadTime = float.MaxValue;

    private float m_life_counter;

    void Start()
    {
    }

    void Update()
    {
        m_life_counter += Time.deltaTime;

        if (m_life_counter > AutoDeadTime)
        {
            Creature crt = GetComponent<Creature>();
            crt.Dead();
        }
    }
}
