/*
 * Lists the skill names a slot battle plays for idle, hit, free-game phases and subjugation, so
 * that each named skill is loaded with the controller's other assets and can be started on demand.
 * getAssetBundleNames adds the names during loading, and the public Go methods start a skill by
 * name through the base class's goSkill.
 */
using System.Collections;

[UnityEngine.ExecuteInEditMode,UnityEngine.AddComponentMenu( "ZenviTia/Kerihime2/Battle/BriterenCasinoBattleController2")]
public class BriterenCasinoBattleController2 : NorvaLixController2 {
	public string	slotIdleSkillName;		// 待機
	public string	slotHitSkillName;		// ヒット

	public string	slotFreeStartSkillName;	// フリーゲーム開始
	public string	slotFreeLoopSkillName;	// フリーゲーム中
	public string	slotFreeEndSkillName;	// フリーゲーム終了
	public string	slotFreeHitSkillName;	// フリーゲームヒット

	public string	slotSubjugationSkillName;	// 討伐

	/// <summary>
	/// Appends after the base entries and skips any null or empty name, so an unset field adds
	/// nothing to the load list.
	/// </summary>
	protected override void getAssetBundleNames( ArrayList abnames ) {
		base.getAssetBundleNames( abnames );
		if( false == string.IsNullOrEmpty( slotIdleSkillName) ) {
			abnames.Add( slotIdleSkillName );
		}
		if( false == string.IsNullOrEmpty( slotHitSkillName ) ) {
			abnames.Add( slotHitSkillName );
		}
		if( false == string.IsNullOrEmpty( slotFreeStartSkillName) ) {
			abnames.Add( slotFreeStartSkillName );
		}
		if( false == string.IsNullOrEmpty( slotFreeLoopSkillName ) ) {
			abnames.Add( slotFreeLoopSkillName );
		}
		if( false == string.IsNullOrEmpty( slotFreeEndSkillName ) ) {
			abnames.Add( slotFreeEndSkillName );
		}
		if( false == string.IsNullOrEmpty( slotFreeHitSkillName ) ) {
			abnames.Add( slotFreeHitSkillName );
		}
		if( false == string.IsNullOrEmpty( slotSubjugationSkillName ) ) {
			abnames.Add( slotSubjugationSkillName );
		}
	}

	public void StopSkill() {
		base.StopSkill();
	}

	/// <summary>
	/// Each Go method passes its configured name with both goSkill flags false; they all share this
	/// form.
	/// </summary>
	public void GoSlotHitSkillName() {
		goSkill( slotHitSkillName, false, false );
	}

	public void GoSlotFreeStartSkill() {
		goSkill( slotFreeStartSkillName, false, false );
	}

	public void GoSlotFreeLoopSkill() {
		goSkill( slotFreeLoopSkillName, false, false );
	}

	public void GoSlotFreeEndSkill() {
		goSkill( slotFreeEndSkillName, false, false );
	}

	public void GoSlotFreeHitSkill() {
		goSkill( slotFreeHitSkillName, false, false );
	}

	public void GoSlotSubjugationSkill() {
		goSkill( slotSubjugationSkillName, false, false );
	}
}
