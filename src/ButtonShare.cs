/*
 * Shows an icon named by Create and passes clicks to an optional callback; a click does nothing
 * when no callback is set.
 */
using UnityEngine;

public class ButtonShare : MonoBehaviour 
{
    //===============================================
    public	delegate	void	DgtButtonClick();
    public 	DgtButtonClick	OnButtonClick = null;

	public	UISprite	UISpriteIcon;

    //===============================================
    public void Create( string k )
    {
    	UISpriteIcon.spriteName = k;
    }

	// Update is called once per frame
	void Update () 
	{
	
	}

    //===============================================
    private void OnClick()
    {
    	// The callback is public and nullable, so it is checked on every click.
    	if( OnButtonClick != null ) OnButtonClick();
    }
}
