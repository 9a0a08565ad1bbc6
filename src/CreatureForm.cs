/*
 * Holds a sprite and its sprite animation as inspector references; Start and Update do nothing.
 */
using UnityEngine;

public class CreatureForm : MonoBehaviour 
{

	public UISprite UISpriteForm;
    public UISpriteAnimation UISpriteAnimForm;

	//==========================================================================
	void Start ()
	{	

	}
	//==========================================================================
	void Update ()
	{

	}
}
