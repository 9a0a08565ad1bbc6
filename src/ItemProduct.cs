/*
 * Draws one store row, either a fixed entry chosen by the "CpToGp" or "ExNum" key, or a
 * ProductManager product. Create sets the mode, points the buy button at OnClickBuy and calls
 * Refresh. In product mode the row subscribes to product and mission events, re-renders when they
 * concern it, and unsubscribes in OnDestroy. Refresh fills the icon, name, description and price,
 * or shows a loading state while the product is unsynced. It then swaps the icon effect. Enter and
 * Leave play the entry and exit tweens, and Leave also destroys the row.
 */
using UnityEngine;
using System;

public class ItemProduct : MonoBehaviour
{
    /// <summary>
    /// Spawned under the current world content when the "ExNum" row is clicked.
    /// </summary>
    public UnityEngine.GameObject PrefabExNumUI;

    public UISprite UISpriteIcon;
    public UILabel UILabelName;
    public UILabel UILabelDesc;
    public UISprite UISpritePK;
    public UISprite UISpritePrice;
    public UILabel UILabelPrice;
    public UILabel UILabelSpend;
    public UILabel UILabelLoading;
    public GameObject RootLoading;
    public UIButtonMessage UIBtnMsgBuy;

    public UITweener[] TweenEnter;
    public UITweener[] TweenLeave;

    public GameObject RootFx;
    public GameObject[] PrefabFXs;

    /// <summary>
    /// Set only by the product overload of Create and stays null in op-key mode, where Refresh and
    /// OnClickBuy branch off before reading it.
    /// </summary>
    private ProductManager.Product Product;
    /// <summary>
    /// Effect from the previous Refresh, destroyed before a new one is chosen, so a row keeps at
    /// most one effect.
    /// </summary>
    private GameObject m_obj_fx;

    //自定义key
    private string m_op_key = string.Empty;

    public void Create(string op_key)
    {
        // Refresh and OnClickBuy recognise only "CpToGp" and "ExNum" as op keys.
        m_op_key = op_key;

        // UIButtonMessage calls the method named in functionName on target, so this string must
        // match OnClickBuy exactly.
        UIBtnMsgBuy.target = gameObject;
        UIBtnMsgBuy.functionName = "OnClickBuy";

        Refresh();
    }

    public void Create(ProductManager.Product pdt)
    {
        // Subscribing before Refresh lets later updates re-render the row. OnDestroy removes both
        // handlers so the static events do not keep calling a destroyed row.
        ProductManager.OnUpdateProduct += OnUpdateProduct;
        PlayerInfo.OnMissionUpdate += OnMissionUpdatge;

        Product = pdt;

        UIBtnMsgBuy.target = gameObject;
        UIBtnMsgBuy.functionName = "OnClickBuy";

        Refresh();
    }

