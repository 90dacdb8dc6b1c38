/*
 * Runs one item's row on the quest result screen. Result icons are stacked and let go one at a
 * time while the button is held, all at once for get-all, or instantly on skip. Each release goes
 * to the item's experience gauge, to the bank pool, or to coins, depending on whether the gauge or
 * the bank is full. Start seeds the gauge, pool and icon queue from NorvaLixResultManager, and
 * pressAction, releaseAction and getAllAction set the flags that Update polls to call getIcon or
 * getIconFromBank on a timer. Each release spawns a flying effect whose callback, named by string,
 * updates the numbers and decrements kisekiAnimeCount. GoeResultPlayerExpController receives every
 * experience gain in parallel and gates emission through CheckNextExp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// GoeResultIcon クラス: TOWN21-TOWN83 08001 【ロトルプロジェクト】希石クエスト実行結果 経験値増加演出を実装
/// </summary>	
public class GoeResultIconController : GoeResultController
{
	//================================================================================
	// 外部参照
	//================================================================================
	public NorvaLixResultController resultController;
	public NorvaLixResultCutInController cutInController;								// カットインコントローラー	
	public QuataTec.ResultType type;
	public Vector3 effectEndPos;
	public Transform effectEndPosTarget;												// 演出終了時座標（キャラアイコン）
	public Transform effectEndPosCoin;													// 演出終了時座標（所持金アイコン）
	public Transform effectEndPosBank;
	/// <summary>
	/// Experience already committed to the item's gauge; setExp and setExpNonSubParam raise it and
	/// clamp it to expMax, while the on-screen number is driven separately through dispCount.
	/// </summary>
	private int expCount;
	/// <summary>
	/// Gauge capacity; the 100 is replaced in Start by the manager's value before any use.
	/// </summary>
	private int expMax = 100;
	private int bankCount;
	/// <summary>
	/// Cap for bankCount, enforced in effectHitBank and in setShowExp's overflow transfer; isBankOK
	/// reports false once it is reached.
	/// </summary>
	private int bankMax = 9999;
	public GoeItemIconGUI itemIcon;
	public UILabel expLabel;															// 経験値表示ラベル
	public UILabel expMaxLabel;															// 経験値最大値ラベル
	public UISlider expSlider;															// 経験値プログレスバー
	public UISprite SubParam;
	public UILabel btnLabel;
	public UITweener btnTweener;

	//アニメーション用
	public float expAnimationTime = 1f;
	private float nowDispPercent = 0;
	/// <summary>
	/// Target the gauge label is animating toward, clamped to expMax by setShowExp; nowDispCount is
	/// the value currently drawn.
	/// </summary>
	private int dispCount = 0;
	private int nowDispCount = 0;
	private bool isExpAnimation = false;

	//================================================================================
	// インターフェース
	//================================================================================
	public GameObject panelObject;														// 表示アイコンをコントローラするパネルオブジェクト
	private UIPanel panel;																// 表示アイコンをコントローラするパネル
	public float base_point_x;															// 表示ベース座標X
	public float base_point_y = -122;													// 表示ベース座標Y
	public float base_point_z = 8;														// 表示ベース座標Z
	public float between_length = 60;													// 座標間の距離
	/// <summary>
	/// Only this many icons exist as GameObjects in iconQueue; setIcon keeps the rest as plain data
	/// in iconStack, and getIcon instantiates one from it each time an icon leaves.
	/// </summary>
	public int iconStackNum = 6;														// 状態管理キューではなく、 実体化するオブジェクトの数
	public GameObject iconPrefab;														// 生成するオブジェクト
	public GameObject remainCountObject;												// 残り件数表示用オブジェクト
	private UILabel remainCountLabel;													// 残り件数表示ラベル
	public string remainCountTextExp = string.Empty;									// 残り件数内部テキスト
	public Vector3 ramainCountLabelScaleDefault = new Vector3(24f, 24f, 1f);
	public Vector3 ramainCountLabelScale999Over = new Vector3(18f, 18f, 1f);
	public GoeResultPlayerExpController playerExpController;							// プレイヤーコントローラ

	//================================================================================
	// 内部参照
	//================================================================================
	private Queue iconStack = new Queue();												// 現在表示している数
	/// <summary>
	/// Instantiated icons in display order; the head is the next one getIcon releases.
	/// </summary>
	protected Queue iconQueue = new Queue();											// 今後に表示していく数
	private bool isPressed;																// ボタン押下
	public float getDelayTime = 0.3f;													// アイコン吐き出し間隔
	public float startChainTime = 1f;													// キープ押下後、 あるタイミングから吐き出しがチェーンモードに入る時間
	public float nextDelayTime = 0.1f;													// チェーンモード遷移後、 アイコン吐き出し間隔
	private bool isStartChain;															// チェーン状態に入っているかどうか
	private float getTimer;																// 吐き出し時計
	/// <summary>
	/// Set when the icons are gone but the gauge can still be filled from bankCount; Update then
	/// routes presses to getIconFromBank instead of getIcon.
	/// </summary>
	private bool isItemsFromBank;														// アイテム交換なしデータが残っているかどうか
	private bool isAll;																	// 「まとめて取る」状態かどうか
	private bool isEnablePressBtn = true;												// ボタン押下可能状態	
	/// <summary>
	/// Time.time before which presses are refused and timed emission waits; getIcon pushes it two
	/// seconds ahead when the gauge lands exactly on expMax.
	/// </summary>
	private float invalidProcessTime;													// 動作不能時間（アニメーションに割り当てているため、 不正な動作を防ぐ）
	/// <summary>
	/// Incremented per release in getIcon and getIconFromBank and decremented by each effectHit
	/// callback, so a positive value means a flying effect has not landed yet.
	/// </summary>
	private int kisekiAnimeCount;														// 軌跡演出実行数（演出数０にて次の演出に移る）
	private float kisekiEndtime;														// 軌跡演出時間（アイテム交換なしなどの、 演出しないときの動作停止時間担保）
	//deletage
	private GetAllMessage getAllMessage;												// メッセージデリゲート（Manager-Resultから移行）

	public NorvaLixResultController ResultController;
	//アニメーション用
	private float aniStartTime;
	private float aniEndTime;
	private int aniStartCount;
	private int aniTargetCount;
	private Color maxColor = new Color(240 / 255f, 95 / 255f, 5 / 255f);

	/// <summary>
	/// True while the gauge is full and the row waits; Update then skips emission unless the button
	/// is held or skip is active.
	/// </summary>
	public bool isExpMaxWait { get; set; }
	private bool isBtnPressing { get; set; }

	// [今回対応] 「60FPSに制限する」設定が有効か.
	private bool isSysytem60FPS;

	public NorvaLixResultTweenController MasterResultTweenController = null;

	// 経験値移動軌跡
	[SerializeField]
	private GoeResultExpRoute myRoute;

	private bool isExpMax;
	//================================================================================
	// process
	//================================================================================

	void Awake()
	{
		// [今回対応] 「60FPSに制限する」設定が有効か.
		isSysytem60FPS = GoeOptionSettings.Instance.GetOptionFrameRate( false );
	}

	// Use this for initialization
	void Start()
	{
		NorvaLixResultManager ResultInstance = NorvaLixResultManager.Instance;

		// アイテム設定
		setIcon( ResultInstance.getResultArray( type ) );
		itemIcon.iconId = ResultInstance.getItemId( type );
		itemIcon.dispLevel = ResultInstance.getLevel( type );
		itemIcon.changeComit( false );

		GoeGenericFunction.Instance.UpdateDressSubParamIcon( itemIcon.iconId, SubParam, 1.333f ); 		
		
		
		// 経験値プールに残っている経験値
		expCount = ResultInstance.getExp( type );
		// ゲージMAX値
		expMax = ResultInstance.getMaxExp( type );
		expMaxLabel.text = expMax.ToString();
		// Pushes the starting experience into the display without animation, so dispCount and
		// nowDispCount begin at expCount, clamped to expMax.
		setShowExp( expCount, false );

		// 希石経験値表示
		bankCount = ResultInstance.getBankCount( type );
		
		// [今回対応] アイテム入手しない場合はFPS依存しない値.
		if( this.isSysytem60FPS )
		{
			// FPSに依存しないように変更しました.
			AddMaxPoolNum = Mathf.Max( (int)(bankCount * 0.005f), 5);
		}
		else
		{
			// 1%増やす(以前の値).
			AddMaxPoolNum = Mathf.Max( (int)(bankCount * 0.01f), 10);
		}		
		
		// AddMaxPoolNum, set just above, is the chunk size for each bank withdrawal: for bankCount
		// 3000 it is 15 with the 60 FPS limit and 30 without; for 400 it falls to the floors, 5
		// and 10. The pool label is then drawn without animation.
		setPoolEXPCountFirst();

		// フラグクリア
		isExpMaxWait = isBtnPressing = false;

		// Items the manager reports as inactive hide their icon entirely; otherwise a gauge
		// already at max shows MAX and the max colour from the start.
		if( !ResultInstance.isActiveItemId( itemIcon.iconId ) )
		{
			isExpMaxWait = false;
			itemIcon.HideAll();
		}
		else if( expCount >= expMax )
		{
			// 最大値に達していたら、 押下しても反応無しにしておく（背景を押下させるため）
			isExpMaxWait = true;

			itemIcon.ShowMAX();
			setNumberLabelColor( this.maxColor );
		}

		// Runs once per instance, and IsEmpty returns false until it has. The bank route starts
		// active only if there are no result icons, the gauge has room and the bank is not empty.
		if( !EndInitCheck )
		{
			EndInitCheck = true;

			ArrayList resultIconArray = ResultInstance.getResultArray( type );
			isItemsFromBank = ( ( isGetOK() && bankCount > 0 && resultIconArray.Count < 1 ) ? true : false );
		}
	}

	// Update is called once per frame
	void Update()
	{
		// While the bank tutorial popup is up nothing advances, including the gauge animation;
		// FinSaveUserTutorial clears the flag.
		if( resultController.GetDrawBankTutorial() ){
			return;
		}

		// スキップ状態であります
		bool isSkip = resultController.CheckSkip();

		// 固定演出の更新処理
		if( isExpAnimation ) UpdateExpAnimation();

		//------ 処理を行っていない状態なら帰る ------
		// level up演出
		if( ( isExpMaxWait && !isBtnPressing ) && !isSkip )
		{
			// While parked at max, get-all ends once no cut-in is playing and the invalid period
			// has passed.
			if( !IsCutInAnimation() ) isAll = false;
			return;
		}

		//------ ここから下、 サブパラメータ演出中のみ呼び出される状態 ------
		// 通常マスター獲得処理
		if( isPressed && !isItemsFromBank )
		{
			// 演出中かつ、 スキップ状態ではない状態なら帰る
			if( cutInController.IsAnimation() && !isSkip ) return;

			// サブパラメータによる上昇経験値は、 
			// 反映した値を返さないと、 正確なゲージの値を
			// 反映させるまで時間が掛ってしまう為、 
			// この処理をしておく。 （累積で考えておく）
			if(playerExpController.CheckNextExp())
			{
				// Skip releases one icon every frame. Otherwise getTimer accumulates and an icon
				// leaves each time it exceeds nextDelayTime. The first such release also sets
				// isStartChain, which shortens how long the remaining icons take to slide in
				// getIcon.
				if(Time.time > invalidProcessTime || isSkip)
				{
					if(isSkip){
						getIcon();
					}
					else{
						getTimer += Time.deltaTime;
						if(isStartChain)
						{
							if(getTimer > nextDelayTime)
							{
								getTimer = 0;
								getIcon();
							}
						}
						else
						{
							if(getTimer > nextDelayTime)
							{
								getTimer = 0;
								isStartChain = true;
								getIcon();
							}
						}
					}
				}
			}
		}

		// マスター非獲得、 希石獲得処理
		if( isPressed && isItemsFromBank )
		{
			// 演出中かつ、 スキップ状態ではない状態なら帰る
			if( cutInController.IsAnimation() && !isSkip ) return;

			// サブパラメータによる上昇経験値は、 
			// 反映した値を返さないと、 正確なゲージの値を
			// 反映させるまで時間が掛ってしまう為、 
			// この処理をしておく。 （累積で考えておく）
			if(playerExpController.CheckNextExp())
			{
				// Same timing as the icon route, but each tick withdraws one chunk from the bank
				// through getIconFromBank.
				if(Time.time > invalidProcessTime || isSkip)
				{
					if(isSkip){
						getIconFromBank();
					}
					else{
						getTimer += Time.deltaTime;
						if(isStartChain)
						{
							if(getTimer > nextDelayTime)
							{
								getTimer = 0;
								getIconFromBank();
							}
						}
						else
						{
							if(getTimer > nextDelayTime)
							{
								getTimer = 0;
								isStartChain = true;
								getIconFromBank();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Results the icon count set.
	/// </summary>
	public void setIcon( ArrayList num )
	{
		// Example with iconStackNum 6 and 10 results: indices 0 to 5 become GameObjects in
		// iconQueue, 6 to 9 are stored as data in iconStack, and the remaining count shows 10.
		for( int i=0; i<num.Count; i++ ) {
			if( i < iconStackNum ) {
				iconQueue.Enqueue( createIcon( (int)num[i] ) );
			}
			else {
				iconStack.Enqueue( new ST_ICON_DATA( (int)num[i] ) );
			}
		}

		setRemainCount();
	}

	/// <summary>
	/// Create the icon.
	/// </summary>
	private GameObject createIcon( int num )
	{
		GameObject newObject = Instantiate( iconPrefab );
		GoeResultIcon iconScript = newObject.GetComponent<GoeResultIcon>();
		iconScript.initialize( num );

		// アイコン状態はここから
		Transform trans = newObject.transform;
		Vector3 localScale = trans.localScale;
		trans.parent = base.gameObject.transform;
		// Slot position comes from the queue length before this icon is enqueued. With the
		// defaults y is -122 + 30 + 60 * n, so the first icon sits at -92 and the second at -32.
		// Local scale is saved before reparenting and restored after.
		trans.localPosition = new Vector3( base_point_x, base_point_y+between_length*0.5f+between_length*(iconQueue.Count),base_point_z );
		trans.localScale = localScale;

		// The panel is looked up once and shared by all icons for draw ordering.
		if( panel == null ) {
			// 並び順設定
			panel = panelObject.GetComponent<UIPanel>();
		}
		iconScript.setWidget( panel );

		return newObject;
	}

	private void CloseTutorial() {
		// Saves tutorial progress over the network; FinSaveUserTutorial runs with the result code.
		CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack( FinSaveUserTutorial );
		GalreBexVariable.Instance.SaveUserTutorial (callback);		
	}

	private void FinSaveUserTutorial( GalreBex.ErrorCode eCode ) {
		// Only a success code clears the tutorial flag; other codes leave it set, so Update keeps
		// returning early.
		if (eCode == GalreBex.ErrorCode.s_OK) {
			// 希石タップ可能状態に戻す
			resultController.SetDrawBankTutorial(false);
		}
	}

	/// <summary>
	/// Gets the icon.[Each IconController]
	/// </summary>
	private bool getIcon()
	{
		try {			
			// With the queue empty, get-all ends, and the bank route is switched on if the gauge
			// has room and bankCount is positive. The finally block still fires any pending
			// getAllMessage.
			if( iconQueue.Count < 1 ) {
				isAll = false;
				isItemsFromBank = ( isGetOK() && bankCount > 0 ) ? true : false;
				return false;
			}
					
			// スキップ状態であるか取得しておく
			bool isSkip = resultController.CheckSkip();
					
			// 経験値対象かどうかのチェック（ゲージ満タンでも希石対象）
			bool isGetOK_EXP = true;
			bool isGetOK_BANK = true;

			// Experience goes to the gauge while it has room, otherwise to the bank while it is
			// below bankMax, otherwise to coins.
			if( !isGetOK() ) {
				isGetOK_EXP = false;
			}
			if( !isBankOK() ) {
				isGetOK_BANK = false;
			}
			
			//////////////////////////////
			if( isGetOK_EXP )
			{
				// サブパラメータによる上昇経験値は、 
				// 反映した値を返さないと、 正確なゲージの値を
				// 反映させるまで時間が掛ってしまう為、 
				// この処理をしておく。 （累積で考えておく）
				playerExpController.AddVirtualExp();
			}
			//////////////////////////////
			
			// 次のオブジェクトがあったなら補填しておく
			if( iconStack.Count > 0 ) {
				// Refills before dequeuing, so the new icon is placed at the current tail index
				// and iconQueue stays at iconStackNum while stored data remains.
				ST_ICON_DATA data = (ST_ICON_DATA)iconStack.Dequeue();
				iconQueue.Enqueue( createIcon( data.num ) );
			}

			// キューいっぱいの中から、 一番古いのを返してあげる
			GameObject resultObject = iconQueue.Dequeue() as GameObject;
			GoeResultIcon iconScript = resultObject.GetComponent<GoeResultIcon>();
			
			// 掛けられる値に限りを設ける（経験値100％以上増加なし）
			if( isGetOK_EXP )
			{
				int pos = iconScript.Num;
				// setExp may shrink pos to what still fits. Example: expCount 90, expMax 100, Num
				// 4, subParamRate 3 gives pos 10, expCount 100 and NormalNumTooMuch 2. When the
				// gauge lands exactly on expMax, the icon's number is replaced and input is
				// blocked for two seconds.
				if( !setExp( ref pos ) ) {
					isAll = false;
					return false;
				}
				if( expCount == expMax ) {
					isExpMaxWait = true;
					iconScript.SetNum( pos );
					
					// 延長秒数
					invalidProcessTime = Time.time + 2f;
				}
			}
			
			NorvaLixResultManager instance = NorvaLixResultManager.Instance;
 			instance.haveResult( type );

			///////////////////////////////////////////////
			if(isGetOK_EXP)
			{
				// スキップ状態の場合は、 演出を飛ばしちゃう
				if(isSkip)
				{
					// スキップ状態は、 直で突っ込んじゃわないで、 
					// 所定の高さに行かせてから、
					// Exp播出して上げると、 レベルアップ演出出たとき、
					// ちょっと面白くできるしね
					if(iconScript.transform.position.y >= 1f){
						// On skip, an icon already at world y of at least 1 applies its value at
						// once; lower icons still fly to the target and call effectHitExp by name.
						effectHitExp( iconScript.Num );
					}else{
						iconScript.getAction2( effectEndPosTarget, gameObject, "effectHitExp", 0 );
					}
				}
				else
				{
					iconScript.getAction2( effectEndPosTarget, gameObject, "effectHitExp", 0 );
				}
			}
			else if(isGetOK_BANK)
			{
				// On the first bank deposit after the main tutorial, if the pool tutorial has not
				// been seen, bank taps are frozen and a help popup is shown. Closing it saves
				// progress through CloseTutorial.
				if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 && GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.EXPPool ) == 0 ) {
					// 希石タップ不可状態に入る
					resultController.SetDrawBankTutorial( true );
					// ローカル処理
					GoeUserStatusManager.Instance.SetTutorialsList( 22 );
					CallBack.TutorialCallBack closeTutorial = new CallBack.TutorialCallBack( CloseTutorial );
					GoePopUpManager.Instance.DrawHelp(1022, closeTutorial);
				}
				
				// 希石取得
				// 所定の高さに行かせてから、
				// Exp播出して上げると、 レベルアップ演出出たとき、
				// ちょっと面白くできるしね
				if( isSkip && iconScript.transform.position.y >= 1f )
				{
					effectHitBank( iconScript.Num );
				}
				else
				{
					// For the bank, the flying object is this controller's own movePrefab launched
					// from the icon's position with effect type 1, carrying Num to effectHitBank.
					getAction2(effectEndPosBank, gameObject, "effectHitBank", 1, iconScript.Num, iconScript.transform);
				}
			}
			else
			{
				// スキップ状態
				if( isSkip ){
					
					// 所定の高さに行かせてから、
					// Exp播出して上げると、 レベルアップ演出出たとき、
					// ちょっと面白くできるしね
					if(iconScript.transform.position.y >= 1f){
						effectHitCoin( iconScript.Num );
					}else{
						iconScript.getAction2( effectEndPosCoin, gameObject, "effectHitCoin", 0 );
					}
				}
				else{
					iconScript.getAction2( effectEndPosCoin, gameObject, "effectHitCoin", 0 );
				}
			}
			///////////////////////////////////////////////
			
			// 終了時は、 破壊を任せるけどね
			Destroy( iconScript.gameObject );
			
			// 経験値
			if(isGetOK_EXP)
			{
				// 経験値移動軌跡アニメーション実行
				// 移動中じゃない場合は、 移動するまで待つ
				myRoute.Enable( 0.5f );
			}
			
			// 軌跡演出を行った数をカウント
			kisekiAnimeCount++;
			// 演出終了時間を決定（軌跡演出）
			kisekiEndtime = Time.time + 2f;
			
			// getActionで、 子要素の動きをdequeue
			if( !isSkip ) {
				// Slides the remaining icons down one slot each, starting at the bottom slot
				// base_point_y + between_length / 2. Each move takes half of getDelayTime in chain
				// mode or half of startChainTime otherwise; on skip the icons are left in place.
				Vector3 pos = new Vector3( base_point_x, base_point_y+between_length*0.5f, base_point_z );
				IEnumerator _itr = iconQueue.GetEnumerator();
				while( _itr.MoveNext() ) {
					resultObject = _itr.Current as GameObject;
					iconScript = resultObject.GetComponent<GoeResultIcon>();
					float time = ( isStartChain ? getDelayTime : startChainTime ) * 0.5f;
					iconScript.startMove( pos, time );
					pos.y += between_length;
				}
			}
			
			// Refreshes the remaining count and animates the pool label.
			setRemainCount(); 
			setPoolEXPCount(); 
		} finally {
			// コールバック呼び出し
			if( getAllMessage != null ) {
				getAllMessage();
				getAllMessage = null;
			}
		}

		// コントローラ内部でアニメーション停止を呼び出すため、 ここでの返却は無し
		return true;
	}

	// BankからIson返却なしの処理	
	private void getIconFromBank()
	{
		try {
			// Bankから取る物が無い場合
			if( ( bankCount < 1 ) || !isGetOK() ) {
				isAll = false;
				isItemsFromBank = false;
				return;
			}
			
			// スキップ状態であるか取得しておく
			bool isSkip = resultController.CheckSkip();
			
			//////////////////////////////
			// サブパラメータによる上昇経験値は、 
			// 反映した値を返さないと、 正確なゲージの値を
			// 反映させるまで時間が掛ってしまう為、 
			// この処理をしておく。 （累積で考えておく）
			playerExpController.AddVirtualExp();
			//////////////////////////////

			if( expCount == expMax ) {
				isExpMaxWait = true;
				
				// 延長秒数
				invalidProcessTime = Time.time + 2f;
			}

			// Overwritten by setExpNonSubParam with the actual chunk.
			int num = 1;

			// 掛けられる値に限りを設ける（経験値100％以上増加なし）
			if( !setExpNonSubParam( ref num ) ) {
				isAll = false;
				isItemsFromBank = false;
				return;
			}
			
			///////////////////////////////////////////////
			if( isSkip ) {
				// スキップ状態の場合は、 演出を飛ばしちゃう	
				DecBankCount( num );
				// Both paths debit the bank and advance the item gauge right away in DecBankCount.
				// Only the player's share waits for effectHitItemFromBank, called directly on skip
				// or by name from the flying object otherwise.
				effectHitItemFromBank( num );
			}
			else {				
				DecBankCount( num );
				// Flies from the bank icon to the character icon with effect type 2, carrying num.
				getAction2( effectEndPosTarget, gameObject, "effectHitItemFromBank", 2, num, effectEndPosBank );
			}
			///////////////////////////////////////////////		
			
			myRoute.Enable( 0.5f );
			kisekiAnimeCount++;
			kisekiEndtime = Time.time + 2f;
	
			setPoolEXPCount();
		} finally {
			// コールバック呼び出し
			if( getAllMessage != null ) {
				getAllMessage();
				getAllMessage = null;
			}

		}
	}


	//リザルトアイコンをButtomから引っ張ってくる
	public void getAction2( Transform target, GameObject notifyObject, string notifyFunction, int effectType, int num, Transform Start)
	{
		// The parameter named Start is a Transform, unrelated to the Start method. The spawn point
		// is its position moved 2 units toward negative z, at unit scale.
		Vector3 position = Start.transform.position + new Vector3 (0, 0, -2);
		
		GameObject newObject = Instantiate(movePrefab, position, Quaternion.identity) as GameObject;
		Transform transform = newObject.transform;
		transform.localScale = Vector3.one;

		BriterenHomingSkill effect = newObject.GetComponent<BriterenHomingSkill>();
		effect.SetNotifyFunction(notifyObject, notifyFunction, num);
		effect.GoMove(target, effectType);
	}


	public GameObject movePrefab;

	/// <summary>
	/// Sets the remain count.
	/// </summary>
	private void setRemainCount()
	{
		if(remainCountLabel == null) {
			remainCountLabel = remainCountObject.GetComponent<UILabel>();
		}

		// Counts both live icons and stored data. With remainCountTextExp set, the text is prefix
		// + count + "[-]", the NGUI tag that ends a colour section; counts above 999 switch to the
		// smaller scale.
		int maxStack = iconQueue.Count + iconStack.Count;

		if(remainCountTextExp.Length > 0) {
			remainCountLabel.text = remainCountTextExp + maxStack.ToString() + "[-]";
		}
		else {
			remainCountLabel.text = maxStack.ToString();
		}

		if( maxStack <= 999 ) {
			remainCountLabel.transform.localScale = ramainCountLabelScaleDefault;
		}
		else {
			remainCountLabel.transform.localScale = ramainCountLabelScale999Over;
		}
	}

	public GoeNumberAnimationGUI poolEXPGUI;
	/// <summary>
	/// Sets the pool EXP count.
	/// </summary>
	private void setPoolEXPCount()
	{
		// Animated pool update used after each change; setPoolEXPCountFirst sets the number
		// without animation for Start.
		poolEXPGUI.SetNumberAnime1( bankCount, true );
	}

	private void setPoolEXPCountFirst()
	{
		poolEXPGUI.SetNumber( bankCount, true );		
	}
	
	/// <summary>
	/// Presses the action.
	/// </summary>
	public void pressAction()
	{
		// 再度ボタンを押下して、 アイコン吐き出しの止終りを判定する処理
		if( iconQueue.Count < 1 ) return;

		// 高速に対応する為に、 ボタンのコールバック間隔に制限をかけておく
		// 限制がかかっている間、 ボタン押下キャンセル
		if(!isEnablePressBtn) return;

		// 上位で処理中ならキャンセル
		if( getAllMessage != null ) return;
		
		// カットイン演出を行っているならキャンセル
		if( cutInController.IsAnimation() ) return;

		// サブパラメータによる上昇経験値は、 
		// 反映した値を返さないと、 正確なゲージの値を
		// 反映させるまで時間が掛ってしまう為、 
		// この処理をしておく。 （累積で考えておく）
		if(!playerExpController.CheckNextExp()) return;

		// 上記のアニメーション(演出)が出て来た場合、
		// 押下してしまえば、 遅れても吐き出し処理が実行されるようになってしまう。
		//（特にレベルアップ演出）
		if( Time.time < invalidProcessTime ) return;
		
		//スキップ状態であるなら、 返却しない
		if( resultController.CheckSkip() ) return;
		
		// ボタン押下時の処理を行える状態
		isPressed = true;

		//フラグ初期化
		isStartChain = false;
		
		// ボタン処理を行える状態に切り替え
		isEnablePressBtn = false;
		
		// 押下状態にする
		isBtnPressing = true;

		// One icon leaves immediately on press, and Update emits the rest on its timer while
		// isPressed stays true. Further presses are refused until onEnabePress runs startChainTime
		// seconds later.
		getTimer = 0;

		getIcon();
		
		// 一定時間で処理を行える状態に戻すようにしておく
		Invoke("onEnabePress", startChainTime);
	}

	/// <summary>
	/// Coules the enabe press.
	/// </summary>
	private void onEnabePress()
	{
		// ボタン処理を行える状態に切り替え
		isEnablePressBtn = true;
	}

	/// <summary>
	/// Releases the action.
	/// </summary>
	public void releaseAction()
	{
		// 上位で処理中ならキャンセル
		if( getAllMessage != null ) return;

		// AllMaster獲得状態であるなら、 リターン
		// マスター獲得専用クエストの時は、 別の方法(各状態のenumを
		// チェックすることによって再度ボタンタップで、
		// 終了させるようにしているため)
		if( isAll ) return;
		
		// スキップ状態であるなら、 返却しない
		if( resultController.CheckSkip() ) return;
		
		// ボタンが押下中であるかどうかのフラグ
		// カンストしている時は、 MAX押下ルート
		isPressed = false;
		// Stops timed emission; during get-all or skip the release is ignored, so emission
		// continues.
		isBtnPressing = false;
	}
	
	/// <summary>
	/// Effectsthe hit exp.
	/// </summary>
	public void effectHitExp( int numData )
	{
		// Applies the multiplier to both the item gauge and the player's queue; for example, Num 5
		// with subParamRate 2 adds 10 to each.
		int num = numData * subParamRate;
		setShowExp( num, true );		
		playerExpController.UpdateShowExp( num );
		
		kisekiAnimeCount--;
	}
	
	/// <summary>
	/// Effectsthe hit coin.
	/// </summary>
	public void effectHitCoin( int numData )
	{
		int rateNum = numData * subParamRate;
		int coin = NorvaLixResultManager.Instance.getExpCoinValue();
		// Coins are icon value × multiplier × the per-experience coin value; for example, 3 × 2 ×
		// 50 = 300.
		int num = coin * rateNum;
		ResultController.playerCoinGUI.AddNumberAnime1( num, true );

		kisekiAnimeCount--;
	}

	/// <summary>
	/// Effectsthe hit bank.
	/// </summary>
	public void effectHitBank( int numData )
	{
		int num = numData * subParamRate;
		// Bank deposits are clamped to bankMax and saved to BattleData immediately.
		bankCount += num;
		if( bankCount > bankMax ) {
			bankCount = bankMax;
		}
		setPoolEXPCount();
		
		kisekiAnimeCount--;
		SetFinalEXPPool();
	}
	
	private void DecBankCount( int num )
	{
		// Debits the bank and advances the item gauge by the same amount, then saves the new pool.
		bankCount -= num;
		setShowExp( num, true );
		setPoolEXPCount();
		SetFinalEXPPool();
	}

	public void effectHitItemFromBank( int numData )
	{
		// Only the player's card gets the experience here; the item gauge was already advanced in
		// DecBankCount.
		playerExpController.UpdateShowExp( numData );
		
		// 固定値時間を当てて出力調整
		kisekiAnimeCount--;
	}
	
	private bool isGetOK()
	{
		// A full gauge also ends the bank route and makes CheckMax return true.
		if( expCount >= expMax ) return false;

		return true;
	}

	private bool isBankOK()
	{
		if( bankCount >= bankMax ) return false;

		return true;
	}

	//----------コントローラメッセージ----------	
	public bool CheckMax()
	{
		if( isGetOK() ) return false;
		return true;
	}

	private int AddMaxPoolNum;
	private int NormalNumTooMuch;
	// 経験値アップ
	private bool setExp( ref int num )
	{
		if( !isGetOK() ) {
			return false;
		}
		
		int beforeParam = expCount;
		// The raw num is multiplied here. Any excess over the gauge is kept in NormalNumTooMuch so
		// setShowExp can move it into the bank once the displayed gauge fills.
		expCount += num * subParamRate;
		
		// 制御マスク乗せておいて、 描画して行かないとダメ
		if( expCount > expMax ) {
			// サブパラメータ算出上昇値
			int subParamOtherValue = num * subParamRate;
			// 経験値ゲージMAXにしておきます。
			expCount = expMax;
			// 本来の必要な投下経験値
			num = expMax - beforeParam;
			// 超過多量経験値
			NormalNumTooMuch = subParamOtherValue - num;
		}

		return true;
	}
	private bool EndInitCheck = false;
	private bool setExpNonSubParam( ref int num )
	{
		if( !isGetOK() ) {
			return false;
		}

		// The chunk is AddMaxPoolNum, limited first by the bank balance and then by the gauge's
		// free space. For example, chunk 10, bank 7 and expCount 95 of 100 gives 7, then 5, with
		// expCount ending at 100.
		num = AddMaxPoolNum;

		if(bankCount < num ){
			num = bankCount;
		}

		int beforeParam = expCount;
		expCount += num;

		// 制御マスク乗せておいて、 描画して行かないとダメ
		if( expCount > expMax ) {
			expCount = expMax;
			num = expMax - beforeParam;
		}
		return true;
	}

	//アイコンを吐き出す知る時から、 数値があげっていく
	private void setShowExp( int num, bool isAnimation )
	{
		// Once the displayed target is full, further calls change nothing, including the overflow
		// transfer.
		if( dispCount >= expMax ) return;

		// 数値のみ反映特設表示数にする
		dispCount += num;


		// ゲージ反映限界値
		if( dispCount >= expMax )
		{
			// Overflow from setExp is deposited to the bank only while the bank is below bankMax;
			// otherwise it stays in NormalNumTooMuch.
			if(NormalNumTooMuch >= 1)
			{
				if(isBankOK())
				{
					bankCount += NormalNumTooMuch;
					if( bankCount > bankMax ) {
						bankCount = bankMax;
					}

					setPoolEXPCount();

					SetFinalEXPPool();
					NormalNumTooMuch = 0;
				}
			}
			dispCount = expMax;
		}


		// 実物と特設表示数が異なったらアニメーション開始
		if( dispCount != nowDispCount )
		{	
			// The non-animated path, used by Start, jumps straight to the target and cancels any
			// running animation.
			if( !isAnimation )
			{	
				//スキップ演出フラグが立っていたら、演出を行わず瞬時に処理を完了
				nowDispCount				= dispCount;
				
				if( expLabel )
				{	
					expLabel.text			= dispCount.ToString();
				}
				nowDispPercent				= dispCount / (float)expMax;
				if( expSlider )		
					expSlider.sliderValue	= Mathf.Clamp( nowDispPercent, 0.0f, 1.0f );
				
				isExpAnimation				= false;
			}
			else
			{
				//アニメーション開始
				if( !isExpAnimation )
				     InitSettingExpAnimation ();//初期化
				else UpdateSettingExpAnimation ();//差異の埋め合わせ
			}
		}
	}

	// リザルト情報を得る.
	public bool getAllAction( NorvaLixResultBase observer, bool maxWait )
	{
		// 獲得する項目がないか、MAXにまで達してアイテム交換なしの場合はreturn
		if( iconQueue.Count < 1 ) {
			isAll = false;
			// Returns false only when nothing is queued, or the row is parked at max under
			// maxWait, and the gauge is full with an empty bank. Otherwise get-all starts even
			// with an empty queue, and getIcon then decides whether the bank route applies.
			if( !isGetOK() && bankCount < 1 ) {
				return false;
			}
		}
		
		// 経験値最大値に達してたらreturn
		if( maxWait && isExpMaxWait ) {
			isAll = false;
			if( !isGetOK() && bankCount < 1 ) {
				return false;
			}
		}
		
		// 終了時にObserverにMessageを送る
		getAllMessage = new GetAllMessage( observer.getAllMessage );	// メッセージ設定（まとめて取るは終了時処理方法を変更）
		
		// 処理開始
		isPressed = true;
		// Get-all runs in chain mode from the start and un-parks a full gauge. The first release
		// comes from an Invoke after 0.01 seconds, later ones from Update.
		isStartChain = true;
		getTimer = 0;
		isAll = true;
		isExpMaxWait = false;
		Invoke( "getIcon", ( 0.01f ) ); // いきなり呼び出し
	
		return true;
	}
	
	public bool IsAllAction()
	{
		return isAll;
	}
	
	public bool IsEmpty()
	{
		// Reports not empty until Start has initialised the bank route flag.
		if (!EndInitCheck) {
			return false;
		}

		if( !isItemsFromBank && iconQueue.Count <= 0 ){
			return true;
		}
		return false;
	}
	public bool IsAnimation()
	{
		// Busy while any flight is unlanded, for two seconds after the last release, or while a
		// cut-in plays.
		if( kisekiAnimeCount > 0 ) return true;
		if( Time.time < kisekiEndtime ) return true;

		return cutInController.IsAnimation();
	}
	/// <summary>
	/// Determines whether this instance is cut in animation.
	/// </summary>
	public bool IsCutInAnimation()
	{
		if( cutInController.IsAnimation() ) return true;
		// アニメーション実行中は、 動作不能にさせるぜ！
		if( Time.time < invalidProcessTime ) return true;

		return false;
	}

	private void setNumberLabelColor( Color col )
	{
		expLabel.color = col;
	}
	

	//固定数字アニメーション	============================
	private void InitSettingExpAnimation ()
	{
		aniStartTime				= Time.time;
		aniStartCount				= nowDispCount;//原本数値
		aniTargetCount				= dispCount;//特設数値

		// Duration scales with the share of the gauge crossed; with expAnimationTime 1 and expMax
		// 100, going from 20 to 70 takes 0.5 s.
		aniEndTime					= aniStartTime + ( expAnimationTime * ( aniTargetCount - nowDispCount ) / expMax );
		isExpAnimation				= true;
	}

	private void UpdateSettingExpAnimation ()
	{
		// A new gain mid-animation extends the end time by its share and moves the target while
		// keeping the start point, so the easing continues without restarting.
		aniEndTime					+= expAnimationTime * ( dispCount - aniTargetCount ) / expMax;
		aniTargetCount				= dispCount;
	}
	private void UpdateExpAnimation ()
	{
		float perNum				= 0f;

		//アニメーション実行開始
		if( aniEndTime > Time.time )
		{
			// Sine ease-out: progress a in 0 to 1 maps to sin(a·π/2), fast at first and slowing
			// toward the target.
			float a					= Mathf.Clamp01 ((Time.time - aniStartTime) / (aniEndTime - aniStartTime));
			perNum					= Mathf.Lerp (aniStartCount, aniTargetCount, Mathf.Sin (a * Mathf.PI * 0.5f));
			nowDispCount			= (int)perNum;
		}
		else//アニメーション終了
		{
			nowDispCount			= aniTargetCount;
			perNum					= nowDispCount;
			isExpAnimation			= false;
			
		}
		// Reaching max starts the master cut-in, passing whether the item level has reached
		// GoeUpGradeScene.MaxUpgradeLevel, then clamps the number, shows MAX and ends the
		// animation.
		if (nowDispCount >= expMax) {
			//マスター分かる
			bool isMax = false;
			if (itemIcon.dispLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
				isMax = true;//マスター獲得レベル
			} else {
				isMax = false;
			}
			cutInController.startMaster (type, null, isMax);
			nowDispCount			= expMax;
			itemIcon.ShowMAX();
			setNumberLabelColor( this.maxColor );
			
			isExpAnimation			= false;
		}
		//現値 / MAX値
		nowDispPercent = perNum / expMax;

		//Gui更新
		if ( expSlider )
		     expSlider.sliderValue	= Mathf.Clamp( nowDispPercent, 0.0f, 1.0f );
		expLabel.text				= nowDispCount.ToString();//GUI
	}


	/// <summary>
	/// [TOWN21-TOWN83] サブパラメータを生成する
	/// </summary>
	public void subParamCreate()
	{
		NorvaLixResultCreateSubParam param = new NorvaLixResultCreateSubParam();	// 引数設定

		// ハウリング防止
		if( param != null )
		{
			// The rate from the created sub parameter multiplies every icon value in setExp and in
			// the effectHit methods; with no created parameter or no out_sub_param it falls back
			// to 1.
			param.mySubType			= mySubType;
			param.Mask				= Mask;
			param.prefab			= subParamPrefab;
			param.parent_trans		= subParent;
			// サブパラメータクラス生成
			param					= NorvaLixResultSubParam.InstantiateCreateParam( param );
			// サブパラメータがnullならば、 もれなくアイテム希石倍率を戻す
			this.subParamRate = ( ( param != null && param.out_sub_param != null ) ? param.out_sub_param.iRate : 1 );
		}
	}

	// サブパラメータポップアップ用インスタンスPrefab	
	public GameObject subParamPrefab;
	// パラメータビューポート座標
	public Transform subParent;

	// サブパラメータ情報格納用
	public NorvaLix.PrincessDressSubPowType mySubType;

	/// <summary>
	/// マスターの【×○倍】の記述部分を制御
	/// </summary>
	public int subParamRate = 1;

	/// <summary>
	/// サブパラメータコンポーネントより、 Maskオブジェクを注入する
	/// </summary>
	public GameObject Mask;

	public UILabel poolNumLabel;


	public void SetFinalEXPPool()
	{
		// Writes the current bank balance into the pool slot indexed by the ResultType value.
		GoeDynamicStatusManager.Instance.BattleData.poolEXP[ (int)this.type ] = this.bankCount;
	}
}
