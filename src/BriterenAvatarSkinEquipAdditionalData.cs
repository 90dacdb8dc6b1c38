/*
 * Attaches extra avatar data, a fixed list of normal skill names, to a skin equipment object.
 * Those names are added to the asset bundle names the base class gathers. AddCopyedComponent puts
 * an equivalent component on another object that shares the same data.
 */
using UnityEngine;
using System.Collections;

[DisallowMultipleComponent]
[RequireComponent(typeof(BriterenAvatarSkinEquip))]
public class BriterenAvatarSkinEquipAdditionalData : BriterenAssetBundleCollection {
	#region property
	// アバターの追加データ
	public BriterenAvatarAdditionalData AdditionalData {
		get { return additionalData; }
		private set { additionalData = value; }
	}
	#endregion

	#region field
	[SerializeField]
	BriterenAvatarAdditionalData additionalData = new BriterenAvatarAdditionalData();
	#endregion

	#region override
	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		// The skill names come after the base class's names, and null or empty slots of the
		// five-element array are added as they are.
		abnames.AddRange(AdditionalData.GetAssetBundleNames());
	}
	#endregion

	#region public method
	// 引数のオブジェクトにコンポーネントをコピーする
	public void AddCopyedComponent(GameObject targetObj) {
		if(targetObj == null) {
			return;
		}
		var component = targetObj.AddComponent<BriterenAvatarSkinEquipAdditionalData>();
		// The copy shares the same BriterenAvatarAdditionalData instance, so edits on one component
		// are seen by the other.
		component.AdditionalData = additionalData;
		// Also carries over the base class's useAssetBundleNames value, so the copy is set up like
		// the source.
		component.useAssetBundleNames = useAssetBundleNames;
	}
	#endregion
}

#region class
[System.Serializable]
public class BriterenAvatarAdditionalData {
	#region field
	// 通常スキル
	public string[] normalSkillNames = new string[5];
	#endregion

	#region public method
	// 取得したいアセットバンドル名を保有している Aaarry を返す
	public ArrayList GetAssetBundleNames() {
		ArrayList abnames = new ArrayList();
		abnames.AddRange(normalSkillNames);
		return abnames;
	}
	#endregion
}
#endregion
