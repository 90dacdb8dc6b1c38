/*
 * Scrolls a one-line text ticker across a clipped panel, cycling through up to three texts looked
 * up either for the current stage or for a supporter and level. StartRSS fills RSSList and shows
 * or hides the panels through UpdateRSSState. SetRSS then places the label at the right edge and
 * sizes the background. After a three-second coroutine, Update moves the label 2 units left per
 * frame until it passes MovePos, and NextRSS wraps to the following entry. A tap stops the scroll,
 * drags move the label by the touch delta, and release or cancel resumes scrolling from wherever
 * the label was left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * @class   BriterenRssGUI
 * @brief   報酬下のRSS
 */
public class BriterenRssGUI : MonoBehaviour {

	/// <summary>
	/// Loop bounds for the stage texts: NUM_MIN is 1 and NUM_MAX is 4, so StartRSS tries indices 1,
	/// 2 and 3.
	/// </summary>
	enum SkillPreviewRssNum : int {
		NUM_01 = 1,
		NUM_02,
		NUM_03,
		NUM_MAX,
		NUM_MIN = 1,
	}

	public UIPanel[] RSSPanel;		//!< RSS表示
	public BoxCollider[] RSSCollider;	//!< タッチ
	public UILabel RSSLabel;		//!< RSSのラベル
	public TweenPosition RSSTween;	//!< Tween
	/// <summary>
	/// Holds BriterenRSSClass entries; both StartRSS overloads clear it first, so a rebuild
	/// replaces the entries rather than appending to them.
	/// </summary>
	private ArrayList RSSList = new ArrayList();	//!< RSS一覧
	private int NowRssIndex;					//!< 現在のRSSの参照

	private bool enablesRSS;		//!< いま動いているか
	private bool TapRSS;			//!< いまclickされてるか
	private float TapTime;			//!< 時間
	private Vector3 TapPos;			//!< 押した場所
	/// <summary>
	/// X at which the label counts as scrolled off: the end position minus text length times label
	/// scale; Update calls NextRSS once the label reaches it.
	/// </summary>
	private Vector3 MovePos;		//!< 移動中の場所
	/// <summary>
	/// Label x while dragging, seeded from the label position on press and advanced by each touch
	/// delta.
	/// </summary>
	private float MoveOffset;		//!< オフセット計算
	public bool clipScreenSize;		//!< clipスクリーンサイズ使うか

	//初期値
	public Vector3 RSSLabelStartPosH = new Vector3(350, -73, 200);	//!< Tween初期値H
	public Vector3 RSSLabelEndPosH = new Vector3(-280, -73, 200);	//!< Tween終了値H
	public float baseWidthH = 690;									//!< 基準の大きさ
	public Vector3 RSSLabelStartPosV = new Vector3(350, -73, 200);	//!< Tween初期値V
	public Vector3 RSSLabelEndPosV = new Vector3(-280, -73, 200);	//!< Tween終了値V
	public float baseWidthV;										//!< 基準の大きさ
	public float clipDiffH = 10.0f;								//!< 誤差値を差し込む
	public float clipDiffV = 10.0f;
	public Vector3 RSSLabelScaleH = new Vector3(25, 25, 1);			//!< Labelの大きさ
	public Vector3 RSSLabelScaleV = new Vector3(28,28, 1);			//!< Labelの大きさ
	public GameObject AdBGObject;	//!< TickerBGのAd制御オブジェクト
	public Vector3 AdBGObject_PosH = new Vector3(-1.0f, 180.0f, 0.0f);	//!< Adの初期配置
	public float AdBGObject_ScaleH_Y = 50.0f;							//!< Y広げる
	public Vector3 AdBGObject_PosV = new Vector3(-1.0f, 180.0f, 0.0f);	//!< Adの初期配置
	public float AdBGObject_ScaleV_Y = 50.0f;							//!< Y広げる
	public float AbBGObjectOffsetH_X = -1.0f;							//!< スケール補正X
	public float AbBGObjectOffsetV_X = -1.0f;							//!< スケール補正X
	public int TickerSpace = 30;		//!< 画面外の空間
	public int TickerTapSize = 30;		//!< ティッカーのタップ範囲

