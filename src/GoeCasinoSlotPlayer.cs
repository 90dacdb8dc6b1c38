/*
 * Runs one spin of a three-reel slot layered with enemy damage and free games.
 * PerformSlotCoroutine snapshots the shared slot data, then walks a state machine stored in that
 * shared data: spin, idle wait, staggered stop with reach and hit effects, then either a free-game
 * count lottery or the result state. Each stage writes the next state before the following check,
 * so one call runs the stages in order, while a resumed session enters at the saved state. Reels
 * are built once in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeCasinoSlotPlayer : MonoBehaviour
{
	/// <summary>
	/// A payout at or above this count plays an extra win sound in HitPerformCoroutine.
	/// </summary>
	private readonly int HIGH_PRIZE = 1000;

	// スロットデータが変更前になっている時に操作しないように、スロットに渡す中だけで使用するデータを作る
	private BriterenCasinoSlotData workSlotData = new BriterenCasinoSlotData(false);

	public GameObject slotReelPrefab;

	public BriterenCasinoCommonGUI guiCommon;	// スロットも掛け金を変更するのでいる
	public GoeCasinoSlotGUI guiSlot;
	public GoeCasinoSlotDefeatGUI guiDefeat;
	
	public GameObject[] objReelPoint;
	
	// 配列として持っているのは簡単に左から順にアクセスしたいため
	private GoeCasinoSlotReel[] arySlotReel = new GoeCasinoSlotReel[3];

	/// <summary>
	/// Bit masks over five lines, where bit i means line i: bitReach marks lines waiting on the
	/// last reel, and bitHit marks winning lines.
	/// </summary>
	private int bitReach = 0;
	private int bitHit = 0;
	private bool isHit = false;

	/// <summary>
	/// Keeps the looping reel sound's id so the stop sequence can fade it out.
	/// </summary>
	private int reelSpinSoundId = 0;

	public BriterenSkillManager2[] skillHitLineEffect;
	public BriterenSkillManager2 skillHitEffect;

	// フリーゲーム演出スキル
	public BriterenSkillManager2 skillFreeGameStart;
	public BriterenSkillManager2 skillFreeGameLoopVerticalLine;
	public BriterenSkillManager2 skillFreeGameNumberHit;
	public BriterenSkillManager2 skillFreeGameNumber;
	public BriterenSkillManager2 skillFreeGameDrumSpin;
	public BriterenSkillManager2 skillFreeGameHitEffect;
	public BriterenSkillManager2 skillFreeGameSpinVerticalLineBG;
	public BriterenSkillManager2 skillFreeGameHitIntensiveLineBG;

	public BriterenCasinoAnimIntoSymbol animIntoSymbol;
	public BriterenCasinoAnimFreeGame animFreeGame;
	public GoeCasinoAnimDefeatComplete animDefeatComplete;

	/// <summary>
	/// Reused by StopSkill to build the single-name list the pool manager takes.
	/// </summary>
	private List<string> stopSkillNamelist = new List<string>();
	
	public void Init(List<int>[] _listReelSymbol, GameObject _assetSlotCutIn)
	{
		CreateSlotReelObject(_listReelSymbol);

		// フリーゲームカットイン生成
		animFreeGame.CreateSlotCutIn(_assetSlotCutIn);
	}

	public void Release()
	{
		animDefeatComplete.Release();
	}

	#region スロットオブジェクト生成

	private void CreateSlotReelObject(List<int>[] _listReelSymbol)
	{
		// objReelPoint and _listReelSymbol need at least three entries; reel i is parented under
		// point i and given symbol list i.
		for(int i = 0;i < 3;i++)
		{
			GoeCasinoSlotReel slotReel = InstantiateSlotReelObject(objReelPoint[i].transform);

			if(slotReel == null)
			{
				GoeLogManager.Instance.LogError("SlotInstantiateError");
				continue;
			}

			slotReel.Init(_listReelSymbol[i], i);

			arySlotReel[i] = slotReel;
		}
	}

	private GoeCasinoSlotReel InstantiateSlotReelObject(Transform _parent)
	{
		GameObject reelObject = UnityEngine.Object.Instantiate(slotReelPrefab);

		if(reelObject == null)
		{
			return null;
		}

		GoeCasinoSlotReel slotReel = reelObject.GetComponent<GoeCasinoSlotReel>();

		if(slotReel == null)
		{
			return null;
		}

		// Position and scale are reset after parenting so the reel sits exactly at the point with
		// unit scale.
		slotReel.transform.parent = _parent;
		slotReel.transform.localPosition = Vector3.zero;
		slotReel.transform.localScale = Vector3.one;

		return slotReel;
	}

	#endregion

	public void CreateWorkSlotData()
	{
		// Copies the live slot data into workSlotData, so later steps read one consistent
		// snapshot.
		GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData.Clone(workSlotData);
	}

	#region スロット挙動

	/*
	 * スロット挙動
	 */
	public IEnumerator PerformSlotCoroutine(int _bitReach, int _bitHit, bool _isHit, bool _isResume)
	{
		CreateWorkSlotData();

		bitReach = _bitReach;
		bitHit = _bitHit;
		isHit = _isHit;

		// These are sequential ifs, not else-ifs, so a fresh spin falls through SS_SPIN_REEL,
		// SS_IDLE and SS_STOP. It then reaches SS_FREE_GAME_LOT only if the stop step set that
		// state.
		if(GetSlotState() == BriterenCasinoSlotData.SLOT_STATE.SS_SPIN_REEL)
		{
			SpinReel(_isResume);
		}

		if(GetSlotState() == BriterenCasinoSlotData.SLOT_STATE.SS_IDLE)
		{
			yield return StartCoroutine(IdleCoroutine(_isResume));
		}

		if(GetSlotState() == BriterenCasinoSlotData.SLOT_STATE.SS_STOP)
		{
			yield return StartCoroutine(StopCoroutine(_isResume));
		}

		if(GetSlotState() == BriterenCasinoSlotData.SLOT_STATE.SS_FREE_GAME_LOT)
		{
			yield return StartCoroutine(StartFreeGameCountPerformCoroutine());
		}
	}

	private void SpinReel(bool _isResume)
	{
		// フリーゲーム再開の場合
		if(_isResume && workSlotData.IsFreeGame() && !workSlotData.isFreeGameStart)
		{
			SetReelFreeGame(true);
			animFreeGame.SetFreeGameResumeUI(workSlotData.freeGameCount);
		}

		guiSlot.EnableAllLine(false);

		if(workSlotData.IsFreeGame() && !workSlotData.isFreeGameStart)
		{
			// フリーゲーム中かつ開始抽選でない場合の挙動
			reelSpinSoundId = GoeSoundManager2.Instance.PlayAssetLoopSe("P_SE_Casino_Slot_Reel2", 1f, 1f);

			StopSkill("P_Intensive_line_BG", false);
			StartSkill(skillFreeGameSpinVerticalLineBG, "P_Vertical_line_BG");

			// The background switches only once; later free-game spins find IsPerformBG already
			// true.
			if(!guiSlot.IsPerformBG)
			{
				StartCoroutine(guiSlot.SwitchSpriteBG(true));
			}
		}
		else
		{
			reelSpinSoundId = GoeSoundManager2.Instance.PlayAssetLoopSe("P_SE_Casino_Slot_Reel1", 0.7f, 1f);
		}

		for(int i = 0;i < 3;i++)
		{
			// All reels start together; their StartSpin coroutines run independently and are not
			// awaited.
			StartCoroutine(arySlotReel[i].StartSpin(_isResume));
		}

		//状態遷移
		SetSlotState(BriterenCasinoSlotData.SLOT_STATE.SS_IDLE);
	}

	private IEnumerator IdleCoroutine(bool _isResume)
	{
		float stopWaitTime = 0f;

		// A resume shortens the pause before stopping from 1.5 to 0.2 seconds.
		if(_isResume)
		{
			stopWaitTime = 0.2f;
		}
		else
		{
			stopWaitTime = 1.5f;
		}

		yield return new WaitForSeconds(stopWaitTime);

		SetSlotState(BriterenCasinoSlotData.SLOT_STATE.SS_STOP);
	}

	/// <summary>
	/// The bool parameter makes the call in PerformSlotCoroutine bind to this method instead of
	/// MonoBehaviour.StopCoroutine.
	/// </summary>
	private IEnumerator StopCoroutine(bool _isResume)
	{
		// リール停止挙動
		yield return StartCoroutine(ReelStopCoroutine(workSlotData.strResult, workSlotData.reelStopIndex, bitReach, workSlotData.isFreeGameStart));
		// ヒット演出
		if(workSlotData.isFreeGameStart)
		{
			guiSlot.PlayHitFrameFlush();
			guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_HIT);
		}
		else if(bitHit != 0)
		{
			if(workSlotData.IsFreeGame())
			{
				StopSkill("P_Vertical_line_BG", false);
				StartSkill(skillFreeGameHitIntensiveLineBG, "P_Intensive_line_BG");
			}

			// ゲームが止まるまではダメージ分を踏み倒しておく
			if(!workSlotData.IsNextFreeGame())
			{
				// The returned value is passed to the bar as the current HP against enemyMaxHp.
				int enemyHp = workSlotData.EnemyAddDamage(workSlotData.enemyAddDamage);
				guiDefeat.SetEnemyHpBar(enemyHp, workSlotData.enemyMaxHp, true);
			}
			
			// Picks the avatar skill: a normal or free-game hit while the enemy lives, otherwise
			// the subjugation skill.
			if(!workSlotData.isEnemyDead)
			{
				// 通常に戻る時は攻撃スキル
				if(!workSlotData.IsFreeGame())
				{
					guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_HIT);
				}
				else
				{
					guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_FREE_HIT);
				}
			}
			else
			{
				// 敵を倒した場合勝利スキルへ
				guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_ENEMY_SUBJUGATION);
			}

			// ヒットを表示（該当ライン表示、NN分獲得表示、SEを再生）
			// NNの表示としてここでGetMedalを追加
			yield return StartCoroutine(HitPerformCoroutine(bitHit, workSlotData.addMedal));
			
			// On a kill, the completion reward is played and the medal label is recomputed from
			// the payout plus the reward.
			if(workSlotData.isEnemyDead)
			{
				GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Win", 1f, 1f);

				guiDefeat.StartDefeatCompletePerform();
				yield return StartCoroutine(animDefeatComplete.PlayDefeatCompletePerform(workSlotData.enemyCompleteRewardMedal));

				yield return new WaitForSeconds(0.8f);

				guiDefeat.EndDefeatCompletePerform();
				
				long casinoMedal = GoeDynamicStatusManager.Instance.casinoInfo.GetAddCasinoMedal(workSlotData.addMedal + workSlotData.enemyCompleteRewardMedal);
				guiCommon.SetMedalLabel(casinoMedal, true, true);
			}
		}

		// リザルトへ
		if(workSlotData.isFreeGameStart)
		{
			SetSlotState(BriterenCasinoSlotData.SLOT_STATE.SS_FREE_GAME_LOT);
		}
		else
		{
			if(workSlotData.IsFreeGame())
			{
				// The decremented count drives the display. For example, a freeGameCount of 1
				// gives 0, which restores the normal background, ends free-game reels and, if
				// another play is affordable, runs the free-game end sequence.
				int nextFreeGameCount = workSlotData.freeGameCount - 1;

				if(nextFreeGameCount == 0 && guiSlot.IsPerformBG)
				{
					StartCoroutine(guiSlot.SwitchSpriteBG(false));
				}

				yield return StartCoroutine(animFreeGame.AnimFreeGameNumberCoroutine(nextFreeGameCount));

				if(nextFreeGameCount == 0)
				{
					SetReelFreeGame(false);

					// Stop()によるデータ送信チェック。スロットを引くための掛け金のチェックは掛け金を下げる時にするので
					// ここでスロットを引くためのチェックは行わず、データ送信出来る場合はリザルトへ
					if(IsSlotPlay())
					{
						yield return StartCoroutine(guiCommon.PerformFreeGameEndCoroutine());
						// リザルト待機はスロットメインループで行う
					}
				}
			}

			// Both normal and free-game spins end in SS_RESULT; only a free-game start goes to
			// SS_FREE_GAME_LOT instead.
			SetSlotState(BriterenCasinoSlotData.SLOT_STATE.SS_RESULT);
		}
	}

	// リール停止挙動
	private IEnumerator ReelStopCoroutine(string _strResult, int[] _reelStopIndex, int _bitReach, bool _isFreeGameStart)
	{
		//停止
		//1個目
		arySlotReel[0].StopSpin(_reelStopIndex[0], false, false, false);
		
		// Reels stop strictly left to right, and each loop polls IsAnimation every frame until
		// that reel settles.
		while(true)
		{
			if(!IsReelSpin(0))
			{
				break;
			}
			yield return 0;
		}
		
		// リーチがあるかどうか
		bool isReach = !(_bitReach == 0);

		//2個目
		arySlotReel[1].StopSpin(_reelStopIndex[1], isReach, _isFreeGameStart, false);
		
		while(true)
		{
			if(!IsReelSpin(1))
			{
				break;
			}
			yield return 0;
		}

		// The reach effect appears only after the second reel stops, then holds for one second
		// before the third reel is told to stop.
		if(isReach)
		{
			ReachPerform(_bitReach, true);
		}

		if(_bitReach != 0)
		{
			yield return new WaitForSeconds(1f);
		}

		//3個目
		arySlotReel[2].StopSpin(_reelStopIndex[2], false, false, isHit);
		
		while(true)
		{
			if(!IsReelSpin(2))
			{
				break;
			}
			yield return 0;
		}

		// Reach effects end once the last reel settles, and the spin loop sound fades out over 0.2
		// seconds.
		if(isReach)
		{
			ReachPerform(_bitReach, false);
		}

		GoeSoundManager2.Instance.Stop(reelSpinSoundId, 0.2f);
	}
	
	// ヒットを表示（該当ライン表示、NN分獲得表示、SEを再生）
	// NNの表示としてここでGetMedalを追加
	private IEnumerator HitPerformCoroutine(int _bitHit, int _getMedalNum)
	{
		//リール挙動
		arySlotReel[0].HitPerform(_bitHit, true);
		arySlotReel[1].HitPerform(_bitHit, true);
		arySlotReel[2].HitPerform(_bitHit, true);

		#region ライン表示

		//hitする筋に応じて表示を変える。
		if(!workSlotData.IsFreeGame())
		{
			// Free games skip this effect, since StopCoroutine has already started the background
			// intensive line for them.
			StartSkill(skillHitEffect, "P_Intensive_line");
		}
		
		if((_bitHit & 1 << 0) != 0)
		{
			StartSkill(skillHitLineEffect[0], "P_Atari_Effect_Line");
		}
		if((_bitHit & 1 << 1) != 0)
		{
			StartSkill(skillHitLineEffect[1], "P_Atari_Effect_Line");
		}
		if((_bitHit & 1 << 2) != 0)
		{
			StartSkill(skillHitLineEffect[2], "P_Atari_Effect_Line");
		}
		if((_bitHit & 1 << 3) != 0)
		{
			StartSkill(skillHitLineEffect[3], "P_Atari_Effect_Line");
		}
		if((_bitHit & 1 << 4) != 0)
		{
			StartSkill(skillHitLineEffect[4], "P_Atari_Effect_Line");
		}

		#endregion ライン表示

		// 高額ならもう1つの音声を鳴らす
		if(HIGH_PRIZE <= _getMedalNum)
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Win", 1f, 1f);
		}
		
		// 変更ボタンGUIに対して、枚数メッセージを表示する
		guiSlot.PlayHitPerform(_getMedalNum);

		// Holds the hit display for 1.5 seconds before the reels switch back from their hit look.
		yield return new WaitForSeconds(1.5f);

		// ラインを消す
		if(!workSlotData.IsFreeGame())
		{
			StopSkill("P_Intensive_line", true);
		}

		//surface切り替え
		arySlotReel[0].HitPerform(_bitHit, false);
		arySlotReel[1].HitPerform(_bitHit, false);
		arySlotReel[2].HitPerform(_bitHit, false);

		//メダルがあれば加算する
		if(0 < workSlotData.addMedal)
		{
			// The label shows the current medals plus this payout, followed by a one-second pause.
			long casinoMedal = GoeDynamicStatusManager.Instance.casinoInfo.GetAddCasinoMedal(workSlotData.addMedal);
			guiCommon.SetMedalLabel(casinoMedal, true, true);

			yield return new WaitForSeconds(1f);
		}
	}

	// フリーゲーム回数決定演出
	private IEnumerator StartFreeGameCountPerformCoroutine()
	{
		// A timed sequence with 11.5 seconds of fixed waits plus the middle reel's stop time. Only
		// reel 1 spins, given the count and both freeGameLimitCount entries, while reels 0 and 2
		// are grayed out.
		guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_FREE_START);

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Free_Fanfale", 1f, 1f);

		guiSlot.EnableAllLine(false);
		
		animIntoSymbol.PlayFreeGameStart(arySlotReel[1].GetIntoSymbolLocalPosition());

		yield return new WaitForSeconds(0.9f);

		arySlotReel[1].FreeGameNumberChoiceMode(workSlotData.freeGameCount, workSlotData.freeGameLimitCount[0], workSlotData.freeGameLimitCount[1]);
		
		yield return new WaitForSeconds(0.3f);
		
		arySlotReel[0].SymbolGrayFadeIn();
		arySlotReel[2].SymbolGrayFadeIn();

		yield return new WaitForSeconds(0.2f);

		animFreeGame.InitFreeGameMask();
		
		StartSkill(skillFreeGameStart, "P_BonusFreeGame_Effect");

		yield return new WaitForSeconds(1.5f);
		
		StartSkill(skillFreeGameNumber, "P_KaisuChusen_Effect");

		yield return new WaitForSeconds(1.5f);

		animFreeGame.PlayFreeGameMask();

		yield return new WaitForSeconds(0.1f);

		StartSkill(skillFreeGameDrumSpin, "P_Slot_highlight_Effect");

		reelSpinSoundId = GoeSoundManager2.Instance.PlayAssetLoopSe("P_SE_Casino_Slot_Free_Reel", 1f, 1f);

		// The spin is not awaited; the fixed 3-second wait sets how long the middle reel spins
		// before StopSpinFreeGame is called with freeGameCount.
		StartCoroutine(arySlotReel[1].StartSpin(false));

		animFreeGame.PlayFreeGameCutinPerform();
		
		StartSkill(skillFreeGameLoopVerticalLine, "P_Vertical_line");

		// フリーゲーム開始スキルをしばらくしたら終了
		guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_FREE_LOOP);

		yield return new WaitForSeconds(3f);

		StopSkill("P_Vertical_line", false);
		
		arySlotReel[1].StopSpinFreeGame(workSlotData.freeGameCount);

		while(true)
		{
			if(!IsReelSpin(1))
			{
				break;
			}
			yield return 0;
		}

		guiSlot.PlayHitFrameFlush();

		// 終了ムードスキル開始
		guiDefeat.GoAvatarSkill(GoeCasinoSlotDefeatGUI.GO_AVATAR_SKILL.GAS_FREE_END);

		animFreeGame.StopFreeGameMask();
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Free_Stop", 1f, 1f);
		GoeSoundManager2.Instance.Stop(reelSpinSoundId, 0.2f);

		// Reels switch to the free-game look here, after the middle reel has stopped.
		SetReelFreeGame(true);
		
		StartSkill(skillFreeGameHitEffect, "P_FreeGame_Get_Effect");
		StartSkill(skillFreeGameNumberHit, "P_Intensive_line");

		// 横に広がる時間は確定している
		StartCoroutine(animFreeGame.AnimFreeGameEndPerformCoroutine(workSlotData.freeGameCount));

		arySlotReel[1].DisableCenterNumberPrefab();

		yield return new WaitForSeconds(0.5f);
		
		animFreeGame.AnimNumberDecision();

		yield return new WaitForSeconds(1.5f);

		StopSkill("P_Intensive_line", true);

		arySlotReel[0].SymbolGrayFadeOut();
		arySlotReel[2].SymbolGrayFadeOut();
		arySlotReel[1].NormalGameMode();

		yield return new WaitForSeconds(1f);

		animFreeGame.StopFreeGameCutinPerform();

		yield return new WaitForSeconds(1f);

		// リザルトへ
		SetSlotState(BriterenCasinoSlotData.SLOT_STATE.SS_RESULT);
	}
	
	/// <summary>
	/// Applies the same mode to all three reels.
	/// </summary>
	private void SetReelFreeGame(bool _flag)
	{
		for(int i = 0;i < 3;i++)
		{
			if(_flag)
			{
				arySlotReel[i].StartFreeGame();
			}
			else
			{				
				arySlotReel[i].EndFreeGame();
			}
		}
	}

	/// <summary>
	/// Only reels 0 and 1 get the reach effect, because the third reel is still spinning when it
	/// starts.
	/// </summary>
	private void ReachPerform(int _bitReach, bool _flag)
	{
		arySlotReel[0].ReachPerform(_bitReach, _flag);
		arySlotReel[1].ReachPerform(_bitReach, _flag);
		
		guiSlot.ReachPerform(_bitReach, _flag);
	}

	#endregion

	#region スキル管理

	private void StartSkill(BriterenSkillManager2 _skillManager, string _skillName)
	{
		// Unity's bool conversion skips a missing or destroyed manager, and empty names are
		// ignored.
		if(_skillManager && !string.IsNullOrEmpty(_skillName))
		{
			_skillManager.ExecParallelAssetSkill(_skillName);
		}
	}

	private void StopSkill(string _skillName, bool _instant)
	{
		if(!string.IsNullOrEmpty(_skillName))
		{
			// The shared list is cleared on each call so it holds only this one name.
			stopSkillNamelist.Clear();
			stopSkillNamelist.Add(_skillName);
			GoeSkillPoolManager.Instance.RemoveSkillsByName(stopSkillNamelist, _instant);
		}
	}

	#endregion
	
	private bool IsReelSpin(int _index)
	{
		if(arySlotReel[_index].IsAnimation)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// State lives in the shared slot data, not in workSlotData, so transitions outlast this
	/// snapshot.
	/// </summary>
	private BriterenCasinoSlotData.SLOT_STATE GetSlotState()					{ return GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData.slotState; }
	private void SetSlotState(BriterenCasinoSlotData.SLOT_STATE _slotState)	{ GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData.slotState = _slotState; }

	/*
	 * スロットプレイが可能かチェック実施
	 * 
	 * 掛け金が現在のメダル＋所持枚数より大きければfalse
	 * スロットコストが現在のスタミナより大きければfalse
	 */
	public bool IsSlotPlay()
	{
		GoeCasinoInfo casinoInfo = GoeDynamicStatusManager.Instance.casinoInfo;

		// Counts this spin's payout as already owned. For example, a bet of 100 with 80 medals
		// after the payout fails, as does a slot cost above current stamina.
		long medalWithResult = casinoInfo.GetAddCasinoMedal(workSlotData.addMedal);
		
		if(casinoInfo.betMedal <= medalWithResult && casinoInfo.slotCP <= casinoInfo.stamina)
		{
			return true;
		}

		return false;
	}
}
