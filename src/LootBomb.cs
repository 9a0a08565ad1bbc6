/*
 * A timed bomb that counts up to Life seconds while idle, speeds up its idle tweens as time runs
 * out, then explodes. Explode damages creatures within DamageRadius, with damage falling off by
 * distance, and skips objects tagged SpawnDoor. It then spawns the explosion effect at the bomb's
 * position, destroys the bomb and plays the optional sound.
 */
using UnityEngine;
using System.Collections.Generic;


public class LootBomb : MonoBehaviour
{
	//==========================================================================
	public enum State
	{
		Idle,		
		Explode,
	}

	//==========================================================================
	public State			CurState	= State.Idle;

	//--------------------------------------------------------------------------
	public UITweener[]			TweenIdle;
	public GameObject			PrefabExplode;
	public AudioClip			AudioClipExp;




	//--------------------------------------------------------------------------
	public float			Life				= 10;
	public float			DamageValue			= 50;
	public float			DamageRadius		= 300;


	//--------------------------------------------------------------------------
	float			m_life_counter			= 0;
	//==========================================================================
	public void Create()
	{



	}
	//==========================================================================
	void Update()
	{
		if (CurState == State.Idle)
		{
			m_life_counter				+= Time.deltaTime;
			foreach (UITweener tw in TweenIdle)
			{
				// The tween duration shrinks from 1.2 to 0.2 seconds over the bomb's life. With
				// Life 10, at 5 seconds it is 0.7.
				tw.duration				= 0.2f + (1 - Mathf.Min(1, m_life_counter / Life));
			}
			if (m_life_counter >= Life)
				Explode();
        }
	}
	//==========================================================================
	public void Explode()
	{
		List<GameObject> lst_obj = Field.Instance.OverlapCreature(-1, transform.localPosition, DamageRadius, 0);
		foreach (GameObject crt_obj in lst_obj)
		{
			Creature crt							= crt_obj.GetComponent<Creature>();

			if (crt_obj.tag == "SpawnDoor")
			{				
				continue;										//不杀死出怪点
			}
			// Damage falls with the fourth power of relative distance. At half the radius the rate
			// is 0.5 and 0.5^4 is 0.0625, so 50 damage becomes about 46.9. At the edge the damage
			// is zero.
			float dist_rate							= Mathf.Clamp01(Vector3.Distance(crt.transform.localPosition, transform.localPosition) / DamageRadius);
			crt.TakeDamage(null, null, (1 - Mathf.Pow(dist_rate, 4)) * DamageValue);
		}
		// The effect is parented under the camera handle and placed at the bomb's local position.
		GameObject obj_exp							= Common.CreateObject(PrefabExplode, CameraHandle.Instance.gameObject);
		obj_exp.transform.localPosition				= transform.localPosition;		
		DestroyObject(gameObject);
		// Leaving Idle stops Update from counting. DestroyObject takes effect later in the frame.
		CurState = State.Explode;
		if(AudioClipExp != null)
		{
			AudioManager.Instance.Play(AudioClipExp, false, false, 1.0f);
		}
	}
}
