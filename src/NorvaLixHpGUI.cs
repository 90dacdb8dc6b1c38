/*
 * Drives one character's floating HP display: a name label colored by level gap or faction, an
 * optional rarity label, an HP bar handled by hpAnimation, status icons and an attribute up/down
 * indicator. Init binds myBattleController before its closing Show call, and Show calls into that
 * controller, so a display must be initialized (or ReInit-ed) before it is shown or hidden. Show
 * switches visibility through the panel, or by parking offsetTransform far below when there is no
 * panel, and keeps a timed-display deadline that Update enforces each frame. UpdateCharacterInfo
 * reads HP, buffs and features from the bound controller and pushes them into hpAnimation.
 */
using UnityEngine;

/// <summary>
/// キャラクターHP制御
/// </summary>
public class NorvaLixHpGUI : MonoBehaviour
{
	/// <summary>
	/// Chooses the bar width in Init and the name coloring: Player keeps the default color,
	/// ThirdForce gets colorThirdForce and loses its bar, and the others are colored by level
	/// difference.
	/// </summary>
	public enum HpType
	{
		Player		,
		Enemy		,
		Boss		,
		BossMVP		,
		ThirdForce	,
	}
	
	/// <summary>
	/// Arrives as a raw byte in Init and GetRareText and is cast straight to this enum; None hides
	/// the rare label.
	/// </summary>
	public enum RareType
	{
		None		,	// Normal
		Rare		,
		Boss		,
		ExBoss		,
		ZakoBoss	,
		MVPBoss		,
		TreasureBox	,
		RaidBoss	,
		Undead		,
	}
	
	public UIPanel					panel;					///< 表示に使うパネル
	public UILabel					nameLabel;				///< キャラ名を表示するラベル
	public UILabel					rareLabel;				///< レアラベル
	public NorvaLixHpAnimation		hpAnimation;
	public Transform				offsetTransform;		///< 位置調整用のTransform
	/// <summary>
	/// Thresholds compared with levelDifference in Init: the low color covers Low &lt;= d &lt;
	/// High, and the high color covers d &gt;= High.
	/// </summary>
	public int						lvDifferenceLow;
	public Color					colorLvDifferenceLow;
	public int						lvDifferenceHigh;
	public Color					colorLvDifferenceHigh;
	public Color					colorThirdForce = Color.green;
	
	/// <summary>
	/// Mirrors the current visibility; Show only reacts to a change against this flag.
	/// </summary>
	private bool					isDisp			= true;				///< 表示フラグ
	/// <summary>
	/// Time.time deadline for a timed display; 0 means no deadline, and Update ignores values of
	/// 0.1 or less.
	/// </summary>
	private float					dispEndTime		= 0.0f;
	
	public Transform				myTransform;									///< 自分のtransform
	public GameObject				myGameObject;									///< 自分のGameObject
	
	public Transform				hpSliderTransform;
	public Transform				labelObjectTransform;
	public Transform				messageBoardTransform;
	
	public NorvaLixController2 myBattleController{
		get;private set;
	}
	// アタリ外し減少ウィンドウパネルを表示しない場合がある（1段階目及び2段階目のボス用で、ユーザーが対象にアタリを当てていない場合）
	[SerializeField] private GameObject objectNoDamageIcon;
	
	// 攻撃力・防御力の減少・上昇アニメーションコントローラの参照
	[SerializeField] private NorvaLixAttributeUpDown attributeUpDown;
	
	/// <summary>
	/// 起動時に実行
	/// </summary>
	void Awake ()
	{
		myTransform 		= transform;
		myGameObject		= gameObject;
		isDisp				= true;
	}
	
	void Update()
	{
		// At the deadline, a display whose controller is a player controller that is shooting
		// stays visible: Show(true, 0) finds it already shown and only clears the deadline. Any
		// other display is hidden, which also clears the deadline.
		if(isDisp && dispEndTime > 0.1f && Time.time >= dispEndTime)
		{
			BriterenPlayerBattleController2 playerBC = myBattleController as BriterenPlayerBattleController2;
			if(playerBC && playerBC.IsShot())
			{
				Show(true, 0.0f);
			}
			else
			{
				Show(false, 0.0f);
			}
		}
	}
	
	
		 		  
