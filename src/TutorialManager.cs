using UnityEngine;

/// <summary>
/// Scene singleton; Instance is null once this object is destroyed.
/// </summary>
public class TutorialManager : MonoBehaviour {
	public static TutorialManager Instance;
	void Awake() {
		Instance = this;
	}
	void OnDestroy() {
		Instance = null;
	}
	public GameObject PrefabDlg;
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	}
}
