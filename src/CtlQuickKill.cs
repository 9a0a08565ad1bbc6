using UnityEngine;

/// <summary>
/// Counts the monsters killed in a streak for TipQuickKill and ExtQuickKill. Each kill adds one
/// and restarts the StreakTime window (the five seconds that TipQuickKill shows draining); when the
/// window runs out with no new kill, the streak ends and CurKilled drops back to 0.
/// OnKilledUpdate is raised whenever CurKilled changes. Instance is set in Awake and cleared in
/// OnDestroy.
/// </summary>
public class CtlQuickKill : MonoBehaviour
{
	public static CtlQuickKill Instance;

	public delegate void DgtKilledUpdate();
	public DgtKilledUpdate OnKilledUpdate;

	public float StreakTime = 5.0f;

	private int m_cur_killed = 0;
	private float m_stay_counter = 0.0f;

	public int CurKilled
	{
		get { return m_cur_killed; }
	}

	void Awake()
	{
		Instance = this;
		Creature.OnStaticDead += OnCreatureDead;
	}

	void OnDestroy()
	{
		Creature.OnStaticDead -= OnCreatureDead;
		Instance = null;
	}

	void Update()
	{
		if (m_cur_killed > 0)
		{
			m_stay_counter += Time.deltaTime;
			if (m_stay_counter > StreakTime)
			{
				SetKilled(0);
			}
		}
	}

	private void OnCreatureDead(Creature crt)
	{
		// Monsters are camp 0; spawn doors, blockers and the player's side do not count.
		if (crt.Camp != 0 || crt.tag != "Monster")
			return;

		SetKilled(m_cur_killed + 1);
	}

	private void SetKilled(int count)
	{
		m_cur_killed = count;
		m_stay_counter = 0.0f;

		if (OnKilledUpdate != null)
			OnKilledUpdate();
	}
}
