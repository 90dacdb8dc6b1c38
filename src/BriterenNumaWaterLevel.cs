/*
 * Tracks a swamp's water height from step to step. selectWaterLevel advances
 * nowNumaWaterLevelIndex over a working copy of numaWaterLevels using the chosen algorithm;
 * GetNumaWaterLevel reads that entry, and UpdateNumaLevel writes a given height onto the water
 * transforms and floating objects. ChangeNumaWaterLevel(false) therefore has to run before
 * GetNumaWaterLevel(false) returns anything but the start level. Enter and exit messages from hit
 * areas keep a per-player overlap count. Resume and Recovery save and restore the state in a
 * hashtable as integers scaled by 100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenNumaWaterLevel")]
[ExecuteInEditMode]
public class BriterenNumaWaterLevel : MonoBehaviour {

	public enum WaterLevelAlgorithm {
		Loop,	// 順番にループする.
		Clamp,	// 順番に一回だけ.
		Random1,	// 変われるやつからランダム
		Random2,	// ワークを生成して、シャッフルしてから順番に使っていく
	}

	public float				numaStartWaterLevel;
	/// <summary>
	/// Last level handed out; it starts at numaStartWaterLevel and is returned whenever no valid
	/// index exists.
	/// </summary>
	private float				nowWaterLevel;
	public float[]				numaWaterLevels;
	/// <summary>
	/// Clone of numaWaterLevels, shuffled for Random2; nowNumaWaterLevelIndex indexes into this
	/// array.
	/// </summary>
	private float[]				workNumaWaterLevels;
	public WaterLevelAlgorithm	waterLevelAlgorithm;
	/// <summary>
	/// -1 means no level has been chosen yet.
	/// </summary>
	private int					nowNumaWaterLevelIndex			= -1;
	public Transform[]			numaWaterTransforms;
	public BriterenStageHitArea[]	numaHitAreas;
	public GoeFloatingObject[]	floatingObjects;
	/// <summary>
	/// Keyed by the instance ID of the rigidbody's GameObject; it counts overlaps because one
	/// character can touch several colliders at once.
	/// </summary>
	public Dictionary<int,int>	id2hit	= new Dictionary<int, int>();

	// Use this for initialization
	void Awake() {
		nowNumaWaterLevelIndex	= -1;
		nowWaterLevel			= numaStartWaterLevel;
	}

	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

	private void searchNumaHitArea() {
		numaHitAreas	= GetComponentsInChildren<BriterenStageHitArea>();

		if( numaHitAreas != null ) {
			for( int ii = 0; ii < numaHitAreas.Length; ii++ ) {
				BriterenStageHitArea	ha	= numaHitAreas[ ii ];
				if( ha != null ) {
					ha.sendGameObject	= this.gameObject;
				}
			}
		}

		floatingObjects	= GetComponentsInChildren<GoeFloatingObject>();
	}

	public void Init( int waveIndex ) {

	}

	public void NotifyBattleContinue() {
		// Continuing a battle forgets every overlap count.
		id2hit.Clear();
	}

	/// <summary>
	/// With init, the stored value is returned without reading the index. Otherwise each failed
	/// guard also falls back to it. Example: index 2 over [1.0, 0.5, -0.5] stores and returns -0.5.
	/// </summary>
	public float GetNumaWaterLevel( bool init ) {
		if( init ) {
			return nowWaterLevel;
		}

		if( numaWaterLevels.Length == 0 ) {
			return nowWaterLevel;
		}

		if( nowNumaWaterLevelIndex < 0 ) {
			return nowWaterLevel;
		}

		if( workNumaWaterLevels == null ) {
			return nowWaterLevel;
		}

		if( nowNumaWaterLevelIndex >= workNumaWaterLevels.Length ) {
			return nowWaterLevel;
		}

		nowWaterLevel	= workNumaWaterLevels[ nowNumaWaterLevelIndex ];
		return nowWaterLevel;
	}

	public void ChangeNumaWaterLevel( bool init ) {
		selectWaterLevel( init );
	}

	/// <summary>
	/// Only y is replaced, and only when it differs; x and z are kept.
	/// </summary>
	public void UpdateNumaLevel( float level, bool updateFlotingObject ) {
		// 沼の絵と当たりエリアを移動.
		if( numaWaterTransforms != null ) {
			for( int ii = 0; ii < numaWaterTransforms.Length; ii++ ) {
				Transform	t	= numaWaterTransforms[ ii ];
				if( t ) {
					Vector3	pos	= t.position;
					if( pos.y != level ) {
						pos.y	= level;
						t.position	= pos;
					}
				}
			}
		}
		if( floatingObjects != null ) {
			for( int ii = 0; ii < floatingObjects.Length; ii++ ) {
				GoeFloatingObject	fo	= floatingObjects[ ii ];
				if( fo != null ) {
					fo.waterLevel	= level;
				}
			}
		}
	}

	/// <summary>
	/// Floats are stored as int(value × 100), truncating: 1.234 is saved as 123 and restored as
	/// 1.23. The "numa&lt;index&gt;_" prefix lets several swamps share one table.
	/// </summary>
	public void Resume( Hashtable ht, int index ) {
		string	attrName	= "numa" + index + "_";

		if( workNumaWaterLevels != null ) {
			int[]	numaLevels	= new int[ workNumaWaterLevels.Length ];
			for( int ii = 0; ii < workNumaWaterLevels.Length; ii++ ) {
				numaLevels[ ii ]	= ( int )( workNumaWaterLevels[ ii ] * 100 );
			}
			NorvaLixResume.Instance.ResumeIntArray( ht, attrName + "workNumaWaterLevels", numaLevels );
		}

		ht[ attrName + "nowNumaWaterLevelIndex" ]	= nowNumaWaterLevelIndex;
		ht[ attrName + "nowWaterLevel" ]			= ( int )( nowWaterLevel * 100 );

		//浮かせるオブジェクト
		if( floatingObjects != null && floatingObjects.Length > 0 ) {
			int[]	fles	= new int[ floatingObjects.Length ];
			for( int ii = 0; ii < floatingObjects.Length; ii++ ) {
				GoeFloatingObject	fo		= floatingObjects[ ii ];
				if( fo ) {
					fles[ ii ]		= ( int )( fo.transform.position.y * 100 );
				} else {
					// Missing objects are stored as 0 so array positions stay aligned with
					// floatingObjects.
					fles[ ii ]		= 0;
				}
			}
			NorvaLixResume.Instance.ResumeIntArray( ht, attrName + "floatingObjectsY", fles );
		}
	}

	/// <summary>
	/// Reverses Resume by multiplying by 0.01; if no saved array is found, workNumaWaterLevels is
	/// left unchanged.
	/// </summary>
	public void Recovery( Hashtable ht, int index ) {
		string	attrName	= "numa" + index + "_";

		int[]numaLevels	= NorvaLixResume.Instance.RecoveryIntArray( ht, attrName + "workNumaWaterLevels" );
		if( numaLevels != null ) {
			workNumaWaterLevels	= new float[ numaLevels.Length ];
			for( int ii = 0; ii < numaLevels.Length; ii++ ) {
				workNumaWaterLevels[ ii ]	= ( numaLevels[ ii ] * 0.01f );
			}
		}

		nowNumaWaterLevelIndex	= NorvaLixResume.Instance.GetInt( attrName + "nowNumaWaterLevelIndex" );
		nowWaterLevel			= NorvaLixResume.Instance.GetInt( attrName + "nowWaterLevel" ) * 0.01f;

		if( floatingObjects != null && floatingObjects.Length > 0 ) {
			int[]	fles	= NorvaLixResume.Instance.RecoveryIntArray( ht, attrName + "floatingObjectsY" );
			for( int ii = 0; ii < floatingObjects.Length; ii++ ) {
				GoeFloatingObject	fo		= floatingObjects[ ii ];
				if( fo ) {
					// A saved array shorter than floatingObjects leaves the extra objects
					// untouched.
					if( ii < fles.Length ) {
						fo.FixedWaterLevel( fles[ ii ] * 0.01f );
					}
				}
			}
		}
	}

	private void StageHitAreaEnterMessage( Collider other ) {
		updateHitCharacter( other, true );
	}
	private void StageHitAreaExitMessage( Collider other ) {
		updateHitCharacter( other, false );
	}

	private void updateHitCharacter( Collider other, bool enter ) {
		// Colliders without an attached rigidbody, and units that are not players, are ignored.
		if( other.attachedRigidbody != null ) {
			// プレイヤーキャラかどうかを判定.
			int				uid			= other.attachedRigidbody.gameObject.GetInstanceID();
			NorvaLixController2	bc			= GoeSkillPoolManager.Instance.GetBattleController( uid );
			if( bc && bc.myUnitType == NorvaLix.UnitType.Player ) {
				// 進入.
				if( enter ) {
					// 新規追加.
					if( !id2hit.ContainsKey( uid ) ) {
						id2hit[ uid ]	= 1;
					} else {
						// 進入.
						id2hit[ uid ]	= id2hit[ uid ] + 1;
					}
				} else {
					// An exit for an ID that was never counted is ignored, so counts never go
					// negative; an entry is removed when it reaches zero.
					if( id2hit.ContainsKey( uid ) ) {
						int	cnt	= id2hit[ uid ];
						cnt--;
						id2hit[ uid ]	= cnt;
						if( cnt == 0 ) {
							id2hit.Remove( uid );
						}
					}
				}
			}
		}
	}

	private void selectWaterLevel( bool init ) {
		// Does nothing with init or with an empty level list.
		if( init  ) return;

		if( numaWaterLevels.Length == 0 ) {
			return;
		}

		// Holds its initial value when the index is out of range; it is used only when Random2
		// reshuffles.
		float	oldWaterLevel	= 100000;
		// The first call builds the working copy, giving the start level as the value to avoid.
		if( workNumaWaterLevels == null || workNumaWaterLevels.Length == 0 ) {
			oldWaterLevel	= numaStartWaterLevel;
			setWorkWaterLevels( oldWaterLevel );
		} else if( nowNumaWaterLevelIndex >= 0 && nowNumaWaterLevelIndex < workNumaWaterLevels.Length ) {
			oldWaterLevel	= workNumaWaterLevels[ nowNumaWaterLevelIndex ];
		}

		switch ( waterLevelAlgorithm ) {
			// With 3 levels, from -1 the index runs 0, 1, 2, 0, and so on.
			case WaterLevelAlgorithm.Loop:
				nowNumaWaterLevelIndex++;
				if ( nowNumaWaterLevelIndex >= numaWaterLevels.Length ) {
					nowNumaWaterLevelIndex	= 0;
				}
				break;

			// With 3 levels the index runs 0, 1, 2, 2, and so on.
			case WaterLevelAlgorithm.Clamp:
				nowNumaWaterLevelIndex++;
				if ( nowNumaWaterLevelIndex >= numaWaterLevels.Length ) {
					nowNumaWaterLevelIndex	= ( numaWaterLevels.Length - 1 );
				}
				break;

			// Draws until the index differs from the current one; from -1 the first draw always
			// qualifies. With a single level the index is fixed at 0.
			case WaterLevelAlgorithm.Random1:
				if ( numaWaterLevels.Length >= 2 ) {
					int	move	= nowNumaWaterLevelIndex;
					while ( move == nowNumaWaterLevelIndex ) {
						move	= UnityEngine.Random.Range( 0, numaWaterLevels.Length );
					}
					nowNumaWaterLevelIndex	= move;
				} else {
					nowNumaWaterLevelIndex	= 0;
				}
				break;

			case WaterLevelAlgorithm.Random2:
				// On wrapping, the copy is reshuffled with the level just used as oldWaterLevel,
				// so the next round starts on a different value.
				nowNumaWaterLevelIndex++;
				if ( nowNumaWaterLevelIndex >= numaWaterLevels.Length ) {
					nowNumaWaterLevelIndex	= 0;
					setWorkWaterLevels( oldWaterLevel );
				}
				break;
		}
	}

	private void setWorkWaterLevels( float oldWaterLevel ) {
		if ( numaWaterLevels.Length == 0 ) {
			return;
		}

		// Cloned so that shuffling never reorders the inspector array.
		workNumaWaterLevels	= ( float[] )numaWaterLevels.Clone();
		switch ( waterLevelAlgorithm ) {
			case WaterLevelAlgorithm.Random2:
				if ( workNumaWaterLevels.Length > 1 ) {

					// インデックスをシャッフル。
					for( int ii = 0; ii < workNumaWaterLevels.Length; ii++ ) {
						int	randIndex	= UnityEngine.Random.Range( 0, workNumaWaterLevels.Length );
						if( ii != randIndex ) {
							float	exIndex	= workNumaWaterLevels[ ii ];
							workNumaWaterLevels[ ii ]	= workNumaWaterLevels[ randIndex ];
							workNumaWaterLevels[ randIndex ]	= exIndex;
						}
					}

					// 前の値と同じ場合は入れ替える.
					if ( Mathf.Approximately( workNumaWaterLevels[ 0 ], oldWaterLevel ) ) {
						float	exIndex		= workNumaWaterLevels[ 0 ];
						workNumaWaterLevels[ 0 ]	= workNumaWaterLevels[ 1 ];
						workNumaWaterLevels[ 1 ]	= exIndex;
					}
				}
				break;
		}
	}
}
