/*
 * Drives the battle scene beside the slot. Init records the avatar root's default position and
 * creates the princess avatar. CreateEnemyModel replaces the enemy from a given asset, and slot
 * events are forwarded to both battle controllers as skills. The enemy HP slider is set instantly
 * or eased over 0.4 s. The level label can be set and pulsed, and the avatar root is moved along z
 * for the defeat performance. Skill calls are ignored until both controllers exist, and
 * EndDefeatCompletePerform restores the position captured in Init.
 */
using UnityEngine;
using System.Collections;


public class GoeCasinoSlotDefeatGUI : MonoBehaviour {
	/// <summary>
	/// Each value maps to a matching pair of princess and enemy controller calls in GoAvatarSkill.
	/// </summary>
	public enum GO_AVATAR_SKILL {
		GAS_STOP = 0,			// 停止
		GAS_HIT,				// ヒット
		GAS_FREE_START,			// 連続演出開始
		GAS_FREE_LOOP,			// 連続演出の途中
		GAS_FREE_END,			// 連続演出終了
		GAS_FREE_HIT,			// 連続演出のヒット
		GAS_ENEMY_SUBJUGATION,	// 敵討伐
	}

	public Transform rootAvatar;
	public Transform rootPrincess;          // 姫アバターの設定位置
	public Transform rootEnemy;             // 敵アバターの設定位置
	private BriterenAvatar avaPrincess;          // 姫アバターの実体
	private BriterenCasinoBattleController2 bcPrincess;  // 姫アバターの操作

	private BriterenCasinoBattleController2 bcAvatarEnemy;       // 敵の制御

	public UILabel labelEnemyLv;            // 敵のレベル
	public UISlider fillEnemyHp;            // 敵の体力バーのFill

	/// <summary>
	/// Start and target of the eased HP animation, written by SetEnemyHpBar and read by
	/// AnimEnemyHpFill.
	/// </summary>
	private float startFillAmount = 0.0f;   // fill開始時の割合
	private float targetFillAmount = 0.0f;  // fill最終目標割合

	public float posDefeatPerformRootAvatarZ;
	private Vector3 posDefaultRootAvatar;


	/** 初期化 */
	public void Init() {
		// Copied once so the defeat performance can move the root and later restore it exactly.
		posDefaultRootAvatar = new Vector3(rootAvatar.localPosition.x, rootAvatar.localPosition.y, rootAvatar.localPosition.z);
		// 姫のアバター作成
		CreatePrincessModel();
	}


	/** 解放 */
	public void Release() {
		DeleteAvatarModel();
	}


	/** UIを更新する */
	public void RefreshUI(int _enemyHp, int _enemyMaxHp) {
		// 体力バー
		SetEnemyHpBar(_enemyHp, _enemyMaxHp, false);
	}


	/** 姫のアバターの生成 */
	private void CreatePrincessModel() {
		// If creation fails, bcPrincess stays null. IsAssetAllReady then reports ready, and
		// GoAvatarSkill does nothing.
		avaPrincess = GoeAvatarManager.Instance.CreatePrincessCasinoAvatar("CasinoPrincess", GoeUserStatusManager.Instance.GetPrincessItemId(), 0, 0, true);

		if (avaPrincess == null) {
			return;
		}

		avaPrincess.transform.parent = rootPrincess;
		avaPrincess.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// The princess is turned to 90° and the enemy to 280°.
		avaPrincess.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
		avaPrincess.SetScale(120.0f, 120.0f, 0.9f);

		bcPrincess = avaPrincess.gameObject.GetComponent<BriterenCasinoBattleController2>();
	}


	/** 敵のアバターの生成 */
	public void CreateEnemyModel(GameObject _assetEnemy) {

		GameObject avaEnemy = UnityEngine.Object.Instantiate(_assetEnemy);

		if (avaEnemy == null) {
			return;
		}

		// The old enemy is removed only after the new instance exists.
		DeleteEnemyModel();

		avaEnemy.transform.parent = rootEnemy;
		avaEnemy.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		avaEnemy.transform.localScale = new Vector3(120.0f, 120.0f, 120.0f);
		avaEnemy.transform.localEulerAngles = new Vector3(0.0f, 280.0f, 0.0f);

		// DeleteEnemyModel reaches the enemy object through this component.
		bcAvatarEnemy = avaEnemy.GetComponent<BriterenCasinoBattleController2>();
	}


	/** アバターの削除 */
	private void DeleteAvatarModel() {
		DeletePrincessModel();
		DeleteEnemyModel();
	}


	/** 姫のアバターの削除 */
	private void DeletePrincessModel() {
		if (avaPrincess != null) {
			// The princess is destroyed through the avatar manager that created it, not with
			// Destroy.
			GoeAvatarManager.Instance.DestroyAvatar(avaPrincess);
			avaPrincess = null;
		}
	}


	/** 敵のアバターの削除 */
	private void DeleteEnemyModel() {
		if (bcAvatarEnemy != null) {
			Destroy(bcAvatarEnemy.gameObject);
			bcAvatarEnemy = null;
		}
	}


	/** 持っているアバターのアセット準備完了か */
	public bool IsAssetAllReady() {

		// Only the princess avatar's loading state is checked.
		if (bcPrincess != null) {
			return bcPrincess.CheckLoading();
		}

		return true;
	}


