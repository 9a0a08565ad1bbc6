// Replaces the NGUI 2.x UI kit: UILabel, a text widget.
using UnityEngine;

public class UILabel : UIWidget
{
	[HideInInspector][SerializeField] UIFont mFont;
	[HideInInspector][SerializeField] string mText = "";
	[HideInInspector][SerializeField] int mMaxLineWidth = 0;

	/// <summary>
	/// The label's text. Setting null leaves the text as it was, as in NGUI.
	/// </summary>
	public string text
	{
		get { return mText; }
		set
		{
			if (value != null && mText != value)
			{
				mText = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The size of the text in units of the font size (the transform's scale): the widest line in ems by
	/// x and the number of lines by y. Glyphs are estimated: half an em for ASCII, a full em otherwise.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			string s = StripEncoding(mText ?? "");
			float wrap = 0f;
			if (mMaxLineWidth > 0)
			{
				float fontSize = Mathf.Abs(transform.localScale.x);
				if (fontSize > 0f) wrap = mMaxLineWidth / fontSize;
			}

			float widest = 0f;
			int lines = 0;
			foreach (string line in s.Split('\n'))
			{
				float w = 0f;
				lines++;
				foreach (char ch in line)
				{
					float cw = ch < 128 ? 0.5f : 1f;
					if (wrap > 0f && w + cw > wrap && w > 0f)
					{
						widest = Mathf.Max(widest, w);
						lines++;
						w = 0f;
					}
					w += cw;
				}
				widest = Mathf.Max(widest, w);
			}
			return new Vector2(Mathf.Max(widest, 1f), Mathf.Max(lines, 1));
		}
	}

	// Removes NGUI's colour codes ([rrggbb] and [-]) that are not drawn.
	static string StripEncoding(string s)
	{
		if (s.IndexOf('[') < 0) return s;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '[')
			{
				if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; i++)
		{
			if (!System.Uri.IsHexDigit(s[i])) return false;
		}
		return true;
	}
}
