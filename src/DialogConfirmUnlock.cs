/*
 * Shows an unlock confirmation with a title and one star marker chosen by the star count. Pressing
 * yes closes it.
 */
using UnityEngine;

public class DialogConfirmUnlock : DialogBase
{
    public UILabel UILabelTitle;
    public UIButtonMessage UIBtnMsgYes;
    public GameObject[] RootStar;

    public void Create(string title, int star, float delay)
    {
        UIBtnMsgYes.target = gameObject;
        UIBtnMsgYes.functionName = "OnClickYes";
        Enter(delay);
        UILabelTitle.text = title;
        // Only RootStar[star - 1] is shown. A star of 3 lights index 2 alone, while 0 or a value
        // above the array length lights none.
        for (int i = 0; i < RootStar.Length; i++)
        {
            if (i == (star - 1))
                RootStar[i].SetActive(true);
            else
                RootStar[i].SetActive(false);
        }
    }

    public override void Update()
    {
        base.Update();
    }

    private void OnClickYes()
    {
        Leave();
    }
}
