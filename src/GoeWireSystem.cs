/*
 * Wraps one wire for a battle controller: Create instantiates the prefab under a transform and
 * records its start and end animation times, while Setup adopts an existing wire script.
 * StartWireShot chooses a start animation speed from either a requested duration or distance over
 * speed, and records the arrival time. UpdateWire then advances the wire and, for a player owner,
 * checks item hits along the segment the hook tip moved since the last update. EndWireShot and
 * ResetWireTarget stop hit checking, and ResetWireTarget also clears the target data.
 */
using UnityEngine;

/// <summary>
/// ワイヤー.
/// </summary>
public class GoeWireSystem
{
	public NorvaLixController2	parent;			// このワイヤーのオーナー.
	public BriterenSingekiWire		myWireScr;		// ワイヤーのスクリプト参照
	public int					targetId;		// ターゲットID
	public float				arrivalTime;	// 到着時間
    public int                  hitCount;       // ヒットカウント

    public bool isItemHit;  // ワイヤー先端の当たり判定結果
    public Vector3 hookOldPos;  // 判定前ワイヤー先端座標
    public Vector3 hookNowPos;  // 判定後ワイヤー先端座標

    /// <summary>
    /// Kept from the prefab so that a requested duration can be turned into a speed ratio against
    /// the clip's own length.
    /// </summary>
    private float m_OriginalStartAnimationTime;  // 設定したワイヤーの開始アニメーション時間
	private float m_OriginalEndAnimationTime;  // 設定したワイヤーの終了アニメーション時間

	/// <summary>
	/// アセットを取得して生成する.
	/// </summary>
	public void Create( NorvaLixController2 owner, GameObject wirePrefab, Transform t )
	{
		this.parent	= owner;
		GameObject obj = GameObject.Instantiate( wirePrefab );
		if ( obj )
		{
			this.myWireScr = obj.GetComponent<BriterenSingekiWire>();
			if ( this.myWireScr )
			{
				// 大きさをオーナーの大きさにする.
				this.myWireScr.transform.localScale	= owner.myTransform.localScale;
				this.myWireScr.myTransform.parent	= t;
				this.myWireScr.myTransform.localPosition	= Vector3.zero;
				this.myWireScr.myTransform.localRotation	= Quaternion.identity;

				this.m_OriginalStartAnimationTime = this.myWireScr.wireStartAnimationTime;
				this.m_OriginalEndAnimationTime = this.myWireScr.wireEndAnimationTime;
			}
			this.isItemHit = false;
		}
	}
	public void Setup( BriterenSingekiWire wireScr )
	{
		this.myWireScr = wireScr;
		this.isItemHit = false;
	}
    public void SetAnimationSpeed(float sp)
    {
        if (this.myWireScr)
        {
            this.myWireScr.SetAnimationSpeed(sp);
        }
    }
	public void SetWireTarget( Transform t, int id )
	{
		if ( this.myWireScr != null )
		{
			this.myWireScr.wireTarget	= t;
		}
		this.targetId	= id;
	}

	public void SetWirePivot( Transform t )
	{
		if ( this.myWireScr != null )
		{
			this.myWireScr.myTransform.parent	= t;
			this.myWireScr.myTransform.localPosition	= Vector3.zero;
			this.myWireScr.myTransform.localRotation	= Quaternion.identity;
		}
	}

	public void ResetWireTarget()
	{
		if ( this.myWireScr != null )
		{
			this.myWireScr.ClearTarget();
		}
		// A targetId of 0 marks the wire as free, and the wire pool picks free wires by that
		// value.
		this.targetId	= 0;
		this.arrivalTime	= 0.0f;
        this.hitCount       = 0;
        this.isItemHit      = false;
    }

	public void	SetWireLink( bool sw )
	{
		if ( this.myWireScr != null )
		{
			this.myWireScr.wireLinking	= sw;
		}

        // Unlinking also stops item hit checks; linking leaves the flag as it is.
        if (!sw)
        {
            isItemHit = false;
        }
    }

	// 到着までの時間を返す.
	public float StartWireShot( Vector3 tpos, Transform t, float speed )
	{
		return StartWireShot( tpos, t, speed, 0.0f );
	}

	// 到着までの時間を返す.
	public float StartWireShot( Vector3 tpos, Transform t, float speed, float animationTime )
	{
		// Returned when no wire script exists, so callers still get a positive arrival time.
		float ret	= 0.1f;

        isItemHit = false;
		if ( this.myWireScr != null )
		{
			float anim_speed	= 0.0f;
			// ここで速度が渡されたら距離を割り出して、スピードを算出する.
			if ( 0.0f < animationTime )
			{
				// Example: 0.6s asked for against an original 0.3s gives speed 0.5, set as is.
				float animRate = this.m_OriginalStartAnimationTime / animationTime;
				anim_speed	= 1.0f * animRate;	// アニメーション時間に対しての比率.
				ret	= animationTime;
			}
			else
			{
				// Distance ignores x. Example: 2 units at speed 10 gives 0.2 s, while 10 units
				// would give 1 s but is clamped to 0.4 s; the current start clip time divided by
				// that result is the speed.
				Vector3 range	= t.position - tpos;
				range.x	= 0.0f;
				float pt	= range.magnitude;
				ret	= pt / speed;
				ret	= Mathf.Clamp( ret, 0.1f, 0.4f );
				anim_speed	= this.myWireScr.wireStartAnimationTime / ret;
			}
			this.myWireScr.wireStartAnimationSpeed	= anim_speed;
			this.myWireScr.StartWireAnimation();
            isItemHit               = true;
            // Both tip positions start at the hook, so the first update checks a segment from
            // where the shot began.
            hookOldPos              = myWireScr.hookNode.position;
            hookNowPos              = hookOldPos;
        }
		this.arrivalTime	= ret;
		return ret;
	}
	public void EndWireShot()
	{
		this.EndWireShot(0.0f);
	}
	public void EndWireShot(float animationTime)
	{
		if ( this.myWireScr != null )
		{
			float anim_speed	= 1.0f;
			// Without a requested duration, the end animation plays at normal speed.
			if ( 0.0f < animationTime )
			{
				float animRate = this.m_OriginalEndAnimationTime / animationTime;
				anim_speed = 1.0f * animRate;
			}

			this.myWireScr.EndWireAnimation( anim_speed, animationTime );
		}
        isItemHit = false;
    }

	// ワイヤー伸縮の途中更新.
	public void UpdateWire( float localz )
	{
		if ( this.myWireScr != null )
		{
			this.myWireScr.UpdateWire( localz );
            if(isItemHit)
            {
                updateItemHit();
            }
		}
    }

    private void updateItemHit()
    {
        // Checks the segment from the previous tip to the current one, then moves the start
        // forward so each stretch is checked once.
        hookNowPos  = myWireScr.hookNode.position;
        BriterenPlayerBattleController2 _player = parent as BriterenPlayerBattleController2;
        if (_player != null)
        {
            // ワイヤー先端のアイテム当たり判定
            _player.CheckItemHit(hookOldPos, hookNowPos);
        }
        hookOldPos  = hookNowPos;
    }

	//----------------------------------------------------------------------------
	// ワイヤーのターゲットの位置を取得する.
	public bool GetWireTargetPosition( out Vector3 tpos )
	{
		// tpos stays zero and the result is false when no wire script exists.
		tpos = Vector3.zero;
		if ( this.myWireScr != null )
		{
			tpos	= this.myWireScr.wireTargetPosition;
			return true;
		}
		return false;
	}

}
