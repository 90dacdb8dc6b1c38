/*
 * Player controller that shows ofuda objects circling the character, one for each stack of the
 * Onmyouji buff. RestoreOfuda, called on Set, RouletteWait and preview restart, adds or removes
 * buff stacks until they match ofudaCounts for the skill level. Every Update,
 * adjustOfudaObjectCount creates or destroys prefab instances until their count equals the buff's
 * repeatCount, so the buff decides and the objects follow. LateUpdate places the ring's center
 * beside the character and spins the ring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// スキルマネージャ2.1.
[ExecuteInEditMode]
public class GoeOnmyoujiPlayerBattleController2 : BriterenPlayerBattleController2
{
	public GameObject	ofudaPrefab;				//!<	御札用のプレハブ.
	/// <summary>
	/// Indexed by skillLevel - 1; a level outside the array means zero ofuda.
	/// </summary>
	public int[]		ofudaCounts;				//!<	各スキルレベルでの御札の枚数.
	int					maxOfudaCount;				//!<	現在のスキルレベルでの御札の最大枚数.
	/// <summary>
	/// When true, LateUpdate sets each ofuda's world rotation to identity every frame, undoing the
	/// ring's spin on the objects themselves.
	/// </summary>
	public bool			ofudaBillboard = false;		//!<	御札がカメラの方向を向くかどうか.

	public Transform	ofudaCenterTransform;		//!<	御札全体の回転中心.
	public Transform	ofudaRotationTransform;		//!<	御札を並べて回転するためのTransform.
	public string		buffIdleSkillName;			//!<	バフスキル登録.
	public string		buffInvalidSkillName;		//!<	バフスキル登録.
	public string		buffBreakSkillName;			//!<	バフスキル登録.
	public string		buffDamageSkillName;		//!<	バフスキル登録.
	public string		buffAttackSkillName;		//!<	バフスキル登録.
	/// <summary>
	/// Degrees per second, applied about the ring transform's local x axis.
	/// </summary>
	public float		ofudaRotationSpeed = 360.0f;//!<	御札の回転速度(deg/s).
	public float		ofudaLength = 1.5f;			//!<	御札全体の回転中心から御札までの距離.
	/// <summary>
	/// Used as an absolute x position for the ring center, not added to the character's x; only the
	/// y offset is added.
	/// </summary>
	public float		ofudaXOffset = 5.0f;			//!<	御札全体の回転中心の座標オフセット.
	public float		ofudaYOffset = 0.3f;		//!<	御札全体の回転中心の座標オフセット.

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		abnames.Add(buffIdleSkillName);
		abnames.Add(buffInvalidSkillName);
		abnames.Add(buffBreakSkillName);
		abnames.Add(buffDamageSkillName);
		abnames.Add(buffAttackSkillName);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Destroys all spawned objects; when the component is enabled again, Update rebuilds them
		// from the buff count.
		removeAllOfudaObject();
	}

	System.Collections.Generic.List <Transform> ofudaTransforms = new List<Transform>();

	protected override void Update()
	{
		base.Update();

		adjustOfudaObjectCount();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (ofudaCenterTransform)
		{
			// Clears the center's world rotation so the ring does not turn with the character.
			ofudaCenterTransform.rotation = Quaternion.identity;

			Vector3	pos = myTransform.position;
			pos.x = ofudaXOffset;
			pos.y += ofudaYOffset;
			ofudaCenterTransform.position = pos;

			// Rotates a little more each frame: at 360 deg/s and 60 fps, about 6 degrees per
			// frame. Only ofudaCenterTransform is checked above.
			ofudaRotationTransform.Rotate(ofudaRotationSpeed * Time.deltaTime, 0, 0);

			if (ofudaBillboard)
			{
				foreach (Transform t in ofudaTransforms)
				{
					t.rotation = Quaternion.identity;
				}
			}
		}
	}

    public override void SetNowMode( NorvaLix.CharaMode mode )
    {
    	if (nowMode == mode) { return; }

    	NorvaLix.CharaMode	oldmode = nowMode;
    	nowMode = mode;
    	modeStartTime = Time.time;

    	//! スキルバフを解除する.
    	switch (nowMode)
    	{
    	case NorvaLix.CharaMode.Dead:
    	case NorvaLix.CharaMode.Out:
    	case NorvaLix.CharaMode.DeadOut:
    	case NorvaLix.CharaMode.LoseAWave:

    		ResetAllSkillBuff( true );
    		break;

    	case NorvaLix.CharaMode.Win:

    		ResetAllSkillBuff( false );
    		break;
    	}

    	battleChangeMode( oldmode );
    }

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		switch (nowMode)
		{
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.RouletteWait:
			RestoreOfuda();
			break;
		}
	}

	public override void RestartSkillPreView()
	{
		RestoreOfuda();
	}

	public void RestoreOfuda()
	{
		// Example: skillLevel 3 with ofudaCounts {2,3,4} gives 4; with a repeatCount of 1,
		// AddOfuda runs three times.
		maxOfudaCount = 0;
		int idx = skillLevel - 1;
		if (0 <= idx && idx < ofudaCounts.Length) { maxOfudaCount = ofudaCounts[idx]; }

		int nowCount = 0;
		GoeBuff2 buff = GetBuff(NorvaLix.BuffType.Onmyouji);
		if (buff != null) { nowCount = buff.repeatCount; }

		// The loop counts on its own and does not re-read the buff, so each AddOfuda or
		// RemoveOfuda must change the stack count by exactly one.
		while (nowCount != maxOfudaCount)
		{
			if (nowCount < maxOfudaCount)
			{
				AddOfuda();
				++nowCount;
			}
			else
			{
				RemoveOfuda();
				--nowCount;
			}
		}
	}

	void adjustOfudaObjectCount()
	{
		//! 現在のオーメン数を取得.
		int nowCount = 0;


		GoeBuff2 buff = GetBuff(NorvaLix.BuffType.Onmyouji);
		if (buff != null) { nowCount = buff.repeatCount; }

		//! ３Dオブジェクトを合わせる.
		int objectCount = ofudaTransforms.Count;

		// Objects are added or removed one at a time, and each change lays the ring out again.
		while (objectCount != nowCount)
		{
			if (objectCount < nowCount)
			{
				addOfudaObject();
				++objectCount;
			}
			else
			{
				--objectCount;
				removeOfudaObject();
			}
		}
	}


	public void AddOfuda()
	{
		//! バフを追加する
		SetSkillBuff( NorvaLix.BuffType.Onmyouji,
					  1, 0.0f, 1,
					  buffIdleSkillName,
					  buffInvalidSkillName,
					  buffBreakSkillName,
					  buffDamageSkillName,
					  buffAttackSkillName,
					  string.Empty,
					  0 );
	}

	public void RemoveOfuda()
	{
		//! バフを１減らす.
		DamageSkillBuff( NorvaLix.BuffType.Onmyouji );
	}

	void addOfudaObject()
	{
		if (ofudaRotationTransform && ofudaPrefab)
		{
			GameObject	obj = GameObject.Instantiate(ofudaPrefab);

			if (obj)
			{
				//! 親を設定
				Transform tr = obj.transform;
				// Parenting to the rotating transform makes each ofuda circle with the ring; its
				// random starting x angle varies the spin of each object.
				tr.parent = ofudaRotationTransform;

				//! スケールを1にリセット.
				tr.localScale = Vector3.one;

				//! 回転をリセット.
				tr.localEulerAngles = new Vector3(UnityEngine.Random.Range(0.0f, 360.0f), 0, 0);

				//! リストに追加して並び直す.
				ofudaTransforms.Add(tr);
				sortOfuda();
			}
		}
	}

	/// <summary>
	/// Removes the oldest object, the list's first entry, and closes the gap by laying the ring out
	/// again.
	/// </summary>
	void removeOfudaObject()
	{
		if (ofudaTransforms.Count > 0)
		{
			//! リストから消して削除.
			Transform	tr = ofudaTransforms[0];
			ofudaTransforms.RemoveAt(0);
			Destroy(tr.gameObject);

			//! 再配置.
			sortOfuda();
		}
	}

	void removeAllOfudaObject()
	{
		// Clears only when the ring transform is set; addOfudaObject also needs it, so no objects
		// exist without it.
		if (ofudaRotationTransform)
		{
			for (int i = 0; i < ofudaTransforms.Count; ++i)
			{
				if (ofudaTransforms[i] != null)
				{
					GameObject obj = ofudaTransforms[i].gameObject;
					ofudaTransforms[i] = null;
					Destroy(obj);
				}
			}

			ofudaTransforms.Clear();
		}
	}

	void sortOfuda()
	{
		//! 並べる.
		int num = ofudaTransforms.Count;
		if (num > 0)
		{
			//! 各tranformの角度そ計算.
			float angleOffset = (360.0f / num) * Mathf.Deg2Rad;

			//! 各tranform毎に回転して並べる.
			float angle = 0.0f;
			for (int i = 0; i < num; ++i)
			{
				Vector3	offset = new Vector3 (0, Mathf.Cos (angle), Mathf.Sin (angle)) * ofudaLength;
				ofudaTransforms [i].localPosition = offset;

				angle += angleOffset;
			}
		}
	}


}
