/*
 * Spawns one pooled battle object per RunElement from spawnAssetNames, picking the entry by
 * SpawnMode. The new object takes the owner's top owner, layer, scale and attack settings. The
 * spawn point is this element's transform, or a named avatar node when one is set and found.
 * Spawned ex bullets also get a scaled move speed and, depending on targetType, an enemy target
 * taken from the running skill or from the parent battle controller.
 */
using UnityEngine;
using System.Collections;


[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillNodeSpawnElement")]
public class BriterenSkillNodeSpawnElement : BriterenSkillBaseElement2 {
	public enum SpawnMode {
		Loop = 0,
		Clamp,
		Random,
	}

	private enum TargetType {
		//! ターゲットの参照先を使わない.
		None = 0,
		//! BriterenSkillManagerのターゲットを参照.
		DependOnSkillManager,
		//! NorvaLixControllerのターゲットを参照.
		DependOnBattleController,
	}

	private enum ScaleType {
		//! SkillManagerのスケールを使う.
		SkillScale = 0,
		//! SkillManagerのモデルスケールを使う.
		ModelScale,
	}

	public string[]	spawnAssetNames;	//!< 生成するオブジェクトのアセットバンドル名.
	public bool copyAtkPower = true;	//!< 攻撃力を親から引き継ぐか.
	public SpawnMode spawnMode = SpawnMode.Loop;	//!< 生成モード.
	public bool throughWallWithoutBullet = false;	//!< 敵の攻撃弾を全部地形貫通させる.
	public string spawnNodeName;	//!< 生成位置にするノード.
	
	[SerializeField]
	private TargetType targetType = TargetType.None;	//!< ターゲットの参照先.
	[SerializeField]
	private ScaleType scaleType = ScaleType.SkillScale;					//!< 設定時のスケール類.

	/// <summary>
	/// Starts at -1, so Loop and Clamp pick index 0 first. The value carries over between runs.
	/// </summary>
	private	int		spawnIndex	= -1;	//!< 前回生成番号.


	public override void GetAssetBundles(ArrayList abnames) {
		if (spawnAssetNames != null) {
			foreach (string assetname in spawnAssetNames) {
				abnames.Add(assetname);
			}
		}
	}
	
	// エフェクトの処理実行、開始時に1回だけ処理される.
	public override void RunElement() {
		if (recoveryFlag) {
			return;
		}

		// 生成対象が設定されていなければ確定で何もしない.
		if (spawnAssetNames.Length == 0) {
			return;
		}
		
		if (onceFlag) {
			// 一度処理した.
			return;
		}
		

		// 生成対象の決定.
		switch (spawnMode) {
		// With three names, Loop yields 0,1,2,0,1 and Clamp yields 0,1,2,2,2. Random.Range with
		// int bounds excludes the upper bound, so it gives any valid index.
		case SpawnMode.Loop:
			spawnIndex++;
			// インデックスが配列数を超えていたら.
			if (spawnIndex >= spawnAssetNames.Length) {
				spawnIndex = 0;
			}
			break;
		case SpawnMode.Clamp:
			spawnIndex++;
			// インデックスが配列数を超えていたら.
			if (spawnIndex >= spawnAssetNames.Length) {
				spawnIndex = (spawnAssetNames.Length-1);
			}
			break;
		case SpawnMode.Random:
			spawnIndex = Random.Range(0, spawnAssetNames.Length);
			break;
		}

		float skillScale = 1f;
		float modelScale = 1f;
		if (parentSkillManagerScr) {
			skillScale = parentSkillManagerScr.GetSkillScale();
			modelScale = parentSkillManagerScr.GetModelScale();
		}
		
		Transform selfTrans = myTransform;
		Vector3 trans = myTransform.position;
		Quaternion angle = myTransform.rotation;
		// 生成位置が設定されていたら.
		if (parentBattleController && !string.IsNullOrEmpty(spawnNodeName)) {
			Transform selfNodeTrans = parentBattleController.GetAvatar().GetNode(spawnNodeName);
			if (selfNodeTrans != null) {
				trans = selfNodeTrans.position;
				angle = selfNodeTrans.rotation;
				selfTrans = selfNodeTrans;
			}
		}

		string assetName = spawnAssetNames[spawnIndex];
		// An empty entry spawns nothing, but the index has already advanced.
		if (string.IsNullOrEmpty(assetName)) {
			return;
		}

		GameObject asset = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetName) as GameObject;

		if (asset == null) {
			return;
		}

		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject , asset , trans , angle);
		if (obj) {
			NorvaLixController2	bcScr = obj.GetComponent<NorvaLixController2>();
			bcScr.GetSkillManager().SetTopOwnerID(GetTopOwnerID());	// トップオーナーを設定.
			
			bcScr.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			if (parentSkillManagerScr) {
				// The spawned object takes the skill manager's layer. throughWallWithoutBullet
				// then changes only layer 31 to 15.
				obj.layer = parentSkillManagerScr.myGameObject.layer;
			}

			if (throughWallWithoutBullet && obj.layer == 31) {
				obj.layer = 15;
			}

			// 距離に反映させるものが skill だったら
			if (scaleType == ScaleType.SkillScale) {
				// Take skillScale 2 and modelScale 1.5 with ScaleType.ModelScale: localScale
				// becomes (1.5,1.5,1.5) and bullet speed is multiplied by 1.5. SetSkillScale below
				// still receives 2 in both modes.
				bcScr.myTransform.localScale = new Vector3(skillScale,skillScale,skillScale);
			} else if (scaleType == ScaleType.ModelScale) {
				bcScr.myTransform.localScale = new Vector3(modelScale, modelScale, modelScale);
			}
			
			// スキルスケール値を反映.
			bcScr.GetSkillManager().SetSkillScale( skillScale );

			// 親のパワーを引き継ぐ.
			if (parentBattleController) {
				if (copyAtkPower) {
					// Attack power is copied only when copyAtkPower is set. Hit rate, parent
					// controller and attribute are taken from the parent whenever one exists.
					bcScr.atkPower = parentBattleController.GetAtkPower();
				}
				bcScr.hitRituPower = parentBattleController.GetAtkHitPower();
				bcScr.SetParentBattleController( parentBattleController );
				
				bcScr.attributeType = parentBattleController.GetAtkAttribute();
			}
			
			// 亜種弾.
			GoeExBulletBattleController eeScr = (bcScr) as GoeExBulletBattleController;
			if (eeScr) {
				eeScr.moveSpeed *= (scaleType == ScaleType.SkillScale) ? skillScale : modelScale;

				// With TargetType.None the bullet's target data is left untouched.
				switch (targetType) {
				case TargetType.DependOnSkillManager:
					// スキルマネージャから取れるならそちらを優先.
					if (parentSkillManagerScr != null) {
						GoeSkill2 skill = parentSkillManagerScr.GetRunningSkill();
						if (skill != null) {
							eeScr.SetEnemyTargetData(skill.GetSkillTargetId());
						}
					}
					break;
				case TargetType.DependOnBattleController:
					// スキルマネージャから取れなかった.取れないことは無いけど.
					if (parentBattleController != null) {
						eeScr.SetEnemyTargetData(parentBattleController.GetEnemyTargetID());
					}
					break;
				}
			}
		}
	}
}
