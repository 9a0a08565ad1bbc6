// Replaces the NGUI 2.x UI kit: UISlicedSprite, a sprite drawn nine-sliced.
using UnityEngine;

public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}
