/*
 * Holds one achievement's stage and count: Create loads them from PlayerInfo, and setting either
 * property writes both back through UpdateAchieve and raises a static event. Subclasses hook in
 * through the virtual lifecycle methods, and OnDestroy runs Inactive then Destroy.
 */
using UnityEngine;

public class AchieveBase : MonoBehaviour {
	public delegate void DgtAchieveFinish(AchieveBase ach);
	public static DgtAchieveFinish OnAchieveFinish;

	public delegate void DgtAchieveParamChange(AchieveBase ach, int prev, int curt);
	public static DgtAchieveParamChange OnAchieveParamChange;

	public string Key;
	public string IconKey;
	public string BriefKey;
	public string Cate;
	public float BaseBreifValue;
	public float IncreBreifValue = 1;
	public int[] CountTable;

	private int m_finish_stage;
	public int FinishStage { get{
			return m_finish_stage;
		}set{
			// The finish event fires only when the stage rises; the same or a lower stage is still
			// written.
			bool trigger = m_finish_stage < value;
			m_finish_stage = value;
			PlayerInfo.Instance.UpdateAchieve(Key, value, Param);
			if(trigger && OnAchieveFinish!=null){
				OnAchieveFinish(this);
			}
		}
	}

	private int m_param;
	public int Param { get{
			return m_param;
		}set{
			int prev = m_param;
			m_param = value;

			// AutoSave is off only for this update and then restored to its prior value.
			bool autosave_back = PlayerInfo.Instance.AutoSave;
			PlayerInfo.Instance.AutoSave = false;
			PlayerInfo.Instance.UpdateAchieve(Key, FinishStage, value);
			PlayerInfo.Instance.AutoSave = autosave_back;

			if(OnAchieveParamChange!=null) OnAchieveParamChange(this, prev, m_param); 
		}
	}


	public virtual void Create(){
		//from playerinfo
		if(PlayerInfo.Instance.AchieveInfos.ContainsKey(Key)){
			var ach_info = PlayerInfo.Instance.AchieveInfos[Key];
			// Sets backing fields so loading neither writes back nor raises events.
			m_finish_stage = ach_info.FinishStage;
			m_param = ach_info.Param;
		}
	}

	public virtual void Destroy(){
	}

	public virtual void Active(){
	}

	public virtual void Inactive(){
	}

	void Start () {
		
	}

	void OnDestroy(){
		Inactive();
		Destroy();
	}
	
	void Update () {
	
	}
}
