/*
 * Drives the row of info tabs. It highlights the tab for a sort type, passes unread counts to the
 * first four tabs, and turns each tab tap into a GoeInfoList.SORT_TYPE request.
 */
using System.Collections;
using UnityEngine;

public class GoeSelectTab : MonoBehaviour
{
	public GoeInfoTab[] TabList;
	public GoeInfoList InfoList;

	public void SetSelectTab(GoeInfoList.SORT_TYPE _type)
	{
		base.StartCoroutine(this.WaitTap(_type));
	}

	/// <summary>
	/// The tabs are updated after one fixed update. Tab index i is matched against the enum's int
	/// value, so TabList must follow SORT_TYPE order.
	/// </summary>
	private IEnumerator WaitTap(GoeInfoList.SORT_TYPE _type)
	{
		yield return new WaitForFixedUpdate();
		for (int i = 0; i < this.TabList.Length; i++)
		{
			if ((int)_type == i)
			{
				this.TabList[i].SetSelect(true);
			}
			else
			{
				this.TabList[i].SetSelect(false);
			}
		}
		yield break;
	}

	public void EraseAllTab()
	{
		for (int i = 0; i < this.TabList.Length; i++)
		{
			this.TabList[i].EeaseTab();
		}
	}

	public void SetNewInfo(int All, int Friend, int Message, int Gift, int Achivement)
	{
		// Counts go to tabs 0 to 3 in this order.
		this.TabList[0].SetNewInfo(All);
		this.TabList[1].SetNewInfo(Friend);
		this.TabList[2].SetNewInfo(Message);
		this.TabList[3].SetNewInfo(Gift);
	}

	public void TapAllTab()
	{
		this.InfoList.TapTabButton(GoeInfoList.SORT_TYPE.NEW);
	}

	/// <summary>
	/// TapMessageTab sends FRIEND and TapInfoTab sends MESSAGE.
	/// </summary>
	public void TapMessageTab()
	{
		this.InfoList.TapTabButton(GoeInfoList.SORT_TYPE.FRIEND);
	}

	public void TapInfoTab()
	{
		this.InfoList.TapTabButton(GoeInfoList.SORT_TYPE.MESSAGE);
	}

	public void TapGiftTab()
	{
		this.InfoList.TapTabButton(GoeInfoList.SORT_TYPE.GIFT);
	}

	public void TapTrophyTab()
	{
		this.InfoList.TapTabButton(GoeInfoList.SORT_TYPE.ACHIEVEMENT);
	}
}
