/*
 * Highlights the sort tab that matches a SORT_TYPE, using the enum's integer value as the index
 * into TabList.
 */
using UnityEngine;
using System.Collections;

// ソートボタンのタブクラス
public class BriterenNPCListSelectTab : MonoBehaviour {
	//--------------------------------------------------------
	// attributes
	public BriterenNPCListTab[] TabList;

	public BriterenNPCUpgradeEquipScene Parent;

	//--------------------------------------------------------
	// functions
	public void SetSelectTab(BriterenNPCUpgradeEquipScene.SORT_TYPE _type) {
		StartCoroutine(WaitTap(_type));
	}

	private IEnumerator WaitTap(BriterenNPCUpgradeEquipScene.SORT_TYPE _type) {
		// The selection is applied after the next physics step, so SetSelectTab returns before any
		// tab changes.
		yield return new WaitForFixedUpdate();
		int i = (int)_type;
		for (int n = 0; n < TabList.Length; n++)
		{
			// Exactly one tab ends up selected when the value is within TabList's range; otherwise
			// all tabs are deselected.
			if ( i == n ) { TabList[n].SetSelect(true); }
			else { TabList[n].SetSelect(false); }
		}
	}
	
	//--------------------------------------------------------
	// event function
	
	public void TapAllTab() {
	}
	
	public void TapShortTab() {
	}

	public void TapMiddleTab() {
	}

	public void TapLongTab() {
	}

	public void TapCollaboTab() {
	}
	
	public void TapLevelTab() {
	}
}
