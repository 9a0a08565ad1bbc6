/*
 * Marks a dead creature as claimed for revival by one caster. Create keeps the corpse by setting
 * its dead stay time to float.MaxValue and shows FX. Finish (revived) or Cancel (caster gone or no
 * longer casting) removes the FX and sets the stay time to 1. Over is final, while Idle still
 * keeps the caster.
 */
using UnityEngine;

public class EffectReliveOtherFlag : MonoBehaviour
{
    public enum State
    {
        Idle = 0,
        Active,
        Over,
    }

    public float StayTime = 6;
    public GameObject PrefabSummonFX;

    State m_state = State.Idle;
    Creature m_caster;
    Creature m_owner;
    GameObject m_obj_fx;

    public State CurState
    {
        get { return m_state; }
    }

    public Creature Caster
    {
        get { return m_caster; }
    }

    public void Create(Creature crt)
    {
        m_caster = crt;
        m_state = State.Active;
        m_owner = gameObject.GetComponent<Creature>();
        m_owner.ResetDeadStayTime(float.MaxValue);

        if(PrefabSummonFX != null)
	    {
			m_obj_fx = Common.CreateObject(PrefabSummonFX, gameObject);
	    }
    }

    public void Finish()
    {
        m_state = State.Over;
        if(m_obj_fx != null)
        {
            GameObject.DestroyObject(m_obj_fx);
        }
        m_owner.ResetDeadStayTime(1f);
    }

    public void Cancel()
    {
        m_state = State.Idle;
        if (m_obj_fx != null)
        {
            GameObject.DestroyObject(m_obj_fx);
        }
        m_owner.ResetDeadStayTime(1f);
    }

	void Update()
	{
        // Only an Active claim is watched. If the cast is interrupted before EffectReliveOther
        // runs, the claim drops back to Idle.
        if(m_state == State.Active)
        {
            if(m_caster == null)
            {
                Cancel();
            }
            else if(m_caster.CurActiveSkill == null)
            {
                Cancel();
            }
        }
	}
}