    void OnDestroy()
    {
        ProductManager.OnUpdateProduct -= OnUpdateProduct;
        PlayerInfo.OnMissionUpdate -= OnMissionUpdatge;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Refresh()
    {
        if (m_op_key == "CpToGp")
        {
            UISpriteIcon.spriteName = "GP_1";
            UISpriteIcon.MakePixelPerfect();

            UILabelName.gameObject.SetActive(true);
            UILabelDesc.gameObject.SetActive(true);
            UILabelName.text = Localization.instance.Get("Product_Name_Convert_GP");
            UILabelDesc.text = Localization.instance.Get("Product_Desc_Convert_GP");
            UISpritePrice.gameObject.SetActive(true);
            UISpritePrice.spriteName = "CP";
        }
        else if (m_op_key == "ExNum")
        {
            UISpriteIcon.spriteName = "BAG_1";
            UISpriteIcon.MakePixelPerfect();

            UILabelName.gameObject.SetActive(true);
            UILabelDesc.gameObject.SetActive(true);
            UILabelName.text = Localization.instance.Get("Product_Name_ExNum");
            UILabelDesc.text = Localization.instance.Get("Product_Desc_ExNum");
            UISpritePrice.gameObject.SetActive(true);
            UISpritePrice.spriteName = "Num";
        }
        else
        {

            // The icon sprite name is the product key without its first three characters. That
            // same name also selects the effect prefab at the end of Refresh.
            UISpriteIcon.spriteName = Product.Key.Substring(3);
            UISpriteIcon.MakePixelPerfect();

            // Until the product is synced, the row shows the loading label instead of its name,
            // description and price.
            if (Product.IsSync)
            {
                UILabelName.gameObject.SetActive(true);
                UILabelDesc.gameObject.SetActive(true);


                // The literal string "null", not a null reference, marks a missing name, and then
                // the localised name is used.
                if (Product.Name != "null")
                {
                    UILabelName.text = Product.Name;
                }
                else
                {
                    UILabelName.text = Localization.instance.Get("Product_Name_" + Product.Key);
                    // A tag is added for each key family. STB and STG get theirs only while the
                    // matching PayGoods mission exists and is incomplete. GP always gets one. CP
                    // gets one when its price is at least ProductManager.EndlessClear while the
                    // player's FillMoney is still below that value.
                    if (Product.Key.Contains("STB"))
                    {
                        PlayerInfo.MissionInfo info = null;
                        PlayerInfo.Instance.MissionInfos.TryGetValue("PayGoods_STB", out info);
                        if (info != null && !info.IsComplete)
                        {
                            UILabelName.text += " " + Localization.instance.Get("Store_Act_STB");
                        }
                    }
                    else if (Product.Key.Contains("STG"))
                    {
                        PlayerInfo.MissionInfo info = null;
                        PlayerInfo.Instance.MissionInfos.TryGetValue("PayGoods_STG", out info);
                        if (info != null && !info.IsComplete)
                        {
                            UILabelName.text += " " + Localization.instance.Get("Store_Act_STG");
                        }
                    }
                    else if (Product.Key.Contains("GP"))
                    {
                        UILabelName.text += " " + Localization.instance.Get("Store_Act_GP");
                    }
                    else if (Product.Key.Contains("CP") && Product.Price >= ProductManager.EndlessClear && PlayerInfo.Instance.FillMoney < ProductManager.EndlessClear)
                    {
                        UILabelName.text += " " + Localization.instance.Get("Store_Act_EndlessClear");
                    }
                }

                if (Product.Desc != "null")
                {
                    UILabelDesc.text = Product.Desc;
                }
                else
                {
                    string strDesc = string.Empty;
                    // Action is a ';'-separated list of "name+amount" pairs, such as
                    // "GP+100;KEY+2". Each pair adds a localised label and its amount, and names
                    // matching no branch add nothing.
                    string[] arrStr = Product.Action.Split(';');
                    for (int i = 0; i < arrStr.Length; ++i)
                    {
                        // 主键-数值
                        string[] arrTmp = arrStr[i].Split('+');
                        if (string.Equals(arrTmp[0], "GP"))
                        {
                            // The GP amount is split into four fifths plus one fifth shown in red.
                            // For GP+100 that is 100*4/5 = 80 and 100/5 = 20, and integer division
                            // drops any remainder.
                            int giGP = int.Parse(arrTmp[1]) * 4 / 5;
                            strDesc += Localization.instance.Get("UI_GP") + "+" + giGP.ToString() + " ";

                            int fagmentGP = int.Parse(arrTmp[1]) / 5;
                            strDesc += "[ff0000]+" + fagmentGP.ToString() + " ";
                        }
                        else if (string.Equals(arrTmp[0], "CP"))
                        {
                            strDesc += Localization.instance.Get("UI_CP") + "+" + arrTmp[1] + " ";
                        }
                        else if (string.Equals(arrTmp[0], "KEY"))
                        {
                            strDesc += Localization.instance.Get("UI_MagicKey") + "+" + arrTmp[1] + " ";
                        }
                        else if (arrTmp[0].IndexOf("STG_") == 0)
                        {
                            // STG_1
                            string[] arrTmp2 = arrTmp[0].Split('_');
                            // The number after "STG_" indexes Common.ColorStrQA one place higher,
                            // so STG_1 uses entry 2 as the colour prefix, and "[-]" closes the
                            // colour.
                            int index = int.Parse(arrTmp2[1]);
                            strDesc += Common.ColorStrQA[index + 1] + Localization.instance.Get("Stuff_Gear") + "[-]+" + arrTmp[1] + " ";
                        }
                        else if (arrTmp[0].IndexOf("STB_") == 0)
                        {
                            // STB_A_1
                            string[] arrTmp2 = arrTmp[0].Split('_');
                            // In keys shaped like STB_A_1 the index is the third segment, and it
                            // is shifted by one into ColorStrQA in the same way.
                            int index = int.Parse(arrTmp2[2]);
                            strDesc += Common.ColorStrQA[index + 1] + Localization.instance.Get("Stuff_Love") + "[-]+" + arrTmp[1] + " ";
                        }
                        else if (arrTmp[0].IndexOf("MB_") == 0)
                        {
                            string[] arrTmp2 = arrTmp[0].Split('_');
                            // MB_ keys use the same id for the colour entry and for the
                            // "Stuff_MB_" localisation key.
                            int id = int.Parse(arrTmp2[1]);
                            strDesc += Common.ColorStrQA[id + 1] + Localization.instance.Get("Stuff_MB_" + id) + "[-]+" + arrTmp[1] + " ";
                        }
                    }

                    UILabelDesc.text = strDesc;
                }

                // The pay-currency sprite is hidden for "RMB" and shown for every other pay key.
                UISpritePK.gameObject.SetActive(Product.PayKey != "RMB");
                UISpritePK.spriteName = Product.PayKey;
                UISpritePK.MakePixelPerfect();

                UISpritePrice.gameObject.SetActive(false);
                UILabelPrice.gameObject.SetActive(true);

                if (Product.PayKey == "RMB")
                {
                    // "RMB" prices keep one decimal in UILabelPrice. Other currencies are cast to
                    // int in UILabelSpend, so 12.7 shows as 12.
                    UILabelPrice.text = Product.Price.ToString("f1");
                    UILabelPrice.gameObject.SetActive(true);
                    UILabelSpend.gameObject.SetActive(false);
                }
                else
                {
                    UILabelSpend.text = ((int)Product.Price).ToString();
                    UILabelPrice.gameObject.SetActive(false);
                    UILabelSpend.gameObject.SetActive(true);
                }

                UILabelLoading.gameObject.SetActive(false);
                RootLoading.SetActive(false);
            }
            else
            {
                UILabelName.gameObject.SetActive(false);
                UILabelDesc.gameObject.SetActive(false);
                UISpritePrice.gameObject.SetActive(false);
                UILabelPrice.gameObject.SetActive(false);
                UISpritePK.gameObject.SetActive(false);

                UILabelLoading.text = Localization.instance.Get("Product_Fetching");
                UILabelLoading.gameObject.SetActive(true);
                RootLoading.SetActive(true);
            }
        }

        // This runs after every branch has set the icon, so the effect follows whatever sprite
        // name was chosen. Only the first prefab whose name matches is instantiated.
        if (m_obj_fx != null) GameObject.DestroyObject(m_obj_fx);
        foreach (GameObject prefab in PrefabFXs)
        {
            if (prefab.name == UISpriteIcon.spriteName)
            {
                m_obj_fx = Common.CreateObject(prefab, RootFx);
                break;
            }
        }
    }

    /// <summary>
    /// Every enter tween is rewound and replayed forward, starting after the given delay, so rows
    /// can be given different start times.
    /// </summary>
    public void Enter(float delay)
    {
        foreach (UITweener tw in TweenEnter)
        {
            tw.enabled = true;
            tw.delay = delay;
            tw.Reset();
            tw.Play(true);
        }
    }

    public void Leave()
    {
        foreach (UITweener tw in TweenLeave)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // The row destroys itself once the first leave tween's duration has passed, with no
        // allowance for tween delays.
        GameObject.DestroyObject(gameObject, TweenLeave[0].duration);
    }


    private void OnClickBuy()
    {
        if (m_op_key == "CpToGp")
        {
            // One CP is traded for 2000 GP locally, and only if at least 1 CP is held. Otherwise
            // the click does nothing.
            if (PlayerInfo.Instance.CP >= 1)
            {
                PlayerInfo.Instance.GP += 2000;
                PlayerInfo.Instance.CP -= 1;
            }
        }
        else if (m_op_key == "ExNum")
        {
            Common.CreateObject(PrefabExNumUI, SceneWorld.Instance.CurContent);
        }
        else if (Product != null && Product.IsSync)
        {
            // Clicks on unsynced products are ignored, and synced ones hand their key to
            // SubmitBuyProduct.
            ProductManager.Instance.SubmitBuyProduct(Product.Key);
        }
    }

    private void OnUpdateProduct(string k)
    {
        // Every row receives each product update, and only the row whose key matches refreshes.
        if (k == Product.Key) Refresh();
    }

    private void OnMissionUpdatge(string key)
    {
        // Any mission key containing "Pay" triggers a refresh, which covers the PayGoods mission
        // checks made in Refresh.
        if (key.IndexOf("Pay") >= 0) Refresh();
    }
}
