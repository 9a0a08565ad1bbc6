/*
 * Exposes the scene's GhostLayer through a static Instance, which is set in Awake and cleared on
 * destroy.
 */
using UnityEngine;

public class GhostLayer : MonoBehaviour
{
	public static GhostLayer Instance;

	private void Awake()
	{
		GhostLayer.Instance = this;
	}

	private void OnDestroy()
	{
		GhostLayer.Instance = null;
	}
}
