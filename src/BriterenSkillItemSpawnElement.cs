/*
 * Creates one stage item of the chosen type at this element's position when the skill runs,
 * looking up its asset path through the battle manager and loading the asset from the patch
 * manager. The item is instantiated directly, registered as an item unit and given its index and
 * asset path, and can scale in with an iTween animation.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillItemSpawnElement")]
public class BriterenSkillItemSpawnElement : BriterenSkillBaseElement2 {

	public enum SpawnAnimation {
		None,			// アニメなし
		ScaleIn,		// 小さいからでかくなる
	}

	//===============================================================
	// Element共通
	//===============================================================

	public NorvaLix.StageItem		putItemType;	// 落とすアイテム
	public SpawnAnimation			spawnAnimation;	// アニメーション
	public float					spawnAnimationTime = 0.5f;
	public iTween.EaseType			spawnAnimationEaseType = iTween.EaseType.easeOutBack;

	//===============================================================
	// ゲーム用制御コード
	//===============================================================

	// スキル実行中毎フレーム呼ばれる
	public override void RunElement() {
		if (recoveryFlag) return;	// リカバリー実行中は動かない
		if (onceFlag) return;
		
		CreateItem();
	}

	// アイテム作成
	private void CreateItem() {
		// アイテム無しならスルー
		if (putItemType == NorvaLix.StageItem.None)
			return;

		Vector3 pos = this.transform.position;
		Quaternion rot = Quaternion.identity; ;
		
		string assetfullname = NorvaLixManager.Instance.GetStageItemAssetPath (putItemType);
		if (string.IsNullOrEmpty (assetfullname))
			return;
		
		GameObject objsample = BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, assetfullname) as GameObject;		// サンプルを本物に変える
		
		if (objsample) {
			GameObject newone = GameObject.Instantiate(objsample, pos, rot) as GameObject;

			// アイテム管理にオブジェクト追加
			int idx = NorvaLixManager.Instance.itemUnits.Count;
			NorvaLixManager.Instance.AddBattleObject(newone, NorvaLix.UnitType.Item);

			GoeItemBattleController2 itembc = newone.GetComponent<GoeItemBattleController2>();
			itembc.itemIndex = idx;
			itembc.SetItemAssetPath(assetfullname);

			if (spawnAnimation == SpawnAnimation.ScaleIn) {
				// Starts at 0.01 and tweens local scale to exactly 1 over spawnAnimationTime,
				// whatever the prefab's own scale.
				itembc.myTransform.localScale = Vector3.one * 0.01f;
				iTween.ScaleTo(newone, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", spawnAnimationTime, "islocal", true, "easeType", spawnAnimationEaseType));
			}
		}
	}
}
