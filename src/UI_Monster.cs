/*
 * Info dialog for a monster: form animation, name, stacked text lines from localization, four
 * attribute bars and best-ball icons. Create fills the UI, enables the mask, increments
 * Common.PauseCounter, hooks OnClick and enters. OnClick reverses the hook, the mask and the
 * counter, then leaves. This keeps PauseCounter balanced as long as each Create is followed by one
 * click.
 */
using UnityEngine;

public class UI_Monster : DialogBase
{
	MonsterDB.Monster Monster;

	public UILabel UILabelName;
	public UISprite UISpriteAttribHP;
	public UISprite UISpriteAttribArmor;
	public UISprite UISpriteAttribSpeed;
	public UISprite UISpriteAttribAtk;
	public UILabel[] UILabelPS;	// 0, 1, 2, 3

	public GameObject RootForm;

	public UISprite UISpritePuppet;
	public UISpriteAnimation UISpriteAnimPuppet;

	public GameObject RootBestBallAll;
	public GameObject[] RootBestBalls;
	public UISprite[] UISpriteBestBallsIcon;

	public void Create(MonsterDB.Monster mst)
	{
		Monster = mst;

		UpdateState();

		Common.Instance.EnableMask();
		Common.Instance.PauseCounter++;
		MaskUI.OnStaticClick += OnClick;

		Enter();
	}

	void OnDestroy()
	{

	}

	void UpdateState()
	{
		// Form
		GameObject objForm = Common.CreateObject(Resources.Load("Form/" + Monster.Key) as GameObject, RootForm);
		// The form animation is set to ignore Time.timeScale.
		objForm.GetComponent<CreatureForm>().UISpriteAnimForm.ignoreTimeScale = true;

		// Name
		UILabelName.text = Localization.instance.Get("Monster_" + Monster.Key);

		// Desc~
		int labIdx = 0;
		// labIdx and labOffsetY carry across the description, skill and ability loops, so the
		// lines fill UILabelPS in that order and stack downward.
		int labOffsetY = 0;
		// Each loop stops at the first missing index. For example, if Desc_1 and Desc_2 exist but
		// Desc_3 does not, two lines are added. The total across all three loops must fit in
		// UILabelPS.
		for (int i = 1; i < 99; i++)
		{
			if (!Localization.instance.Has("Monster_Desc_" + i + "_" + Monster.Key))
			{
				break;
			}

			UILabelPS[labIdx].transform.localPosition = new Vector3(UILabelPS[labIdx].transform.localPosition.x, -labOffsetY, UILabelPS[labIdx].transform.localPosition.z);
			UILabelPS[labIdx].text = Localization.instance.Get("Monster_Desc_" + i + "_" + Monster.Key);
			UILabelPS[labIdx].color = new Color(0, 0, 0);
			labOffsetY += (int)(UILabelPS[labIdx].transform.localScale.y * UILabelPS[labIdx].relativeSize.y) + 10;
			labIdx++;
		}

		// Skill~
		for (int i = 1; i < 99; i++)
		{
			if (!Localization.instance.Has("Monster_Skill_" + i + "_" + Monster.Key))
			{
				break;
			}

			UILabelPS[labIdx].transform.localPosition = new Vector3(UILabelPS[labIdx].transform.localPosition.x, -labOffsetY, UILabelPS[labIdx].transform.localPosition.z);
			UILabelPS[labIdx].text = Localization.instance.Get("Monster_Skill_" + i + "_" + Monster.Key);
			// Colour marks the kind of line: descriptions black, skills purple, abilities
			// orange-red.
			UILabelPS[labIdx].color = new Color(0.32f, 0, 0.57f);
			labOffsetY += (int)(UILabelPS[labIdx].transform.localScale.y * UILabelPS[labIdx].relativeSize.y) + 10;
			labIdx++;
		}

		// Ability
		for (int i = 1; i < 99; i++)
		{
			if (!Localization.instance.Has("Monster_Ability_" + i + "_" + Monster.Key))
			{
				break;
			}

			UILabelPS[labIdx].transform.localPosition = new Vector3(UILabelPS[labIdx].transform.localPosition.x, -labOffsetY, UILabelPS[labIdx].transform.localPosition.z);
			UILabelPS[labIdx].text = Localization.instance.Get("Monster_Ability_" + i + "_" + Monster.Key);
			UILabelPS[labIdx].color = new Color(0.8f, 0.18f, 0);
			labOffsetY += (int)(UILabelPS[labIdx].transform.localScale.y * UILabelPS[labIdx].relativeSize.y) + 10;
			labIdx++;
		}

		// Other
		for (int i = labIdx; i < 4; i++)
		{
			// Blanks the labels that are left, up to index 3; labIdx advances together with i.
			UILabelPS[labIdx].text = string.Empty;
			labIdx++;
		}

		// Attrib
		UISpriteAttribHP.fillAmount = Monster.LevelHP / 3.0f;
		// Each level is divided by 3, so level 3 fills the bar and level 2 fills about 0.67 of it.
		UISpriteAttribArmor.fillAmount = Monster.LevelArmor / 3.0f;
		UISpriteAttribSpeed.fillAmount = Monster.LevelSpeed / 3.0f;
		UISpriteAttribAtk.fillAmount = Monster.LevelAttack / 3.0f;

		// Best Balls
		int k = 0;
		// Activates one slot per best ball. BestBalls must not outnumber RootBestBalls or
		// UISpriteBestBallsIcon. The slots that are left are hidden below.
		for (k = 0; k < Monster.BestBalls.Length; k++)
		{
			RootBestBalls[k].SetActive(true);
			UISpriteBestBallsIcon[k].spriteName = Monster.BestBalls[k].ToString();
			UISpriteBestBallsIcon[k].MakePixelPerfect();
		}
		for (int i = k; i < RootBestBalls.Length; i++)
		{
			RootBestBalls[i].SetActive(false);
		}
		// With no best balls, the whole group is hidden.
		if (Monster.BestBalls.Length == 0)
		{
			RootBestBallAll.SetActive(false);
		}
	}

	void OnClick()
	{
		MaskUI.OnStaticClick -= OnClick;
		Common.Instance.DisableMask();
		Common.Instance.PauseCounter--;

		Leave();
	}
}
