/*
 * Scrolls a UITexture by setting its uvRect offset to elapsed time times ScrollSpeed each frame.
 */
using UnityEngine;

public class UITextureScroll : MonoBehaviour
{
    public UITexture ScrollTexture;
    public Vector2 ScrollSpeed = Vector2.zero;
    private float m_counter;

    void Start()
    {
    }

    void Update()
    {
        m_counter += Time.deltaTime;

        if (ScrollTexture != null)
        {
            var cuv = ScrollTexture.uvRect;
            // The offset grows without bound: a speed of (0.5, 0) gives x = 2 after 4 s. Width and
            // height are kept.
            cuv.x = m_counter * ScrollSpeed.x;
            cuv.y = m_counter * ScrollSpeed.y;

            ScrollTexture.uvRect = cuv;
        }
    }
}
