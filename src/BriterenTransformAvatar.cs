/*
 * An avatar linked to another avatar. It can copy attack and HP from a base avatar using its own
 * rates, and it can fire a stored skill name through the linked avatar's battle controller. When
 * destroyed, it asks the avatar manager to destroy the linked avatar.
 */
using UnityEngine;
using System.Collections.Generic;

#region BriterenTransformAvatar
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenTransformAvatar")]
public class BriterenTransformAvatar : BriterenAvatar {
	#region property
	// 発動したSkill名
	public string TransformedSkillName { get; set; }
	#endregion

	#region field
	// Avatarのタイプ
	public NorvaLix.TransformAvatarType transformAvatarType;
	// Ownerからパワーをコピー
	public bool copyAtkHpFromOwner;
	// Avatarの属性
	public int transformAvatarJob;
	// 自分自身の動きを決める相手
	BriterenAvatar linkAvatar;
	// Atk倍率
	public float atkPowerRate = 1.0f;
	// Hp倍率
	public float hpPowerRate = 1.0f;
	#endregion

	#region override
	protected override void Awake() {
		base.Awake();

		TransformedSkillName = string.Empty;
	}

	protected override void Update() {
		base.Update();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		
		// Clears the field first, then destroys the linked avatar only if that avatar has a name
		// and the manager exists.
		if(linkAvatar) {
			var linkObj = linkAvatar;
			linkAvatar = null;
			if(!string.IsNullOrEmpty(linkObj.avatarName)) {
				if(GoeAvatarManager.Instance) {
					GoeAvatarManager.Instance.DestroyAvatar(linkObj);
				}
			}
		}
	}
	#endregion

	#region public method
	// リンク相手のアバターを設定
	public void SetLinkAvatar(BriterenAvatar ava) {
		linkAvatar = ava;
	}
	// リンク中のアバターを取得
	public BriterenAvatar GetLinkAvatar() {
		return linkAvatar;
	}
	
	public void CopyAtkHp(BriterenAvatar baseAva) {
		var myCtrl = GetBattleController();
		var baseCtrl = baseAva.GetBattleController();
		if(myCtrl && baseCtrl) {
			// Scales the base values: base hpMaxPower 1000 with hpPowerRate 0.5 gives 500. Current
			// HP is scaled the same way rather than reset to the maximum.
			myCtrl.hpMaxPower 	= baseCtrl.hpMaxPower * hpPowerRate;
			myCtrl.hpPower 		= baseCtrl.hpPower * hpPowerRate;
			myCtrl.atkPower 	= baseCtrl.atkPower  * atkPowerRate;
		}
	}

	// Skillを発動させる
	public void GoTransformedSkill(bool deleteSelf) {
		if(string.IsNullOrEmpty(TransformedSkillName)) {
			return;
		}
		// スキル名を取得して消しておく
		string actSkillName = TransformedSkillName;
		TransformedSkillName = string.Empty;
		
		if(linkAvatar == null) {
			return;
		}
		var bc = linkAvatar.GetBattleController();
		if(bc != null) {
			bc.GoDirectSkill(actSkillName, false, false);
		}

		// スキル削除
		if(deleteSelf) {
			// Removes the fired skill from the pool under this avatar's own skill manager, not the
			// linked avatar's.
			GoeSkillPoolManager.Instance.RemoveSkillsBySkillManager(GetSkillManager(), 
				new List<string> { actSkillName });
		}
	}
	#endregion
}
#endregion
