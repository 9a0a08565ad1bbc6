// Replaces the NGUI 2.x UI kit: UIButton, marks an object as a button (its clicks are sent by UIButtonMessage).
using UnityEngine;

public class UIButton : UIButtonColor
{
}
