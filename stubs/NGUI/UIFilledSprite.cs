// Replaces the NGUI 2.x UI kit: UIFilledSprite, a sprite drawn filled up to its fillAmount.
using UnityEngine;

public class UIFilledSprite : UISprite
{
	public override Type type { get { return Type.Filled; } }
}
