/*
 * Spawns up to papillonMaxCount papillon objects, one per node in papillonNodeArray, and uses
 * their count to scale this enemy's attack during tap and second skills. Papillons are added on HP
 * recovery, from resume data, or from hitCount once no skill is running; each is placed at its
 * node and starts its enter skill. Every frame they drift toward their nodes, or, during tap and
 * second skills, trail the owner in a chain. Dead mode destroys them all and resets the count.
 */
using UnityEngine;
using System.Collections;

public class GoeNightStarEnemyBattleController : GoeRankUpEnemyBattleController
{
	public	GameObject	papillonPrefab			= null;
	public	Transform[]	papillonNodeArray		= new Transform[5];
	/// <summary>
	/// Row is the skill level minus 1 and column is the papillon count; each entry is an index into
	/// papillonAttackRate.
	/// </summary>
	private	static	int[][]		papillonRateIndex		= new int[][]
																{
																	new int[]{0,1},
																	new int[]{2,3,4},
																	new int[]{5,6,7,8},
																	new int[]{9,10,11,12,13},
																	new int[]{14,15,16,17,18,19},
																};

	public	int		papillonCount			= 0;
	public	int		hitCount				= 0;
	/// <summary>
	/// Static, so it is loaded once from the first instance's body data and shared by every
	/// instance.
	/// </summary>
	private	static	float[]	papillonAttackRate		= null;
	public	int		papillonMaxCount
	{
		// Equals skillLevel, with a minimum of 1; AddPapillon stops adding at this count.
		get{ return	Mathf.Max(skillLevel, 1); }
	}

