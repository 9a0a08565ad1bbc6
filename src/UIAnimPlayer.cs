/*
 * Replays a sprite animation at random intervals: Start and each replay draw a delay between
 * RandSecMin and RandSecMax seconds (2 to 5 by default). With AutoDispear set, the sprite's alpha
 * is 0 whenever the animation is not playing.
 */
using UnityEngine;

public class UIAnimPlayer : MonoBehaviour
{
    public UISpriteAnimation UISpriteAnim;
    float m_counter = 0;
    public float RandSecMin = 2;
    public float RandSecMax = 5;
    public bool AutoDispear = true;
    // Use this for initialization
    void Start()
    {
        m_counter = Random.Range(RandSecMin,RandSecMax);
    }

    // Update is called once per frame
    void Update()
    {
        m_counter -= Time.deltaTime;
        if (m_counter <= 0)
        {
            this.GetComponent<UISprite>().alpha = 1;
            UISpriteAnim.enabled = true;
            UISpriteAnim.Reset();

            m_counter = Random.Range(RandSecMin,RandSecMax);
        }

        if (AutoDispear)
        {
            if (!UISpriteAnim.isPlaying)
            {
                this.GetComponent<UISprite>().alpha = 0;
            }
        }
    }
}
