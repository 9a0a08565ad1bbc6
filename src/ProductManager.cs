/*
 * Keeps a catalog of purchasable products keyed by id and turns purchases into player rewards.
 * SubmitUpdateProduct fills the catalog by passing pipe-delimited records to
 * CallbackUpdateProduct, which marks each entry synced and raises OnUpdateProduct.
 * SubmitBuyProduct either pays in CP and finishes at once through CallbackBuyResult, or hands RMB
 * purchases to the Android activity. CallbackBuyResult and the two HTTPServer handlers parse
 * replies and, on success, call DoBuyAction. DoBuyAction reads the product's Action string,
 * credits the player under a single save and raises OnBuyResult.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static ProductManager Instance;

    /// <summary>
    /// One catalog entry. PayKey picks the payment path in SubmitBuyProduct ("CP" or "RMB"), and
    /// Action is a list of "TOKEN+count" parts, each ending in ';', which DoBuyAction turns into
    /// rewards.
    /// </summary>
    public class Product
    {
        public string Key;
        public string Cate;
        public string Name;
        public string Desc;
        public string PayKey;
        public float Price;
        public string Action;
        /// <summary>
        /// Left false by the constructor; only CallbackUpdateProduct sets it.
        /// </summary>
        public bool IsSync;

        public Product(string k, string c, string name, string desc, string pk, float p, string act)
        {
            Key = k;
            Cate = c;
            Name = name;
            Desc = desc;
            PayKey = pk;
            Price = p;
            Action = act;
        }
    }

    private Dictionary<string, Product> m_products = new Dictionary<string, Product>();

    public static int EndlessClear = 20;

    public Dictionary<string, Product> Products
    {
        get { return m_products; }
    }

    /// <summary>
    /// True once any synced entry has Cate "CP", for example after FetchAndroid has added ZM_CP_1.
    /// The BAG, GP and KEY items from FetchBase alone leave it false.
    /// </summary>
    public bool IsFetch
    {
        get
        {
            foreach(var i in Products.Values)
            {
                if (i.IsSync && i.Cate == "CP") return true;
            }
            return false;
        }
    }

    public delegate void DgtUpdateProduct(string k);
    public static DgtUpdateProduct OnUpdateProduct;
    /// <summary>
    /// On failure ret is false, error holds the reason text, all amounts are 0 and stuffs is null.
    /// </summary>
    public delegate void DgtBuyResult(string k, bool ret, string error, int gp, int cp, int key, Dictionary<string, int> stuffs);
    public static DgtBuyResult OnBuyResult;

    private void Awake()
    {
        Instance = this;

        // These are static events, so OnDestroy must remove the same handlers or a destroyed
        // instance would keep receiving replies.
        HTTPServer.OnVerifyReciptFinish += OnVerifyReciptFinish;
        HTTPServer.OnSubmitExchangeNumFinish += OnSubmitExNum;
    }

    private void OnDestroy()
    {
        HTTPServer.OnVerifyReciptFinish -= OnVerifyReciptFinish;
        HTTPServer.OnSubmitExchangeNumFinish -= OnSubmitExNum;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Loads the base items and the CP packs. Calling it again only repeats OnUpdateProduct for
    /// keys that were unsynced, because synced entries return early.
    /// </summary>
    public void SubmitUpdateProduct()
    {
        FetchAndroid();
    }

    /// <summary>
    /// Each record has seven fields: Key|Cate|Name|Desc|PayKey|Price|Action. For CP-paid items
    /// Price is an amount of CP; ZM_STG_1 costs 288 CP.
    /// </summary>
    private void FetchBase()
    {
        string tt_products = string.Empty;

        tt_products = "ZM_STG_1|BAG|null|null|CP|288|STG_2+9;STC+3;"; 
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_STB_W|BAG|null|null|CP|288|STB_W_2+9;STM+3;MB_2+3;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_STB_S|BAG|null|null|CP|288|STB_S_2+9;STM+3;MB_2+3;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_STB_U|BAG|null|null|CP|288|STB_U_2+9;STM+3;MB_2+3;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_BAG_Z|BAG|null|null|CP|2880|STB_A_3+48;STG_3+48;MB_3+9;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_GP_1|GP|null|null|CP|60|GP+75000;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_GP_2|GP|null|null|CP|250|GP+320000;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_GP_3|GP|null|null|CP|1080|GP+1350000;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_KEY_1|KEY|null|null|CP|100|KEY+10;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_KEY_2|KEY|null|null|CP|500|KEY+50;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_KEY_3|KEY|null|null|CP|1000|KEY+100;";
        CallbackUpdateProduct(tt_products);
    }

    private void FetchTTT()
    {
        FetchBase();

        string tt_products = string.Empty;

        tt_products = "ZM_CP_1|CP|null|null|RMB|6|CP+60;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_CP_2|CP|null|null|RMB|30|CP+320;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_CP_3|CP|null|null|RMB|78|CP+880;";
        CallbackUpdateProduct(tt_products);

        tt_products = "ZM_CP_4|CP|null|null|RMB|198|CP+2280;";
        CallbackUpdateProduct(tt_products);
    }

    private void FetchIOS()
    {
        FetchBase();

        // These entries are written straight into the dictionary without CallbackUpdateProduct.
        // IsSync stays false and no OnUpdateProduct fires, so IsFetch does not count them.
        m_products["ZM_CP_1"] = new Product("ZM_CP_1", "CP", "null", "null", "RMB", 6f, "CP+60");
        m_products["ZM_CP_2"] = new Product("ZM_CP_2", "CP", "null", "null", "RMB", 30f, "CP+320");
        m_products["ZM_CP_3"] = new Product("ZM_CP_3", "CP", "null", "null", "RMB", 78f, "CP+880");
        m_products["ZM_CP_4"] = new Product("ZM_CP_4", "CP", "null", "null", "RMB", 198f, "CP+2280");
    }

    private void FetchAndroid()
    {
        FetchBase();

        string fake_products = string.Empty;

        fake_products = "ZM_CP_1|CP|null|null|RMB|6|CP+60;";
        CallbackUpdateProduct(fake_products);

        fake_products = "ZM_CP_2|CP|null|null|RMB|10|CP+110;";
        CallbackUpdateProduct(fake_products);

        fake_products = "ZM_CP_3|CP|null|null|RMB|20|CP+240;";
        CallbackUpdateProduct(fake_products);

        fake_products = "ZM_CP_4|CP|null|null|RMB|30|CP+380;";
        CallbackUpdateProduct(fake_products);
    }

    /// <summary>
    /// If the key already exists, only IsSync is set and the stored fields are not replaced from p;
    /// an entry that is already synced returns without notifying. A new record with other than
    /// seven fields is dropped, yet OnUpdateProduct still fires for arg[0]. float.Parse throws on a
    /// malformed price.
    /// </summary>
    public void CallbackUpdateProduct(string p)
    {
        string[] arg = p.Split('|');

        if (Products.ContainsKey(arg[0]))
        {
            if (Products[arg[0]].IsSync) return;
            else
            {
                Products[arg[0]].IsSync = true;
            }
        }
        else
        {
            if (arg.Length == 7)
            {
                Product pro = new Product(arg[0], arg[1], arg[2], arg[3], arg[4], float.Parse(arg[5]), arg[6]);
                pro.IsSync = true;

                Products[pro.Key] = pro;
            }
        }

        if (OnUpdateProduct != null)
        {
            OnUpdateProduct(arg[0]);
        }
    }

    /// <summary>
    /// Unknown keys do nothing. For CP items the balance is checked against the truncated price and
    /// deducted before the reward is granted: buying a 288 CP item needs CP of at least 288.
    /// </summary>
    public void SubmitBuyProduct(string k)
    {
        if (!Products.ContainsKey(k)) return;

        if (Products[k].PayKey == "CP")
        {
            if (PlayerInfo.Instance.CP < (int)Products[k].Price)
            {
                Common.Instance.MsgBox(Localization.instance.Get("UI_LeakCP"), 2f);
                return;
            }

            PlayerInfo.Instance.CP -= (int)Products[k].Price;

            BuyTTT(k);
        }
        else if (Products[k].PayKey == "RMB")
        {
            // The mask stays up until CallbackBuyResult disables it.
            Common.Instance.EnableMask();

            // Reaches the current Android activity through the Unity player class, so this path
            // depends on the Android player.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            activity.Call("BuyProduct", new object[] { k });
        }
    }

    private void BuyTTT(string k)
    {
        // Produces a reply in the same key|code|error|extra shape as the native purchase result,
        // so CP purchases share CallbackBuyResult. Code 0 means success.
        CallbackBuyResult(k + "|0|no error|null");
    }

    /// <summary>
    /// The dictionary indexer throws for an unknown pid. The CP received from an RMB purchase is
    /// doubled when FillMoney is still 0. For example, ZM_CP_2 at price 10 grants 220 instead of
    /// 110, and FillMoney then becomes 10, so later purchases are not doubled.
    /// </summary>
    public void DoBuyAction(string pid)
    {
        var due = Products[pid];

        int mul = 1;
        int gp = 0;
        int cp = 0;
        int key = 0;
        var stuffs = new Dictionary<string, int>();

        if (due.PayKey == "RMB")
        {
            if (PlayerInfo.Instance.FillMoney == 0)
            {
                mul = 2;
            }
            PlayerInfo.Instance.FillMoney += (int)due.Price;
        }

        // The trailing ';' leaves an empty last token, and it matches none of the branches below.
        var acts = due.Action.Split(';');
        foreach (var t in acts)
        {
            var splt = t.Split('+');

            if (string.Equals(splt[0], "GP"))
            {
                gp += int.Parse(splt[1]);
            }
            else if (string.Equals(splt[0], "CP"))
            {
                cp += int.Parse(splt[1]) * mul;
            }
            else if (string.Equals(splt[0], "KEY"))
            {
                key += int.Parse(splt[1]);
            }
            else if (splt[0].IndexOf("STB_") == 0)
            {
                // "STB_W_2+9" splits into STB, W and 2. The 9 is shared among the random ball keys
                // by integer division and each share is stored as "<key>_2". Three keys get 3
                // each; two keys would get 4 each, and the remainder is lost.
                var bkt = splt[0].Split('_');

                int bct = int.Parse(splt[1]);

                var keys = PartnerDB.Instance.GetBallKeyRandom(3, bkt[1]);

                for (int k = 0; k < keys.Count; k++)
                {
                    stuffs[keys[k] + "_" + bkt[2]] = bct / keys.Count;
                }
            }
            else if (splt[0].IndexOf("STG_") == 0)
            {
                // "STG_2+9" becomes VehicleDB.StuffKey + "_2" with count 9. Assignment means a
                // repeated token replaces the count instead of adding to it.
                var sst = splt[0].Split('_');

                int sct = int.Parse(splt[1]);

                string key_item = VehicleDB.StuffKey + "_" + sst[1];

                stuffs[key_item] = sct;
            }
            else if (splt[0].IndexOf("MB_") == 0)
            {
                // MB tokens keep the whole token as the stuff key, so "MB_2+3" stores MB_2 = 3.
                int mub = int.Parse(splt[1]);
                stuffs[splt[0]] = mub;
            }
        }

        // AutoSave is switched off while the balances change and then restored to its earlier
        // value before a single CacheSave, so the whole reward is written together.
        bool prev_auto_save = PlayerInfo.Instance.AutoSave;
        PlayerInfo.Instance.AutoSave = false;

        if (gp != 0)
        {
            PlayerInfo.Instance.GP += gp;
            // The Buy* totals record purchased amounts separately from the spendable balance.
            PlayerInfo.Instance.BuyGP += gp;
        }

        if (cp != 0)
        {
            PlayerInfo.Instance.CP += cp;
            PlayerInfo.Instance.BuyCP += cp;
        }

        if (key != 0)
        {
            PlayerInfo.Instance.MagicKey += key;
            PlayerInfo.Instance.BuyMagicKey += key;
        }

        foreach (var s in stuffs)
        {
            PlayerInfo.Instance.ModifyStuffCount(s.Key, s.Value);
        }

        PlayerInfo.Instance.AutoSave = prev_auto_save;
        PlayerInfo.Instance.CacheSave();

        if (OnBuyResult != null)
        {
            OnBuyResult(pid, true, string.Empty, gp, cp, key, stuffs);
        }

        // Reports the purchase to the analytics library. RMB purchases are logged as a payment
        // with the CP granted; CP purchases are logged as an item bought for its CP price.
        if (due.PayKey == "RMB")
        {
            Umeng.GA.Pay(due.Price, Umeng.GA.PaySource.移动, due.Key, 1, cp);
        }
        else
        {
            Umeng.GA.Buy(due.Key, 1, due.Price);
        }
    }

    /// <summary>
    /// Expects key|code|error|rest. The mask is cleared before parsing, so it is also cleared when
    /// the purchase fails. Fewer than three '|' make IndexOf return -1, and Substring then throws.
    /// For example, "ZM_GP_1|0|no error|null" gives key ZM_GP_1 and code 0, which leads to
    /// DoBuyAction.
    /// </summary>
    public void CallbackBuyResult(string text)
    {
        Common.Instance.DisableMask();

        string[] str = new string[4];

        int index = 0;
        int index_pre = 0;

        index = text.IndexOf('|',0);
        str[0] = text.Substring(0,index - index_pre);
        index_pre = index;
        index = text.IndexOf('|', index_pre + 1);
        str[1] = text.Substring(index_pre + 1,index - index_pre - 1);
        index_pre = index;
        index = text.IndexOf('|', index_pre + 1);
        str[2] = text.Substring(index_pre + 1, index - index_pre - 1);
        index_pre = index;

        // The last field takes everything after the third '|', including any further pipes.
        str[3] = text.Substring(index_pre + 1);

        int ret = int.Parse(str[1]);

        bool success = ret == 0;

        if (success)
        {
            DoBuyAction(str[0]);
        }
        else
        {
            if (OnBuyResult != null)
            {
                OnBuyResult(str[0], false, str[2], 0, 0, 0, null);
            }
        }
    }

    /// <summary>
    /// Expects hash|key|x|payload. The hash of the fixed prefix plus payload is compared to the
    /// first field without regard to case. A match credits the key in the second field. A mismatch
    /// reports failure and passes the first field as the error text.
    /// </summary>
    private void OnVerifyReciptFinish(string text)
    {
        string[] str = new string[4];

        int index = 0;
        int index_pre = 0;

        index = text.IndexOf('|',0);
        str[0] = text.Substring(0,index - index_pre);
        index_pre = index;
        index = text.IndexOf('|', index_pre + 1);
        str[1] = text.Substring(index_pre + 1,index - index_pre - 1);
        index_pre = index;
        index = text.IndexOf('|', index_pre + 1);
        str[2] = text.Substring(index_pre + 1, index - index_pre - 1);
        index_pre = index;

        str[3] = text.Substring(index_pre + 1);

        // MD5 校验
        string key = Common.Md5Sum("LD_SUCC" + str[3]);

        if (string.Equals(str[0].ToLower(), key.ToLower()))
        {
            DoBuyAction(str[1]);
        }
        else
        {
            if (OnBuyResult != null)
            {
                OnBuyResult(str[1], false, str[0], 0, 0, 0, null);
            }
        }
    }

    /// <summary>
    /// Same check as OnVerifyReciptFinish, but with three fields: hash|key|payload.
    /// </summary>
    private void OnSubmitExNum(string text)
    {
        string[] str = new string[3];

        int index = 0;
        int index_pre = 0;

        index = text.IndexOf('|', 0);
        str[0] = text.Substring(0, index - index_pre);
        index_pre = index;
        index = text.IndexOf('|', index_pre + 1);
        str[1] = text.Substring(index_pre + 1, index - index_pre - 1);
        index_pre = index;

        str[2] = text.Substring(index_pre + 1);

        // MD5 校验
        string key = Common.Md5Sum("LD_SUCC" + str[2]);

        if (string.Equals(str[0].ToLower(), key.ToLower()))
        {
            DoBuyAction(str[1]);
        }
        else
        {
            if (OnBuyResult != null)
            {
                OnBuyResult(str[1], false, str[0], 0, 0, 0, null);
            }
        }
    }

}
