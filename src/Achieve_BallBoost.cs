/*
 * Finishes a ball-rank achievement when, after any ball boost of its mode, the lowest rank across
 * that mode's balls equals LevelBoost + 2.
 */
using UnityEngine;

public class Achieve_BallBoost : AchieveBase
{
    public Ball.BallMode BMode;
    public int LevelBoost = 1;

    public override void Active()
    {
        base.Active();
        PlayerInfo.OnBallBoost += OnBallBoost;
    }

    public override void Inactive()
    {
        PlayerInfo.OnBallBoost -= OnBallBoost;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnBallBoost(Ball.BallMode bm, int idx, int prev, int curt)
    {
        if (bm != BMode)
            return;

        var infos = BMode == Ball.BallMode.Item ? PlayerInfo.Instance.ItemBallRanks : PlayerInfo.Instance.EffectBallRanks;
        {
            // Starts at 5, so ranks above 5 count as 5. An empty rank list also yields 5, which
            // matches only LevelBoost 3.
            int min_info = 5;
            foreach (var info in infos)
                min_info = Mathf.Min(info, min_info);
            if (min_info == LevelBoost + 2)
                FinishStage = 3;
        }
    }

    static public void GenerateSub(GameObject ct)
    {

    }
}
