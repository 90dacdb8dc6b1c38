/*
 * Fills a friend popup from a news Hashtable and opens that friend's full status on tap. SetData
 * fills the name, title, stats, avatar parameter, supporter skill and princess skill, then shows a
 * message whose text entry depends on whether the sender is already a friend. Update then cycles
 * through the menu's parameter panels on a timer.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeInfoPopUpFriend : MonoBehaviour
{
	public GoeFriendMenu Menu;
	public UILabel Text;
	private GoeInfoList InfoList;
	private int FriendCode;
	private int type;
	private float Cnt;

	public void SetData(Hashtable Data, GoeInfoList parent)
	{
		// When the entry is not a Hashtable, the fields are blanked and the method returns before
		// InfoList is set, so TapFriendStatus then does nothing.
		if (Data["news_friend"].GetType() != typeof(Hashtable))
		{
			this.Menu.PlayerName.text = string.Empty;
			this.Menu.Honor.text = string.Empty;
			this.Menu.Atk.text = string.Empty;
			this.Menu.Hp.text = string.Empty;
			this.Menu.Icon.SetLevel(0);
			this.Menu.Icon.SetIconJob(0, false);
			return;
		}
		this.InfoList = parent;
		GoeFriendStatusClass.FriendStatusStr friendStatusStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)Data["news_friend"]);
		this.FriendCode = int.Parse(friendStatusStr.FriendCode);
		if (friendStatusStr != null)
		{
			this.Menu.PlayerName.text = friendStatusStr.UserName;
			int titleId = friendStatusStr.TitleNameID;
			this.Menu.Honor.text = GoeGenericFunction.Instance.GetTitleName(titleId);
			this.Menu.Atk.text = friendStatusStr.Atk.ToString();
			this.Menu.Hp.text = friendStatusStr.HP.ToString();
			this.Menu.Icon.SetLevel(friendStatusStr.Level);
			this.Menu.Icon.SetIconJob(friendStatusStr.JobID, false);
			// Text 4000052 is the default and is replaced only when the princess has a positive
			// power value.
			this.Menu.AvatarParamLabel.text = GoeDataTableManager.Instance.GetText(4000052);
			if (friendStatusStr.PrincessID != 0)
			{
				GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
				GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
				if (tableData.ContainsId(friendStatusStr.PrincessID) && itemTable.ContainsId(friendStatusStr.PrincessID))
				{
					// The column name is built from the level, so level 3 reads "power_lv3".
					int power = itemTable.GetIntFromId(friendStatusStr.PrincessID, "power_lv" + friendStatusStr.PrincessLV);
					if (power > 0)
					{
						string paramText = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(friendStatusStr.PrincessID, "param_text"));
						paramText = paramText.Replace("%d", power.ToString());
						this.Menu.AvatarParamLabel.text = paramText;
					}
				}
			}
			int supporterID = friendStatusStr.SupporterID;
			if (supporterID != 0)
			{
				GoeTableData supporterTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
				int supporterDataID = GoeDataTableManager.Instance.GetSupporterDataID(supporterID, friendStatusStr.SupporterLV);
				this.Menu.SupporterLabel.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(supporterID, friendStatusStr.SupporterLV);
			}
			else
			{
				this.Menu.SupporterLabel.text = GoeDataTableManager.Instance.GetText(4000052);
			}
			this.Menu.PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);
			// The princess skill name replaces the default only when CheckItemRankIsOver8 returns
			// true.
			if (GoeGenericFunction.Instance.CheckItemRankIsOver8(friendStatusStr.PrincessID))
			{
				this.Menu.PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(friendStatusStr.PrincessID);
			}
			// Only panel 0 starts visible; Update advances from there.
			this.Menu.MaxPanelCnt = this.Menu.ParamPanel.Length;
			for (int i = 0; i < this.Menu.MaxPanelCnt; i++)
			{
				this.Menu.ParamPanel[i].enabled = false;
			}
			if (this.Menu.MaxPanelCnt > 0)
			{
				this.Menu.ParamPanel[0].enabled = true;
			}
		}
		string newsText;
		// A sender who is not in the friend list gets entry news_text, and a friend gets entry
		// news_text + 1.
		if (GoeUserStatusManager.Instance.GetFriendData(friendStatusStr.FriendCode) == null)
		{
			newsText = GoeDataTableManager.Instance.GetText((int)Data["news_text"]);
		}
		else
		{
			newsText = GoeDataTableManager.Instance.GetText((int)Data["news_text"] + 1);
		}
		newsText = newsText.Replace("%s", (string)Data["news_name"]);
		this.Text.text = newsText;
	}

	public void TapFriendStatus()
	{
		if (this.InfoList == null)
		{
			return;
		}
		this.InfoList.DrawFriendStatus(this.FriendCode);
	}

	private void Update()
	{
		// Every ParamChangeWaitTime seconds the next panel is shown, wrapping to 0: with 3 panels
		// it goes 0, 1, 2, 0. Cnt is reset to 0, so time beyond the threshold is dropped.
		this.Cnt += Time.deltaTime;
		if (this.Cnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime)
		{
			this.Cnt = 0f;
			this.type++;
			if (this.type >= this.Menu.MaxPanelCnt)
			{
				this.type = 0;
			}
			for (int i = 0; i < this.Menu.MaxPanelCnt; i++)
			{
				this.Menu.ParamPanel[i].enabled = false;
			}
			this.Menu.ParamPanel[this.type].enabled = true;
		}
	}
}
