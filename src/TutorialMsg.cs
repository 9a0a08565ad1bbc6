using UnityEngine;

/// <summary>
/// Paces tutorial spawn batches. Each finished batch pauses the spawner. While it is paused and no
/// message is shown, the component waits until no living camp-0 creature remains and then shows a
/// message. Clicking the message loads the "World" scene if every batch is over, or unpauses and
/// starts the next batch, and then removes the message.
/// </summary>
public class TutorialMsg : MonoBehaviour {

    public GameObject PrefabItemMsg;

    private GameObject m_item_msg;

    void Start ()
    {
        if (SpawnPoint.Instance != null)
        {
            SpawnPoint.Instance.OnBatchOver += OnBatchOver;
        }
	}
	
	void Update ()
    {
        // Checking m_item_msg keeps only one message on screen during a pause.
        if (SpawnPoint.Instance != null && SpawnPoint.Instance.Pause && m_item_msg == null)
        {
            bool is_all_dead = true;
            Creature[] crts = CameraHandle.Instance.GetComponentsInChildren<Creature>();
            foreach (Creature crt in crts)
            {
                // Only camp-0 creatures count, and if none exist the flag stays true and the
                // message appears at once.
                if (crt.CurState != Creature.State.Dead && crt.Camp == 0)
                {
                    is_all_dead = false;
                    break;
                }
            }

            if (is_all_dead)
            {
                m_item_msg = GameObject.Instantiate(PrefabItemMsg) as GameObject;
                m_item_msg.transform.parent = GUILayerAnchor.Instance.transform;
                m_item_msg.transform.localScale = Vector3.one;
                m_item_msg.transform.localPosition = Vector3.zero;
                // The button calls OnClick on this object by name, which is how the private method
                // gets called.
                m_item_msg.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
                m_item_msg.GetComponentInChildren<UIButtonMessage>().functionName = "OnClick";                
            }
        }
    }

    private void OnBatchOver(SpawnBatch sb)
    {
        SpawnPoint.Instance.Pause = true;
    }

    private void OnClick()
    {
        if (SpawnPoint.Instance.IsAllOver())
        {
            Application.LoadLevel("World");
        }
        else
        {
            // The spawner is unpaused before NextBatch is called.
            SpawnPoint.Instance.Pause = false;
            float duration;
            SpawnPoint.Instance.NextBatch(out duration);
        }
        
        GameObject.DestroyObject(m_item_msg);
    }
}
