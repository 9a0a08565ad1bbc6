/// <summary>
/// Tween ids: the values of UITweener.tweenGroup that Ball looks for among its tweens. They start
/// at 1, so a tween left in NGUI's default group 0 belongs to none of them.
/// </summary>
public class TI
{
	public enum TweenGroup
	{
		EnergyLevelup = 1,
		Selected = 2,
		Unselected = 3,
	}
}
