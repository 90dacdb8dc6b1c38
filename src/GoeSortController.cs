/*
 * Runs a sort and filter popup shared by three screens. OpenSortFilterPopUp records the caller,
 * the root layout and the screen; UpdatePopUp then copies that screen's stored filter flags and
 * sort type into local state and paints the buttons. Filter taps toggle the local copy, and a sort
 * tap opens a second dialog whose ascending or descending choice sets SortType. Only OK writes the
 * settings back to GoeUserStatusManager and, after a 0.31 s wait, into BriterenSortMain before
 * messaging the caller with true. Closing by mask or back button messages false and saves nothing.
 */
using UnityEngine;
using System.Collections;
using GameDataEditor;

public class GoeSortController : MonoBehaviour
{
	/// <summary>
	/// Chooses which stored settings are read and written, and which text IDs the labels use.
	/// </summary>
	public enum SCENE_TYPE
	{
		EQUIP_CHANGE,
		ITEM_UPGRADE,
		ITEM_SELL,
	}
	
	/// <summary>
	/// Its values double as indexes into RootObject and pTween, so both arrays need at least three
	/// entries in this order.
	/// </summary>
	public enum ROOT_TYPE
	{
		DRESS,
		OTHER,
		SORT_POPUP,
	}
	
	/// <summary>
	/// The first three members are descending and the last three ascending, in the same column
	/// order. So value % 3 gives the button column, and a value below 3 means descending: POWER_A
	/// (4) is column 1, ascending.
	/// </summary>
	public enum SORT_TYPE
	{
		RARE_D,
		POWER_D,
		UPGRADE_D,
		RARE_A,
		POWER_A,
		UPGRADE_A,
	}
	
	public UILabel[] SortButtonLabel_Dress;
	public UILabel[] SortButtonLabel_Other;
	public UILabel SortTypeLabel;
	public UILabel[] FilterButtonStar;
	
	public UISprite[] SortButton_Dress;
	public UISprite[] SortButton_Other;
	public UISprite[] FilterButton_Dress;
	public UISprite[] CheckMark_Dress;
	public UISprite[] FilterButton_Other;
	public UISprite[] CheckMark_Other;
	
	public GameObject[] RootObject;
	
	public BriterenSortMain SortMain;
	
	public TweenPosition[] pTween;
	
	private SCENE_TYPE SceneType;
	
	public GoeMaskAnimation[] ma;
	
	private ROOT_TYPE RootType;
	
	private SORT_TYPE SortType;
	
	/// <summary>
	/// Local copy of boxed int flags, with 1 for checked and any other value for unchecked.
	/// </summary>
	private ArrayList FilterSettings = new ArrayList();
	
	/// <summary>
	/// Column tapped among the sort buttons, held until a direction button turns it into SortType.
	/// </summary>
	private int ProvisionalSortType;
	
	private GameObject Parent;
	private string FunctionName;
	
	/// <summary>
	/// Three text IDs per screen, one per sort column; the first two are shared and only the third
	/// differs.
	/// </summary>
	private int[] SortButtonTextIDPower = { 2017123, 2017124, 2017125, };
	private int[] SortButtonTextIDValue = { 2017123, 2017124, 2018018, };
	private int[] SortButtonTextIDPoint = { 2017123, 2017124, 2017013, };
	
