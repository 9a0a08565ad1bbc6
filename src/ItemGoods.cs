/*
 * A shop slot: Create stores the goods entry, its list index and the owning dialog, then Refresh
 * draws it according to its goods type and sale flag. A click on an unsold slot opens a buy
 * dialog, which is a stuff description for BallStuff and a spend confirm for Exchange. Both
 * dialogs call OnSpendConfirm, which grants the goods, reports the purchase by index and redraws
 * the slot.
 */
using UnityEngine;

public class ItemGoods : MonoBehaviour 
{
	public GameObject PrefabConfirm;
	public GameObject PrefabStuffDesc;
	
	public UILabel UILabelName;
	public UISprite UISpriteIcon;
	public UISprite UISpriteIconGlow;
	public UISprite UISpriteIconBG;
	public UILabel  UILabelCount;
	
	public UISprite UISpritePrice;
	public UILabel  UILabelPrice;
	
	public GameObject SaleFalg;
	
	public GameObject RootSpend;
	public UI_StuffUnit UIStuff;
	
	private PlayerInfo.GoodsItem m_item;
	
	/// <summary>
	/// The position passed to PlayerInfo.BuyGoods when a purchase is confirmed.
	/// </summary>
	private int m_index;
	private DialogGoods m_parent;
	
	public void Create( PlayerInfo.GoodsItem item, int idx, DialogGoods parent )
	{
		m_index    = idx;
		m_item     = item;
		m_parent   = parent;
		
		Refresh();
	}
	
	void Update()
	{
	}
	
	void Refresh()
	{
		switch( m_item.GT )
		{
			case PlayerInfo.GoodsType.BallStuff:
	    	{
	    		// For BallStuff, SubType is "<name>_<quality>". For example "Fire_2" gives sprite
	    		// "Fire" and quality 2, and int.Parse throws if the second part is not a number.
	    		string[] parts = m_item.SubType.Split(new char[]{'_'});
				
				string sprite_name = parts[0];
				int	   sprite_qa   = int.Parse(parts[1]);
				
				if( UILabelName != null )
				{
					UILabelName.text = Localization.instance.Get( "Stuff_" + parts[0] );
				}
				
				// IconItem
				if(UISpriteIcon.atlas.GetSprite(sprite_name)!=null)
				{
					// An atlas sprite with the plain name is preferred. Otherwise the
					// quality-suffixed name is used, such as "Fire_2".
					UISpriteIcon.spriteName = sprite_name;
				}
				else
				{
					UISpriteIcon.spriteName = sprite_name + "_" + sprite_qa;
				}
				
				UISpriteIcon.MakePixelPerfect();
				
				UISpriteIconBG.spriteName = "BG_Q_"  + int.Parse(parts[1]);
				UISpriteIconBG.MakePixelPerfect();
				UISpriteIconGlow.spriteName = sprite_name + "_G";
				UISpriteIconGlow.MakePixelPerfect();
				// The colour table is offset by one, so quality 2 reads ColorQA[3].
				UISpriteIconGlow.color = Common.ColorQA[ sprite_qa + 1 ] ;
				
				if(UISpriteIconGlow.gameObject.GetComponent<TweenAlpha>() != null)
				{
					// Quality 0 tweens alpha from 0 to 0, which keeps the glow invisible. Higher
					// qualities pulse up to 0.5.
					if(sprite_qa == 0)
					{
						UISpriteIconGlow.gameObject.GetComponent<TweenAlpha>().to = 0.0f;
						UISpriteIconGlow.gameObject.GetComponent<TweenAlpha>().from = 0.0f;
					}
					else
					{
						UISpriteIconGlow.gameObject.GetComponent<TweenAlpha>().to = 0.5f;
						UISpriteIconGlow.gameObject.GetComponent<TweenAlpha>().from = 0.0f;
					}
				}
	    		break;
			}
			case PlayerInfo.GoodsType.Exchange:
	    	{
				UISpriteIcon.spriteName = m_item.SubType;
				UISpriteIcon.MakePixelPerfect();
				
				if( UILabelName != null)
					UILabelName.text = Localization.instance.Get( "UI_" + m_item.SubType );
					
	    		break;
			}
			// VehicleBuff leaves the icon and name untouched.
			case PlayerInfo.GoodsType.VehicleBuff:
	    	{
	    		break;
			}
		}
		
		if( m_item.HasSale )
		{
			UISpriteIcon.color = Color.gray;
			UISpriteIconGlow.transform.gameObject.SetActive(false);
		}
		else 
		{
			UISpriteIcon.color = Color.white;
			UISpriteIconGlow.transform.gameObject.SetActive(true);
			
			// Re-enables every tweener under the slot, including the glow's alpha tween.
			foreach( UITweener tween in this.GetComponentsInChildren<UITweener>() )
			{
				tween.enabled = true;
			}
		}
		
		// Counts of 0 or 1 are hidden. A sold slot with a larger count shows "0".
		if( m_item.Count <= 1 )
		{
			UILabelCount.gameObject.SetActive( false );	
		}
		else 
		{
			UILabelCount.gameObject.SetActive( true );
			UILabelCount.text = m_item.HasSale ? "0" : m_item.Count.ToString();	
		}
		
		UISpritePrice.spriteName = m_item.PriceKey;
		UISpritePrice.MakePixelPerfect();
		UILabelPrice.text = m_item.PriceValue.ToString();
		
		// The sold flag and the price block are shown one at a time, never both.
		SaleFalg.SetActive( m_item.HasSale );
		RootSpend.SetActive( !m_item.HasSale );
	}
	
