/*
 * Drives a wheel of character icons that turns around its local z axis. Icons take slots by list
 * order at alternating plus and minus multiples of iconIntervalAngle. Each frame, Update eases
 * nowAngle toward targetAngle and enlarges the icon nearest the current angle, refreshing the name
 * and level labels when it changes. Touch drags set nowAngle directly, while release, tap and icon
 * changes call AdjustRouletteRotation to snap targetAngle onto an icon. Every icon id is kept in
 * idlist and in the id2icon, id2ang, id2name and id2scr dictionaries, and these must change
 * together. The class also opens and closes two modal tweens, one for member characteristics and
 * one for the attribute help screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixRouletteGUI : MonoBehaviour {
	public float iconIntervalAngle = 20f;
	public float iconSize = 1f;
	/// <summary>
	/// The radius from the wheel centre at which setIconAngle places each icon.
	/// </summary>
	public float iconLength = 250;
	/// <summary>
	/// Multiplied by deltaTime and clamped to 0.05–0.5 to give the per-frame lerp factor in Update.
	/// </summary>
	public float adjustSpeed = 3;
	/// <summary>
	/// Turns the last move delta into extra spin on release (see inputTouchUpEvent).
	/// </summary>
	public float flickSpeed = 500;
	/// <summary>
	/// This is the closed position; Update treats the panel as open once it is at least 100 units
	/// away from it.
	/// </summary>
	public Vector3 startPos = new Vector3(-700, 700, -2500);
	public float selectIconScale = 1.5f;

	public GameObject iconPrefab;
	public Collider rouletteCollider;
	public Transform roulette;
	public UITweener panelTween;

	/// <summary>
	/// Set by Open and cleared by Close. It gates touch input through checkOperation and the
	/// selection sound.
	/// </summary>
	bool isOperation = false;
	public bool isOpen = false;
	/// <summary>
	/// Keeps repeated Open or Close calls from replaying the tween.
	/// </summary>
	bool openFlag = false;

	/// <summary>
	/// True from a touch-down on the roulette collider until release. While it is set, Update does
	/// not ease the angle.
	/// </summary>
	bool isMoveOperation = false;
	Vector3 downVec;
	Vector3 upVec;
	float startAng;
	/// <summary>
	/// The screen angle at touch-down, subtracted from later move angles to get the drag delta.
	/// </summary>
	float tapAng;
	/// <summary>
	/// The icon selected at touch-down. A tap is ignored if the selection has changed since.
	/// </summary>
	int tapId;
	public float nowAngle;
	public float targetAngle;
	float defaultAngle;
	/// <summary>
	/// The angle change made by the latest move event, used as the flick velocity.
	/// </summary>
	float angSpeed;

	/// <summary>
	/// Insertion order of ids. A position in this list decides the icon's slot angle.
	/// </summary>
	ArrayList idlist = new ArrayList();
	Dictionary<int, int> id2icon = new Dictionary<int, int>();
	/// <summary>
	/// Slot angle of each icon relative to the wheel, written by setIconAngle.
	/// </summary>
	Dictionary<int, float> id2ang = new Dictionary<int, float>();
	Dictionary<int, NorvaLixRouletteIcon> id2scr = new Dictionary<int, NorvaLixRouletteIcon>();
	Dictionary<int, string> id2name = new Dictionary<int, string>();
	public int selectIconId = 0;
	int oldIconId = 0;
	public UILabel nameLabel;
	public UILabel lvLabel;

	public string setSoundAssetPath;
	public float setSoundVolume = 1f;

	#region アタリビームによる攻撃属性の油断

	[SerializeField] private UITweener attributeGraph;	// システム説明モーダル
	private bool isGraphOpen = false;
	
	#endregion

	#region メンバーの特性表示

	[SerializeField] public bool isDrawCharacteristic = false;
	[SerializeField] private UITweener memberCharacteristicGraph;	// 特性表示のモーダル

	public GameObject CharacteristicInfoPrafab = null;	// 特性表示
	public GameObject CharacteristicInfoRoot = null;
	private GameObject CharacteristicInfo = null;
	private BriterenCharacteristicInfo CharacteristicInfoScr = null;
	public NorvaLixRouletteIcon CharacteristicIcon;	// 特性表示アイコン

	#endregion

	public NorvaLixRouletteGUI()
	{
	}
	
	#region MonoBehaviours
	/// <summary>
	/// Init reads NorvaLixManager.Instance and attributeGraph, so both must be available by Awake.
	/// </summary>
	private void Awake () {
		this.transform.localPosition = startPos;
		this.Init();
	}
	
	// Use this for initialization
	void Start () {
		if (NorvaLixManager.Instance){
			NorvaLixManager.Instance.SetBattleRouletteGUI(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// isOpen comes from the panel's actual position, not from openFlag, so it turns true only
		// once the tween has moved the panel.
		if (panelTween){
			Vector3 tmp = this.transform.localPosition - startPos;
			if (tmp.magnitude < 100){
				isOpen = false;
			} else {
				isOpen = true;
			}
			
		}
		
	
		if (roulette) {
			
			// rouletteオブジェの回転
			if (!isMoveOperation) {
				// With adjustSpeed 3 at 60 fps the factor is 0.05, so 5% of the remaining gap
				// closes each frame until it is within 0.01°.
				if (Mathf.Abs(targetAngle - nowAngle) > 0.01f) {
					float adjustspd = Mathf.Clamp(Time.deltaTime * adjustSpeed, 0.05f, 0.5f);
					this.nowAngle = Mathf.Lerp(nowAngle, targetAngle, adjustspd);
					this.setRouletteAngle(nowAngle);
				}
			}
			
			// 振り向いているキャラに対応する旗を上げる処理
			this.selectIconId = this.getNearIcon(nowAngle);
			
			if (isOpen) {
				// アイコンの更新
				foreach (int _id in this.idlist) {
					Transform rt = id2scr[_id].myTransform;
					
					if (rt) {
						// Resetting world rotation cancels the wheel's spin so icons stay upright.
						rt.rotation = Quaternion.identity;
					
						Vector3 pos = rt.localPosition;
						if (_id == selectIconId) {
							rt.localScale = Vector3.one * selectIconScale * this.iconSize;
							// Selected icon is pulled to z -50, in front of the others.
							rt.localPosition = new Vector3(pos.x, pos.y, -50);
						
							if (this.selectIconId != this.oldIconId) {
								UILabel label = nameLabel;
								Transform tn = label.transform;
								UIFont font = label.font;
								
								// Printed width times 26 gives the width at base size. At w=300,
								// minfh=150/300*26=13, below 18, so scale is (13,18), narrowing x
								// only. At w=200 the scale is a uniform 19.5, and at w=100 it is
								// 26.
								Vector2 size = font.CalculatePrintedSize(id2name[_id], false, UIFont.SymbolStyle.Uncolored);
								float w = size.x;
								w = 26f * w;
								const float baseFontSize = 26f;
								const float minFontSize = 18f;
								const float nameMaxWidth = 150f;
								float h = baseFontSize;
								float minfh = nameMaxWidth / w * baseFontSize;
								// とりあえず日本語可前提
								if (w > 10.0f) {
									h = (w > nameMaxWidth ? Mathf.Max(minfh, minFontSize) : baseFontSize);
								}
								if (minfh < minFontSize) {
									tn.localScale = new Vector3(minfh, h, 1f);
								} else {
									tn.localScale = new Vector3(h, h, 1f);
								}
							
								label.text = id2name[_id];
								lvLabel.text = "Lv." + id2scr[_id].GetLevel();
							
								// 注目キャラが切り替われば状態ボイスの再生
								if (isOperation && this.oldIconId != 0) {
									GoeSoundManager2.Instance.PlayAssetSe(setSoundAssetPath, setSoundVolume, 1.0f);
								}
								this.oldIconId = this.selectIconId;
							}
						} else {
							rt.localScale = Vector3.one * iconSize;
							rt.localPosition = new Vector3(pos.x, pos.y, 0);
						}
					}
				}
			}
		}
		
		
		#region アタリビームのシステム説明モーダル
		
		// The help modal closes on its own once the current shooter is on the field or in Win
		// mode.
		if (this.isGraphOpen)
		{
			// 自キャラの攻撃順になる、又は戦闘に復帰したら説明モーダルを閉じる
			if (NorvaLixManager.Instance.NowShotPlayer != null && (NorvaLixManager.Instance.NowShotPlayer.IsField() || NorvaLixManager.Instance.NowShotPlayer.nowMode == NorvaLix.CharaMode.Win))
			{
				this.CloseAttributeGreaph();
			}
		}
		
		#endregion
	}
	
	void OnDestroy() {
		if (NorvaLixManager.Instance) {
			// Unregisters from the manager and releases any characteristic panel still alive.
			NorvaLixManager.Instance.DelBattleRouletteGUI();
		}

		// 特性表示
		if (CharacteristicInfoScr != null)
		{
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;
		}
		if (CharacteristicInfo != null)
		{
			GameObject.DestroyObject(CharacteristicInfo);
			CharacteristicInfo = null;
		}
	}
	
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means a disabled roulette receives no
		// touches.
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent += this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchTapEvent += this.inputTouchTapEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent -= this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchTapEvent -= this.inputTouchTapEvent;
		
	}
	
	#endregion
	
	public void Init() {
		this.idlist.Clear();
		this.id2icon.Clear();
		this.id2ang.Clear();
		this.id2name.Clear();
		
		// Icon objects are destroyed before the dictionaries are cleared, because id2scr is their
		// only reference here.
		foreach (int id in this.id2scr.Keys) {
			GameObject gmj = id2scr[id].gameObject;
			if (gmj) {
				Destroy(gmj);
			}
		}
		

		this.id2scr.Clear();
		
		
		// A whole number of turns (100 × 360), so the wheel starts at 0°. The angle stays far
		// above zero, so the integer division by 360 in getNearIcon and AdjustRouletteRotation
		// works the same when dragged either way.
		this.defaultAngle = 36000;
		this.nowAngle = this.defaultAngle;
		this.targetAngle = this.nowAngle;
		// Applies the reset angle immediately, without easing.
		this.setRouletteAngle(nowAngle);
		
		isOpen = false;
		openFlag = false;
		
		this.nameLabel.text = string.Empty;
		this.lvLabel.text = string.Empty;
		this.selectIconId = 0;
		this.oldIconId = 0;
		
		// The attribute help object is only active in attribute battles.
		if (!NorvaLixManager.Instance.IsAttributeBattle())
		{
			attributeGraph.gameObject.SetActive(false);
		}
		else
		{
			attributeGraph.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Plays the panel tween forward and enables input. Close mirrors this, and both return early
	/// if already in that state.
	/// </summary>
	public void Open() {
		if (openFlag) {
			return;
		}
		openFlag = true;
		
		if (panelTween) {
			panelTween.Play(true);
		}

		isOperation = true;
	}
	
	public void Close() {
		if (!openFlag) {
			return;
		}
		openFlag = false;
		
		if (panelTween) {
			panelTween.Play(false);
		}

		isOperation = false;
	}
	
	
	#region メンバーの特性表示
	
	/// <summary>
	/// メンバーの特性表示にアイコンを描画する.
	/// </summary>
	/// <param name="_ricon">ルーレットアイコン.</param>
	private void UpdateCharacteristicIcon(NorvaLixRouletteIcon _ricon)
	{
		// 入力のアイコンを設定する 
		CharacteristicIcon.SetIconJob(_ricon.IconID, _ricon.NPCFlag);

		if (NorvaLixManager.Instance.IsAttributeBattle())
		{
			CharacteristicIcon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(_ricon.IconID));
		}
		else
		{
			// An attribute of -1 is used outside attribute battles.
			CharacteristicIcon.SetAttribute(-1);
		}
		
		// 掘り出し物装備の正規装備表示を行わないため、DestroyObject使用
		if (CharacteristicInfoScr != null)
		{
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;
		}
		if ( CharacteristicInfo != null )
		{
			GameObject.DestroyObject( CharacteristicInfo );
			CharacteristicInfo = null;
		}
		
		// Any previous panel was released above, so at most one characteristic panel exists at a
		// time.
		CharacteristicInfo = Instantiate( CharacteristicInfoPrafab );
		if (CharacteristicInfo == null)
		{
			return;
		}
		
		CharacteristicInfoScr = CharacteristicInfo.GetComponent<BriterenCharacteristicInfo>();
		if (CharacteristicInfoScr == null)
		{
			GameObject.DestroyObject( CharacteristicInfo );
			return;
		}
		
		// 親子付をし、特性表示画面を初期化する
		CharacteristicInfo.transform.parent = CharacteristicInfoRoot.transform;
		CharacteristicInfo.transform.localScale = Vector3.one;
		CharacteristicInfo.transform.localPosition = Vector3.zero;
		
		// The weapon id stays 0 when its source is missing. Friend, player and NPC each read it
		// from a different manager.
		int _equipID = 0;
		NorvaLixController2 _bc = _ricon.GetTargetBC();
		if(_bc.IsFriend())
		{
			// フレンド.
			if(GoeDynamicStatusManager.Instance.BattleData != null)
			{
				_equipID = GoeDynamicStatusManager.Instance.BattleData.GetFriendWeaponItemId();
			}
		}
		else if(_bc.IsPlayer())
		{
			// プレイヤー
			GoeCharacterInfo _cinfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			if (_cinfo != null) {
				_equipID = _cinfo.weaponItemId;
			}
		}
		else
		{
			// NPC.
			GoeNPCWeaponClass.NPCWeaponStr nwinfo = GoeUserStatusManager.Instance.GetNPCWeaponInfo(_ricon.IconID);
			
			if (nwinfo != null) {
				_equipID = nwinfo.Weapon;
			}
		}
		
		CharacteristicInfoScr.CreateCharacteristicInfo(_ricon.IconID, _equipID);	// 特性表示画面を初期化する
	}

	/// <summary>
	/// メンバーの特性表示モーダルを開く.
	/// </summary>
	/// <param name="id">戦闘中のID（味方はプレイヤーIDから連番で決まる）.</param>
	public void OpenMemberCharacteristicGraph (int id)
	{
		// 鯉姫の指示中は何もしない
		if (NorvaLixManager.Instance.princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None)
		{
			return;
		}
		
		// 戦闘シーン以外では何もしない
		if (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Init	// 初期化フェーズ
		 && NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Enter	// キャラ入場フェーズ
		 && NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.None)	// BattleState確定前.
		{
			// タッチしたアイコンを初期化する
			if (id2scr.ContainsKey(id))
			{
				// An unknown id still opens the modal, only without refreshing its contents.
				UpdateCharacteristicIcon(id2scr[id]);
			}
			
			isDrawCharacteristic = true;
			this.memberCharacteristicGraph.Play(true);
		}
	}

	/// <summary>
	/// メンバーの特性表示モーダルを閉じる.
	/// </summary>
	public void CloseMemberCharacteristicGraph ()
	{
		isDrawCharacteristic = false;
		this.memberCharacteristicGraph.Play(false);
	}

	#endregion	// メンバーの特性表示
	
	
	#region アタリビームによる攻撃属性の油断

	/// <summary>
	/// システム説明モーダルを開く.
	/// </summary>
	public void OpenAttributeGraph(){
		
		// 属性バトルでなければ何もしない.
		if(!NorvaLixManager.Instance.IsAttributeBattle())
		{
			return;
		}
		
		if (NorvaLixManager.Instance.NowShotPlayer == null)
		{
			return;
		}

		// The help opens only while the current shooter is in Pull mode.
		if(NorvaLixManager.Instance.NowShotPlayer.nowMode != NorvaLix.CharaMode.Pull)
			return;

		
		isGraphOpen = true;
		this.attributeGraph.Play(true);
	}
	
	/// <summary>
	/// システム説明モーダルを閉じる.
	/// </summary>
	public void CloseAttributeGreaph()
	{
		isGraphOpen = false;
		this.attributeGraph.Play(false);
	}
	
	/// <summary>
	/// モーダルの開閉状態を取得する.
	/// </summary>
	/// <returns>モーダルが開いてる場合はtrue.</returns>
	public bool GetisGraphOpen()
	{
		return isGraphOpen;
	}
	
	#endregion
	
	
	/// <summary>
	/// Duplicate ids and a missing prefab are ignored. A new icon is appended, all slots are laid
	/// out again, and the target angle is re-snapped to the nearest icon.
	/// </summary>
	public void AddIcon(NorvaLixController2 bc){
		if (!bc) {
			return;
		}
		
		int id = bc.GetID();
		int icon = bc.charaJob;
		
		if (id2icon.ContainsKey(id)) {
			return;
		}
		
		if (iconPrefab == null) {
			return;
		}
		
		idlist.Add(id);
		this.id2icon[id] = icon;
		this.id2ang[id] = 0f;
		this.id2name[id] = bc.GetCharacterName();
		
		GameObject gm = GameObject.Instantiate( iconPrefab );
		NorvaLixRouletteIcon scr = gm.GetComponent<NorvaLixRouletteIcon>();
		
		Transform trm = scr.myTransform;
		trm.parent = roulette;
		trm.localScale = new Vector3(iconSize, iconSize, 1);
		
		id2scr[id] = scr;
		
		scr.SetUp(bc);
		this.setIconAngle();
		AdjustRouletteRotation(nowAngle);
	}
	
	public void AddIcon(int id, int iconid, int lv, string iconname, byte playerType, bool dying,NorvaLix.AttributeType attr){
		if (id2icon.ContainsKey(id)) {
			return;
		}
		
		if (iconPrefab == null) {
			return;
		}
		
		idlist.Add(id);
		this.id2icon[id] = iconid;
		this.id2ang[id] = 0f;
		this.id2name[id] = iconname;
		
		GameObject gm = GameObject.Instantiate( iconPrefab );
		NorvaLixRouletteIcon scr = gm.GetComponent<NorvaLixRouletteIcon>();
		
		Transform trm = scr.myTransform;
		trm.parent = roulette;
		trm.localScale = new Vector3(iconSize, iconSize, 1);
		
		id2scr[id] = scr;
		
		// playerType 0 always sets the flag. Other types set it if either data-table check on
		// iconid passes.
		bool collFlag = false;
		if (playerType == 0) {
			collFlag = true;
		}
		else{
			bool cFlag = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(iconid);
			collFlag = cFlag? true : false;
			if(GoeDataTableManager.Instance.IsMusuMemberJobIDCheck(iconid))collFlag = true;
		}
		scr.SetIconJob(iconid, collFlag);
		scr.SetIconFrame(playerType);
		scr.SetLevel(lv);
		scr.SetDying(dying);
		scr.SetAttribute(attr);
		this.setIconAngle();
		AdjustRouletteRotation(nowAngle);
	}

	/// <summary>
	/// Remaining icons can move to new slots because slot angles follow list positions. The target
	/// is re-snapped afterwards.
	/// </summary>
	public void DelIcon(int id){
		
		if (id2icon.ContainsKey(id)) {
			idlist.Remove(id);
			id2icon.Remove(id);
			id2ang.Remove(id);
			id2name.Remove(id);
			
			GameObject gm = id2scr[id].gameObject;
			id2scr.Remove(id);
			
			Destroy(gm);
			
			this.setIconAngle();
			AdjustRouletteRotation(nowAngle);
		}
		
	}

	/// <summary>
	/// Init afterwards clears everything again and resets the angle to defaultAngle.
	/// </summary>
	public void AllDelIcon() {
		foreach (int id in idlist) {
			id2icon.Remove(id);
			id2ang.Remove(id);
			id2name.Remove(id);
			
			GameObject gm = id2scr[id].gameObject;
			id2scr.Remove(id);
			
			Destroy(gm);
		}
		idlist.Clear();
		
		Init();
	}
	
	public int GetIconNum() {
		return idlist.Count;
	}
	
	public int GetIconID(int index) {
		// Indexes past the end return 0.
		if (index < idlist.Count) {
			return (int)idlist[index];
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// 表示しているアイコンの状態を設定する.
	/// </summary>
	/// <param name="id">所属している陣営毎のID（味方はプレイヤーIDから連番で決まる）.</param>
	/// <param name="dying">If set to <c>true</c> dying.</param>
	public void SetDying(int id, bool dying){
		if (id2scr.ContainsKey(id)) {
			id2scr[id].SetDying(dying);
		}
	}

	void setRouletteAngle(float ang) {
		
		// The remainder keeps the euler angle within (-360, 360).
		float _ang = ang % 360;

		roulette.localEulerAngles = new Vector3(0, 0, _ang);

	}

	void setIconAngle() {
		for (int i = 0; i < idlist.Count; i++) {
			int id = (int)this.idlist[i];
			
			Transform trms = this.id2scr[id].myTransform;
			if (trms) {
				float ang = 0;
	
				int index = i;
				
				// Index 0→0, 1→+interval, 2→−interval, 3→+2·interval, 4→−2·interval. With 20° that
				// gives 0, 20, −20, 40, −40.
				int d = (index + 1) / 2;
				int m = index % 2;
				
				ang += (float)(d * this.iconIntervalAngle) * (m > 0 ? 1 : -1);
				
				id2ang[id] = ang;
				
				Quaternion angle = Quaternion.AngleAxis(ang, Vector3.forward);
				// Rotates the point (iconLength, 0, 0) by the slot angle to place the icon on the
				// circle.
				Vector3 vpos = angle * new Vector3(iconLength, 0, 0);
				
				trms.localPosition = vpos;
			}
		}
	}
	
	bool hitRoulette(Vector2 pos){
		Collider col = NorvaLixManager.Instance.Hit2DGUI(pos);
		if (col && (rouletteCollider == col)) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns 0 when the list is empty. A wheel angle A lines up with slot s at A ≡ −s (mod 360).
	/// Candidates angd−s and angd−s+360 are tested, where angd is A rounded down to whole turns. At
	/// A=36010, slot −20 gives 36020 (off by 10) and beats slot 20's 35980 (off by 30).
	/// </summary>
	int getNearIcon(float aang) {
		if (idlist.Count == 0) return 0;
		
		int ai = (int)aang / 360;
		float angd = ai * 360;
		
		int _id = -1;
		float _adiff = 10000;
		foreach (int id in this.idlist) {
			float ad = angd - id2ang[id];
			float agd = Mathf.Abs(ad - aang);			
			if (agd < _adiff) {
				_id = id;
				_adiff = agd;
			}
			
			ad = angd - id2ang[id] + 360;
			agd = Mathf.Abs(ad - aang);
			if (agd < _adiff) {
				_id = id;
				_adiff = agd;
			}
		}
		return _id;
	}

	/// <summary>
	/// Same candidate search as getNearIcon, but the winning wheel angle itself becomes targetAngle
	/// for Update to ease toward.
	/// </summary>
	void AdjustRouletteRotation(float aang) {
		if (idlist.Count == 0) return;
		
		int ai = (int)aang / 360;
		float angd = ai * 360;
		
		float _adiff = 10000;
		float _aarg = aang;
		foreach (int id in idlist) {
			float ad = angd - id2ang[id];
			float agd = Mathf.Abs(ad - aang);			
			if (agd < _adiff) {
				_adiff = agd;
				_aarg = ad;
			}
			
			ad = angd - id2ang[id] + 360;
			agd = Mathf.Abs(ad - aang);
			if (agd < _adiff) {
				_adiff = agd;
				_aarg = ad;
			}
		}
		
		targetAngle = _aarg;
	}
	
	float getPosAngle(Vector2 pos) {
		// Unity screen y grows upward, so this measures from the top-left corner. The vector is
		// also kept in downVec.
		downVec = pos - new Vector2(0, Screen.height);
		
		// Atan2 already returns within ±180, so the clamp below leaves this value as it is.
		float ang = Mathf.Atan2(downVec.y, downVec.x) * Mathf.Rad2Deg;
		
		ang = clampAngle180(ang);
		
		return ang;
	}
	
	/// <summary>
	/// Wraps only once, so inputs in (−540, 540) end up within ±180.
	/// </summary>
	float clampAngle180(float ang) {
		
		if (ang > 180f) {
			ang -= 360f;
		} else if (ang < -180f){
			ang += 360f;
		}
		
		return ang;
	}

	bool checkOperation() {
		if (isOperation) {
			// Input is refused while the tutorial disallows roulette operation.
			if (!NorvaLixManager.Instance.CheckTutorialRouletOperatoin()) return false;
			
			return true;
		}
		
		return false;
	}
	
	public void RotateToCharacter(int targetID) {
		float ang = 0f;
		if (!id2ang.TryGetValue(targetID, out ang)) {
			return;
		}
		
		// The target is built on defaultAngle, not nowAngle, so whole turns added by dragging are
		// unwound.
		ang = defaultAngle + ang * -1;
		
		AdjustRouletteRotation(ang);
	}
	
	private void inputTouchDownEvent(Vector2 pos){
		
		if (!checkOperation()) return;
		

		if (!hitRoulette(pos)) {

			isMoveOperation = false;

			return;
		}
		
		isMoveOperation = true;
		startAng = nowAngle;
		tapAng = getPosAngle(pos);
		angSpeed = 0;
		
		tapId = selectIconId;
	}

	private void inputTouchMoveEvent(Vector2 pos){		
		if (isMoveOperation) {
			float movAng = getPosAngle(pos);
			// Wrapping keeps a drag across the ±180 seam small. From 170 to −170 the delta is
			// −340, which wraps to 20.
			float ang = clampAngle180(movAng - tapAng);
			float setAng = startAng + ang;

			angSpeed = setAng - nowAngle;
			nowAngle = setAng;
			targetAngle = nowAngle;
			
			setRouletteAngle(nowAngle);
		}
	}

	private void inputTouchUpEvent(Vector2 pos){
		if (isMoveOperation) {
			isMoveOperation = false;
		
			// With angSpeed 2, a frame of 0.016 and flickSpeed 500 the result is 16, so it snaps
			// in place. With angSpeed 5 it is 40, so the wheel carries on 40° before snapping.
			float adjustAng = angSpeed * Time.deltaTime * flickSpeed;
			float anowAng = nowAngle;
			
			if (Mathf.Abs(adjustAng) >= 30f) {
				anowAng = nowAngle + adjustAng;
			}
			
			AdjustRouletteRotation(anowAng);
		}

	}

	private void inputTouchCancelEvent(Vector2 pos){
		// A cancelled touch is handled like a release.
		inputTouchUpEvent(pos);
	}

	private void inputTouchTapEvent(Vector2 pos){
		if (!checkOperation()) return;
		

		if (!hitRoulette(pos)) return;
				
		// タップ後に選択アイコンが変更されていたらここで処理しない
		if (tapId != selectIconId) {
			return;
		}

		float movAng = getPosAngle(pos);
		
		// Shifts the tap angle by 45°, and the wheel target becomes nowAngle minus that shifted
		// angle before snapping.
		movAng = clampAngle180(movAng + 45f);
		
		movAng = nowAngle - movAng;
		
		isMoveOperation = false;

		AdjustRouletteRotation(movAng);
	}
}
