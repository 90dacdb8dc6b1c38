/*
 * Drives one stage icon on the world map once Init has supplied the stage-select manager.
 * UpdateIcon, or the timed open coroutines, show the sprite, enable the collider and place any
 * buff icon. UpdateEventEffect shows effects chosen by screen orientation, on event stages only.
 * The buff phase comes from the mst_buff_time row, taking elapsed time modulo the whole A/B on-off
 * cycle. A tap reaches the battle controller only within JudgeTapSecond of a press recorded by
 * PressScreen; longer presses go to the move manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra effect objects for one stage. UpdateEventEffect indexes each array by screen orientation,
/// so each array needs entries 0 and 1.
/// </summary>
[Serializable]
public class PlusStageEffect
{
	public GameObject[] Effect;
}

/// <summary>
/// ワールドマップで敵アイコンに対するスクリプト
/// </summary>
[ExecuteInEditMode]
public class GoeStageIcon:MonoBehaviour
{
	public GameObject ImageBase;
	public GameObject EventModelBase;
	public GameObject Timilimit;
	public TweenScale ImageBaseScale;

	private GoeStageSelectManager sManager;
	public UILabel StageNumber;

	public GoeAreaIconController AreaIconController;


	public BoxCollider bCollider;

	public bool OpenStage;

	public int StageID;

	public BriterenSkillManager2 SkillManager;

	public string[] SpriteName;
	public UISprite[] Sprite;
	public string AtlasName;

	public string ObjectName;
    public PlusStageEffect[] PlusEffect;

    private GameObject BuffIconObject;
	public GameObject StandPoint;

	public Transform ItemInfoTra;

	public Transform LimitRankingTrans;
	public Transform URLButtonTrans;

	public BUFF_TYPE BuffType = BUFF_TYPE.NONE;
	/// <summary>
	/// Slot 0 is used when the screen aspect is not vertical, slot 1 when it is vertical.
	/// </summary>
	public GameObject[] Effect = new GameObject[2];

	/// <summary>
	/// COIN and DROP equal the phase indices 0 and 2 that CheckStageBuff casts into this enum.
	/// </summary>
	public enum BUFF_TYPE
	{
		COIN = 0,
		DROP = 2,
		NONE = 99,
	}

	/// <summary>
	/// Press time taken from realtimeSinceStartup, or -1 when no press is pending.
	/// </summary>
	float TapStartTime = -1f;
	public float JudgeTapSecond = 0.5f;

	private void Awake ()
	{
	}

	/// <summary>
	/// GoeStageSelectManagerをセットします。
	/// </summary>
	/// <param name="_smanager">Smanager.</param>
	public void Init (GoeStageSelectManager _smanager)
	{
		this.sManager = _smanager;
	}

	/// <summary>
	/// Updates the state of the collider.
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	public void UpdateColliderState (bool _state)
	{
		// A stage that is not open keeps its collider off whatever _state is.
		if (this.OpenStage) {
			this.bCollider.enabled = _state;
		} else {
			this.bCollider.enabled = false;
		}
	}

	/// <summary>
	/// Updates the state of the image.
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	public void UpdateImageState (bool _state)
	{
		if (this.ImageBase != null) {
			this.ImageBase.GetComponent<UISprite> ().enabled = _state;
		}

		if (this.StageNumber != null) {
			this.StageNumber.enabled = _state;
		}
	}

	/// <summary>
	/// Erases the icon.
	/// </summary>
	public void EraseIcon ()
	{
		// OpenStage is cleared first so that UpdateColliderState turns the collider off.
		this.OpenStage = false;
		this.UpdateColliderState (false);
		this.UpdateImageState (false);
	}

	/// <summary>
	/// ステージバフ中のアイコンの表示を切り替えます。
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	public void UpdateStageBuff (bool _state)
	{
		if (this.BuffIconObject != null) {
			this.BuffIconObject.gameObject.SetActive (_state);
		}
	}

	public void DestroyStageBuff ()
	{
		if (this.BuffIconObject != null) {
			DestroyObject (this.BuffIconObject);
		}
	}

	public void ResetStageBuff ()
	{
		this.DestroyStageBuff ();
		this.CheckStageBuff ();
	}

	/// <summary>
	/// Does nothing until the finished-tutorial flag equals 1, and does nothing for stages without
	/// a buff-time row.
	/// </summary>
	private void CheckStageBuff ()
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList (NorvaLix.TutorialsType2.FinishTutorial) != 1) {
			return;
		}

		GoeTableData BuffTable = GoeDataTableManager.Instance.GetTableData ("mst_buff_time");

		if (BuffTable.ContainsId (this.StageID)) {
			int startTime = BuffTable.GetIntFromId (this.StageID, "epoc_start_time");
			// Current Unix time in seconds: the tick count of the Unix epoch is subtracted and the
			// 100-nanosecond ticks are divided by 10,000,000.
			int NowTime = (int)((DateTime.UtcNow.Ticks - 621355968000000000) / 10000000);
			int CheckTime = NowTime - startTime;
			int AllTime = BuffTable.GetIntFromId (this.StageID, "buff_a_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_a_off") +
			              BuffTable.GetIntFromId (this.StageID, "buff_b_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_b_off");

			// Cumulative phase ends in order A on, A off, B on, B off; the last one equals
			// AllTime.
			ArrayList timeList = new ArrayList ();
			timeList.Add (BuffTable.GetIntFromId (this.StageID, "buff_a_on"));
			timeList.Add (BuffTable.GetIntFromId (this.StageID, "buff_a_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_a_off"));
			timeList.Add (BuffTable.GetIntFromId (this.StageID, "buff_a_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_a_off") +
			              BuffTable.GetIntFromId (this.StageID, "buff_b_on"));
			timeList.Add (BuffTable.GetIntFromId (this.StageID, "buff_a_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_a_off") +
			              BuffTable.GetIntFromId (this.StageID, "buff_b_on") +
			              BuffTable.GetIntFromId (this.StageID, "buff_b_off"));

			// An AllTime of zero throws DivideByZeroException. A current time before the start
			// gives a negative r, which falls in phase 0.
			int r = CheckTime % AllTime;

			// The first end at or above r picks the phase. Example: lengths 3600, 1800, 3600 and
			// 1800 give ends 3600, 5400, 9000 and 10800. 12000 seconds elapsed gives r 1200, phase
			// 0 (COIN); 20000 gives r 9200, phase 3, with no icon.
			for (int i = 0; i < timeList.Count; i++) {
				if (r <= (int)timeList [i]) {
					if (this.sManager.BuffIconPrefab != null) {
						// Only the two "on" phases create an icon; in the other phases BuffType
						// keeps its earlier value.
						if (i == 0 || i == 2) {
							this.BuffType = (BUFF_TYPE)i;
							this.BuffIconObject = Instantiate (this.sManager.BuffIconPrefab);
							GoeBuffIcon gc = this.BuffIconObject.GetComponent<GoeBuffIcon> ();
							// The flag is true when StageID is at or above the event start ID.
							if (this.StageID >= GoeUserStatusManager.Instance.StartEventStageID) {
								gc.SetBuffIcon (this.transform, i, true);
							} else {
								gc.SetBuffIcon (this.transform, i, false);
							}
						}
					}
					break;
				}
			}
		}
	}

	private void AllEfectErase ()
	{
		if (this.Effect [0] != null) {
			this.Effect [0].SetActive (false);
		}
		if (this.Effect [1] != null) {
			this.Effect [1].SetActive (false);
		}
        if (PlusEffect != null && PlusEffect.Length > 0) {
            for (int i = 0; i < PlusEffect.Length; i++) {
                for (int j = 0; j < PlusEffect[i].Effect.Length; j++) {
                    PlusEffect[i].Effect[j].SetActive(false);
                }
            }
        }
	}

	/// <summary>
	/// Applies to event stages only. Every effect is hidden first, then only the slot for the
	/// current aspect is shown. It is shown only when _state is true and, if an area controller is
	/// set, its DrawState is also true.
	/// </summary>
	public void UpdateEventEffect (bool _state)
	{
		if (this.StageID < GoeUserStatusManager.Instance.StartEventStageID) {
			return;
		}

		int a = 0;

		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			a = 1;
		}

		AllEfectErase ();

		if (this.Effect [a] != null) {
			
			if (this.AreaIconController != null) {
				if (this.AreaIconController.DrawState && _state) {
					
					this.Effect [a].SetActive (_state);
					
				}
			} else {
				this.Effect [a].SetActive (_state);
			}
			
		}
        if (PlusEffect != null && PlusEffect.Length > 0) {
            for (int i = 0; i < PlusEffect.Length; i++) {
                if (this.AreaIconController != null) {
                    if (this.AreaIconController.DrawState && _state) {
                        PlusEffect[i].Effect[a].SetActive(_state);
                    }
                }
                else {
                    PlusEffect[i].Effect[a].SetActive(_state);
                }
            }
        }
	}

	/// <summary>
	/// Updates the icon.
	/// </summary>
	public void UpdateIcon ()
	{
		//開放フラグの設定
		this.OpenStage = true;
		this.UpdateImageState (true);
		this.UpdateColliderState (true);

		this.CheckStageBuff ();

		// 決算ステージでの決算イベントを反映
		this.UpdateEventEffect (true);
	}

	/// <summary>
	/// Starts the open effect.
	/// </summary>
	public void StartOpenEffect ()
	{
		//エフェクト開始
		this.gameObject.SetActive (true);
		this.UpdateImageState (false);

		StartCoroutine (this.IconOpenEffect ());
		
	}

	/// <summary>
	/// Icons the open effect.
	/// </summary>
	/// <returns>The open effect.</returns>
	IEnumerator IconOpenEffect ()
	{
		// Timeline: the unlock skill plays now, the image grows from near-zero scale at 1.9 s,
		// taps and the buff icon are enabled at 2.4 s, and the controller is notified at 2.9 s.
		if (this.SkillManager != null) {
			this.SkillManager.ExecMainAssetSkill ("P_GUI_Skill:StageUnLockSkill");
		}

		//エフェクト出現待ち
		yield return new WaitForSeconds (1.9f);

		//エフェクトが終わって、イラスト開始
		this.UpdateImageState (true);
		this.ImageBaseScale.transform.localScale = new Vector3 (0.00000001f, 0.00000001f, 1.0f);
		this.ImageBaseScale.enabled = true;
        
		//エフェクト終了待ち
		yield return new WaitForSeconds (0.5f);

		//ステージタップを可能にする。
		this.OpenStage = true;
		this.UpdateColliderState (true);

		CheckStageBuff ();

		yield return new WaitForSeconds (0.5f);

		//終了報告
		this.sManager.sController.FinIconOpenEffect ();
	}

	public void StartOpenAreaEffect ()
	{
		// Stage IDs are grouped by hundreds: StageID 305 gives area 3, which is index 2 in the
		// per-area arrays of GoeStageIconBase.
		int Area = this.StageID / 100;

		this.StartCoroutine (this.StartAreaMaterialEffect (Area));
	}

	IEnumerator StartAreaMaterialEffect (int Area)
	{
		if (this.sManager.StageIconBaseScript.SkillManager [Area - 1] != null) {
			this.sManager.StageIconBaseScript.SkillManager [Area - 1].ExecMainAssetSkill ("P_GUI_Skill:AreaUnLockSkill");
		}

		// Fades the area's gray level from EraseColor to DrawColor, writing the value to every
		// renderer's material each frame, then starts the stage open effect. Reading
		// Renderer.material gives each renderer its own material instance.
		GoeAnimeFloatBase fadeAnime = new GoeAnimeLinearFloat (null, this.sManager.StageIconBaseScript.EraseColor, this.sManager.StageIconBaseScript.DrawColor, 1.0f, GoeAnimeBase.LoopMode.None);

		while (true) {
			fadeAnime.Update ();
			float val = fadeAnime.getValue ();

			AreaMaterialEntry ame = this.sManager.StageIconBaseScript.AreaMatrrial [Area - 1];

			for (int i = 0; i < ame.Matrrial.Length; ++i) {
				Material cloneMaterial = ame.Matrrial [i].material;

				cloneMaterial.color = new Color (val, val, val, 1.0f);
			}

			if (fadeAnime.isEnd ()) {
				break;
			}

			yield return new WaitForEndOfFrame ();
		}
		this.StartOpenEffect ();
	}

	public int GetStageID ()
	{
		return this.StageID;
	}

	/// <summary>
	/// Call this before GetOnTreasureShip, which casts the entry it looks up to ArrayList.
	/// </summary>
	public bool CheckOnTreasureShip (int AreaNO)
	{
		return this.sManager.TreasureShipArea.ContainsKey (AreaNO);
	}

	public ArrayList GetOnTreasureShip (int AreaNO)
	{
		return (ArrayList)this.sManager.TreasureShipArea [AreaNO];
	}

	/// <summary>
	/// Needs a pending press from PressScreen. Within JudgeTapSecond it opens the event stage and
	/// clears icon movement; otherwise TapHitArea handles it. Resetting to -1 makes one press yield
	/// at most one tap.
	/// </summary>
	public void TapEventStageButton (GameObject gameObject)
	{
		if (this.TapStartTime < 0.0f) {
			return;
		}

		if (Time.realtimeSinceStartup - this.TapStartTime <= this.JudgeTapSecond) {
			this.sManager.sBattle.TapEventStageButton (gameObject);
            this.sManager.StageIconBaseMoveManager.ClearMoveStageIcon();
		} else {
			this.sManager.StageIconBaseMoveManager.TapHitArea ();
		}

		this.TapStartTime = -1.0f;
	}

	/// <summary>
	/// Follows the same press-time rule as TapEventStageButton, for casino stages.
	/// </summary>
	public void TapCasinoStageButton (GameObject gameObject)
	{
		if (this.TapStartTime < 0.0f) {
			return;
		}

		if (Time.realtimeSinceStartup - this.TapStartTime <= this.JudgeTapSecond) {
			this.sManager.sBattle.TapCasinoStageButton (gameObject);
            this.sManager.StageIconBaseMoveManager.ClearMoveStageIcon();
		} else {
			this.sManager.StageIconBaseMoveManager.TapHitArea ();
		}
		
		this.TapStartTime = -1.0f;
	}

	public void PressScreen ()
	{
		this.TapStartTime = Time.realtimeSinceStartup;
		this.sManager.StageIconBaseMoveManager.PressScreen ();
	}

	public GoeStageSelectManager GetsManager ()
	{
		return this.sManager;
	}

	/// <summary>
	/// Reattaches the atlas and reapplies each stored name. Sprite and SpriteName are parallel
	/// arrays filled by the parameterless overload.
	/// </summary>
	public void SetUIAtlas (UIAtlas atlas)
	{
		for (int i = 0; i < this.Sprite.Length; ++i) {
			this.Sprite [i].atlas = atlas;
			this.Sprite [i].spriteName = this.SpriteName [i];
		}
	}

	/// <summary>
	/// Records every child sprite with its sprite name, plus the first sprite's atlas object name;
	/// with no child sprites, Us[0] throws.
	/// </summary>
	public void SetUIAtlas ()
	{
		UISprite[] Us = this.gameObject.GetComponentsInChildren<UISprite> ();

		if (Us != null) {
			int objNum = Us.Length;
			this.SpriteName = new string[objNum];
			Sprite = new UISprite[objNum];

			for (int i = 0; i < Us.Length; ++i) {
				this.SpriteName [i] = Us [i].spriteName;

				Sprite [i] = Us [i];
			}

			this.AtlasName = Us [0].atlas.gameObject.name;
		}
	}

	/// <summary>
	/// Detaches the atlas from every child sprite; SetUIAtlas(atlas) restores them from the stored
	/// names.
	/// </summary>
	public void ClearUIAtlas ()
	{
		UISprite[] Us = this.gameObject.GetComponentsInChildren<UISprite> ();

		if (Us != null) {
			for (int i = 0; i < Us.Length; ++i) {
				Us [i].atlas = null;
			}
		}
	}

	public void StageOpenDebugEffect ()
	{
        if (this.SkillManager != null)
        {
            this.SkillManager.ExecMainAssetSkill("P_GUI_Skill:StageUnLockSkill");
        }
	}
}
