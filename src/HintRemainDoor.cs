using UnityEngine;

public class HintRemainDoor : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
	}

	private void Update()
	{
		int num = 0;
		SpawnDoor[] array = FightGenerator.Instance.SpawnDoors;
		foreach (SpawnDoor spawnDoor in array)
		{
			// Counts only doors still present and not in the Dead state.
			if (!(spawnDoor == null) && spawnDoor.GetComponent<Creature>().CurState != Creature.State.Dead)
			{
				num++;
			}
		}
		this.UILableBatch.text = num.ToString();
	}
}
