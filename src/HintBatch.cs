/*
 * Shows spawn progress as "current/total" batches, refreshed every frame from SpawnPoint.
 */
using UnityEngine;

public class HintBatch : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
		this.UILableBatch.text = string.Empty;
	}

	private void Update()
	{
		this.UILableBatch.text = SpawnPoint.Instance.IndexBatch.ToString() + "/" + SpawnPoint.Instance.Batches.Count.ToString();
	}
}
