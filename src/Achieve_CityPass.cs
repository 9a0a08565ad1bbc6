/*
 * Raises a city's achievement stage to the lowest star count among all its levels whenever one of
 * that city's levels is cleared.
 */
using UnityEngine;

public class Achieve_CityPass : AchieveBase
{
    public string CityKey;

    public override void Active()
    {
        base.Active();
        PlayerInfo.OnLevelClear += OnLevelClear;
    }

    public override void Inactive()
    {
        PlayerInfo.OnLevelClear -= OnLevelClear;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnLevelClear(string city, string level, int star_mask, int star_mask_prev)
    {
        if (city != CityKey)
            return;

        int min_stars = int.MaxValue;
        var ci = WorldDB.Instance.FindCityByKey(CityKey);
        foreach (var li in ci.Levels)
        {
            // For example, clear masks with 3, 2 and 3 set bits give min_stars 2. FinishStage only
            // ever increases, so a lower result leaves it as it is.
            min_stars = Mathf.Min(Common.GetBitCount(PlayerInfo.Instance.GetLevelClearMask(ci.Key, li.Key)), min_stars);
        }

        if (min_stars > FinishStage)
            FinishStage = min_stars;
    }
}