	/** アバターにスキルを与える */
	public void GoAvatarSkill(GO_AVATAR_SKILL _goAvatarSkill) {

		// Both avatars receive every skill together, so one missing controller suppresses the
		// whole call.
		if (bcPrincess == null || bcAvatarEnemy == null) {
			return;
		}

		switch (_goAvatarSkill) {
		case GO_AVATAR_SKILL.GAS_STOP:						// 停止
			bcPrincess.StopSkill();
			bcAvatarEnemy.StopSkill();
			break;
		case GO_AVATAR_SKILL.GAS_HIT:						// ヒット
			bcPrincess.GoSlotHitSkillName();
			bcAvatarEnemy.GoSlotHitSkillName();
			break;
		case GO_AVATAR_SKILL.GAS_FREE_START:				// 連続演出開始
			bcPrincess.GoSlotFreeStartSkill();
			bcAvatarEnemy.GoSlotFreeStartSkill();
			break;
		case GO_AVATAR_SKILL.GAS_FREE_LOOP:					// 連続演出の途中
			bcPrincess.GoSlotFreeLoopSkill();
			bcAvatarEnemy.GoSlotFreeLoopSkill();
			break;
		case GO_AVATAR_SKILL.GAS_FREE_END:					// 連続演出終了
			bcPrincess.GoSlotFreeEndSkill();
			bcAvatarEnemy.GoSlotFreeEndSkill();
			break;
		case GO_AVATAR_SKILL.GAS_FREE_HIT:					// 連続演出のヒット
			bcPrincess.GoSlotFreeHitSkill();
			bcAvatarEnemy.GoSlotFreeHitSkill();
			break;
		case GO_AVATAR_SKILL.GAS_ENEMY_SUBJUGATION:			// 敵討伐
			bcPrincess.GoSlotSubjugationSkill();
			bcAvatarEnemy.GoSlotSubjugationSkill();
			break;
		}
	}


	/** 敵の体力バーを設定 */
	public void SetEnemyHpBar(int _nowValue, int _maxValue, bool _animation) {

		if (fillEnemyHp == null) {
			return;
		}

		float fillAmount = 0.0f;
		// A current value of zero gives an empty bar without dividing. For example, 30 of 120
		// gives 0.25.
		if(_nowValue != 0) {
			fillAmount = _nowValue / (float)_maxValue;
		}

		if (_animation) {
			// Starts from the slider's current value, so an animation restarted mid-way continues
			// from where the bar is shown.
			startFillAmount = fillEnemyHp.sliderValue;
			targetFillAmount = fillAmount;
			// Stops any running fill by name before restarting it, so only one coroutine writes
			// the slider.
			StopCoroutine("AnimEnemyHpFill");
			StartCoroutine("AnimEnemyHpFill");
		} else {
			fillEnemyHp.sliderValue = fillAmount;
		}
	}


	/** 敵体力バー演出コルーチン */
	private IEnumerator AnimEnemyHpFill() {
		float changeTime = 0.4f;
		float animTime = Time.time + changeTime;

		while (true) {
			if (animTime <= Time.time) {
				fillEnemyHp.sliderValue = targetFillAmount;
				break;
			}
			// The remaining-time fraction r goes from 1 to 0, and t = 1 − r² eases out. Half-way,
			// r is 0.5 and t is 0.75.
			float t = (animTime - Time.time) / changeTime;
			/* イージング */
			t = 1.0f - (t * t);

			float fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, t);
			fillEnemyHp.sliderValue = fillAmount;
			// Yields one frame per step until the 0.4 s have passed, then snaps to the target.
			yield return 0;
		}
	}


	/** 敵のレベルを設定 */
	public void SetEnemyLV(int _lv) {
		string tmp = GoeDataTableManager.Instance.GetText(2021214);		// Lv　%d
		// The text replaces the label only when "%d" occurs after its first character; otherwise
		// the label is left unchanged.
		if (tmp.IndexOf("%d") > 0) {
			labelEnemyLv.text = tmp.Replace("%d", _lv.ToString());
		}
	}


	/** 敵のレベルTween */
	public void PlayLvTween() {
		// The scale is captured once. The label grows 1.7x over 0.5 s, and a second tween delayed
		// 1 s returns it to the captured size over 0.3 s.
		Vector3 nowScale = labelEnemyLv.gameObject.transform.localScale;

		iTween.ScaleTo(labelEnemyLv.gameObject, iTween.Hash(
											"x", nowScale.x * 1.7f,
											"y", nowScale.y * 1.7f,
											"time", 0.5f,
											"easetype", iTween.EaseType.easeOutCubic,
											"isLocal", true)
		);

		iTween.ScaleTo(labelEnemyLv.gameObject, iTween.Hash(
											"x", nowScale.x,
											"y", nowScale.y,
											"delay", 1f,
											"time", 0.3f,
											"easetype", iTween.EaseType.easeOutCubic,
											"isLocal", true)
		);
	}


	/** 討伐演出のために表示位置を変更 */
	public void StartDefeatCompletePerform() {
		// Only z changes, to the value set in the inspector.
		rootAvatar.localPosition = new Vector3(posDefaultRootAvatar.x, posDefaultRootAvatar.y, posDefeatPerformRootAvatarZ);
	}


	/** 表示位置を元に戻す */
	public void EndDefeatCompletePerform() {
		rootAvatar.localPosition = new Vector3(posDefaultRootAvatar.x, posDefaultRootAvatar.y, posDefaultRootAvatar.z);
	}
}