	string GetItemName()
	{
		string name = string.Empty;
		switch( m_item.GT )
		{
			case PlayerInfo.GoodsType.BallStuff:
			{
				string[] parts = m_item.SubType.Split(new char[]{'_'});	
				
				string name_key = Localization.instance.Get( "Stuff_" + parts[0] );
				// Quality 0 is wrapped in black. Other qualities use ColorStrQA at quality+1, and
				// "[-]" ends the NGUI colour tag.
				string color_key = int.Parse(parts[1]) == 0 ? "[000000]" : Common.ColorStrQA[ int.Parse(parts[1]) + 1 ];
				name = color_key + name_key + "[-]";
	    		break;
			}
			case PlayerInfo.GoodsType.Exchange:
			{
				name = Localization.instance.Get( "UI_" + m_item.SubType );
	    		break;
			}
		}
		return name;
	}

	void OnClick()
	{
		// Sold slots ignore clicks entirely.
		if( m_item.HasSale == true ) return;
	
		switch( m_item.GT )
		{
			case PlayerInfo.GoodsType.BallStuff:
	    	{
				string[] parts = m_item.SubType.Split(new char[]{'_'});	
				
				GameObject obj = Common.CreateObject( PrefabStuffDesc, m_parent.gameObject );
				obj.GetComponent<UI_StuffDesc>().CreateForBuy( parts[0], int.Parse(parts[1]), m_item.Count, m_item.PriceKey, m_item.PriceValue );
				// Both dialogs route their confirm action to OnSpendConfirm.
				obj.GetComponent<UI_StuffDesc>().OnBuyConfirm = this.OnSpendConfirm;
				break;
			}
			case PlayerInfo.GoodsType.Exchange:
	    	{
				string fmt = Localization.instance.Get( "UI_Goods_BuyConfirm" );
				string cont = StringHelper.ParseKeyString( fmt, GetItemName() );

				GameObject obj = Common.CreateObject( PrefabConfirm, m_parent.gameObject );
				obj.GetComponent<UI_SpendConfirm>().Create( cont, m_item.PriceKey, m_item.PriceValue );
				obj.GetComponent<UI_SpendConfirm>().OnConfirm = this.OnSpendConfirm;
	    		break;
			}
		}	
	}
	
	void OnSpendConfirm()
	{
		switch( m_item.GT )
		{
			case PlayerInfo.GoodsType.BallStuff:
	    	{
				// Adds the bought amount to the stuff count the player already holds.
				PlayerInfo.Instance.SetStuffCount( m_item.SubType, PlayerInfo.Instance.GetStuffCount(m_item.SubType) + m_item.Count );
	    		break;
			}
			case PlayerInfo.GoodsType.Exchange:
	    	{
				// Only "GP", "CP" and "Key" grant anything. Any other Exchange subtype still
				// reaches BuyGoods.
				if( m_item.SubType == "GP" )
				{
					PlayerInfo.Instance.GP += m_item.Count;
				}
				else if( m_item.SubType == "CP" )
				{
					PlayerInfo.Instance.CP += m_item.Count;
				}
				else if( m_item.SubType == "Key" )
				{
					PlayerInfo.Instance.MagicKey += m_item.Count;
				}
	    		break;
			}
		}		
		
		// The purchase is recorded by index, then the slot is redrawn from m_item.
		PlayerInfo.Instance.BuyGoods( m_index );
		Refresh();
	}
}
