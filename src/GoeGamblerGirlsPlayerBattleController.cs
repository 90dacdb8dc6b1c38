/*
 * Turns slot lottery results read from the battle's shared status data into one slot value per
 * spin for the gambler girls player, and adds capped drop counts to that shared data. GetSlotValue
 * reads the current lot index and result array, picks a code in 501–508, passes it to
 * SetSlotSummary, then advances the shared index, so each call uses up one result. Run limit,
 * caps, bonus rates and per-level drop counts come from a GoeGamblerGirlsPlayerBodyData component
 * on the avatar body. Until that component is found, these lookups give zero or neutral values.
 * SlotResult and SlotDropNum then report the outcome, reusing the clamped amount that
 * SetSlotSummary stored when a cap was hit.
 */
using System.Collections;
using UnityEngine;
using NorvaLix;

/// <summary>
/// ギャンブラーガールプレイヤーのバトルコントローラクラス
/// </summary>
public class GoeGamblerGirlsPlayerBattleController : GoeGamblerPlayerBattleController2
{
	// メンバ変数
	private GoeGamblerGirlsPlayerBodyData m_GamblerGirlsPlayerBodyData = null;

	#region 継承メソッド
	public override IEnumerator NotifyBattleInitialize()
	{
		// Only caches the body data component; the coroutine ends at once without waiting a frame.
		SetupGamblerGirlsPlayerBodyData();

		yield break;
	}

	public override void RestartSkillPreView()
	{
		base.RestartSkillPreView();

		// Looks up the body data again after the base restart; a component that is already cached
		// is kept.
		SetupGamblerGirlsPlayerBodyData();
	}

	protected override int GetSlotValue()
	{
		// 508 is the fallback result whenever no usable server result exists.
		int defaultS = 508;
		int nowResultIndex = GetLotResultIndex();
		// Past the body data's run limit, or when battle data is missing and the index reads
		// int.MaxValue, the fallback returns without counting or advancing the index.
		if (GetMaxCountSlotRun() <= nowResultIndex)
		{
			return defaultS;
		}

		int[] results = GetSlotResultsReceivedFromServer();
		if (results == null || results.Length <= 0)
		{
			return defaultS;
		}
		// Wraps the index back into the array so results repeat; e.g. with 3 results, index 7
		// becomes 4 and then 1.
		while (results.Length <= nowResultIndex)
		{
			nowResultIndex -= results.Length;
		}

		// Codes outside 501–508 leave the fallback 508 in place, but they still go through the
		// summary and use up an index.
		if (501 <= results[nowResultIndex] && results[nowResultIndex] <= 508)
		{
			defaultS = results[nowResultIndex];

			// 501 stands only if the platinum parity check allows it for this index; otherwise it
			// becomes 507.
			if (defaultS == 501 && !IsEnabledResultPlatinumBox())
			{
				defaultS = 507;
			}
		}

		// マップ報酬のドロップ数加算
		SetSlotSummary(defaultS);

		// Must come after the platinum check, which counts 501 results up to and including the
		// current index.
		IncrementLotResultIndex();

		return defaultS;
	}

