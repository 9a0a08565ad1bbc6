/*
 * Shares a screenshot and text through the Android activity and gives a one-time GP reward per
 * share key when the share succeeds. SubmitSubmitShare stores the key, requests a screenshot and
 * starts a coroutine that calls the activity a frame later. The result arrives in
 * CallbackShareComplete, which rewards based on the stored key and then raises OnShareComplete.
 */
using UnityEngine;
using System.Collections;

public class ShareManager : MonoBehaviour
{
    public static ShareManager Instance;

    public delegate void DgtShareComplete(bool ret);
    public DgtShareComplete OnShareComplete;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Holds only the latest key; a second share started before the first reply replaces it.
    /// </summary>
    private string m_prev_key = string.Empty;

    public void SubmitShare(string k, string text,string img)
    {
        m_prev_key = k;

        // The img argument is ignored. The path handed on is built under persistentDataPath with
        // the file name requested here.
        Application.CaptureScreenshot("sst.bmp");
        img = Application.persistentDataPath + "/sst.bmp";

        Debug.Log(img);

        StartCoroutine(ShareAfterCapture(text, img));
    }

    private IEnumerator ShareAfterCapture(string text, string img)
    {
        // The capture is finished at the end of the frame, and waiting one more frame means the
        // native call runs at least a frame after the request.
        yield return new WaitForEndOfFrame();
        yield return null;

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        activity.Call("ShareWeixin",text,img);
    }

    /// <summary>
    /// Only "0" counts as success, and int.Parse throws on non-numeric text. A reward is paid once
    /// per key, guarded by the share flags. A City_ key's reward is looked up by city index,
    /// clamped into ShareGainCSG, so an index past either end uses the nearest entry.
    /// </summary>
    public void CallbackShareComplete(string ret)
    {
        bool suc = int.Parse(ret) == 0;

        if (suc)
        {
            if (m_prev_key.Contains("City_"))
            {
                if (!PlayerInfo.Instance.HasShareFlag(m_prev_key))
                {
                    string rk = m_prev_key.Substring("City_".Length);
                    int index = WorldDB.Instance.FindCityIndexByKey(rk);
                    PlayerInfo.Instance.GP += LocalDataProvoider.ShareGainCSG[Mathf.Clamp(index, 0, LocalDataProvoider.ShareGainCSG.Length - 1)];
                    PlayerInfo.Instance.AddShareFlag(m_prev_key);
                }
            }
            else if (m_prev_key.Contains("Achieve_"))
            {
                if (!PlayerInfo.Instance.HasShareFlag(m_prev_key))
                {
                    PlayerInfo.Instance.GP += LocalDataProvoider.ShareGainACH;
                    PlayerInfo.Instance.AddShareFlag(m_prev_key);
                }
            }

            Common.Instance.MsgBox(Localization.instance.Get("Share_Success"), 2f);
        }
        else
        {
            Common.Instance.MsgBox(Localization.instance.Get("Share_Failed"), 2f);
        }

        if (OnShareComplete != null)
        {
            OnShareComplete(suc);
        }
    }
}
