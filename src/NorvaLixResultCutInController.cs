/*
 * Plays battle result cut-ins, level-up and master bonus, one at a time behind a fading mask.
 * `startLevelUp` and `startMaster` only enqueue requests. `Update` dequeues one whenever no cut-in
 * is running and hands the matching sub-controller the local `closed` callback. `closed` forwards
 * to the caller's delegate and clears the running flag. It fades the mask only when the queue is
 * empty, so chained cut-ins keep the mask up. `startGrantMaster` skips the queue and starts at
 * once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One queued cut-in request. The constructor used decides which animation plays.
/// </summary>
public struct ST_BATTLE_RESULT_CUTIN_DATA
{
    public MelleRex.animationTye animationType;
    public int level;
    public QuataTec.ResultType type;
    public ClosedCutInDelegate message;
    public bool isMax;

	/// <summary>
	/// Level-up request. `type` and `isMax` get fixed fill values that the level-up path does not
	/// read.
	/// </summary>
	public ST_BATTLE_RESULT_CUTIN_DATA(int level_, ClosedCutInDelegate message_)
    {
        animationType = MelleRex.animationTye.levelUp;
        level = level_;
        message = message_;

        type = QuataTec.ResultType.weapon;
        isMax = false;
    }

	/// <summary>
	/// Master request. `level` is fixed at 1 and not read on this path.
	/// </summary>
	public ST_BATTLE_RESULT_CUTIN_DATA(QuataTec.ResultType type_, ClosedCutInDelegate message_, bool _ismax)
    {
        animationType = MelleRex.animationTye.master;
        type = type_;
        message = message_;

        level = 1;
		isMax = _ismax;
    }
}

public class NorvaLixResultCutInController : MonoBehaviour {

    public GameObject mask;
    public UITweener maskTween;
    public NorvaLixResultLevelUpController levelUpController;
    public NorvaLixResultMasterController masterController;
	public NorvaLixResultTweenController MasterResultTweenController;

    // private
    private ClosedCutInDelegate closedMessage;
    private bool isAnimation;
	
	/// <summary>
	/// Non-generic queue holding boxed structs, cast back on dequeue.
	/// </summary>
	private Queue que = new Queue();

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
        // Only one cut-in runs at a time. New requests wait in the queue.
        if(isAnimation){
            return;
        }

        if(que.Count > 0){
			ST_BATTLE_RESULT_CUTIN_DATA data = (ST_BATTLE_RESULT_CUTIN_DATA)que.Dequeue();

            // Plays the attached sound, if any, once per dequeued cut-in.
            if(GetComponent<AudioSource>() != null){
                GetComponent<AudioSource>().Play();
            }

            if(data.animationType == MelleRex.animationTye.levelUp){
                startLevelUpAnimation(data.level, data.message);
            }else if(data.animationType == MelleRex.animationTye.master){
                startMasterAnimation(data.type, data.message,data.isMax);
            }
        }
	}

    //-------------------------------------------
    // 起動
    //-------------------------------------------

    // マスク表示初期化
    public void initialize(){

        // Hides the mask and its children until the first cut-in.
        mask.SetActiveRecursively(false);

    }

    // レベルアップアニメーション開始
    public void startLevelUp(int nowLevel, ClosedCutInDelegate message){

        // キュー突っ込み
        que.Enqueue(new ST_BATTLE_RESULT_CUTIN_DATA(nowLevel, message));
    }
   
    /// <summary>
    /// Sets the running flag before starting, so `Update` holds further requests.
    /// </summary>
    private void startLevelUpAnimation(int nowLevel, ClosedCutInDelegate message){
        
        // フラグ立てる
        isAnimation = true;

        // マスク表示
        mask.SetActiveRecursively(true);
        maskTween.Play(true);

        // finメッセージ保存
        closedMessage = message;

        // アニメーション開始
        ClosedCutInDelegate msg = new ClosedCutInDelegate(closed);
        // Passes the local `closed` callback so the caller's delegate runs only after this
        // controller updates its state. Stopping `maskFadeOut` afterward keeps a fade from an
        // earlier cut-in from hiding the mask mid-animation.
        levelUpController.startCutIn(nowLevel, msg);

        // フェードアウトコルーチンを殺しておく
        StopCoroutine("maskFadeOut");
    }

    // マスターアイテムアニメーション開始
    public void startMaster(QuataTec.ResultType type, ClosedCutInDelegate message, bool isMax){
        
        // キュー突っ込み
        que.Enqueue(new ST_BATTLE_RESULT_CUTIN_DATA(type, message, isMax));
    }

    private void startMasterAnimation(QuataTec.ResultType type, ClosedCutInDelegate message, bool isMax){

        // フラグ立てる
        isAnimation = true;

        // マスク表示
        mask.SetActiveRecursively(true);
        maskTween.Play(true);

        // finメッセージ保存
        closedMessage = message;

        // ボーナス取ってくる type
        int itemId = 0;
        // Resolves the item id from the result type. Other types keep id 0. The princess accessory
        // uses slot 0.
        switch(type){
            case QuataTec.ResultType.weapon:
                itemId = GoeUserStatusManager.Instance.GetWeaponItemId();
                break;
            case QuataTec.ResultType.acce:
                itemId = GoeUserStatusManager.Instance.GetAcceItemId();
                break;
            case QuataTec.ResultType.prince:
                itemId = GoeUserStatusManager.Instance.GetPrincessItemId();
                break;
            case QuataTec.ResultType.princeAcce:
                itemId = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
                break;
        }
        // The true call fetches the attack bonus and the false call the hit bonus.
        int atkUpRate = GoeUserStatusManager.Instance.GetItemMasterBonus(itemId, true);
        int hitUpRate = GoeUserStatusManager.Instance.GetItemMasterBonus(itemId, false);

		// Updates the max display before the cut-in starts.
		MasterResultTweenController.UpdateMaxState ( isMax );

        ClosedCutInDelegate msg = new ClosedCutInDelegate(closed);
        masterController.startCutIn(type, atkUpRate, msg, hitUpRate);

        // フェードアウトコルーチンを殺しておく
        StopCoroutine("maskFadeOut");
    }

	/// <summary>
	/// Starts immediately, with neither the queue nor the `isAnimation` check, and replaces
	/// `closedMessage` with `_msg`. The bonus is read for the given item id, not resolved from the
	/// type.
	/// </summary>
	public void startGrantMaster(QuataTec.ResultType type, ClosedCutInDelegate _msg, bool isMax, int SelectItemID)
	{
		// フラグ立てる
		isAnimation = true;
		
		// マスク表示
		mask.SetActiveRecursively(true);
		maskTween.Play(true);
		
		// finメッセージ保存
		closedMessage = _msg;


		// ボーナス取ってくる type
		int itemId = SelectItemID;		

		int atkUpRate = GoeUserStatusManager.Instance.GetItemMasterBonus(itemId, true);
		int hitUpRate = GoeUserStatusManager.Instance.GetItemMasterBonus(itemId, false);
		
		MasterResultTweenController.UpdateMaxState ( isMax );
		
		ClosedCutInDelegate msg = new ClosedCutInDelegate(closed);

        masterController.startCutInForItemGrant ( type, atkUpRate, msg, hitUpRate, SelectItemID );
		
		// フェードアウトコルーチンを殺しておく
		StopCoroutine("maskFadeOut");


	}


    //-------------------------------------------
    // 終了
    //-------------------------------------------

    // カットイン終了時にコールバックされる
    private void closed(){

        // The delegate is cleared after its call, so each message fires once.
        if(closedMessage != null){
            closedMessage();
            closedMessage = null;
        }

        isAnimation = false;
        
		// With requests still queued, the mask stays up and `Update` starts the next one.
		if(que.Count < 1)
		{
	        StartCoroutine("maskFadeOut");
		}
    }

    private IEnumerator maskFadeOut(){

        // マスクを消す
        maskTween.Play(false);
        // Waits 0.5 s for the reverse tween before deactivating the mask.
        yield return new WaitForSeconds(0.5f);
        mask.SetActiveRecursively(false);
    }

    /// <summary>
    /// Busy if either sub-controller is still animating or a cut-in is marked running.
    /// </summary>
    public bool IsAnimation(){
        // 演出が走っているかどうか
        if(levelUpController.IsAnimation()){
            return true;
        }
        if(masterController.IsAnimation()){
            return true;
        }
        return isAnimation;
    }

}
