/*
 * Turns a hit creature into a stone creature on the bullet's side. After the probability and
 * trigger checks pass, it spawns the stone in the victim's place, sizes its HP and self-destruct
 * time from the victim, and kills the victim. EffectStoneCorpseFlag then makes the stone die when
 * the vehicle touches it while the vehicle is dynamic.
 */
using UnityEngine;
using System.Collections.Generic;
public class EffectStoneCorpse : Effect
{
	public GameObject PrefabCrtStone = null;
	public AudioClip AudioClipAlloc = null;

	public float ConvertRateHP = 0.5f;
	public float ConvertRateEffectByRank = 0.5f;
	public float AutoDeadTime = 10;

	private Bullet m_bullet = null;
	void Start()
	{

	}

	void Destroy()
	{
	}
	
	public override void Active(Creature caster,Creature target)
	{
		base.Active(caster,target);
		// This effect must sit under a Bullet, because the bullet's Camp becomes the stone's side.
		m_bullet = transform.parent.GetComponent<Bullet>();

		Creature orig = target;
		if (CheckProbability(orig.InfectionEffect) == false)
		{
			return;
		}

		if (CheckTriggerEffect(6,orig) == false)
		{
			return;
		}

		GameObject new_obj = Common.CreateObject(PrefabCrtStone,GhostLayer.Instance.gameObject);
		new_obj.transform.localPosition = orig.transform.localPosition;
		new_obj.transform.localScale = orig.transform.localScale;

		Creature new_crt = new_obj.GetComponent<Creature>();
		// The HP factor grows with the level gap. For example, with Level 3 against a victim of
		// level 2, the factor is 0.5 + 1 * 0.5 = 1.0. It is then passed through EffectBias,
		// floored at 0.1, and multiplied by the victim's current HP.
		float hp = ConvertRateHP + (Level - orig.Level) * ConvertRateEffectByRank;
		hp = Mathf.Max(0.1f,EffectBias.CalcResult(hp));

		new_crt.Camp = m_bullet.Camp;
		new_crt.HP = hp * orig.CurHP;
		new_crt.Amor = orig.Amor;
        new_crt.ScaleBiasFX = orig.ScaleBiasFX;
		new_crt.Create();

        float level_value = orig.LevelHP + orig.LevelArmor;
        // The self-destruct time scales with the victim's level sum. For example, AutoDeadTime 10
        // with LevelHP 2 and LevelArmor 1 gives 30. The stone prefab must carry an EffectDeadSelf.
        new_crt.GetComponent<EffectDeadSelf>().AutoDeadTime = AutoDeadTime * level_value;
		new_crt.gameObject.AddComponent<EffectStoneCorpseFlag>();

		UIAtlas atlas;
		string   sprite_name ;
		orig.GetBodyInfo(out atlas,out sprite_name );
		// The stone keeps the victim's atlas but always shows the "stone_1" sprite.
		new_crt.SetBodyInfo(atlas,"stone_1");
        new_crt.Handle.transform.localPosition = orig.Handle.transform.localPosition;

		orig.DeadStayTime = 0;
		orig.Dead();

		if (AudioClipAlloc != null)
		{
			AudioManager.Instance.Play(AudioClipAlloc,false,true,1);
		}
	}

	public override void Inactive()
	{
		if (m_bullet != null)
		{
			m_bullet.OnPostHitCreature -= OnBulletKillCreature;
		}
		base.Inactive();
	}
	
	private void OnBulletKillCreature(Bullet blt , List<GameObject> crts)
	{
	}
}

public class EffectStoneCorpseFlag : MonoBehaviour
{
	public virtual void OnTriggerEnter(Collider cld)
	{
		// The stone dies only when the touching collider belongs to the vehicle and the vehicle is
		// dynamic.
		if (cld.gameObject == Vehicle.Instance.gameObject && Vehicle.Instance.Dynamic)
		{
			GetComponent<Creature>().Dead();
		}
	}
}
