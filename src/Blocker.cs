/*
 * Gives a blocking object level-scaled health, shows its health bar only after damage, and plays a
 * hit sound when bullets strike it.
 */
using UnityEngine;

public class Blocker : MonoBehaviour
{
	public UISprite Body;
	public GameObject Handle;
	public AudioClip AudioClipBeHit;

	private Creature m_crt;
	public Creature Crt { get { return m_crt; } }

	public int Camp = 1;
	
	public float[] TableBiasHP = new float[]{0.7f,4f,6,8,10};
	
	/// <summary>
	/// Must run before Update, which reads the Creature set here.
	/// </summary>
	public void Create()
	{
		m_crt = GetComponent<Creature>();
		m_crt.HP = 1000;
		m_crt.Create();
		// A LevelProgress of 0.5 multiplies health by 6.
		m_crt.AttribModifierHP.SetMul("Blocker",1+FightGenerator.Instance.LevelProgress*10);
		// Starting at full health keeps the bar hidden until the first hit.
		m_crt.RemainHP = m_crt.CurHP;
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_crt.ShowHP = m_crt.RemainHP<m_crt.CurHP;
	}
	
	public void BulletHit(Bullet blt)
	{
		if(AudioClipBeHit!=null)
		{
			AudioManager.Instance.Play(AudioClipBeHit,false,false,blt.HitSoundScale);	
		}
	}
}
