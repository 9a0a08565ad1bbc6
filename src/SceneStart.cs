/*
 * Title screen. It shows one localized root, keeps the start music playing, and shifts a row of
 * objects each frame for a parallax effect driven by keys, device tilt and a looping curve. Play
 * compares the local game version with the server's before calling EnterGame. EnterGame either
 * loads saved progress into the world scene or initialises a new player and goes to the intro.
 */
using UnityEngine;

public class SceneStart : MonoBehaviour
{
    public static SceneStart Instance;
    public GameObject PrefabUpdateBox;

    public GameObject RootMyLogo;
    public GameObject RootCN;
    public GameObject RootEN;
    public GameObject RootKR;
    public GameObject RootAndroidCN;

    public UILabel UILabelDateTime;
    
    public float PerspectOrig;
    public float PerspectDist = 10.0f;
    public float PerspectWave = 50.0f;
    public GameObject[] PerspectObjs;
    public AnimationCurve AnimCurvePerspectVerticle;
    private float m_counter = 0.0f;
    private Vector3 m_accel = Vector3.zero;
    private Vector3[] m_persp_orig_pos = null;

    public UIButtonMessage UIBtnMsgPlay;

    void Awake()
    {
        Instance = this;

        RootMyLogo.SetActive(true);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // Base positions are captured once, so each frame's offsets apply to the original layout
        // and never pile up.
        m_persp_orig_pos = new Vector3[PerspectObjs.Length];
        for (int i = 0; i < PerspectObjs.Length; i++)
        {
            m_persp_orig_pos[i] = PerspectObjs[i].transform.localPosition;
        }

        UIBtnMsgPlay.target = gameObject;
        UIBtnMsgPlay.functionName = "OnClickPlay";

        RootKR.SetActive(false);
        RootEN.SetActive(false);
        RootCN.SetActive(false);
        RootAndroidCN.SetActive(false);
        // Korean and English both show the EN root, and any other language shows RootAndroidCN;
        // RootCN and RootKR stay hidden.
        if (Localization.instance.currentLanguage == "Korean")
        {
            RootEN.SetActive(true);
        }
        else if (Localization.instance.currentLanguage == "English")
        {
            RootEN.SetActive(true);
        }
        else
        {
            RootAndroidCN.SetActive(true);
        }
    }

    void Update ()
    {
        UILabelDateTime.text = Common.Instance.CurRealTime;
        m_counter += Time.deltaTime;

        if (!AudioManager.Instance.IsPlayMusic())
        {
            AudioManager.Instance.PlayMusic(AudioManager.MusicOrder.Start);
        }

        // A and D move m_accel.x by one unit per second. Without them, device tilt drives it at
        // four times the tilt's x value, in the opposite direction.
        if (Input.GetKey(KeyCode.A))
        {
            m_accel.x += Time.deltaTime;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            m_accel.x -= Time.deltaTime;
        }
        else
        {
            if (Input.acceleration.x > 0.0f)
            {
                m_accel.x -= Time.deltaTime * Input.acceleration.x * 4.0f;
            }
            else if (Input.acceleration.x < 0.0f)
            {
                m_accel.x -= Time.deltaTime * Input.acceleration.x * 4.0f;
            }
        }

        if (Input.GetKey(KeyCode.W))
        {
            m_accel.y += Time.deltaTime;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            m_accel.y -= Time.deltaTime;
        }
        else
        {
            if (Input.acceleration.y > -0.5f)
            {
                m_accel.y += Time.deltaTime * 0.6f;
            }
            else if (Input.acceleration.y < -0.5f)
            {
                m_accel.y -= Time.deltaTime * 0.6f;
            }
        }

        m_accel.x = Mathf.Clamp(m_accel.x, -1.0f, 1.0f);
        // The vertical value follows the curve on a five-second loop, because m_counter * 0.2
        // wraps at 1; for example, 7 seconds evaluates the curve at 0.4.
        m_accel.y = AnimCurvePerspectVerticle.Evaluate(m_counter * 0.2f % 1.0f);

        for (int i = 0; i < PerspectObjs.Length; i++)
        {
            Vector3 lp = Vector3.zero;
            lp = m_accel;

            // Each object's weight is its index distance from PerspectOrig divided by
            // PerspectDist, clamped to ±1. For example, with PerspectOrig 2 and PerspectDist 10,
            // object 7 has weight 0.5; with x tilt 0.4 and wave 50, that gives dx = 10.
            float dx = Mathf.Clamp((i - PerspectOrig) / PerspectDist, -1.0f, 1.0f) * lp.x * PerspectWave;
            float dy = Mathf.Clamp((i - PerspectOrig) / PerspectDist, -1.0f, 1.0f) * lp.y * PerspectWave;
            PerspectObjs[i].transform.localPosition = m_persp_orig_pos[i] + new Vector3(dx, dy, 0.0f);
        }
	}

    void OnClickPlay()
    {
        if (HTTPServer.Instance != null)
        {
            // Numeric per-part version compare: a local version below the server one shows the update box
            // and blocks entry.
            if (CompareVersion(HTTPServer.GAME_VERSION, HTTPServer.GAME_CUR_VERSION) < 0)
            {
                Common.CreateObject(PrefabUpdateBox, CameraHandle.Instance.gameObject);
                return;
            }
        }

        EnterGame();
    }

    private static int CompareVersion(string a, string b)
    {
        // If either side is null, this falls back to string.Compare, which orders null first.
        if (a == null || b == null) return string.Compare(a, b);
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        for (int i = 0; i < Mathf.Max(pa.Length, pb.Length); i++)
        {
            // Missing parts count as 0, so 1.2 equals 1.2.0. Parts compare as numbers when both
            // parse, so 1.2 is below 1.10; other parts compare ordinally.
            string sa = i < pa.Length ? pa[i] : "0";
            string sb = i < pb.Length ? pb[i] : "0";
            int na, nb;
            int c = (int.TryParse(sa, out na) && int.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.CompareOrdinal(sa, sb);
            if (c != 0) return c;
        }
        return 0;
    }

    public void EnterGame()
    {
        // Cache runs only when no cache exists yet, and before prefs are loaded or initialised.
        if (!PlayerInfo.Instance.HasCache)
        {
            PlayerInfo.Instance.Cache();
        }

        if (PlayerInfo.Instance.HasPrefs())
        {
            PlayerInfo.Instance.Load();
            Common.Instance.LoadSceneTranslate("World");
        }
        else
        {
            PlayerInfo.Instance.Init();
            Common.Instance.LoadSceneTranslate("Intro");
        }
    }
}