	void Awake( )
	{
		for(int i = 0; i < RootObject.Length; i++)
		{
			RootObject[i].SetActive(false);
		}
		
		// TweenMoveCheck counts an enabled tween as still moving, so the tweens start disabled to
		// let the first mask or back tap through.
		for(int i = 0; i < pTween.Length; i++)
		{
			pTween[i].enabled = false;
		}
	}
	
	
	public void OpenSortFilterPopUp(ROOT_TYPE _type, GameObject _parent, string _function, SCENE_TYPE _sceneType)
	{
		// These must be set before UpdatePopUp, which reads RootType and SceneType.
		RootType = _type;
		Parent = _parent;
		FunctionName = _function;
		
		SceneType = _sceneType;
		
		UpdatePopUp();
		
		GoeMaskManager.Instance.OpenMask(ma[0], 0.3f, 0.75f);
		pTween[(int)RootType].Play(true);
	}
	
	
	private void UpdatePopUp()
	{
		RootObject[(int)RootType].SetActive(true);
		
		for(int i = 0; i < FilterButtonStar.Length; i++)
		{
			if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
			{
				FilterButtonStar[i].text = GoeDataTableManager.Instance.GetText(2017129);
			}
			else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
			{
				FilterButtonStar[i].text = GoeDataTableManager.Instance.GetText(2018017);
			}
			else if(SceneType == SCENE_TYPE.ITEM_SELL)
			{
				FilterButtonStar[i].text = GoeDataTableManager.Instance.GetText(2018017);
			}
		}
		
		FilterSettings.Clear();
		
		ArrayList SettingTemp = null;
		
		if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
		{
			SettingTemp = GoeUserStatusManager.Instance.GetItemFilterSettings();
		}
		else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
		{
			SettingTemp = GoeUserStatusManager.Instance.GetItemUpGrageFilterSettings();
		}
		else if(SceneType == SCENE_TYPE.ITEM_SELL)
		{
			SettingTemp = GoeUserStatusManager.Instance.GetItemSellFilterSettings();
		}
		
		// Copied element by element, so toggles change FilterSettings and not the list object the
		// getter returned.
		for(int i = 0; i < SettingTemp.Count; i++)
		{
			FilterSettings.Add(SettingTemp[i]);
		}
		
		// DRESS has twelve filter buttons and the other layouts three. The loop stops early if
		// fewer flags are stored, so with five flags in DRESS only buttons 0 to 4 are refreshed.
		int num = 0;
		
		if(RootType == ROOT_TYPE.DRESS)
		{
			num = 12;
		}
		else
		{
			num = 3;
		}
		
		for(int i = 0; i < num; i++)
		{
			if(i >= FilterSettings.Count)
			{
				break;
			}
			
			UpdateFilterButton((int)FilterSettings[i] == 1 ? true : false, i);
		}
		
		if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
		{
			SortType = (SORT_TYPE)GoeUserStatusManager.Instance.GetItemSortType();
		}
		else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
		{
			SortType = (SORT_TYPE)GoeUserStatusManager.Instance.GetItemUpGradeSortType();
		}
		else if(SceneType == SCENE_TYPE.ITEM_SELL)
		{
			SortType = (SORT_TYPE)GoeUserStatusManager.Instance.GetItemSellSortType();
		}
		
		UpdateSortButton();
	}
	
	
	private void UpdateFilterButton(bool _State, int index)
	{
		if(RootType == ROOT_TYPE.DRESS)
		{
			// The check mark and the sprite name both follow the flag at the same index of the
			// current layout's arrays.
			CheckMark_Dress[index].enabled = _State;
		}
		else
		{
			CheckMark_Other[index].enabled = _State;
		}
		
		if(RootType == ROOT_TYPE.DRESS)
		{
			if(_State == true)
			{
				FilterButton_Dress[index].spriteName = "omakase_sentaku";
			}
			else
			{
				FilterButton_Dress[index].spriteName = "narabijun";
			}
		}
		else
		{
			if(_State == true)
			{
				FilterButton_Other[index].spriteName = "omakase_sentaku";
			}
			else
			{
				FilterButton_Other[index].spriteName = "narabijun";
			}
		}
	}
	
	
	private void UpdateSortButton()
	{
		// The selected column gets the selected sprite and the direction text; for example,
		// UPGRADE_A (5) gives column 2.
		int num = (int)SortType % 3;
		
		for(int i = 0; i < 3; i++)
		{
			if(i == num)
			{
				if(RootType == ROOT_TYPE.DRESS)
				{
					SortButton_Dress[i].spriteName = "omakase_sentaku";
				}
				else
				{
					SortButton_Other[i].spriteName = "omakase_sentaku";
				}
			}
			else
			{
				if(RootType == ROOT_TYPE.DRESS)
				{
					SortButton_Dress[i].spriteName = "narabijun";
				}
				else
				{
					SortButton_Other[i].spriteName = "narabijun";
				}
			}
			
			if(RootType == ROOT_TYPE.DRESS)
			{
				UpdateSortButtonText(SortButtonLabel_Dress[i], i, num);
			}
			else
			{
				UpdateSortButtonText(SortButtonLabel_Other[i], i, num);
			}
		}
	}
	
	
	private void UpdateSortButtonText(UILabel _label, int index, int type)
	{
		if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
		{
			_label.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDPower[index]);
		}
		else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
		{
			_label.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDPoint[index]);
		}
		else
		{
			// ITEM_SELL, and any other screen, falls through to the value text IDs.
			_label.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDValue[index]);
		}
		
		// Only the selected column gets a direction suffix: one text for descending types (below
		// 3) and another for ascending ones.
		if(index == type)
		{
			if((int)SortType < 3)
			{
				_label.text += GoeDataTableManager.Instance.GetText(2017127);
			}
			else
			{
				_label.text += GoeDataTableManager.Instance.GetText(2017126);
			}
		}
	}
	
	
	private void UpdateSelectSortDialog(int tapsorttype)
	{
		RootObject[(int)ROOT_TYPE.SORT_POPUP].SetActive(true);
		
		if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
		{
			SortTypeLabel.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDPower[tapsorttype]);
		}
		else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
		{
			SortTypeLabel.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDPoint[tapsorttype]);
		}
		else
		{
			SortTypeLabel.text = GoeDataTableManager.Instance.GetText(SortButtonTextIDValue[tapsorttype]);
		}
		
		GoeMaskManager.Instance.OpenMask(ma[1], 0.3f, 0.75f);
		pTween[(int)ROOT_TYPE.SORT_POPUP].Play(true);
	}
	
	
	private void AfterCloseSelectSortDialog()
	{
		UpdateSortButton();
		
		TapSecondMask();
	}
	
	
	IEnumerator WaitCloseSelectSortDialog()
	{
		// WaitForSeconds counts scaled game time. The dialog stays active for 0.31 s so its
		// closing tween can play before the object is hidden.
		yield return new WaitForSeconds(0.31f);
		
		RootObject[(int)ROOT_TYPE.SORT_POPUP].SetActive(false);
	}
	
	
	private void TapSortButton(GameObject gameobject)
	{
		// Buttons are told apart by GameObject name, so an unmatched name leaves
		// ProvisionalSortType at its last value.
		if(gameobject.name == "RareButton")
		{
			ProvisionalSortType = 0;
		}
		else if (gameobject.name == "PowerButton")
		{
			ProvisionalSortType = 1;
		}
		else if (gameobject.name == "UpGradeValueButton")
		{
			ProvisionalSortType = 2;
		}
		
		UpdateSelectSortDialog(ProvisionalSortType);
	}
	
	
	private void TapFilterButton(GameObject gameobject)
	{
		int Index = 0;
		
		if(gameobject.name == "UpgradeOK")
		{
			Index = 0;
		}
		else if(gameobject.name == "MasterMAX")
		{
			Index = 1;
		}
		else if(gameobject.name == "Star1And2")
		{
			Index = 2;
		}
		else if(gameobject.name == "PlatinumUp")
		{
			Index = 3;
		}
		else if(gameobject.name == "MaterialUp")
		{
			Index = 4;
		}
		else if(gameobject.name == "GoldBoxUp")
		{
			Index = 5;
		}
		else if(gameobject.name == "CoinUp")
		{
			Index = 6;
		}
		else if(gameobject.name == "AtkUp")
		{
			Index = 7;
		}
		else if(gameobject.name == "HPUp")
		{
			Index = 8;
		}
		else if(gameobject.name == "CriticalUp")
		{
			Index = 9;
		}
		else if(gameobject.name == "AvoidanceUp")
		{
			Index = 10;
		}
		else if(gameobject.name == "ReflectionDown")
		{
			Index = 11;
		}
		
		// A flag index past the end of the stored list is ignored, so no entry is ever added.
		if(Index >= FilterSettings.Count)
		{
			return;
		}
		
		// Toggles 1 to 0, and any other value to 1.
		FilterSettings[Index] = (int)FilterSettings[Index] == 1 ? 0 : 1;
		
		UpdateFilterButton((int)FilterSettings[Index] == 1 ? true : false, Index);
	}
	
	
	private void TapDescendingButton()
	{
		SortType = (SORT_TYPE)ProvisionalSortType;
		
		AfterCloseSelectSortDialog();
	}
	
	
	private void TapAscendingButton()
	{
		// Ascending adds 3 to the column, so the power column (1) becomes POWER_A (4).
		SortType = (SORT_TYPE)(ProvisionalSortType + 3);
		
		AfterCloseSelectSortDialog();
	}
	
	
	private void TapOkButton()
	{
		if(SceneType == SCENE_TYPE.EQUIP_CHANGE)
		{
			GoeUserStatusManager.Instance.SetItemFilterSettings(FilterSettings);
			GoeUserStatusManager.Instance.SetItemSortType((int)SortType);
		}
		else if(SceneType == SCENE_TYPE.ITEM_UPGRADE)
		{
			GoeUserStatusManager.Instance.SetItemUpGrageFilterSettings(FilterSettings);
			GoeUserStatusManager.Instance.SetItemUpGradeSortType((int)SortType);
		}
		else if(SceneType == SCENE_TYPE.ITEM_SELL)
		{
			GoeUserStatusManager.Instance.SetItemSellFilterSettings(FilterSettings);
			GoeUserStatusManager.Instance.SetItemSellSortType((int)SortType);
		}
		
		GoeMaskManager.Instance.CloseMask(ma[0], 0.31f);
		pTween[(int)RootType].Play(false);
		
		StartCoroutine(WaitCloseSortFilterPopUp(true));
	}
	
	
	private void TapResetButton()
	{
		// Reset sets every flag to 1 and the sort to RARE_D, but only in local state; nothing is
		// stored unless OK follows.
		for(int i = 0; i < FilterSettings.Count; i++)
		{
			FilterSettings[i] = 1;
		}
		
		SortType = SORT_TYPE.RARE_D;
		
		int num = 0;
		
		if(RootType == ROOT_TYPE.DRESS)
		{
			num = 12;
		}
		else
		{
			num = 3;
		}
		
		for(int i = 0; i < num; i++)
		{
			if(i >= FilterSettings.Count)
			{
				break;
			}
			
			UpdateFilterButton((int)FilterSettings[i] == 1 ? true : false, i);
		}
		
		UpdateSortButton();
	}
	
	
	private void TapBaseMask()
	{
		// Taps are ignored while any popup tween is running, which stops a second close from
		// starting mid-animation.
		if(TweenMoveCheck() == false)
		{
			return;
		}
		
		GoeMaskManager.Instance.CloseMask(ma[0], 0.31f);
		pTween[(int)RootType].Play(false);
		
		StartCoroutine(WaitCloseSortFilterPopUp(false));
	}
	
	
	private void TapSecondMask()
	{
		if(TweenMoveCheck() == false)
		{
			return;
		}
		
		GoeMaskManager.Instance.CloseMask(ma[1], 0.3f);
		pTween[(int)ROOT_TYPE.SORT_POPUP].Play(false);
		
		StartCoroutine(WaitCloseSelectSortDialog());
	}
	
	
	IEnumerator WaitCloseSortFilterPopUp(bool issort)
	{
		// Waits out the close tween before applying results. The sort type is cast by number, so
		// BriterenSortMain.ITEM_SORT_TYPE must use the same numbering as SORT_TYPE.
		yield return new WaitForSeconds(0.31f);
		
		if(issort == true)
		{
			BriterenSortMain.SortType = (BriterenSortMain.ITEM_SORT_TYPE)SortType;
			
			BriterenSortMain.ItemFilterState.Clear();
			
			for(int i = 0; i< FilterSettings.Count; i++)
			{
				BriterenSortMain.ItemFilterState.Add((int)FilterSettings[i]);
			}
		}
		
		if(Parent != null && string.IsNullOrEmpty(FunctionName) == false)
		{
			// With DontRequireReceiver, a parent that lacks the named method gets no error; the
			// bool tells it whether OK was pressed.
			Parent.SendMessage(FunctionName, issort, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	private bool TweenMoveCheck()
	{
		for (int i = 0; i < pTween.Length; i++)
		{
			if(pTween[i].enabled == true)
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	public void InputBackButton()
	{
		// The back button closes the inner sort dialog first when it is open, and otherwise the
		// whole popup.
		if(RootObject[(int)ROOT_TYPE.SORT_POPUP].activeSelf == true)
		{
			TapSecondMask();
		}
		else
		{
			TapBaseMask();
		}
	}
}