	/// <summary>
	///	Mapに結果を設定する 
	/// </summary>
	protected override void SetSlotSummary(int sVal)
	{
		// Plain codes 1–8 and results 502, 503, 506 and 508 add nothing to the drop tally; every
		// other value goes on to counting.
		switch (sVal)
		{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			{
				return;
			}
		}

		switch (sVal)
		{
			case 502:
			case 503:
			case 506:
			case 508:
			{
				return;
			}
		}

		// 上記以外の場合はカウント数を増やす処理を行う
		bool isExWave = false;
		GoeGamblerGirlsSlotData slotData = null;
		if (GoeDynamicStatusManager.Instance != null &&
		    GoeDynamicStatusManager.Instance.BattleData != null &&
		    NorvaLixManager.Instance != null)
		{
			slotData = GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData;
			if (slotData == null)
			{
				return;
			}

			// The ex-wave flag is passed to AddDropItemCount, which applies the doubling to the
			// stored count.
			isExWave = GoeDynamicStatusManager.Instance.BattleData.CheckExWave(NorvaLixManager.Instance.nowWaveIndex);
		}

		int nowCount = slotData.GetDropItemCount((GamblerSlotType)sVal);
		int addCount = GetDropCount(sVal);
		if (isPrincessMiracle)
		{
			// プリンセスミラクルの場合は倍率を乗算する
			addCount *= GetPrincessMiracleBonusRate(sVal);
		}
		// Clamps against the per-type cap: with cap 99, current 97 and add 5, only 2 is added and
		// isOver is set; at 99 already, 0 is added.
		int maxCount = GetMaxDropCount(sVal);
		if (maxCount <= nowCount)
		{
			addCount = 0;
			isOver = true;
		}
		else if (maxCount < nowCount + addCount)
		{
			addCount = maxCount - nowCount;
			isOver = true;
		}

		if (isOver)
		{
			// Stores the clamped amount so SlotDropNum reports what was actually added rather than
			// the level-based value.
			realDropNum = addCount;
		}

		// ExWaveの場合はカウント数も二倍になるためここで倍率を乗算する
		// NOTE: ドロップアイテムの数と同じためExWave倍率乗算後の値を取得したい場合はSlotDropNumより取得する
		slotData.AddDropItemCount((GamblerSlotType)sVal, addCount, isExWave);
	}

	/// <summary>
	/// 当たったスロット種別を取得する
	/// ギャンブラーガールズは 501～508 を 1～8 に合わせる
	/// </summary>
	public override int SlotResult
	{
		get
		{
			// Only 501–508 are shifted, e.g. 504 becomes 4; other values pass through unchanged.
			int slot = base.SlotResult;
			// 見栄えを少し良くするためにギャンブラーガールの値を使わずに設定する
			if (slot >= 501 && slot <= 508)
			{
				slot -= 500;
			}
			return slot;
		}
	}

	/// <summary>
	/// ドロップ数取得
	/// </summary>
	public override int SlotDropNum
	{
		get
		{
			int dropNum = 0;
			// After a capped add, returns the clamped amount; otherwise recomputes the level-based
			// count from the unshifted base result, applying the miracle multiplier.
			if(isOver)
			{
				dropNum = realDropNum;
			}
			else
			{
				dropNum = GetDropCount(base.SlotResult);
				if (isPrincessMiracle)
				{
					// プリンセスミラクルの場合は倍率を乗算する
					dropNum *= GetPrincessMiracleBonusRate(base.SlotResult);
				}
			}
			return dropNum;
		}
	}
	#endregion

	#region プライベートメソッド
	/// <summary>
	/// Returns null when the manager or battle data is absent, which GetSlotValue treats as having
	/// no results.
	/// </summary>
	private int[] GetSlotResultsReceivedFromServer()
	{
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
		{
			return GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResults;
		}
		return null;
	}

	private void SetupGamblerGirlsPlayerBodyData()
	{
		// Caches the first component it finds; later calls do nothing once it is set, and nothing
		// happens while the avatar or its body is missing.
		if (m_GamblerGirlsPlayerBodyData == null && myAvatar != null && myAvatar.GetAvatarBody() != null)
		{
			m_GamblerGirlsPlayerBodyData = myAvatar.GetAvatarBody().GetComponent<GoeGamblerGirlsPlayerBodyData>();
		}
	}

	private int GetMaxCountSlotRun()
	{
		// Zero when body data is missing, so GetSlotValue returns the fallback for every index.
		int maxCountSlotRun = 0;

		if (m_GamblerGirlsPlayerBodyData != null)
		{
			maxCountSlotRun = m_GamblerGirlsPlayerBodyData.GetMaxCountSlotRun();
		}

		return maxCountSlotRun;
	}