	public UISprite TickerBG;


	private bool StartRssFlag;	//!< RSS開始了？
	/// <summary>
	/// Set when Update hides the ticker for a non-positive stage, so the hide runs only once;
	/// UpdateRSSState(true) clears it, and while set it keeps Update running even when AutoUpdate
	/// is false.
	/// </summary>
	private bool InitUpdateRSSState;	//!< 初期化Updateに入るかどうか

	private bool SupporterRSS;	//!< 起動スタート

	/// <summary>
	/// Non-zero once the supporter overload of StartRSS has run, which makes Update skip its
	/// stage-based start and hide logic.
	/// </summary>
	private int SupID;			//!< 起動時サポーターのデータ持ち回し
	private int SupLV;

	public bool AutoUpdate = true;	//!< 自動アップデート trueで使う falseはInit　or　UpdateRSSState(true)で操起動

	void OnEnable() {
		// Subscribes to the static input events here and removes them in OnDisable, so a disabled
		// ticker stops reacting to drags.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}


	void Awake()
	{
		InitUpdateRSSState = false;
		StartRssFlag = false;
	}

	// Update is called once per frame
	void Update () {
		if (AutoUpdate || InitUpdateRSSState) {

			int nowStageID = NorvaLixManager.Instance.nowStageID;
			if (SupID == 0) {
				if (nowStageID <= 0) {
					if (!InitUpdateRSSState) {
						InitUpdateRSSState = true;
						UpdateRSSState( false );
						// Clearing the flag means StartRSS runs again once a positive stage ID
						// reappears.
						StartRssFlag = false;
					}
					return;
				} else if ( !StartRssFlag ) {
					StartRssFlag = true;
					StartRSS();
				}
			}

			if(enablesRSS) {
				if(RSSLabel != null) {
					Vector3 pos = RSSLabel.transform.localPosition;
					// Example: a start x of 310 and a MovePos.x of -560 take 435 frames at 2 units
					// each.
					pos.x -= 2;
					RSSLabel.transform.localPosition = pos;
					if(RSSLabel.transform.localPosition.x <= MovePos.x) {
						NextRSS();
					}
				}else {
					enablesRSS = false;
				}
			}
		}
	}

	/**
	 *  @brief  回転（伸長）
	 */
	public void ChangeScreenRotationStretch() {
		// Rebuilds with the StartRSS overload last used, so the clip range and label positions
		// match the new orientation; SupporterRSS is set only by SetSupproterRSS and nothing in
		// this class clears it.
		if (SupporterRSS) {
			StartRSS( SupID, SupLV );
		} else {
			StartRSS();
		}
	}

	/**
	 *  @brief  回転（伸長）
	 */
	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa) {
		// Same as the parameterless overload; the aspect argument is ignored, and
		// GetClipRangeWidth reads the current aspect from GoeSceneManager.
		if (SupporterRSS) {
			StartRSS( SupID, SupLV );
		} else {
			StartRSS();
		}
	}

	/**
	* @brief 描画Enableステータス切り替え 
	* @param state trueで表示
	*/
	public void UpdateRSSState(bool _state){
		bool state = _state;
		//	説明
		//	enableをTrueにするのはAutoUpdateでの動作時に行う
		//	FalseにするのはUpdateRSSState経由、AutoUpdate以外でFalseにしてはならない
		if (state) {
			// Showing clears the hide-once flag so Update can hide again later; showing does not
			// set enablesRSS, which is left to the WaitMoveRSS coroutine.
			InitUpdateRSSState = false;
		}

		for (int i = 0; i < RSSPanel.Length; i++) {
			RSSPanel[i].enabled = state;
		}
		for (int i = 0; i < RSSCollider.Length; i++) {
			RSSCollider[i].enabled = state;
		}
		if(!state) {
			enablesRSS = state;
		}
		TickerBG.enabled = state;
	}

