/*
 * Turns off chosen renderers of an avatar's current equipment by looking up each configured index
 * in the equipment's renderer list. Indices past the list end and null entries are skipped.
 */
using UnityEngine;

public class BriterenAvatarSkinDisabler : MonoBehaviour {
	#region field

	[SerializeField]
	int[] disableTargetIndex = new int[0];

	#endregion

	#region public method

	// レンダラー無効化
	public void DisableRenderer(NorvaLixController2 bc) {
		if(bc == null) {
			return;
		}
		if(bc.myAvatar == null) {
			return;
		}
		var nowEquip = bc.myAvatar.GetNowEquip();
		var rendererList = nowEquip.GetRendererList();
		if(rendererList == null) {
			return;
		}
		for(int i = 0; i < disableTargetIndex.Length; ++i) {
			int index = disableTargetIndex[i];
			if(rendererList.Count <= index) {
				continue;
			}
			if(rendererList[index] == null) {
				continue;
			}
			rendererList[index].enabled = false;
		}
	}

	#endregion
}
