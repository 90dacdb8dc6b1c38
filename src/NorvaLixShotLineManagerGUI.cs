/*
 * Draws two kinds of aiming guides in battle: a trail of marker prefabs dropped behind a moving
 * unit, and a predicted arc of reusable dots. SetTarget alternates between two group transforms,
 * so each new trail goes into a cleared group while the previous trail stays. Update fills the gap
 * between the last marker and the unit, and Tap places a final marker and clears the older trail.
 * SetNavigate samples a gravity arc until a raycast hits or a point or time limit is reached, and
 * setNavigatePoints repositions, creates or hides dots to match. Weak-point markers are tracked in
 * weakScrs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//********************************************************************************
/// <summary>
/// シュートラインの表示管理クラス
/// </summary>
//********************************************************************************
public class NorvaLixShotLineManagerGUI : NorvaLixGUIBase
{
	//プレハブ
	public GameObject[] shotLinePrefabs;
	public Transform[] groups;
	public NorvaLixManager battleManager;

	//内部メンバ
	public float pointInterval = 0.75f;
	public float navigatePointInterval = 1.0f;
	public float navigatePointSpeed = 1.0f;
	public int navigateMaxPoint = 60;
	public float navigateMaxTime = 6.0f;

	public GameObject navigatePrefab;
	public Transform navigateGroup;
	List<GameObject> navigateObjs;
	List<Transform> navigates;
	List<UISprite> navigateSprits;
	List<Vector3> shootPoints;
	/// <summary>
	/// Phase of the first arc dot. It advances on every SetNavigate call, so the dots appear to
	/// flow along the arc.
	/// </summary>
	float firstl = 0;

	Transform targetUnit=null;
	float targetUnitOffsetY = 0;

	int nowGroupIndex = 0;
	Transform nowGroup = null;

	/// <summary>
	/// Position of the last trail marker, or of the target when SetTarget ran.
	/// </summary>
	Vector3 oldpos;

	public Transform weakTransform;
	public GameObject weakPrefab;
	/// <summary>
	/// DelWeakPoint sets entries to null when it destroys them, so loops over this list check each
	/// entry before use.
	/// </summary>
	public ArrayList weakScrs=new ArrayList();
	void Start()
	{
		if (NorvaLixManager.Instance)
		{
			NorvaLixManager.Instance.battleShotLineManagerGUI = this;
		}

		navigateObjs = new List<GameObject>();
		navigates = new List<Transform>();
		navigateSprits = new List<UISprite>();
		// SetNavigate and ClearNavigate use these lists, so they work only after Start has run.
		shootPoints = new List<Vector3>();
	}
	void OnDestroy()
	{
		if (NorvaLixManager.Instance)
		{
			NorvaLixManager.Instance.battleShotLineManagerGUI = null;
		}
	}
	protected override void Update()
	{
		base.Update();
		if (targetUnit && targetUnit.gameObject.active)
		{
			var p = targetUnit.position;
			var vec1 = p - oldpos;
			var len = vec1.magnitude;
			// With pointInterval 0.75 and 1.8 units moved, count is 2: markers go at 0.75 and 1.5
			// along the move, and oldpos becomes the second one, carrying the leftover 0.3 into
			// later frames.
			int count = (int)(len / pointInterval);
			vec1 = vec1.normalized * pointInterval;
			if (count > 0)
			{
				Vector3 p2 =p;
				for (int i = 0; i < count; ++i)
				{
					p2 = oldpos + vec1 * (i + 1);

					// Integer Random.Range excludes its upper bound, so markers use styles 0 to 3;
					// index 4 is used by Tap.
					setPoint( p2,UnityEngine.Random.Range(0,4));
				}
				oldpos = p2;
			}
		}
	}

	public void SetTarget(BriterenPlayerBattleController2 pbc)
	{
        Transform target = pbc.myTransform;

		targetUnit = target;
		targetUnitOffsetY = pbc.GetShotLineOffsetY();

		oldpos = targetUnit.position;

		// Toggles between 0 and 1, so only the first two groups are used here.
		nowGroupIndex = (nowGroupIndex + 1) % 2;
		nowGroup = groups[nowGroupIndex];

		// Empties the group about to receive the new trail; the other group keeps the previous
		// trail.
		delGroup(nowGroupIndex);

	}


	public void ResetTarget()
	{
		if (targetUnit)
		{
			// The group not being drawn into holds the previous shot's trail and is cleared here.
			delGroup((nowGroupIndex + 1) % 2);
		}
		targetUnit = null;
		nowGroup = null;
	}

	public void DelAllShotLine()
	{
		for (int i = 0; i < groups.Length; ++i)
		{
			delGroup(i);
		}

		targetUnit = null;
		nowGroupIndex = 0;
		nowGroup = null;
		ClearNavigate();
	}


	public void Tap()
	{
		if (targetUnit && targetUnit.gameObject.active)
		{
			setPoint( targetUnit.position,4);
			ResetTarget();
		}
	}

	public void AddWeakPoint(int id, Transform target)
	{
		if (weakPrefab)
		{
			GameObject wp=GameObject.Instantiate(weakPrefab);
			if (wp)
			{
				NorvaLixWeakPointGUI gwp = wp.GetComponent<NorvaLixWeakPointGUI>();
				gwp.Init();
				gwp.SetTarget(id, target);
                gwp.myTransform.parent = weakTransform; // weakTransfromの表示Layerは、検索対象側である必要あり
                weakScrs.Add(gwp);
			}
		}
	}


	public void DelWeakPoint(int id)
	{
		for (int i = 0; i < weakScrs.Count; ++i)
		{
			NorvaLixWeakPointGUI e = weakScrs[i] as NorvaLixWeakPointGUI;
			if (e&&e.GetLinkID()==id)
			{
				// The slot is set to null rather than removed, so indices stay valid during the
				// loop; every entry with a matching ID is destroyed.
				weakScrs[i] = null;
				Destroy(e.gameObject);
			}
		}
		
	}


	public void DelAllWeakPoint()
	{
		// Children are collected first and then destroyed. DetachChildren unparents them at once,
		// because Destroy takes effect only at the end of the frame.
		var children = new GameObject[weakTransform.childCount];
		Transform tra=weakTransform;
		int i = 0;

		foreach (Transform child in tra) 
		{
			children[i] = child.gameObject;
			i++;
		}

		foreach(GameObject trs in children){
			GameObject.Destroy(trs);
		}
		children = null;

		weakScrs.Clear();
		tra.DetachChildren();
	}


	public void ShowWeakPointTimer(float disptime,float delaytime)
	{

		for (int i = 0; i < weakScrs.Count; ++i)
		{
			NorvaLixWeakPointGUI wp=weakScrs[i] as NorvaLixWeakPointGUI;
			if (wp)
			{
				wp.Restart(disptime,delaytime);
			}
		}
	}

	public void HideWeakPoint()
	{
		for (int i = 0; i < weakScrs.Count; ++i)
		{
			NorvaLixWeakPointGUI wp = weakScrs[i] as NorvaLixWeakPointGUI;
			if (wp)
			{
				wp.Hide();
			}
		}
	}



	void delGroup(int index)
	{
		var children = new GameObject[groups[index].childCount];
		var enum1 = groups[index];
		int i = 0;
		foreach (Transform child in enum1)
		{
			children[i] = child.gameObject;
			i++;
		}
		foreach (GameObject trs in children) { Destroy(trs); }
		children = null;
	}

	void setPoint(Vector3 wpos, int pointno = 0)
	{
		// pointno indexes shotLinePrefabs; a null entry places nothing.
		GameObject obj = shotLinePrefabs[pointno];

		if (obj)
		{
			// Lifts the marker by the unit's shot-line offset read in SetTarget.
			wpos.y += targetUnitOffsetY;
			GameObject iobj = (GameObject)GameObject.Instantiate(obj, wpos, Quaternion.identity);
			iobj.transform.parent = nowGroup;
		}
	}

	public void SetNavigate(Vector3 pos, Vector3 shootVector, float shootLen)
	{
		shootPoints.Clear();
		// A shot length of 1 or less produces no points, and setNavigatePoints then hides every
		// dot.
		if (shootLen >1)
		{
			// Tilts the aim by shotHoseiAngle about the left axis and multiplies by shotPower to
			// get the initial velocity. shootVector is used as given, not normalized and rescaled
			// by shootLen as in GetNavigateDirection.
			Quaternion q = Quaternion.AngleAxis(battleManager.shotHoseiAngle, Vector3.left);
			var vec1 = q * shootVector;
			vec1 = vec1 * battleManager.shotPower;

			// Half of gravity, so yy * t^2 is the drop 0.5 * g * t^2 after t seconds.
			var yy = Physics.gravity.y * .5f;//加速度は(0,-9.8,0)つまりberosity=-9.8

			var nowPoint = pos;

			firstl += navigatePointSpeed * Time.deltaTime;
			if (firstl >= navigatePointInterval)
			{
				firstl -= navigatePointInterval;
			}

			float t0 = firstl;
			float len = 0;
			float len2 = 0;
			Vector3 beforep = pos;

			// Raycasts consider only layers 0, 14, 28 and 30.
			int layerMask = 1<<0;
			layerMask = layerMask|1 << 14;
			layerMask = layerMask | 1 << 30;
			layerMask = layerMask | 1 << 28;

			//次のポイントまで移動する間投射する
			for (float t = 0; t < navigateMaxTime && shootPoints.Count < navigateMaxPoint; t += 0.025f)
			{
				//Y軸方向の放物線表示
				var v1 = vec1 * t;
				var y1 = yy * Mathf.Pow(t, 2);
				nowPoint = pos + v1;
				nowPoint.y += y1;

				//障害物ヒット判定(t:時間,vec1:初速,yy:加速度,pos:発射座標)
				var ray = nowPoint-beforep;
				var len3=ray.magnitude;
				RaycastHit hit;
				// Each step tests the segment from the previous sample; the first hit ends the
				// arc, so dots stop at obstacles.
				if (GoePhysics.RaycastNoTrigger(beforep, ray.normalized, out hit, len3,layerMask))
				{
					break;
				}

				len2 = len + len3;

				// len is the arc distance from the last dot to beforep. Example with spacing 1, t0
				// 0, len 0.8 and a segment of 0.5: len2 is 1.3, so a dot goes 0.4 of the way along
				// the segment and len becomes 0.3. t0 widens only the first gap.
				for (; len2 >= navigatePointInterval + t0; t0 = 0)
				{
					len2 -= (navigatePointInterval + t0);

					//座標設定
					var pp = Vector3.Lerp(beforep, nowPoint, (navigatePointInterval + t0 - len) / len3);
					shootPoints.Add(pp);
					len -= (navigatePointInterval + t0);
				}

				len = len2;
				beforep = nowPoint;
			}
		}

		// Runs even when no points were produced, which hides every dot.
		setNavigatePoints(shootPoints);
	}

	public void ClearNavigate()
	{
		for (int i = 0; i < navigateSprits.Count; ++i)
		{
			if (navigateObjs[i].active)
				navigateObjs[i].SetActiveRecursively(false);
		}
	}

	void setNavigatePoints(List<Vector3> points)
	{
		var loopc = points.Count;
		int i = 0;

		//カウント数に達するまで既存オブジェクトを利用
		var pofs=Vector3.zero;
		// Existing dots are reused first, missing ones are then created, and the surplus is
		// hidden. Dots are never destroyed, so the pool grows to the largest arc shown.
		for (; i < loopc && i < navigates.Count; ++i)
		{
			navigates[i].position = points[i] + pofs;
			//オブジェクト非表示状態の場合は再表示する
			if(!navigateObjs[i].active)
				navigateObjs[i].SetActiveRecursively(true);
		}

		//必要数が不足していたら追加
		if (i < loopc)
		{
			for (; i < loopc; ++i)
			{
				GameObject go =GameObject.Instantiate(navigatePrefab, points[i], Quaternion.identity)as GameObject;
				var tra = go.transform;
				tra.parent = navigateGroup;
				tra.position = points[i] + pofs;
				navigateObjs.Add(go);
				navigates.Add(tra);
				// Expects the prefab's first child to carry the UISprite.
				navigateSprits.Add(tra.GetChild(0).GetComponent<UISprite>());
			}
		}
		//過剰状態時は非表示にする
		if (navigates.Count > i)
		{
			for (; i < navigates.Count; ++i)
			{
				navigateObjs[i].SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Returns the offset from pos to the arc point at t = 0.5 s, with the aim normalized and
	/// scaled by shootLen, and no raycasts. If gravity y is -9.8, the drop at that time is -4.9 *
	/// 0.25 = -1.225.
	/// </summary>
	public Vector3 GetNavigateDirection(Vector3 pos, Vector3 shootVector, float shootLen)
	{
		shootVector.Normalize();
		shootVector = shootVector * shootLen;
		Quaternion q = Quaternion.AngleAxis(battleManager.shotHoseiAngle, Vector3.left);
		var vec1 = q * shootVector;
		vec1 = vec1 * battleManager.shotPower;

		var yy = Physics.gravity.y * .5f;
	
		var t= 0.5f;

		//Y軸方向の放物線表示
		var v1 = vec1 * t;
		var y1 = yy * Mathf.Pow(t, 2);
		var v2 = pos + v1;
		v2.y += y1;

		return v2 - pos;
	}



}
