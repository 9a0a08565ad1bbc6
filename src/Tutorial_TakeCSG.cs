/*
 * Guides the player through two steps, tracked by a stage value stored under Tutorial_TakeMission.
 * When the naming dialog closes while the world dialog is current, the button of city "THD" is
 * highlighted and the stage is set to 2. The next time a world dialog opens at stage 2, the stage
 * becomes 1 and the merchant's button is highlighted.
 */
using UnityEngine;

public class Tutorial_TakeCSG : TutorialBase
{
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_TakeCSG", 0) == 0)
		{
			DialogBase.OnStaticLeave += OnDialogMakeNameLeave;
			DialogBase.OnStaticEnter += OnDialogWorldEnter;
		}
	}
	
	void OnDestroy()
	{
		DialogBase.OnStaticLeave -= OnDialogMakeNameLeave;
		DialogBase.OnStaticEnter -= OnDialogWorldEnter;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnDialogMakeNameLeave(DialogBase dlg)
	{
		if(dlg is UI_MakeName)
		{
			DialogWorld dw = SceneWorld.Instance.CurContent.GetComponent<DialogWorld>();
			// If the world dialog is not the current content, nothing is saved and the handler
			// stays subscribed for the next time a naming dialog closes.
			if(dw)
			{
				ItemCity ic = dw.FindItemCity("THD");
				string msg = Localization.instance.Get("Tutorial_TakeCSG");
				Common.Instance.EnableMask(ic.gameObject.GetComponentInChildren<UIButton>(), Color.black, 0.25f, msg);
				PlayerPrefs.SetInt("Tutorial_TakeCSG", 1);
				PlayerPrefs.SetInt("Tutorial_TakeMission", 2);
				DialogBase.OnStaticLeave -= OnDialogMakeNameLeave;
			}
		}
	}
	
	void OnDialogWorldEnter(DialogBase dlg)
	{
		if(dlg is DialogWorld && PlayerPrefs.GetInt("Tutorial_TakeMission", 0) == 2)
		{
			PlayerPrefs.SetInt("Tutorial_TakeMission", 1);
			DialogBase.OnStaticEnter -= OnDialogWorldEnter;
			ItemMerchant im = dlg.GetComponentInChildren<ItemMerchant>();
			UIButton btn = im.GetComponentInChildren<UIButton>();
			Common.Instance.EnableMask(btn, Color.black, 0.25f, Localization.instance.Get("Tutorial_ViewMerchant"));
		}
	}
}
