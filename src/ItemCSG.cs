/*
 * Displays one ranking row for a member and rank, or a placeholder row when the member is null.
 * Create keeps the label texts as placeholders before the first Refresh. Enter and Leave restart
 * their tween sets with the given delay.
 */
using UnityEngine;

public class ItemCSG : MonoBehaviour {
	public UILabel		UILabelRank;
	public UILabel		UILabelName;
	public UILabel		UILabelStarCount;
	public UISprite		UISpriteHead;
	public UISprite		UISpriteBG;
	public UISprite		UISpriteTitle;

	public GameObject	RootPlayer;

	public UITweener[]	UITweenEnter;
	public UITweener[]	UITweenLeave;

	
	private PlayerInfo.CityStarGroupInfo.Member	m_member;
	private int m_rank			= 1;

	private string m_orig_name	= string.Empty;
	private string m_orig_star	= string.Empty;

	public void Create(PlayerInfo.CityStarGroupInfo.Member m,int rank)
	{
		// Must run before Refresh, which replaces these texts for a real member.
		m_orig_name = UILabelName.text;
		m_orig_star = UILabelStarCount.text;

		Refresh(m,rank);
	}

	public void Enter(float delay)
	{
		foreach(UITweener _tw in UITweenEnter) {			
			_tw.delay		= delay;
			_tw.enabled		= true;
			_tw.Reset();
			_tw.Play(true);
		}

		return;
	}

	public void Leave(float delay)
	{
		foreach(UITweener _tw in UITweenLeave) {
			
			_tw.delay		= delay;
			_tw.enabled		= true;
			_tw.Reset();
			_tw.Play(true);
			
		}
		return;
	}

	void Update () {
	}

	public void Refresh(PlayerInfo.CityStarGroupInfo.Member m,int rank)
	{
		m_member				= m;
		m_rank					= rank;

		// Rank is zero-based, so rank 0 displays as 1.
		UILabelRank.text		= (m_rank+1).ToString();
		if(m_member != null)
		{
			UILabelName.text		= m_member.Name;
			UILabelStarCount.text	= m_member.Star.ToString();

			UISpriteTitle.spriteName	=  "Title_" + m_member.Title.ToString();
			UISpriteTitle.MakePixelPerfect();
		}
		else
		{
			UILabelName.text		= m_orig_name;
			UILabelStarCount.text	= m_orig_star;
		}

		RootPlayer.gameObject.SetActive(m_member != null && m_member.IsPlayer == true ? true : false);
		UILabelRank.gameObject.SetActive(rank > 2 ? true : false);
		UISpriteHead.gameObject.SetActive(rank <= 2 ? true : false);
		// Ranks 0 to 2 use the head and background sprites NO1..NO3 and BGNO1..BGNO3 instead of
		// the number label; rank 1 uses NO2 and BGNO2.
		if(rank <= 2)
		{
			UISpriteHead.spriteName	= "NO" + (rank+1).ToString();
			UISpriteHead.MakePixelPerfect();

			UISpriteBG.spriteName	= "BGNO" + (rank+1).ToString();
			UISpriteBG.MakePixelPerfect();
		}
		else
		{
			UISpriteBG.spriteName	= "RcdBG";
			UISpriteBG.MakePixelPerfect();
		}

	}
}
