/*
 * Picks one prefab name per run and spawns a pooled bullet from it, aimed at the owner's current
 * enemy target. RunElement first advances spawnIndex by spawnMode and can re-target through the
 * target selector. It then picks a spawn point from a named avatar node, the target point, or this
 * element's offset under the skill manager. The rotation turns toward the target, adds a
 * distance-based tilt, is clamped to the up/down limits and gets random spread. A clamped aim, no
 * target or an item target can switch to spawnOutAssetNames at the same index. The bullet then
 * takes scale, layer, power, parent and velocity, and an ex-bullet also gets a destination.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// target位置に弾をSpawnする実行Element ver.2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillTargetSpawnElement2")]
public class BriterenSkillTargetSpawnElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Indexed by spawnIndex; RunElement returns before doing anything when this array is empty.
	/// </summary>
	public string[] spawnAssetNames;
	/// <summary>
	/// Read at the same spawnIndex as spawnAssetNames; when this list is null or shorter than that
	/// index, the spawnAssetNames entry is used instead.
	/// </summary>
	public string[] spawnOutAssetNames;		// 範囲外で使用するアセット名リスト
    public bool itemTargetOutAsset = false;	// scale数値アイテムを対象で範囲外アセット名を使用するかどうか

	/// <summary>
	/// How RunElement advances spawnIndex each run. Loop wraps to 0, Clamp stops at the last entry,
	/// and Random draws uniformly. With three names, Loop gives 0,1,2,0 and Clamp gives 0,1,2,2.
	/// </summary>
	public enum SpawnMode
	{
		Loop,
		Clamp,
		Random,
	}
	public SpawnMode spawnMode;

	/// <summary>
	/// How GetSpawnNodeName walks spawnNodeNames. None keeps reading the current index, which is 0
	/// unless it was changed. Loop advances and wraps after each read. Random draws a new index on
	/// every call.
	/// </summary>
	private enum SpawnNodeType
	{
		None,
		Loop,
		Random,
	};
	[SerializeField]
	private List<string> spawnNodeNames = new List<string>();
	private int spawnNodeNameIndex = 0;

    /// <summary>
    /// Enemies whose popEnemyID is in this list are never aimed at weak points; they keep the
    /// target point reported by the owner.
    /// </summary>
    [SerializeField]
    private List<int> ignoreWeakPointPopEnemyIds = new List<int>();
    

	/// <summary>
	/// Starts at -1 so the first Loop or Clamp increment yields index 0.
	/// </summary>
	private int spawnIndex = -1;

	/// <summary>
	/// Degrees of tilt per unit of Z distance to the target; magnitudes under 0.01 switch the tilt
	/// off.
	/// </summary>
	public float oneMeterHoseiAngle;	//target1メートルにつきの補整角度
	public float rotationRandomAngle;	//角度のブレ補整のランダム設定

	public float upRangeAngle = 20.0f;		//上空への角度
	public float downRangeAngle = 20.0f;	//下方への角度

	/// <summary>
	/// Upper bound in degrees on that tilt, applied with Mathf.Min after the distance factor.
	/// </summary>
	public float oneMeterHoseiLimitAngle = 15.0f; //上記角度の制限

	/// <summary>
	/// Multiplies the skill manager rigidbody's velocity before it is copied onto a non-kinematic
	/// bullet; 0 leaves the bullet at rest.
	/// </summary>
	public float forceMultiply;			//親オブジェクトの力を反映させる場合の未掛け算

	/// <summary>
	/// When set, a bullet that ends up on layer 31 after copying the parent layer is moved to layer
	/// 15.
	/// </summary>
	public bool throughWallWithoutBullet;	//壁を貫通しない

	public bool changeOwnerDirection;		//ターゲットの方向を向くかどうか

	public bool copyOwnerEquipModel;		//親の受け持っているオブジェクトのモデルをコピー

	public bool copyAtkPower = true;        //親の攻撃力をコピーするか
	public bool copySkillScale = true;		//親のスキル倍率をコピーするか

	[SerializeField]
	private bool isEnabledTargetSelector = false; 	// ターゲット選択を有効化
	[SerializeField]
	private Vector3 offsetPositionTargetSelector = Vector3.zero;
	[SerializeField]
	private bool onceTargetSelector = true;
	/// <summary>
	/// Set after the first search when onceTargetSelector is on, so later runs reuse the selector's
	/// stored results unless no enemies remain alive.
	/// </summary>
	private bool doneTargetSelector = false;
	[SerializeField]
	private BriterenSkillTargetSelector skillTargetSelector = new BriterenSkillTargetSelector();

	[SerializeField]
	private bool spawnToTargetPos = false;	// ターゲット位置にSpawnする。

	private enum SetTargetType
	{
		Position = 1,
		Transform,
	}

	// target位置固定の弾の設定
	[SerializeField]
	private SetTargetType setTargetType = SetTargetType.Position;	// 弾の移動ターゲットの設定
	// ターゲットがいない場合に使用されるターゲット座標　進行方向（パーティ側）＋指定座標がセットされる
	[SerializeField]
	private Vector3 defaultTargetPosition = new Vector3(0.0f, 0.0f, 100.0f);

	// 発生ノード設定
	[SerializeField]
	private BriterenSkillTargetSpawnElement2.SpawnNodeType spawnNodeType;
	[SerializeField]
	private Vector3 positionOffset = Vector3.zero;

	[SerializeField]
	private Vector3 randamOffset = Vector3.zero;	// ランダム発射

	// 弱点ターゲット
	[SerializeField]
	private bool isWeakPoint = false;	// 弱点ターゲット
	/// <summary>
	/// Cycles one weak point per run and wraps past the end; ChangeTargetByTargetSelector resets it
	/// to 0 whenever it switches the target.
	/// </summary>
	private int weakPointIndex = 0;		// Target Point切り替えに使用される

	/// <summary>
	/// Appends every name from both lists, including empty or repeated entries, so all of them can
	/// be loaded up front; either list may be null.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		if (spawnAssetNames != null)
		{
			foreach (string name in spawnAssetNames)
			{
				abnames.Add(name);
			}
		}
		if (spawnOutAssetNames != null)
		{
			foreach (string name in spawnOutAssetNames)
			{
				abnames.Add(name);
			}
		}
	}

	#region デバッグ描画

	/// <summary>
	/// Draws the angle fan at each configured avatar node. It falls back to this transform when a
	/// node is missing, when no nodes are set or when there is no avatar. It then draws the target
	/// selector area in green, offset and sized by the skill scale.
	/// </summary>
	void OnDrawGizmos()
	{
		if (spawnNodeNames != null && 0 < spawnNodeNames.Count && parentBattleController != null
			&& parentBattleController.GetAvatar() != null)
		{
			for (int i = 0; i < spawnNodeNames.Count; i++)
			{
				Transform nodeTransform = parentBattleController.GetAvatar().GetNode(spawnNodeNames[i]);
				if (nodeTransform != null)
				{
					DrawGizmosRangeAngle(nodeTransform.position, base.transform.rotation, base.transform.localScale);
				}
				else
				{
					DrawGizmosRangeAngle(base.transform.position, base.transform.rotation, base.transform.localScale);
				}
			}
		}
		else
		{
			DrawGizmosRangeAngle(base.transform.position, base.transform.rotation, base.transform.localScale);
		}

		if (isEnabledTargetSelector && skillTargetSelector != null)
		{
			Vector3 pos = base.transform.position;
			if (parentBattleController != null)
			{
				pos = parentBattleController.transform.position;
			}
			float scale = 1.0f;
			if (parentSkillManagerScr != null)
			{
				scale = parentSkillManagerScr.GetSkillScale();
			}

			Gizmos.color = Color.green;
			if (skillTargetSelector.areaMode == BriterenSkillTargetSelector.AreaMode.Sphere)
			{
				Gizmos.DrawWireSphere(pos + offsetPositionTargetSelector* scale, skillTargetSelector.areaWidth * scale);
			}
			else if (skillTargetSelector.areaMode == BriterenSkillTargetSelector.AreaMode.Box)
			{
				// DrawWireCube takes full sizes, so the area's half-extents are doubled: 2 on X,
				// and twice areaHeight and areaWidth on Y and Z.
				Gizmos.DrawWireCube(pos + offsetPositionTargetSelector * scale, new Vector3(1f, skillTargetSelector.areaHeight, skillTargetSelector.areaWidth) * 2 * scale);
			}
		}
	}

	/// <summary>
	/// Draws a 7-unit forward ray, then two rays pitched up by upRangeAngle and down by
	/// downRangeAngle around local X. It resets the matrix at the end so later gizmos are not
	/// transformed.
	/// </summary>
	private void DrawGizmosRangeAngle(Vector3 position, Quaternion rotaiton, Vector3 scale)
	{
		Gizmos.color = Color.red;
		Vector3 v = Vector3.forward * 7.0f;
		Gizmos.matrix = Matrix4x4.TRS(position, rotaiton, scale);
		Gizmos.DrawRay(Vector3.zero, v);

		//上下の角度表示
		Gizmos.color = Color.cyan;
		Gizmos.matrix = Matrix4x4.TRS(position, rotaiton * Quaternion.AngleAxis(-upRangeAngle, Vector3.right), scale);
		Gizmos.DrawRay(Vector3.zero, v);
		Gizmos.matrix = Matrix4x4.TRS(position, rotaiton * Quaternion.AngleAxis(downRangeAngle, Vector3.right), scale);
		Gizmos.DrawRay(Vector3.zero, v);
		Gizmos.matrix = Matrix4x4.identity;
	}

	#endregion

	/// <summary>
	/// Each call spawns at most one object; recovery, an empty name list or onceFlag stop it before
	/// spawnIndex moves.
	/// </summary>
	public override void RunElement()
	{
		if (recoveryFlag == true)
		{
			return;
		}

		// prefab Nullチェック
		if (spawnAssetNames.Length == 0)
		{
			return;
		}

		//１回しか実行しない
		if (onceFlag == true)
		{
			return;
		}

		// 生成indexモード
		switch (spawnMode)
		{
			case SpawnMode.Loop:
				spawnIndex += 1;
				if (spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = 0;
				}
				break;
			case SpawnMode.Clamp:
				spawnIndex += 1;
				if (spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = spawnAssetNames.Length - 1;
				}
				break;
			case SpawnMode.Random:
				spawnIndex = UnityEngine.Random.Range(0, spawnAssetNames.Length);
				break;
		}

		//エディタでは設定出来ないので、プログラムでマイナスの場合強制修正
		if (rotationRandomAngle < 0) rotationRandomAngle = -rotationRandomAngle;
		// The ranges are used as ±value in Random.Range below, so each component is made
		// non-negative first.
		if (randamOffset.x < 0) randamOffset.x = -randamOffset.x;
		if (randamOffset.y < 0) randamOffset.y = -randamOffset.y;
		if (randamOffset.z < 0) randamOffset.z = -randamOffset.z;

		//Execute
		float scale = 1.0f;
		// Without copySkillScale the bullet keeps scale 1 and its move speed is not multiplied.
		if (copySkillScale == true && parentSkillManagerScr)
		{
			scale = parentSkillManagerScr.GetSkillScale();
		}

		//自分の場所
		Transform setTransform = myTransform;
		// findTarget, isItemTarget and the clamp flag together decide below which asset list
		// supplies the name.
		bool findTarget = false;		//ターゲットがいるかどうか
		Vector3 target = Vector3.zero;	//ターゲット
		bool isItemTarget = false;		//ターゲットがアイテムかどうか
		//ターゲットの情報
		WeakPointPos weakPointPos = new WeakPointPos();

		// Set when the aim exceeded upRangeAngle or downRangeAngle and was replaced by the limit.
		bool flag = false;				// 角度制限フラグ

		// ターゲット選択探索モード
		if (isEnabledTargetSelector)
		{
			// Runs before aiming so that a target it chooses is the one read from the battle
			// controller below.
			ChangeTargetByTargetSelector();
		}

		// 向きの変更を行う処理
		if (changeOwnerDirection && parentBattleController != null)
		{
			if(parentBattleController.CheckEnemyTarget())
			{
				// Turns the owner toward the current target point before any position is read,
				// then updates the parent skill's tracer.
				parentBattleController.FixedTargetLeftRightTransform(parentBattleController.GetEnemyTargetPoint());
				if (parentSkill.myObjectTracer != null)
				{
					parentSkill.myObjectTracer.UpdateTracer();
				}
			}
		}

		NorvaLixController2 currentBc = null;
		Vector3 setPos = myTransform.position;
		Quaternion setRot = myTransform.rotation;

		//スポーンする場所と角度
		if (parentSkillManagerScr)
		{
            // ノード設定がある場合、子のスキルスポーンエレメント中にpatchがあると離れた値で発射するため、子ノードがあればノードを調べる
			string nodeName = GetSpawnNodeName();
			
			// Spawn point priority: a found avatar node comes first, then the target point when
			// spawnToTargetPos is on. Otherwise this element's local position is rotated by the
			// skill manager and scaled by the parent skill. A named node that cannot be found
			// keeps myTransform's position and rotation.
			if (!string.IsNullOrEmpty(nodeName))
			{
				Transform nodeTransform = parentBattleController.GetAvatar().GetNode(nodeName);
				if (nodeTransform != null)
				{
					setPos = nodeTransform.position;
					setRot = nodeTransform.rotation;
					setTransform = nodeTransform;
				}
			}
			else if (spawnToTargetPos)
			{
				// ターゲット位置にSpawnする
				setPos = parentBattleController.GetEnemyTargetPoint();
			}
			else
			{
				//本当にいる位置
				Vector3 tempPos = parentSkillManagerScr.myTransform.TransformDirection(this.myTransform.localPosition);
				// With an unrotated skill manager, a localPosition of (0,1,2) under a parent skill
				// scaled 2 becomes an offset of (0,2,4).
				tempPos.Scale(parentSkill.myTransform.localScale);
				setPos = parentSkillManagerScr.myTransform.position + tempPos;
			}

            // Added in world space whichever spawn point was chosen.
            setPos += positionOffset;

			//向きを取る
			Vector3 vec = Vector3.forward;
			Quaternion qua = Quaternion.identity;

			NorvaLixController2 parentBc = parentSkillManagerScr.GetBattleController();

			// parent情報チェック
			//ターゲットがいるか
			if (parentBc && parentBc.CheckEnemyTarget())
			{
				//ターゲットがいるのでfind
				findTarget = true;

				// ターゲットがアイテムかどうか
				int currentId = parentBc.GetEnemyTargetID();
				// An ID of 0 skips the lookup, so currentBc stays null and Transform targeting
				// later falls back to defaultTargetPosition.
				if (0 != currentId)
				{
					currentBc = GoeSkillPoolManager.Instance.GetBattleController(currentId);
					if(currentBc != null)
					{
						if ((currentBc.myUnitType == NorvaLix.UnitType.Coin) || (currentBc.myUnitType == NorvaLix.UnitType.Item))
						{
							isItemTarget = true;
						}
					}
				}

				//ターゲットの位置を保存
				target = parentBc.GetEnemyTargetPoint();
				// Weak points replace the aim only for non-item targets whose avatar has weak
				// points and whose enemy ID is not in the ignore list.
				if (isWeakPoint && !isItemTarget)
				{
					NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(currentId);
					if (bc != null)
					{
						BriterenAvatar avatar = bc.GetAvatar();
						if (avatar != null)
						{
							List<BriterenAvatarWeakPoint> weakPoints = GetWeakDamagePoints(avatar);
							if (weakPoints != null && 0 < weakPoints.Count)
							{
								if (IsIgnoreWeakPointEnemy(bc) == false)	// 調査対象外の場合は強制でNodeのみを対象
								{
									// 次の部位へ移動
									if (weakPointIndex >= weakPoints.Count)
									{
										weakPointIndex = 0;
									}

									target = weakPoints[weakPointIndex].GetPosition();

									weakPointPos.pos = weakPoints[weakPointIndex].GetPosition();
									weakPointPos.transform = weakPoints[weakPointIndex].GetTransform();
									weakPointPos.isWeakPointFind = true;

									weakPointIndex++;

									// Spawning on the weak point overrides the node or target
									// point chosen earlier, and positionOffset is added again.
									if (spawnToTargetPos)
									{
										setPos = weakPointPos.pos;
										setPos += this.positionOffset;
									}
								}
							}
						}
					}
				}

				//位置補整
				if (randamOffset != Vector3.zero && weakPointPos.isWeakPointFind == false)
				{
					// No jitter is added once a weak point was found.
					setPos.x += UnityEngine.Random.Range(-randamOffset.x, randamOffset.x);
					setPos.y += UnityEngine.Random.Range(-randamOffset.y, randamOffset.y);
					setPos.z += UnityEngine.Random.Range(-randamOffset.z, randamOffset.z);
				}

				//向く方向を取る
				vec = this.myTransform.InverseTransformPoint(target);

				//向く先への角度を取る
				qua = Quaternion.FromToRotation(Vector3.forward, vec);

				//発射元と敵のターゲットのZ値の差を取る
				float length = Mathf.Abs(target.z - setTransform.position.z);

				// The tilt compares the YZ direction from spawn point to target with forward. For
				// example, factor 1, Z distance 10 and a level target (dot 1) give 10 degrees,
				// capped by oneMeterHoseiLimitAngle. A target below the spawn point halves the dot
				// factor first. The distance is measured from setTransform, not from the jittered
				// setPos.
				if (Mathf.Abs(oneMeterHoseiAngle) >= 0.01f)
				{
					//設定値がある場合
					Vector3 disPos = Vector3.forward;
					Vector3 tarPos = target - setPos;
					// X方向を無視
					disPos.x = 0.0f;
					tarPos.x = 0.0f;

					// ベクトルのなす角度を求める
					float dotAng = Mathf.Abs(Vector3.Dot(disPos.normalized, tarPos.normalized));
					// 上から狙う場合、下を狙う時より20°大きいので、半分にして20度となるように調整
					if (tarPos.y < disPos.y)
					{
						dotAng *= 0.5f;
					}

					float kakudo = oneMeterHoseiAngle * length * dotAng;
					//上記最大値をかける
					kakudo = Mathf.Min(kakudo, oneMeterHoseiLimitAngle);
					//下方への角度を取る
					Quaternion quaan = Quaternion.AngleAxis(-kakudo, Vector3.right);

					//足す
					qua = qua * quaan;
					//修正した角度へ移動ベクトルを更新
					vec = qua * Vector3.forward;
				}
			}
			else
			{
				//ターゲットがいない時の位置補整
				if (randamOffset != Vector3.zero)
				{
					setPos.x += UnityEngine.Random.Range(-randamOffset.x, randamOffset.x);
					setPos.y += UnityEngine.Random.Range(-randamOffset.y, randamOffset.y);
					setPos.z += UnityEngine.Random.Range(-randamOffset.z, randamOffset.z);
				}
			}

			//角度制限(テスト)
			float kakudo2 = Vector3.Angle(Vector3.forward, vec.normalized);
			// The angle from forward is measured in any direction, and only vec.y decides whether
			// the up or the down limit applies. Past the limit, qua becomes a pure pitch at that
			// limit, dropping any sideways turn. Without a target vec stays forward, so nothing is
			// clamped.
			if (vec.y > 0.0f)
			{
				if (kakudo2 > upRangeAngle)
				{
					flag = true;
					qua = Quaternion.AngleAxis(-upRangeAngle, Vector3.right);
				}
			}
			else
			{
				if (kakudo2 > downRangeAngle)
				{
					flag = true;
					qua = Quaternion.AngleAxis(downRangeAngle, Vector3.right);
				}
			}

			// ブレ補整
			if (rotationRandomAngle != 0.0f)
			{
				// 方向を取得
				Quaternion quadir = Quaternion.AngleAxis(UnityEngine.Random.Range(-rotationRandomAngle, rotationRandomAngle), Vector3.right);
				// Spread is a random pitch within ±rotationRandomAngle, applied after the clamp,
				// so the final aim can go past the limits.
				qua = qua * quadir;
			}

			//位置の調整
			setRot = myTransform.rotation * qua;
		}

		// 出力アセット名を選択
		string assetName = null;
		// Item targets use spawnOutAssetNames only when itemTargetOutAsset is set. For other
		// targets, an unclamped aim at a found target uses spawnAssetNames, while no target or a
		// clamped aim uses spawnOutAssetNames. Each use of the out list needs it to reach
		// spawnIndex; otherwise the spawnAssetNames entry is used.
		if (isItemTarget == true)
		{
			if (itemTargetOutAsset == false)
			{
				assetName = spawnAssetNames[spawnIndex];
			}
			else if (spawnOutAssetNames != null && spawnIndex < spawnOutAssetNames.Length)
			{
				assetName = spawnOutAssetNames[spawnIndex];
			}
			else
			{
				assetName = spawnAssetNames[spawnIndex];
			}
		}
		else if (flag == false && findTarget == true)
		{
			assetName = spawnAssetNames[spawnIndex];
		}
		else if (spawnOutAssetNames != null && spawnIndex < spawnOutAssetNames.Length)
		{
			assetName = spawnOutAssetNames[spawnIndex];
		}
		else
		{
			assetName = spawnAssetNames[spawnIndex];
		}

		// An empty entry makes this run spawn nothing, although spawnIndex has already advanced.
		if (string.IsNullOrEmpty(assetName))
		{
			return;
		}

		// PATCH対応
		GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.myGameObject, assetName) as GameObject;
		if (prefab == null)
		{
			return;
		}
		//弾生成
		GameObject bulletObj = BriterenObjectPoolManager.Instance.CreatePooled(this.myGameObject, prefab, setPos, setRot);

		if (bulletObj == null) return;

		//親に登録する
		NorvaLixController2 bulletBattleController = bulletObj.GetComponent<NorvaLixController2>();

		if (bulletBattleController) {
			bulletBattleController.GetSkillManager().SetTopOwnerID(GetTopOwnerID());
			bulletBattleController.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			//ここでparentsのLayaer設定
			if (parentSkillManagerScr)
				bulletObj.layer = parentSkillManagerScr.myGameObject.layer;

			//壁がある場合、壁過ぎまで弾が行かないようにする処理
			if (throughWallWithoutBullet && bulletObj.layer == 31)
				bulletObj.layer = 15;

            // The uniform scale comes from the skill scale; the same value later multiplies an
            // ex-bullet's moveSpeed.
            bulletBattleController.myTransform.localScale = new Vector3(scale, scale, scale);
            bulletBattleController.GetSkillManager().SetSkillScale(scale);

			if (parentBattleController)
			{
				if (this.copyAtkPower)
				{
					bulletBattleController.atkPower = parentBattleController.GetAtkPower();
				}
				bulletBattleController.hitRituPower = parentBattleController.GetAtkHitPower();
				// 親のデータ
				bulletBattleController.SetParentBattleController(parentBattleController);
				// ATK属性の設定
				bulletBattleController.attributeType = parentBattleController.GetAtkAttribute();
			}

			if (copyOwnerEquipModel)
			{
				CopyOwnerWeaponModel(bulletBattleController);
			}

			//力を反映
			if (parentSkillManagerScr)
			{
				// Velocity is inherited only by non-kinematic bullets, and only when the skill
				// manager has a rigidbody.
				if (bulletBattleController.myRigidbody && !bulletBattleController.myRigidbody.isKinematic)
				{
					if (parentSkillManagerScr.myRigidbody)
					{
						bulletBattleController.myRigidbody.velocity = parentSkillManagerScr.myRigidbody.velocity * forceMultiply;
					}
				}
			}

			//target位置固定の弾は行き先を設定する
			GoeExBulletBattleController exBulletBattleController = bulletBattleController as GoeExBulletBattleController;
			// Position mode passes target, which is still Vector3.zero when no target was found.
			// Transform mode prefers the weak point's transform, then the target's own transform.
			// Without a target controller it aims at the bullet's position plus
			// defaultTargetPosition, negated when the owner does not face right.
			if (exBulletBattleController != null)
			{
				//ターゲットを決めて移動
				if (setTargetType == SetTargetType.Position)
				{
					//位置を直接渡す場合
					exBulletBattleController.SetTargetPosition(target);
				}
				else if (setTargetType == SetTargetType.Transform)
				{
					//敵に対して、ポイント位置を直接渡す場合
					if (currentBc != null)
					{
						exBulletBattleController.SetTargetTransform(weakPointPos.isWeakPointFind ? weakPointPos.transform : currentBc.GetTargetTransform());
					}
					else
					{
						Vector3 pos = exBulletBattleController.myTransform.position;
						//ターゲットがいない時はパーティの正面にpos設定
						pos += parentBattleController.CheckRightDirection() ? defaultTargetPosition : -defaultTargetPosition;
						exBulletBattleController.SetTargetPosition(pos);
					}
				}

				//パーティスキル倍率適用
				exBulletBattleController.moveSpeed *= scale;
			}
		}
		else
		{
			// 親のScriptを参照してやる
			GoeSkill2 skillScript = bulletObj.GetComponent<GoeSkill2>();
			// Objects without a battle controller are expected to carry BriterenSkill2 and take
			// over the parent skill manager.
			skillScript.SetSkillManager(parentSkillManagerScr);
		}
	}

	/// <summary>
	/// Searches around the owner, with the offset scaled by skill scale. It searches on the first
	/// call, on every call when onceTargetSelector is off, and whenever no enemies are alive. It
	/// then tries up to GetTargetCount picks and makes the first running controller the owner's
	/// enemy target. A pick of ID 0 ends the loop.
	/// </summary>
	private void ChangeTargetByTargetSelector()
	{
		if (parentBattleController == null || skillTargetSelector == null || parentSkill == null)
		{
			return;
		}

		if (doneTargetSelector == false || NorvaLixManager.Instance.CheckAliveEnemyCount() == 0)
		{
			skillTargetSelector.SearchTarget(parentBattleController.myTransform.position
				+ this.offsetPositionTargetSelector * parentBattleController.mySkillManager.GetSkillScale(), parentBattleController.GetHitLayerMask(parentSkill.hitFriend, parentSkill.hitEnemy, parentSkill.hitGimmick, false), parentBattleController.mySkillManager.GetSkillScale(), true);
			if (onceTargetSelector)
			{
				doneTargetSelector = true;
			}
		}

		//ターゲット選ぶ
		for (int i = skillTargetSelector.GetTargetCount(); 0 < i; i--)
		{
			int id = skillTargetSelector.ChoiceTarget();
			if (id == 0)
			{
				break;
			}
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(id);
			if (bc != null && bc.IsRunning())
			{
				parentBattleController.SetEnemyTargetData(id);
				// 移動時は強制に未ターゲットの可能性を設定
				weakPointIndex = 0;
				break;
			}
		}
	}

	/// <summary>
	/// Returns an empty string when no names are set, which makes RunElement skip node placement.
	/// With Loop and names A,B, successive calls return A, B, A.
	/// </summary>
	private string GetSpawnNodeName()
	{
		string nodeName = string.Empty;
		if (spawnNodeNames != null && 0 < spawnNodeNames.Count)
		{
			// 設定データがある場合
			if (spawnNodeType == SpawnNodeType.Random)
			{
				spawnNodeNameIndex = UnityEngine.Random.Range(0, spawnNodeNames.Count);
			}
			// Guards an index that is out of range, for example after the list shrank; no node is
			// returned for that call.
			if (spawnNodeNameIndex < spawnNodeNames.Count)
			{
				nodeName = spawnNodeNames[spawnNodeNameIndex];
			}
			if (spawnNodeType == SpawnNodeType.Loop)
			{
				spawnNodeNameIndex = spawnNodeNameIndex + 1;
				if (spawnNodeNameIndex >= spawnNodeNames.Count)
				{
					spawnNodeNameIndex = 0;
				}
			}
		}
		return nodeName;
	}

	/// <summary>
	/// True only for enemy controllers whose popEnemyID is listed; any other controller type gives
	/// false.
	/// </summary>
	private bool IsIgnoreWeakPointEnemy(NorvaLixController2 bc)
	{
		bool isResult = false;

		GoeEnemyBattleController2 enemyBc = bc as GoeEnemyBattleController2;
		if (enemyBc != null)
		{
			for (int i = 0; i < ignoreWeakPointPopEnemyIds.Count; i++)
			{
				if (ignoreWeakPointPopEnemyIds[i] == enemyBc.popEnemyID)
				{
					isResult = true;
					break;
				}
			}
		}

		return isResult;
	}

	/// <summary>
	/// Returns the avatar's own list when it has entries, otherwise a new empty list, so the result
	/// is never null.
	/// </summary>
	private List<BriterenAvatarWeakPoint> GetWeakDamagePoints(BriterenAvatar avatar)
	{
		List<BriterenAvatarWeakPoint> tempList = avatar.GetWeakPointList();
		if (tempList != null && 0 < tempList.Count)
		{
			return tempList;
		}
		return new List<BriterenAvatarWeakPoint>();
	}

	/// <summary>
	/// Holds the weak point chosen in one run; while isWeakPointFind is false, pos and transform
	/// are left unset.
	/// </summary>
	private class WeakPointPos
	{
		public Vector3 pos
		{
			get;
			set;
		}

		public Transform transform
		{
			get;
			set;
		}

		public bool isWeakPointFind
		{
			get;
			set;
		}
	}
}
