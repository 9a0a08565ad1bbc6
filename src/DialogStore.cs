/*
 * Runs the store dialog, which lists the products of one category at a time from ProductManager
 * and switches category through four tab buttons. Create subscribes to buy results and player info
 * updates, asks for a product update and draws the list; OnDestroy unsubscribes both handlers.
 * Refresh updates the labels, tab highlights and fetching indicator, while RefreshCate rebuilds
 * the item rows. While the list is empty, Update redoes both once the product fetch has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogStore : DialogBase
{
	public GameObject		PrefabItem;
	public GameObject		PrefabTake;

	public GameObject		RootItem;
	public GameObject		RootItemCov;
	
	public UIButtonMessage	UIBtnMsgBAG;
	public UIButtonMessage	UIBtnMsgCP;	
	public UIButtonMessage	UIBtnMsgGP;
	public UIButtonMessage	UIBtnMsgKEY;

	public GameObject		RootActivity;
	public UILabel			UILabelActivity;

	public GameObject		RootFetching;

	/// <summary>
	/// Current category key, compared against BAG, CP, GP and KEY.
	/// </summary>
	public string			m_cate;

	private List<ItemProduct> m_items				= new List<ItemProduct>();

	public void Create(string cate)
	{
		ProductManager.OnBuyResult			 		+= OnBuyResult;
		PlayerInfo.OnInfoUpdate				 		+= OnPlayerInfoUpdate;


		ProductManager.Instance.SubmitUpdateProduct();

		UIBtnMsgBAG.target			= gameObject;
		UIBtnMsgBAG.functionName	= "OnClickBAG";

		UIBtnMsgCP.target			= gameObject;
		UIBtnMsgCP.functionName		= "OnClickCP";

		UIBtnMsgGP.target			= gameObject;
		UIBtnMsgGP.functionName		= "OnClickGP";

		UIBtnMsgKEY.target			= gameObject;
		UIBtnMsgKEY.functionName	= "OnClickKEY";

		m_cate						= cate;

		Refresh();
		RefreshCate();
	}

	void OnDestroy()
	{
		PlayerInfo.OnInfoUpdate						-= OnPlayerInfoUpdate;
		ProductManager.OnBuyResult 					-= OnBuyResult;
	}

	public override void Update()
	{
		base.Update();

		// Rebuilds while no row exists and the fetch has finished, so a list drawn before the
		// products arrived gets filled in.
		if(m_items.Count == 0 && ProductManager.Instance.IsFetch)
		{
			Refresh();
			RefreshCate();
		}
	}

	public void RefreshCate()
	{
		// The CP list waits for the fetch; meanwhile the fetching indicator set in Refresh is
		// shown instead.
		if(ProductManager.Instance.IsFetch == false && m_cate == "CP")
			return;

		// Rows get a 0.25 s enter delay only when they replace an earlier list, so the very first
		// draw appears at once.
		bool _anim		= m_items.Count == 0 ? false : true;

		for(int i = 0; i < m_items.Count; i++)
		{
			m_items[i].Leave();
		}
		m_items.Clear();

		List<ProductManager.Product> prss = new List<ProductManager.Product>();
		foreach(ProductManager.Product _pr in ProductManager.Instance.Products.Values)
		{
			if(_pr.Cate == m_cate)
			{
				prss.Add(_pr);
			}
		}
		for(int i = 0; i < prss.Count; i++)
		{
			GameObject _go				= Common.CreateObject(PrefabItem,RootItem);
			// Rows stack downward 125 units apart: row 2 sits at y = -250.
			_go.transform.localPosition	= new Vector3(0,-i*125,0);
			ItemProduct _ip				= _go.GetComponent<ItemProduct>();
			_ip.Create(prss[i]);
			_ip.Enter(_anim == true ? 0.25f:0.0f);
			m_items.Add(_ip);
		}

		// The KEY category appends one extra row below the products, built from the RootItemCov
		// object with the ExNum key.
		if(m_cate == "KEY") {
			GameObject _go				= Common.CreateObject(RootItemCov,RootItem);
			_go.transform.localPosition	= new Vector3(0,-prss.Count*125,0);
			ItemProduct _ip				= _go.GetComponent<ItemProduct>();
			_ip.Create("ExNum");
			_ip.Enter(_anim == true ? 0.25f:0.0f);
			m_items.Add(_ip);
		}
	}

	private static int CompareProduct(ProductManager.Product sk0,ProductManager.Product sk1)
	{
		return string.Compare(sk0.Key,sk1.Key);
	}

	void Refresh()
	{
		// The activity banner shows only on the CP tab while FillMoney is zero.
		if(PlayerInfo.Instance.FillMoney == 0 && m_cate == "CP") {
			RootActivity.SetActive(true);
			UILabelActivity.text	= Localization.instance.Get("UI_Activity_0");
		}
		else {
			RootActivity.SetActive(false);
			UILabelActivity.text	= Localization.instance.Get("UI_Activity_1");
		}

		foreach(ItemProduct _itmp in m_items) {
			_itmp.Refresh();
		}

		UIBtnMsgBAG.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName	= string.Equals(m_cate,"BAG",System.StringComparison.Ordinal) == true 	? "BG_2" : "BG_1";
		UIBtnMsgCP.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName		= string.Equals(m_cate,"CP",System.StringComparison.Ordinal) == true 	? "BG_2" : "BG_1";
		UIBtnMsgGP.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName		= string.Equals(m_cate,"GP",System.StringComparison.Ordinal) == true 	? "BG_2" : "BG_1";
		UIBtnMsgKEY.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName	= string.Equals(m_cate,"KEY",System.StringComparison.Ordinal) == true 	? "BG_2" : "BG_1";


		
		RootFetching.SetActive(ProductManager.Instance.IsFetch == false && m_cate == "CP");
	}
	
	void OnPlayerInfoUpdate()
	{
		Refresh();
	}
	
	void OnClickBAG()
	{
		m_cate = "BAG";
		RefreshCate();
		Refresh();
	}
	
	void OnClickCP()
	{
		m_cate = "CP";
		RefreshCate();
		Refresh();
	}
	
	void OnClickGP()
	{
		m_cate = "GP";
		RefreshCate();
		Refresh();
	}

	void OnClickKEY()
	{	
		m_cate = "KEY";
		RefreshCate();
		Refresh();
	}

	/// <summary>
	/// On success opens a take dialog with the granted gp, cp, key and stuffs. On failure shows the
	/// localized failure text followed by the error for 4 seconds.
	/// </summary>
	void OnBuyResult(string k,bool ret,string error,int gp,int cp,int key,Dictionary<string,int> stuffs)
	{
		if(ret)
		{
			GameObject _go	= Common.CreateObject(PrefabTake,gameObject);
			_go.GetComponent<DialogMissionListTake>().Create(gp,cp,key,0,stuffs);
		}
		else
		{
			string _text  = string.Empty;
			_text										+= Localization.instance.Get("UI_BuyFailed");
			_text										+= error;

			Common.Instance.MsgBox(_text,4.0f);

		}
	}
}
