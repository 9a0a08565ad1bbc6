/*
 * Shows one-shot explanation masks when the first spawn batch starts on particular levels, as long
 * as the "Boss" level of "YC" has not been cleared. Each case takes a pause count, shows a full
 * mask with its localized text, sets its own PlayerPrefs flag and waits for a mask click.
 * OnClickMask then releases the pause count, removes the mask and unsubscribes.
 */
using UnityEngine;

public class Tutorial_TeachBall : TutorialBase
{
	public Tutorial_TeachBall()
	{}
	
	// Use this for initialization
	void Start ()
	{
		// A nonzero clear mask for that level switches the whole object off, so none of these tips
		// show after it.
		if(PlayerInfo.Instance.GetLevelClearMask("YC", "Boss") != 0)
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			SpawnPoint.OnStaticBatchStart += OnBatchStart;
		}
	}
	
	void OnDestroy()
	{
		SpawnPoint.OnStaticBatchStart -= OnBatchStart;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// The cases by parent and level key are "THD" "06" and "08", "DJS" "07", and "XL" "03" and
	/// "07"; each fires only on Batches[0] and only while its own flag is 0.
	/// </summary>
	void OnBatchStart(SpawnBatch sb)
	{
		if(PlayerInfo.Instance.CurLevel.Parent.Key == "THD")
		{
			if(PlayerInfo.Instance.CurLevel.Key == "06")
			{
				if(sb == SpawnPoint.Instance.Batches[0] && PlayerPrefs.GetInt("Tutorial_AmorBreak", 0) == 0)
				{
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get ("Tutorial_AmorBreak"));
					MaskUI.OnStaticClick += OnClickMask;
					
					PlayerPrefs.SetInt("Tutorial_AmorBreak", 1);
				}
			}
			else if(PlayerInfo.Instance.CurLevel.Key == "08")
			{
				if(sb == SpawnPoint.Instance.Batches[0] && PlayerPrefs.GetInt("Tutorial_Dizzy", 0) == 0)
				{
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get ("Tutorial_Dizzy"));
					MaskUI.OnStaticClick += OnClickMask;
					
					PlayerPrefs.SetInt("Tutorial_Dizzy", 1);
				}
			}
		}
		else if(PlayerInfo.Instance.CurLevel.Parent.Key == "DJS")
		{
			if(PlayerInfo.Instance.CurLevel.Key == "07")
			{
				if(sb == SpawnPoint.Instance.Batches[0] && PlayerPrefs.GetInt("Tutorial_Crazy", 0) == 0)
				{
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get ("Tutorial_Crazy"));
					MaskUI.OnStaticClick += OnClickMask;
					
					PlayerPrefs.SetInt("Tutorial_Crazy", 1);
				}
			}
		}
		else if(PlayerInfo.Instance.CurLevel.Parent.Key == "XL")
		{
			if(PlayerInfo.Instance.CurLevel.Key == "03")
			{
				if(sb == SpawnPoint.Instance.Batches[0] && PlayerPrefs.GetInt("Tutorial_Stone", 0) == 0)
				{
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get ("Tutorial_Stone"));
					MaskUI.OnStaticClick += OnClickMask;
					
					PlayerPrefs.SetInt("Tutorial_Stone", 1);
				}
			}
			else if(PlayerInfo.Instance.CurLevel.Key == "07")
			{
				if(sb == SpawnPoint.Instance.Batches[0] && PlayerPrefs.GetInt("Tutorial_CorpsExplode", 0) == 0)
				{
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get ("Tutorial_CorpsExplode"));
					MaskUI.OnStaticClick += OnClickMask;
					
					PlayerPrefs.SetInt("Tutorial_CorpsExplode", 1);
				}
			}
		}
	}
	
	void OnClickMask()
	{
		Common.Instance.PauseCounter--;
		Common.Instance.DisableMask();
		// Unsubscribing here keeps later mask clicks from releasing a pause count this class no
		// longer holds.
		MaskUI.OnStaticClick -= OnClickMask;		
	}
}