	// プリンセスミラクル時の倍率を取得する
	private int GetPrincessMiracleBonusRate(int roleIndex)
	{
		int bonus = 0;

		if (m_GamblerGirlsPlayerBodyData != null)
		{
			bonus = m_GamblerGirlsPlayerBodyData.GetPrincessMiracleBonusRate((GamblerSlotType)roleIndex);
		}

		// Rates of zero or below become 1, so multiplying never zeroes a drop; the body data's
		// default zeros therefore give 1.
		if (bonus <= 0)
		{
			// 0以下の場合はデフォルト値
			bonus = 1;
		}

		return bonus;
	}
	
	// スロットごとの加算可能最大数を取得する
	private int GetMaxDropCount(int roleIndex)
	{
		// Without body data the cap stays 0, so SetSlotSummary adds nothing and sets isOver; a
		// negative configured cap means no limit.
		int maxCount = 0;

		if (m_GamblerGirlsPlayerBodyData != null)
		{
			maxCount = m_GamblerGirlsPlayerBodyData.GetMaxDropCount((GamblerSlotType)roleIndex);
		}

		if (maxCount < 0)
		{
			// 負の場合は上限なし
			maxCount = int.MaxValue;
		}

		return maxCount;
	}

	// スロットごとのレベル毎の加算値を取得する
	private int GetDropCount(int roleIndex)
	{
		// skillLevel comes from the base class and is passed through unchanged; the result is 0
		// without body data.
		if (m_GamblerGirlsPlayerBodyData != null)
		{
			return m_GamblerGirlsPlayerBodyData.GetDropCount((GamblerSlotType)roleIndex, skillLevel);
		}
		return 0;
	}

	// 現在の抽選番号のインデックスを取得する
	private int GetLotResultIndex()
	{
		// int.MaxValue when battle data is missing exceeds any run limit, so GetSlotValue returns
		// its fallback.
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
		{
			return GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultIndex;

		}
		// エラー値（大きい値を設定して当たらないようにする
		return int.MaxValue;
	}

	// 抽選番号のインデックスをインクリメントする
	private void IncrementLotResultIndex()
	{
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
		{
			// The index lives in the shared slot data, so every reader of LotResultIndex sees the
			// advance.
			GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultIndex++;

		}
	}

	// プラチナボックスが当選する場合はtrue
	private bool IsEnabledResultPlatinumBox()
	{
		bool isEnabled = false;

		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
		{
			int nowLotResult = GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultPlatinumBoxFlag;
			// A flag of 0 or below rules out platinum; flag 1 allows it when the count of 501s
			// through this index is odd, and flag 2 when it is even.
			if (nowLotResult > 0)
			{
				// プラチナボックスのフラグ設定がある場合のみ判定する
				// フラグ無し、設定の見間違いで２が入ることはないため範囲チェックは行わない
				int nowResultIndex = GetLotResultIndex();
				int[] results = GetSlotResultsReceivedFromServer();
				int platinumCount = 0;
				int resultIndex = 0;
				// 今回の当選も含めてプラチナボックスの当選回数をカウントする
				for (int index = 0; index <= nowResultIndex; index++)
				{
					// Walks the results cyclically, matching the wrap in GetSlotValue.
					if (resultIndex >= results.Length)
					{
						resultIndex -= results.Length;
					}

					if (results[resultIndex] == 501)
					{
						platinumCount++;
					}
					resultIndex++;
				}

				// True for an odd count: e.g. results 501, 507, 501 at index 2 give a count of 2,
				// so this is false and only flag 2 enables platinum.
				bool isNowEvenNumber = (platinumCount % 2 != 0);
				// 偶数設定でプラチナをカウントし二回目である場合は偶数
				// 奇数設定でプラチナをカウントし二回目でない場合は奇数
				if ((nowLotResult == 1 && isNowEvenNumber) || (nowLotResult == 2 && !isNowEvenNumber))
				{
					isEnabled = true;
				}
			}
		}

		return isEnabled;
	}
	#endregion
}
