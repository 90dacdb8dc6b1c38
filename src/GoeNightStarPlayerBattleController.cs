/*
 * Manages up to five summoned papillon companions for a player character. Papillons spawn at fixed
 * node transforms, and each frame they are steered toward positions chosen by the current mode.
 * Their count scales attack power during tap and second skills. A papillon is added when an HP
 * recovery arrives whose ID matches a bullet this character spawned, and while powered up the
 * larger skill variants and a larger spawn scale are used. papillonsArray, papillonNodeArray and
 * nodeLocalPosArray are indexed in parallel, with papillonCount as the next free slot, and the
 * count is saved and restored through the resume store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeNightStarPlayerBattleController : GoeEvolvedPlayerBattleController
{
	public GameObject papillonPrefab;
	public int papillonCount = 0;
	public int hitCount = 0;

	/// <summary>
	/// Filled from the avatar body data the first time a rate is needed. Because it is static, that
	/// first array is reused by every instance of this class afterwards.
	/// </summary>
	static float[] papillonAttackRate;

	/// <summary>
	/// Filled from slot 0 upward by AddPapillon; slot i is steered toward papillonNodeArray[i].
	/// </summary>
	public BriterenPlayerBattleController2[] papillonsArray = new BriterenPlayerBattleController2[5];
	public Transform[] papillonNodeArray = new Transform[5];
	/// <summary>
	/// Local positions of the nodes, captured in Start and used as offsets from this character in
	/// Win mode.
	/// </summary>
	Vector3[] nodeLocalPosArray = new Vector3[5];

	Vector3 papillonBaseScale = Vector3.one;
	Vector3 papillonLargeScale = new Vector3(1.5f,1.5f,1.5f);

	public string[] largeAttackSkillNames = new string[5];
	public string[] largeTapSkillNames = new string[5];

	/// <summary>
	/// IDs of bullets this character spawned. A matching HP recovery removes the ID and grants one
	/// papillon, so each bullet adds at most one.
	/// </summary>
	[System.NonSerialized]
	List<int> drainBulletIDList = new List<int>();

	// スキルレベルごとの最大数
	public int papillonMaxCount { get { return Mathf.Max( skillLevel, 1 ); } }
	// レベルとパピヨン数ごとの攻撃倍率インデックス
	static int[][] papillonRateIndex = new int[][]
	{
		new int[] { 0, 1 },
		new int[] { 2, 3, 4 },
		new int[] { 5, 6, 7, 8 },
		new int[] { 9, 10, 11, 12, 13 },
		new int[] { 14, 15, 16, 17, 18, 19 },
	};

	/// <summary>
	/// Adds the power-up skill variants to the bundle list, skipping empty slots so only configured
	/// names are requested.
	/// </summary>
	protected override void getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames( abnames );
		foreach(string name in largeAttackSkillNames)
		{
			if(string.IsNullOrEmpty(name))
				continue;
			abnames.Add( name );
		}
		foreach(string name in largeTapSkillNames)
		{
			if(string.IsNullOrEmpty(name))
				continue;
			abnames.Add( name );
		}
	}

	protected override void Start()
	{
		base.Start();
		// Reads each node's authored local position once, so papillonNodeArray needs every entry
		// assigned and no more than the five slots nodeLocalPosArray holds.
		for ( int i = 0 ; i < papillonNodeArray.Length ; i ++ )
			nodeLocalPosArray[i] = papillonNodeArray[i].localPosition;
	}

	protected override void Update()
	{
		base.Update();
		UpdatePapillonsPosition();
	}

	public override void SetDeadMode ()
	{
		base.SetDeadMode();
		DeletePapillons();
	}


	public override void GoNormalSkill( int index, bool isMain )
	{
		string skillname = null;
		if(myAvatar)
			skillname = myAvatar.GetNormalSkillAssetName( index, true );
		
		if(skillname==null)
		{
			string[] list = ((leftNormalSkillNames==null) || (leftNormalSkillNames.Length <= 0) || CheckRightDirection()) ? normalSkillNames : leftNormalSkillNames;	// 左エージングが設定されていなければノーマルを返す
			if ( ( list != null ) && ( index >= 0 ) && ( index < list.Length ) )
				skillname = list[index];
		}
		
		// The power-up variant replaces whatever name was chosen above, using the same skill
		// index.
		if ( CheckPowerUpSweets() )
			skillname = largeAttackSkillNames[index];
		goSkill( skillname, isMain, false );
	}

	public override void GoTapSkill( int index)
	{
		string skillname = null;
		if(myAvatar)
			skillname = myAvatar.GetTapSkillAssetName( index );
		
		if(skillname==null)
		{
			if ( ( tapSkillNames != null ) && ( index >= 0 ) && ( index < tapSkillNames.Length ) )
				skillname = tapSkillNames[index];
		}
		
		if ( CheckPowerUpSweets() )
			skillname = largeTapSkillNames[index];
		goSkill( skillname, true, false );
		adjustTapSkillCamera();
	}

	/// <summary>
	/// Polls once per frame until the skill manager reports no running skill, then turns the
	/// accumulated hitCount into papillons.
	/// </summary>
	private IEnumerator WaitAndGoExtraSKill()
	{
		while ( mySkillManager.CheckSkillRun() )
		{
			yield return new WaitForEndOfFrame();
		}
		UpdatePapillonState();
	}

	private void UpdatePapillonState()
	{
		for(int i = 0; i < hitCount; i++)
		{
			AddPapillon();
		}

		// Reset so the same hits are not counted twice; hits beyond the free slots are dropped
		// because AddPapillon stops at the cap.
		hitCount = 0;
	}

	public void AddPapillon(int count)
	{
		for ( int i = 0 ; i < count ; i ++ )
		{
			AddPapillon();
		}
	}
	
	/// <summary>
	/// Spawns one papillon into the next free slot. It returns without effect when the prefab is
	/// missing, the cap papillonMaxCount (skillLevel, minimum 1) is reached, the node is unassigned
	/// or the instance lacks the controller. Example: at skill level 3 with two papillons, the
	/// third goes to node 2 and a fourth call returns.
	/// </summary>
	public void AddPapillon()
	{
		if ( papillonPrefab == null )
			return;

		if(papillonCount >= papillonMaxCount)
			return;

		Transform node = papillonNodeArray[papillonCount];
		if ( node == null )
			return;

		GameObject prefab = GameObject.Instantiate( papillonPrefab );
		if ( prefab == null )
			return;

		BriterenPlayerBattleController2 papillon = prefab.GetComponent<BriterenPlayerBattleController2>();
		if ( papillon == null )
			return;

		// Parented beside this character rather than under it, so it does not follow this
		// transform; UpdatePapillonsPosition moves it instead.
		papillon.myTransform.parent = myTransform.parent;
		papillon.myTransform.position = node.position;

		if ( CheckPowerUpSweets() )
			papillon.myTransform.localScale = papillonLargeScale;
		else
			papillon.myTransform.localScale = papillonBaseScale;

		papillon.GoEnterSkill();
		
		// Slot and counter advance only after every check has passed, which keeps papillonCount
		// equal to the number of filled slots.
		papillonsArray[papillonCount] = papillon;
		papillonCount++;
	}

	/// <summary>
	/// Destroys every papillon object and clears the slots, so the next AddPapillon starts again at
	/// node 0.
	/// </summary>
	public void DeletePapillons()
	{
		for ( int i = 0; i < papillonsArray.Length; i++ )
		{
			NorvaLixController2 papillon = papillonsArray[i];
			if ( papillon == null )
				continue;

			papillonsArray[i] = null;
			GameObject.Destroy(papillon.gameObject);
		}
		if ( papillonsArray != null )
		{
			papillonsArray.Initialize();
		}
		papillonCount = 0;
	}

	/// <summary>
	/// Steers each papillon a fraction of the remaining distance every frame instead of at a fixed
	/// speed. Each target has its x set to 0 before the step.
	/// </summary>
	void UpdatePapillonsPosition()
	{
		for ( int i = 0; i < papillonsArray.Length; i++ )
		{
			NorvaLixController2 papillon = papillonsArray[i];
			if ( papillon == null )
				continue;

			Transform target = papillonNodeArray[i];
			// A missing node ends the loop, so later papillons are not moved this frame.
			if ( target == null )
				return;

			Vector3 position = papillon.myTransform.transform.position;

			switch(nowMode)
			{
				case NorvaLix.CharaMode.TapSkill:
				case NorvaLix.CharaMode.SecondSkill:
				{
					// 固定位置移動
					if ( i == 0 )
					{
						// Papillons form a chain here: the first chases this character and each
						// later one chases the papillon before it, so they trail in a line.
						position = myTransform.position;
						position.x = 0f;
						position = Vector3.Slerp( papillon.myTransform.position, position, 0.25f );
					} else
					{	
						position = papillonsArray[i-1].myTransform.position;
						position.x = 0f;
						position = Vector3.Slerp( papillon.myTransform.position, position, 0.25f );
					}
				}
					break;

				case NorvaLix.CharaMode.Win:
				{
					// Uses the node's stored local offset from this character, doubled while
					// powered up.
					position = nodeLocalPosArray[i];
					position.x = 0f;
					float moveScale = 1f;
					if ( CheckPowerUpSweets() )
						moveScale = 2f;
					position = myTransform.position + position * moveScale;
					position = Vector3.Slerp( papillon.myTransform.position, position, 0.3f );
				}
					break;

				default:
				{
					position = target.position;
					position.x = 0f;
					float lerpTime = Mathf.Max(4 - i, 1); // 距離減衰移動
					// Nearer slots move faster. Slot 0 uses factor 0.4, slot 1 uses 0.3 and slot 2
					// uses 0.2, while slots 3 and 4 both use 0.1.
					position = Vector3.Slerp( papillon.myTransform.transform.position, position, 0.1f * lerpTime );
				}
				break;
			}
			papillon.myTransform.transform.position = position;
		}
	}

	/// <summary>
	/// Multiplies base attack by the papillon rate only in tap and second skill modes; other modes
	/// return the base value unchanged.
	/// </summary>
	public override float GetAtkPower ()
	{
		float atk = base.GetAtkPower();

		switch(nowMode)
		{
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
			{
				atk *= GetPapillonRate(skillLevel, papillonCount);
			}
				break;
		}
		return atk;
	}
	/// <summary>
	/// Picks the row by clamped skill level and the column by papillon count in papillonRateIndex.
	/// Example: skill level 3 with 2 papillons gives row 2, column 2, index 7, so the rate is
	/// papillonAttackRate[7]. Returns 0 when the body data or its array is missing, which makes the
	/// attack 0.
	/// </summary>
	float GetPapillonRate( int skillLv, int papillonNum )
	{
		float papillonRate = 0f;
		if(papillonAttackRate == null)
		{
			// パピヨン毎の攻撃力を計算するときに設定値を参照できるように
			BriterenMagicaPlayerBodyData bodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
			if(bodyData == null)
				return 0;

			papillonAttackRate = bodyData.fdatas;
			if(papillonAttackRate == null)
				return 0;
		}

		skillLv = Mathf.Clamp(skillLv - 1 , 0 ,4);
		papillonNum = Mathf.Clamp(papillonNum, 0 , 5);
		int index = papillonRateIndex[skillLv][papillonNum];
		papillonRate = papillonAttackRate[index];

		return papillonRate;
	}

	// 拡大開始
	public override void StartBodyScalingIn(NorvaLix.PowerUpType powtype, bool instant)
	{
		// Read before the base call, so it reflects the state before this scaling began. When
		// already powered up, a non-instant scale-in leaves papillons unchanged.
		bool checkPowerUpSweets = CheckPowerUpSweets();

		base.StartBodyScalingIn(powtype, instant);
		if(papillonsArray == null || papillonsArray.Length == 0)
			return;

		for(int i = 0; i < papillonsArray.Length; i++)
		{
			BriterenPlayerBattleController2 papillon = papillonsArray[i];
			if(papillon == null)
				continue;
			
			
			if(checkPowerUpSweets && instant == false)
			{
				continue; // 拡大補正はかけない
			}

			if(instant)
			{
				// The instant path sets papillons straight to the enlarged body scale without
				// animating.
				papillon.myAvatar.bodyScaleAnime = 1f;
				papillon.myAvatar.CopyBodyScale(1.5f); // 拡大状態にしておく
			}
			else
				papillon.StartBodyScaling("BodyScalingIn", 0.75f, 0.75f, 1f );
		}
	}

	// 縮小開始
	public override void StartBodyScalingOut(bool instant)
	{
		base.StartBodyScalingOut(instant);
		if(papillonsArray == null || papillonsArray.Length == 0)
			return;

		for(int i = 0; i < papillonsArray.Length; i++)
		{
			BriterenPlayerBattleController2 papillon = papillonsArray[i];
			if(papillon == null)
				continue;
			
			// An instant scale-out resets the scale at once; otherwise only active papillons
			// animate back.
			if(instant)
			{
				papillon.resetBodyScaling();
			}
			else if(papillon.myGameObject.active)
				papillon.StartBodyScaling("BodyScalingOut", 1f, 1f, 1f );
		}
	}

	// ドレイン対象の弾を登録する
	public override void NotifySpawnedBullet( int bulletID )
	{
		base.NotifySpawnedBullet( bulletID );
		if(! drainBulletIDList.Contains( bulletID ))
			drainBulletIDList.Add( bulletID );
	}
	protected override void NotifyRecoveryHP( int useid, float recoveryValue )
	{
		base.NotifyRecoveryHP( useid, recoveryValue );
		// Only the first recovery per registered bullet counts, because the ID is removed before
		// the papillon is added.
		if(drainBulletIDList.Contains( useid ))
		{
			drainBulletIDList.Remove(useid);
			AddPapillon();
		}
	}
	
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		DeletePapillons();
	}
	
	public override void RestartSkillPreView()
	{
		base.RestartSkillPreView();
		DeletePapillons();
	}
	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		DeletePapillons();
	}

	public override void Resume( string key )
	{
		base.Resume(key);
		
		// Only the count is saved. Recovery rebuilds that many new papillons from node 0 upward
		// rather than restoring individual states.
		NorvaLixResume.Instance.SetInt( key + "papillonCount", papillonCount );
	}
	public override void Recovery( string key )
	{
		base.Recovery(key);
		int count = NorvaLixResume.Instance.GetInt( key + "papillonCount" );
		// Adds onto any papillons that already exist and still stops at papillonMaxCount.
		AddPapillon(count);
	}
}
