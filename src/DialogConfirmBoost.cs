/*
 * Shows a confirmation dialog with a title and rows that pair a previous value with a next value.
 * Pressing yes closes it.
 */
using UnityEngine;

public class DialogConfirmBoost : DialogBase
{
    public GameObject[] RootRcd;
    public UILabel UILabelTitle;
    public UILabel[] UILabelPrev, UILabelNext;
    public UIButtonMessage UIBtnMsgYes;

    public void Create(string title, string[] str_prev, string[] str_next, float delay = 0f)
    {
        UIBtnMsgYes.target = gameObject;
        UIBtnMsgYes.functionName = "OnClickYes";

        Enter(delay);
        UILabelTitle.text = title;
        if (str_prev != null)
        {
            for (int i = 0; i < str_prev.Length; i++)
            {
                UILabelPrev[i].text = str_prev[i];
                UILabelNext[i].text = str_next[i];
            }
            // Rows beyond the supplied pairs are hidden. With 2 pairs and 4 rows, rows 2 and 3 are
            // deactivated. A null str_prev leaves every label and row untouched.
            for (int i = str_prev.Length; i < RootRcd.Length; i++)
            {
                RootRcd[i].gameObject.SetActive(false);
            }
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
