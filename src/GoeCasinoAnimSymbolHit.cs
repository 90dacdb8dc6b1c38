/*
 * Plays a one-shot hit presentation for a medal win. Init loads two effect prefabs from the asset
 * bundle and pre-creates pooled fly effects from them. Play grows each pool if needed, plays as
 * many effects as the medal count calls for, and lays out digit sprites for the count. It then
 * starts one coroutine that scales, fades and hides the number and another that repeats a medal
 * sound. Init must run before Play: until the cached prefabs are set, CreateHitDischargeEffect
 * returns without creating anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoeCasinoAnimSymbolHit : GoeCasinoAnimBase {

	/// <summary>
	/// Horizontal spacing between adjacent digit sprites, in local units of pointNumber.
	/// </summary>
	const float POINT_SIZE_X = 25.0f;


	public GameObject prefabNumberObject;
	public Transform hitEffectSpawnPosition;
	public Transform pointNumber;
	public int numberDepth;
	public GameObject movePrefab;
	public Transform pointStartMoveEffect;
	public Transform pointEndMoveEffect;
	public UISprite spriteMai;

	private GameObject cacheAssetMedalEffect = null;
	private GameObject cacheAssetItemLight = null;
	/// <summary>
	/// Pools of fly effects, reused by index; entries are added but never removed outside Init,
	/// which clears both lists before refilling them.
	/// </summary>
	private List<GoeCasinoAnimHitFlyEffect> listHitMedalEffect = new List<GoeCasinoAnimHitFlyEffect>();
	private List<GoeCasinoAnimHitFlyEffect> listHitItemLightEffect = new List<GoeCasinoAnimHitFlyEffect>();
	/// <summary>
	/// Digit sprites indexed from the ones digit upward, reused across calls to CreateNumber.
	/// </summary>
	private List<UISprite> numberSprits = new List<UISprite>();

	/** 初期化 */
	public void Init () {
		listHitMedalEffect.Clear();
		listHitItemLightEffect.Clear();
		// If a prefab is not found the cache stays null, and every later CreateHitDischargeEffect
		// call for that pool does nothing.
		cacheAssetMedalEffect = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, "P_Prefab_Casino_Medal_Big") as GameObject;
		cacheAssetItemLight = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, "P_Prefab_Casino_Item_Light_003") as GameObject;

		// Pre-creates 10 medal effects and 5 light effects so a typical Play needs few or no new
		// instances.
		CreateHitDischargeEffect(ref listHitMedalEffect, 10, cacheAssetMedalEffect);
		CreateHitDischargeEffect(ref listHitItemLightEffect, 5, cacheAssetItemLight);
	}


	/** 解放 */
	public void Release () {

		EffectRelease();
		numberSprits.Clear();
	}


	/** アニメ（1フレーム表示） */
	public void Play (int _getMedalNum) {

		// Light effects are half the medal count, each with its own cap. For example, 45 medals
		// gives 30 medal effects and 22 clamped to 15 lights, while 7 medals gives 7 and 3.
		int effectMedalNum = Clamp(_getMedalNum, 0, 30);
		int effectItemLightNum = Clamp(_getMedalNum / 2, 0, 15);

		// Tops up each pool only by the shortfall before playing, so that PlayHitDischargePerform
		// can index up to the requested count.
		CreateHitDischargeEffect(ref listHitMedalEffect, effectMedalNum, cacheAssetMedalEffect);
		CreateHitDischargeEffect(ref listHitItemLightEffect, effectItemLightNum, cacheAssetItemLight);

		PlayHitDischargePerform(listHitMedalEffect, effectMedalNum);
		PlayHitDischargePerform(listHitItemLightEffect, effectItemLightNum);

		CreateNumber(_getMedalNum);
		StartCoroutine("MedalPerformCoroutine");
		StartCoroutine(SoundMedalGetCoroutine(effectMedalNum));
	}


	/// <summary>
	/// Destroys the effect objects but leaves their entries in the lists.
	/// </summary>
	private void EffectRelease() {
		for (int i = 0; i < listHitMedalEffect.Count; i++) {
			UnityEngine.Object.Destroy(listHitMedalEffect[i].gameObject);
		}

		for (int i = 0; i < listHitItemLightEffect.Count; i++) {
			UnityEngine.Object.Destroy(listHitItemLightEffect[i].gameObject);
		}
	}


	/** 当たり放電演出の生成 */
	public void CreateHitDischargeEffect(ref List<GoeCasinoAnimHitFlyEffect> list, int _effectNum, GameObject _effectObject) {

		// A null prefab means Init could not load the asset, so no instances are created.
		if(_effectObject == null) return;

		for (int i = 0; i < _effectNum; i++) {
			// Indices already covered by the pool are skipped. For example, a pool of 10 asked for
			// 30 instantiates only 20 more.
			if (i < list.Count) continue;

			GameObject effectObject = UnityEngine.Object.Instantiate(_effectObject);
			if (effectObject == null) {
				GoeLogManager.Instance.LogError("HitDischargeEffectObjectNone");
				// Creation stops at the first failure, leaving the pool shorter than requested;
				// the play loop tolerates this.
				break;
			}

			// Parents each instance to the spawn point and resets its local transform so all
			// effects start from the same spot.
			effectObject.transform.parent = hitEffectSpawnPosition;
			effectObject.transform.localPosition = Vector3.zero;
			effectObject.transform.localRotation = Quaternion.identity;
			effectObject.transform.localScale = Vector3.one;

			GoeCasinoAnimHitFlyEffect effectScript = effectObject.GetComponent<GoeCasinoAnimHitFlyEffect>();
			if (effectScript == null) {
				GoeLogManager.Instance.LogError("HitDischargeEffectScriptNone");
				break;
			}

			effectScript.Init();

			list.Add(effectScript);
		}
	}



	/** 当たり放電演出の再生 */
	private void PlayHitDischargePerform(List<GoeCasinoAnimHitFlyEffect> list, int _playNum) {
		for (int i = 0; i < _playNum; i++) {
			// Stops early if the pool holds fewer entries than requested.
			if (list.Count <= i) break;
			list[i].Play();
		}
	}


	/// <summary>
	/// Digits are placed right to left starting from the ones digit, with spriteMai to their right.
	/// For 123, digitsNum is 3 and spriteMai sits at x=37.5. The 3 goes at 12.5, the 2 at -12.5 and
	/// the 1 at -37.5.
	/// </summary>
	private void CreateNumber(int _number) {

		string headStr = "img_number_gold_";
		// Digit count comes from the decimal string, so 0 counts as one digit and is still drawn.
		int digitsNum = _number.ToString("D").Length;
		Vector3 localPosition = Vector3.zero;
		localPosition.x = POINT_SIZE_X / 2.0f * digitsNum;
		spriteMai.transform.localPosition = localPosition;
		spriteMai.enabled = true;

		localPosition.x -= POINT_SIZE_X;

		for (int i = 0; i < digitsNum; i++) {
			int dig = _number % 10;
			_number /= 10;
			UISprite useSprite = null;

			if(numberSprits.Count > i) {
				useSprite = numberSprits[i];
			} else {
				GameObject pointObject = GameObject.Instantiate(prefabNumberObject);
				if(pointObject) {
					useSprite = pointObject.GetComponent<UISprite>();
					Transform ptr = pointObject.transform;
					// Captures the prefab's local scale and restores it after reparenting, because
					// assigning transform.parent keeps world scale and would change local scale.
					Vector3 scale = ptr.localScale;
					ptr.parent = pointNumber;
					ptr.localScale = scale;
					numberSprits.Add(useSprite);
				}
			}
			if(useSprite) {
				useSprite.transform.localPosition = localPosition;
				// The sprite name is the prefix followed by the single digit 0 through 9.
				useSprite.spriteName = headStr + dig;
				useSprite.depth = numberDepth;
				// The digits start transparent; MedalPerformCoroutine fades them in.
				useSprite.alpha = 0f;
				if(!useSprite.enabled) {
					useSprite.enabled = true;
				}
			}

			localPosition.x -= POINT_SIZE_X;
		}

		// Hides pooled sprites left over from an earlier, longer number.
		for(int i = digitsNum; i < numberSprits.Count; i++) {
			UISprite sprite = numberSprits[i];
			if(sprite) {
				sprite.enabled = false;
			}
		}
	}


	/** 倍率演出のコルーチン */
	private IEnumerator MedalPerformCoroutine() {
		// 座標初期化
		pointNumber.localPosition = Vector3.zero;
		// Timeline: the number is hidden for about 0.083 s, then grows to 1.5 over 0.1 s. It keeps
		// growing toward 1.7 and, at about 0.93 s, starts a 0.2 s fade and launches the homing
		// object. It is hidden at about 1.18 s.
		pointNumber.transform.localScale = new Vector3(0f, 0f, 0f);
		SetNumberAlpha(0f);

		yield return new WaitForSeconds(0.08333f);
		
		SetNumberAlpha(1f);
		iTween.ScaleTo(pointNumber.gameObject, iTween.Hash(
			"x", 1.5f,
			"y", 1.5f,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true)
		);

		yield return new WaitForSeconds(0.1f);
		// Snaps to exactly 1.5 in case the first tween stopped short, so the second tween starts
		// from a known scale.
		pointNumber.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		iTween.ScaleTo(pointNumber.gameObject, iTween.Hash(
			"x", 1.7f,
			"y", 1.7f,
			"time", 0.9f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true)
		);
		
		yield return new WaitForSeconds(0.75f);
		// iTween calls SetNumberAlpha by name on each update, passing values from 1 down to 0.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetNumberAlpha")
		);

		getAction2();
		
		yield return new WaitForSeconds(0.25f);
		SetNumberAlpha(0f);
		SetNumberEnable(false);

		// Stops any tweens still running on this object or on the number root so they cannot touch
		// the hidden sprites.
		iTween.Stop(gameObject);
		iTween.Stop(pointNumber.gameObject);
	}


	/** メダル獲得時のSE */
	private IEnumerator SoundMedalGetCoroutine(int _medalEffectNum) {
		// One sound per two effects, plus one, capped at 10. For example, 0 effects gives 1 sound,
		// 5 gives 3 and 30 gives 10, spaced 0.1 s apart.
		int count = Clamp(_medalEffectNum / 2, 0, 10 - 1) + 1;

		for (int i = 0; i < count; i++) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Medal", 1, 1);
			yield return new WaitForSeconds(0.1f);
		}
	}


	/** 数値部分の透過を設定する */
	private void SetNumberAlpha(float _value) {
		for (int i = 0; i < numberSprits.Count; i++) {
			numberSprits[i].alpha = _value;
		}
		spriteMai.alpha = _value;
	}


	/** 数値部分の有効状態を設定する */
	private void SetNumberEnable(bool _flag) {
		for (int i = 0; i < numberSprits.Count; i++) {
			numberSprits[i].enabled = _flag;
		}
		spriteMai.enabled = _flag;
	}


	/** 演出 */
	private void getAction2() {

		// 移動オブジェクトの生成
		GameObject moveObj = UnityEngine.Object.Instantiate(movePrefab);
		Transform tr = moveObj.transform;
		// Starts the object at the start point, shifted −8 on world z.
		tr.position = pointStartMoveEffect.position + new Vector3(0.0f, 0.0f, -8.0f);
		tr.localScale = Vector3.one;

		// ホーミングスキルの取得して起動
		BriterenHomingSkill scHoming = moveObj.GetComponent<BriterenHomingSkill>();
		// When the move ends, the homing component notifies getAction2End on this object, which
		// does nothing.
		scHoming.SetNotifyFunction(gameObject, "getAction2End", 0);
		scHoming.GoMove(pointEndMoveEffect, 1);
	}

	/** 演出終了 */
	private void getAction2End(int _data) {

	}


	/** 指定値内に変換する */
	private int Clamp(int _value, int _min, int _max) {
		// Expects _min not above _max. For example, Clamp(45, 0, 30) returns 30 and Clamp(-3, 0,
		// 30) returns 0.
		if (_value.CompareTo(_min) < 0) {
			return _min;
		} else if (_value.CompareTo(_max) > 0) {
			return _max;
		}

		return _value;
	}

}
