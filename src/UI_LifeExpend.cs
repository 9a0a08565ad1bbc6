/*
 * Shows a row of life stones for the current vehicle, plays an effect on one stone, then removes
 * itself. Start builds and lights the row and plays the appear tweens. When the first appear tween
 * finishes, the flag is set. Update then waits Delay seconds, plays the group 1 tweens on the
 * stone at index LifeCount, and starts the disappear tweens; the first of these destroys the
 * object when it finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_LifeExpend : MonoBehaviour
{
	float m_delay_counter;

	bool m_is_apear;
	public GameObject PrefabLifeNode;
	public int Interval = 50;
	public GameObject RootLife;
	public float Delay = 1f;
	List<GameObject> m_objs = new List<GameObject>();
	public UITweener[] UITweenApear;
	public UITweener[] UITweenDispear;

	void Start()
	{
		int nCount = PlayerInfo.Instance.GetVehicleLifeMax(PlayerInfo.Instance.CurVehicle);
		// s centres the row. For example, 5 nodes with Interval 50 give s = 100 and x positions
		// -100, -50, 0, 50, 100.
		int s = (int)((nCount - 1) * Interval * 0.5f);

		for (int i = 0; i < nCount; i++)
		{
			GameObject obj = Common.CreateObject(PrefabLifeNode, RootLife);
			obj.transform.localPosition = new Vector3(i * Interval - s, 0, 0);
			// Indices from 0 through LifeCount inclusive get the lit "Fade" child, so LifeCount 2
			// lights indices 0, 1 and 2. All other stones are dark.
			if (i <= PlayerInfo.Instance.VehicleInfos[PlayerInfo.Instance.CurVehicle].LifeCount)
			{
				foreach (UISprite sp in obj.GetComponentsInChildren<UISprite>())
				{
					if (sp.name == "Fade")
					{
						sp.spriteName = "MagicStone_L";
					}
					else
					{
						sp.spriteName = "MagicStone_D";
					}
					sp.MakePixelPerfect();
				}
			}
			else
			{
				foreach (UISprite sp in obj.GetComponentsInChildren<UISprite>())
				{
					sp.spriteName = "MagicStone_D";
					sp.MakePixelPerfect();
				}
			}
			m_objs.Add(obj);
		}

		foreach (UITweener tw in UITweenApear)
		{
			tw.Play(true);
			tw.Reset();
		}

		// Only the first appear tween reports completion, and that report gates the delay in
		// Update.
		UITweenApear[0].onFinished = OnApearFinish;
	}

	void Update()
	{
		if (m_is_apear)
		{
			m_delay_counter += Time.deltaTime;
			if (m_delay_counter >= Delay)
			{
				// Setting float.MinValue keeps the counter from reaching Delay again, so this
				// block runs once.
				m_delay_counter = float.MinValue;
				int nCount = PlayerInfo.Instance.GetVehicleLifeMax(PlayerInfo.Instance.CurVehicle);
				for (int i = 0; i < nCount; i++)
				{
					GameObject obj = m_objs[i];
					if (i == PlayerInfo.Instance.VehicleInfos[PlayerInfo.Instance.CurVehicle].LifeCount)
					{
						foreach (UITweener tween in obj.GetComponentsInChildren<UITweener>())
						{
							if (tween.tweenGroup == 1)
							{
								tween.Play(true);
								tween.Reset();
							}
						}
					}
				}

				foreach (UITweener tw in UITweenDispear)
				{
					tw.Play(true);
					tw.Reset();
				}

				UITweenDispear[0].onFinished = OnDispearFinish;
			}
		}
	}

	void OnApearFinish(UITweener ut)
	{
		m_is_apear = true;
	}

	void OnDispearFinish(UITweener tw)
	{
		DestroyObject(gameObject);
	}
}
