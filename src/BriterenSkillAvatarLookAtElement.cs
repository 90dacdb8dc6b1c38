/*
 * Aims or resets the look-at of the avatar body owned by the parent battle controller when the
 * skill element runs. RunElement returns early once onceFlag or recoveryFlag is set. Otherwise
 * setLookAt resolves the controller, the avatar and the GoeAvatarBodyEx in turn, and quits
 * silently if any of them is missing. The chosen LookMode then aims at the enemy target point,
 * resets the look-at, or toggles manual look-at, with each call keyed by targetDirectionID.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Avatar/BriterenSkillAvatarLookAtElement")]
public class BriterenSkillAvatarLookAtElement : BriterenSkillBaseElement2 {

	/*=========================================================================================================
	********	static
	=========================================================================================================*/
	public enum LookMode
	{
		None,
		Reset,
		LookAtTarget,
		Enable,
		Disable
	}

	/*=========================================================================================================
	********	変数宣言
	=========================================================================================================*/
	public LookMode lookMode;
	/// <summary>
	/// When set, the enemy target is read from the top owner's battle controller instead of the
	/// parent one.
	/// </summary>
	public bool useTopOwnerTarget;
	public int targetDirectionID;

	[SerializeField]
	private bool resetIfTargetLost		= false;
	/// <summary>
	/// Range in degrees for a random tilt of the look vector; a pair whose magnitude is 0.01 or
	/// less, such as (0,0), turns the tilt off.
	/// </summary>
	public Vector2 randomXAngleMinMax	= new Vector2(0f,0f);

	/*=========================================================================================================
	********	基本関数
	=========================================================================================================*/
	public override void RunElement()
	{
		// 発動済みだったら抜ける.
		if( onceFlag == true ) {
			return;
		}
		// 既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ) {
			return;
		}

		setLookAt();
	}

	/*=========================================================================================================
	********	視線更新
	=========================================================================================================*/
	void setLookAt()
	{
		NorvaLixController2 battleController	= parentBattleController;
		if( battleController == null) {
			return ;
		}
		BriterenAvatar avatarBody	= battleController.GetAvatar();
		if( avatarBody == null) {
			return ;
		}
		GoeAvatarBodyEx avatarBodyEx	= avatarBody.GetAvatarBody() as GoeAvatarBodyEx;
		if( avatarBodyEx == null) {
			return ;
		}

		if( lookMode == LookMode.LookAtTarget)
		{
			NorvaLixController2 bc	= battleController;
			
			if( useTopOwnerTarget ) {
				bc	= GetTopOwnerBattleController();
			}
			
			// A target ID of 0 counts as no target, and only then does resetIfTargetLost matter.
			if( bc.GetEnemyTargetID() != 0 ) {
				Vector3	position = bc.GetEnemyTargetPoint();
				if( randomXAngleMinMax.magnitude > 0.01f ) {
					Vector3	to	= position - bc.myTransform.position;
					// Example: (10,20) may pick 15. Random.Range(0,100) yields 0..99, so the sign
					// flips with even odds, giving +15 or -15 degrees about the world X axis. The
					// rotation is applied to the offset from the controller, so the distance to
					// the target is kept.
					float angle		= Random.Range( randomXAngleMinMax.x, randomXAngleMinMax.y );
					angle			*= (Random.Range(0,100)<50 ? 1 : -1);
					
					Quaternion	q	= Quaternion.AngleAxis(angle, Vector3.right);
					to	= q * to;
					
					position	= bc.myTransform.position + to;
				}
				avatarBodyEx.SetLookAtTarget(position, targetDirectionID);
			} else {
				if( resetIfTargetLost ) {
					avatarBodyEx.ResetLookAt(targetDirectionID);
				}
			}
		}
		else if( lookMode == LookMode.Reset ) {
			avatarBodyEx.ResetLookAt(targetDirectionID);
		}
		else if( lookMode == LookMode.Enable ) {
			// Enable maps to SetManualLookAt(false) and Disable to SetManualLookAt(true); None
			// matches no branch and changes nothing.
			avatarBodyEx.SetManualLookAt(false, targetDirectionID);
		}
		else if( lookMode == LookMode.Disable ) {
			avatarBodyEx.SetManualLookAt(true, targetDirectionID);
		}

	}
}
