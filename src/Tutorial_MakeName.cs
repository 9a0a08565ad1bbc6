/*
 * Opens the name-entry dialog on every world-map entry while any city is cleared and Username is
 * empty, so it comes back until a name is set.
 */
using UnityEngine;

public class Tutorial_MakeName : TutorialBase
{
	public GameObject PrefabDlgMakeName;


	// Use this for initialization
	void Start () {
		DialogBase.OnStaticEnter+=new DialogBase.DgtEnter(OnDialogWorldEnter);
	}
	
	void OnDestroy() {
		DialogBase.OnStaticEnter-=new DialogBase.DgtEnter(OnDialogWorldEnter);
	}
	
	// Update is called once per frame
	void Update () {
	}


	void OnDialogWorldEnter(DialogBase dlg) {
		if(dlg is DialogWorld && PlayerInfo.Instance.HasAnyCityClear() && PlayerInfo.Instance.Username==string.Empty) {
			GameObject go=Common.CreateObject(PrefabDlgMakeName,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_MakeName>().Create();
		}
	}
}