	/**
	 * @brief RSSのクリップ範囲を作成する
	 */
	Vector4 CreateRSSClipRange() {
		// Only z (the width) is set, so the clip region is centered on the panel origin, with x, y
		// and w left at 0.
		Vector4 array = new Vector4(0, 0, 0, 0);
		
		float RSSArea = GetClipRangeWidth(clipScreenSize);
		
		array.z = RSSArea;
		
		return array;
	}
	
	/**
	 *  @brief  TickerClip範囲を取得する
	 *  @param  bool	clip_screen_size    
	 *  @return float   指定なしで最大(背景)
	 */
	float GetClipRangeWidth(bool clip_screen_size) {
		float width = 0;
		
		// True gives the full screen width from the UIRoot manual height and the aspect ratio,
		// multiplied in landscape and divided in portrait; false gives the base width minus a
		// margin, e.g. 690 - 10 = 680 in landscape.
		if(clip_screen_size) {
			//	画面を左右いっぱいに貼る
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
				width = GoeSceneManager.Instance.uiRoot.manualHeight * GoeGenericFunction.Instance.ScreenAcpect;
			} else {
				width = GoeSceneManager.Instance.uiRoot.manualHeight / GoeGenericFunction.Instance.ScreenAcpect;
			}
		} else {
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
				width = baseWidthH - clipDiffH;
			} else {
				width = baseWidthV - clipDiffV;
			}
		}
		
		return width;
	}

	/**
	 * @brief 初期化
	 */
	public void InitRSS() {
		// Stopping by name works because SetRSS starts WaitMoveRSS by name; this resets scrolling
		// and clears the label but keeps RSSList, NowRssIndex and panel visibility.
		this.StopCoroutine("WaitMoveRSS");
		enablesRSS = false;
		RSSTween.enabled = false;
		RSSLabel.text = string.Empty;
	}

	/**
	 *  @brief  回転したぜがっ
	 */
	void ChangeRotationRSS() {
		this.StopCoroutine("WaitMoveRSS");
		enablesRSS = false;
		RSSTween.enabled = false;
		RSSLabel.text = string.Empty;

		//	フレーム後改めて
		StartCoroutine( WaitResetTicker() );
	}
	
	IEnumerator WaitResetTicker() {
		yield return new WaitForEndOfFrame();
		RSSPanel[0].clipRange = CreateRSSClipRange();
		SetRSS();
	}

	/**
	 *  @brief  RSSを起動する 通常
	 */
	public void StartRSS() {
		RSSList.Clear();
		RSSPanel[0].clipRange = CreateRSSClipRange();
		
		int nowStage = NorvaLixManager.Instance.nowStageID;
		int equipItemID = NorvaLixManager.Instance.GetpreViewEquipItemID();
		if (nowStage != 0) {
			bool found = false;
			string sst = NorvaLixManager.Instance.GetSpecialSkillType(nowStage, equipItemID);
			GoeSpecialSkillData sd = null;
			if(!string.IsNullOrEmpty(sst)) {
				sd = NorvaLixManager.Instance.GetSpecialSkillData(nowStage);
			}
			for(int i=(int)SkillPreviewRssNum.NUM_MIN; i<(int)SkillPreviewRssNum.NUM_MAX; i++) {
				int textID = 0;
				if(sd != null) {
					// Consecutive IDs from the skill data: TextIdForRSS, then +1 and +2.
					textID = sd.TextIdForRSS + (i-1);
				}
				
				// Fallback when there is no skill data or the computed ID is 0: "5", then the
				// stage and the index each padded to three digits, e.g. stage 12, index 2 gives
				// 5012002.
				if(textID == 0) {
						string str = "5" + string.Format("{0:D3}", nowStage) + string.Format("{0:D3}", i);
						textID = System.Convert.ToInt32(str);
				}
				string text = GoeDataTableManager.Instance.GetText(textID);
				
				// Empty or "-" texts are skipped, so the list holds 0 to 3 entries; if none
				// remain, the ticker is hidden and the method returns before SetRSS.
				if (!string.IsNullOrEmpty(text) && text != "-") {
					BriterenRSSClass temp = new BriterenRSSClass(text);
					RSSList.Add(temp);
					if (!found) {
						found = true;
					}
				}
			}
			
			if (found) {
				UpdateRSSState(true);
			} else {
				UpdateRSSState(false);
				return;
			}
		} else {
			UpdateRSSState(false);
			return;
		}

		NowRssIndex = 0;
		enablesRSS = false;
		SetRSS();
	}

	/**
	 *  @brief  RSSを起動する サポーター
	 */
	public void StartRSS(int supid, int lv) {
		// Captured so rotation can rebuild with the same supporter, and so Update stops doing
		// stage-based starts.
		SupID = supid;	//!< スタート時をキャプチャ
		SupLV = lv;

		RSSList.Clear();
		RSSPanel[0].clipRange = CreateRSSClipRange();
		
		int nowSupid = supid;
		if (nowSupid != 0) {
			bool found = false;
			GoeTableData sdt = GoeDataTableManager.Instance.GetTableData("supporter_data");
			for(int i=1; i<4; i++) {
				// The ID is the same on every iteration, so a missing row hides the ticker on the
				// first pass.
				int sldID = GoeDataTableManager.Instance.GetSupporterDataID(nowSupid, lv);
				if (sdt.ContainsId(sldID) == false)
				{
					UpdateRSSState( false );
					return;
				}
				// Text IDs are skill_text_id + 1, +2 and +3, whereas the stage path starts at its
				// base ID.
				int textID = sdt.GetIntFromId(sldID, "skill_text_id") + i;
				string text = GoeDataTableManager.Instance.GetText(textID);
				if(!string.IsNullOrEmpty(text) && text != "-") {
					BriterenRSSClass temp = new BriterenRSSClass(text);
					RSSList.Add(temp);
					if (!found) {
						found = true;
					}
				}
			}
			
			if (found) {
				UpdateRSSState(true);
			} else {
				UpdateRSSState(false);
				return;
			}
		} else {
			UpdateRSSState(false);
			return;
		}
		
		NowRssIndex = 0;
		enablesRSS = false;
		// Set after UpdateRSSState(true) has cleared it, so Update keeps scrolling this ticker
		// even when AutoUpdate is false.
		InitUpdateRSSState = true;
		SetSupproterRSS();
		SetRSS();
	}


	/**
	 *  @brief  RSSをセットアップする
	 */
	void SetRSS() {
		if (RSSList == null || RSSList.Count <= 0) {
			return;
		}
		
		// Clamps an out-of-range index to the last entry, e.g. after a rebuild produced a shorter
		// list.
		if (RSSList.Count <= NowRssIndex) {
			NowRssIndex = RSSList.Count - 1;
		}
		
		BriterenRSSClass rssClass = (BriterenRSSClass)RSSList[NowRssIndex];
		RSSLabel.text = rssClass.text;
		
		float RSSArea = GetClipRangeWidth( clipScreenSize );

		//  RssLabelをセットする
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
			//  横向き稼働
			{
				// Start and end sit TickerSpace inside the clip edges: a width of 680 and a space
				// of 30 give 310 and -310.
				RSSLabelStartPosH.x = RSSArea/2 - TickerSpace;
				RSSLabel.transform.localPosition = RSSLabelStartPosH;
				RSSTween.from = RSSLabelStartPosH;
			}
			
			{
				RSSLabelEndPosH.x = RSSArea/2 * -1 + TickerSpace;
				RSSTween.to = RSSLabelEndPosH;
				RSSTween.Reset();
				RSSTween.Play(true);
			}
			
			int nameCount = rssClass.text.Length;
			// Text length times the label scale stands for the label's width, so a 10-character
			// text at scale 25 leaves at -310 - 250 = -560; y and z repeat the default label
			// position.
			MovePos = new Vector3 (RSSLabelEndPosH.x - nameCount * RSSLabelScaleH.x, -73, 200);
			RSSLabel.transform.localScale = RSSLabelScaleH;
			//  ここまで
			
			//  Label
			AdBGObject.transform.localPosition = AdBGObject_PosH;
			// The Y scale is written first and then read back, so the following width write keeps
			// it; the width matches the clip area plus an offset.
			Vector3 scale = AdBGObject.transform.localScale;
			AdBGObject.transform.localScale = new Vector3( scale.x, AdBGObject_ScaleH_Y, scale.z );
			scale = AdBGObject.transform.localScale;
			AdBGObject.transform.localScale = new Vector3( RSSArea + AbBGObjectOffsetH_X, scale.y , scale.z );
		}else {
			//  縦
			{
				RSSLabelStartPosV.x = RSSArea/2 - TickerSpace;
				RSSLabel.transform.localPosition = RSSLabelStartPosV;
				RSSTween.from = RSSLabelStartPosV;
			}
			
			{
				RSSLabelEndPosV.x = RSSArea/2 * -1 + TickerSpace;
				RSSTween.to = RSSLabelEndPosV;
				RSSTween.Reset();
				RSSTween.Play(true);
			}
			
			int nameCount = rssClass.text.Length;
			MovePos = new Vector3 (RSSLabelEndPosV.x - nameCount * RSSLabelScaleV.x, -73, 200);
			RSSLabel.transform.localScale = RSSLabelScaleV;
			//  ここまで
			
			//  Label
			AdBGObject.transform.localPosition = AdBGObject_PosV;
			Vector3 scale = AdBGObject.transform.localScale;
			AdBGObject.transform.localScale = new Vector3( scale.x, AdBGObject_ScaleV_Y, scale.z );
			scale = AdBGObject.transform.localScale;
			AdBGObject.transform.localScale = new Vector3( RSSArea + AbBGObjectOffsetV_X, scale.y , scale.z );
		}

		// Started by name so InitRSS, ChangeRotationRSS and PressRSSBG can stop it with
		// StopCoroutine(string).
		StartCoroutine("WaitMoveRSS");
	}
	
	/**
	 *  @brief  Coroutine
	 */
	IEnumerator WaitMoveRSS() {
		// Each text rests at its start position for three seconds before Update scrolls it.
		yield return new WaitForSeconds(3.0f);
		enablesRSS = true;
	}
	
	/**
	 *  @brief  次のRSSをセット
	 */
	void NextRSS() {
		enablesRSS = false;
		NowRssIndex++;
		// Wraps to the first entry after the last, so the texts cycle indefinitely.
		if(NowRssIndex >= RSSList.Count) {
			NowRssIndex = 0;
		}
		SetRSS();
	}
	
	/**
	 *  @brief  RSSが押されたぜっ
	 */
	public void PressRSSBG() {
		// Halts the tween, the pending start and the scroll so that only the drag moves the label;
		// MoveOffset starts at the current x so deltas accumulate from there.
		TapRSS = true;
		enablesRSS = false;
		TapTime = Time.time;
		TapPos = RSSLabel.transform.localPosition;
		MoveOffset = RSSLabel.transform.localPosition.x;
		RSSTween.enabled = false;
		this.StopCoroutine("WaitMoveRSS");
	}


	/**
	 *  @brief  RSSのSup起動標識
	 */
	public void SetSupproterRSS() {
		SupporterRSS = true;
	}

	/**
	 *  @brief  タッチ事前移動
	 */
	void inputTouchMoveDeltaEvent(Vector2 pos) {
		// Only the horizontal delta is applied; y stays fixed.
		if(TapRSS) {
			MoveOffset += pos.x;
			Vector3 posRSS = RSSLabel.transform.localPosition;
			posRSS.x = MoveOffset;
			RSSLabel.transform.localPosition = posRSS;
		}
	}
	
	/**
	 *  @brief  タッチ事後移動
	 */
	void inputTouchUpEvent(Vector2 pos) {
		if(TapRSS) {
			TapRSS = false;
			// Scrolling resumes at once from the dragged position without the three-second wait; a
			// label dragged past MovePos advances to the next text on the following frame.
			enablesRSS = true;
		}
	}
	
	/**
	 *  @brief  タッチ中断
	 */
	void inputTouchCancelEvent(Vector2 pos) {
		if(TapRSS) {
			TapRSS = false;
			enablesRSS = true;
		}
	}
}
