/*
 * Spawns one or more pooled skill objects from this element's position, each turned about the X
 * axis toward a target picked from a distance-sorted list. searchTarget fills targetList and
 * targetDistList as parallel lists, sorted nearest first. It runs from SetupElement or from
 * RunElement, depending on targetSearchMode. On each run, RunElement has choiceTarget pick an
 * index by targetSelectMode, adjustRotation turn the spawn toward that point, and generatoObject
 * pick the asset by spawnMode before creating and configuring the object. The id2hit, id2weak and
 * id2end dictionaries are not cleared here, so they carry over from one search to the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/GoeSkillAllRangeRotationSpawnElement2")]
public class GoeSkillAllRangeRotationSpawnElement2 : BriterenSkillBaseElement2
{
	// ターゲット選択設定
	public TargetSelectMode targetSelectMode = TargetSelectMode.NearOnly;

	/// <summary>
	/// Order in which targets are taken from the distance-sorted list; index 0 is the nearest.
	/// </summary>
	public enum TargetSelectMode
	{
		NearOnly,
		NearToFar,
		Random,
		RandomIgnoreOldSelect,
		FarToNear
	}

	public TargetSearchMode targetSearchMode = TargetSearchMode.GenerateTime;

	/// <summary>
	/// GenerateTime searches once in SetupElement; RunTime searches again on every RunElement.
	/// </summary>
	public enum TargetSearchMode
	{
		GenerateTime,
		RunTime
	}

	// 生成オブジェクト設定
	public string[] spawnAssetNames;

	/// <summary>
	/// Starts at -1, so Loop and Clamp give index 0 on the first spawn.
	/// </summary>
	private int spawnIndex = -1;

	public SpawnMode spawnMode;

	public enum SpawnMode
	{
		Loop,
		Clamp,
		Random,
		Penetration
	}

	public bool copyAtkPower = true;

	// その他
	public float rotationRandomAngle;

	public bool throughWallWithoutBullet;

	private Quaternion initLocalRotation;

	/// <summary>
	/// Boxed Vector3 target points, kept index-aligned with targetDistList.
	/// </summary>
	private ArrayList targetList = new ArrayList();

	private ArrayList targetDistList = new ArrayList();

	private bool completeTargetSearch;

	private int runningCount;

	private int targetIndex;

	/// <summary>
	/// Indices still to be drawn in RandomIgnoreOldSelect mode; rebuilt when empty and cleared by
	/// each search.
	/// </summary>
	private ArrayList randomSelectList = new ArrayList();

	private Vector3 upVector;

	private Vector3 downVector;

	private Quaternion adjustRotatoin;

	/// <summary>
	/// Hit data per rigidbody instance ID, filled by BriterenSkillHitElement2.HitFind and read only
	/// through its keys.
	/// </summary>
	private Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();

	private Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();

	/// <summary>
	/// IDs already added as targets; they are skipped by later searches, so one object is targeted
	/// once per element.
	/// </summary>
	private Dictionary<int, bool> id2end = new Dictionary<int, bool>();

	public bool powerUpScale = true;

	public float hitRadius = 3f;

	public bool limmitOfTargetHitCounts;

	private int spawnLimitCount = -1;

	private int oldSelectId;

	protected override void Awake()
	{
		base.Awake();
		initLocalRotation = myTransform.localRotation;
	}

	/// <summary>
	/// Adds every spawn asset name to abnames; nothing is added when the array is null.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		if (spawnAssetNames != null)
		{
			for (int i = 0; i < spawnAssetNames.Length; i++)
			{
				abnames.Add(spawnAssetNames[i]);
			}
		}
	}

	/// <summary>
	/// Draws the search sphere in yellow while running and blue otherwise. The radius always
	/// includes skill scale, while searchTarget applies it only when powerUpScale is set.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (!endFlag && IsRunning())
		{
			Gizmos.color = Color.yellow;
		}
		else
		{
			Gizmos.color = Color.blue;
		}
		float skillScale = 1f;
		if (parentSkillManagerScr != null)
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}
		Gizmos.DrawWireSphere(base.transform.position, hitRadius * skillScale);
	}

	/// <summary>
	/// スキルのセットアップ
	/// </summary>
	public override void SetupElement()
	{
		if (recoveryFlag)
		{
			return;
		}
		if (onceFlag)
		{
			return;
		}
		// With RunTime the search is left to RunElement, so targets are taken at the moment of
		// firing.
		if (targetSearchMode == TargetSearchMode.GenerateTime)
		{
			searchTarget();
		}
	}

	/// <summary>
	/// スキルの実行
	/// </summary>
	public override void RunElement()
	{
		if (recoveryFlag)
		{
			return;
		}
		if (!onceFlag)
		{
			// The !completeTargetSearch check also covers GenerateTime when SetupElement returned
			// early before searching.
			if (targetSearchMode == TargetSearchMode.RunTime || !completeTargetSearch)
			{
				searchTarget();
			}
			runningCount++;
			adjustRotatoin = Quaternion.identity;
			// With no targets nothing is spawned at all.
			if (targetList.Count > 0)
			{
				float dist = 0f;
				Vector3 targetPos = choiceTarget(out dist);
				adjustRotation(targetPos, dist);
				generatoObject();
			}
		}
	}

	/// <summary>
	/// Clearing x keeps the aim vector in the YZ plane, so the turn stays about the X axis. The
	/// reference axis and the order of upVector/downVector follow whether the element faces +Z or
	/// -Z.
	/// </summary>
	private void adjustRotation(Vector3 targetPos, float dist)
	{
		Vector3 vector = targetPos - myTransform.position;
		vector.x = 0f;
		if (myTransform.forward.z >= 0f)
		{
			vector = GoePhysics.AdustVectorAxisX(vector, upVector, downVector);
			adjustRotatoin = Quaternion.FromToRotation(Vector3.forward, vector);
			return;
		}
		vector = GoePhysics.AdustVectorAxisX(vector, downVector, upVector);
		adjustRotatoin = Quaternion.FromToRotation(Vector3.back, vector);
	}

	/// <summary>
	/// Loop with 3 assets gives 0,1,2,0,… and Clamp gives 0,1,2,2,…. Penetration always spawns
	/// indices 0 and 1 together.
	/// </summary>
	private void generatoObject()
	{
		bool spawnSecond = false;
		switch (spawnMode)
		{
		case SpawnMode.Loop:
			spawnIndex++;
			if (spawnIndex >= spawnAssetNames.Length)
			{
				spawnIndex = 0;
			}
			break;
		case SpawnMode.Clamp:
			spawnIndex++;
			if (spawnIndex >= spawnAssetNames.Length)
			{
				spawnIndex = spawnAssetNames.Length - 1;
			}
			break;
		case SpawnMode.Random:
			spawnIndex = UnityEngine.Random.Range(0, spawnAssetNames.Length);
			break;
		case SpawnMode.Penetration:
			spawnSecond = true;
			spawnIndex = 0;
			break;
		}
		generatoObject(isSecond: false);
		if (spawnSecond)
		{
			generatoObject(isSecond: true);
		}
	}

	private void generatoObject(bool isSecond)
	{
		int index = spawnIndex;
		if (isSecond)
		{
			index = spawnIndex + 1;
		}
		string assetName = spawnAssetNames[index];
		// Made positive so that Random.Range gets a valid min ≤ max range.
		if (rotationRandomAngle < 0f)
		{
			rotationRandomAngle = 0f - rotationRandomAngle;
		}
		Vector3 position = myTransform.position;
		Quaternion quaternion = myTransform.rotation;
		// With a manager, the spawn point is the local offset rotated by the manager, scaled by
		// parentSkill's local scale, and added to the manager's position.
		if (parentSkillManagerScr != null)
		{
			quaternion = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;
			Vector3 vector = parentSkillManagerScr.myTransform.TransformDirection(myTransform.localPosition);
			vector.Scale(parentSkill.myTransform.localScale);
			position = parentSkillManagerScr.myTransform.position + vector;
		}
		if (rotationRandomAngle != 0f)
		{
			// A random tilt about the local X axis; an angle of 15 gives a tilt in [-15, 15]
			// degrees.
			Quaternion quaternion2 = Quaternion.AngleAxis(UnityEngine.Random.Range(0f - rotationRandomAngle, rotationRandomAngle), Vector3.right);
			quaternion *= quaternion2;
		}
		float skillScale = 1f;
		if (parentSkillManagerScr != null)
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}
		// The target turn is applied on the left, in world space, after the random tilt.
		quaternion = adjustRotatoin * quaternion;
		GameObject resource = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetName) as GameObject;
		GameObject spawnedObject = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, resource, position, quaternion);
		if (spawnedObject != null)
		{
			NorvaLixController2 spawned = spawnedObject.GetComponent<NorvaLixController2>();
			spawned.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			spawned.GetSkillManager().SetTopOwnerID(GetTopOwnerID());
			if (parentSkillManagerScr != null)
			{
				spawnedObject.layer = parentSkillManagerScr.myGameObject.layer;
			}
			// This runs after the parent's layer is copied, so it acts on the inherited layer.
			if (throughWallWithoutBullet && spawnedObject.layer == 31)
			{
				spawnedObject.layer = 15;
			}
			// The uniform scale and the skill scale both come from the same manager value, 1 when
			// there is no manager.
			spawned.myTransform.localScale = new Vector3(skillScale, skillScale, skillScale);
			spawned.GetSkillManager().SetSkillScale(skillScale);
			if (parentBattleController != null)
			{
				if (copyAtkPower)
				{
					spawned.atkPower = parentBattleController.GetAtkPower();
				}
				spawned.hitRituPower = parentBattleController.GetAtkHitPower();
				spawned.SetParentBattleController(parentBattleController);
				spawned.attributeType = parentBattleController.GetAtkAttribute();
			}
		}
	}

	private Vector3 choiceTarget(out float dist)
	{
		dist = 0f;
		if (targetList.Count == 0)
		{
			return Vector3.zero;
		}
		switch (targetSelectMode)
		{
		case TargetSelectMode.NearOnly:
			targetIndex = 0;
			break;
		// The index is advanced before use, so the first pick is index 1 when there are two or
		// more targets. With 3 targets the picks are 1,2,0,1,….
		case TargetSelectMode.NearToFar:
			targetIndex++;
			if (targetIndex >= targetList.Count)
			{
				targetIndex = 0;
			}
			break;
		case TargetSelectMode.FarToNear:
			// From the initial 0 this wraps to the farthest target first, giving 2,1,0,2 for 3
			// targets. The upper-bound check resets the index after a new search returns fewer
			// targets.
			targetIndex--;
			if (targetIndex < 0 || targetIndex >= targetList.Count)
			{
				targetIndex = targetList.Count - 1;
			}
			break;
		case TargetSelectMode.Random:
			targetIndex = UnityEngine.Random.Range(0, targetList.Count);
			break;
		case TargetSelectMode.RandomIgnoreOldSelect:
			// Draws indices without replacement, so each target is hit once before any repeats.
			// With a single target there is nothing to vary.
			if (targetList.Count >= 2)
			{
				if (randomSelectList.Count == 0)
				{
					for (int i = 0; i < targetList.Count; i++)
					{
						randomSelectList.Add(i);
					}
				}
				int index = UnityEngine.Random.Range(0, randomSelectList.Count);
				targetIndex = (int)randomSelectList[index];
				randomSelectList.RemoveAt(index);
			}
			else
			{
				targetIndex = 0;
			}
			break;
		}
		dist = (float)targetDistList[targetIndex];
		return (Vector3)targetList[targetIndex];
	}

	/// <summary>
	/// Resets the per-search lists and marks the search as done even when no manager exists.
	/// Because of this, an early return still stops RunElement from searching again in GenerateTime
	/// mode.
	/// </summary>
	private void searchTarget()
	{
		runningCount = 0;
		completeTargetSearch = true;
		targetList.Clear();
		targetDistList.Clear();
		randomSelectList.Clear();
		if (parentSkillManagerScr == null)
		{
			return;
		}
		Vector3 position = myTransform.position;
		float skillScale = 1f;
		if (powerUpScale)
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}
		int hitLayer = parentSkill.GetHitLayer();
		// The radius grows with skill scale only when powerUpScale is set.
		Collider[] colliders = Physics.OverlapSphere(position, hitRadius * skillScale, hitLayer);
		if (colliders != null && colliders.Length > 0)
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				Collider collider = colliders[i];
				int instanceID = collider.attachedRigidbody.gameObject.GetInstanceID();
				// A nonzero hitTargetID restricts the search to that single object.
				if (parentSkill.hitTargetID != 0 && instanceID != parentSkill.hitTargetID)
				{
					continue;
				}
				if (!id2end.ContainsKey(instanceID))
				{
					int layer = collider.gameObject.layer;
					BriterenSkillHitElement2.HitFind(instanceID, collider, layer, myTransform.position, NorvaLix.HitSkillPos.HitCharacterCenter, id2hit, id2weak);
				}
			}
		}
		// The loop walks every ID ever collected, but id2end limits the new entries to IDs not yet
		// targeted.
		foreach (int key in id2hit.Keys)
		{
			if (!id2end.ContainsKey(key))
			{
				// A weak-point collider is aimed at its own position. Other objects go through
				// their battle controller's target point.
				if (id2weak.ContainsKey(key))
				{
					Collider coll = id2weak[key];
					targetList.Add(coll.transform.position);
					float distance = Vector3.Distance(myTransform.position, coll.transform.position);
					targetDistList.Add(distance);
				}
				else
				{
					BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(key);
					if (skillManager == null)
					{
						// Skipped objects are not marked in id2end, so a later search can still
						// pick them up.
						continue;
					}
					NorvaLixController2 battleController = skillManager.GetBattleController();
					if (!battleController.IsSkillHit() || !battleController.IsSkillSearchTarget())
					{
						continue;
					}
					switch (battleController.GetNowMode())
					{
					case NorvaLix.CharaMode.Set:
					case NorvaLix.CharaMode.Pull:
					case NorvaLix.CharaMode.RouletteWait:
					case NorvaLix.CharaMode.ShotWait:
						continue;
					}
					if ((bool)battleController)
					{
						Vector3 point;
						float radius;
						battleController.GetTargetPointAndRadius(out point, out radius);
						targetList.Add(point);
						float distance = Vector3.Distance(myTransform.position, point);
						targetDistList.Add(distance);
					}
				}
			}
			id2end[key] = true;
		}
		if (limmitOfTargetHitCounts)
		{
			spawnLimitCount = targetList.Count;
		}
		// An exchange sort that swaps both lists together, keeping them aligned and ordered by
		// ascending distance.
		for (int j = 0; j < targetList.Count - 1; j++)
		{
			for (int k = j + 1; k < targetList.Count; k++)
			{
				if ((float)targetDistList[j] > (float)targetDistList[k])
				{
					float value = (float)targetDistList[j];
					Vector3 value2 = (Vector3)targetList[j];
					targetDistList[j] = targetDistList[k];
					targetList[j] = targetList[k];
					targetDistList[k] = value;
					targetList[k] = value2;
				}
			}
		}
	}
}
