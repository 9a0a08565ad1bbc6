/*
 * Shows the current vehicle's lives as a row of stone icons and a countdown to the next regained
 * life. It also offers options to change vehicle, refill with GP or go to the GP store. Create
 * subscribes to life updates, builds one icon per maximum life and refreshes, and OnDestroy
 * unsubscribes. Refresh recolours the icons and picks which controls show from the life count and
 * the player's GP. It runs again on every life update and after a refill.
 */
using UnityEngine;

public class DialogLifeLeak : DialogBase
{
    public UIButtonMessage UIBtnMsgChange, UIBtnMsgFill, UIBtnMsgPay, UIBtnMsgYes, UIBtnMsgClose;
    public GameObject RootLifes, PrefabLifeSign;
    public UILabel UILabelLifeRevTS;
    /// <summary>
    /// Sized once in Create from the maximum life of the vehicle that is current at that time.
    /// </summary>
    GameObject[] m_lifes;

    public GameObject RootSend;
    public UILabel UILabelSpend;

    public UITexture UITextureHero;

    public void Create()
    {
        // Removed again in OnDestroy, so the static event stops calling a destroyed dialog.
        PlayerInfo.OnVehicleLifeUpdate += OnLifeUpdate;
        UIBtnMsgChange.target = gameObject;
        UIBtnMsgChange.functionName = "OnChange";
        UIBtnMsgFill.target = gameObject;
        UIBtnMsgFill.functionName = "OnFill";
        UIBtnMsgPay.target = gameObject;
        UIBtnMsgPay.functionName = "OnPay";
        UIBtnMsgClose.target = gameObject;
        UIBtnMsgClose.functionName = "OnClose";
        UIBtnMsgYes.target = gameObject;
        UIBtnMsgYes.functionName = "OnClose";

        m_lifes = new GameObject[PlayerInfo.Instance.GetVehicleLifeMax(PlayerInfo.Instance.CurVehicle)];
        for (int i = 0; i < m_lifes.Length; i++)
        {
            m_lifes[i] = Common.CreateObject(PrefabLifeSign, RootLifes);
            m_lifes[i].transform.localPosition = new Vector3(i * 50f, 0f, 0f);
        }

        Refresh();
        Enter(0f);
    }

    private void OnDestroy()
    {
        PlayerInfo.OnVehicleLifeUpdate -= OnLifeUpdate;
    }

    public override void Update()
    {
        base.Update();
        PlayerInfo.VehicleInfo info = PlayerInfo.Instance.VehicleInfos[PlayerInfo.Instance.CurVehicle];
        // Remaining seconds are the refill interval minus the elapsed counter. An interval of 300
        // with 75 elapsed gives 225, shown as 3:45 with the seconds padded to two digits.
        int sec = PlayerInfo.Instance.GetVehicleRetrieveLifeTime(PlayerInfo.Instance.CurVehicle) - info.LifeRevCounter;
        UILabelLifeRevTS.text = (sec / 60).ToString() + ":" + string.Format("{0:D2}", sec % 60);
    }

    private void Refresh()
    {
        VehicleDB.Vehicle vehicle = VehicleDB.Instance.GetVehicle(PlayerInfo.Instance.CurVehicle);
        UITextureHero.mainTexture = (Texture)Resources.Load("Hero/" + vehicle.OwnerKey);
        UITextureHero.MakePixelPerfect();

        PlayerInfo.VehicleInfo info = PlayerInfo.Instance.VehicleInfos[PlayerInfo.Instance.CurVehicle];
        for (int i = 0; i < m_lifes.Length; i++)
        {
            UISprite sprite = m_lifes[i].GetComponentInChildren<UISprite>();
            // Icons below the life count are lit. With 3 lives, indexes 0 to 2 use MagicStone_L
            // and the rest MagicStone_D.
            sprite.spriteName = info.LifeCount > i ? "MagicStone_L" : "MagicStone_D";
            sprite.MakePixelPerfect();
        }

        // These checks compare against a fixed 5, not the vehicle's maximum. Below 5 lives the
        // countdown and cost show; at 5 or more only the yes button does.
        UILabelLifeRevTS.gameObject.SetActive(info.LifeCount < 5);
        RootSend.gameObject.SetActive(info.LifeCount < 5);
        UILabelSpend.text = VehicleDB.VehicleLifeRevExpend.ToString();
        UIBtnMsgYes.gameObject.SetActive(info.LifeCount >= 5);
        // Below 5 lives exactly one of fill and pay shows: fill if GP covers the cost, pay
        // otherwise.
        UIBtnMsgFill.gameObject.SetActive(info.LifeCount < 5 && (PlayerInfo.Instance.GP >= VehicleDB.VehicleLifeRevExpend));
        UIBtnMsgPay.gameObject.SetActive(info.LifeCount < 5 && (PlayerInfo.Instance.GP < VehicleDB.VehicleLifeRevExpend));
    }

    private void OnLifeUpdate(string key, int count)
    {
        Refresh();
    }

    private void OnChange()
    {
        SceneWorld.Instance.ShowVehicle();
    }

    private void OnFill()
    {
        // GP is checked again at click time. A refill sets lives to the maximum and deducts the
        // cost; a shortfall shows the GP hint instead.
        if (PlayerInfo.Instance.GP >= VehicleDB.VehicleLifeRevExpend)
        {
            PlayerInfo.Instance.SetVehicleLife(PlayerInfo.Instance.CurVehicle, PlayerInfo.Instance.GetVehicleLifeMax(PlayerInfo.Instance.CurVehicle));
            PlayerInfo.Instance.GP -= VehicleDB.VehicleLifeRevExpend;
            Refresh();
        }
        else
        {
            UI_PlayerInfo.Instance.HintGP();
        }
    }

    private void OnPay()
    {
        SceneWorld.Instance.ShowStore("GP");
    }

    private void OnClose()
    {
        Leave();
    }
}
