/*
 * Places the current vehicle's small icon on a city map dialog and moves it between level anchors.
 * Refresh loads the icon, and if the player's footstep city is this dialog's city it sets the
 * facing and places the icon at the footstep level. Otherwise it hides the icon. When the dialog
 * enters and the cleared progress level in this city differs from the footstep, the icon tweens
 * from one to the other. When the tween finishes, the mask is disabled and the footstep is updated
 * to the destination.
 */
using UnityEngine;
using System;

public class LevelMan : MonoBehaviour
{
    public DgtInit OnInit;
    public static DgtInit OnStaticInit;

    public DgtMoveOver OnMoveOver;
    public static DgtMoveOver OnStaticMoveOver;

    public UITexture UITextureHero;

    public TweenPosition TweenMove;

    private WorldDB.LevelInfo m_from;
    private WorldDB.LevelInfo m_to;

    private DialogCity m_dlg_city;

    private int[] m_dirs = new int[] { -1, -1, -1, 1, 1, -1, -1, 1, 1, 1 };

    private WorldDB.LevelInfo From
    {
        get { return m_from; }
    }
    private WorldDB.LevelInfo To
    {
        get { return m_to; }
    }

	// Use this for initialization
	void Start () 
    {
        TweenMove.onFinished += OnMoveOverFinish;
	}

    public void Refresh(DialogCity dlg_city)
    {
        // Unhooking the previous dialog stops OnDialogEnter from firing for a dialog this object
        // no longer follows.
        if (m_dlg_city != null) m_dlg_city.OnEnter -= OnDialogEnter;
        m_dlg_city = dlg_city;

        // 设置坐骑
        VehicleDB.Vehicle v = VehicleDB.Instance.GetVehicle(PlayerInfo.Instance.CurVehicle);
        string path = "Vehicle/" + v.Key.ToString() + "/Icon_" + v.Key.ToString() + "_s";
        UITextureHero.mainTexture = Resources.Load(path) as Texture;
        UITextureHero.MakePixelPerfect();

        if (PlayerInfo.Instance.FootStepCity == dlg_city.Info)
        {
            // IndexOf gives -1 for a level not in the list, so index + 1 reads m_dirs[0]. A found
            // level at position n reads entry n + 1.
            int index = dlg_city.Info.Levels.IndexOf(PlayerInfo.Instance.FootStepLevel);
            // The facing's sign comes from m_dirs, set outright on the scale's size.
            UITextureHero.transform.localScale = new Vector3(m_dirs[index + 1] * Mathf.Abs(UITextureHero.transform.localScale.x),
                UITextureHero.transform.localScale.y, UITextureHero.transform.localScale.z);
            Move(PlayerInfo.Instance.FootStepLevel, null);
        }
        else
        {
            gameObject.SetActive(false);
        }

        m_dlg_city.OnEnter += OnDialogEnter;
    }

    void OnDestroy()
    {
        if (m_dlg_city != null) m_dlg_city.OnEnter -= OnDialogEnter;
    }

	// Update is called once per frame
	void Update () 
    {
	}

    private void OnDialogEnter(DialogBase dlg)
    {
        if (PlayerInfo.Instance.FootStepCity == m_dlg_city.Info &&
            PlayerInfo.Instance.FootStepLevel != PlayerInfo.Instance.ClearProgLevel &&
            PlayerInfo.Instance.ClearProgCity == m_dlg_city.Info)
        {
            ItemLevel il = m_dlg_city.FindItemLevel(PlayerInfo.Instance.ClearProgLevel.Key);
            Move(PlayerInfo.Instance.FootStepLevel, il.Info);
        }
    }

    public void Move(WorldDB.LevelInfo li_from, WorldDB.LevelInfo li_to)
    {
        m_from = li_from;
        m_to = li_to;

        // A null source level starts from the dialog's AnchorStart, and both ends of the move are
        // fixed at z = -4.
        Vector3 v_from = (li_from == null) ? m_dlg_city.AnchorStart.transform.localPosition : m_dlg_city.FindVehicleAnchor(li_from.Key);

        Vector3 vFrom = new Vector3(v_from.x, v_from.y, -4);

        // With no destination the icon is placed at once, and no tween or mask runs.
        if (li_to == null)
        {
            transform.localPosition = vFrom;
        }
        else
        {
            Vector3 v_to = m_dlg_city.FindVehicleAnchor(li_to.Key);
            Vector3 vTo = new Vector3(v_to.x, v_to.y, -4);

            TweenMove.from = vFrom;
            TweenMove.to = vTo;
            TweenMove.enabled = true;
            TweenMove.Reset();
            TweenMove.Play(true);

            // The mask turned on here is turned off in OnMoveOverFinish when the tween ends.
            Common.Instance.EnableMask();
        }
    }

    public void OnMoveOverFinish(UITweener tw)
    {
        Common.Instance.DisableMask();

        // This runs only after a tween, and Move starts one only when it has a non-null
        // destination, so m_to is set here.
        PlayerInfo.Instance.UpdateFootStep(m_to.Parent.Key, m_to.Key);        
    }

    public delegate void DgtInit();
    public delegate void DgtMoveOver(WorldDB.LevelInfo li_from, WorldDB.LevelInfo li_to);
}
