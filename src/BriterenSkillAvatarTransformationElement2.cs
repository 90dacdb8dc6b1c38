/*
 * Starts a transformation on the player's battle controller as a skill element, optionally calling
 * NorvaLixManager's EscaleColisionCharacter first. It runs only when parentBattleController
 * exists, and it skips a controller that is no longer running unless runAtDead is set.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAvatarTransformationElement2")]
public class BriterenSkillAvatarTransformationElement2 : BriterenSkillBaseElement2{

	// 変身後に透明化するか
	public bool		transformationAfterInvisible = false;
	// 変身後のスキル名
	public string	transformationAfterSkillName;
	// 変身後のオフセット
	public float	transformationAfterOffsetY	 = 0f;
	// 死亡時に実行するか
	public bool runAtDead = false;
	
	// めり込み解消
	[Header("めり込み脱出設定")]
	public bool enableEscapeCollider = false;
	public bool delayOneFrame = false;
	
	public override void RunElement(){
		//発動済みだったら抜ける.
		if( onceFlag == true ){
			return;
		}
		//既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ){
			return;
		}
		if(parentBattleController) {
			if(runAtDead == false && parentBattleController.IsRunning() == false)
				return ;
			
			if( enableEscapeCollider ) {
				if( delayOneFrame ) {
					// The coroutine makes the EscaleColisionCharacter call, waits one frame, then
					// transforms; without delayOneFrame both happen in the same call.
					StartCoroutine(ChangeTransform());
				} else {
					NorvaLixManager.Instance.EscaleColisionCharacter(parentBattleController);
					GoTransform();
				}
			} else {
				GoTransform();
			}
		}
	}
	
	IEnumerator ChangeTransform() {
		NorvaLixManager.Instance.EscaleColisionCharacter(parentBattleController);
		yield return null;
		GoTransform();
		
	}
	
	void GoTransform() {
		// 自キャラだったらやる
		BriterenPlayerBattleController2	pbc = parentBattleController as BriterenPlayerBattleController2;
		if(pbc) {
			pbc.StartTransform(transformationAfterInvisible, transformationAfterSkillName, transformationAfterOffsetY);
		}
	}
}
