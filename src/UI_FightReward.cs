/*
 * Builds the fight-reward row. It places an item icon for each of keys, CP and GP with a non-zero
 * count, plus one token icon per token entry, centred on RootItem, then enters.
 */
using System;
using UnityEngine;

public class UI_FightReward : DialogBase
{
    public GameObject PrefabItem;
    public GameObject PrefabToken;
    public GameObject RootItem;

    public int ItemInterval = 150;
    public int TokenInterval = 80;

    public void Create()
    {
        // total sums each present icon's interval minus half an item interval, and offset starts
        // at minus half of that. Keys, CP and one token give 150 + 150 + 80 - 75 = 305, a start of
        // -152, and icons at -152, -2 and 148.
        int total = 0;

        if (LooterMainMode.Instance.LootCountKey > 0)
            total += ItemInterval;

        if (LooterMainMode.Instance.LootCountCP > 0)
            total += ItemInterval;

        if (LooterMainMode.Instance.LootCountGP > 0)
            total += ItemInterval;

        if (LooterMainMode.Instance.LootCountToken.Count > 0)
            total += LooterMainMode.Instance.LootCountToken.Count * TokenInterval;

        total -= ItemInterval / 2;

        int offset = -total / 2;

        if (LooterMainMode.Instance.LootCountKey > 0)
        {
            GameObject go = Common.CreateObject(PrefabItem, RootItem);
            go.transform.localPosition = new Vector3(offset, 0, 0);
            go.GetComponentInChildren<UISprite>().spriteName = "Key";
            go.GetComponentInChildren<UISprite>().MakePixelPerfect();
            go.GetComponentInChildren<UILabel>().text = LooterMainMode.Instance.LootCountKey.ToString();
            offset += ItemInterval;
        }

        if (LooterMainMode.Instance.LootCountCP > 0)
        {
            GameObject go = Common.CreateObject(PrefabItem, RootItem);
            go.transform.localPosition = new Vector3(offset, 0, 0);
            go.GetComponentInChildren<UISprite>().spriteName = "CP";
            go.GetComponentInChildren<UISprite>().MakePixelPerfect();
            go.GetComponentInChildren<UILabel>().text = LooterMainMode.Instance.LootCountCP.ToString();
            offset += ItemInterval;
        }

        if (LooterMainMode.Instance.LootCountGP > 0)
        {
            GameObject go = Common.CreateObject(PrefabItem, RootItem);
            go.transform.localPosition = new Vector3(offset, 0, 0);
            go.GetComponentInChildren<UISprite>().spriteName = "GP";
            go.GetComponentInChildren<UISprite>().MakePixelPerfect();
            go.GetComponentInChildren<UILabel>().text = LooterMainMode.Instance.LootCountGP.ToString();
            offset += ItemInterval;
        }

        foreach (var pair in LooterMainMode.Instance.LootCountToken)
        {
            // Token keys are split on underscores: the first part names the sprite, and the second
            // must parse as an integer level or int.Parse throws.
            var ks = pair.Key.Split('_');
            int level = int.Parse(ks[1]);
            GameObject go = Common.CreateObject(PrefabToken,RootItem);
            go.transform.localPosition = new Vector3(offset, 0, 0);

            var sprites = go.GetComponentsInChildren<UISprite>();
            foreach (var v in sprites)
            {
                // Child sprites with _G in their name get the _G variant, tinted with quality
                // index level + 1 and an alpha argument of 0 at level 0 and 0.5 otherwise.
                if (v.name.Contains("_G"))
                {
                    v.spriteName = ks[0] + "_G";
                    v.color = Common.ColorQA_Alpha(level + 1, level == 0 ? 0f : 0.5f);
                }
                else
                    v.spriteName = ks[0];

                v.MakePixelPerfect();
            }

            offset += TokenInterval;
        }

        Enter(1.5f);
    }

    void OnDestroy()
    {
    }

}
