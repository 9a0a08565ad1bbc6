/*
 * Shows one achievement category as a grid of nodes, with a completion percentage and a share
 * button. The nodes are built from the AchieveBase components found under a container object.
 * Create stores the category and container, then UpdateInfo rebuilds the grid and RefreshShare
 * sets the share icon and reward. The category string keys the header text, the share id and the
 * share flag, so the flag that RefreshShare checks matches the id that OnClickShare submits.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AchievePage : MonoBehaviour
{
    public GameObject PrefabAchieveNode;
    public GameObject PrefabDlgShare;

    public UILabel UILabelHeader;
    public UILabel UILabelDesc;

    public UILabel UILabelShareReward;
    public UISprite UISpriteSharePlatform;

    public GameObject RootShareReward;
    public UIButtonMessage UIBtnMsgShare;

    private string m_cate = "";
    public string Cate
    {
        get { return m_cate; }
    }

    private GameObject m_obj_ct;
    private int m_star_count = 0;

    private List<AchieveNode> m_nodes = new List<AchieveNode>();

    /// <summary>
    /// Subscribes to the singleton's share event for the page's lifetime; OnDestroy removes the
    /// handler so a destroyed page is not called back.
    /// </summary>
    void Awake()
    {
        ShareManager.Instance.OnShareComplete += OnShareComplete;
    }
    void OnDestroy()
    {
        ShareManager.Instance.OnShareComplete -= OnShareComplete;
    }

    public void Create(GameObject obj_ct, string cate)
    {
        m_cate = cate;
        m_obj_ct = obj_ct;
        UpdateInfo();

        UIBtnMsgShare.target = gameObject;
        UIBtnMsgShare.functionName = "OnClickShare";
        RefreshShare();
    }

    public void UpdateInfo()
    {
        UILabelHeader.text = Localization.instance.Get("AchievePage_Header_" + m_cate);


        // Nodes from an earlier build are destroyed and the star total is reset, so UpdateInfo can
        // run again without duplicating nodes or counting stars twice.
        foreach (AchieveNode node in m_nodes)
        {
            GameObject.DestroyObject(node.gameObject);
        }
        m_nodes.Clear();
        m_star_count = 0;

        AchieveBase[] infos = m_obj_ct.GetComponentsInChildren<AchieveBase>();
        foreach (AchieveBase info in infos)
        {
            GameObject obj = Common.CreateObject(PrefabAchieveNode, gameObject);
            // Four columns 150 units apart, starting at (-225, 240); e.g. the sixth node (Count 5)
            // lands in column 1, row 1, at (-75, 90).
            obj.transform.localPosition = new Vector3(m_nodes.Count % 4 * 150, -m_nodes.Count / 4 * 150, 0) + new Vector3(-225, 240, 0);
            AchieveNode ac_node = obj.GetComponent<AchieveNode>();
            ac_node.Create(info);
			
			// A node without achievement info adds no stars but still counts toward the
			// denominator below.
			if (ac_node.Disp.AchInfo!=null)
			{
            	m_star_count += ac_node.Disp.AchInfo.FinishStage;
			}
            m_nodes.Add(obj.GetComponent<AchieveNode>());
        }

        // Each node is counted as worth three stages; e.g. 7 stars over 4 nodes gives 700 / 12 =
        // 58.33, truncated to 58.
        int percent = (int)(m_star_count * 100 / (float)(m_nodes.Count * 3));
        string str_percent = percent.ToString();
        UILabelDesc.text = StringHelper.ParseKeyString(Localization.instance.Get("AchievePage_Desc"), str_percent);

        UIBtnMsgShare.gameObject.SetActive(false);
    }

    public bool HasAnyTake()
    {
        foreach (AchieveNode node in m_nodes)
        {
            if (node.Disp.RootHint.activeSelf == true)
                return true;
        }
        return false;
    }

    private void RefreshShare()
    {
        if (Localization.instance.currentLanguage.Equals("Chinese"))
        {
            UISpriteSharePlatform.spriteName = "ShareWX";
        }
        else
        {
            UISpriteSharePlatform.spriteName = "ShareFB";
        }

        UILabelShareReward.text = LocalDataProvoider.ShareGainACH.ToString();
        // The reward root stays visible only until this category's share flag is set.
        bool is_share = PlayerInfo.Instance.HasShareFlag("Achieve_" + m_cate);
        RootShareReward.SetActive(!is_share);
    }
    private void OnClickShare()
    {
        string str_cate = Localization.instance.Get("AchievePage_Header_" + m_cate);
        // Same percentage formula as UpdateInfo, recomputed from the current star and node counts.
        string str_percent = ((int)(m_star_count * 100 / (float)(m_nodes.Count * 3))).ToString();

        ShareManager.Instance.SubmitShare("Achieve_" + m_cate,
            StringHelper.ParseKeyString(Localization.instance.Get("Share_Achieve_Desc"), str_cate, str_percent),
            Localization.instance.Get("GameName"));
    }

    private void OnShareComplete(bool v)
    {
        RefreshShare();
    }
}