	/// <summary>
	/// キャラクター名、HPバーをセットする
	/// </summary>
	/// <param name="name">表示する名前</param>
	/// <param name="htype">HPバーのタイプ</param>
	/// <param name="disp">表示･非表示</param>
	/// <param name="rare">レアの種類</param>
	/// <param name="levelDifference">レベル差(プレイヤのレベル-敵のレベル)</param>
	/// <param name="attrType">属性</param>
	public void Init(int bcID,string name, HpType htype, bool disp, byte rare, int levelDifference, NorvaLix.AttributeType attrType)
	{
		if(string.IsNullOrEmpty(name))
		{
		}
		else
		{
			SetName(name);
		}

		if( rare == (byte)RareType.None )
		{
			EnableRare( false );
		}
		else
		{
			EnableRare( true );
			SetRare( GetRareText( rare ) );
		}

		if(hpAnimation)
		{

			// Scaled width of the name label, truncated to an int, passed on so the bar can be
			// laid out next to the name.
			int nameW	= (int)(nameLabel.transform.localScale.x*nameLabel.relativeSize.x);
			
			// Bar width by type: Player and ThirdForce keep 80, Enemy 100, Boss 150, BossMVP 200.
			float w = 80.0f;
			switch(htype)
			{
				case HpType.Enemy:		w = 100.0f;		break;
				case HpType.Boss:		w = 150.0f;		break;
				case HpType.BossMVP:	w = 200.0f;		break;
			}
			hpAnimation.Init(nameW, w, attrType);
		}
		
		if(objectNoDamageIcon != null)
		{
			// Hidden by default; only the ThirdForce branch below turns it back on.
			objectNoDamageIcon.gameObject.SetActive(false);

		}
		
		if(htype == HpType.ThirdForce)
		{
			// hpバー削除
			if(hpAnimation != null)
			{
				hpAnimation.gameObject.SetActive(false);
			}
			// 色変え
			if(nameLabel != null)
			{
				nameLabel.color = colorThirdForce;
			}
			// アタリ外し有無に応じてアイコン変え
			if(objectNoDamageIcon != null)
			{
				objectNoDamageIcon.gameObject.SetActive(true);
				// 敵の名前長に合わせて位置調整
				if(!string.IsNullOrEmpty(name))
				{
					// Only names longer than four characters shift the icon, 12.5 units left per
					// extra character, e.g. a 6-character name gives 2 * -12.5 = -25. The shift is
					// added to the icon's current local position.
					int deltaNameLength = name.Length - 4;
					if( deltaNameLength < 0 )
					{
						deltaNameLength = 0;
					}
					float offsetX = deltaNameLength * (-12.5f);
					Vector3 tmpPos = objectNoDamageIcon.transform.localPosition;
					tmpPos.x += offsetX;
					objectNoDamageIcon.transform.localPosition = tmpPos;
				}
			}
		}
		else if(htype != HpType.Player)
		{
			// White is kept when levelDifference is below lvDifferenceLow.
			Color	col	= Color.white;

			if(levelDifference >= lvDifferenceHigh )
			{
				col = colorLvDifferenceHigh;
			}
			else if(levelDifference >= lvDifferenceLow
			   && levelDifference < lvDifferenceHigh)
			{
				col	= colorLvDifferenceLow;
			}

			if(nameLabel != null)
			{
				nameLabel.color = col;
			}
		}
		
		// The controller has to be bound here, before the Show call at the end, because Show
		// notifies it.
		myBattleController = GoeSkillPoolManager.Instance.GetBattleController(bcID);
		if(NorvaLixManager.Instance.IsAttributeBattle() == false)
		{
			attributeUpDown.myGameObject.SetActive(false);
		}
		else
		{
			// EnableRare ran earlier in this call, so a visible rare label pushes the attribute
			// indicator up 40 units to clear it.
			Vector3 offset = Vector3.zero;
			if(rareLabel.gameObject.activeInHierarchy){
				offset.y = 40.0f;
			}
			attributeUpDown.Init(myBattleController, offset);
		}
		
		Show(disp, 0.0f);
		
	}
	
