/*
 * Extends normal equipment with three lists of critical skill names: tap, normal and preview. All
 * three are added to the asset bundle names after the base class's names, and each list is read by
 * index through its own getter.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvaterNormalEquipAdCritical")]
public class BriterenAvaterNormalEquipAdCritical : BriterenAvatarNormalEquip {
	public string[] 		tapCriticalSkillNames;
	public string[] 	normalCriticalSkillNames;
	public string[] 	normalCriticalSkillNamesforPreView;
	
	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		// Names are added in list order, tap then normal then preview, with null or empty entries
		// included.
		if(tapCriticalSkillNames.Length > 0) {foreach(string name in tapCriticalSkillNames){abnames.Add(name);}}
		if(normalCriticalSkillNames.Length > 0) {foreach(string name in normalCriticalSkillNames) {abnames.Add(name);}}
		if(normalCriticalSkillNamesforPreView.Length > 0){foreach(string name in normalCriticalSkillNamesforPreView) {abnames.Add(name);}}
	}
	
	public string GetTapCriticalSkillName(int index) {
		// Returns null both for an index at or past the array length and for an empty entry, so
		// callers test one value: index 2 of a two-element array gives null.
		if(index < tapCriticalSkillNames.Length) {
			if(!string.IsNullOrEmpty(tapCriticalSkillNames[index])) {
				return tapCriticalSkillNames[index];
			}
		}
		return null;
	}
	
	public string GetNormalCriticalSkillName(int index) {
		if(index < normalCriticalSkillNames.Length) {
			if(!string.IsNullOrEmpty(normalCriticalSkillNames[index])) {
				return normalCriticalSkillNames[index];
			}
		}
		return null;
	}
	
	public string GetNormalCriticalSkillNameForPreView(int index) {
		if(index < normalCriticalSkillNamesforPreView.Length) {
			if(!string.IsNullOrEmpty(normalCriticalSkillNamesforPreView[index])) {
				return normalCriticalSkillNamesforPreView[index];
			}
		}
		return null;
	}
}
