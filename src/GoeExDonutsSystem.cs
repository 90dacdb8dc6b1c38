/*
 * Tracks a three-stage size power-up. powerUpCount runs from 0 to powerUpState.Length, and stage n
 * reads powerUpState[n - 1]. StartBodyScalingIn advances or reapplies the current stage: it sets
 * the HP and attack multipliers on the controller and scales the body, either at once or by a
 * tween that can fire the stage skill. StartBodyScalingOut drops back to stage 0 and restores
 * scale. Resume stores the stage under a caller-given key, and Recovery reads it back and
 * reapplies it instantly.
 */
using UnityEngine;
using System.Collections;

/**
 * @file	GoeExDonutsSystem.cs
 * 
 * @brief	ドーナツ3段階制度管理.
 */
[System.Serializable]
public class GoeExDonutsSystem
{
	/** @enum	ドーナツ段階情報 */
	[System.Serializable]
	public class PowerUpState
	{
		public string powerUpSkill;						//!< 次の段階へ移行するスキル名.
		public float modelScale = 2.5f;					//!< モデルのスケール.
		public float skillScale = 1.5f;					//!< モデルから生成されるスキルのスケール.
		public float hpScale = 1.5f;					//!< HPスケール.
		public float atkScale = 1.5f;					//!< 攻撃力スケール.
	};

	public PowerUpState[] powerUpState;				//!< ドーナツ段階情報.


	/*!
	 * @brief	ドーナツの段階数.
	 */
	int powerUpCount { get; set; }


	/*!
	 * @brief	AssetBundle圧縮名配列を取得.
	 *
	 * @param	abnames				AssetBundle圧縮名配列
	 */
	public void GetAssetBundleNames(System.Collections.ArrayList abnames)
	{
		// Adds only non-empty stage skill names, in stage order, to the caller's list.
		if (powerUpState != null)
		{
			for (int i=0; i<powerUpState.Length; ++i)
			{
				if (!string.IsNullOrEmpty(powerUpState[i].powerUpSkill))
				{
					abnames.Add(powerUpState[i].powerUpSkill);
				}
			}
		}
	}


	/*!
	 * @brief	現在のドーナツの段階を進める.
	 * 
	 * @param	bc					バトルコントローラー
	 * @param	instant				演出を即終了するか
	 */
	public void StartBodyScalingIn(BriterenPlayerBattleController2 bc, NorvaLix.PowerUpType powtype, bool instant)
	{
		// 動作中でなければ演出しない
		if (!bc.IsRunning() && ! instant)
		{
			// Skips everything, including the stage change, when the controller is not running,
			// unless the caller asks for the instant path.
			return;
		}
			
		// Kept so that the tween and skill only run when the stage actually changed, or when the
		// call is instant.
		int beforePowerCount = powerUpCount;

		// 通常では倍率アップ
		if (powtype == NorvaLix.PowerUpType.Donuts)
		{
			// Only Donuts power-ups advance the stage, capped at the array length; other types
			// reapply the current stage.
			powerUpCount = Mathf.Min(powerUpCount + 1, powerUpState.Length);
		}

		// 段階が無い場合は効果なし
		if (powerUpCount == 0)
		{
			// Stage 0 has no entry in powerUpState, so there is nothing to apply.
			return;
		}
		
		PowerUpState state = powerUpState[powerUpCount - 1];
		
		// HP and attack multipliers are applied on every call that reaches here, even when the
		// stage did not change.
		bc.SetPowerUp(state.hpScale, state.atkScale, 1.0f);
		bc.SetPowerUpSweets(true);

		if (beforePowerCount != powerUpCount || instant)
		{
			// The model scale is halved and never goes below 0.1. For example, modelScale 2.5
			// gives a body scale of 1.25, and 0.1 gives 0.1.
			float scale = Mathf.Max(state.modelScale / 2.0f, 0.1f);
			if (instant)
			{
				bc.setBodyScaling(scale, state.skillScale);
			}
			else
			{
				// 多重にスケールアップしても直線的になるので、現在のスケールにあわせます
				float beforeScale = 1.0f;
				// The tween starts from the current x scale, so repeated calls continue from
				// wherever the last tween left off.
				beforeScale = bc.myTransform.localScale.x;
				
				bc.StartBodyScaling("BodyScalingIn", beforeScale, scale, state.skillScale);
				
				if (!string.IsNullOrEmpty(state.powerUpSkill))
				{
					// The stage skill fires only on the animated path, at the controller's target
					// point.
					bc.GoDirectSkill(state.powerUpSkill, false, bc.GetTargetPoint(), Quaternion.identity, 1.0f);
				}
			}
		}
	}

