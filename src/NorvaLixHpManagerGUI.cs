/*
 * Owns every on-screen HP display, one NorvaLixHpGUI per unit ID in id2scr, creating them from
 * charaHpPrefab under panelTransform and destroying them on removal. Start and OnDestroy register
 * and unregister this instance with NorvaLixManager. Each LateUpdate looks up the skill manager
 * and battle controller of each unit, hides displays whose unit is inactive or in a non-battle
 * mode, and otherwise refreshes the display's data and moves it to the unit's HP anchor projected
 * into UI coordinates. The other public methods are ID-keyed forwards to Show, FlashHp, Init and
 * ReInit on the matching display.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクターのHPを複数管理する
/// </summary>

public class NorvaLixHpManagerGUI : NorvaLixGUIBase {
	
	public GameObject charaHpPrefab;			// キャラクターHPのプレハブ
	public Transform  panelTransform;			// HP親パネルの座標情報
	/// <summary>
	/// Keyed by the unit ID also passed to the display's Init as its battle-controller ID;
	/// ChangeCharacterHp re-keys entries.
	/// </summary>
	public Dictionary<int, NorvaLixHpGUI>	id2scr	= new Dictionary<int, NorvaLixHpGUI>();
	
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 起動時に実行
	/// </summary>
	void Start ()
	{
		if(NorvaLixManager.Instance)
		{	
			NorvaLixManager.Instance.battleHpManagerGUI = this;
		}
		
	}
	
	void OnDestroy()
	{
		if(NorvaLixManager.Instance)
		{
			NorvaLixManager.Instance.battleHpManagerGUI = null;
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void LateUpdate ()
	{
		if(GoeSkillPoolManager.Instance == null)
		{
			return;
		}
		
		if(NorvaLixManager.Instance == null)
		{
			return;
		}
		
		Goe2DCameraController camera = NorvaLixManager.Instance.GetCameraScr();
		Camera cameraComponent = camera.GetCamera();
		
		// UI height used to scale viewport positions; replaced by the UI root's manual height when
		// a scene manager exists.
		float normalizeHeight = 614.0f;			// (H) 黄金比座標基準
		
		// ノーマライズされたサイズの高さはデフォルトの値がスクリーンに使われているので新しいサイズに入れておく
		if(GoeSceneManager.Instance)
		{
			normalizeHeight = GoeSceneManager.Instance.uiRoot.manualHeight;
		}
		// Width-to-height factor for x; replaced by the UI camera's aspect when one is set.
		float narrowAspectRate = 1.66666f;	// 比率が狭い端末補正値
		if(myAnchor.uiCamera)
	    {
	    	narrowAspectRate = myAnchor.uiCamera.aspect;
	    }

		
		// 座標をスクリーン用に変換する
		foreach(int id in id2scr.Keys)
		{
			NorvaLixHpGUI				scr		= id2scr[id];
			BriterenSkillManager2			skrScr	= GoeSkillPoolManager.Instance.GetSkillManager(id);
			if(skrScr == null || scr == null)
			{
                continue;
            }
			// An inactive unit object hides its display but keeps the entry in the map.
			if(skrScr.myGameObject.activeSelf == false)
	        {
	            scr.Show(false, 0.0f);
	            continue;
			}

			if(skrScr && scr)
			{
				NorvaLixController2	bc			= skrScr.GetBattleController();
				if(bc)
				{
					switch(bc.GetNowMode())
					{
					// These modes hide the display; every other mode refreshes and positions it.
					case NorvaLix.CharaMode.None			:
					case NorvaLix.CharaMode.Out			:
					case NorvaLix.CharaMode.RouletteWait	:	
					case NorvaLix.CharaMode.LoseAWave		:							
						scr.Show(false, 0.0f);
						break;
					default:
						scr.UpdateCharacterInfo();
					
						// 表示する座標の取得
						Vector3 hpCenter	= bc.GetHpPoint();

						// ビューポートの表示位置から実際の座標に変換する
						Vector3 hpView		= cameraComponent.WorldToViewportPoint(hpCenter);
						// Viewport x is centered on 0 and y starts at the bottom, e.g. height 614,
						// aspect 1.66666 and viewport (0.75, 0.5) give about (255.8, 307, 0).
						Vector3 nextPos		= new Vector3(
							(hpView.x-0.5f)*normalizeHeight*narrowAspectRate, 
							(hpView.y)*normalizeHeight,
							0.0f
						);
						
						Vector3 oldPos		= scr.myTransform.localPosition;
						// Squared distance, so the display moves only when the target is at least
						// 1 unit away, which keeps sub-unit jitter from moving it.
						float dist = (nextPos-oldPos).sqrMagnitude;
						
						// スナップしないよう少し移動したら座標を修正
						if(dist >= 1.0f)
						{
							// 表示位置の変更
							scr.myTransform.localPosition = nextPos;
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// すべてのキャラクターHPを表示･非表示
	/// </summary>
	/// <param name="sw">表示する場合はtrue</param>
	public void ShowAll(bool sw)
	{
		// Shows or hides every registered display with no deadline, which also clears any pending
		// timed hide.
		if(!sw)
		{
			foreach(int id in id2scr.Keys)
			{
				NorvaLixHpGUI				scr		= id2scr[id];
				if(scr)
				{
					scr.Show(false, 0.0f);
				}
			}
		}
		else
		{
			foreach(int id in id2scr.Keys)
			{
				NorvaLixHpGUI				scr		= id2scr[id];
				if(scr)
				{
					scr.Show(true, 0.0f);
				}
			}
		}
	}
	
	
	/// <summary>
	/// 均等割･演出モーション中以外のキャラクターのHPを表示
	/// </summary>
	public void ShowRunningCharaccter()
	{
		foreach(int id in id2scr.Keys)
		{
			NorvaLixHpGUI				scr		= id2scr[id];
			if(scr == null)
	    	{
	    		continue;
	    	}
			
	    	// Only displays bound to a controller whose IsRunning is true are shown; the rest keep
	    	// their state.
	    	if((scr.myBattleController == null)||
                scr.myBattleController.IsRunning() == false)
	    	{
	    		continue;
	    	}
			
			scr.Show(true, 0.0f);
		}
	}
	
	
	/// <summary>
	/// キャラクターHP初期化
	/// </summary>
	public void Init()
	{
		foreach(int id in id2scr.Keys)
		{
			NorvaLixHpGUI				scr		= id2scr[id];
			BriterenSkillManager2			skrSrc	= GoeSkillPoolManager.Instance.GetSkillManager(id);
			if(scr == null || skrSrc == null)
			{
                continue;
            }

            if(skrSrc)
            {
				NorvaLixController2	bc		= skrSrc.GetBattleController();
				if(bc)
				{
					float hpPercent	= bc.GetHpPercent();
					// Immediate, so HP and revival counts snap to current values instead of
					// animating.
					scr.SetHp(hpPercent, true);
					scr.UpdateRevivalCounter(bc, true);
				}
			}
		}
	}
	
	/// <summary>
	/// キャラクターのHPを追加する
	/// </summary>
	/// <param name="unitid"></param>
	/// <param name="name"></param>
	public void AddCharacterHp(int unitid, string name, NorvaLixHpGUI.HpType hptype, bool disp, byte rare, int levelDifference, NorvaLix.AttributeType attrType)
	{
		// 既にユニットがあったら、書き換えて返す
		if(id2scr.ContainsKey(unitid) == true)
		{
			NorvaLixHpGUI	bcScr = id2scr[unitid];
			// An existing ID is re-initialized in place, with no new instance.
			bcScr.Init(unitid, name, hptype, disp, rare, levelDifference, attrType);
			
			return;
		}
		
		// 無いときはHP用プレハブを作成して、設定する
		if(charaHpPrefab)
		{
			GameObject goe		= UnityEngine.Object.Instantiate(charaHpPrefab);
			if(goe)
			{	
				NorvaLixHpGUI		scr		= goe.GetComponent<NorvaLixHpGUI>();
				if(scr)
				{
					Transform	tr	= scr.myTransform;
					tr.parent 		= panelTransform;		// 親をスクリーン座標に設定する
					tr.localPosition	= Vector3.zero;			// 表示位置を初期化しておく
					// Each new display is placed at the panel origin at 0.8 scale; LateUpdate
					// moves it to its unit on the next frame.
					tr.localScale		= Vector3.one * 0.8f;		// HP用プレハブのスケールの修正

					// Registered before Init, so the entry exists even if Init throws partway.
					id2scr[unitid] = scr;
					scr.Init(unitid, name, hptype, disp, rare, levelDifference, attrType);
				}
			}
		}


	}
	
	/// <summary>
	/// キャラクターのHPの参照を新キャラクターのに更新する
	/// </summary>
	/// <param name="beforeUnitId"></param>
	/// <param name="afterUnit"></param>
	public void ChangeCharacterHp(int beforeUnitId, NorvaLixController2 afterUnit)
	{
		// 更新前のIDから、HPGUI管理データを探して取得
		if(afterUnit != null && id2scr.ContainsKey(beforeUnitId))
		{
			NorvaLixHpGUI beforeHp = id2scr[beforeUnitId];
			
			// 管理データを再初期化して ID は更新後の ID に紐付ける。
			beforeHp.ReInit(afterUnit);
			// The display moves to the new unit's ID; an entry already under that ID is
			// overwritten in the map.
			id2scr.Remove(beforeUnitId);
			id2scr[afterUnit.GetID()] = beforeHp;
		}
	}
	
	/// <summary>
	/// キャラクターのHPを削除する
	/// </summary>
	/// <param name="unitid"></param>
	public void DelCharacterHp(int unitid)
	{
			if(id2scr.ContainsKey(unitid))
		{
			NorvaLixHpGUI	scr		= id2scr[unitid];
			if(scr)
			{
				// The GameObject is destroyed but the entry is removed from the map regardless.
				Destroy(scr.gameObject);
			}
			
			id2scr.Remove(unitid);
		}
	}
	
	public void DelAllCharacterHp()
	{
		this.StopAllCoroutines(); 
		// Keys are copied first because DelCharacterHp removes entries, and a Dictionary cannot
		// change while it is being enumerated.
		ArrayList del_key_list = new ArrayList();
		
		foreach(int key in id2scr.Keys)
		{
			del_key_list.Add( key );
		}
		foreach( int key in del_key_list )
		{
			DelCharacterHp( key );
		}
		this.id2scr.Clear();
	}
	
	/// <summary>
	/// キャラクターのHPを表示する
	/// </summary>
	/// <param name="unitid"></param>
	public void ShowId(int unitid, float time)
	{
		if(id2scr.ContainsKey(unitid))
		{
			NorvaLixHpGUI	scr		= id2scr[unitid];
			if(scr)
			{
				// Shows the display for time seconds; Update hides it afterward unless the unit is
				// a shooting player.
				scr.Show(true, time);
			}
			
		}
	}

	public void CloseId(int unitid)
	{		
		if(id2scr.ContainsKey(unitid))
		{
			NorvaLixHpGUI	scr		= id2scr[unitid];
			if(scr)
			{
				scr.Show(false, 0.0f);
			}
			
		}
	}
	
	public void FlashId(int unitid)
	{
		if(id2scr.ContainsKey(unitid))
		{
			NorvaLixHpGUI	scr		= id2scr[unitid];
			if(scr)
			{
				scr.FlashHp();
			}
			
		}
	}

	public void NotifyChangeBuff( int id, List<GoeBuff2> buffs, bool isShow )
	{
		if( id2scr.ContainsKey(id) && id2scr[id] != null && id2scr[id].hpAnimation != null )
		{
			id2scr[id].hpAnimation.UpdateRightSideIcon(buffs);
			if(isShow == true)
			{
				// A buff change can show the display for 3 seconds; the icons update either way.
				id2scr[id].Show(true, 3.0f);
			}
		}		
	}

}
