/*
 * Dims the screen with a background texture while the vehicle is dialing. Each frame the alpha
 * moves toward TargetAlpha, or toward 0, by FadeTime times the fixed time step; e.g. 0.5 with a
 * 0.02 step is 0.01 per frame. The texture is deactivated at 0.
 */
using UnityEngine;

public class ScreenPause : MonoBehaviour {
    public UITexture UITextureBG;
    public float FadeTime = 0.5f;
    public float TargetAlpha = 0.25f;

    private float m_cur_alpha;
    private float m_tgt_alpha;

    void Start() {
    }

    void Update() {
        if (Vehicle.Instance.IsDialing)
        {
            m_tgt_alpha = TargetAlpha;
        }
        else
        {
            m_tgt_alpha = 0;
        }

        m_cur_alpha = Mathf.MoveTowards(m_cur_alpha, m_tgt_alpha, Time.fixedDeltaTime * FadeTime);
        if (m_cur_alpha <= 0) {
            if (UITextureBG.gameObject.activeSelf) {
                UITextureBG.gameObject.SetActive(false);
            }
        } else {
            if (!UITextureBG.gameObject.activeSelf) {
                UITextureBG.gameObject.SetActive(true);
            }
        }
        
        if (UITextureBG.gameObject.activeSelf)
        {
            UITextureBG.alpha = m_cur_alpha;
        }
    }
}
