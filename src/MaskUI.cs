/*
 * Dims the screen around one rectangular target by placing four colour-tinted strips (top, bottom,
 * left, right) around it, plus a centre texture over the target itself. Create must run first,
 * because it builds the strips and the centre texture that Build later positions and tints. A
 * click on any strip reaches MaskUnit, then this class's OnClick, then the shared OnStaticClick
 * delegate. A click on a target button passed to Build goes to OnTargetClick, which asks Common to
 * disable the mask.
 */
using UnityEngine;

public class MaskUI : MonoBehaviour
{
    public Shader ShaderBG;
    public Texture TextureBG, TextureCT;
    public GameObject RootIndirecate;
    public GameObject RootMsgBox;
    public UILabel UILabelMsgBox;
   
    private UITexture m_tex_ct;
    /// <summary>
    /// Indexed by the Anchor value cast to int, so entry 0 is Top and entry 3 is Right.
    /// </summary>
    private UITexture[] m_texs = new UITexture[4];
    private BoxCollider[] m_clds = new BoxCollider[4];
   

    public delegate void DgtClick();
    /// <summary>
    /// Static, so every MaskUI instance invokes the same handler on a strip click.
    /// </summary>
    public static DgtClick OnStaticClick;
    
    private enum Anchor
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public void Create()
    {
        for (int i = 0; i < 4; i++) {
            GameObject go = new GameObject(((Anchor)i).ToString());
            go.layer = 11;
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            // A unit collider, presumably scaled with the GameObject, so the strip's click area
            // follows its visible size.
            m_clds[i] = go.gameObject.AddComponent<BoxCollider>();
            m_clds[i].center = Vector3.zero;
            m_clds[i].size = Vector3.one;

            m_texs[i] = go.AddComponent<UITexture>();
            m_texs[i].mainTexture = TextureBG;
            m_texs[i].shader = ShaderBG;

            go.AddComponent<MaskUnit>();
        }

        GameObject go_ct = new GameObject("CT");
        go_ct.layer = 11;
        go_ct.transform.parent = transform;
        go_ct.transform.localPosition = Vector3.zero;
        go_ct.transform.localScale = Vector3.one;

        m_tex_ct = go_ct.AddComponent<UITexture>();
        m_tex_ct.mainTexture = TextureCT;
        m_tex_ct.shader = ShaderBG;
        
    }

    void Update()
    {

    }

    public void Build(UIButton btn, Color clr,float alpha, string msg)
    {
        UIButtonMessage ubm = btn.gameObject.AddComponent<UIButtonMessage>();
        ubm.target = gameObject;
        ubm.functionName = "OnTargetClick";

        // The button's world position is converted into the parent's space, because Build assigns
        // it to transform.localPosition. The button's collider size becomes the size of the target
        // rectangle.
        Build(transform.parent.InverseTransformPoint(btn.transform.position), btn.GetComponent<BoxCollider>().size, clr, alpha, true, msg);
    }

    public void Build(Vector3 pos, Vector2 sz, Color clr,float alpha, bool show_dir, string msg)
    {
        transform.localPosition = pos;

        RootMsgBox.gameObject.SetActive(msg != null);
        if (msg != null) {
            UILabelMsgBox.text = msg;         

            if (pos.y < 0) {
                // A target below centre (y < 0) gets the box 150 units above its own height;
                // otherwise the box goes below. The x value is the negated mask x.
                RootMsgBox.transform.localPosition = new Vector3(-transform.localPosition.x, sz.y + 150, RootMsgBox.transform.localPosition.z);
                
            } else {
                RootMsgBox.transform.localPosition = new Vector3(-transform.localPosition.x, -sz.y- 150 , RootMsgBox.transform.localPosition.z);
                
            }
        }

        // A zero width means there is no target. The centre, top and bottom pieces are hidden, and
        // the left and right strips meet at x = 0 to cover the whole screen.
        if (sz.x == 0) {
            m_tex_ct.gameObject.SetActive(false);
        } else {
            m_tex_ct.color = clr;
            m_tex_ct.alpha = alpha;

            m_tex_ct.transform.localPosition = Vector3.zero;
            m_tex_ct.transform.localScale = new Vector3(sz.x, sz.y, 1f);
            m_tex_ct.gameObject.SetActive(true);
        }

        for (int i = 0; i < 4; i++) {
            UITexture tex = m_texs[i];
            tex.color = clr;
            tex.alpha = alpha;
            
            switch ((Anchor)i) {
                case Anchor.Top:
                    if (sz.x == 0) {
                        tex.gameObject.SetActive(false);
                    } else {
                        tex.gameObject.SetActive(true);
                        // This places the strip's lower edge on the target's top edge. For
                        // example, with sz.y = 100 and ScreenMaxSize.y = 640, the centre is at 690
                        // and the height is 1280, so the lower edge is at 50.
                        tex.transform.localPosition = new Vector3(0, sz.y / 2 + Common.Instance.ScreenMaxSize.y, 1);
                        tex.transform.localScale = new Vector3(sz.x, Common.Instance.ScreenMaxSize.y * 2, 1);
                    }
                    break;
                case Anchor.Bottom:
                    if (sz.x == 0) {
                        tex.gameObject.SetActive(false);
                    } else {
                        tex.gameObject.SetActive(true);
                        tex.transform.localPosition = new Vector3(0, -sz.y / 2 - Common.Instance.ScreenMaxSize.y, 1);
                        tex.transform.localScale = new Vector3(sz.x, Common.Instance.ScreenMaxSize.y * 2, 1);
                    }
                    break;
                case Anchor.Left:
                    // The right edge sits at -sz.x/2 and the strip is full height, so the left and
                    // right strips together cover every corner the top and bottom strips miss.
                    tex.transform.localPosition = new Vector3(-sz.x / 2 - Common.Instance.ScreenMaxSize.x, 0, 1);
                    tex.transform.localScale = new Vector3(Common.Instance.ScreenMaxSize.x * 2, Common.Instance.ScreenMaxSize.y * 2, 1);
                    break;
                case Anchor.Right:
                    tex.transform.localPosition = new Vector3(sz.x / 2 + Common.Instance.ScreenMaxSize.x, 0, 1);
                    tex.transform.localScale = new Vector3(Common.Instance.ScreenMaxSize.x * 2, Common.Instance.ScreenMaxSize.y * 2, 1);
                    break;
            }                      
        }

        if (!show_dir) {
            RootIndirecate.SetActive(false);
        } else {
            RootIndirecate.SetActive(true);

            // The indicator's local y sign and its vertical flip follow the sign of the mask's
            // world y.
            RootIndirecate.transform.localPosition = new Vector3(RootIndirecate.transform.localPosition.x, transform.position.y < 0 ? Mathf.Abs(RootIndirecate.transform.localPosition.y) : -Mathf.Abs(RootIndirecate.transform.localPosition.y), RootIndirecate.transform.localPosition.z);
            RootIndirecate.transform.localScale = new Vector3(1f, transform.position.y < 0 ? 1f : -1f, 1f);
        }

    }

    void OnTargetClick()
    {
        Common.Instance.DisableMask();
    }

    void OnClick()
    {
        if (OnStaticClick != null) {
            OnStaticClick();
        }
    }
}
