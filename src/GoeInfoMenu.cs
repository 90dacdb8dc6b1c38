/*
 * Fills one row of the info list from a news Hashtable and passes a tap on the row back to the
 * owning GoeInfoList. The text looked up by news_title is split at "%n" into a subject and a body
 * line.
 */
using System;
using System.Collections;
using UnityEngine;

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
		// Keeps the first 16 characters and swaps '-' for '/', so a "YYYY-MM-DD hh:mm:ss" value
		// becomes "YYYY/MM/DD hh:mm". The value must hold at least 16 characters.
		string newsTime = (string)this.Data["news_time"];
		newsTime = newsTime.Substring(0, 16);
		newsTime = newsTime.Replace("-", "/");
		this.TimeStamp.text = newsTime;
		// Two-level lookup: news_type indexes IconType, and that result indexes IconName.
		this.TypeIcon.spriteName = this.InfoList.IconName[this.InfoList.IconType[(int)this.Data["news_type"]]];
		string newsText = GoeDataTableManager.Instance.GetText((int)this.Data["news_title"]);
		// The text before "%n" is the subject, and the text after the two marker characters is the
		// body. Without the marker, both labels show the whole text.
		int split = newsText.IndexOf("%n");
		if (split != -1)
		{
			string title = newsText.Substring(0, split);
			string template = newsText.Substring(split + 2);
			if (title.IndexOf("%s") != -1)
			{
				int newsType = (int)this.Data["news_type"];
				// For types 2 and 4 the "%s" is filled from a fixed text entry instead of
				// news_name.
				if (newsType != 2 && newsType != 4)
				{
					title = title.Replace("%s", (string)this.Data["news_name"]);
				}
				else
				{
					title = title.Replace("%s", GoeDataTableManager.Instance.GetText(300000012));
				}
			}
			template = template.Trim();
			template = template.Replace("\n", string.Empty);
			if ((int)this.Data["news_type"] == 0)
			{
				// For type 0, when the friend code is not in the friend list, the substring
				// "2aff00" in the subject is replaced by "ff9075".
				Hashtable hashtable = (Hashtable)this.Data["news_friend"];
				if (GoeUserStatusManager.Instance.GetFriendData(((int)hashtable["friend_cd"]).ToString()) == null)
				{
					title = title.Replace("2aff00", "ff9075");
				}
			}
			this.Subject.text = title;
			this.Template.text = template;
		}
		else
		{
			this.Subject.text = newsText;
			this.Template.text = newsText;
		}
	}

	public void TapBase()
	{
		// The new mark is cleared on the row before the list handles the tap.
		this.NewIcon.enabled = false;
		this.InfoList.TapMenuButton(this.Data);
	}
}
