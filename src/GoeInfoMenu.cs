using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One row of the news inbox list; it keeps the news hashtable so a tap can hand the same entry
/// back to the list.
/// </summary>
public class GoeInfoMenu : MonoBehaviour
{
	public UILabel TimeStamp;
	public UILabel Subject;
	public UILabel Template;
	public UISprite NewIcon;
	public UISprite TypeIcon;
	public UIDragObject DragPanel;
	private GoeInfoList InfoList;
	private Hashtable Data;

	public void SetInfoMenu(GoeInfoList _info, Hashtable _ht, bool isRead)
	{
		this.InfoList = _info;
		this.Data = _ht;
		if (isRead)
		{
			this.NewIcon.enabled = false;
		}
		else
		{
			this.NewIcon.enabled = true;
		}
		string text = (string)this.Data["news_time"];
		// Keeps the first 16 characters of the timestamp and shows dashes as slashes; a shorter
		// string throws here.
		text = text.Substring(0, 16);
		text = text.Replace("-", "/");
		this.TimeStamp.text = text;
		this.TypeIcon.spriteName = this.InfoList.IconName[this.InfoList.IconType[(int)this.Data["news_type"]]];
		string text2 = GoeDataTableManager.Instance.GetText((int)this.Data["news_title"]);
		// A title holding "%n" is split into a subject (before it) and a body (after it, with the
		// two marker characters dropped).
		int num = text2.IndexOf("%n");
		if (num != -1)
		{
			string text3 = text2.Substring(0, num);
			string text4 = text2.Substring(num + 2);
			if (text3.IndexOf("%s") != -1)
			{
				int num2 = (int)this.Data["news_type"];
				// Types 2 and 4 show a fixed text in place of the sender's name.
				if (num2 != 2 && num2 != 4)
				{
					text3 = text3.Replace("%s", (string)this.Data["news_name"]);
				}
				else
				{
					text3 = text3.Replace("%s", GoeDataTableManager.Instance.GetText(300000012));
				}
			}
			text4 = text4.Trim();
			text4 = text4.Replace("\n", string.Empty);
			// Type 0 recolours the subject when the sender is not in the friend list, so the two
			// cases read differently.
			if ((int)this.Data["news_type"] == 0)
			{
				Hashtable hashtable = (Hashtable)this.Data["news_friend"];
				if (GoeUserStatusManager.Instance.GetFriendData(((int)hashtable["friend_cd"]).ToString()) == null)
				{
					text3 = text3.Replace("2aff00", "ff9075");
				}
			}
			this.Subject.text = text3;
			this.Template.text = text4;
		}
		else
		{
			this.Subject.text = text2;
			this.Template.text = text2;
		}
	}

	/// <summary>
	/// Clears the new mark locally before the list handles the tap.
	/// </summary>
	public void TapBase()
	{
		this.NewIcon.enabled = false;
		this.InfoList.TapMenuButton(this.Data);
	}
}