	// NorvaLixManager.OnHeroSwitch から呼び出し
	public void ReInit(NorvaLixController2 bc)
	{
		// A null controller leaves the display untouched; otherwise the name (if non-empty), the
		// defensive attribute and the attribute indicator are refreshed, using the same 40-unit
		// offset rule as Init.
		if (bc != null) 
		{
			myBattleController = bc;
			string name = myBattleController.GetCharacterName();
			if(!string.IsNullOrEmpty(name))
			{
				SetName(name); // 名前更新
			}
			
			hpAnimation.SetAttribute(myBattleController.GetDefAttribute()); // 属性更新
			
			Vector3 offset = Vector3.zero;
			if(rareLabel.gameObject.activeInHierarchy)
			{
				offset.y = 40.0f;
			}
			attributeUpDown.Init(myBattleController, offset);
		}		
	}
	
	
	/// <summary>
	/// HPバーの表示量を制御
	/// </summary>
	/// <param name="percent">HPの割合（1.0で満タン）</param>
	public void SetHp(float percent, bool immediate)
	{
		if(hpAnimation)
		{
			// Immediate snaps the bar to the new value; otherwise it eases out toward it.
			if(immediate)
			{
				hpAnimation.SetHp(percent, NorvaLixHpAnimation.AnimeType.None);
			}
			else
			{
				hpAnimation.SetHp(percent, NorvaLixHpAnimation.AnimeType.EaseOut);	
			}
			
		}
	}
	
	
	/// <summary>
	/// HPバーを点滅する
	/// </summary>
	public void FlashHp()
	{
		if(hpAnimation)
		{
			hpAnimation.FlashHp();
		}
	}
	
	/// <summary>
	/// キャラクター名の更新
	/// </summary>
	/// <param name="hpname">表示する名前</param>
	public void SetName(string hpname)
	{
		if(nameLabel)
		{
			nameLabel.text = hpname;
		}
	}
	
	
	/// <summary>
	/// レアラベルの有効化
	/// </summary>
	/// <param name="flag">レアを有効だったらtrue</param>
	public void EnableRare( bool flag )
	{
		if(rareLabel)
		{
			rareLabel.gameObject.active = flag;
		}
	}


	/// <summary>
	/// レアラベルのテキストをセットする
	/// </summary>
	/// <param name="hpRare">表示するテキスト</param>
	public void SetRare( string hpRare )
	{
		if(rareLabel)
		{
			rareLabel.text = hpRare;
		}
	}

	
	
