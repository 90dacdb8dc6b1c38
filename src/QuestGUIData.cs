/*
 * Holds one quest list entry: its ID, clear flag, sort key, text IDs and texts, icon, and the list
 * item built for it.
 */
using UnityEngine;

public class QuestGUIData
{
	public int mID = 0;
	public bool clearFlag = false;
	
	public int questInfoTxtID = 0;
	public int questInfoDetailTxtID = 0;
	public int questGetInfoTxtID = 0;
	public int questAchievementInfoTxtID = 0;
	public int questIconID = 0;
 	public int SortID = 0; 
	
	public string questIconName;

	public string questInfo;
	public string questInfoDetail;
	public string questGetInfo;
	public string questAchievementInfo;
	
	public GameObject gameObjRef = null;
}
