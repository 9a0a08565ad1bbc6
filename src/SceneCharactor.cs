/*
 * Character-select screen: Start points each of the three button messages at this object's
 * handlers, and every handler loads the World level, so the choice does not change what loads. The
 * static Instance refers to the live component from Awake until OnDestroy.
 */
using UnityEngine;

public class SceneCharactor : MonoBehaviour
{
    public static SceneCharactor Instance;

    public UIButtonMessage UIBtnMsgCaoCao;
    public UIButtonMessage UIBtnMsgSunQuan;
    public UIButtonMessage UIBtnMsgLiuBei;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        UIBtnMsgCaoCao.target = gameObject;
        UIBtnMsgCaoCao.functionName = "OnClickCaoCao";

        UIBtnMsgSunQuan.target = gameObject;
        UIBtnMsgSunQuan.functionName = "OnClickSunQuan";

        UIBtnMsgLiuBei.target = gameObject;
        UIBtnMsgLiuBei.functionName = "OnClickLiuBei";
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnClickCaoCao()
    {
        Application.LoadLevel("World");
    }

    void OnClickSunQuan()
    {
        Application.LoadLevel("World");
    }

    void OnClickLiuBei()
    {
        Application.LoadLevel("World");
    }
}
