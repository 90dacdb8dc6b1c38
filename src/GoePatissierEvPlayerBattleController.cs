/*
 * Player controller whose body power-up scaling is handed entirely to the assigned
 * GoeExDonutsSystem. Scale-in, scale-out, the reported model scale and resume state all go through
 * it, and its body scaling is cleared on initialize, retry and battle destroy. exDonutsSystem must
 * be assigned, since each of these overrides dereferences it.
 */
using UnityEngine;
using System.Collections;

public class GoePatissierEvPlayerBattleController : GoeEvolvedPlayerBattleController
{
    [HeaderAttribute("拡張ドーナツパワーアップ設定")]
    public GoeExDonutsSystem exDonutsSystem;
    


    protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        // Asset bundles needed by the donut system are appended after the base list.
        exDonutsSystem.GetAssetBundleNames(abnames);
    }


    //--------
    // バトルデータの初期化
    public override void ResetData()
    {
        base.ResetData();
    }

    //---------
    // 初期化
    public override IEnumerator NotifyBattleInitialize()
    {
        yield return StartCoroutine(base.NotifyBattleInitialize());

		// Cleared only after the base initialization coroutine has completed, since the yield
		// waits for it.
		exDonutsSystem.ClearBodyScaling(this);
    }

    //--------
    // カウントゼロで、削除可能とみなされた時につけているスキルを
    // 強制的に削除する、またはバトル中に死亡し、エネミー攻撃中にやられて
    // ダッシュ中に切り替わったプレイヤーのスキルを破棄するなどの用途で使用する。
    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();

		exDonutsSystem.ClearBodyScaling(this);
    }


    //--------
    // コンテニュー時の処理、（ダッシュ移動して次に出場する時に利用する）
    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);
    }

    //--------
    // ゲームシーン移動イベントで、使ってるスキルを破棄したい時に使用する
    public override void NotifyBattleDestroy()
    {
        base.NotifyBattleDestroy();

		exDonutsSystem.ClearBodyScaling(this);
    }

    public override void SetOutMode(bool deadHeart)
    {
        base.SetOutMode(deadHeart);

        StopSkill();    // 強制発射を中止する対応を間に合わせで入れる
    }


	// アイテムの拡大バフ掛時０
	public override void StartBodyScalingIn(NorvaLix.PowerUpType powtype, bool instant) {

        // ContinueMax takes the maximum-scale path and every other power-up type uses the normal
        // scale-in. Base scaling is not called in either case.
        if(powtype == NorvaLix.PowerUpType.ContinueMax)
        {
            exDonutsSystem.StartMaxBodyScaling(this, powtype, instant);
        }
        else
        {
            exDonutsSystem.StartBodyScalingIn(this, powtype, instant);
        }
	}

	// 解除
	public override void StartBodyScalingOut(bool instant){
        // Base StartBodyScalingOut is not called; the donut system alone undoes the scaling.
        exDonutsSystem.StartBodyScalingOut(this, instant);
	}

    public override float GetPowerUpScale()
    {
        return exDonutsSystem.GetNowModelScale();
    }

    public override void Resume( string key )
    {
        base.Resume(key);
        
        // Saved under the same key after the base, and Recovery reads it back in the same order.
        exDonutsSystem.Resume(this, key);

    }
    
    public override void Recovery( string key )
    {
        base.Recovery(key);
     
        exDonutsSystem.Recovery(this, key);
    }


}
