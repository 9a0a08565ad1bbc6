/*
 * Shows one achievement in the UI: Create stores it, looks up its saved record, fills icon, head
 * and brief, then RefreshState sets description, flags, glows and progress. Both PlayerInfo
 * achievement events reach OnAchieveUpdate until OnDestroy removes the handlers.
 */
using UnityEngine;

public class AchieveDisp : MonoBehaviour {
	public AchieveBase Achieve;
	public PlayerInfo.AchieveInfo AchInfo;

	public UISprite UISpriteIcon;
	public UILabel UILableHead;
	public UILabel UILableDesc;
	public UILabel UILableBrief;
	public UISprite[] FinishFlag;
	public UISprite[] FinishFlagGlow;

	public GameObject RootProg;
	public UILabel UILabelProgValue;
	public UISprite UISpriteProgValue;

	public GameObject RootHint;

	public void Create(AchieveBase ach){
		PlayerInfo.OnAchieveUpdate += this.OnAchieveUpdate;
		PlayerInfo.OnAchieveTake += this.OnAchieveUpdate;
		Achieve = ach;

		// AchInfo stays null when nothing is saved under the key, which later code treats as no
		// progress.
		PlayerInfo.Instance.AchieveInfos.TryGetValue(Achieve.Key, out AchInfo);

		if(UISpriteIcon!=null){
			UISpriteIcon.spriteName = Achieve.IconKey;
			UISpriteIcon.MakePixelPerfect();
		}

		if(UILableHead != null){
			string head_txt = Localization.instance.Get(Achieve.Key + "_Head");
			if(head_txt.Contains("&")){
				// The & placeholder gets BaseBreifValue + IncreBreifValue * FinishStage: base 10,
				// increment 5 and stage 2 give 20.
				UILableHead.text = StringHelper.ParseKeyString( head_txt, (Achieve.BaseBreifValue + Achieve.IncreBreifValue*Achieve.FinishStage).ToString() );
			}else{
				UILableHead.text = head_txt;
			}
		}

		if(UILableBrief!=null){
			if(Achieve.BriefKey != null){
				UILableBrief.text = Localization.instance.Get(Achieve.BriefKey);
			}else{
				UILableBrief.gameObject.SetActive(false);
			}
		}

		RefreshState();
	}
	
	void OnDestroy(){
		PlayerInfo.OnAchieveTake -= this.OnAchieveUpdate;
		PlayerInfo.OnAchieveUpdate -= this.OnAchieveUpdate;
	}

	void Update () {
	
	}

	#region Interface
	public void RefreshState(){
		RefreshHint();

		if(UILableDesc != null){
			string desc_txt = Localization.instance.Get(Achieve.Key + "_Desc");
			if(desc_txt.Contains("&") && Achieve.CountTable != null){
				// Counts are wrapped in color tags: stage 0 shows CountTable[0] alone, stage 3
				// shows CountTable[2] alone, and other stages show the reached and next counts, so
				// {10, 50, 100} at stage 1 shows 10~50.
				if(Achieve.FinishStage == 0 ){
					string color_start = "[999999]"+Achieve.CountTable[Achieve.FinishStage]+"[-]";
					UILableDesc.text = StringHelper.ParseKeyString( desc_txt, color_start);
				}else if(Achieve.FinishStage == 3 ){
					string color_start = "[00ff00]"+Achieve.CountTable[Achieve.FinishStage-1]+"[-]";
					UILableDesc.text = StringHelper.ParseKeyString( desc_txt, color_start);
				}else{
					string color_start = "[00ff00]"+Achieve.CountTable[Achieve.FinishStage-1]+"[-]";
					string color_end = "[999999]"+Achieve.CountTable[Achieve.FinishStage]+"[-]";
					UILableDesc.text = StringHelper.ParseKeyString( desc_txt, color_start + "~" + color_end);
				}
			}else{
				UILableDesc.text = desc_txt;
			}
		}

		for(int i=0; i<FinishFlag.Length; i++){
			FinishFlag[i].spriteName = i < Achieve.FinishStage ? "CP" : "CP_D";
		}

		for(int i=0;i<FinishFlagGlow.Length;i++){
			// A glow marks stages reached but not yet taken: FinishStage 3 with TakeCount 1 lights
			// glow indices 1 and 2.
			FinishFlagGlow[i].gameObject.SetActive(AchInfo!=null && i<Achieve.FinishStage && !(i < AchInfo.TakeCount));
		}

		if(RootProg != null){
			RootProg.SetActive( Achieve.CountTable != null );
			if(RootProg.activeSelf ){
				if(AchInfo==null){
					UILabelProgValue.text = "0%";
					UISpriteProgValue.fillAmount = 0.0f;
				}else{
					float prog = 0.0f;
					// All stages done fills the bar; otherwise it is the saved count over the
					// current stage's target, so Param 30 against 50 shows 60%.
					if(Achieve.FinishStage >= Achieve.CountTable.Length){
						prog = 1.0f;
					}else{ 
						prog = AchInfo.Param / (float)Achieve.CountTable[Achieve.FinishStage];
					}
					UILabelProgValue.text = ((int)(prog * 100.0f)).ToString() + "%";
					UISpriteProgValue.fillAmount = prog;
				}
			}
		}
	}

	void RefreshHint(){
		if(RootHint != null){
			// The hint shows while fewer stages are taken than the saved record has finished.
			bool active = AchInfo != null && AchInfo.TakeCount < AchInfo.FinishStage;
			RootHint.SetActive(active);
		}

		for(int i=0;i<FinishFlagGlow.Length;i++){
			FinishFlagGlow[i].gameObject.SetActive(AchInfo!=null && i < Achieve.FinishStage && !(i < AchInfo.TakeCount));
		}
	}
	#endregion

	void OnClickTake(){
	}

	void OnAchieveUpdate( string k ){
		// Only a matching key refreshes, and only the hint and glows, not the description or
		// progress.
		if( AchInfo != null && k == AchInfo.Key ){
			RefreshHint();
		}
	}
}
