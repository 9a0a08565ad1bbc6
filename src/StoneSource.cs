/*
 * Component for a summoned creature. It scales the creature's HP by the caster's level, waits
 * StayTime seconds, then calls Action(0, null) on it. OnActionFinish destroys the whole object.
 * The death handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class StoneSource : MonoBehaviour
{
	//==========================================================================
	public GameObject		PrefabStoner;
	
	//--------------------------------------------------------------------------
	public float			StayTime		= 20;



	//--------------------------------------------------------------------------
	float					m_counter_stay	= 0;	
	Creature				m_owner;
	Creature				m_caster;

	//==========================================================================
	void Start()
	{
		m_owner							= GetComponent<Creature>();
		m_caster						= m_owner.Summoner;
		m_owner.OnDead					+= OnDead;
		// The multiplier is three times the caster's level, so level 5 gives 15. RemainHP is then
		// filled to the new current HP.
		m_owner.AttribModifierHP.SetMul("StoneSource", m_caster.Level * 3);
		m_owner.RemainHP				= m_owner.CurHP;
	}
	//==========================================================================
	void OnDestroy()
	{
		m_owner.OnDead					-= OnDead;
	}
	//==========================================================================
	void Update()
	{
		m_counter_stay					+= Time.deltaTime;
		
		// After StayTime the condition stays true, so Action(0, null) is called on every following
		// frame until the object is gone.
		if (m_counter_stay >= StayTime)
		{
			m_owner.Action(0, null);
		}
	}
	//==========================================================================
	void OnDead(Creature crt)
	{
		
	}
	//==========================================================================
	void OnCastOver(Skill sk)
	{
		
	}
	//==========================================================================
	void OnActionFinish()
	{
		// Removes the whole game object, not just this component.
		DestroyObject(gameObject);
	}
	//==========================================================================
}
