/*
 * Counts spawn doors that still exist and are not dead, and shows that count every frame.
 */
using UnityEngine;

public class HintRemainDoor : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
	}

	private void Update()
	{
		int count = 0;
		foreach (SpawnDoor door in FightGenerator.Instance.SpawnDoors)
		{
			// A destroyed door reads as null and is skipped.
			if (door != null && door.GetComponent<Creature>().CurState != Creature.State.Dead)
			{
				count++;
			}
		}
		this.UILableBatch.text = count.ToString();
	}
}
