/*
 * Forwards a click on a mask strip to the parent MaskUI's OnClick.
 */
using UnityEngine;

public class MaskUnit : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    void OnClick () {
        transform.parent.gameObject.GetComponent<MaskUI>().SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