	/*!
	 * @brief	現在のドーナツの段階を下げる.
	 * 
	 * @param	bc					オプションバトルコントローラー.
	 * @param	instant				演出を即終了するか
	 */
	public void StartBodyScalingOut(BriterenPlayerBattleController2 bc, bool instant)
	{
		// Multipliers are reset before the stage count is cleared, on every call.
		bc.SetPowerUp(1.0f, 1.0f, 1.0f);

		int beforePowerCount = powerUpCount;
		powerUpCount = 0;
		bc.SetPowerUpSweets(false);

		// Scales back to 1 only when a stage was active and the call is not instant. In that
		// branch an inactive object gets neither the tween nor resetBodyScaling.
		if (beforePowerCount > 0 && !instant)
		{
			// ドーナツは、このままリセットしてもポコポコしない
			PowerUpState state = powerUpState[beforePowerCount - 1];

			if (bc.myGameObject.activeSelf)
			{
				// 多重にスケールダウンしても直線的になるので、現在のスケールにあわせます
				float beforeScale = bc.myTransform.localScale.x;

				bc.StartBodyScaling("BodyScalingOut", beforeScale, 1.0f, 1.0f);
			}
		}
		else
		{
			// 状態を戻すには、これを追加で呼びます
			bc.resetBodyScaling();
		}
	}
	
	/*!
	 * @brief	ドーナツの段階を最大にする(複数ドーナツの一回目).
	 */
	public void StartMaxBodyScaling(BriterenPlayerBattleController2 bc, NorvaLix.PowerUpType powtype, bool instant)
	{
		// Jumps straight to the last stage, then lets StartBodyScalingIn apply its multipliers. A
		// Donuts type cannot move past the last stage because of the cap there.
		powerUpCount = powerUpState.Length;
		StartBodyScalingIn(bc, powtype, instant);
	}

	/*!
	 * @brief	ドーナツの段階を初期化
	 */
	public void ClearBodyScaling(BriterenPlayerBattleController2 bc)
	{
		// Clearing the count first and then passing instant true always takes the resetBodyScaling
		// branch.
		powerUpCount = 0;
		StartBodyScalingOut(bc, true);
	}

	/*!
	 * @brief	現在の体の大きさを取得.
	 *
	 * 主にデバッグ表示用.
	 */
	public float GetNowModelScale()
	{
		// Returns the configured modelScale, not the halved value actually applied to the body.
		// Out-of-range counts fall back to 1.
		float scale = 1.0f;
		if (powerUpCount > 0 && powerUpState != null && powerUpCount <= powerUpState.Length)
		{
			PowerUpState state = powerUpState[powerUpCount - 1];
			scale = state.modelScale;
		}
		return scale;
	}

	/*!
	 * @brief	レジューム情報を保存.
	 */
	public void Resume(BriterenPlayerBattleController2 bc, string key)
	{
		NorvaLixResume resume = NorvaLixResume.Instance;

		// The key is a prefix, so several systems can be saved side by side under different keys.
		resume.SetInt(key + "powerUpCount", powerUpCount);
	}

	/*!
	 * @brief	レジューム情報を読み込んでセットアップする.
	 */
	public void Recovery(BriterenPlayerBattleController2 bc, string key)
	{
		NorvaLixResume resume = NorvaLixResume.Instance;

		powerUpCount = resume.GetInt(key + "powerUpCount");

		// The Recovery type does not advance the stage, and instant skips the running check and
		// the tween. A stored 0 therefore applies nothing.
		StartBodyScalingIn(bc, NorvaLix.PowerUpType.Recovery, true);
	}
}
