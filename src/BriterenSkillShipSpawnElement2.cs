/*
 * Spawns one pooled battle object per run, picking its asset name from spawnAssetNames by the
 * chosen mode and placing it relative to the parent skill manager. The new object's skill manager
 * gets the top owner id and the skill scale. Its battle controller takes attack values, attribute
 * and parent from the parent battle controller, and a ship controller is also given skillLevel and
 * Setup.
 */
using System.Collections;
using UnityEngine;

/**
 *	船(生成物).
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/" + "BriterenSkillShipSpawnElement2")]
public class BriterenSkillShipSpawnElement2 : BriterenSkillBaseElement2
{
    public string[] spawnAssetNames;
    public enum SpawnMode { Loop, Clamp, Random, }
    public SpawnMode spawnMode;
    /// <summary>
    /// Starts at -1 so the first Loop or Clamp run picks index 0.
    /// </summary>
    int spawnIndex = -1;

    public bool copyAtkPower = true;
    public int skillLevel = 1;
    public bool ignoreRightLeftDirection = true;

	/**
	 *	その範囲内の中で生成.
	 */
	public bool isAreaSpawn = false;

    public override void GetAssetBundles(ArrayList abnames)
    {
        if (spawnAssetNames != null)
        {
            foreach (string name in spawnAssetNames)
            {
                abnames.Add(name);
            }
        }
    }

    /// <summary>
    /// When isAreaSpawn is set, draws the spawn area as a unit cube scaled by the transform.
    /// Otherwise it draws a red ray seven units along local forward, also scaled by the transform.
    /// </summary>
    private void OnDrawGizmos()
    {
		if (isAreaSpawn) {
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.TRS (transform.position, transform.rotation, transform.localScale);
			Gizmos.DrawWireCube (Vector3.zero, Vector3.one);
			Gizmos.matrix = Matrix4x4.identity;
		} else {
			Gizmos.color = Color.red;
			Vector3 forward = Vector3.forward * 7f;
			Gizmos.matrix = Matrix4x4.TRS (transform.position, transform.rotation, transform.localScale) ;
			Gizmos.DrawRay (Vector3.zero, forward);
			Gizmos.matrix = Matrix4x4.identity;
		}
    }


    public override void RunElement()
    {
        if (recoveryFlag) return;
        if (spawnAssetNames.Length == 0) return;
        if (onceFlag) return;

        // 生成番号決め
        switch (spawnMode) {
            case SpawnMode.Loop:
                spawnIndex++;
                if (spawnIndex >= spawnAssetNames.Length) {
                    spawnIndex = 0;
                }
                break;
            // Clamp example with three names: indices 0, 1 and 2, then 2 on every later run.
            case SpawnMode.Clamp:
                spawnIndex++;
                if (spawnIndex >= spawnAssetNames.Length) {
                    spawnIndex = spawnAssetNames.Length-1;
                }
                break;
            case SpawnMode.Random:
                // Int Random.Range excludes the upper bound, so every valid index can be chosen.
                spawnIndex = UnityEngine.Random.Range(0, spawnAssetNames.Length);
                break;
        }
        string name = spawnAssetNames[spawnIndex];

        Vector3 pos = myTransform.position;
        Quaternion rot = myTransform.rotation;

        // 生成オブジェクトの生成場所と向きを決定
        if (parentSkillManagerScr)
        {
            // When set, only this element's local rotation is used, so the parent's facing does
            // not turn the spawn.
            if (ignoreRightLeftDirection)
            {
                rot = myTransform.localRotation;
            }
            else
            {
                rot = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;
            }
            // The local offset is rotated by the parent's orientation only, because
            // TransformDirection ignores scale.
            Vector3 relativePos = parentSkillManagerScr.myTransform.TransformDirection(myTransform.localPosition);
            pos = parentSkillManagerScr.myTransform.position + relativePos;
        }

		if (isAreaSpawn) {
			pos += calcSpawnArea();
		}

        // スキルスケールを決める
        float scale = 1f;
        if (parentSkillManagerScr)
        {
            scale = parentSkillManagerScr.GetSkillScale();
        }

        // オブジェクト生成
        GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, name) as GameObject;
        GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, prefab, pos, rot);

        if (obj != null)
        {
            // NorvaLixControllerにキャスト可能か調べる
            NorvaLixController2 battleController = obj.GetComponent<NorvaLixController2>();
            // Assumes every pooled spawn carries a NorvaLixController2; one without it throws
            // here.
            battleController.GetSkillManager().SetTopOwnerID(GetTopOwnerID());

			// Parented under the battle objects node of NorvaLixManager rather than under this
			// element.
			battleController.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			// ギミック側で使ってます
			if (parentSkillManagerScr) {
				obj.layer = parentSkillManagerScr.myGameObject.layer;
			}
            // スケールを入れる
            battleController.GetSkillManager().SetSkillScale(scale);

            if (parentBattleController)
            {
                if (copyAtkPower)
                {
                    battleController.atkPower = parentBattleController.GetAtkPower();
                }
                // Hit power is copied regardless of copyAtkPower; only attack power depends on
                // that flag.
                battleController.hitRituPower = parentBattleController.GetAtkHitPower();

                battleController.SetParentBattleController(parentBattleController);
                // 1.4以降で属性をコピーしておく
                battleController.attributeType = parentBattleController.GetAtkAttribute();
            }

			/**
			 *	船だったらいろいろセットしてあげる.
			 */
			GoeShipBattleController2 shipBattleController = battleController as GoeShipBattleController2;
			if (shipBattleController) {
				shipBattleController.skillLevel = this.skillLevel;
                // skillLevel is assigned before Setup is called with the parent battle controller,
                // which can be null at this point.
                shipBattleController.Setup(parentBattleController);
			}
        }
    }

	/**
	 *	生成場所とエリアサイズからローカル座標を割り出してくる.
	 */
	private Vector3 calcSpawnArea() {
		// Random offset within the element's box along its up and forward axes only; local x is
		// not used. Example: localScale y 4 and z 2 allow up to 2 units either way along up and 1
		// along forward.
		float scaleYHalf = myTransform.localScale.y / 2f;
		float scaleZHalf = myTransform.localScale.z / 2f;
		Vector3 localY = myTransform.up * Random.Range (-scaleYHalf, scaleYHalf);
		Vector3 localZ = myTransform.forward * Random.Range (-scaleZHalf, scaleZHalf);

		return localY + localZ;
	}
}