	public	BriterenPlayerBattleController2[]	papillonsArray			= new BriterenPlayerBattleController2[5];
	public	Vector3							papillonBaseScale		= Vector3.one;

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		
		UpdatePapillonsPosition();
	}

	public	override void SetDeadMode ()
	{
		base.SetDeadMode ();

		DeletePapillons();
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		base.GoNormalSkill( index, isMain );
	}

	private	IEnumerator WaitAndGoExtraSKill()
	{
		// 実行中スキルが終わるまで待機
		while( mySkillManager.CheckSkillRun() )
		{
			yield return new WaitForEndOfFrame();
		}

		UpdatePapillonState();
	}

	/// <summary>
	///	パピヨンの状態を更新する 
	/// </summary>
	private void UpdatePapillonState()
	{
		// Each pending hit adds one papillon, until the maximum is reached.
		for(int i=0; i<hitCount; i++)
		{
			AddPapillon();
		}

		// 追加したら設定したカウントをリセットする
		hitCount = 0;
	}

	public void AddPapillon( int count )
	{
		for(int i=0; i<count; i++)
		{
			AddPapillon();
		}
	}

	public void AddPapillon()
	{
		if( papillonPrefab == null )
		{
			return;
		}

		if( papillonCount >= papillonMaxCount )
		{
			return;
		}

		// papillonCount doubles as the next free slot in both the node array and the instance
		// array.
		Transform	tra		= papillonNodeArray[papillonCount];

		if( tra == null )
		{
			return;
		}

		GameObject			obj	= Instantiate( papillonPrefab );
		if( obj == null )
		{
			return;
		}

		BriterenPlayerBattleController2	bc	= obj.GetComponent<BriterenPlayerBattleController2>();

		if( bc == null )
		{
			return;
		}

		// The new papillon shares this enemy's parent, so it is placed in the same space.
		bc.myTransform.parent		= myTransform.parent;
		bc.myTransform.position		= tra.position;
		bc.myTransform.localScale	= papillonBaseScale;

		bc.GoEnterSkill();

		papillonsArray[papillonCount] = bc;

		papillonCount ++;
	}

	public void DeletePapillons()
	{
		for(int i=0; i<papillonsArray.Length; i++)
		{
			NorvaLixController2	scr		= papillonsArray[i];

			if( scr == null )
			{
				continue;
			}

			papillonsArray[i] = null;

			Destroy(scr.gameObject);
		}

		if(papillonsArray != null)
		{
			papillonsArray.Initialize();
		}

		// Resetting the count makes the next AddPapillon start again at slot 0.
		papillonCount = 0;
	}

	private void UpdatePapillonsPosition()
	{
		for(int i=0; i<papillonsArray.Length; i++)
		{
			NorvaLixController2	scr		= papillonsArray[i];

			if( scr == null )
			{
				continue;
			}

			Transform	tra		= papillonNodeArray[i];

			if( tra == null )
			{
				return;
			}

			Vector3	skillTargetPos;
			switch( nowMode )
			{
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:

				// During tap and second skills, the first papillon moves a quarter of the way
				// toward the owner each frame, and each later one moves toward the one before it,
				// with x flattened to 0.
				if(i == 0)
				{
					Vector3	flatRootPos		= myTransform.position;
							flatRootPos.x	= 0f;

					skillTargetPos			= Vector3.Slerp(scr.myTransform.position,
																		flatRootPos,
																		0.25f);
				}
				else
				{
					Vector3	flatRootPos		= papillonsArray[i-1].myTransform.position;
							flatRootPos.x	= 0f;


					skillTargetPos			= Vector3.Slerp(scr.myTransform.position,
																		flatRootPos,
																		0.25f);
				}

				break;
			default:
					Vector3	flatTraPos		= tra.position;
							flatTraPos.x	= 0f;
				
				// Outside those skills, the per-frame fraction is 0.1 * max(4 - i, 1): 0.4 for
				// slot 0, then 0.3 and 0.2, then 0.1 for slots 3 and 4.
				float	scale			= Mathf.Max((4 -i), 1);
						skillTargetPos	= Vector3.Slerp(scr.myTransform.position,
																			flatTraPos,
																			0.1f * scale);

						scr.myTransform.position		= skillTargetPos;
				
						break;
			}
			scr.myTransform.position	= skillTargetPos;
		}
	}

	public override float GetAtkPower()
	{
		float	ret	= base.GetAtkPower();

		switch( nowMode )
		{
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.SecondSkill:

			// Only tap and second skills are scaled; in other modes the base power is returned
			// unchanged.
			ret *= GetPapillonRate(skillLevel, papillonCount);

			break;
		}

		return	ret;
	}

	private float GetPapillonRate(int skillLv, int papillonNum)
	{
		float	ret	= 0f;

		if(papillonAttackRate == null)
		{
			BriterenMagicaPlayerBodyData	magicaAvatar = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
			
			if(magicaAvatar == null)
			{
				// Without body data the factor is 0, so the tap and second skill attack comes out
				// as 0.
				return	0f;
			}

			papillonAttackRate = magicaAvatar.fdatas;

			if(papillonAttackRate == null)
			{
				return 0f;
			}
		}

		// Example: skillLevel 3 with 2 papillons picks the row {5,6,7,8} and index 7, so fdatas[7]
		// is the multiplier.
		skillLv		= Mathf.Clamp(skillLv - 1, 0, 4);		//計算用に0始まりに変更
		papillonNum	= Mathf.Clamp(papillonNum, 0, 5);
		int	index	= papillonRateIndex[skillLv][papillonNum];

		ret			= papillonAttackRate[index];

		return	ret;
	}

	/// <summary>
	/// HPを回復したときにここに来る
	/// </summary>
	/// <param name="recoveryValue">Recovery value.</param>
	protected override void NotifyRecoveryHP(int useid, float recoveryValue)
	{
		base.NotifyRecoveryHP(useid, recoveryValue);
		AddPapillon();
	}

	#region implemented abstract members of NorvaLixController2

	/// <param name="key">Key.</param>
	public override void Resume(string key)
	{
		base.Resume (key);

		// Only the count is saved; Recovery rebuilds that many papillons through AddPapillon, so
		// the same cap and prefab checks apply.
		NorvaLixResume.Instance.SetInt(key + "papillonCount"	, papillonCount);
	}


	public	override void Recovery(string key)
	{
		base.Recovery (key);

		int	recoveryPapillonCount	= NorvaLixResume.Instance.GetInt(key + "papillonCount");

		AddPapillon(recoveryPapillonCount);
	}
	#endregion
	
}
