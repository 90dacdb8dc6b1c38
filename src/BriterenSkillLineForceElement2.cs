/*
 * When the element runs, switches the parent into line movement at lineSpeed. It ends any hit
 * stop, detaches the controller with DetachNode, and calls SetLineMove only if the controller is a
 * BriterenBulletBattleController2.
 */
using UnityEngine;

/**
 * スキル要素：ラインスキル処理.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillLineForceElement2")]
public class BriterenSkillLineForceElement2 : BriterenSkillBaseElement2{

	public float lineSpeed = 1.0f;			// ラインスピード
	
	/// <summary>
	/// 動作確認
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;

		// Draws a 30-unit ray along the object's forward direction while selected.
		Vector3 pos = this.transform.TransformDirection( Vector3.forward) * 30;
		Gizmos.DrawRay(this.transform.position, pos);
	}




	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		if( recoveryFlag == true){
			return;
		}

		if (parentSkillManagerScr)
		{
			if (parentSkillManagerScr.IsHitStop()) parentSkillManagerScr.EndHitStop();

			if (parentSkillManagerScr.GetBattleController())
				parentSkillManagerScr.GetBattleController().DetachNode();

			BriterenBulletBattleController2 bbc = parentSkillManagerScr.GetBattleController() as BriterenBulletBattleController2;

			if (bbc)
				bbc.SetLineMove(lineSpeed);
		}
	}

}
