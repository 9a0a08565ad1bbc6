/*
 * Animates a tiled sprite's height over Duration seconds. It grows from a sliver to full size, or
 * with IsInverse shrinks from full size. Start squashes the sprite, moves it down by half its
 * original height and shifts it for atlas padding, then notifies OnStaticRaise. Update scales the
 * height by elapsed progress and removes this component when the time runs out.
 */
using UnityEngine;

public class CreatureRaise : MonoBehaviour
{

	public delegate void DgtRaise(CreatureRaise cr);
	/// <summary>
	/// Shared by all instances, and called with each instance at the end of its Start.
	/// </summary>
	public static DgtRaise OnStaticRaise;

	//==========================================================================
	public float	Duration	= 2;
	public bool		IsInverse   = false;
	public bool		IgnoreInWave= false;
	//--------------------------------------------------------------------------
	bool			m_enable	= true;

	//--------------------------------------------------------------------------
	float			m_counter	= 0;
	UISprite		m_sprite	= null;
	Vector3			m_orig_scale;
	//==========================================================================
	void Start()
	{
		m_sprite = GetComponent<UISprite>();
		m_sprite.MakePixelPerfect();
		m_sprite.type = UISprite.Type.Tiled;
		// The authored scale, captured before squashing, is the full size that Update and
		// OnCreatureDead scale toward.
		m_orig_scale = transform.localScale;
		
		transform.localScale = new Vector3(m_orig_scale.x, 0.1f, 1);
		transform.localPosition = new Vector3(0, -m_orig_scale.y * 0.5f, 0);

		UIAtlas.Sprite spt		= m_sprite.atlas.GetSprite(m_sprite.spriteName);		
		// Atlas padding is stored as fractions of the outer rect and rounded to pixels here. The
		// shift below uses integer division, so a left/right difference of 5 moves the sprite 2
		// units.
		int pad_left			= Mathf.RoundToInt(spt.paddingLeft * spt.outer.width);
		int pad_right			= Mathf.RoundToInt(spt.paddingRight * spt.outer.width);
		int pad_top				= Mathf.RoundToInt(spt.paddingTop * spt.outer.height);
		int pad_bot				= Mathf.RoundToInt(spt.paddingBottom * spt.outer.height);
		transform.localPosition += new Vector3((pad_left - pad_right) / 2, -(pad_top - pad_bot) / 2, 0);


		if (CreatureRaise.OnStaticRaise != null)
			CreatureRaise.OnStaticRaise(this);
	}
	//==========================================================================
	void OnDestroy()
	{
	}
	//==========================================================================
	void Update()
	{
		if (!Enable)
			return;
		
		m_counter += Time.deltaTime;
		if (m_counter < Duration)
		{
			// With Duration 2, progress at 0.5 seconds is 0.25, or 0.75 when inverse. The 0.01
			// floor keeps the height scale above zero.
			float pro				= m_counter / Duration;
			if (IsInverse)
				pro					= 1 - pro;
			pro						= Mathf.Max(0.01f, pro);
			
			transform.localScale	= new Vector3(m_orig_scale.x, m_orig_scale.y * pro, 1);
		}
		else
		{
			// Removes only this component, after 0.01 seconds, and leaves the sprite at its last
			// scale.
			DestroyObject(this, 0.01f);
		}
	}
	//==========================================================================
	bool Enable
	{
		get { return m_enable; }
		set { m_enable = value; }
	}
	//==========================================================================
	void OnCreatureDead(GameObject crt)
	{	
		// Snaps the sprite back to its full original size at once.
		transform.localScale = m_orig_scale;
	}
}
