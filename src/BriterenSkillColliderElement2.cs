using UnityEngine;

/// <summary>
/// コライダーを追加する.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillColliderElement2")]

public class BriterenSkillColliderElement2 : BriterenSkillBaseElement2 {
	
	/// <summary>
	/// コライダー命令タイプ.
	/// </summary>
	public enum ColliderType {

		/// <summary>
		/// オン.
		/// </summary>
		On,
		
		/// <summary>
		/// オフ.
		/// </summary>
		Off
	};

	/// <summary>
	/// コライダー有効.
	/// </summary>
	public ColliderType setupCollider;

	/// <summary>
	/// エレメントの実行
	/// </summary>
	public override void RunElement() {
		
		// Recovered elements leave the collider hit flag unchanged.
		if(recoveryFlag == true) {
			
			return;
		}

		// バトルコントローラーがあれば
		if(parentBattleController) {
			
			// The flag set here stays until another element changes it, such as the rotation
			// element when it finishes.
			if(setupCollider == ColliderType.On) {

				parentBattleController.SetColliderHit(true);
				
			} else if(setupCollider == ColliderType.Off) {

				parentBattleController.SetColliderHit(false);
			}
		}
	}
}
