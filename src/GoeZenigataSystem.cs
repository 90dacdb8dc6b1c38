/*
 * Drives a fixed pool of wires so that one owner can strike several targets. Initialize creates
 * m_MaxWireNum wires and stores the owner; with no prefab it returns early, leaving the owner
 * null, so targeting, shooting and late updates do nothing. TargetLock chooses targets and assigns
 * them to free wires, StartWireShot fires every targeted wire and returns the longest arrival
 * time, and StartWireHit launches one skill per recorded hit at each wire's target. EndWireShot or
 * Reset winds the wires back, while LateUpdate advances every linked wire each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GoeZenigataSystem
{
    [SerializeField]
    private GameObject m_WirePrefab;        // ワイヤープレハブ

    private NorvaLixController2 m_Owner;   // オーナー
    private BriterenMagicaPlayerBodyData m_MagicaPlayerBodyData;     // マジカ情報

    [SerializeField]
    private int                     m_MaxWireNum  = 5;          // 最大ワイヤー本数
    [SerializeField]
    private string                  m_StartNodeName  = string.Empty;    // 開始ノード名
    [SerializeField]
    private float                   m_Speed = 10.0f;            // 速度

    [SerializeField]
    private BriterenSkillTargetSelector  m_SkillTargetSelector = new BriterenSkillTargetSelector();   // ターゲット選択情報
    [SerializeField]
    private List<int>               m_HitCountsBySkillLevel = new List<int>();  // スキルレベルごとのターゲット攻撃数
    [SerializeField]
    private NorvaLixCameraFocusInfo  m_BattleCameraFocusInfo = new NorvaLixCameraFocusInfo();   // バトルカメラ制御情報。

    private List<GoeWireSystem> m_Wires   = new List<GoeWireSystem>();  // ワイヤーリスト
    private List<int>               m_TargetIds = new List<int>();      // ターゲットIDリスト




	//----------------------------------------------------------------------------

	/// <summary>
	/// アセットバンドル名リストを取得する.
	/// </summary>
	/// <returns>アセットバンドル名リスト</returns>
	public List<string> GetAssetBundleNames()
	{
		List<string> abNames = new List<string>();

		return abNames;
	}

	/// <summary>
	/// アセットバンドルが存在しているかどうか?.
	/// </summary>
	/// <returns></returns>
	public bool IsExistAssetBundle()
	{
		List<string> abNames = this.GetAssetBundleNames();
		return ( 0 < abNames.Count );
	}



	//----------------------------------------------------------------------------
	/// <summary>
	/// セットアップ処理.
	/// </summary>
	/// <param name="owner"></param>
	public void Initialize( NorvaLixController2 owner )
	{
		if ( m_WirePrefab == null )
		{
			return;
		}

		// ワイヤーを作成する.
		this.m_Wires.Clear();
		for ( int i = 0; i < this.m_MaxWireNum; i++ )
		{
			// ワイヤーを生成.
			GoeWireSystem wireData = new GoeWireSystem();
			// Each wire starts parented to the owner's root transform until SetWirePivot moves it
			// to the start node.
			wireData.Create( owner, m_WirePrefab, owner.myTransform );
			this.m_Wires.Add( wireData );
		}

        BriterenAvatar    _avatar = owner.GetAvatar();
        if (_avatar != null)
        {
            // The body data decides which enemy IDs skip weak-point targeting in SetWireTarget;
            // without an avatar it stays null, and weak points are used wherever one is found.
            this.m_MagicaPlayerBodyData = _avatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
        }
		m_Owner = owner;
	}

	// レイトアップデート.
	public void LateUpdate()
	{
		if ( this.m_Owner != null )
		{
			// BCの大きさを取得する.
			float scale_z	= this.m_Owner.myTransform.localScale.z;
			for ( int i = 0; i < this.m_Wires.Count; i++ )
			{
				if ( this.m_Wires[i].myWireScr != null  && this.m_Wires[i].myWireScr.wireLinking )
				{
					this.m_Wires[i].UpdateWire( scale_z );
				}
			}
		}
	}

	//----------------------------------------------------------------------------
	/// <summary>
	/// リセット.
	/// </summary>
	public void Reset()
	{
		// 所有しているワイヤーを全てリセットする.
		for ( int i = 0; i < this.m_Wires.Count; i++ )
		{
			this.m_Wires[i].ResetWireTarget();
			// Targets are cleared before the end animation and the unlink, so IDs and hit counts
			// start from zero at the next lock.
			this.m_Wires[i].EndWireShot();
			this.m_Wires[i].SetWireLink( false );
		}
		this.m_TargetIds.Clear();
	}

	public bool TargetLock( int hitLayerMask )
	{
        if ( m_Owner != null && m_Owner.GetSkillManager() != null )
		{
			// ターゲット検索を行う.
			m_SkillTargetSelector.SearchTarget( m_Owner.myTransform.position, hitLayerMask, m_Owner.GetSkillManager().GetSkillScale(), true );

			// ターゲットが発見できたかどうか
			if ( 0 < m_SkillTargetSelector.GetTargetCount() )
			{
				// ヒット数を取得する.
				int hitNum = 0;
				// The current normal skill index selects the hit count; an index outside the list
				// gives 0 hits, so nothing is assigned and the lock fails.
				int nowSkillIndex = m_Owner.GetNormalSkillNowIndex();
				if ( 0 <= nowSkillIndex && nowSkillIndex < this.m_HitCountsBySkillLevel.Count )
				{
					hitNum = this.m_HitCountsBySkillLevel[nowSkillIndex];
				}


				// 優先度順に放つターゲットを決める.
				m_TargetIds.Clear();
				// Example: with hit counts [1, 3] at index 1, three choices are made; if two of
				// them pick the same enemy, one wire gets hitCount 2, while m_TargetIds still
				// holds three entries.
				for ( int i = 0; i < hitNum; i++ )
				{
					float rate = 0.0f;
					int choice = m_SkillTargetSelector.ChoiceTarget( out rate );
					SetWireTarget( choice );
					// Reparenting after each choice keeps every wire, used or not, on the start
					// node.
					SetWirePivot();
					this.m_TargetIds.Add( choice );
				}

                // True whenever at least one choice was made, even if some choices found no free
                // wire or no controller.
                return m_TargetIds.Count > 0;
			}
        }

        return false;
    }

	public void SetWireLink( bool sw )
	{
		for ( int i = 0; i < this.m_Wires.Count; i++ )
		{
			this.m_Wires[i].SetWireLink( sw );
		}
	}

	// バトルカメラのフォーカス情報の取得.
	public NorvaLixCameraFocusInfo GetBattleCameraFocusInfo()
	{
		return this.m_BattleCameraFocusInfo;
	}

	// ターゲットIDリストの取得.
	public List<int> GetTargetIds()
	{
		return this.m_TargetIds;
	}

	//----------------------------------------------------------------------------
	/// <summary>
	/// ワイヤーの伸ばし、放つ.
	/// </summary>
	/// <return>完了するまでの時間.</return>
	public float StartWireShot()
	{
		return this.StartWireShot( 0.0f );
	}

	public float StartWireShot( float animationTime )
	{
		float arrivalTime = 0.0f;
		if ( m_Owner != null )
		{
			for ( int i = 0; i < this.m_Wires.Count; i++ )
			{
				this.m_Wires[i].SetWireLink( true );
				// Every wire is linked so that LateUpdate advances it, but only wires holding a
				// target start a shot.
				if ( this.m_Wires[i].targetId != 0 )
				{
					if ( this.m_Wires[i].myWireScr != null )
					{
						Vector3 tpos = this.m_Wires[i].myWireScr.wireTargetPosition;
						float time = this.m_Wires[i].StartWireShot( tpos, this.m_Owner.myTransform, this.m_Speed, animationTime );
						// The largest per-wire time wins: wires arriving in 0.2 s and 0.35 s give
						// 0.35, and with no targeted wire the result is 0.
						arrivalTime = Mathf.Max( arrivalTime, time );
					}
				}
			}
		}
		return arrivalTime;
	}

	public void EndWireShot()
	{
		this.EndWireShot( 0.0f );
	}
	public void EndWireShot( float animationTime )
	{
		for ( int i = 0; i < this.m_Wires.Count; i++ )
		{
			this.m_Wires[i].EndWireShot( animationTime );
		}
	}




	//----------------------------------------------------------------------------

	/// <summary>
	/// ワイヤーピボットから"m_StartNodeName"名のノードをピボット設定.
	/// </summary>
	private void SetWirePivot()
	{
		if ( m_Owner != null )
		{
			BriterenAvatar avatar = m_Owner.GetAvatar();
			if ( avatar != null )
			{
				Transform node = avatar.GetNode( m_StartNodeName );

				if ( node != null )
				{
					for ( int i = 0; i < this.m_Wires.Count; i++ )
					{
						this.m_Wires[i].SetWirePivot( node );
					}
				}
			}
		}
	}


	// ワイヤーにターゲットを設定する.
	private void SetWireTarget( int id )
	{
		// 既に同じ対象にワイヤーを出している場合は足す.
		for ( int i = 0; i < this.m_Wires.Count; i++ )
		{
			// Wires fill in list order, so an ID already held is found before the first free wire;
			// a target that finds every wire holding another ID is dropped.
			if ( this.m_Wires[i].targetId == id )
			{
				this.m_Wires[i].hitCount++;
				return;
			}
			else if ( this.m_Wires[i].targetId == 0 )
			{
				// IDから厳密に対象を取得する.ごちゃごちゃしたら更新が不十分になるため.
				NorvaLixController2 goe = GoeSkillPoolManager.Instance.GetBattleController( id );
				if ( goe != null )
				{
					Transform t = goe.GetTargetTransform();
                    bool    _checkWeakPoint = true;
                    if( m_MagicaPlayerBodyData != null )
                    {
                        GoeEnemyBattleController2   _eBC = goe as GoeEnemyBattleController2;
                        if( _eBC != null && m_MagicaPlayerBodyData.SearchIdList(_eBC.popEnemyID) )
                        {
                            _checkWeakPoint = false;
                        }
                    }
                    // The weak point nearest the owner replaces the controller's target transform,
                    // unless the enemy's popEnemyID is in the body data list.
                    if (_checkWeakPoint && goe.GetAvatar() != null && m_Owner != null)
                    {
						BriterenAvatarWeakPoint wp = goe.GetAvatar().GetNearWeakPoint( m_Owner.myTransform.position );
						if ( wp != null )
						{
							t = wp.GetTransform();
						}
					}
					this.m_Wires[i].SetWireTarget( t, id );
					this.m_Wires[i].hitCount++;
				}
				// If no controller is found for the ID, the free wire stays free and no hit is
				// counted.
				return;
			}
		}
	}

	/// <summary>
	/// ワイヤー先端でヒットスキル開始.
	/// </summary>
	/// <param name="skillName"></param>
	/// <returns></returns>
	public float StartWireHit(string skillName)
	{
		for (int i = 0; i < this.m_Wires.Count; i++)
		{
			// Each recorded hit fires the skill once, so a wire with hitCount 2 launches it twice
			// at the same spot.
			if (this.m_Wires[i].targetId != 0 && 0 < this.m_Wires[i].hitCount)
			{
				for (int j = 0; j < this.m_Wires[i].hitCount; j++)
				{
					NorvaLixController2 goe = GoeSkillPoolManager.Instance.GetBattleController( this.m_Wires[i].targetId );
					if ( goe != null )
					{
						// A target no longer in battle is skipped for that hit without ending the
						// loop.
						if ( !goe.IsBattle() )
						{
							continue;
						}
						// 両端から伸びている前方方向にスキルを放つ.
						Vector3 wire_tpos = this.m_Wires[i].myWireScr.wireTargetPosition;
						// The skill is placed at the wire's target position with x zeroed and no
						// rotation.
						wire_tpos.x	= 0.0f;
						m_Owner.GoDirectSkill( skillName, false, wire_tpos, Quaternion.identity, 1.0f );
					}
				}
			}
		}
        // The returned duration is fixed at 1, however many skills were launched.
        return 1.0f;
	}
}