	/// <summary>
	/// Hpバーの表示･非表示をチェック
	/// </summary>
	/// <returns>表示ならtrue,非表示ならfalse</returns>
	public bool CheckDisp()
	{
		return isDisp;
	}
	
	
	/// <summary>
	/// Hpバーの表示･非表示を制御
	/// </summary>
	/// <param name="sw">表示する原であればtrue</param>
	/// <param name="dispTime">表示し続ける時間</param>
	public void Show(bool sw, float dispTime)
	{
		// Panel and notification work runs only on a real visibility change; a repeat request for
		// the current state just updates the deadline below, or does nothing when hiding an
		// already hidden display.
		if(sw != isDisp)
		{
			isDisp = sw;
			
			// The deadline only moves later: shown at time 10 for 3 seconds gives 13, and a later
			// request at 11 for 1 second (12) keeps 13. A dispTime of 0.1 or less clears it, so
			// the display stays until told otherwise.
			if(dispTime > 0.1f)
			{
				float dispEnd = Time.time+dispTime;
				if(dispEnd > dispEndTime)
				{
					dispEndTime = dispEnd;
				}
			}
			else
			{
				dispEndTime = 0.0f;
			}
			
			if(isDisp)
			{
				if(panel)
				{
					panel.enabled = true;
				}
				else
				{
					// Without a panel, visibility is done by position: zero here, and y -1000 when
					// hidden.
					offsetTransform.localPosition = Vector3.zero;
				}
				
				// 再表示時にoffsetTransform.localPositionを設定しなおす。
				if ( NorvaLixManager.Instance.NowShotPlayer )
				{
					Vector3 pos = offsetTransform.localPosition;
					if ( myBattleController.GetID() == NorvaLixManager.Instance.NowShotPlayer.GetID() )
					{
						pos.z = -10.0f;
					}
					else
					{
						pos.z = 0.0f;
					}
					offsetTransform.localPosition = pos;
				}
				
				// The bound controller is told of each show and hide; a null myBattleController
				// throws here.
				myBattleController.NotifyShowHPGUI();
			}
			else
			{
				if(panel)
				{
					panel.enabled = false;
				}
				else
				{
					offsetTransform.localPosition = new Vector3(0.0f, -1000.0f, 0.0f);
				}
				
				myBattleController.NotifyHideHPGUI();
			}
		}
		else if(isDisp)
		{
			if(dispTime > 0.1f)
			{
				float dispEnd = Time.time+dispTime;
				if(dispEnd > dispEndTime)
				{
					dispEndTime = dispEnd;
				}
			}
			else
			{
				dispEndTime = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// 表示されているキャラクターの情報を更新する
	/// </summary>
	public void UpdateCharacterInfo()
	{
		// Does nothing until Init or ReInit has bound a controller; called every LateUpdate by the
		// manager for displays in an active mode.
		if(myBattleController == null)
		{
			return;
		}
		
		NorvaLixController2 bc = myBattleController;

		// Non-immediate, so frame-by-frame HP changes animate with ease-out.
		float hpPercent = bc.GetHpPercent();
		SetHp(hpPercent, false);	
			
		Vector3 hpPoint = bc.GetHpPoint();
		
		// 属性崩壊の処理
		GoeBuff2 attrBreakBuff  = bc.GetBuff(NorvaLix.BuffType.AttributeBreak);
		if(attrBreakBuff == null)
		{
			SetBreakAttribute(false);
		}
		else
		{
			// The buff's remaining turns are shown as the icon's count.
			SetBreakAttribute(true, attrBreakBuff.restTurn);
		}
		
		// アンデッド判定
		bool isUndead = bc.CheckFeature(NorvaLix.UnitFeature.Undead);
		if(isUndead)
		{
			SetUndead(true);
		}
		else
		{
			SetUndead(false);
		}
		
		// クリティカル減少
		SetReduceCritical(bc.IsReduceCritical());
		
		// Damage reflection is shown only for non-player units; players always have it off.
		if(bc.myUnitType != NorvaLix.UnitType.Player)
		{
			GoeBuff2 reflectBuff  = bc.GetBuff(NorvaLix.BuffType.DamageReflect);
			if(reflectBuff == null)
			{
				SetDamageReflect(false);
			}
			else
			{
				SetDamageReflect(true);
			}
		}
		else
		{
			SetDamageReflect(false);
		}

		// Non-immediate, unlike the manager's Init, which pushes the revival count at once.
		UpdateRevivalCounter(bc, false);
		
		// CanViewATFieldCounter also writes the field count into hpAnimation when it returns true.
		bool isShow = CanViewATFieldCounter(bc, hpAnimation);
		hpAnimation.ShowATFieldCounter(isShow);

		// 上位ランク
		NorvaLix.BattleRankType rankType = NorvaLixManager.Instance.GetBattleRankType();
		// In Ultimate rank, a changed state of type ToStrong or ToWeak calls ReInit on every
		// update while changedState stays true.
		if( rankType == NorvaLix.BattleRankType.Ultimate )
		{
			SetChangeState(bc.changedState, bc.changeType);
			if(bc.changeType == NorvaLix.ChangeStateType.ToStrong
			|| bc.changeType == NorvaLix.ChangeStateType.ToWeak)
			{
				// 能力が変化した時は名前やレアも変化したので、ReInitして更新
				if( bc.changedState == true )
				{
					ReInit( bc );
				}
			}
		}
	}

	/// <summary>
	/// 左右に表示しているステージ情報部分のオフセットの調整
	/// </summary>
	/// <param name="width"></param>
	public void SetStageInfoAdjust( float width)
	{
		
		// The slider position is the reference for both other transforms, so nothing moves without
		// it.
		if( hpSliderTransform == null )
		{
			return;
		}
		
		if(labelObjectTransform)
		{
			Vector3 labelPos = labelObjectTransform.localPosition;
			// Each target keeps its y and z and is placed width units left of the slider, e.g.
			// slider x 100 and width 30 give x 70.
			labelPos.x = hpSliderTransform.localPosition.x - width;
			labelObjectTransform.localPosition = labelPos;
		}
		
		if(messageBoardTransform)
		{
			Vector3 messagePos = messageBoardTransform.localPosition;
			messagePos.x = hpSliderTransform.localPosition.x - width;
			messageBoardTransform.localPosition = messagePos;
		}

	}
	
	public string GetRareText( byte rare )
	{
		// Stays 0 for None and for any byte outside the enum, and the text lookup still runs with
		// that ID.
		int textID = 0;
		RareType	rt	=	(RareType)rare;
		switch(rt)
		{
		case RareType.None 			: 		break;										
		case RareType.Rare 			: 		textID = 500000001;		break;
		// Cases without a break fall through and share the next ID: Boss with ZakoBoss, ExBoss and
		// MVPBoss with RaidBoss, TreasureBox with Undead.
		case RareType.Boss 			: 					
		case RareType.ZakoBoss		: 		textID = 500000002;		break;
		case RareType.ExBoss		: 					
		case RareType.MVPBoss		: 					
		case RareType.RaidBoss		:		textID = 500000003;		break;
		case RareType.TreasureBox	: 					
		case RareType.Undead		:		textID = 500000004;		break;
		}
		return GoeDataTableManager.Instance.GetText(textID);
	}
	
	// アンデッド表示状態を設定する
	public void SetUndead(bool enable)
	{
		if(hpAnimation)
		{
			hpAnimation.SetUndead(enable);
		}		
	}
	
	// 被ダメージ反射状態を設定する
	public void SetDamageReflect(bool enable)
	{
		if(hpAnimation)
		{
			hpAnimation.SetDamageReflect(enable);
		}
	}
	
	// 変身状態を設定する
	public void SetChangeState(bool enable, NorvaLix.ChangeStateType type)
	{
		if(hpAnimation)
		{
			hpAnimation.SetChangeState(enable, type);
		}
	}
	
	// 属性崩壊状態を設定する
	public void SetBreakAttribute(bool enable, int count = 0)
	{
		if(hpAnimation)
		{
			hpAnimation.SetAttributeBreakIcon(enable, count);
		}		
	}
	
	//クリ減少状態を設定する
	private void SetReduceCritical( bool enable )
	{
		if( hpAnimation != null )
		{
			hpAnimation.SetReduceCritical( enable );
		}
	}
	
	/// <summary> 蘇生使用回数を更新する。 </summary>
	/// <param name="battleController"> NorvaLixController2 にアタッチされているバトルコントローラに処理させたい場合に渡してください。 </param>
	/// <param name="immediate"> すぐに回数を反映するかどうか。 </param>
	public void UpdateRevivalCounter(NorvaLixController2 battleController, bool immediate)
	{
		if(battleController == null || hpAnimation == null) 
		{
			return;
		}
		
		GoeReviveController reviveController = battleController.GetReviveController();
		// Without a revive controller the revival display is left as it was.
		if(reviveController != null)
		{
			hpAnimation.SetRevivalObject(true, reviveController.SpriteRevivalType);
			hpAnimation.SetRevivalNumber(reviveController.CurrentRevivalCount, immediate);
		}
	}
	
	/// <summary> ATFIELDを表示できるかどうか </summary>
	public bool CanViewATFieldCounter(NorvaLixController2 bc, NorvaLixHpAnimation battleHpAnimation)
	{
		if(bc == null) return false;

		if(battleHpAnimation == null) return false;
		
		int fieldCount = 0;
		// An Enemy unit counts only if it is one of the two enemy controller types checked below;
		// every other unit type takes the player path.
		if(bc.myUnitType == NorvaLix.UnitType.Enemy)
		{
			BriterenEvaEnemyBattleController enemyBattleController = bc as BriterenEvaEnemyBattleController;
			if(enemyBattleController == null) 
			{
				BriterenEva9thEnemyBattleController thEnemyBattleController = bc as BriterenEva9thEnemyBattleController;
				if(thEnemyBattleController == null)
				{
					return false;
				}
				else
				{
					fieldCount = thEnemyBattleController.ATFieldSystem.FieldCount;
				}
			}
			else
			{
				fieldCount = enemyBattleController.ATFieldSystem.FieldCount;
			}
		}
		else
		{
			BriterenEvaPlayerBattleController playerBattleController = bc as BriterenEvaPlayerBattleController;
			// A player controller with DisabledATFieldNeutralize set shows no counter.
			if(playerBattleController == null || playerBattleController.DisabledATFieldNeutralize) 
			{
				return false;
			}
			else
			{
				fieldCount = playerBattleController.ATFieldSystem.FieldCount;
			}
		}
		// The count is written only on the path that returns true.
		battleHpAnimation.SetATFieldCount(fieldCount);
		return true;
	}
}
