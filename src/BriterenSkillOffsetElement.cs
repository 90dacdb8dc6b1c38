/*
 * Overwrites selected axes of the owning battle controller's position with fixed values and puts
 * the saved position back in EndElement. SetupElement clears the done flag and the saved position,
 * so RunElement applies at most once after each setup.
 */
using UnityEngine;


[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillOffsetElement")]
public class BriterenSkillOffsetElement : BriterenSkillBaseElement2 {

	[SerializeField]
	private bool	m_UseXOffset		= false;	//!< xを使用するか	
	[SerializeField]
	private bool	m_UseYOffset		= false;	//!< yを使用するか
	[SerializeField]
	private bool	m_UseZOffset		= false;	//!< zを使用するか

	private bool	m_SetFlag			= false;	//!< 設定済みフラグ
	


	[SerializeField]
	[Header("BriterenSkillOffsetElement")]
	private	Vector3	m_OffsetPosition	= Vector3.zero;	//!< 修正位置

	private Vector3	m_PrevPosition		= Vector3.zero;	//!< 設定前の位置

	public override void SetupElement() {
		this.m_SetFlag = false;
		this.m_PrevPosition = Vector3.zero;
	}

	// エフェクトの処理実行、開始時に1回だけ処理される.
	public override void RunElement() {
		//すでに処理を開始している
		if ( onceFlag )
			return ;
	
		//すでに再開している
		if ( recoveryFlag )
			return ;

		if (m_SetFlag)
			return;

		//ユニットの位置情報を書き換える
		if (null != this.parentBattleController) {
			// 変更前の位置保存しておく.
			this.m_PrevPosition = this.parentBattleController.myTransform.position;

			// Chosen axes are replaced, not added to. Position (1,2,3) with only m_UseYOffset and
			// offset (0,5,0) becomes (1,5,3).
			Vector3 pos =	this.parentBattleController.myTransform.position;
			
			//使用指定でX値を書き換える
			if (m_UseXOffset) {
				pos.x =	this.m_OffsetPosition.x;
			}
			
			//使用指定でY値を書き換える
			if (m_UseYOffset) {
				pos.y =	this.m_OffsetPosition.y;
			}
			
			//使用指定でZ値を書き換える
			if (m_UseZOffset) {
				pos.z =	this.m_OffsetPosition.z;
			}

			this.parentBattleController.myTransform.position =	pos;
		}

		// The flag is set even without a battle controller, so later calls do nothing until the
		// next SetupElement.
		this.m_SetFlag = true;
	}

	public override void EndElement() {
		// ユニットの位置情報を書き換える
		if (m_SetFlag && null != this.parentBattleController) {
			// The saved position comes back at the end, only if RunElement saved one.
			this.parentBattleController.myTransform.position =	this.m_PrevPosition;
		}
	}
}
