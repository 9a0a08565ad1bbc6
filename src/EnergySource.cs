/*
 * Component for a creature summoned during its caster's active skill. It ties the summon's life to
 * that skill and draws a line between the two. Start scales and refills the summon's HP by the
 * caster's level, subscribes to the summon's death and the skill's cast-over event, and aims and
 * stretches the line prefab. When the skill finishes, the summon is killed. A death before that
 * raises ReduceBulletCount on the skill's shooting effect.
 */
using UnityEngine;

public class EnergySource : MonoBehaviour
{
	//==========================================================================
	public GameObject		PrefabLine;

	//--------------------------------------------------------------------------------
	Creature		m_owner;
	Creature		m_caster;
	GameObject		m_obj_line	= null;
	Skill			m_caster_skill = null;
	bool			m_cast_over	= false;
	//==========================================================================
	void Start()
	{
		m_owner							= GetComponent<Creature>();
		m_caster						= m_owner.Summoner;
		m_owner.OnDead					+= OnDead;		
		// The caster must be mid-skill when this starts, because its current active skill is the
		// one subscribed to.
		m_caster_skill					= m_caster.CurActiveSkill;
		m_caster_skill.OnCastOver		+= new Skill.DgtCastOver(OnCastOver);
		// The HP multiplier is three times the caster's level, so level 4 gives 12. RemainHP is
		// then set to the new current HP.
		m_owner.AttribModifierHP.SetMul("EnergySource", m_caster.Level * 3);	
		m_owner.RemainHP				= m_owner.CurHP;

		m_obj_line						= Common.CreateObject(PrefabLine, gameObject);
		Vector3			diff			= transform.localPosition  - m_caster.transform.localPosition;
		Vector3			dir				= diff.normalized;
		// Vector3.Angle is unsigned, so the angle is negated when the summon is to the right. This
		// aims the line's up axis along the caster-to-summon direction.
		float			angle			= Vector3.Angle(dir, Vector3.up);			
		if (dir.x > 0)
			angle						= -angle;	
		m_obj_line.transform.localEulerAngles	= new Vector3(0, 0, angle);		
		// The Y scale is the distance divided by the child sprite's own Y scale, so the child's
		// length comes out equal to the distance.
		m_obj_line.transform.localScale			= new Vector3(1, diff.magnitude / m_obj_line.GetComponentInChildren<UISprite>().transform.localScale.y, 1);
	}
	//==========================================================================
	void OnDestroy()
	{
		m_owner.OnDead					-= OnDead;
		// Removing a freshly built delegate works because delegates compare equal by target and
		// method.
		m_caster_skill.OnCastOver		-= new Skill.DgtCastOver(OnCastOver);
	}
	//==========================================================================
	void Update()
	{
		
	}
	//==========================================================================
	void OnDead(Creature crt)
	{
		if (m_caster.CurState == Creature.State.Action)
		{
			EffectShootBullet	csb		= m_caster_skill.GetComponentInChildren<EffectShootBullet>();
			// OnCastOver sets m_cast_over before killing the summon, so that death is not counted
			// here.
			if (!m_cast_over)
				csb.ReduceBulletCount++;
			if (csb.ReduceBulletCount == csb.PrefabBullet.GetComponent<Bullet>().ShootCount)
			{
			}
		}		
	}
	//==========================================================================
	void OnCastOver(Skill sk)
	{
		m_cast_over					= true;
		m_owner.Dead();
	}
}
