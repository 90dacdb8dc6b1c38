/*
 * Picks a random number of sleeping gimmicks whose charaName equals searchCharaName and puts each
 * into standby mode. RunElement takes the manager's gimmick list, builds sleepList from the
 * indices of matching sleeping gimmicks through getGimmickSleepModeNum, and clamps the random
 * count to that number. It then draws random indices from sleepList, switches each gimmick and
 * removes its index so it can't be chosen twice.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キュプロス：ステージのギミック待機状態分岐、ランダム決定.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillCyclopsStageGimmickElement2")]

public class BriterenSkillCyclopsStageGimmickElement2 :BriterenSkillBaseElement2 {
	// 調整前の乱数の最大値
	private int setRandRangeMax = 3;
	// リスト
	public ArrayList gimmickUnits;
	// ギミック：待機状態リスト
	private ArrayList sleepList;

	// 乱数の最小値
	public int randRangeMin = 1;
	// 乱数の最大値
	public int randRangeMax = 3; 

	// 検索するキャラの名前(クローン多すぎ対策)
	public string searchCharaName = string.Empty;

	/// <summary>
	/// エレメントの実行
	/// </summary>
	public override void RunElement() {
		
		if(recoveryFlag == true) {
			
			return;
		}

		// 乱数の範囲がおかしい
		if(randRangeMin > randRangeMax || randRangeMax <= 0 || (randRangeMin <= 0 && randRangeMax <= 0)) 
		{
			return;
		}		

		// ギミックのリストがあったら入れる
		if(NorvaLixManager.Instance.gimmickUnits != null) 
		{
			// The ArrayList reference is shared with the manager, not copied; if the manager's
			// list is null, the earlier value of gimmickUnits stays.
			gimmickUnits = NorvaLixManager.Instance.gimmickUnits;
		}
		// ギミックリストがなかったら
		if(!getGimmickActive()) 
		{
			return;	// 関数を抜ける
		}		

		// ギミックリストに入っている最大数を入れる
		setRandRangeMax = randRangeMax;

		// リスト作りましょう
		sleepList = new ArrayList(); 

		if(sleepList == null) 		// 念のためremoveする前に
		{
			return;
		}

		// 待機中のギミック数
		int sleepNum = getGimmickSleepModeNum();
		// getGimmickSleepModeNum must run after sleepList is created, because it fills sleepList
		// as a side effect; its return value equals sleepList.Count.
		if(sleepNum <= 0)	// ギミックは常にあるとは限らない
		{
			return;	// この中はスキップして終わる
		} 

		// 乱数範囲を決める

		// 乱数の最小値
		int tRandRangeMin = randRangeMin;

		// 乱数最大値よりもギミックの数の方が少なかったら
		int tRandRangeMax = setRandRangeMax;
		
		// tRandRangeMaxが0より大きくて、残りの待機中ギミックよりも大きくないかを調べて置く
		if(tRandRangeMax > 0 && sleepNum < tRandRangeMax) 
		{
			// データがおかしくて移動させられないのを抑制するために、ここで調整する
			tRandRangeMax = sleepNum;	// 乱数の最大値はギミックの数
		}

		// 乱数を生成する	(最小値, (最大値+1))
		int tRandNum = Random.Range(tRandRangeMin, tRandRangeMax + 1);

		// 0になっていたら抜ける
		if(tRandNum <= 0) 
		{
			return;
		}

		// Example: randRangeMin 1, randRangeMax 3 and two matching sleepers clamp the maximum to
		// 2, and Random.Range(1, 3) yields 1 or 2, because the integer overload excludes its upper
		// bound.
		int tRandCnt = 1;
		// tRandCnt advances only after a gimmick is switched; entries that are null or no longer
		// match are drawn again without being counted.
		while(tRandCnt <= tRandNum) 
		{
					// 待機中リストから乱数で選ぶ
					int tSleepListRnd = Random.Range(0, sleepList.Count);

					// 範囲内にして参照しやすく
					if(tSleepListRnd < 0 || tSleepListRnd >= sleepList.Count) {
						continue;
					}

					// エラー対策
					if( sleepList == null || sleepList.Count <= 0) 
					{
							return;
					}

					// 要素番号をintで受け取る
					int elementNo = (int)sleepList[ tSleepListRnd ];

					if(gimmickUnits[elementNo] == null) 
					{
							continue;
					}

					// 型変換して待機状態かを見る
					GoeGimmickBattleController2 tGimmickControll = gimmickUnits[elementNo] as GoeGimmickBattleController2;

					// ギミック：待機中で、検索する名前がギミックと同じなら
					if(isActiveSleepGimmick(tGimmickControll)) 
					{
						// チャージ開始	(待機状態をfalseで作れるのだが、そうすると眠り状態でやってきたらそこから始まってしまうので)
						tGimmickControll.SetStandbyMode(true); 

						// リスト作り終えたので
						if(sleepList.Count > 0) 
						{
							// リストから外す
							sleepList.Remove(elementNo);

							// Returning once the list is empty ends the run when every candidate
							// has been switched.
							if(sleepList.Count <= 0) {
									return;
							}
						}

						// 移動させたら+1する
						tRandCnt++;	
				}
		} 
	}
	
	/// <summary>
	/// ギミックのリストがあるなら.
	/// </summary>
	private bool getGimmickActive() 
	{
		// ギミックのユニットデータの配列があるなら
		if(gimmickUnits != null && gimmickUnits.Count > 0) 
		{
			return true;
		}
		// なかったら
		return false;

	}

	/// <summary>
	/// ギミックのリストに入っていて、待機中のギミックを数える.
	/// </summary>
	private int getGimmickSleepModeNum() 
	{
		int sleepCount = 0;	// 見つけた物の数

		// ギミックのユニットカード配列の数ぶん回す
		for(int i = 0; i < gimmickUnits.Count; i++) 
		{
			// 型変換
			GoeGimmickBattleController2 tGimmickControll = gimmickUnits[i] as GoeGimmickBattleController2;

			// ギミックが待機状態なら
			// ギミック：待機中で、検索する名前がギミックと同じなら
			if(!isActiveSleepGimmick(tGimmickControll)) 
			{
					continue;
			}

			// 空チェック
			if(sleepList != null) 
			{
					// 待機状態のギミックの要素番号を入れる　配列はiを使っての順番でアドレスが決まる
					sleepList.Add(i);
			}

			// 待機中のギミックの数
			sleepCount++;
		}

		// Each matching gimmick is counted and, when sleepList exists, also recorded by its index
		// in gimmickUnits.
		return sleepCount;
	}

	/// <summary>
	/// ギミックの状態が待機中からチャージ状態に決めていいか.
	/// (ギミック：待機中で、検索する名前がギミックと同じならtrue)
	/// </summary>
	private bool isActiveSleepGimmick(GoeGimmickBattleController2 gbc ) 
	{
		// 空チェック
		if(gbc == null) {
			// Null also covers entries that aren't GoeGimmickBattleController2, since the as cast
			// yields null for them.
			return false;
		}
		
		// ギミックが眠り状態じゃないなら
		if(gbc.GetNowMode() != NorvaLix.CharaMode.Sleep) 
		{	
				return false;
		}

		// ギミックが指定した名前のギミックじゃないなら
		if(searchCharaName != gbc.charaName) 
		{	
				return false;
		}	
		
		// 上の条件をくぐり抜けたら　ギミック：待機中で、検索する名前がギミックと同じ
		return true;

	} 
}
