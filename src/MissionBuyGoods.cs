/*
 * Counts purchases: each buy result whose product key contains Param0 adds one to Progress.
 */
using UnityEngine;

/// <summary>
/// 购买万岁
/// 
/// 需要：Product_key
/// </summary>
public class MissionBuyGoods : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		ProductManager.OnBuyResult += OnBuyResult;
	}
	
	void OnDestroy()
	{
		ProductManager.OnBuyResult -= OnBuyResult;
	}
	
	void Update()
	{
		
	}
	
	private void OnBuyResult(string k, bool ret, string error, int gp, int cp, int key, System.Collections.Generic.Dictionary<string, int> stuffs)
	{
		// A substring match, so any product key containing Param0 counts; the description shows
		// that product's localized name.
		if(k.IndexOf(m_ms.Param0) >= 0)
		{
			Progress++;
		}
	}
	
	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_" + m_ms.Key), 
			Localization.instance.Get("Product_Name_" + m_ms.Param0));
	}
}
