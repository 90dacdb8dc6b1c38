/*
 * Drives one battle HP gauge and the status icons around it. Init sets the name width, bar width,
 * attribute sprites and icon positions, in that order. SetHp records a target percent, and Update
 * then moves the displayed percent toward it by easing or by a linear drain, writing the result
 * into the slider. Right-side buff icons are shown or hidden from a buff list and laid out in a
 * row by active order. Left-side icons are sorted by priority once and restacked vertically every
 * frame. The other setters toggle individual state objects: attribute break, undead, reflect,
 * status change, revival, AT field and critical reduction.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaLix;

public class NorvaLixHpAnimation : MonoBehaviour {
	
	public BriterenSkillManager2					skillManager;
	
	public UISlider 						hpSlider;
	
	public Transform						hpBackground;
	public Transform						hpForeground;
	
	public UISlicedSprite					hpSlicedSprite;
	
	public UISprite							attributeIconSprite;
	
	public GameObject						attributeBreakRoot;
	public UISprite							attributeBreakSprite;
	[SerializeField]
	TweenScale								attrBreakTweenScale;
	bool									attrBreakTweening = false;
	public UILabel							attributeBreakCount;

	//右側アイコン関連
	[SerializeField]
	Transform								rightSideIconRoot;
	[SerializeField]
	Vector3									rightSideIconIntervalPosition = Vector3.zero;
	[SerializeField]
	List<RightSideIcon>						rightSideIcons = new List<RightSideIcon>();

	//左側アイコン関連(上から)
	[SerializeField]
	Transform								leftSideIconRoot;
	[SerializeField]
	LeftSideObject[]						leftSideIconObjects;

	//不死身状態を表現するゲームオブジェクト
	[SerializeField]
	GameObject								undeadObject;
	
	//ダメージ反射状態を表現するゲームオブジェクト
	[SerializeField]
	GameObject								reflectObject;

	//ステータス変化状態を表現するゲームオブジェクト
	[SerializeField]
	GameObject								changeStateObject;
	[SerializeField]
	UISprite								changeStateSprite;

	//蘇生状態を表現するゲームオブジェクト
	[SerializeField]
	GameObject								revivalObject;
	//残りの蘇生回数を表現するゲージ
	[SerializeField]
	GoeNumberAnimationGUI					revivalNumber;
	//蘇生演出用スプライト
	[SerializeField]
	GameObject								spriteRevival01;
	[SerializeField]
	GameObject								spriteRevival02;
	[SerializeField]
	GameObject								spriteRevival03;
	[SerializeField]
	GameObject								spriteRevival04;
	[SerializeField]
	GameObject								spriteRevival05;
	[SerializeField]
	float									revivalNumberSpeed = 0.5f;

	//ATフィールド状態を表現するゲームオブジェクト
	[SerializeField]
	GameObject								ATFieldObject;
	//残りのATフィールド回数を表現するゲージ
	[SerializeField]
	GoeNumberAnimationGUI					ATFieldNumber;
	//ATフィールド演出用スプライト
	[SerializeField]
	UISprite								spriteATField;

	//スキル効果：クリティカルダメージ抑制
	[SerializeField]
	GameObject								reduceCriticalObject;


	public Transform						myTransform;
	/// <summary>
	/// Lets OnAwake run its reset only once, even if it is reached more than once.
	/// </summary>
	public bool								finAwake = false;

	/// <summary>
	/// Vertical step between stacked left-side icons, used by AdjustLeftSideIconPosition.
	/// </summary>
	const	float							LeftSideVerticalSpace	= 52.0f;			//縦に並ぶアイコン同士の距離

	const	float							ADJUST_UNDEAD_X_NORMAL	= -19.0f;			//ADJUST_LEFT_SIDE_X_NORMALの距離 + α
	const	float							ADJUST_UNDEAD_X_TECH	= -29.0f;			//ADJUST_LEFT_SIDE_X_NORMALの距離 + α
	const	float							ADJUST_REFLECT_X_NORMAL	= -19.0f;			//ADJUST_LEFT_SIDE_X_NORMALの距離 + α
	const	float							ADJUST_REFLECT_X_TECH	= -29.0f;			//ADJUST_LEFT_SIDE_X_NORMALの距離 + α
	const	float							ADJUST_REFLECT_X_WITH_UNDEAD = -45.0f;	//不死身とダメージ反射が重態した場合の調整値
	const	float							ADJUST_CHANGE_STATE_Y	= 57.0f;			//一つ下に下げる場合に使用

	const	string							SPRITE_NAME_ATTACK_UP	= "ic_attack_up";	//攻撃力アップ用スプライト名
	const	string							SPRITE_NAME_DEF_UP		= "ic_defense_up";	//防御力アップ用スプライト名
	const	string							SPRITE_NAME_AT_FIELD	= "ic_eva_at";		//ATフィールド用スプライト名

	/// <summary>
	/// nowHpPercent is the target value and nowDispPercent is what the slider currently shows; both
	/// are in 0..1.
	/// </summary>
	float									nowHpPercent	= 1f;
	float									nowDispPercent	= 1f;
	public enum AnimeType {
		None,	//即汁
		Linear,	//直線で増減
		EaseOut,//Ease 1回
	};
	/// <summary>
	/// None means no HP animation is pending, so Update skips the slider work.
	/// </summary>
	AnimeType								hpAnime			= AnimeType.None;

	/// <summary>
	/// Must be set before SetHpWidth and InitializeLeftSideIconPosition, because both use it for
	/// layout.
	/// </summary>
	int										nameLabelWidth;						//名前プレート横幅


	void Awake() {
		OnAwake();
	}
	
	void OnAwake() {
		
		if(finAwake) return;

		nowHpPercent = 1f;
		nowDispPercent = 1f;

		hpAnime = AnimeType.None;

		SetAttributeBreakIcon(false);
		SetUndead(false);
		SetChangeState(false, ChangeStateType.None);
		
		finAwake = true;
	}

	public void Init(int nameWidth, float hpWidth, AttributeType attrType) {
		// The order matters: the name width is used by SetHpWidth and by the left icon layout.
		// SetHp(1) returns early when the target is already full.
		InitializeRightSideIcons();
		SetNameLabelWidth(nameWidth);
		SetHpWidth(hpWidth, true);
		SetAttribute(attrType);
		InitializeLeftSideIconPosition();
		SetHp(1.0f, AnimeType.None);
	}
	
	void Update() {
		
		
		//アニメーション
		if(hpAnime != AnimeType.None) {
			float	hpSpd = 1f;
			switch(hpAnime) {
				case AnimeType.EaseOut:
					// The ease factor is 3 times the frame time, clamped to 0.01..1. At 60 fps it
					// is about 0.05, so each frame closes about 5% of the remaining gap.
					hpSpd = 3f * Time.deltaTime;
					hpSpd = Mathf.Clamp(hpSpd, 0.01f, 1.0f);
					nowDispPercent = Mathf.Lerp(nowDispPercent, nowHpPercent, hpSpd);
					break;
				case AnimeType.Linear:
					hpSpd = 3f * Time.deltaTime;
					// Drains 3 units per second, so a full bar empties in about a third of a
					// second. When the target is above the shown value, Max returns the target and
					// the bar jumps straight to it.
					nowDispPercent = Mathf.Max(nowDispPercent - hpSpd, nowHpPercent);
					break;
			}
			
			//チェック
			if(nowHpPercent <= 0f && nowDispPercent < 0.03f) {
				nowDispPercent = 0f;
			}
			
			//終わった場合の調整
			if(Mathf.Approximately(nowHpPercent, nowDispPercent)) {
				// Ends the animation once the shown value matches the target within float
				// tolerance.
				hpAnime = AnimeType.None;
			}
			
			//スライダーの値更新
			if(hpSlider) {
				hpSlider.sliderValue = AdjustSliderValue(nowDispPercent);
			}
			
			
		}

		// Runs every frame, even without an HP animation, so the left-side stack follows icons
		// that are switched on or off elsewhere.
		AdjustLeftSideIconPosition();		//左側アイコン表示位置調整
	}



	//HP余白なし幅
	public void SetHpWidth(float width, bool center) {
		
		
		// Widths below 1 are ignored and leave the layout unchanged.
		if(width < 1f) {
			return;
		}

		//スライダー変更
		float myscale=1;
		if(hpSlider) {
			Vector2	size = hpSlider.fullSize;
			size.x = width;
			hpSlider.fullSize = size;
			
			// The foreground is scaled by the current slider value. For example, a width of 200 at
			// value 0.5 gives a foreground width of 100.
			myscale = hpSlider.sliderValue;
		}
		
		//位置補正
		if(myTransform && center) {
			Vector3	pos = myTransform.localPosition;
			// Shifts the gauge left by half its scaled width so it is centered on the parent. For
			// example, a width of 200 at scale 1 gives x = -100.
			pos.x = -width * 0.5f * myTransform.localScale.x;
			myTransform.localPosition = pos;
		}
		
		//スケール操作
		if(hpBackground) {
			Vector3	size = hpBackground.localScale;
			size.x = width;
			hpBackground.localScale = size;
		}
		if(hpForeground) {
			Vector3	size = hpForeground.localScale;
			size.x = width * myscale;
			hpForeground.localScale = size;
		}
		
		if(rightSideIconRoot) {
			Vector3	pos = rightSideIconRoot.localPosition;
			// Icons sit at the bar's end when the bar is wider than the name. Otherwise they use
			// the midpoint: width 100 with name 160 gives 50 + 80 = 130.
			if (width > nameLabelWidth) {
				pos.x = width;
			} else {
				pos.x = width * 0.5f + nameLabelWidth * 0.5f;
			}
			rightSideIconRoot.localPosition = pos;
		}

		//右側アイコン表示位置調整
		AdjustRightSideIconPosition();
	}

	
	
	
	public void SetHp(float percent, AnimeType atype) {
		
		//差があるか確認する
		percent = Mathf.Clamp(percent, 0.0f, 1.0f);
		// The percent is clamped to 0..1 first. An unchanged target leaves any running animation
		// as it is.
		if(Mathf.Approximately(nowHpPercent, percent)) {
			return;
		}
		
		//スライダー更新
		if(atype == AnimeType.None) {
			// Immediate mode sets both values and the slider and cancels any running animation.
			nowHpPercent = percent;
			nowDispPercent = percent;
			
			if(hpSlider) {
				hpSlider.sliderValue = AdjustSliderValue(percent);
			}
			hpAnime = AnimeType.None;
		} else {
			// Only the target changes here; Update moves the display toward it using the given
			// mode.
			nowHpPercent = percent;
			hpAnime = atype;
		}
	}
	public void FlashHp() {
		
		// Ends any animation by showing the target value at once.
		nowDispPercent = nowHpPercent;
		if(hpSlider) {
			hpSlider.sliderValue = AdjustSliderValue(nowDispPercent);
		}
		
		hpAnime = AnimeType.None;
	}
	public void SetAttribute(AttributeType attr) {
		// The two switches pick different numbers, with Multi giving 5 for the bar and 4 for the
		// icon. For example, Choki gives "zga_bar_02" and "zicon_s_02". None, or any value not
		// listed, uses 0 and hides the icon.
		int		num=0;
		switch (attr) {
			case AttributeType.None:	num = 0;	break;
			case AttributeType.Goo:		num = 1;	break;
			case AttributeType.Choki:	num = 2;	break;
			case AttributeType.Par:		num = 3;	break;
			case AttributeType.Multi:	num = 5;	break;
		}
		hpSlicedSprite.spriteName = "zga_bar_0" + num;

		switch (attr) {
			case AttributeType.None:	num = 0;	break;
			case AttributeType.Goo:		num = 1;	break;
			case AttributeType.Choki:	num = 2;	break;
			case AttributeType.Par:		num = 3;	break;
			case AttributeType.Multi:	num = 4;	break;
		}
		if(num == 0) {
			attributeIconSprite.enabled = false;
		} else {
			attributeIconSprite.enabled = true;
			attributeIconSprite.spriteName = "zicon_s_0"+num;
		}
	}

	public void TweenAttributeBreakIcon() {
		// Reset before Play makes the scale tween restart from its beginning.
		attrBreakTweenScale.Reset();
		attrBreakTweenScale.Play(true);
	}

	public void SetAttributeBreakIcon(bool enable, int count = 0 ) {

		if (attributeIconSprite == null) return;
		// When the attribute icon is hidden, as for the None attribute, the break icon is left
		// untouched.
		if (attributeIconSprite.enabled == false) return;

		if (attributeBreakSprite == null) return;

		//属性壊れアイコンON/OFF
		attributeBreakRoot.SetActive(enable);

		//数表示
		if (enable) {
			attributeBreakCount.text = count.ToString();
			// Count updates while the icon is already shown do not restart the scale tween; only
			// the first enable plays it.
			if (attrBreakTweening == false) {
				attrBreakTweening = true;
				TweenAttributeBreakIcon();
			}
		} else {
			attrBreakTweening = false;
			attrBreakTweenScale.enabled = false;
			attributeBreakCount.text = string.Empty;
		}
	}

	//右側アイコン表示位置調整
	void AdjustRightSideIconPosition() {
		//アクティブになっているアイコンだけ表示位置をずらす
		int	offsetCount = 0;
		// Inactive icons leave no gap. For example, with an interval of (30,0,0) and the second of
		// three icons inactive, the others get x = 0 and 30.
		for (int i = 0; i < rightSideIcons.Count; ++i) {

			if (rightSideIcons[i].IsActive()) {
				rightSideIcons[i].SetLocalPosition(rightSideIconIntervalPosition * offsetCount);
				++offsetCount;
			}
		}
	}

	//左側アイコン表示位置の初期化
	void InitializeLeftSideIconPosition() {

		//念のため初期化(拡張設定によっては適切な位置に更新しないと左ずれを起こしてしまう)
		const int WHITE_SPACE = 50;
		// For example, a name width of 160 gives x = 50 - 80 = -30, or -40 in an attribute battle.
		float xPos = WHITE_SPACE - (nameLabelWidth * 0.5f);

		//属性バトルだったら更に10ピクセル左にずらす
		if (NorvaLixManager.Instance.IsAttributeBattle()) {
			xPos -= 10;
		}

		var pos = leftSideIconRoot.transform.localPosition;
		pos.x = xPos;
		leftSideIconRoot.transform.localPosition = pos;

		// The sort runs before Init so the array order matches priority for the per-frame
		// stacking; Init deactivates every root.
		System.Array.Sort(leftSideIconObjects, LeftSideObject.Compare);
		for (int i = 0; i < leftSideIconObjects.Length; ++i) {
			leftSideIconObjects[i].Init();
		}
	}

	//左側アイコン表示位置調整
	void AdjustLeftSideIconPosition() {

		//アクティブなアイコンを下から順に積み上げる
		int offsetCount = 0;
		// Walks the array in sorted order, so the lowest-priority active icon sits at y = 0 and
		// each further active icon goes 52 higher.
		for (int i = 0; i < leftSideIconObjects.Length; ++i) {
	
			var leftSideIconObject = leftSideIconObjects[i].rootObject;
	
			if (leftSideIconObject == null) {
				continue;
			}
			// Inactive roots are skipped, so the remaining icons close up the gap.
			if (!leftSideIconObjects[i].rootObject.activeInHierarchy) {
				continue;
			}

			var pos = leftSideIconObject.transform.localPosition;
			pos.y = LeftSideVerticalSpace * (offsetCount);
			leftSideIconObject.transform.localPosition = pos;
			offsetCount++;
		}
	}
	

	//不死身状態表現アイコンの有無
	public void SetUndead(bool enable) {

		if (undeadObject == null) {
			return;
		}

		undeadObject.SetActive(enable);
		Vector3 pos = undeadObject.transform.localPosition;
		undeadObject.transform.localPosition = pos;
	}

	public void SetReduceCritical(bool enable) {

		if (reduceCriticalObject != null) {
			reduceCriticalObject.SetActive(enable);
		}
	}



	//ダメージ反射状態表現アイコンの有無
	public void SetDamageReflect(bool enable) {

		if (reflectObject == null) {
			return;
		}

		reflectObject.SetActive(enable);
	}

	//ステータス変化表現アイコンの有無
	public void SetChangeState(bool enable, ChangeStateType type) {
		if (changeStateObject == null) {
			return;
		}

		changeStateObject.SetActive(enable);

		//非表示の場合は他の条件に影響しない
		if (!enable) {
			return;
		}

		string spriteName;
		switch (type) {
		case ChangeStateType.AttackUp:
			spriteName = SPRITE_NAME_ATTACK_UP;
			break;
		case ChangeStateType.DefUp:
			spriteName = SPRITE_NAME_DEF_UP;
			break;
		default:
			changeStateObject.SetActive(false);
			return;
		}

		changeStateSprite.spriteName = spriteName;
	}

	//残りの蘇生回数を表示
	public void SetRevivalNumber(int revivalCount, bool immediate) {
		// Negative counts are shown as 0.
		revivalCount = Mathf.Max(revivalCount, 0);
		if (revivalNumber != null) {
			// Immediate sets the number directly; otherwise it is animated at revivalNumberSpeed.
			if (immediate) {
				revivalNumber.SetNumber(revivalCount, true);
			}
			else {
				revivalNumber.SetNumberAnime1(revivalCount, revivalNumberSpeed, true);
			}
		}
	}

	//蘇生状態表現アイコンの有無
	public void SetRevivalObject(bool enable, GoeReviveController.SpriteRevivalTypes spriteRevivalType) {
		if (revivalObject != null) {
			revivalObject.SetActive(enable);
			// 位置も設定する
			// BattleSpriteの初回生成時に利用される
			if(enable) {
				var pos = revivalObject.transform.localPosition;
				// The object is placed left by the number label's scaled width.
				float width = revivalNumber.label.relativeSize.x * revivalNumber.myTransform.localScale.x;
				pos.x = -width;
				revivalObject.transform.localPosition = pos;

				// Each sprite is active only when the type equals its own enum value, so at most
				// one of the five is shown; all are hidden for any other type.
				if( spriteRevival01 != null)
				{
					spriteRevival01.SetActive(spriteRevivalType==GoeReviveController.SpriteRevivalTypes.HagarenEnemy);
				}
				if( spriteRevival02 != null)
				{
					spriteRevival02.SetActive(spriteRevivalType==GoeReviveController.SpriteRevivalTypes.FateBerserker);
				}

				if( spriteRevival03 != null)
				{
					spriteRevival03.SetActive(spriteRevivalType==GoeReviveController.SpriteRevivalTypes.KingdomHeroes);
				}

				if( spriteRevival04 != null)
				{
					spriteRevival04.SetActive(spriteRevivalType==GoeReviveController.SpriteRevivalTypes.Common);
				}

				if( spriteRevival05 != null)
				{
					spriteRevival05.SetActive(spriteRevivalType==GoeReviveController.SpriteRevivalTypes.SuperRobot);
				}

			}
		}
	}

	//残りのATF回数を表示
	public void SetATFieldCount(int atfCount) {
		atfCount = Mathf.Max(atfCount, 0);
		if (ATFieldNumber != null) {
			ATFieldNumber.SetNumber(atfCount, true);
		}

		// A count of zero or less also hides the AT field object.
		if (atfCount <= 0) {
			ShowATFieldCounter(false);
		}
	}

	//ATフィールド状態表現アイコンの有無
	public void ShowATFieldCounter(bool enable) {
		if (ATFieldObject == null) {
			return;
		}
		
		ATFieldObject.SetActive(enable);

		//非表示の場合は他の条件に影響しない
		if (!enable) {
			return;
		}
		
		spriteATField.spriteName = SPRITE_NAME_AT_FIELD;
	}

	public void SetNameLabelWidth(int width) {
		nameLabelWidth = width;
	}

	//右側アイコンの初期化処理
	public void InitializeRightSideIcons() {
		if (rightSideIcons == null) {
			return;
		}

		for (int i = 0; i < rightSideIcons.Count; ++i) {
			rightSideIcons[i].Init();
		}
	}

	//右側アイコンの状態更新
	public void UpdateRightSideIcon(List<GoeBuff2> buffs) {

		// A null list leaves every icon as it was.
		if (buffs != null) {

			//固定位置で表示されるアイコンとして、
			//指定されたバフの有無に応じてアイコンの表示/非表示を切り替える
			for (int i = 0; i < rightSideIcons.Count; ++i) {
				if (rightSideIcons[i] == null) {
					continue;
				}

				GoeBuff2 targetBuff = null;
				for (int j = 0; j < buffs.Count; ++j) {
					// The first buff with a matching type is used. Icons without a matching buff
					// are hidden, and the active ones are re-laid out after the loop.
					if (buffs[j].buffType == rightSideIcons[i].BuffType) {
						targetBuff = buffs[j];
						break;
					}
				}

				if (targetBuff != null) {
					rightSideIcons[i].Update(targetBuff);
				}
				else {
					rightSideIcons[i].Hide();
				}
			}

			//アクティブになっているアイコンだけ表示位置をずらす
			AdjustRightSideIconPosition();
		}
	}

	//HPバーの値を調整
	float AdjustSliderValue(float sliderValue) {
		// Values in the open range 0..0.01 are raised to 0.01, so a tiny remaining HP still shows
		// a sliver; exactly 0 stays empty.
		if (sliderValue > 0.0f && sliderValue < 0.01f) {
			return 0.01f;
		}
		return sliderValue;
	}



	[System.Serializable]
	class RightSideIcon
	{
		enum NumberDisplayType
		{
			None,				//数値を表示しない
			Value,				//数値を表示する
			ValueToPercent,		//数値をパーセントに直して表示する
			Repeat,				//重ねがけした回数を表示する
			Level,				//効果の強さを表示する
			RestTurn,			//効果の残りターンを表示する
		}



		//どのバフに反応するか
		[SerializeField]
		BuffType							m_BuffType;

		//アイコンのゲームオブジェクト
		[SerializeField]
		GameObject							m_GameObject;

		//数値を表示するための部品
		[SerializeField]
		GoeNumberAnimationGUI				m_NumberAnimationGUI;

		//数値の表示方法
		[SerializeField]
		NumberDisplayType					m_NumberDisplayType;

		//数値の後ろに表示する文字列を表示するラベル
		[SerializeField]
		UILabel								m_NumberSuffixLabel;

		//アイコンとして表示しているスプライト
		[SerializeField]
		UISprite							m_IconSprite;


		//アニメーション制御に使用するTransform
		Transform							m_Transform;

		//数値の元々のサイズ
		float								m_NumberFontSize = 28f;

		//数値アニメーションの速度
		[SerializeField]
		float								m_NumberAnimationSpeed = 0.5f;




		//プロパティ

		//参照するバフの種類
		public BuffType BuffType
		{
			get{ return m_BuffType; }
		}


		//公開メソッド

		//初期状態にする
		public void Init()
		{
			if (m_NumberAnimationGUI != null) {
				m_NumberAnimationGUI.SetNumber(0, true);

				// A limit is applied only when the buff type reports a positive maximum.
				int limitValue = GoeBuff2.GetMaxLimitValue(m_BuffType);
				if (limitValue > 0) {
					m_NumberAnimationGUI.SetLimitNumber(limitValue);
				}

				// The label's original x scale is cached, because Update multiplies the printed
				// text width by it.
				m_NumberFontSize = m_NumberAnimationGUI.label.transform.localScale.x;
			}

			Hide();
		}

		//アイコンの状態を更新
		public void Update(GoeBuff2 buff)
		{
			if (buff == null) {
				return;
			}

			//ゲームオブジェクトをアクティブにする
			if (m_GameObject != null) {
				if (!m_GameObject.activeSelf) {
					m_GameObject.SetActive(true);
				}
			}

			//数値の更新を行う
			if (m_NumberAnimationGUI != null) {
				long animationNumber = 0;
				switch (m_NumberDisplayType) {
					case NumberDisplayType.None:
						break;
					case NumberDisplayType.Value:
						// Casting to long drops the fraction.
						animationNumber = (long)buff.buffValue;
						break;
					case NumberDisplayType.ValueToPercent:
						// For example, 0.25 becomes 25, and 0.255 becomes 25.5, which truncates to
						// 25.
						animationNumber = (long)(buff.buffValue * 100.0f);	//百分率を考慮してかけ算してキャストする
						break;
					case NumberDisplayType.Repeat:
						animationNumber = buff.repeatCount;
						break;
					case NumberDisplayType.Level:
						animationNumber = buff.buffLevel;
						break;
					case NumberDisplayType.RestTurn:
						animationNumber = buff.restTurn;
						break;
				}

				// With None, the number still animates, but to 0.
				m_NumberAnimationGUI.SetNumberAnime1(animationNumber, m_NumberAnimationSpeed, true);
			}

			//数値の後ろに表示する文字列を表示するラベルを調整する
			if (m_NumberSuffixLabel != null) {
				Vector3 pos = m_NumberSuffixLabel.transform.localPosition;

				float iconWidth = 0;
				if (m_IconSprite != null) {
					// Half the icon's scaled width, since the icon's origin is at its center.
					iconWidth = (m_IconSprite.transform.localScale.x * m_IconSprite.relativeSize.x) * 0.5f;
				}

				float numberWidth = 0;
				if (m_NumberAnimationGUI != null) {
					Vector2 numSize = m_NumberAnimationGUI.label.font.CalculatePrintedSize(m_NumberAnimationGUI.nowNumber.ToString(), m_NumberAnimationGUI.label.supportEncoding, m_NumberAnimationGUI.label.symbolStyle);
					numberWidth = numSize.x * m_NumberFontSize;
				}

				//アイコンの幅と数値の幅から位置を決めている
				//それぞれのゲームオブジェクトの原点は真ん中にある
				pos.x = 3.0f + iconWidth + (numberWidth);

				// For example, a half icon width of 20 and a number width of 14 (0.5 × 28) place
				// the suffix at 3 + 20 + 14 = 37.
				m_NumberSuffixLabel.transform.localPosition = pos;
			}
		}

		//アイコンの表示を停止
		public void Hide()
		{
			if (m_GameObject != null) {
				if (m_GameObject.activeSelf) {
					m_GameObject.SetActive(false);
				}
			}
		}

		//アイコンの状態を返す
		public bool IsActive()
		{
			if (m_GameObject != null) {
				return m_GameObject.activeSelf;
			}
			return false;
		}

		//アイコンの表示位置を更新
		public void SetLocalPosition(Vector3 localPosition)
		{
			//キャッシュされていない場合は取得する
			if (m_Transform == null) {
				// The transform is looked up once and cached; with no GameObject it stays null and
				// the position is not set.
				m_Transform =  m_GameObject != null ? m_GameObject.transform : null;
			}

			if (m_Transform != null) {
				m_Transform.localPosition = localPosition;
			}
		}
	}


	[System.Serializable]
	public class LeftSideObject
	{
		public int priority;
		public GameObject rootObject;

		//優先度の低い順にソートを行う
		public static int Compare(LeftSideObject x, LeftSideObject y)
		{

			// Null entries, and entries without a rootObject, sort after valid ones; valid entries
			// are ordered by ascending priority through subtraction.
			if (x == null && y == null) {
				return 0;
			}
			if (x == null) {
				return 99;
			}
			if (y == null) {
				return -99;
			}
			if (x.rootObject == null && y.rootObject == null) {
				return 0;
			}
			if (x.rootObject == null) {
				return 99;
			}
			if (y.rootObject == null) {
				return -99;
			}
			return (x.priority - y.priority);
		}

		//アニメーションを行うUI部分の初期化
		public void Init()
		{
			if (rootObject == null) {
				return;
			}

			// Each left-side root starts inactive until another setter enables it.
			rootObject.SetActive(false);
		}

	}


}
