/*
 * Name entry dialog. The yes button is wired to OnYes, which shows a message box for an empty
 * name, a name that is too long or one with a rejected character. Otherwise it stores the text as
 * PlayerInfo.Username and leaves.
 */
using UnityEngine;

public class UI_MakeName : DialogBase
{
	public UIInput UIInputName;
	public UIButtonMessage UIBtnMsgYes;

	public void Create()
	{
		UIBtnMsgYes.target = gameObject;
		UIBtnMsgYes.functionName = "OnYes";
		Enter(4f);
	}

	void OnDestroy()
	{

	}

	void OnYes()
	{
		if (UIInputName.text == string.Empty)
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_ErrEmpty"), 4f);
		}
		else if (NameLength(UIInputName.text) > 12)
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_ErrLenMuch"), 4f);
		}
		else if (!NameValid(UIInputName.text))
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_ErrChar"), 4f);
		}
		else
		{
			PlayerInfo.Instance.Username = UIInputName.text;
			Leave();
		}
	}

	int NameLength(string name)
	{
		// Characters up to code 127 count as 1 and all others as 2. For example, two ASCII letters
		// plus two non-ASCII characters count as 6, against the limit of 12.
		int len = 0;
		for (int i = 0; i < name.Length; i++)
		{
			char ch = name[i];
			if (ch <= 127)
			{
				len++;
			}
			else
			{
				len += 2;
			}
		}
		return len;
	}

	bool NameValid(string name)
	{
		for (int i = 0; i < name.Length; i++)
		{
			char ch = name[i];
			// Only characters up to code 127 are checked: those in '0'–'9' or 'A'–'z' pass and any
			// other rejects the name. Higher characters always pass.
			if (ch <= 127)
			{
				// valid
				if (ch >= '0' && ch <= '9')
				{
					continue;
				}
				else if (ch >= 'A' && ch <= 'z')
				{
					continue;
				}
				else
				{
					return false;
				}
			}
		}

		return true;
	}
}
