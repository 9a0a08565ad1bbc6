/*
 * Steadily accelerates the target. A move speed multiplier starts at 1 and grows by Accel per
 * second on each update, capped at MaxBias.
 */
using UnityEngine;
using System.Linq;

public class EffectMoveSpeedAccel : Effect
{
    public float Accel = 0.1f;
    public float MaxBias = 2f;

    string m_handle = string.Empty;
    float m_cur_bias = 1f;

    void Start()
    {
        if(!IsEffectActive)
        {
            Creature crt = GetComponent<Creature>();
            if(crt != null)
            {
                Active(crt, crt);
            }
        }
    }

    public EffectMoveSpeedAccel()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_handle = Target.AttribModifierMoveSpeed.AddMul(1);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierMoveSpeed.RemoveMul(m_handle);
        }

        if(m_handle != null)
        {
            // Clearing the handle stops EffectUpdate from writing to the multiplier that was just
            // removed.
            m_handle = string.Empty;
        }
        base.Inactive();
    }

    public override void EffectUpdate()
    {
        base.EffectUpdate();

        // Example: with Accel 0.1 and MaxBias 2, the multiplier reaches its cap after 10 seconds.
        m_cur_bias += Accel * Time.deltaTime;
        m_cur_bias = Mathf.Min(MaxBias, m_cur_bias);
        if(m_handle != string.Empty)
        {
            Target.AttribModifierMoveSpeed.SetMul(m_handle, m_cur_bias);
        }
    }
}
