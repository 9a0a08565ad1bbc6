using UnityEngine;

public class GUILayerAnchor : MonoBehaviour
{
	public static GUILayerAnchor Instance;

  // Use this for initialization
  void Awake ()
	{
    // The last instance to wake wins.
    Instance = this;
	}

  /// <summary>
  /// Clears the static so callers see null after destruction.
  /// </summary>
  void OnDestroy()
  {
    Instance = null;
  }
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
