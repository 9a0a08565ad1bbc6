/*
 * Exposes the last awakened instance through Instance; any instance's destruction sets it to null.
 */
using UnityEngine;

public class TranslateTarget : MonoBehaviour
{
    public static TranslateTarget Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
