/*
 * Lists the missions of one category (Day, Repeat or Exp) as a scrollable column of item widgets.
 * Create picks the starting category, wires the tab buttons, indexes the icon atlases by name and
 * switches to that category. A switch plays every item's leave tween and rebuilds the list when
 * the first item finishes leaving. Taking a reward credits it at once and opens a confirmation.
 * Once the item has left, it is either replaced by its follow-up mission or removed, and the rows
 * close the gap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogMissionList : DialogBase
{
    public GameObject PrefabConfirm, PrefabItem, RootItem, RootHintDay, RootHintRepeat, RootHintExp;
    public UIButtonMessage UIBtnMsgDay, UIBtnMsgRepeat, UIBtnMsgExp;
    public UIDragObjectEx UIDrag;
    public UIPanel UIPanelItem;
    public UIAtlas[] IconAtlas;
    /// <summary>
    /// Vertical spacing between items. It also sets the root offset and the size of the drag area.
    /// </summary>
    public int ItemInerval = 160;

    /// <summary>
    /// Atlas lookup by asset name, read by the items through DicAtlas. Create fills it with Add,
    /// which throws on a repeated atlas name.
    /// </summary>
    private Dictionary<string, UIAtlas> m_atlas = new Dictionary<string, UIAtlas>();
    private List<DialogMissionListItem> m_items = new List<DialogMissionListItem>();
    private string m_cate = string.Empty;

    public Dictionary<string, UIAtlas> DicAtlas
    {
        get { return m_atlas; }
    }

    public void Create(string cate)
    {
        // With no category given, the first complete but untaken mission found decides the
        // category, so the list opens where a reward waits. If there is none, it falls back to
        // Day.
        if (cate == string.Empty)
        {
            foreach (KeyValuePair<string, PlayerInfo.MissionInfo> pair in PlayerInfo.Instance.MissionInfos)
            {
                MissionDB.Mission ms = MissionDB.Instance.FindMission(pair.Key);
                if (pair.Value.IsComplete && !pair.Value.IsTake)
                {
                    m_cate = ms.Cate;
                    break;
                }
            }
            if (m_cate == string.Empty)
                m_cate = "Day";
        }
        else
            m_cate = cate;

        UIBtnMsgDay.target = gameObject;
        UIBtnMsgDay.functionName = "OnClickDay";
        UIBtnMsgRepeat.target = gameObject;
        UIBtnMsgRepeat.functionName = "OnClickRepeat";
        UIBtnMsgExp.target = gameObject;
        UIBtnMsgExp.functionName = "OnClickExp";

        foreach (UIAtlas atlas in IconAtlas)
            m_atlas.Add(atlas.name, atlas);

        Switch(m_cate);
    }

    private void Awake()
    {
        // These subscriptions pair with the removals in OnDestroy.
        PlayerInfo.OnMissionUpdate += OnMissionUpdate;
        PlayerInfo.OnDayRecordReset += OnDayRecordReset;
    }

    private void OnDestroy()
    {
        PlayerInfo.OnMissionUpdate -= OnMissionUpdate;
        PlayerInfo.OnDayRecordReset -= OnDayRecordReset;
    }

    private void Switch(string cate)
    {
        m_cate = cate;
        // With no items there is no leave tween to wait for, so the content is built at once.
        if (m_items.Count == 0)
        {
            CreateContent();
            return;
        }

        // Every item leaves and destroys itself, but only the first item's callback is kept. That
        // way CreateContent runs once per switch rather than once per item.
        foreach (DialogMissionListItem item in m_items)
        {
            item.OnLeaveFinish = null;
            item.Leave();
        }
        m_items[0].OnLeaveFinish = OnItemSwitchLeaveFinish;
    }

    private void OnItemSwitchLeaveFinish(DialogMissionListItem item)
    {
        item.OnLeaveFinish = null;
        CreateContent();
    }

    public void Take(DialogMissionListItem item)
    {
        // The reward is credited immediately. Removing or replacing the row waits for its leave
        // tween, through OnItemTakeLeaveFinish.
        PlayerInfo.Instance.TakeMissionReward(item.Info.Key);
        GameObject dlg = Common.CreateObject(PrefabConfirm, CameraHandle.Instance.gameObject);
        dlg.GetComponent<DialogMissionListTake>().Create(item.Proto.RewardCate, item.Proto.RewardValue);
        item.Leave();
        // The callback is read only when the leave tween finishes, so setting it after Leave still
        // takes effect.
        item.OnLeaveFinish = OnItemTakeLeaveFinish;
    }

    private void OnItemTakeLeaveFinish(DialogMissionListItem item)
    {
        item.OnLeaveFinish = null;
        // A tab switch during the tween may have cleared and rebuilt m_items. In that case the
        // item is no longer listed and nothing else is done.
        if (!m_items.Contains(item))
            return;
        // Repeat missions, and Exp missions that have a follow-up, are replaced in place. Day
        // missions and Exp missions without a follow-up are removed.
        if (m_cate == "Repeat" || (m_cate == "Exp" && item.Proto.NextMission != string.Empty))
            RefreshItem(item);
        else
            RemoveItem(item);
    }

    private void CreateContent()
    {
        // The root starts half an item down, matching the offset of the drag center in Refresh.
        RootItem.transform.localPosition = new Vector3(0, -ItemInerval / 2, 0);

        m_items.Clear();
        int i = 0;
        // Complete but untaken missions come first, in dictionary order, followed by the rest
        // sorted by key. Waiting rewards therefore sit at the top.
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, PlayerInfo.MissionInfo> pair in PlayerInfo.Instance.MissionInfos)
        {
            if (pair.Value.IsComplete && !pair.Value.IsTake)
            {
                keys.Add(pair.Key);
            }
        }
        List<string> other_keys = new List<string>();
        foreach (KeyValuePair<string, PlayerInfo.MissionInfo> pair in PlayerInfo.Instance.MissionInfos)
        {
            if (!pair.Value.IsComplete || pair.Value.IsTake)
            {
                other_keys.Add(pair.Key);
            }
        }
        other_keys.Sort();
        keys.AddRange(other_keys);

        foreach (string cur_key in keys)
        {
            PlayerInfo.MissionInfo mi = PlayerInfo.Instance.MissionInfos[cur_key];
            MissionDB.Mission ms = MissionDB.Instance.FindMission(cur_key);
            // Other categories and already taken missions are skipped. Only shown items advance i,
            // so the rows have no gaps.
            if (m_cate != ms.Cate)
                continue;

            if (mi.IsComplete && mi.IsTake)
                continue;

            GameObject goItem = Common.CreateObject(PrefabItem, RootItem);
            goItem.transform.localPosition = new Vector3(0, -i * ItemInerval, -1);
            DialogMissionListItem item = goItem.GetComponent<DialogMissionListItem>();
            item.Create(mi, this);
            m_items.Add(item);
            i++;
        }

        Refresh();
    }

    private void Refresh()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        // Panel height grows with the screen. An active height of 1136 gives 620 + 176 = 796
        // units.
        float panel_sy = 620 + (root.activeHeight - 960);
        Vector4 clip_range = UIPanelItem.clipRange;
        clip_range.y = -panel_sy / 2f;
        clip_range.w = panel_sy;
        UIPanelItem.clipRange = clip_range;
        // The drag area is at least the panel height. With 8 items at the default spacing it is 8
        // × 160 = 1280.
        float sy = Mathf.Max(panel_sy, m_items.Count * ItemInerval);
        UIDrag.CustomRestrictSize = new Vector2(640f, sy);
        UIDrag.CustomRestrictCenter = new Vector2(0f, -sy / 2f + (ItemInerval / 2));
        UIDrag.CustomRestrictPanelSize = new Vector2(640f, panel_sy);
        UIDrag.CustomRestrictPanelCenter = new Vector2(0f, -panel_sy / 2f);
        // The active tab's background uses BG_2; the other tabs use BG_1.
        UIBtnMsgDay.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = string.Equals(m_cate, "Day") ? "BG_2" : "BG_1";
        UIBtnMsgRepeat.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = string.Equals(m_cate, "Repeat") ? "BG_2" : "BG_1";
        UIBtnMsgExp.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = string.Equals(m_cate, "Exp") ? "BG_2" : "BG_1";

        RefreshHint();
    }

    private void RefreshHint()
    {
        RootHintDay.SetActive(MissionManager.Instance.HasMissionForTake("Day"));
        RootHintRepeat.SetActive(MissionManager.Instance.HasMissionForTake("Repeat"));
        RootHintExp.SetActive(MissionManager.Instance.HasMissionForTake("Exp"));
    }

    public void RefreshItem(DialogMissionListItem item)
    {
        // Builds the follow-up row in the same list slot and at the same position, so the other
        // rows keep their order and places.
        int index = m_items.IndexOf(item);
        foreach (KeyValuePair<string, PlayerInfo.MissionInfo> pair in PlayerInfo.Instance.MissionInfos)
        {
            MissionDB.Mission ms = MissionDB.Instance.FindMission(pair.Key);
            if (item.Proto.Cate != ms.Cate)
                continue;
            // Without a NextMission key, the first mission in dictionary order whose key shares
            // the item's first three characters is used. That can be the same mission again.
            if (item.Proto.NextMission == string.Empty)
            {
                if (item.Proto.Key.Substring(0, 3) != ms.Key.Substring(0, 3))
                    continue;
            }
            else
            {
                if (item.Proto.NextMission != ms.Key)
                    continue;
            }
            GameObject goItem = Common.CreateObject(PrefabItem, RootItem);
            goItem.transform.localPosition = item.transform.localPosition;
            DialogMissionListItem newItem = goItem.GetComponent<DialogMissionListItem>();
            newItem.Create(pair.Value, this);
            m_items[index] = newItem;
            break;
        }
    }

    public void RemoveItem(DialogMissionListItem item)
    {
        // The remaining rows move up to close the gap. With rows at 0, -160 and -320 and the
        // middle one removed, the last moves to -160.
        m_items.Remove(item);
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].transform.localPosition = new Vector3(0, -i * ItemInerval, -1);
        }
        Refresh();
    }

    private void OnClickDay()
    {
        Switch("Day");
    }

    private void OnClickRepeat()
    {
        Switch("Repeat");
    }

    private void OnClickExp()
    {
        Switch("Exp");
    }

    private void OnDayRecordReset()
    {
        // A daily reset always shows the Day tab, whichever tab was open.
        Switch("Day");
    }

    private void OnMissionUpdate(string key)
    {
        // Mission updates only refresh the tab hints. Open rows keep their shown progress until
        // the list is rebuilt.
        RefreshHint();
    }
}
