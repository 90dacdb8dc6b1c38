/*
 * Runs the battle result screen. Start fills in the player's name, coins and base attack/HP.
 * Update waits until resultScene reports its init is finished and all four icon controllers are
 * empty, then disables the buttons and starts nextAction once. getAllAction saves the base stats
 * into GoeDynamicStatusManager and starts startAllAction. That coroutine plays each controller's
 * getAllAction(true) one at a time, then the getAllAction(false) pass on all four together. A
 * touch during that sequence stops it, runs the false pass at once through startAllSkipAction and
 * marks the skip, which shortens nextAction's waits. nextAction then either plays the treasure
 * tween or starts resultScene.endAction.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixResultController : NorvaLixResultBase
{
	public NorvaLixResultScene resultScene;
	public GoeResultPlayerExpController expController;
	public GoeResultIconController weaponController;
	public GoeResultIconController acceController;
	public GoeResultIconController princeController;
	public GoeResultIconController princeAcceController;
	public NorvaLixRouletteIcon playerIcon;
	public UILabel playerNameLabel;
	public UILabel playerTitleNameLabel;
	public GoeNumberAnimationGUI playerCoinGUI;
	public float coinCountTime = 1.0f;
	public UITweener tweener;

	public GoeNumberAnimationGUI abilityAttack; //増えた攻撃力
	public GoeNumberAnimationGUI abilityHeart; //増えた体力

	private float addCoin;
	/// <summary>
	/// Counts controllers whose getAllAction returned true; getAllMessage decrements it, and each
	/// phase of startAllAction resets it to 0.
	/// </summary>
	private int semaphore = 0;
	/// <summary>
	/// Latch so getAllAction only runs once; inputTouchDownEvent also requires it before allowing a
	/// skip.
	/// </summary>
	private bool isGetAllAction = false;
	/// <summary>
	/// Latch so Update starts nextAction only once, even though IsEmpty stays true on later frames.
	/// </summary>
	private bool isNextAction = false;
	/// <summary>
	/// Set as soon as startAllAction begins; a touch can only skip after this.
	/// </summary>
	private bool skipPermit = false;
	/// <summary>
	/// Once set it never clears; it is passed to nextAction and returned by CheckSkip.
	/// </summary>
	private bool skipExpAnimation = false;

	private int playerPower = 0;
	private int playerHeart = 0;

	//Buttons
	public UISprite[]	ButtonImage;
	public BoxCollider[]	ButtonCollider;
	public UILabel[]	ButtonLabel;

	public GameObject	objExpRoute;
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps touches from reaching this handler
	/// while the object is disabled.
	/// </summary>
	private void OnEnable ()
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
	}
	
	private void OnDisable ()
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
	}

	void Start ()
	{
		NorvaLixResultManager resultManager = NorvaLixResultManager.Instance;
		playerNameLabel.text = resultManager.UserName;
		playerTitleNameLabel.text = string.Empty;
		// The title label is emptied and its whole hierarchy is hidden.
		playerTitleNameLabel.gameObject.SetActiveRecursively(false);
		playerCoinGUI.SetNumber( resultManager.UserCoin,true);
		InitPlayerAbility();

		ChangeScreenRotation();
	}

	//======================================================
	//画面回転が発生する度に呼ぶ
	//======================================================
	public void ChangeScreenRotation()
	{

	}
	
	/// <summary>
	/// While true, inputTouchDownEvent ignores touches, so the skip cannot start during the bank
	/// tutorial.
	/// </summary>
	private bool DrawBankTutorial = false;
	public void SetDrawBankTutorial(bool _state) { this.DrawBankTutorial = _state; }
	public bool GetDrawBankTutorial() { return this.DrawBankTutorial; }

	void Update ()
	{
		// インブラ開始前に呼ばれる（瞬間的にCurrentXX！＝Maxの表示が発生してしまう）
		if (!resultScene.FinishResultSceneInit)
		{
			return;
		}
		
		if (!isNextAction)
		{
			bool allEmpty = false;
			if (IsEmpty())
			{
				allEmpty = true;
			}

			if (allEmpty)
			{
				isNextAction = true;
				// Colliders are switched off before the transition so buttons cannot take touches
				// while nextAction runs.
				DispButton(false);
				StartCoroutine(nextAction(skipExpAnimation));
			}
		}
	}

	//=========================================================
	//スキップ、お宝獲得等のボタンが表示中にタッチ処理が
	//入力されてしまうのを防止するためにボタン表示を管理する
	//=========================================================
	public void DispButton(bool sw)
	{
		// Loops to ButtonImage.Length but indexes ButtonCollider, so ButtonCollider must be at
		// least as long; null entries are skipped and only the colliders are toggled.
		for (int i = 0;i < ButtonImage.Length;i++)
		{
			if (ButtonCollider[i])
			{
				ButtonCollider[i].enabled = sw;
			}
		}
	}
	
	//=========================================================
	//ステータス上昇初期化
	//battleInfoにプレイヤーの基本ステータス値を入れる。
	//=========================================================
	public void InitPlayerAbility()
	{
		GoeCharacterInfo	playerInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// With no player info, playerPower and playerHeart stay 0 and the labels are not touched.
		if (playerInfo == null)
		{
			return;
		}

		this.playerPower = playerInfo.charaAtk;
		this.playerHeart = playerInfo.charaHp;
		SetPlayerAbilityLabel(false);
	}

	//=========================================================
	//マスターボーナス攻撃力
	//bonus : ボーナスの実数
	//=========================================================
	public void AddMasterBonusAttack(int bonus)
	{
		// The bonus is added even when the label is missing, so a later SetPlayerAbilityLabel
		// still shows the total.
		this.playerPower += bonus;
		if (this.abilityAttack == null)
		{
			return;
		}
		abilityAttack.SetNumberAnime1(this.playerPower,0.5f,true);
	}

	//=========================================================
	//マスターボーナス体力
	//bonus : ボーナスの実数
	//=========================================================
	public void AddMasterBonusHeart(int bonus)
	{
		this.playerHeart += bonus;
		if (this.abilityHeart == null)
		{
			return;
		}
		this.abilityHeart.SetNumberAnime1(this.playerHeart,0.5f,true);
	}

	//=========================================================
	//プレイヤーの攻撃力、HPのアニメ無し上昇
	//anim : true(アニメさせる) false(アニメさせない)
	//=========================================================
	public void SetPlayerAbilityLabel(bool anim)
	{
		// Both labels must be assigned; if either is missing, neither is updated.
		if (this.abilityAttack == null || this.abilityHeart == null)
		{
			return;
		}

		if (anim)
		{
			abilityAttack.SetNumberAnime1(this.playerPower,0.5f,true);
			abilityHeart.SetNumberAnime1(this.playerHeart,0.5f,true);
		}
		else
		{
			abilityAttack.SetNumber(this.playerPower, true);
			abilityHeart.SetNumber(this.playerHeart, true);
		}
	}

	public void getAllAction ()
	{
		if (isGetAllAction)
		{
			return;
		}

		isGetAllAction = true;
		DispButton(false);
		// Clears the bonuses and stores the current playerPower and playerHeart in BfAtk and BfHp
		// before any controller animation runs.
		GoeDynamicStatusManager.Instance.AddbonusAtk = 0;
		GoeDynamicStatusManager.Instance.AddbonusHp = 0;
		GoeDynamicStatusManager.Instance.BfAtk = playerPower;
		GoeDynamicStatusManager.Instance.BfHp = playerHeart;
		// Started by name, so inputTouchDownEvent can stop it with
		// StopCoroutine("startAllAction"); Unity only stops string-started coroutines this way.
		StartCoroutine("startAllAction");
	}
	
	private IEnumerator startAllAction ()
	{
		skipPermit = true;

		// First phase runs sequentially: each controller's true pass must finish (IsAllAction
		// false) before the next controller starts, in the order weapon, acce, prince, prince
		// acce.
		if (weaponController.getAllAction(this, true))
		{
			semaphore++;
		}

		while (weaponController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		if (acceController.getAllAction(this, true))
		{
			semaphore++;
		}

		while (acceController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		if (princeController.getAllAction(this, true))
		{
			semaphore++;
		}

		while (princeController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		if (princeAcceController.getAllAction(this, true))
		{
			semaphore++;
		}

		while (princeAcceController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		// Second phase starts the false pass on all four in the same frame, then waits until every
		// controller is done.
		semaphore = 0;

		if (weaponController.getAllAction(this, false))
		{
			semaphore++;
		}
		
		if (acceController.getAllAction(this, false))
		{
			semaphore++;
		}
		
		if (princeController.getAllAction(this, false))
		{
			semaphore++;
		}

		if (princeAcceController.getAllAction(this, false))
		{
			semaphore++;
		}		

		while (weaponController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}
		
		while (acceController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}
		
		while (princeController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		while (princeAcceController.IsAllAction())
		{
			yield return new WaitForEndOfFrame();
		}

		semaphore = 0;
	}

	private IEnumerator startAllSkipAction ()
	{
		// Skip path: the false pass starts on all four at once, with no waiting between them.
		weaponController.getAllAction(this, false);
		acceController.getAllAction(this, false);
		princeController.getAllAction(this, false);
		princeAcceController.getAllAction(this, false);
		yield break;
	}
	
	private IEnumerator nextAction (bool skip)
	{
		//skipされていなければ、余韻をもたせるためにある程度待ってから、次のシーンにいく
		if (!skip)
		{
			yield return new WaitForSeconds(0.5f);
			while(IsAnimation())
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		else
		{
			yield return new WaitForSeconds(0.3f);
			while(IsAnimation())
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		//お宝獲得数が0より大きければtween発動してお宝獲得画面に遷移する
		if (NorvaLixResultManager.Instance.treasureBoxCount > 0)
		{
			startTween();
		}
		//お宝獲得数が0ならそのまま帰れる
		else
		{
			//move to map
			StartCoroutine(resultScene.endAction());
		}
	}

	private void startTween ()
	{
		NorvaLixResultManager resultManager = NorvaLixResultManager.Instance;
		// Set before the tween plays; NorvaLixResultManager.comit clears it.
		resultManager.isMovedTreasure = true;

		if (tweener)
		{
			tweener.Play(true);
		}
	}
	
	private void dialogMessage (NorvaLix.CallBackType Type)
	{
		// The dialog is removed first; the tween plays only when the callback type is OK.
		GoePopUpManager.Instance.RemoveDialog();
		if (Type == NorvaLix.CallBackType.OK)
		{
			if (tweener)
			{
				tweener.Play(true);
			}
		}
	}

	public override void getAllMessage()
	{
		// Pairs with each semaphore++ made in startAllAction.
		semaphore--;
	}
	
	public bool IsEmpty ()
	{
		// True only when all four icon controllers are empty; expController is not checked here.
		return weaponController.IsEmpty() && acceController.IsEmpty() && princeController.IsEmpty() && princeAcceController.IsEmpty(); 
	}
	
	public bool IsAnimation()
	{
		// Unlike IsEmpty, this also includes expController, so nextAction also waits for the exp
		// animation.
		if (expController.IsAnimation())
		{
			return true;
		}
		if (weaponController.IsAnimation())
		{
			return true;
		}
		if (acceController.IsAnimation())
		{
			return true;
		}
		if (princeController.IsAnimation())
		{
			return true;
		}
		if (princeAcceController.IsAnimation())
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsCutInAnimation()
	{
		if (expController.IsCutInAnimation())
		{
			return true;
		}
		if (weaponController.IsCutInAnimation())
		{
			return true;
		}
		if (acceController.IsCutInAnimation())
		{
			return true;
		}
		if (princeController.IsCutInAnimation())
		{
			return true;
		}
		if (princeAcceController.IsCutInAnimation())
		{
			return true;
		}

		return false;
	}

	public bool CheckSkip ()
	{
		return skipExpAnimation;
	}

	private void inputTouchDownEvent(Vector2 pos)
	{
		// While any cut-in is playing, every touch is ignored.
		if (IsCutInAnimation())
		{
			return;
		}

		// Skip is allowed only after getAllAction has started and skipPermit is set, before
		// nextAction begins, and only once.
		if (!isNextAction && isGetAllAction && skipPermit)
		{
			if (!skipExpAnimation)
			{
				if (DrawBankTutorial)
				{
					return;
				}

				skipExpAnimation = true;
				StopCoroutine("startAllAction");
				StartCoroutine("startAllSkipAction");
			}
		}
	}

	public void subParamCreate()
	{
		// Each controller is null-checked before subParamCreate is forwarded to it.
		if (weaponController != null)
		{
			weaponController.subParamCreate();
		}
		
		if (acceController != null)
		{
			acceController.subParamCreate();
		}

		if (princeController != null)
		{
			princeController.subParamCreate();
		}
		
		if (princeAcceController != null)
		{
			princeAcceController.subParamCreate();
		}
	}
}
